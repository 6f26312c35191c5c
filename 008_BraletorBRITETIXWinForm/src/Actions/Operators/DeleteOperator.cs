/*
 * Deletes data-source rows, either one at a time or as a batch; in tree mode, a batch also takes
 * every row nested below the given ones. Before a non-tree delete, the row's child records in the
 * same table and its detail records in child views are re-keyed to the row's previous sibling or
 * its parent, and are moved to sit beside that row's own children. The permission checks combine a
 * row-number and reject-rule test with the QueryCanDelete and QueryCanBatchDelete handlers. Each
 * delete runs between BeginUpdate and EndUpdate inside a transaction that is rolled back on
 * failure. Command logging and AfterDelete follow only a committed delete.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    public class DeleteOperator : AbstractOperator
    {
        #region 事件

        /// <summary>
        /// Raised inside the transaction, after the keys are rewired and before the record is
        /// removed; a batch delete passes -1 as the row number.
        /// </summary>
        public event TGSPDataSourceBeforeDeleteEventHandler BeforeDelete;
        /// <summary>
        /// Raised after EndUpdate and DoLogCommand, once for each removed record, and only when the
        /// delete did not throw.
        /// </summary>
        public event TGSPDataSourceAfterDeleteEventHandler AfterDelete;
        /// <summary>
        /// Asked by CanDelete(int, bool) with the record of the row. A batch delete also asks it
        /// for each expanded row, and drops any row it refuses.
        /// </summary>
        public event DSCanDeleteEventHandler QueryCanDelete;
        /// <summary>
        /// Receives the caller's row array, not the array expanded with tree descendants.
        /// </summary>
        public event DSCanBatchDeleteEventHandler QueryCanBatchDelete;
        /// <summary>
        /// Raised when a detail record's foreign key would be set to null. If the handler sets
        /// IsDone, this code leaves that field as it is.
        /// </summary>
        public event TGSPDataSourceQueryForeignKeyValEventHandler QueryForeignKeyVal;

        #endregion

        /// <summary>
        /// Sorted rows of the batch in progress. The batch DoPrevDelete sets it and
        /// DoConfirmModifyKeyVal reads it. A single delete passes no confirm delegate, so it never
        /// reads this field.
        /// </summary>
        private int[] _deleteRowNoArray;

        /// <summary>
        /// Picks the new parent for the children of the row being deleted. The previous sibling is
        /// preferred, with the children going after its last child. Otherwise the row's parent is
        /// used, with the children going before its first child. Otherwise the parent key becomes
        /// null.
        /// </summary>
        private ParentKeyValResult GetNewParentKeyVal(ViewNode viewNode, int rowNo)
        {
            Int32 prevSiblingRowNo = GetPrevSiblingRowNo(viewNode.ViewIntf, rowNo);
            RowNode prevSibling = GetPrevSibling(viewNode.ViewIntf, rowNo);
            // If the sibling has no children, Node stays null and the records are re-keyed but not
            // moved.
            if (prevSibling != null)
            {
                return new ParentKeyValResult
                           {
                               ID = prevSibling.RecordIntf.ID,
                               IsParent = false,
                               IsParentKeyNull = false,
                               Node = GetLastChild(viewNode.ViewIntf, prevSiblingRowNo)
                           };
            }
            RowNode parentNode = GetParent(viewNode.ViewIntf, rowNo); //获得父亲的ID
            Int32 parentRowNo = GetParentRowNo(rowNo);
            if (parentNode != null)
            {
                return new ParentKeyValResult
                           {
                               ID = parentNode.RecordIntf.ID,
                               IsParent = true,
                               IsParentKeyNull = false,
                               Node = GetFirstChild(viewNode.ViewIntf, parentRowNo)
                           };
            }
            return new ParentKeyValResult {ID = -1, IsParent = true, IsParentKeyNull = true, Node = null};
        }

        /// <summary>
        /// Finds the records whose parent key equals the deleted row's record ID and gives them the
        /// parent chosen by GetNewParentKeyVal. When that result carries a node, the records are
        /// also moved to its position in the table order.
        /// </summary>
        private void DoModifyParentKey(ViewNode viewNode, int rowNo, TGSPDataSourceConfirmModifyKeyValEventHandler confirmModifyKeyValDelegate)
        {
            IGSPIndexFile parentKeyIndexFile = viewNode.TableIntf.IndexFiles[viewNode.ParentKeyIndexFileIndex];
            Object key = GetRowNode(rowNo).RecordIntf.ID;
            var records = parentKeyIndexFile.GetRecords(key);
            // Returns early when the row has no children, so nothing is changed or moved.
            if (records == null || records.Count == 0)
            {
                return;
            }
            Int32 insertRecNo = -1;
            ParentKeyValResult r = GetNewParentKeyVal(viewNode, rowNo);
            if (r.Node != null)
            {
                // Under a parent, Node is the first child, so the records are inserted at its
                // position. Under a sibling, Node is that sibling's last child, so they go one
                // past it.
                if (r.IsParent)
                {
                    insertRecNo = r.Node.RecordIntf.RecNo;
                }
                else
                {
                    insertRecNo = r.Node.RecordIntf.RecNo + 1;
                }


                // An insert index equal to RecordCount is one past the end; the loop below pulls it
                // back onto the last record number, as every moved record lies before it. For
                // example, with 10 records and a last sibling at RecNo 9, the first record moved
                // goes to 9, after that sibling. Only an index past that is pulled back here.
                if (insertRecNo > viewNode.TableIntf.RecordCount)
                {
                    insertRecNo--;
                }
            }

            // Runs backwards while moving every record to the same insert index, so the original
            // order is kept. With a target of 9 and records at 2 and 5, record 5 goes to 8 and
            // then record 2 goes to 7, just before it.
            for (Int32 i = records.Count - 1; i >= 0; i--)
            {
                // A null delegate accepts every record. In a batch, the delegate refuses records
                // that are themselves being deleted, so they are neither re-keyed nor moved.
                if (confirmModifyKeyValDelegate == null || confirmModifyKeyValDelegate(this, new TGSPDataSourceConfirmModifyKeyValEventArgs(records[i])))
                {
                    String fieldName = records[i].GetFields(viewNode.ParentKeyIndex).FieldName;
                    if (r.IsParentKeyNull)
                    {
                        records[i].SetIsNull(fieldName, true);
                    }
                    else
                    {
                        records[i].SetAsInteger(fieldName, r.ID);
                    }
                    if (r.Node != null)
                    {
                        // Taking a record out from before the target shifts the target down by
                        // one, so the index is lowered first. RecNo is read live because earlier
                        // moves can change it.
                        if (records[i].RecNo < insertRecNo)
                        {
                            insertRecNo--;
                        }
                        viewNode.TableIntf.Move(records[i].RecNo, insertRecNo);
                    }
                }
            }
        }

        /// <summary>
        /// Re-points the detail records of one child view from the deleted row to its new master.
        /// These are found through the child's foreign-key index using the row's master key value.
        /// When parentRowNo has detail records, the re-pointed records are moved after the last of
        /// them.
        /// </summary>
        private void DoModifyForeignKey(ViewNode viewNode, ViewNode childViewNode, int rowNo, String oldForeignKeyVal, String newForeignKeyVal, Boolean foreignKeyIsNull, Int32 parentRowNo, TGSPDataSourceConfirmModifyKeyValEventHandler confirmModifyKeyValDelegate)
        {
            IGSPTable childTable = childViewNode.TableIntf;
            Int32 childForeignKeyIndex = childViewNode.ForeignKeyIndex;
            IGSPIndexFile foreignKeyIndexFile = childTable.IndexFiles[childViewNode.ForeignKeyIndexFileIndex];
            // The index is searched with the key as typed; an integer key given as text fails there.
            Object key = GetRowNode(rowNo).RecordIntf.GetValueOf(childViewNode.MasterViewKeyIndex);
            List<IGSPRecord> childRecords = foreignKeyIndexFile.GetRecords(key);
            if (childRecords == null || childRecords.Count == 0)
            {
                return;
            }
            Int32 insertRecNo = -1;
            if (parentRowNo >= 0)
            {
                RowNode r = GetLastChild(childViewNode.ViewIntf, parentRowNo);
                // If the new master has no detail records, insertRecNo stays -1 and the records
                // keep their place.
                if (r != null)
                {
                    insertRecNo = r.RecordIntf.RecNo + 1;
                }
            }
            for (Int32 j = childRecords.Count - 1; j >= 0; j--)
            {
                IGSPRecord record = childRecords[j];
                if (confirmModifyKeyValDelegate == null || confirmModifyKeyValDelegate(this, new TGSPDataSourceConfirmModifyKeyValEventArgs(record)))
                {
                    var fieldName = record.GetFields(childForeignKeyIndex).FieldName;
                    if (foreignKeyIsNull)
                    {
                        // The handler gets the first chance to supply a value. The field is set to
                        // null only if it does not mark the event as done.
                        if (QueryForeignKeyVal != null)
                        {
                            var e = new TGSPDataSourceQueryForeignKeyValEventArgs(record, rowNo, false);
                            QueryForeignKeyVal(this, e);
                            if (!e.IsDone)
                            {
                                record.SetIsNull(fieldName, true);
                            }
                        }
                        else
                        {
                            record.SetIsNull(fieldName, true);
                        }
                    }
                    else
                    {
                        record.SetAsString(fieldName, newForeignKeyVal);
                    }


                    if (insertRecNo >= 0)
                    {
                        // A target one past the end is pulled onto the last index before moving.
                        // Later records then fall to the else branch and are placed in front of
                        // it, one by one.
                        if (insertRecNo == childTable.RecordCount)
                        {
                            insertRecNo--;
                            childTable.Move(record.RecNo, insertRecNo);
                        }
                        else
                        {
                            if (record.RecNo < insertRecNo)
                            {
                                insertRecNo--;
                            }
                            childTable.Move(record.RecNo, insertRecNo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewires the children and detail records of one row before it is deleted. A tree delete
        /// skips all of this, because the descendants are being deleted rather than kept.
        /// </summary>
        private void DoPrevDelete(int rowNo, Boolean isTree, TGSPDataSourceConfirmModifyKeyValEventHandler confirmModifyKeyValDelegate)
        {
            if (isTree)
            {
                return;
            }
            ViewNode viewNode = GetViewNode(rowNo);
            // This step handles same-table children. The detail records in child views are handled
            // by the loop further down.
            if (viewNode.ParentKeyIndex != -1)
            {
                DoModifyParentKey(viewNode, rowNo, confirmModifyKeyValDelegate);
            }
            RowNode prevSibling = GetPrevSiblingByListStyle(viewNode.ViewIntf, rowNo);
            RowNode parentNode = null;
            Int32 parentRowNo = -1;

            Boolean isParentKeyNull = true;
            // Without a previous sibling, the detail records go to the parent row, and the foreign
            // key is kept non-null when that parent exists. A previous sibling in list style
            // always takes the detail records and keeps the foreign key non-null.
            if (prevSibling == null)
            {
                if (viewNode.ParentKeyIndex >= 0)
                {
                    parentRowNo = this.GetParentRowNo(rowNo);
                    parentNode = GetParent(this.GetView(rowNo), rowNo);
                    if (parentNode != null)
                    {
                        isParentKeyNull = false;
                    }
                }
            }
            else
            {
                parentRowNo = GetPrevSiblingRowNoByListStyle(viewNode.ViewIntf, rowNo);
                isParentKeyNull = false;
            }


            // Each child view is visited in turn through FirstChild and NextSibling, and each gets
            // its own key value from the new master.
            ViewNode childViewNode = viewNode.FirstChild;


            String oldForeignKeyVal = null;

            String newForeignKeyVal = null;
            var n = GetRowNode(rowNo);
            for (; childViewNode != null; childViewNode = childViewNode.NextSibling)
            {
                oldForeignKeyVal = n.RecordIntf.GetAsStringOf(childViewNode.MasterViewKeyIndex);
                if (prevSibling != null)
                {
                    newForeignKeyVal = prevSibling.RecordIntf.GetAsStringOf(childViewNode.MasterViewKeyIndex);
                }
                else if (parentNode != null)
                {
                    newForeignKeyVal = parentNode.RecordIntf.GetAsStringOf(childViewNode.MasterViewKeyIndex);
                }
                else
                {
                    // With no sibling and no parent, isParentKeyNull is still true, so
                    // DoModifyForeignKey sets nulls and never writes this empty string.
                    newForeignKeyVal = string.Empty;
                }

                DoModifyForeignKey(
                    viewNode,
                    childViewNode,
                    rowNo,
                    oldForeignKeyVal,
                    newForeignKeyVal,
                    isParentKeyNull,
                    parentRowNo,
                    confirmModifyKeyValDelegate
                    );
            }
        }

        /// <summary>
        /// Single-row form: with no confirm delegate, every child record is rewired.
        /// </summary>
        private void DoPrevDelete(int rowNo, Boolean isTree)
        {
            DoPrevDelete(rowNo, isTree, null);
        }

        /// <summary>
        /// Sorts the array in place, because the loop walks it from the end and handles the highest
        /// row number first. The sorted array is kept so the confirm delegate can skip records of
        /// rows in the same batch.
        /// </summary>
        private void DoPrevDelete(int[] rowNoArray, Boolean isTree)
        {
            Array.Sort(rowNoArray);
            _deleteRowNoArray = rowNoArray;
            //这里要求不可向上移动
            for (Int32 i = rowNoArray.Length - 1; i >= 0; i--)
            {
                DoPrevDelete(rowNoArray[i], isTree, (sender, e) => DoConfirmModifyKeyVal(e.Record));
            }
        }

        /// <summary>
        /// Turns a failed check into a BRITETIXException that carries the check's message.
        /// </summary>
        private void CheckCanDelete(int rowNo, Boolean isTree)
        {
            String msg;
            if (!InnerCheckCanDelete(rowNo, isTree, out msg))
            {
                throw new BRITETIXException(msg);
            }
        }

        private void CheckCanDelete(int[] rowNoArray, Boolean isTree, Boolean checkAll)
        {
            String msg;
            if (!InnerCheckCanDelete(rowNoArray, isTree, checkAll, out msg))
            {
                throw new BRITETIXException(msg);
            }
        }

        /// <summary>
        /// Checks one row only. It fails when the row number maps to no row node or when a
        /// reject-delete rule matches, and on failure msg holds the reason.
        /// </summary>
        internal Boolean InnerCheckCanDelete(int rowNo, out String msg)
        {
            RowNode rowNode = GetRowNode(rowNo);
            if (rowNode == null)
            {
                msg = String.Format(SInvalidRowNo, rowNo);
                return false;
            }
            if (RuleMatcher != null && RuleMatcher.MatchRejectDeleteRule(rowNo, 0))
            {
                msg = SMatchRejectDeleteRule;
                return false;
            }
            msg = String.Empty;
            return true;
        }

        /// <summary>
        /// In tree mode, the row and every row nested below it must pass. The message of the first
        /// failing row is returned.
        /// </summary>
        internal Boolean InnerCheckCanDelete(int rowNo, Boolean isTree, out String msg)
        {
            if (!isTree)
            {
                return InnerCheckCanDelete(rowNo, out msg);
            }
            Int32[] rowNoArray = BuildDeleteRows(rowNo, isTree);
            for (Int32 i = 0; i < rowNoArray.Length; i++)
            {
                if (!InnerCheckCanDelete(rowNoArray[i], out msg))
                {
                    return false;
                }
            }
            msg = String.Empty;
            return true;
        }

        /// <summary>
        /// An empty or null array always fails. A single row uses the tree-aware single check.
        /// Larger arrays are first expanded with their descendants in tree mode.
        /// </summary>
        internal Boolean InnerCheckCanDelete(int[] rowNoArray, Boolean isTree, Boolean checkAll, out String msg)
        {
            if (rowNoArray == null || rowNoArray.Length == 0)
            {
                msg = SCanNotDeleteEmptyArray;
                return false;
            }
            if (rowNoArray.Length == 1)
            {
                return InnerCheckCanDelete(rowNoArray[0], isTree, out msg);
            }
            Int32[] newRowNoArray = BuildDeleteRows(rowNoArray, isTree);

            // checkAll requires every expanded row to pass. Otherwise the loop returns at the
            // first row that passes. Delete later drops any rows that fail CanDelete.
            if (checkAll)
            {
                for (Int32 i = 0; i < newRowNoArray.Length; i++)
                {
                    if (!InnerCheckCanDelete(newRowNoArray[i], out msg))
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (Int32 i = 0; i < newRowNoArray.Length; i++)
                {
                    if (InnerCheckCanDelete(newRowNoArray[i], out msg))
                    {
                        return true;
                    }
                }
            }
            msg = String.Empty;
            return true;
        }

        private Int32[] BuildDeleteRows(int rowNo, Boolean isTree)
        {
            return BuildDeleteRows(new Int32[] {rowNo}, isTree);
        }

        /// <summary>
        /// Gathers the given rows and, in tree mode, the rows after each one whose Level is deeper,
        /// stopping at the first row at the same or a shallower level. Duplicates are dropped and
        /// the result is sorted ascending. With levels 1, 2, 3, 1 at rows 3 to 6, row 3 gives [3,
        /// 4, 5].
        /// </summary>
        private Int32[] BuildDeleteRows(Int32[] rowNoArray, Boolean isTree)
        {
            IDictionary<Int32, Int32> dic = new Dictionary<Int32, Int32>();

            if (rowNoArray != null)
            {
                for (Int32 i = 0; i < rowNoArray.Length; i++)
                {
                    Int32 rowNo = rowNoArray[i];
                    if (!dic.ContainsKey(rowNo))
                    {
                        dic.Add(rowNo, rowNo);
                    }
                    if (isTree)
                    {
                        List<Int32> arr = new List<Int32>();
                        RowNode topNode = GetRowNode(rowNo);
                        for (Int32 j = rowNo + 1; j < DataSource.RowNodes.Count; j++)
                        {
                            if (GetRowNode(j).Level <= topNode.Level)
                            {
                                break;
                            }
                            arr.Add(j);
                        }
                        for (Int32 j = 0; j < arr.Count; j++)
                        {
                            if (!dic.ContainsKey(arr[j]))
                            {
                                dic.Add(arr[j], arr[j]);
                            }
                        }
                    }
                }
            }
            Int32[] ret = new Int32[dic.Keys.Count];
            dic.Keys.CopyTo(ret, 0);
            Array.Sort(ret);
            return ret;
        }

        /// <summary>
        /// Rejects a record when it belongs to any row of the current batch, compared by reference.
        /// Each call scans the whole batch array.
        /// </summary>
        private Boolean DoConfirmModifyKeyVal(IGSPRecord record)
        {
            for (Int32 i = 0; i < _deleteRowNoArray.Length; i++)
            {
                if (record == GetRowNode(_deleteRowNoArray[i]).RecordIntf)
                {
                    return false;
                }
            }
            return true;
        }

        private void DoDSAfterDelete(IGSPRecord record)
        {
            if (AfterDelete != null)
            {
                AfterDelete(this, new TGSPDataSourceAfterOperateEventArgs(record));
            }
        }

        private void DoDSBeforeDelete(IGSPRecord record, int rowNo)
        {
            if (BeforeDelete != null)
            {
                BeforeDelete(this, new TGSPDataSourceBeforeOperateEventArgs(record, rowNo));
            }
        }

        /// <summary>
        /// Without a handler, a batch delete is allowed.
        /// </summary>
        private Boolean DoDSCanBatchDelete(Int32[] rowNoArray)
        {
            if (QueryCanBatchDelete != null)
            {
                var e = new DSCanOperateEventArgs<Int32[]>(rowNoArray);
                QueryCanBatchDelete(this, e);
                return e.IsAllow;
            }
            return true;
        }

        /// <summary>
        /// Without a handler, the row may be deleted.
        /// </summary>
        private Boolean DoDSCanDelete(int rowNo)
        {
            if (QueryCanDelete != null)
            {
                var e = new DSCanOperateEventArgs<IGSPRecord>(GetRecord(rowNo));
                QueryCanDelete(this, e);
                return e.IsAllow;
            }
            return true;
        }

        #region ISimpleLogicDeleteOperator 成员

        /// <summary>
        /// The handler is raised only when the row-number and rule check passes.
        /// </summary>
        public Boolean CanDelete(Int32 rowNo, Boolean isTree)
        {
            String msg;
            return InnerCheckCanDelete(rowNo, isTree, out msg) && DoDSCanDelete(rowNo);
        }

        /// <summary>
        /// Short-circuits in the same way: QueryCanBatchDelete is raised only after the structural
        /// check passes.
        /// </summary>
        public Boolean CanDelete(Int32[] rowNoArray, Boolean isTree, Boolean checkAll)
        {
            String msg;
            return InnerCheckCanDelete(rowNoArray, isTree, checkAll, out msg) && DoDSCanBatchDelete(rowNoArray);
        }

        /// <summary>
        /// Deletes the single record at rowNo. QueryCanDelete is not asked here; only CheckRowNo
        /// and the rule check guard the call. In tree mode, only this record is removed by this
        /// method.
        /// </summary>
        public void Delete(int rowNo, Boolean isTree)
        {
            CheckRowNo(rowNo);
            CheckCanDelete(rowNo, isTree);
            IGSPRecord record = null;
            BeginUpdate();
            try
            {
                BeginTransaction();
                try
                {
                    RowNode rowNode = GetRowNode(rowNo);
                    // Keys are rewired before BeforeDelete and before removal, so handlers see the
                    // children already moved. The row node is read first, while rowNo still refers
                    // to it.
                    DoPrevDelete(rowNo, isTree);
                    record = rowNode.RecordIntf;
                    DoDSBeforeDelete(record, rowNo);
                    rowNode.RecordIntf.Delete();
                    EndTransaction();
                }
                catch
                {
                    // Rolls back and rethrows the original exception; EndUpdate still runs in
                    // finally.
                    RollBack();
                    throw;
                }
            }
            finally
            {
                EndUpdate();
            }
            // Logging and AfterDelete run only after a committed delete. The record captured above
            // is passed even though it has been deleted.
            DoLogCommand();

            DoDSAfterDelete(record);
        }

        /// <summary>
        /// Batch delete: checks the whole set, expands tree descendants, then keeps only rows for
        /// which CanDelete passes. The kept records are removed in a single BatchRemoveRecord call.
        /// </summary>
        public void Delete(Int32[] rowNoArray, Boolean isTree, Boolean checkAll)
        {
            CheckRowNo(rowNoArray);
            CheckCanDelete(rowNoArray, isTree, checkAll);
            Int32[] newRowNoArray = BuildDeleteRows(rowNoArray, isTree);
            IGSPRecordList recordList = BRITETIXEngine.Instance().CreateRecordList();
            List<Int32> deleteRowNoList = new List<Int32>();
            for (Int32 i = 0; i < newRowNoArray.Length; i++)
            {
                // Each expanded row is checked again, tree-aware and with QueryCanDelete, so rows
                // that fail are dropped from the batch without raising an error.
                if (this.CanDelete(newRowNoArray[i], isTree))
                {
                    recordList.Add(GetRowNode(newRowNoArray[i]).RecordIntf);
                    deleteRowNoList.Add(newRowNoArray[i]);
                }
            }
            // When every row is filtered out, the method returns without a transaction and without
            // raising any event.
            if (recordList.Count == 0)
            {
                return;
            }
            BeginUpdate();
            try
            {
                BeginTransaction();
                try
                {
                    // Only the rows that passed the check are passed here.
                    DoPrevDelete(deleteRowNoList.ToArray(), isTree);
                    for (Int32 i = 0; i < recordList.Count; i++)
                    {
                        DoDSBeforeDelete(recordList[i], -1);
                    }
                    if (recordList.Count > 0)
                    {
                        // Every record is removed through the model of the first record's table.
                        recordList[0].Table.Model.BatchRemoveRecord(recordList);
                    }

                    EndTransaction();
                }
                catch (Exception e)
                {
                    RollBack();
                    // The original exception is wrapped in a BRITETIXException that keeps only its
                    // message, so the exception type and stack trace are lost to callers.
                    throw new BRITETIXException(e.Message);
                }
            }
            finally
            {
                EndUpdate();
            }
            DoLogCommand();
            // AfterDelete is raised once for each removed record, in the order of the expanded row
            // list.
            for (Int32 i = 0; i < recordList.Count; i++)
            {
                DoDSAfterDelete(recordList[i]);
            }
        }
        #endregion

        /// <summary>
        /// Result of GetNewParentKeyVal. IsParent tells whether Node is the new parent's first
        /// child, so records go before it, or the previous sibling's last child, so they go after
        /// it. ID is -1 only when IsParentKeyNull is set, and Node is then null.
        /// </summary>
        public struct ParentKeyValResult
        {
            public Int32 ID { get; set; }

            public Boolean IsParentKeyNull { get; set; }

            public Boolean IsParent { get; set; }

            public RowNode Node { get; set; }
        }
    }
}
