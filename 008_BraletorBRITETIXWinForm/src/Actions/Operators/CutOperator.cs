using System;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    /// <summary>
    /// Braletor.BRITETIX.WinForm.Actions.Operators.CutOperator 
    /// 定义了数据剪切相关事件
    /// </summary>
    public class CutOperator : CopyOperator
    {
        /// <summary>
        /// Cutting is copy then delete; this operator must share the same data source, kept in step
        /// by the DataSource setter.
        /// </summary>
        private DeleteOperator _deleteOperator;

        /// <summary>
        /// 是否允许剪切操作 事件
        /// </summary>
        public event DSCanCutEventHandler QueryCanCut;

        /// <summary>
        /// Braletor.BRITETIX.WinForm.Actions.Operators.CutOperator 构造函数
        /// </summary>
        public CutOperator() : base()
        {
            _deleteOperator = new DeleteOperator();
        }

        /// <summary>
        /// 关联数据源 重写
        /// </summary>
        public override IGSPDataSource DataSource
        {
            get { return base.DataSource; }
            set
            {
                base.DataSource = value;
                // Without this, the delete half of a cut would act on a different or null data
                // source.
                _deleteOperator.DataSource = value;
            }
        }

        /// <summary>
        /// 判断单行是否可剪切 用于ClipBoard和Delete
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <returns>是否可剪切</returns>
        private Boolean DoDSCanCut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule)
        {
            // One-element array keeps the QueryCanCut target uniform with the multi-row case.
            return DoDSCanCut(new Int32[] { rowNo }, clipbrdRule);
        }

        /// <summary>
        /// 判断多行是否可剪切 用于ClipBoard和Delete
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <returns>是否可剪切</returns>
        private Boolean DoDSCanCut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule)
        {
            // No subscriber means the cut is allowed; QueryCanCopy is not consulted here.
            if (QueryCanCut != null)
            {
                TGSPDataSourceCanCutCopyEventArgs e = new TGSPDataSourceCanCutCopyEventArgs(rowNoArray, clipbrdRule);
                QueryCanCut(this, e);
                return e.IsAllow;
            }
            return true;
        }

        /// <summary>
        /// 剪切行操作前的检测 
        /// <br/>检测项：
        /// <br/>行号有效性检测
        /// <br/>是否已经被过滤
        /// <br/>行是否是新插入数据
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="msg">不可剪切的原因 true时可空</param>
        /// <returns>是否可剪切</returns>
        internal Boolean InnerCheckCanCut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, out String msg)
        {
            // Delete rules are checked before copy rules, so when both fail msg holds the copy
            // reason, which overwrites the delete one only if deletion passed.
            if (this._deleteOperator.InnerCheckCanDelete(rowNo, out msg))
            {
                if (InnerCheckCanCopy(rowNo, clipbrdRule, out msg))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 剪切多行操作前的检测 
        /// <br/>检测项：
        /// <br/>行号有效性检测
        /// <br/>是否已经被过滤
        /// <br/>行是否是新插入数据
        /// <br/>必须是同父下的所有子结点或同一张表的数据才可以进行操作 
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="msg">不可剪切的原因</param>
        /// <returns>是否可剪切</returns>
        internal Boolean InnerCheckCanCut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, out String msg)
        {
            // The delete check runs on the array before InnerCheckCanCopy sorts it in place.
            if (this._deleteOperator.InnerCheckCanDelete(rowNoArray, true, true, out msg))
            {
                if (InnerCheckCanCopy(rowNoArray, clipbrdRule, out msg))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测行是否可被剪切（检测内容见 InnerCheckCanCut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// <br/>不可被剪切时触发异常
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        private void CheckCanCut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule)
        {
            String msg;
            if (!InnerCheckCanCut(rowNo, clipbrdRule, out msg))
            {
                throw new BRITETIXException(msg);
            }
        }

        /// <summary>
        /// 检测一组行是否可被剪切（检测内容见 InnerCheckCanCut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// <br/>不可被剪切时触发异常
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        private void CheckCanCut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule)
        {
            String msg;
            if (!InnerCheckCanCut(rowNoArray, clipbrdRule, out msg))
            {
                throw new BRITETIXException(msg);
            }
        }

        #region 对于接口函数的实现

        /// <summary>
        /// 检测行是否可被剪切（检测内容见 InnerCheckCanCut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="isTree">是否树形操作 dummy</param>
        /// <returns>是否可剪切</returns>
        public Boolean CanCut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, Boolean isTree)
        {
            String msg;
            // isTree has no effect on the check; it is used only by Cut.
            return this.InnerCheckCanCut(rowNo, clipbrdRule, out msg) && DoDSCanCut(rowNo, clipbrdRule);
        }

        /// <summary>
        /// 检测一组行是否可被剪切（检测内容见 InnerCheckCanCut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="isTree">是否树形操作 dummy</param>
        /// <returns>是否可剪切</returns>
        public Boolean CanCut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, Boolean isTree)
        {
            String msg;
            return this.InnerCheckCanCut(rowNoArray, clipbrdRule, out msg) && DoDSCanCut(rowNoArray, clipbrdRule);
        }

        /// <summary>
        /// 剪切行
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="isTree">是否需要树形显示支持</param>
        public void Cut(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, Boolean isTree)
        {
            CheckRowNo(rowNo);
            // Cut raises neither QueryCanCut nor QueryCanCopy; only CanCut consults subscribers.
            CheckCanCut(rowNo, clipbrdRule);

            // Copy and delete are wrapped in one update batch, and EndUpdate runs even if the
            // delete throws, leaving the rows already on the clipboard.
            BeginUpdate();
            try
            {
                // Copy must come before Delete, since the records are read from rows that the
                // delete removes.
                Copy(rowNo, clipbrdRule);
                _deleteOperator.Delete(rowNo, isTree);
            }
            finally
            {
                EndUpdate();
            }
            // Logged only after a successful cut; an exception inside the try skips it.
            DoLogCommand();
        }

        /// <summary>
        /// 剪切行
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="isTree">是否需要树形显示支持</param>
        public void Cut(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, Boolean isTree)
        {
            CheckRowNo(rowNoArray);
            CheckCanCut(rowNoArray, clipbrdRule);

            BeginUpdate();
            try
            {
                // Copy re-checks and sorts the array, so the delete below receives rows in
                // ascending order.
                Copy(rowNoArray, clipbrdRule);
                _deleteOperator.Delete(rowNoArray, isTree, true);
            }
            finally
            {
                EndUpdate();
            }
            DoLogCommand();
        }
        #endregion
    }
}
