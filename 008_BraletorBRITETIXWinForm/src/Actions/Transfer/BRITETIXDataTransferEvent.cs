using System;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer
{
    #region Delgates
    /// <summary>
    /// 移动记录归属节点后执行
    /// </summary>
    public delegate void BRITETIXDataTransferAfterInsertEventHandler(object sender, BRITETIXDataTransferAfterInsertEventArgs e);

    /// <summary>
    /// 移动记录归属节点前执行
    /// </summary>
    public delegate void BRITETIXDataTransferBeforeInsertEventHandler(object sender, BRITETIXDataTransferBeforeInsertEventArgs e);

    /// <summary>
    /// 是否允许移动记录归属节点
    /// </summary>
    public delegate void BRITETIXDataTransferMatchRecordEventHandler(object sender, BRITETIXDataTransferMatchRecordEventArgs e);

    /// <summary>
    /// 覆盖字段值前执行
    /// </summary>
    public delegate void TGSPDataTransferBeforeOverrideEventHandler(object sender, TGSPDataTransferBeforeOverrideEventArgs e);

    /// <summary>
    /// 覆盖字段值后执行
    /// </summary>
    public delegate void TGSPDataTransferAfterOverrideEventHandler(object sender, TGSPDataTransferAfterOverrideEventArgs e);

    /// <summary>
    /// 更新计算字段前执行
    /// </summary>
    public delegate void TGSPDataTransferBeforeUpdateExprFieldEventHandler(object sender, TGSPDataTransferBeforeUpdateExprFieldEventArgs e);

    /// <summary>
    /// 出错时执行
    /// </summary>
    public delegate void TGSPDataTransferErrorEventHandler(object sender, TGSPDataTransferErrorEventArgs e);

    /// <summary>
    /// 数据传递进度发生变化，可以根据进度更新进度条
    /// </summary>
    public delegate void DataTransferProgressChangedEventHandler(object sender, DataTransferProgressChangedEventArgs e);

    /// <summary>
    /// 传递表事件
    /// </summary>
    public delegate void DataTransferTransferTableEventHandler(object sender, DataTransferTransferTableEventArgs e);
    #endregion

    #region Delegates

    /// <summary>
    /// 插入数据的执行委托
    /// </summary>
    public delegate bool DataTransferInsertExecutor(DataTransferContext context, IGSPRecord record);
    #endregion

    #region Enums

    /// <summary>
    /// 传递过程中发生错误的类型
    /// </summary>
    [Serializable]
    public enum DataTransferErrorType
    {
        /// <summary>
        /// Describes the kind of failure reported to the error event handler.
        /// </summary>
        etUnknown,
        /// <summary>
        /// 尝试给非空字段赋值NULL
        /// </summary>
        etFieldValueIsNull,
        /// <summary>
        /// The value breaks a uniqueness constraint.
        /// </summary>
        etFieldValueNotIsUnique,
        /// <summary>
        /// The value is outside the range of the field.
        /// </summary>
        etFieldValueOverflow,
        etConstraint,
        etInvalidFieldValue,
        /// <summary>
        /// 计算源数据相关表达式时出错，常见的情况是表达式语法错误
        /// </summary>
        etEvalSourceExpr,
        /// <summary>
        /// 向表中添加数据时出错
        /// error occurs when append a record to a table
        /// </summary>
        etAppendRecord,
        /// <summary>
        /// 无效的记录层次，一般是因为关联字段未正确设置而导致根据编码判断数据时，
        /// 根据编码计算不出正确的层次信息而导致
        /// </summary>
        etInvalidRecordLevel,
        /// <summary>
        /// 错误级，通过某个节点移动记录到下级时发生的错误
        /// </summary>
        etMasterRecordIsLeaf,
        /// <summary>
        /// The remaining types report required fields, rules, records or associated records that
        /// match nothing, or an override that matched more than one record.
        /// </summary>
        etRequiredFieldNotMatch,
        etRecordRuleNotMatch,
        etRecordNotMatch,
        etRecordMultiOverride,
        etAssocRecordNotMatch
    }

    /// <summary>
    /// 传递过程出错后的处理方式 
    /// </summary>
    [Serializable]
    public enum DataTransferErrorAction
    {
        /// <summary>
        /// 中断传递,回滚
        /// </summary>
        htRollback,
        /// <summary>
        /// Apart from rollback, an error is either ignored and the transfer goes on, or only the
        /// field or the whole record is skipped.
        /// </summary>
        htContinue,
        htIgnoreField,
        htIgnoreRecord
    }

    /// <summary>
    /// Marks whether the process is transferring data or switching to runtime mode.
    /// </summary>
    [Serializable]
    public enum DataTransferState
    {
        /// <summary>
        /// The plain transfer state.
        /// </summary>
        dtsTransfer,
        dtsSwitchRuntimeMode
    }
    #endregion
}
