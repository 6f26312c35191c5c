/*
 * Moves a row one position up, in tree or list style, following the same pattern as the move-down
 * operator. InnerCheckCanMoveUp evaluates the rules and returns a message, CheckCanMoveUp turns a
 * failure into a BRITETIXException, and CanMoveUp adds the QueryCanMoveUp vote. MoveUp validates,
 * runs the move in an update bracket and a transaction, and rolls back on error. It then may make
 * the moved record current and logs the command.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    /// <summary>
    /// 上移记录的高级操作逻辑类。
    /// </summary>
    public class MoveUpOperator : MoveOperator
    {
        /// <summary>
        /// 查询是否允许上移触发的事件。
        /// </summary>
        public event DSCanMoveUpEventHandler QueryCanMoveUp;
        /// <summary>
        /// 构造函数。
        /// </summary>
        public MoveUpOperator()
        {
        }

        /// <summary>
        /// 检查是否可以将指定行号上移。
        /// </summary>
        /// <remarks>
        /// 不满足上移项的条件时抛出GSPException异常。
        /// </remarks>
        /// <param name="rowNo">指定上移的行号。</param>
        /// <param name="includeChild">包括子孙记录一起上移。</param>
        private void CheckCanMoveUp(int rowNo, bool isTree, bool includeChild)
        {
        	string msg;
        	if(!InnerCheckCanMoveUp(rowNo, isTree, includeChild, out msg))
        	{
        		throw new BRITETIXException(msg);
        	}
        }

        /// <summary>
        /// No subscribers means allowed; otherwise the IsAllow value left by the handlers decides.
        /// </summary>
        private bool DoDSCanMoveUp(int rowNo)
        {
            if (this.QueryCanMoveUp != null)
            {
                DSCanOperateEventArgs<int> args = new DSCanOperateEventArgs<int>(rowNo);
                this.QueryCanMoveUp(this, args);
                return args.IsAllow;
            }
            return true;
        }
        
        /// <summary>
        /// 指定行是否拍单成功后的悬空行的上移。
        /// </summary>
        /// <param name="rowNo">行号。</param>
        /// <returns>返回判断的结果。</returns>
        public bool IsValidAloneRowNoMove(int rowNo)
        {
            // True only for rows after the first whose preceding row is alone and forms a
            // master-detail pair with this row; row 0 always yields false.
            return rowNo > 0 && IsAloneRowNo(rowNo - 1) && IsMasterDetailView(rowNo, rowNo - 1);
        }
        internal bool InnerCheckCanMoveUp(int rowNo, bool isTree, bool includeChild, out string msg)
        {
            if (base.GetRowNode(rowNo) == null)
            {
            	msg = String.Format(SInvalidRowNo, rowNo);
            	return false;
            }

            #region    不是第一行
            // Row 0 has nothing above it, so it can never move up.
            if (rowNo == 0)
            {
            	msg = SCanNotMoveUpFirstRow;
            	return false;
            }
            #endregion

            #region   树型数据移动
            // A tree row that is first among its siblings may move up only when
            // IsValidAloneRowNoMove accepts it.
            if (isTree && base.GetPrevSibling(base.GetView(rowNo), rowNo) == null &&
                !IsValidAloneRowNoMove(rowNo))
            {
            	msg = SInvalidTreeMoveUp;
            	return false;
            }
            #endregion

            #region  列表数据移动
            if (!isTree)
            {
                if (includeChild)
                {
                    // A row with a previous sibling passes this block. A row without one still
                    // moves up only when it has a parent row and that parent has a previous row in
                    // its own view. Both lookups use -1 for absent.
                    RowNode brotherNode = base.GetPrevSibling(base.GetView(rowNo), rowNo);
                    int parentRowNo = base.GetParentRowNo(rowNo);
                    int parentBrotherRowNo = -1;
                    if (parentRowNo != -1)
                    {
                        parentBrotherRowNo = base.GetPrevRowNo(base.GetView(parentRowNo), parentRowNo);
                    }
                    if (brotherNode == null)
                    {
                        if (parentRowNo == -1)
                        {
                        	msg = SInvalidIncludeChildMoveUp;
                        	return false;
                        }
                        if (parentBrotherRowNo == -1)
                        {
                        	msg = SInvalidIncludeChildMoveUp;
                        	return false;
                        }

                    }
                }
            }
            #endregion
            if (this.RuleMatcher != null)
            {
                // The third argument 1 marks an upward move; the booleans are passed as 1 or -1.
                if (this.RuleMatcher.MatchRejectMoveRule(rowNo, isTree ? 1 : -1, 1, includeChild ? 1 : -1))
                {
                	msg = SMatchRejectMoveUpRule;
                	return false;
                }
            }
            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// 检查是否可以将指定行号上移。
        /// </summary>
        /// <param name="rowNo">指定上移的行号。</param>
        /// <param name="includeChild">包括子孙记录一起上移。</param>
        /// <returns>是否可以上移。</returns>
        public bool CanMoveUp(int rowNo, bool isTree, bool includeChild)
        {
        	string msg;
        	// The event is raised only when the built-in checks pass, because && short-circuits.
        	return InnerCheckCanMoveUp(rowNo, isTree, includeChild, out msg) && DoDSCanMoveUp(rowNo);        	
        }

        /// <summary>
        /// 上移记录。
        /// </summary>
        /// <param name="rowNo">指定上移的行号。</param>
        /// <param name="includeChild">包括子孙记录一起上移。</param>
        /// <param name="orderFieldName">序号字段名。</param>
        public void MoveUp(int rowNo, bool isTree, bool includeChild, string orderFieldName)
        {
            CheckRowNo(rowNo);
            // Only the built-in rules are enforced here; the QueryCanMoveUp event is not
            // consulted.
            CheckCanMoveUp(rowNo, isTree, includeChild);
            // Captured before the move, since the record's row number changes once it moves.
            IGSPRecord record = base.GetRowNode(rowNo).RecordIntf;
            this.BeginUpdate();
            try
            {
                base.BeginTransaction();
                try
                {
                    if (isTree)
                    {
                        DoMoveUpByTreeStyle(rowNo, includeChild, orderFieldName);
                    }
                    else
                    {
                        DoMoveUpByListStyle(rowNo, includeChild, orderFieldName);
                    }
                    base.EndTransaction();
                }
                catch (System.Exception e)
                {
                    // The rollback happens inside the update bracket, so EndUpdate in the finally
                    // block runs after the data has been restored.
                    base.RollBack();
                    throw new BRITETIXException(e.Message);
                }
            }
            finally
            {
                this.EndUpdate();
            }
            // Reached only after a successful move; in automatic cursor mode the cursor follows
            // the moved record unless the record is alone.
            if (!record.IsAlone() && base.DataSource.CursorMoveKind == CursorMoveKind.Auto)
            {
                base.DataSource.CurrentRecord = record;
            }
            this.DoLogCommand();
        }
    }
}
