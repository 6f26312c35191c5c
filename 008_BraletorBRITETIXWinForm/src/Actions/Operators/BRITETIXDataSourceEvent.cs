/*
 * Declares delegate types for data source operations. Can… checks let subscribers rule on batch
 * delete, delete, insert, level and move changes, paste, cut and copy. Other delegates cover
 * before and after hooks for insert and delete, key-value changes, foreign key queries, command
 * logging and transfer rule building. Most Can… checks share the generic DSCanOperateEventArgs<T>,
 * whose type argument shows what is being checked: int[] for batch delete, IGSPRecord for delete,
 * and int for level, move and paste.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    #region Delgates
    #region DSCanBatchDeleteEventHandler
    /// <summary>
    /// 判断是否可以批量删除数据
    /// </summary>
    public delegate void DSCanBatchDeleteEventHandler(object sender, DSCanOperateEventArgs<int[]> e);
    #endregion

    #region DSCanCopyEventHandler
    /// <summary>
    /// 判断是否可以复制记录
    /// </summary>
    public delegate void DSCanCopyEventHandler(object sender, TGSPDataSourceCanCutCopyEventArgs e);
    #endregion

    #region DSCanCutEventHandler
    /// <summary>
    /// 判断是否可以剪切记录
    /// </summary>
    public delegate void DSCanCutEventHandler(object sender, TGSPDataSourceCanCutCopyEventArgs e);
    #endregion

    #region DSCanDeleteEventHandler
    /// <summary>
    /// 判断是否可以删除记录
    /// </summary>
    public delegate void DSCanDeleteEventHandler(object sender, DSCanOperateEventArgs<IGSPRecord> e);
    #endregion

    #region DSCanInsertEventHandler
    /// <summary>
    /// The insert check and the cut and copy checks use their own argument types rather than
    /// DSCanOperateEventArgs&lt;T&gt;.
    /// </summary>
    public delegate void DSCanInsertEventHandler(object sender, DSCanInsertEventArgs e);
    #endregion

    #region DSCanLevelDownEventHandler
    /// <summary>
    /// 判断是否可以降级记录
    /// </summary>
    public delegate void DSCanLevelDownEventHandler(object sender, DSCanOperateEventArgs<int> e);
    #endregion

    #region DSCanLevelUpEventHandler
    /// <summary>
    /// 判断是否可以提升记录
    /// </summary>
    public delegate void DSCanLevelUpEventHandler(object sender, DSCanOperateEventArgs<int> e);
    #endregion

    #region DSCanMoveDownEventHandler
    /// <summary>
    /// 判断是否可以下移记录
    /// </summary>
    public delegate void DSCanMoveDownEventHandler(object sender, DSCanOperateEventArgs<int> e);
    #endregion

    #region DSCanMoveUpEventHandler
    /// <summary>
    /// 判断是否可以上移记录
    /// </summary>
    public delegate void DSCanMoveUpEventHandler(object sender, DSCanOperateEventArgs<int> e);
    #endregion

    #region DSCanPasteEventHandler
    /// <summary>
    /// 判断是否可以粘贴记录
    /// </summary>
    public delegate void DSCanPasteEventHandler(object sender, DSCanOperateEventArgs<int> e);
    #endregion

    /// <summary>
    /// After delete and after insert share TGSPDataSourceAfterOperateEventArgs, so one handler
    /// method can be attached to both events; the two before delegates likewise share one argument
    /// type.
    /// </summary>
    public delegate void TGSPDataSourceAfterDeleteEventHandler(object sender, TGSPDataSourceAfterOperateEventArgs e);
    public delegate void TGSPDataSourceAfterInsertEventHandler(object sender, TGSPDataSourceAfterOperateEventArgs e);
    public delegate void TGSPDataSourceBeforeDeleteEventHandler(object sender, TGSPDataSourceBeforeOperateEventArgs e);
    public delegate void TGSPDataSourceBeforeInsertEventHandler(object sender, TGSPDataSourceBeforeOperateEventArgs e);
    /// <summary>
    /// The only delegate here that returns a value; when several handlers are attached to a
    /// multicast bool delegate, a plain invoke yields only the last handler's result.
    /// </summary>
    public delegate bool TGSPDataSourceConfirmModifyKeyValEventHandler(object sender, TGSPDataSourceConfirmModifyKeyValEventArgs e);
    public delegate void TGSPDataSourceQueryForeignKeyValEventHandler(object sender, TGSPDataSourceQueryForeignKeyValEventArgs e);
    public delegate void DSLogCommandEventHandler(object sender, DSLogCommandEventArgs e);
    public delegate void TGSPAfterBuildDataTransferRuleEventHandler(object sender, TGSPAfterBuildDataTransferRuleEventArgs e);
    #endregion
}
