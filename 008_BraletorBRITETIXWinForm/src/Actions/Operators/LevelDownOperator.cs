/*
 * Demotes a row one level so that it becomes a child of the previous sibling in its own view.
 * LevelDown first runs the built-in checks and throws on the first one that fails. Inside a
 * BeginUpdate/EndUpdate bracket it then points the row's parent-key field at that sibling's ID. It
 * moves the physical record to just after the sibling's last child and sets the row's order field
 * one past that child's. Finally it moves the cursor and logs the command. CanLevelDown runs the
 * same checks without throwing and, only if they pass, also asks QueryCanLevelDown listeners.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    public class LevelDownOperator : AbstractOperator
    {
        /// <summary>
        /// Backing delegate for QueryCanLevelDown. It is null when nobody has subscribed, and
        /// DoDSCanLevelDown treats that as permission.
        /// </summary>
        private DSCanLevelDownEventHandler FQueryCanLevelDown;
        public event DSCanLevelDownEventHandler QueryCanLevelDown
        {
            // Lock-free subscribe. Combine the handler with a snapshot of the field, then publish
            // only if the field still holds that snapshot. If another thread changed it in
            // between, CompareExchange returns the newer value and the loop retries with it.
            add
            {
                DSCanLevelDownEventHandler vOldValue;
                DSCanLevelDownEventHandler vCurrValue;
                do
                {
                    vOldValue = FQueryCanLevelDown;
                    DSCanLevelDownEventHandler vNewValue = (DSCanLevelDownEventHandler)Delegate.Combine(vOldValue, value);
                    vCurrValue = Interlocked.CompareExchange(ref FQueryCanLevelDown, vNewValue, vOldValue);
                } while (!ReferenceEquals(vCurrValue, vOldValue));
            }
            // Same retry loop as add, but built with Delegate.Remove. Removing a handler that is
            // not subscribed leaves the list as it was.
            remove
            {
                DSCanLevelDownEventHandler vOldValue;
                DSCanLevelDownEventHandler vCurrValue;
                do
                {
                    vOldValue = FQueryCanLevelDown;
                    DSCanLevelDownEventHandler vNewValue = (DSCanLevelDownEventHandler)Delegate.Remove(vOldValue, value);
                    vCurrValue = Interlocked.CompareExchange(ref FQueryCanLevelDown, vNewValue, vOldValue);
                } while (!ReferenceEquals(vCurrValue, vOldValue));
            }
        }

        public LevelDownOperator() 
            : base()
        {
        }

        /// <summary>
        /// Every subscriber receives one shared args object, so the IsAllow value left after the
        /// last handler runs is the answer.
        /// </summary>
        private Boolean DoDSCanLevelDown(Int32 rowNo)
        {
            if (this.FQueryCanLevelDown != null)
            {
                DSCanOperateEventArgs<Int32> vDSCanOperateEventArgs = new DSCanOperateEventArgs<Int32>(rowNo);
                this.FQueryCanLevelDown(this, vDSCanOperateEventArgs);
                return vDSCanOperateEventArgs.IsAllow;
            }
            return true;
        }

        /// <summary>
        /// Walks forward from rowNo while the rows stay deeper than the current row, which in this
        /// ordered list are its descendants. It keeps the largest record level found among those in
        /// the same view. Example: a current record at level 2 whose descendants in that view are
        /// at levels 3 and 4 gives 4.
        /// </summary>
        private Int32 GetMaxLevel(Int32 rowNo)
        {
            RowNode currRowNode = GetRowNode(rowNo);
            IGSPView currView = GetView(rowNo);
            Int32 maxLevelNo = currRowNode.RecordIntf.Level(string.Empty);
            for (Int32 i = rowNo + 1; i < DataSource.RowNodes.Count; i++)
            {
                RowNode vRow = GetRowNode(i);
                if (vRow.Level <= currRowNode.Level)
                    break;

                Int32 vLevel = vRow.RecordIntf.Level(String.Empty);
                if (GetView(i) == currView && vLevel > maxLevelNo)
                {
                    maxLevelNo = vLevel;
                }
            }
            return maxLevelNo;
        }

        /// <summary>
        /// List style demotes exactly as tree style does.
        /// </summary>
        private void DoLevelDownByListStyle(Int32 rowNo, String orderFieldName)
        {
            DoLevelDownByTreeStyle(rowNo, orderFieldName);
        }

        private void DoLevelDownByTreeStyle(Int32 rowNo, String orderFieldName)
        {
            RowNode currRowNode = GetRowNode(rowNo);
            IGSPView view = GetView(rowNo);
            RowNode prevSibling = GetPrevSibling(view, rowNo);

            // ParentKeyIndex selects the field holding the parent ID. Writing the previous
            // sibling's ID there is what makes the row its child.
            Int32 keyIndex = GetViewNode(rowNo).ParentKeyIndex;
            currRowNode.RecordIntf.SetValue(currRowNode.RecordIntf.GetFields(keyIndex).FieldName, prevSibling.RecordIntf.ID);

            // find the last child whose level is equals to prevSibling , right most
            RowNode endrow = GetLastChild(view, GetPrevSiblingRowNo(view, rowNo));
            // When no last child is found, the key change stands but the record is neither moved
            // nor renumbered.
            if (endrow != null)
            {
                // Modified 2012-02-02 修改超级脚弹窗双击返回时，单据内容显示异常缺陷
                // 如果endrow的物理记录是整个表的第N条记录，那么将当前记录移动到物理的N+1位置上,如同下移一样
                if ((endrow.RecordIntf.RecNo) == (endrow.RecordIntf.Table.RecordCount - 1))
                    view.Table.Move(currRowNode.RecordIntf.RecNo, endrow.RecordIntf.RecNo);
                else
                    view.Table.Move(currRowNode.RecordIntf.RecNo, endrow.RecordIntf.RecNo + 1);

                // An empty order field name falls back to "_SeqNo". Tables without that field skip
                // renumbering.
                if (string.IsNullOrEmpty(orderFieldName))
                    orderFieldName = "_SeqNo";
                // Example: endrow has order 7, so the current record gets 8. Only the moved record
                // is written; other rows keep their values.
                if (currRowNode.RecordIntf.FindField(orderFieldName) != null)
                    currRowNode.RecordIntf.SetAsInteger(orderFieldName, endrow.RecordIntf.GetAsInteger(orderFieldName) + 1);
            }
        }

        private void CheckCanLevelDown(Int32 rowNo, Boolean isTree, Int32 maxLevel)
        {
            String vMsg;
            if (!InnerCheckCanLevelDown(rowNo, isTree, maxLevel, out vMsg))
                throw new BRITETIXException(vMsg);
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure sets msg. On success msg is the
        /// empty string.
        /// </summary>
        internal Boolean InnerCheckCanLevelDown(Int32 rowNo, Boolean isTree, Int32 maxLevel, out String msg)
        {
            if (GetRowNode(rowNo) == null)
            {
                msg = string.Format(AbstractOperator.SInvalidRowNo, rowNo);
                return false;
            }

            if (IsAloneRowNo(rowNo))
            {
                msg = AbstractOperator.SAloneRowNodeCanNotLevel;
                return false;
            }

            // A ParentKeyIndex of -1 means the view has no field that can hold a parent ID, so
            // there is nothing to rewrite.
            if (GetViewNode(rowNo).ParentKeyIndex == -1)
            {
                msg = AbstractOperator.SCanNotLevelNoParentKeyTable;
                return false;
            }

            if (GetPrevSibling(GetView(rowNo), rowNo) == null)
            {
                msg = AbstractOperator.SInvalidTreeLevelDown;
                return false;
            }

            if (GetView(rowNo).Table.TableSchema.RowRefEnable)
            {
                msg = AbstractOperator.SCanNotMoveRowRefTable;
                return false;
            }

            // The rule matcher is optional. When it is present, it can veto the demotion.
            if (RuleMatcher != null && RuleMatcher.MatchRejectLevelRule(rowNo, 0, -1, 0))
            {
                msg = AbstractOperator.SMatchRejectLevelDownRule;
                return false;
            }

            // A maxLevel of -1 turns the limit off. Otherwise the deepest level in the subtree
            // plus one must not exceed maxLevel. Example: maxLevel 4 with a deepest level of 4
            // gives 5 > 4, so the demotion is rejected.
            if (maxLevel != -1 && GetMaxLevel(rowNo) + 1 > maxLevel)
            {
                msg = SOverflowMaxLevel;
                return false;
            }

            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so listeners are raised only when every built-in check
        /// passes.
        /// </summary>
        public Boolean CanLevelDown(Int32 rowNo, Boolean isTree, Int32 maxLevel, out String msg)
        {
            return InnerCheckCanLevelDown(rowNo, isTree, maxLevel, out msg) && DoDSCanLevelDown(rowNo);
        }

        public void LevelDown(Int32 rowNo, Boolean isTree, Int32 maxLevel, String orderFieldName)
        {
            CheckRowNo(rowNo);
            // Throws BRITETIXException with the first failed check's message. Unlike CanLevelDown,
            // listeners are not consulted.
            CheckCanLevelDown(rowNo, isTree, maxLevel);

            // 改变记录的层次和顺序：将当前记录移动到上一条兄弟记录的下面，成为其子记录。
            BeginUpdate();
            // EndUpdate sits in finally so the update bracket is closed even when the move throws.
            // The exception still propagates and skips the cursor move and the logging.
            try
            {
                if (isTree)
                    DoLevelDownByTreeStyle(rowNo, orderFieldName);
                else
                    DoLevelDownByListStyle(rowNo, orderFieldName);
            }
            finally
            {
                EndUpdate();
            }

            // 缩进成功后，定位到该记录
            IGSPRecord rec = GetRowNode(rowNo).RecordIntf;
            // The cursor moves only for a non-alone record and only when CursorMoveKind is Auto.
            // The record is looked up at rowNo after the update.
            if (!rec.IsAlone() && (DataSource.CursorMoveKind == CursorMoveKind.Auto))
                DataSource.CurrentRecord = rec;

            // Reached only when the demotion finished without an exception.
            DoLogCommand();
        }
    }
}
