/*
 * Promotes a row one level out of its parent. LevelUp validates through InnerCheckCanLevelUp, with
 * CheckCanLevelUp turning a failure into an exception. Inside an update bracket,
 * DoLevelUpByTreeStyle copies the parent's own parent key into the row and moves the physical
 * record to just after the former parent. It optionally lets the row adopt the siblings that
 * followed it, and shifts order values so the row sits directly after its parent. LevelUp then
 * moves the cursor to the record and logs. CanLevelUp runs the same checks silently and then asks
 * QueryCanLevelUp listeners.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    public class LevelUpOperator : AbstractOperator
    {
        /// <summary>
        /// Backing delegate for QueryCanLevelUp. Null means no listener, which DoDSCanLevelUp
        /// treats as permission.
        /// </summary>
        private DSCanLevelUpEventHandler FQueryCanLevelUp;
        public event DSCanLevelUpEventHandler QueryCanLevelUp
        {
            // CompareExchange retry loop. The combined list is published only if no other thread
            // replaced the field since it was read; otherwise the loop retries with the newer
            // value.
            add
            {
                DSCanLevelUpEventHandler vOldValue;
                DSCanLevelUpEventHandler vCurrValue;
                do
                {
                    vOldValue = FQueryCanLevelUp;
                    DSCanLevelUpEventHandler vNewValue = (DSCanLevelUpEventHandler)Delegate.Combine(vOldValue, value);
                    vCurrValue = Interlocked.CompareExchange(ref FQueryCanLevelUp, vNewValue, vOldValue);
                } while (!ReferenceEquals(vCurrValue, vOldValue));
            }
            // Mirror of add, using Delegate.Remove in the same retry loop.
            remove
            {
                DSCanLevelUpEventHandler vOldValue;
                DSCanLevelUpEventHandler vCurrValue;
                do
                {
                    vOldValue = FQueryCanLevelUp;
                    DSCanLevelUpEventHandler vNewValue = (DSCanLevelUpEventHandler)Delegate.Remove(vOldValue, value);
                    vCurrValue = Interlocked.CompareExchange(ref FQueryCanLevelUp, vNewValue, vOldValue);
                } while (!ReferenceEquals(vCurrValue, vOldValue));
            }
        }

        public LevelUpOperator() 
            : base()
        {
        }

        /// <summary>
        /// Turns a failed check into a BRITETIXException that carries the check's message.
        /// </summary>
        private void CheckCanLevelUp(Int32 rowNo, Boolean fixedPos, Boolean AIsTree)
        {
            String vMsg;
            if (!InnerCheckCanLevelUp(rowNo, fixedPos, out vMsg))
                throw new BRITETIXException(vMsg);
        }

        /// <summary>
        /// One args object is shared by all handlers, so the IsAllow value left by the last handler
        /// decides.
        /// </summary>
        private Boolean DoDSCanLevelUp(Int32 rowNo)
        {
            if (this.FQueryCanLevelUp != null)
            {
                DSCanOperateEventArgs<Int32> vDSCanOperateEventArgs = new DSCanOperateEventArgs<Int32>(rowNo);
                this.FQueryCanLevelUp(this, vDSCanOperateEventArgs);
                return vDSCanOperateEventArgs.IsAllow;
            }
            return true;
        }

        /// <summary>
        /// List style promotes the same way as tree style.
        /// </summary>
        private void DoLevelUpByListStyle(Int32 rowNo, Boolean fixedPos, String orderFieldName)
        {
            DoLevelUpByTreeStyle(rowNo, fixedPos, orderFieldName);
        }

        private void DoLevelUpByTreeStyle(Int32 rowNo, Boolean fixedPos, String orderFieldName)
        {
            // 记录的左缩进－记录的父记录节点改变
            //
            // 主从表移动的基本思想：移动记录，然后改变下级表的关联键，从而改变所有记录之间的父子关系。
            // 主从表记录自身的移动并未发生改变，但当前空间可能发生了改变。

            RowNode vCurrRowNode = GetRowNode(rowNo);        // 当前记录
            ViewNode vCurrViewNode = GetViewNode(rowNo);     // 当前记录所在的节点
            IGSPView vCurrView = GetView(rowNo);
            // The parent is searched in the row's own view. Null means the row has no parent
            // there, which selects the else branch below.
            RowNode vParentRowNode = GetParent(vCurrView, rowNo);// 当前记录的上级记录	
            // 当返回Null表示为根，此时不触发【记录上移】动作
            if (vParentRowNode != null)
            {
                List<RowNode> vChildRowNodes = null;
                // Following siblings are collected before the key and position change. The list
                // therefore names the rows that sat below this one under the old parent.
                if (fixedPos)
                    vChildRowNodes = GetNextSiblingRowNodes(rowNo, false);

                // 当前记录的父记录（parentRowNode中的记录）为新的父记录
                // 修改下级（本级以下）表（目前认为D表以下的级次都一样）中的记录连接的主表键（设置为parentRowNode）
                // 如：D表需要修改关联C表的关联键（从M改为L）
                String vFieldName = vCurrRowNode.RecordIntf.GetFields(vCurrViewNode.ParentKeyIndex).FieldName;
                // Copying the parent's own parent-key value makes the row a sibling of its former
                // parent. When that value is null, the row's key is set to null as well.
                if (vParentRowNode.RecordIntf.GetIsNullOf(vCurrViewNode.ParentKeyIndex))
                    vCurrRowNode.RecordIntf.SetIsNull(vFieldName, true);
                else
                    vCurrRowNode.RecordIntf.SetValue(vFieldName, vParentRowNode.RecordIntf.GetAsIntegerOf(vCurrViewNode.ParentKeyIndex));

                // 将当前记录移动到父记录之后；父记录为表中最后一条记录时，移动到父记录的位置
                if (vParentRowNode.RecordIntf.RecNo == vParentRowNode.RecordIntf.Table.RecordCount - 1)
                    vCurrView.Table.Move(vCurrRowNode.RecordIntf.RecNo, vParentRowNode.RecordIntf.RecNo); // 对IGSPTable的改动将反映到当前表和所有子表中
                else
                    vCurrView.Table.Move(vCurrRowNode.RecordIntf.RecNo, vParentRowNode.RecordIntf.RecNo + 1);

                // 将当前记录宿主被移动节点的其他记录的关联键设置为移动节点的主键
                if (fixedPos)
                {
                    //从当前记录开始，将所有兄弟节点的child_fk都挂在移动节点上
                    for (Int32 i = 0; i < vChildRowNodes.Count; i++)
                    {
                        // With fixedPos, each following sibling's parent key is pointed at the
                        // moved record's ID. Those rows become its children and keep their place
                        // under it. Null entries are skipped.
                        if (vChildRowNodes[i] != null)
                        {
                            String vFieldName2 = vChildRowNodes[i].RecordIntf.GetFields(vCurrViewNode.ParentKeyIndex).FieldName;
                            vChildRowNodes[i].RecordIntf.SetValue(vFieldName2, vCurrRowNode.RecordIntf.ID);
                        }
                    }
                }

                if (String.IsNullOrEmpty(orderFieldName))
                    orderFieldName = "_SeqNo";
                // Order values change only if the parent has the order field, which defaults to
                // "_SeqNo".
                if (vParentRowNode.RecordIntf.FindField(orderFieldName) != null)
                {
                    Int32 vOldSeqNo = vParentRowNode.RecordIntf.GetAsInteger(orderFieldName);
                    // Makes room right after the parent. A row node other than the parent is
                    // incremented when its DisplayLevel equals the parent's and its order exceeds
                    // the parent's. The scan covers every row node in the data source, not one
                    // view or one grandparent. Example: parent order 3 with same-level rows at 4
                    // and 5 gives 5 and 6, and the moved row takes 4.
                    for (Int32 i = 0; i < DataSource.RowNodes.Count; i++)
                    {
                        RowNode vRowNode = GetRowNode(i);
                        if (vRowNode != vParentRowNode && vRowNode.RecordIntf != null && vRowNode.DisplayLevel == vParentRowNode.DisplayLevel &&
                            vRowNode.RecordIntf.FindField(orderFieldName) != null &&
                            vRowNode.RecordIntf.GetAsInteger(orderFieldName) > vOldSeqNo)
                        {
                            vRowNode.RecordIntf.SetAsInteger(orderFieldName, vRowNode.RecordIntf.GetAsInteger(orderFieldName) + 1);
                        }
                    }
                    vCurrRowNode.RecordIntf.SetAsInteger(orderFieldName, vOldSeqNo + 1);
                }
            }
            else
            {
                //如果父记录为空，则左缩进成根节点的时候，则需要设置后续兄弟记录的加挂节点为当前节点
                List<RowNode> vChildRowNodes = GetNextSiblingRowNodes(rowNo, false);

                // With no parent in the view, the record stays where it is and its own key and
                // order are left alone. Only the siblings that followed it are reattached beneath
                // it.
                for (Int32 i = 0; i < vChildRowNodes.Count; i++)
                {
                    if (vChildRowNodes[i] != null)
                    {
                        String vFieldName2 = vChildRowNodes[i].RecordIntf.GetFields(vCurrViewNode.ParentKeyIndex).FieldName;
                        vChildRowNodes[i].RecordIntf.SetValue(vFieldName2, vCurrRowNode.RecordIntf.ID);
                    }
                }
            }
        }

        /// <summary>
        /// The checks run in order and the first failure sets errorMsg. On success errorMsg is
        /// empty.
        /// </summary>
        internal Boolean InnerCheckCanLevelUp(Int32 rowNo, Boolean fixedPos, out String errorMsg)
        {
            if (GetRowNode(rowNo) == null)
            {
                errorMsg = string.Format(AbstractOperator.SInvalidRowNo, rowNo);
                return false;
            }

            if (IsAloneRowNo(rowNo))
            {
                errorMsg = AbstractOperator.SAloneRowNodeCanNotLevel;
                return false;
            }

            if (GetViewNode(rowNo).ParentKeyIndex == -1)
            {
                errorMsg = AbstractOperator.SCanNotLevelNoParentKeyTable;
                return false;
            }

            // The row is rejected here only when it has neither a parent nor a next sibling in its
            // view.
            if (GetParent(GetView(rowNo), rowNo) == null
                && GetNextSibling(GetView(rowNo), rowNo) == null)
            {
                errorMsg = AbstractOperator.SInvalidTreeLevelUp;
                return false;
            }

            if (GetView(rowNo).Table.TableSchema.RowRefEnable)
            {
                errorMsg = AbstractOperator.SCanNotMoveRowRefTable;
                return false;
            }

            // Separately requires a parent row index that lies in the same view. A parent found in
            // another view, such as a master, is refused.
            Int32 parentRowNo = GetParentRowNo(rowNo);
            if (parentRowNo == -1 || GetView(parentRowNo) != GetView(rowNo))
            {
                errorMsg = AbstractOperator.SInvalidTreeLevelUp;
                return false;
            }

            // The optional rule matcher can veto the promotion.
            if (RuleMatcher != null && RuleMatcher.MatchRejectLevelRule(rowNo, 0, 1, 0))
            {
                errorMsg = AbstractOperator.SMatchRejectLevelUpRule;
                return false;
            }

            errorMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// The message is discarded. Listeners are raised only after all checks pass, because
        /// &amp;&amp; short-circuits.
        /// </summary>
        public Boolean CanLevelUp(Int32 rowNo, Boolean fixedPos, Boolean isTree)
        {
            String vMsg;
            return InnerCheckCanLevelUp(rowNo, fixedPos, out vMsg) && DoDSCanLevelUp(rowNo);
        }

        public void LevelUp(Int32 rowNo, Boolean fixedPos, Boolean isTree, String orderFieldName)
        {
            CheckRowNo(rowNo);
            CheckCanLevelUp(rowNo, fixedPos, isTree);

            // 改变记录的层次和顺序：当前记录提升为上一级，嵌套在上级（即变为上级本层的最后一条记录的子记录）。
            IGSPRecord rec = GetRowNode(rowNo).RecordIntf;
            // rec was captured before the update. The cursor therefore goes to the record that was
            // at rowNo when the promotion began, not to whatever that index holds afterwards.
            BeginUpdate();
            // finally closes the update bracket even on failure. An exception then skips the
            // cursor move and the logging.
            try
            {
                if (isTree)
                    DoLevelUpByTreeStyle(rowNo, fixedPos, orderFieldName);
                else
                    DoLevelUpByListStyle(rowNo, fixedPos, orderFieldName);
            }
            finally
            {
                EndUpdate();
            }

            // 缩进成功后，定位到该记录
            if (!rec.IsAlone() && (DataSource.CursorMoveKind == CursorMoveKind.Auto))
                DataSource.CurrentRecord = rec;

            // Logged only after the promotion has completed.
            DoLogCommand();
        }
    }
}
