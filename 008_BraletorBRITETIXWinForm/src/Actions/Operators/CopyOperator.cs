/*
 * Checks whether rows of the bound data source may be copied and then hands their records to a
 * clipboard executer. Each public Copy validates row numbers, runs InnerCheckCanCopy and throws
 * BRITETIXException with its message on failure, then fetches the records and calls DoCopy.
 * CanCopy runs the same inner check without throwing and, only if it passes, raises QueryCanCopy
 * so subscribers may veto. BeforeCopyToClipbrd and QueryClipbrdFmtStr keep no handlers of their
 * own but forward subscriptions to the executer.
 */
using System;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    /// <summary>
    /// Braletor.BRITETIX.WinForm.Actions.Operators.CopyOperator 
    /// 定义了数据拷贝相关事件
    /// </summary>
    public class CopyOperator : AbstractOperator
    {
        /// <summary>
        /// Created in the constructor and never reassigned here, so the forwarding event accessors
        /// always have a target.
        /// </summary>
        private TGSPClipbrdExecuter _clipbrdExecuter;
        /// <summary>
        /// 是否允许拷贝操作 事件
        /// </summary> 
        public event DSCanCopyEventHandler QueryCanCopy;

        /// <summary>
        /// 拷贝前的数据准备工作 事件   
        /// </summary>       
        public event TGSPBeforeCopyToClipbrdEventHandler BeforeCopyToClipbrd
        {
            add
            {
                // The handler is stored on the executer, so it is raised from the executer's copy
                // process rather than by this operator.
                _clipbrdExecuter.OnBeforeCopyToClipbrd += value;
            }
            remove
            {
                _clipbrdExecuter.OnBeforeCopyToClipbrd -= value;
            }
        }

        /// <summary>
        /// 向剪贴板写数据时 向剪贴板中写自定义格式 事件
        /// <br/>向剪贴板添加自定义格式，可以实现通过某一数据表复制的数据粘贴到另一数据表的操作
        /// </summary>
        public event TGSPQueryClipbrdFmtStrEventHandler QueryClipbrdFmtStr
        {
            add
            {
                // Same forwarding as above; removing a handler that was never added is a no-op by
                // delegate semantics.
                _clipbrdExecuter.OnQueryClipbrdFmtStr += value;
            }
            remove
            {
                _clipbrdExecuter.OnQueryClipbrdFmtStr -= value;
            }
        }

        /// <summary>
        /// Braletor.BRITETIX.WinForm.Actions.Operators.CopyOperator 构造函数
        /// </summary>
        public CopyOperator() : base()
        {
            _clipbrdExecuter = new TGSPClipbrdExecuter();
        }

        /// <summary>
        /// 判断单行数据是否可拷贝 用于剪切和复制
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <returns>是否可拷贝</returns>
        private Boolean DoDSCanCopy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule)
        {
            // Wraps the single row in a one-element array so subscribers receive the same argument
            // shape for one row or many.
            return DoDSCanCopy(new Int32[] { rowNo }, clipbrdRule);
        }

        /// <summary>
        /// 判断多行数据是否可拷贝 用于剪切和复制
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <returns>是否可拷贝</returns>
        private Boolean DoDSCanCopy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule)
        {
            // With no subscriber copying is allowed. All handlers share one argument object whose
            // IsAllow starts true, so the last handler to assign IsAllow decides the result.
            if (QueryCanCopy != null)
            {
                TGSPDataSourceCanCutCopyEventArgs e = new TGSPDataSourceCanCutCopyEventArgs(rowNoArray, clipbrdRule);
                QueryCanCopy(this, e);
                return e.IsAllow;
            }
            return true;
        }

        /// <summary>
        /// 复杂复制行操作前的检测 
        /// <br/>检测项：
        /// <br/>行号有效性检测
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="msg">不可复制的原因 true时可空</param>
        /// <returns>是否可拷贝</returns>
        internal Boolean InnerCheckCanCopy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, out String msg)
        {
            // A row number counts as valid only when GetRowNode finds a node for it; otherwise msg
            // carries SInvalidRowNo formatted with that number.
            if (GetRowNode(rowNo) != null)
            {
                msg = String.Empty;
                return true;
            }
            msg = String.Format(SInvalidRowNo, rowNo);
            return false;
        }

        /// <summary>
        /// 复杂复制多行操作前的检测 
        /// <br/>检测项：
        /// <br/>行号有效性检测
        /// <br/>必须是同父下的所有子结点或同一张表的数据才可以进行操作 
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <param name="msg">不可复制的原因 true时可空</param>
        /// <returns>是否可拷贝</returns>
        internal Boolean InnerCheckCanCopy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, out String msg)
        {
            // A null or empty array skips every check and is rejected with SCanNotCopyEmptyArray.
            if (rowNoArray != null && rowNoArray.Length > 0)
            {
                //（1）行号有效性检测
                for (Int32 i = 0; i < rowNoArray.Length; i++)
                {
                    // The first invalid row ends the check, and the single-row overload's message
                    // is passed straight out through msg.
                    if (!InnerCheckCanCopy(rowNoArray[i], clipbrdRule, out msg))
                    {
                        return false;
                    }
                }

                //（2）
                Array.Sort(rowNoArray);
                // The Array.Sort above reorders the caller's array in place, so the lowest row
                // number becomes the first candidate master and later code sees the sorted order.
                Int32 masterRowNo = rowNoArray[0];
                RowNode firRowNode = GetRowNode(masterRowNo);
                Int32 masterLevel = firRowNode.Level;
                IGSPTable begTable = firRowNode.RecordIntf.Table;
                // Each later row is compared with the master chosen so far, so the outcome depends
                // on the sorted order.
                for (Int32 i = 1; i < rowNoArray.Length; i++)
                {
                    RowNode tmpRowNode = GetRowNode(rowNoArray[i]);
                    if (tmpRowNode.RecordIntf.Table == begTable)
                    {
                        // A same-table row whose level is not deeper replaces the master. Example:
                        // sorted rows 3 (level 2), 5 (level 1), 7 (level 1); row 5 replaces 3
                        // because 1 <= 2, then row 7 replaces 5 because 1 <= 1.
                        if (tmpRowNode.Level <= masterLevel)
                        {
                            masterRowNo = rowNoArray[i];
                            masterLevel = tmpRowNode.Level;
                        }
                        continue;
                    }
                    else
                    {
                        // A row from a different table passes only when the data source reports a
                        // master-detail relation between the current master and that row; any
                        // other relation rejects the whole set.
                        if (DataSource.RowNodes.GetRowRelation(masterRowNo, rowNoArray[i]) == RowRelation.MasterDetail)
                        {
                            continue;
                        }
                        else
                        {
                            msg = SCanNotCopyDiffTable;
                            return false;
                        }
                    }
                }
                msg = String.Empty;
                return true;
            }
            msg = SCanNotCopyEmptyArray;
            return false;
        }

        /// <summary>
        /// 检测行是否可被拷贝（检测内容见 InnerCheckCanCopy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// <br/>不可复制时触发异常GSPException
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        private void CheckCanCopy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule)
        {
            String msg = null;
            if (!InnerCheckCanCopy(rowNo, clipbrdRule, out msg))
            {
                throw new BRITETIXException(msg);
            }
        }

        /// <summary>
        /// 检测一组行是否可被拷贝（检测内容见 InnerCheckCanCopy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// <br/>不可复制时触发异常GSPException
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        private void CheckCanCopy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule)
        {
            String msg = null;
            if (!InnerCheckCanCopy(rowNoArray, clipbrdRule, out msg))
            {
                throw new BRITETIXException(msg);
            }
        }

        #region 对于接口函数的实现

        /// <summary>
        /// 检测行是否可被拷贝（检测内容见 InnerCheckCanCopy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <returns>是否可拷贝</returns>
        public Boolean CanCopy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule)
        {
            String msg;
            // Short-circuit evaluation means QueryCanCopy is raised only for rows that pass the
            // inner check; the failure message is discarded.
            return this.InnerCheckCanCopy(rowNo, clipbrdRule, out msg) && DoDSCanCopy(rowNo, clipbrdRule);
        }

        /// <summary>
        /// 检测一组行是否可被拷贝（检测内容见 InnerCheckCanCopy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule, out String msg) 函数的描述）
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        /// <returns>是否可拷贝</returns>
        public Boolean CanCopy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule)
        {
            String msg;
            // Same order as the single-row form; the inner check also sorts the passed array in
            // place before subscribers see it.
            return this.InnerCheckCanCopy(rowNoArray, clipbrdRule, out msg) && DoDSCanCopy(rowNoArray, clipbrdRule);
        }

        /// <summary>
        /// 复制行
        /// </summary>
        /// <param name="rowNo">行号</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        public void Copy(Int32 rowNo, BRITETIXClipbrdRule clipbrdRule)
        {
            // Validation and the copy check both come before the record is fetched; either one
            // throwing means nothing reaches the executer.
            CheckRowNo(rowNo);
            CheckCanCopy(rowNo, clipbrdRule);
            IGSPRecord rowRecord = GetRecord(rowNo);
            _clipbrdExecuter.DoCopy(rowNo, rowRecord, clipbrdRule);
        }

        /// <summary>
        /// 复制行
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        public void Copy(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule)
        {
            CheckRowNo(rowNoArray);
            CheckCanCopy(rowNoArray, clipbrdRule);
            IGSPRecordList rowRecords = GetRecords(rowNoArray);
            // CheckCanCopy sorted this same array, so the first element is the lowest row number,
            // not necessarily the master row picked during the check.
            _clipbrdExecuter.DoCopy(rowNoArray[0], rowRecords, clipbrdRule);
        }
        #endregion
    }
}
