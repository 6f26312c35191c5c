/*
 * Moves a row one position down within a data source, as a tree node or as a list row, after a set
 * of rule checks. CanMoveDown and MoveDown share InnerCheckCanMoveDown, which returns a message
 * instead of throwing. CanMoveDown also asks QueryCanMoveDown subscribers. MoveDown turns a failed
 * check into a BRITETIXException and then moves the row inside an update bracket and a transaction
 * from the MoveOperator base. After a successful move the moved record can become the current
 * record, and the command is logged.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    /// <summary>
    /// 下移记录的高级操作逻辑类。
    /// </summary>
    public class MoveDownOperator : MoveOperator
    {
        /// <summary>
        /// 查询是否允许下移触发的事件。
        /// </summary>
        public event DSCanMoveDownEventHandler QueryCanMoveDown;

        /// <summary>
        /// 检查指定行是否可以下移。
        /// </summary>
        /// <param name="rowNo">行序号。</param>
        /// <param name="isTree">是否为树型表。</param>
        /// <param name="includeChild">是否替换子行。</param>
        /// <returns>是否可以下移。</returns>
        public bool CanMoveDown(int rowNo, bool isTree, bool includeChild)
        {
        	string msg;
            // The && short-circuits, so QueryCanMoveDown subscribers are asked only when the
            // built-in checks have already passed; the message is discarded here.
            return InnerCheckCanMoveDown(rowNo, isTree, includeChild, out msg) && DoDSCanMoveDown(rowNo); 
        }

        /// <summary>
        /// With no subscribers a move is allowed; otherwise the IsAllow value left in the args
        /// after the handlers run decides.
        /// </summary>
        private bool DoDSCanMoveDown(int rowNo)
        {
            if (this.QueryCanMoveDown != null)
            {
                DSCanOperateEventArgs<int> args = new DSCanOperateEventArgs<int>(rowNo);
                this.QueryCanMoveDown(this, args);
                return args.IsAllow;
            }
            return true;
        }

        /// <summary>
        /// 将现有行下移。
        /// </summary>
        /// <param name="rowNo">行序号。</param>
        /// <param name="isTree">是否为树型表。</param>
        /// <param name="includeChild">是否替换子行。</param>
        /// <param name="orderFieldName">序号字段名。</param>
        public void MoveDown(int rowNo, bool isTree, bool includeChild, string orderFieldName)
        {
            CheckRowNo(rowNo);
            // Only the built-in rules are enforced here; the QueryCanMoveDown event is consulted
            // by CanMoveDown, not by MoveDown.
            CheckCanMoveDown(rowNo, isTree, includeChild);
            // The record, not its row number, is kept because the move changes which row number
            // the record occupies.
            IGSPRecord record = GetRowNode(rowNo).RecordIntf;
            // The update bracket encloses the transaction and is closed in the finally block
            // whether the move succeeds or fails.
            BeginUpdate();
            try
            {
                base.BeginTransaction();
                try
                {
                    if (isTree)
                    {
                        DoMoveDownByTreeStyle(rowNo, includeChild, orderFieldName);
                    }
                    else
                    {
                        DoMoveDownByListStyle(rowNo, includeChild, orderFieldName);
                    }
                    base.EndTransaction();
                }
                catch (System.Exception e)
                {
                    // The transaction is rolled back before rethrowing. The caller gets a
                    // BRITETIXException that carries only the message of the original exception.
                    base.RollBack();
                    throw new BRITETIXException(e.Message);
                }
            }
            finally
            {
                base.EndUpdate();
            }
            // Reached only on success, since failures rethrow above; the cursor follows the moved
            // record when the data source moves its cursor automatically and the record is not
            // alone.
            if (!record.IsAlone() && base.DataSource.CursorMoveKind == CursorMoveKind.Auto)
            {
                base.DataSource.CurrentRecord = record;
            }
            this.DoLogCommand();
        }

        private void CheckCanMoveDown(int rowNo, bool isTree, bool includeChild)
        {
        	string msg;
            if(!InnerCheckCanMoveDown(rowNo, isTree, includeChild, out msg))
            {
            	throw new BRITETIXException(msg);
            }
        }

        /// <summary>
        /// Checks run in order and the first failure sets msg and returns false. The row must exist
        /// and must not be the last row. A tree move needs a next sibling, and a list move with
        /// children needs a record further down. Finally, no reject rule may match.
        /// </summary>
        private bool InnerCheckCanMoveDown(int rowNo, bool isTree, bool includeChild, out string msg)
        {
            if (base.GetRowNode(rowNo) == null)
            {
            	msg = String.Format(SInvalidRowNo, rowNo);
            	return false;
            }
            // Row numbers are zero-based, so with 5 row nodes, row 4 is rejected while row 3
            // passes.
            if (rowNo >= base.DataSource.RowNodes.Count - 1)
            {
            	msg = SLastRowCanNotMoveDown;
            	return false;
            }

            // A tree row without a next sibling may still move when IsValidAloneRowNoMove accepts
            // it.
            if (isTree && base.GetNextSibling(base.GetView(rowNo), rowNo) == null && !IsValidAloneRowNoMove(rowNo))
            {
            	msg = SInvalidTreeMoveUp;
            	return false;
            }

            if (!isTree)
            {
                if (includeChild)
                {
                    if (base.GetNextSibling(base.GetView(rowNo), rowNo) == null)
                    {
                        int brotherNo = base.GetNextRowNoExcludeChild(rowNo);
                        if (brotherNo == -1)
                        {
                        	msg = SCanNotMoveDown;
                        	return false;
                        }
                        // Starting from brotherNo, the next record is searched in the row's own
                        // view when its parent row shares that view, and otherwise in the parent's
                        // view.
                        if (base.GetView(base.GetParentRowNo(rowNo)) == base.GetView(rowNo))
                        {
                            int newRowNo = this.GetNextRecord(GetView(rowNo), brotherNo);
                            if (newRowNo == -1)
                            {
                            	msg = SCanNotMoveDown;
                            	return false;
                            }
                        }
                        else
                        {
                            int newRowNo = this.GetNextRecord(GetView(GetParentRowNo(rowNo)), brotherNo);
                            if (newRowNo == -1)
                            {
                            	msg = SCanNotMoveDown;
                            	return false;
                            }
                        }
                    }
                }
            }
            if (this.RuleMatcher != null)
            {
                // The third argument is -1 for a downward move, where the upward check passes 1;
                // tree and includeChild are passed as 1 for true and -1 for false.
                if (this.RuleMatcher.MatchRejectMoveRule(rowNo, isTree ? 1 : -1, -1, includeChild ? 1 : -1))
                {
                	msg = SMatchRejectMoveDownRule;
                	return false;
                }
            }
            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// 指定行是否拍单成功后的悬空行的下移。
        /// </summary>
        /// <param name="rowNo">行号。</param>
        /// <returns>返回判断的结果。</returns>
        public bool IsValidAloneRowNoMove(int rowNo)
        {
            return rowNo > 0 && IsAloneRowNo(rowNo - 1) && IsMasterDetailView(rowNo, rowNo - 1);
        }
    }
}
