/*
 * Base for operators that move rows up or down among the row nodes of a data source that mixes a
 * self-referencing tree view with master/detail views. A move combines two kinds of change. It
 * rewrites a parent key (same view) or a foreign key (detail view) so the row hangs under a
 * different record, and it calls Table.Move to reposition the physical record, often swapping
 * order-field values with the neighbour afterwards. Neighbours are found by scanning
 * DataSource.RowNodes, which lists each node before its deeper descendants. Several up moves are
 * carried out as a down move of the preceding row. QueryForeignKeyVal lets a listener supply a
 * foreign key when a detail row has no master to attach to.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    public abstract class MoveOperator : AbstractOperator
    {
        /// <summary>
        /// Backing delegate for QueryForeignKeyVal. It is consulted only by
        /// DoMasterToDetailMoveDown, when the master row has no previous sibling.
        /// </summary>
        private TGSPDataSourceQueryForeignKeyValEventHandler FQueryForeignKeyVal;
        public event TGSPDataSourceQueryForeignKeyValEventHandler QueryForeignKeyVal
        {
            // Lock-free add that retries until CompareExchange publishes over the value that was
            // read.
            add
            {
                TGSPDataSourceQueryForeignKeyValEventHandler vOldValue;
                TGSPDataSourceQueryForeignKeyValEventHandler vCurrValue;
                do
                {
                    vOldValue = FQueryForeignKeyVal;
                    TGSPDataSourceQueryForeignKeyValEventHandler vNewValue = (TGSPDataSourceQueryForeignKeyValEventHandler)Delegate.Combine(vOldValue, value);
                    vCurrValue = Interlocked.CompareExchange(ref FQueryForeignKeyVal, vNewValue, vOldValue);
                } while (!ReferenceEquals(vCurrValue, vOldValue));
            }
            // The same retry loop, building the new list with Delegate.Remove.
            remove
            {
                TGSPDataSourceQueryForeignKeyValEventHandler vOldValue;
                TGSPDataSourceQueryForeignKeyValEventHandler vCurrValue;
                do
                {
                    vOldValue = FQueryForeignKeyVal;
                    TGSPDataSourceQueryForeignKeyValEventHandler vNewValue = (TGSPDataSourceQueryForeignKeyValEventHandler)Delegate.Remove(vOldValue, value);
                    vCurrValue = Interlocked.CompareExchange(ref FQueryForeignKeyVal, vNewValue, vOldValue);
                } while (!ReferenceEquals(vCurrValue, vOldValue));
            }
        }

        public MoveOperator() 
            : base()
        {
        }

        /// <summary>
        /// Swaps the order values of two records. The field is looked up on record1 and its index
        /// is reused on record2, so both records must share that layout. If record1 lacks the
        /// field, nothing changes. Example: orders 5 and 7 become 7 and 5.
        /// </summary>
        private void ExchangeOrder(IGSPRecord record1, IGSPRecord record2, String orderFieldName)
        {
            if (String.IsNullOrEmpty(orderFieldName))
                orderFieldName = "_SeqNo";
            IGSPField orderField = record1.FindField(orderFieldName);
            if (orderField != null)
            {
                Int32 vOrder = record1.GetAsIntegerOf(orderField.Index);
                record1.SetAsInteger(orderFieldName, record2.GetAsIntegerOf(orderField.Index));
                record2.SetAsInteger(orderFieldName, vOrder);
            }
        }

        /// <summary>得到当前rowNo通过线性方式获取的下一个RowNode节点索引</summary>
        /// <param name="rowNo">行节点的集合索引</param>
        /// <remarks>此方法用于完成线性向下移动的功能</remarks>
        protected Int32 GetNextRecordRowNo(Int32 rowNo)
        {
            // Purely positional: returns the next index, or -1 past the end. Example: with Count
            // 10, rowNo 9 gives -1.
            if (rowNo + 1 < DataSource.RowNodes.Count)
                return rowNo + 1;
            else
                return -1;
        }

        /// <summary>得到大于当前RowNode给定view的RowNode的节点索引</summary>
        /// <param name="view">指定的数据集</param>
        /// <param name="rowNo">行节点的集合索引</param>
        protected Int32 GetNextRowNo(IGSPView view, Int32 rowNo)
        {
            Int32 nextRowNo;
            Int32 nextRowNo2;
            nextRowNo = -1;
            nextRowNo2 = rowNo;
            // The scan starts at rowNo itself, so rowNo is returned when it already belongs to
            // view. The result is -1 when no row from there on does.
            for (Int32 i = nextRowNo2; i < DataSource.RowNodes.Count; i++)
            {
                if (view == DataSource.RowNodes[i].ViewNode.ViewIntf)
                {
                    nextRowNo = i;
                    break;
                }
            }
            return nextRowNo;
        }

        /// <summary>得到当前RowNode的用给定的view中下一个RowNode rowNo</summary>
        /// <param name="view">指定的数据集</param>
        /// <param name="rowNo">行节点的集合索引</param>
        /// <returns>RowNode List</returns>		
        protected List<RowNode> GetChildren(IGSPView view, Int32 rowNo)
        {
            List<RowNode> vResult = new List<RowNode>();
            List<Int32> RowNoList = GetChildrenRowNo(view, rowNo);
            // Keeps the ascending order produced by GetChildrenRowNo.
            for (Int32 i = 0; i < RowNoList.Count; i++)
            {
                vResult.Add(GetRowNode(RowNoList[i]));
            }
            return vResult;
        }

        /// <summary>得到当前RowNode的用给定的view中下一个RowNode rowNo列表</summary>
        /// <param name="view">视图接口</param>
        /// <param name="rowNo">行节点索引</param>
        /// <returns>行节点索引列表，从小到大排列</returns>		
        protected List<Int32> GetChildrenRowNo(IGSPView view, Int32 rowNo)
        {
            List<Int32> vResult = new List<Int32>();
            RowNode currRowNode;
            currRowNode = GetRowNode(rowNo);

            // 因为节点树是按照层级排序的，所以该节点的所有子节点都在该节点的下面（也就是次级别高于该节点到高于
            // 或等于该节点的节点之间的所有节点）
            for (Int32 newRowNo = rowNo + 1; newRowNo < DataSource.RowNodes.Count; newRowNo++)
            {
                // Stops at the first row that is not deeper than the current one, which marks the
                // end of its subtree.
                if (Convert.ToInt32(GetRowNode(newRowNo).Level) <= Convert.ToInt32(currRowNode.Level))
                {
                    break;
                }

                // Only direct children are collected: rows exactly one level deeper in the
                // requested view. Example: current level 1 followed by levels 2, 3, 2, 1 yields
                // the two level-2 rows (if they match the view) and stops before the level-1 row.
                if (Convert.ToInt32(GetRowNode(newRowNo).Level) == Convert.ToInt32(currRowNode.Level) + 1 && view == GetRowNode(newRowNo).ViewNode.ViewIntf)
                {
                    vResult.Add(newRowNo);
                }
            }
            return vResult;
        }

        /// <summary>处理跨表的主从表移动（记录下移,以列表为视图显示记录），此时需要修改关联关系。</summary>
        /// <param name="rowNo">记录集合索引</param>
        /// <param name="orderFieldName">_SeqNo字段对应的字段名</param>
        private void DoMasterToDetailMoveDown(Int32 rowNo, Int32 nextRowNo, String orderFieldName)
        {
            Int32 prevRowNo;
            RowNode prevSibling;
            RowNode lastChild;

            IGSPView view = GetView(rowNo);
            IGSPView nextView = GetView(nextRowNo);
            // Here rowNo is a master row and nextRowNo the detail row below it. The detail row is
            // re-hung under the master's previous sibling, using the foreign-key field index from
            // the detail view node.
            int nextRowKeyFieldIndex = GetViewNode(nextRowNo).ForeignKeyIndex;
            prevRowNo = GetPrevSiblingRowNoByListStyle(view, rowNo);
            prevSibling = GetPrevSiblingByListStyle(view, rowNo);

            // 设置NextRec的关联项
            IGSPRecord nextRowRecrod = GetRowNode(nextRowNo).RecordIntf;
            // Without a previous sibling there is no master to attach to, so the next record's
            // foreign key is cleared, unless a listener set it and marked the event done.
            if (prevSibling == null)
            {
                Boolean vCalcuated = false;
                if (FQueryForeignKeyVal != null)
                {
                    TGSPDataSourceQueryForeignKeyValEventArgs eventArgs = new TGSPDataSourceQueryForeignKeyValEventArgs(GetRowNode(nextRowNo).RecordIntf, rowNo, false);
                    FQueryForeignKeyVal(this, eventArgs);
                    // IsDone is read after all handlers have run. If it is still false, the key is
                    // nulled just as when no listener exists.
                    vCalcuated = eventArgs.IsDone;
                    if (!vCalcuated)
                        nextRowRecrod.SetIsNull(nextRowRecrod.GetFields(nextRowKeyFieldIndex).FieldName, true);
                }
                else
                    nextRowRecrod.SetIsNull(nextRowRecrod.GetFields(nextRowKeyFieldIndex).FieldName, true);
            }
            else
            {
                // The foreign key takes the previous sibling's value at the detail node's
                // MasterViewKeyIndex, read as a string.
                String foreignKeyFieldValue = prevSibling.RecordIntf.GetAsStringOf(GetViewNode(nextRowNo).MasterViewKeyIndex);
                nextRowRecrod.SetValue(nextRowRecrod.GetFields(nextRowKeyFieldIndex).FieldName, foreignKeyFieldValue);
            }
            // prevSibling 为当前子表记录插入的位置
            if (prevSibling != null)
            {
                // The detail record is placed after that previous master's last child in the
                // detail view and then swaps order values with it. When the master has no such
                // child, only the key changes.
                lastChild = GetLastChild(nextView, prevRowNo);
                if (lastChild != null)
                {
                    // Modified 2012-02-02 修改超级脚弹窗双击返回时，单据内容显示异常缺陷
                    // 如果endrow的物理记录是整个表的第N条记录，那么将当前记录移动到物理的N+1位置上,如同下移一样
                    if ((lastChild.RecordIntf.RecNo) == (lastChild.RecordIntf.Table.RecordCount - 1))
                        nextView.Table.Move(GetRowNode(nextRowNo).RecordIntf.RecNo, lastChild.RecordIntf.RecNo);
                    else
                        nextView.Table.Move(GetRowNode(nextRowNo).RecordIntf.RecNo, lastChild.RecordIntf.RecNo + 1);
                    ExchangeOrder(GetRowNode(nextRowNo).RecordIntf, lastChild.RecordIntf, orderFieldName);
                }
            }
        }

        /// <summary>处理跨表的主从表移动（记录上移,以列表为视图显示记录），此时需要修改关联关系。</summary>
        /// <param name="rowNo">记录集合索引</param>
        /// <param name="orderFieldName">_SeqNo字段对应的字段名</param>
        private void DoDetailToMasterMoveDown(Int32 rowNo, Int32 nextRowNo, String orderFieldName)
        {
            RowNode firstChild;

            IGSPView nextView = GetView(nextRowNo);
            IGSPView view = GetView(rowNo);
            // Here rowNo is the detail row and nextRowNo the master row below it. The detail's
            // foreign key is set to that master's key value.
            int detailRowKeyFieldIndex = GetViewNode(rowNo).ForeignKeyIndex;
            String foreignKeyFieldValue = GetRowNode(nextRowNo).RecordIntf.GetAsStringOf(GetViewNode(rowNo).MasterViewKeyIndex);
            IGSPRecord detailRecrod = GetRowNode(rowNo).RecordIntf;
            detailRecrod.SetValue(detailRecrod.GetFields(detailRowKeyFieldIndex).FieldName, foreignKeyFieldValue);

            // The first child is looked up in the detail row's view under the next master.
            firstChild = GetFirstChild(view, nextRowNo);
            if (firstChild != null)
            {
                // The target is one slot before the first child, or slot 0 when the first child is
                // already the first record. Example: a first child at RecNo 6 gives target 5. The
                // order values of the two records are swapped afterwards.
                if (firstChild.RecordIntf.RecNo == 0)
                    view.Table.Move(GetRowNode(rowNo).RecordIntf.RecNo, firstChild.RecordIntf.RecNo);
                else
                    view.Table.Move(GetRowNode(rowNo).RecordIntf.RecNo, firstChild.RecordIntf.RecNo - 1);
                ExchangeOrder(GetRowNode(rowNo).RecordIntf, firstChild.RecordIntf, orderFieldName);
            }
        }

        /// <summary>得到当前RowNode的下一个不包含子节点的节点索引</summary>
        /// <param name="rowNo">集合行索引值</param>
        /// <returns>得到的索引值</returns>		
        protected Int32 GetNextRowNoExcludeChild(Int32 rowNo)
        {
            Int32 result = -1;
            // Skips the row's descendants. Returns the first later row at the same or a shallower
            // level, or -1 when the subtree runs through MaxRowNo.
            for (Int32 i = rowNo + 1; i <= MaxRowNo(); i++)
            {
                if (GetRowNode(i).Level <= GetRowNode(rowNo).Level)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>下移记录（记录自身的层次和顺序改变，以列表为视图显示记录，详见项目策划案）</summary>
        /// <param name="nextRowNo">下条记录集合索引</param>
        /// <param name="rowNo">当前记录集合索引</param>
        public void DoSelfViewDetailToMasterMoveDown(Int32 rowNo, Int32 nextRowNo)
        {
            // Same-view case: the row's parent key is set to the next row's record ID, which makes
            // the row a child of that record.
            Int32 keyIndex = GetViewNode(rowNo).ParentKeyIndex;
            IGSPRecord conditionRecord = GetRowNode(rowNo).RecordIntf;
            conditionRecord.SetValue(conditionRecord.GetFields(keyIndex).FieldName, GetRowNode(nextRowNo).RecordIntf.ID);

            RowNode firstChild;
            firstChild = GetFirstChild(GetView(nextRowNo), nextRowNo);
            // The record is moved to the first child's physical slot only if it currently lies
            // after it. Otherwise its position stays.
            if ((firstChild != null) && (GetRowNode(rowNo).RecordIntf.RecNo > firstChild.RecordIntf.RecNo))
                firstChild.RecordIntf.Table.Move(GetRowNode(rowNo).RecordIntf.RecNo, firstChild.RecordIntf.RecNo);
        }

        /// <summary>下移主表记录（记录自身的层次和顺序改变，以列表样式显示记录，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        protected void DoMoveDownByListStyle(Int32 rowNo, Boolean includeChild)
        {
            // An empty order name makes ExchangeOrder fall back to "_SeqNo".
            DoMoveDownByListStyle(rowNo, includeChild, String.Empty);
        }

        /// <summary>下移记录（记录自身的层次和顺序改变，以列表样式显示记录，即让记录全部按层级显示，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        /// <param name="orderFieldName"> _SeqNo字段对应的字段名 </param>
        protected void DoMoveDownByListStyle(Int32 rowNo, Boolean includeChild, String orderFieldName)
        {
            // Without children the move covers one row. The same view swaps within the view, and
            // different views reattach across master and detail. When neither view is the other's
            // master, nothing happens.
            if (!includeChild)
            {
                Int32 nextRowNo;
                nextRowNo = GetNextRecordRowNo(rowNo);
                // DoSelfViewMoveDown declares its parameters as (nextRowNo, rowNo). This call
                // therefore hands it the current row as its nextRowNo and the following row as its
                // rowNo.
                if (GetView(rowNo) == GetView(nextRowNo))
                    DoSelfViewMoveDown(rowNo, nextRowNo);
                else
                {
                    // IsMasterDetailView(rowNo, nextRowNo) selects DoMasterToDetailMoveDown. The
                    // reverse argument order selects DoDetailToMasterMoveDown.
                    if (IsMasterDetailView(rowNo, nextRowNo))
                        DoMasterToDetailMoveDown(rowNo, nextRowNo, orderFieldName);
                    else if (IsMasterDetailView(nextRowNo, rowNo))
                        DoDetailToMasterMoveDown(rowNo, nextRowNo, orderFieldName);
                }
            }
            else
            {
                // With children, an existing next sibling means an ordinary tree swap.
                // orderFieldName is not passed on, so the order field defaults to "_SeqNo".
                RowNode nextSibling = GetNextSibling(GetView(rowNo), rowNo);
                if (nextSibling != null)
                    DoMoveDownByTreeStyle(rowNo, includeChild);
                else
                {
                    // Otherwise the row is the last of its siblings. The code finds the first row
                    // after its subtree that lies in the parent's view and attaches the row to
                    // that record, either in the same view or across to a master.
                    Int32 parentRowNo = GetParentRowNo(rowNo);
                    Int32 parentrownext = GetNextRowNoExcludeChild(rowNo);
                    Int32 nextRowNo = GetNextRowNo(GetView(parentRowNo), parentrownext);
                    if (GetView(nextRowNo) == GetView(rowNo))
                        DoSelfViewDetailToMasterMoveDown(rowNo, nextRowNo);
                    else
                        DoDetailToMasterMoveDown(rowNo, nextRowNo, orderFieldName);
                }
            }
        }

        /// <summary>下移记录（记录自身的层次和顺序改变，详见项目策划案）</summary>
        /// <param name="nextRowNo">下条记录集合索引</param>
        /// <param name="rowNo">当前记录集合索引</param>
        protected void DoSelfViewMoveDown(Int32 nextRowNo, Int32 rowNo)
        {
            IGSPView currentView;
            Int32 keyIndex;
            ViewNode thisViewNode;
            // Inside this method, rowNo is the record being moved. nextRowNo is the record whose
            // physical slot it takes and whose children it adopts.
            thisViewNode = GetViewNode(rowNo);

            currentView = GetView(rowNo);
            keyIndex = thisViewNode.ParentKeyIndex;
            if (keyIndex == -1) // 如果当前记录的视图没有关联键
            {
                currentView.Table.Move(GetRowNode(rowNo).RecordIntf.RecNo, GetRowNode(nextRowNo).RecordIntf.RecNo);
            }
            // With a parent key, only rows on the same level can be swapped. Any other combination
            // throws SInvalidOperator.
            else if (GetRowNode(rowNo).Level == GetRowNode(nextRowNo).Level) // 如果下条记录的层次与当前记录的层次相同
            {
                currentView.Table.Move(GetRowNode(rowNo).RecordIntf.RecNo, GetRowNode(nextRowNo).RecordIntf.RecNo);
            }
            else
            {
                // The throw comes before any Move or key change, so a rejected call leaves the
                // data untouched.
                throw new BRITETIXException(AbstractOperator.SInvalidOperator);
            }

            // 取得下条记录的子记录
            Int32 id = GetRowNode(rowNo).RecordIntf.ID;
            // The children of the nextRowNo row in this view are collected after the Move.
            List<RowNode> childRowNodes = GetChildren(currentView, nextRowNo);
            // The for loop below is this if's body. Parent keys are rewritten to the rowNo
            // record's ID only when the view has a parent key.
            if (keyIndex != -1)
            for (Int32 i = 0; i < childRowNodes.Count; i++)
            {
                childRowNodes[i].RecordIntf.SetValue(childRowNodes[i].RecordIntf.GetFields(keyIndex).FieldName, id); // 将下条记录的子记录的关联键值设置为当前记录值
            }
            // 取得当前记录的每一个下级记录
            ViewNode tempViewNode;
            // Then, for each child view node of this view, the nextRowNo row's detail records get
            // the rowNo record's value at that node's MasterViewKeyIndex.
            for (tempViewNode = thisViewNode.FirstChild; tempViewNode != null; tempViewNode = tempViewNode.NextSibling)
            {
                childRowNodes = GetChildren(tempViewNode.ViewIntf, nextRowNo);
                Int32 childKeyIndex = tempViewNode.ForeignKeyIndex;
                String parentKeyFieldValue = GetRowNode(rowNo).RecordIntf.GetAsStringOf(tempViewNode.MasterViewKeyIndex);
                for (Int32 i = 0; i < childRowNodes.Count; i++)
                {
                    childRowNodes[i].RecordIntf.SetValue(childRowNodes[i].RecordIntf.GetFields(childKeyIndex).FieldName, parentKeyFieldValue); // 将下条记录的子记录的关联键值设置为当前记录值
                }
            }
        }

        /// <summary>下移记录（记录自身的层次和顺序改变，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        protected void DoMoveDownByTreeStyle(Int32 rowNo, Boolean includeChild)
        {
            DoMoveDownByTreeStyle(rowNo, includeChild, String.Empty);
        }

        /// <summary>下移主表记录（记录自身的层次和顺序改变，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        /// <param name="orderFieldName"> _SeqNo字段对应的字段名 </param>
        protected void DoMoveDownByTreeStyle(Int32 rowNo, Boolean includeChild, String orderFieldName)
        {
            //跨表操作修改
            IGSPDataSource dataSource = this.DataSource;
            //子表记录上移，下移 
            if (this.IsAloneRowNo(rowNo) && rowNo != -1 && rowNo + 1 < dataSource.RowNodes.Count
                && this.IsMasterDetailView(rowNo + 1, rowNo))
            {
                // A detail row followed by its own master row is handled by the list-style logic
                // instead. orderFieldName is not forwarded here.
                DoMoveDownByListStyle(rowNo, includeChild);
                return;
            }

            IGSPView view = GetView(rowNo);
            RowNode thisRowNode = GetRowNode(rowNo);
            RowNode nextSibling = GetNextSibling(view, rowNo);

            // Expects a next sibling in the view, since nextSibling is dereferenced directly. The
            // two records swap physical slots and then swap order values.
            view.Table.Move(thisRowNode.RecordIntf.RecNo, nextSibling.RecordIntf.RecNo);
            ExchangeOrder(thisRowNode.RecordIntf, nextSibling.RecordIntf, orderFieldName);
        }

        /// <summary>把记录从下级表拷贝到上级表（当记录升级时，当传入parent表示主表拷贝，否则为下级表拷贝），
        /// 由于拷贝过去的新记录的主键可能与当前记录的主键冲突，所以改变主键</summary>
        /// <param name="nextRowNo">下一条记录集合索引</param>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="orderFieldName">_SeqNo字段对应的字段名</param>
        protected void DoDetailToMasterMoveUp(Int32 rowNo, Int32 nextRowNo, String orderFieldName)
        {
            RowNode thisLastChild;
            String foreignKeyFieldValue;
            Int32 keyIndex;
            // Cross-view case: rowNo is a detail record moved under master nextRowNo. It is moved
            // to the slot of that master's last detail child only if it currently lies before that
            // child.
            if (GetView(nextRowNo) != GetView(rowNo))
            {
                keyIndex = GetViewNode(rowNo).ForeignKeyIndex;
                foreignKeyFieldValue = GetRowNode(nextRowNo).RecordIntf.GetAsStringOf(GetViewNode(rowNo).MasterViewKeyIndex);
                GetRowNode(rowNo).RecordIntf.SetValue(GetRowNode(rowNo).RecordIntf.GetFields(keyIndex).FieldName, foreignKeyFieldValue);
                thisLastChild = GetLastChild(GetView(rowNo), nextRowNo);
                if (thisLastChild != null && (GetRowNode(rowNo).RecordIntf.RecNo < thisLastChild.RecordIntf.RecNo))
                {
                    GetView(rowNo).Table.Move(GetRowNode(rowNo).RecordIntf.RecNo, thisLastChild.RecordIntf.RecNo);
                }
            }
            else
            {
                // Same-view case: the nextRowNo row acts as the reference record for the new
                // parent.
                Int32 moveRecordIndex = rowNo;
                Int32 parentRecordIndex = nextRowNo;
                RowNode moveRowNode;
                RowNode parentRowNode;
                moveRowNode = GetRowNode(moveRecordIndex);// 移动节点
                parentRowNode = GetRowNode(parentRecordIndex);	// 移动节点的父节点
                Int32 keyIndex2 = GetViewNode(moveRecordIndex).ParentKeyIndex;

                // If the moved row is not deeper than the reference, it takes the reference's own
                // parent-key value and so becomes its sibling. The Move calls here pass the slot
                // after the reference first and the moved RecNo second, or the reference's RecNo
                // when it is the table's last record.
                if (moveRowNode.Level <= parentRowNode.Level)
                {
                        Int32 parentRecordPkValue = parentRowNode.RecordIntf.GetAsIntegerOf(keyIndex2);
                        moveRowNode.RecordIntf.SetAsInteger(moveRowNode.RecordIntf.GetFields(keyIndex2).FieldName, parentRecordPkValue);
                        if (parentRowNode.RecordIntf.RecNo != parentRowNode.RecordIntf.Table.RecordCount - 1)
                        {
                            GetViewNode(moveRecordIndex).TableIntf.Move(parentRowNode.RecordIntf.RecNo + 1, moveRowNode.RecordIntf.RecNo);
                        }
                        else
                        {
                            GetViewNode(moveRecordIndex).TableIntf.Move(parentRowNode.RecordIntf.RecNo, moveRowNode.RecordIntf.RecNo);
                        }
                }
                else
                {
                    // Otherwise the row becomes a child of the reference through the reference's
                    // primary key. It is then positioned next to the record
                    // GetParent(moveRecordIndex) returns: at that RecNo - 1 when it lies earlier,
                    // else at that RecNo. Finally it swaps order values with that record.
                    RowNode parentRecord2Node;
                    Int32 parentPkValue = parentRowNode.RecordIntf.GetAsIntegerOf(GetViewNode(parentRecordIndex).PrimaryKeyIndex);
                    moveRowNode.RecordIntf.SetAsInteger(moveRowNode.RecordIntf.GetFields(keyIndex2).FieldName, parentPkValue);
                    parentRecord2Node = GetParent(moveRecordIndex);
                    if (moveRowNode.RecordIntf.RecNo < parentRecord2Node.RecordIntf.RecNo)
                    {
                        GetViewNode(moveRecordIndex).TableIntf.Move(moveRowNode.RecordIntf.RecNo, parentRecord2Node.RecordIntf.RecNo - 1);
                    }
                    else
                    {
                        GetViewNode(moveRecordIndex).TableIntf.Move(moveRowNode.RecordIntf.RecNo, parentRecord2Node.RecordIntf.RecNo);
                    }

                    ExchangeOrder(moveRowNode.RecordIntf, parentRecord2Node.RecordIntf, orderFieldName);
                }
            }
        }

        /// <summary>上移记录（记录自身的层次和顺序改变，以列表为视图显示记录，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        protected void DoMoveUpByListStyle(Int32 rowNo, Boolean includeChild, String orderFieldName)
        {
            // Moving up with children: if a previous sibling exists, the tree swap is used.
            // Otherwise the row attaches to the row preceding its parent in the parent's view.
            // Without children, moving up is done as moving the previous record down, and
            // orderFieldName is not forwarded.
            if (includeChild)
            {
                Int32 vPrevSiblingRowNo = GetPrevSiblingRowNo(GetView(rowNo), rowNo);
                if (vPrevSiblingRowNo != -1)
                    DoMoveUpByTreeStyle(rowNo, includeChild);
                else
                {
                    Int32 parentRowNo = GetParentRowNo(rowNo);
                    Int32 prevRowNo = GetPrevRowNo(GetView(parentRowNo), parentRowNo);
                    DoDetailToMasterMoveUp(rowNo, prevRowNo, orderFieldName);
                }
            }
            else
                DoMoveDownByListStyle(GetPrevRecordRowNo(rowNo), includeChild);
        }

        /// <summary>上移记录（记录自身的层次和顺序改变，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        protected void DoMoveUpByTreeStyle(Int32 rowNo, Boolean includeChild)
        {
            // An empty order name makes ExchangeOrder fall back to "_SeqNo".
            DoMoveUpByTreeStyle(rowNo, includeChild, String.Empty);
        }

        /// <summary>上移主表记录（记录自身的层次和顺序改变，详见项目策划案）</summary>
        /// <param name="rowNo">当前记录集合索引</param>
        /// <param name="includeChild">是否连级移动</param>
        /// <param name="orderFieldName"> _SeqNo字段对应的字段名</param>
        protected void DoMoveUpByTreeStyle(Int32 rowNo, Boolean includeChild, String orderFieldName)
        {
            //跨表操作修改
            if (rowNo > 0 && this.IsAloneRowNo(rowNo - 1) && this.IsMasterDetailView(rowNo, rowNo - 1))
            {
                // When the preceding row is an alone detail of this row, the move is carried out
                // as moving that detail row down past this one. rowNo > 0 keeps the rowNo - 1
                // lookups in range.
                DoMoveDownByTreeStyle(rowNo - 1, includeChild);
                return;
            }

            IGSPView view = GetView(rowNo);
            RowNode thisRowNode = GetRowNode(rowNo);
            RowNode prevSibling = GetPrevSibling(view, rowNo);

            // Expects a previous sibling in the view, since prevSibling is dereferenced directly.
            // The two records swap physical slots and then swap order values.
            view.Table.Move(thisRowNode.RecordIntf.RecNo, prevSibling.RecordIntf.RecNo);
            ExchangeOrder(thisRowNode.RecordIntf, prevSibling.RecordIntf, orderFieldName);
        }
    }
}
