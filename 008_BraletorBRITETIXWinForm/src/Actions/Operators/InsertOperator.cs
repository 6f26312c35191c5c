/*
 * Inserts new records into a tree or master-detail data source, placed relative to an existing
 * row. The insert can be a sibling, a new parent above the row, or a child under it. Each public
 * entry point runs a Can* check first; a Check* wrapper throws BRITETIXException with the message
 * that check stored in _lastErrorMsg. The work then runs between BeginUpdate and EndUpdate: a Do*
 * routine fills the new record's key fields, raises BeforeInsert, inserts at a computed index and
 * assigns the order number through BRITETIXHelper.SetInsertRecordOrderNo. AfterInsert fires after
 * EndUpdate, and the convenience overloads may also move the current record and log a command.
 */
using Braletor.BRITETIX.Core;
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    /// <summary>
    /// Operator for the three insert shapes. The general Insert chooses its routine by how the
    /// target view relates to the view of the row at rowNo.
    /// </summary>
    public class InsertOperator : AbstractOperator
    {
        /// <summary>
        /// Holds the reason for the last failed Can* check. Each check overwrites it, and the
        /// Check* wrappers throw it as a BRITETIXException.
        /// </summary>
        protected string _lastErrorMsg;
        /// <summary>
        /// Raised only through the DoDSCanInsert* helpers, which pass an InsertMethod of Sibling,
        /// Child or Parent. When a handler is attached, its IsAllow value becomes the result.
        /// </summary>
        public event DSCanInsertEventHandler QueryCanInsert;
        /// <summary>
        /// Raised by every Do* insert routine just before view.Insert or Table.Insert, once the key
        /// fields are set. The row number is -1 when appending.
        /// </summary>
        public event TGSPDataSourceBeforeInsertEventHandler BeforeInsert;
        /// <summary>
        /// Raised by the public insert methods only after EndUpdate has run, so handlers see the
        /// finished insert.
        /// </summary>
        public event TGSPDataSourceAfterInsertEventHandler AfterInsert;

        private void DoDSAfterInsert(IGSPRecord record)
        {
            if (AfterInsert != null)
                AfterInsert(this, new TGSPDataSourceAfterOperateEventArgs(record));
        }

        private void DoDSBeforeInsert(IGSPRecord record, int rowNo)
        {
            if (BeforeInsert != null)
                BeforeInsert(this, new TGSPDataSourceBeforeOperateEventArgs(record, rowNo));
        }

        /// <summary>
        /// With no handler attached, the caller's canInsert comes back unchanged. With a handler,
        /// its answer replaces canInsert even when canInsert was true. The Child and Parent
        /// variants below differ only in the InsertMethod they report.
        /// </summary>
        private bool DoDSCanInsert(IGSPView view, int rowNo, bool before, bool canInsert)
        {
            if (QueryCanInsert != null)
            {
                DSCanInsertEventArgs e = new DSCanInsertEventArgs(view, rowNo, before, DSCanInsertEventArgs.InsertMethod.Sibling);
                QueryCanInsert(this, e);
                canInsert = e.IsAllow;
            }
            return canInsert;
        }

        private bool DoDSCanInsertChild(IGSPView view, int rowNo, bool before, bool canInsert)
        {
            if (QueryCanInsert != null)
            {
                DSCanInsertEventArgs e = new DSCanInsertEventArgs(view, rowNo, before, DSCanInsertEventArgs.InsertMethod.Child);
                QueryCanInsert(this, e);
                canInsert = e.IsAllow;
            }
            return canInsert;
        }

        private bool DoDSCanInsertParent(IGSPView view, int rowNo, bool before, bool canInsert)
        {
            if (QueryCanInsert != null)
            {
                DSCanInsertEventArgs e = new DSCanInsertEventArgs(view, rowNo, before, DSCanInsertEventArgs.InsertMethod.Parent);
                QueryCanInsert(this, e);
                canInsert = e.IsAllow;
            }
            return canInsert;
        }

        /// <summary>
        /// Turns a false result from CanInsertParent into an exception carrying the message that
        /// check just stored.
        /// </summary>
        private void CheckCanInsertParent(int rowNo, bool before, bool isTree)
        {
            if (!CanInsertParent(rowNo, before, isTree))
                throw new BRITETIXException(_lastErrorMsg);
        }

        /// <summary>
        /// Three checks run in order, and the first failure stores its message. The row must exist,
        /// its view must have a parent key, and that key must be non-null on the row.
        /// DoInsertParent needs that non-null key because it reads it as an ID to find the row's
        /// current parent.
        /// </summary>
        public bool CanInsertParent(int rowNo, bool before, bool isTree)
        {
            if (GetRowNode(rowNo) == null)
            {
                _lastErrorMsg = string.Format(SInvalidRowNo, rowNo);
                return false;
            }
            int iParentKeyIndex = GetViewNode(rowNo).ParentKeyIndex;
            if (iParentKeyIndex == -1)
            {
                _lastErrorMsg = SHasNotParentKey;
                return false;
            }
            if (GetRowNode(rowNo).RecordIntf.GetIsNullOf(iParentKeyIndex))
            {
                _lastErrorMsg = SInvalidInsertParent;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gathers the rows to hang under a newly inserted parent, following GetNextSiblingRowNo
        /// until it returns -1. Example: siblings at rows 3, 5 and 8 with rowNo 5 give rows 5 and 8
        /// when before is true, and only row 8 when it is false.
        /// </summary>
        private List<RowNode> GetNeedModifyParentKeyRowNodes(int rowNo, bool before, IGSPRecord record,
                                         string orderFieldName)
        {
            List<RowNode> result = new List<RowNode>();
            IGSPView view = GetView(rowNo);

            int startIndex;
            if (before)
                startIndex = rowNo;
            else
                startIndex = GetNextSiblingRowNo(view, rowNo);
            while (startIndex != -1)
            {
                result.Add(GetRowNode(startIndex));
                startIndex = GetNextSiblingRowNo(view, startIndex);
            }
            return result;
        }

        /// <summary>
        /// The new record takes the place of the row's current parent level. It gets the row's
        /// foreign key and the parent's own parent key, so it becomes a sibling of the old parent.
        /// The row and its later siblings are then reparented under the new record.
        /// </summary>
        private void DoInsertParent(int rowNo, bool before,
                                    IGSPRecord record, string orderFieldName)
        {
            IGSPView view = GetView(rowNo);
            //设置父表自身相对于上级表的外键
            int tempIndex = GetViewNode(rowNo).ForeignKeyIndex;
            // A foreign key index of -1 means the view has no link to an upper table, so nothing
            // is copied. The copy reads the value with GetAsIntegerOf.
            if (tempIndex != -1)
            {
                if (GetRowNode(rowNo).RecordIntf.GetIsNullOf(tempIndex))
                    record.SetIsNull(record.GetFields(tempIndex).FieldName, true);
                else
                {
                    object fieldValue = GetRowNode(rowNo).RecordIntf.GetAsIntegerOf(tempIndex);
                    record.SetValue(record.GetFields(tempIndex).FieldName, fieldValue);
                }
            }
            //查找父表的父键，级联设置子表相应外键
            int iParentKeyIndex = GetViewNode(rowNo).ParentKeyIndex;
            // The row's parent key is read as an integer ID and looked up in the table. The found
            // record's own parent key is then copied, so the new record sits one level above the
            // row.
            int parentID = GetRowNode(rowNo).RecordIntf.GetAsIntegerOf(iParentKeyIndex);
            IGSPRecord parentRecord = GetView(rowNo).Table.FindByID(parentID);
            if (parentRecord.GetIsNullOf(iParentKeyIndex))
                record.SetIsNull(record.GetFields(iParentKeyIndex).FieldName, true);
            else
            {
                object fieldValue = parentRecord.GetAsIntegerOf(iParentKeyIndex);
                record.SetValue(record.GetFields(iParentKeyIndex).FieldName, fieldValue);
            }

            //找到需要修改父键的记录
            List<RowNode> sameLevelNodes = GetNeedModifyParentKeyRowNodes(rowNo, before, record, orderFieldName);

            // 查找新增记录相对于当前表的父记录
            RowNode parentNode = GetParent(view, rowNo);
            // Stays -1 when the row has no parent node. Otherwise it is the index just after the
            // parent record (before is false), so the new record follows its new sibling.
            int parentForeignIndex = -1;
            if (parentNode != null)
                parentForeignIndex = GetInsertIndex(view, parentNode.RecordIntf, false);

            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, rowNo);
            view.Insert(parentForeignIndex, record);
            // Runs after view.Insert. Each gathered row gets record.ID in its parent key, which
            // moves that row, and the subtree hanging from it, under the new parent.
            for (int i = 0; i < sameLevelNodes.Count; ++i)
            {
                RowNode node = sameLevelNodes[i];
                object val = record.ID;
                node.RecordIntf.SetValue(node.RecordIntf.GetFields(iParentKeyIndex).FieldName, val);
            }
            BRITETIXHelper.SetInsertRecordOrderNo(view, record, parentForeignIndex, orderFieldName);

        }

        /// <summary>
        /// Checks run in order and the first failure sets _lastErrorMsg. The row must exist. A
        /// child in the row's own view needs a parent key on that view. The master-detail pairing
        /// below also needs a parent key on the target view. Finally the rule matcher may veto; it
        /// receives 0 for both the direction and tree arguments.
        /// </summary>
        public bool CanInsertChild(IGSPView view, int rowNo, bool before, bool isTree, int maxLevel)
        {
            if (GetRowNode(rowNo) == null)
            {
                _lastErrorMsg = string.Format(SInvalidRowNo, rowNo);
                return false;
            }
            if (GetViewNode(rowNo).ViewIntf == view && GetParentKeyIndex(view) == -1)
            {
                _lastErrorMsg = SHasNotParentKey;
                return false;
            }

            if (IsMasterDetailView(view, GetViewNode(rowNo)) && GetParentKeyIndex(view) == -1)
            {
                _lastErrorMsg = SParentViewHasNotParentKey;
                return false;
            }
            if (_ruleMatcher != null && _ruleMatcher.MatchRejectInsertChildRule(view, rowNo, 0, 0))
            {
                _lastErrorMsg = SMatchRejectInsertChildRule;
                return false;
            }
            return true;
        }

        private void CheckCanInsertChild(IGSPView view, int rowNo, bool before, bool isTree, int maxLevel)
        {
            if (!CanInsertChild(view, rowNo, before, isTree, maxLevel))
                throw new BRITETIXException(_lastErrorMsg);
        }

        /// <summary>
        /// The new child starts as a copy of every fkNormalData field of the row, moved as strings.
        /// Its parent key is then set to the row's ID, which places it one level below the row in
        /// the same view.
        /// </summary>
        private void DoInsertChild(int rowNo, bool before,
                                   IGSPRecord record, string orderFieldName)
        {
            IGSPView view = GetView(rowNo);
            //循环设置所有非关联字段值(外键)
            for (int i = 0; i < view.Table.TableSchema.FieldSchemas.Count; ++i)
            {
                if (view.Table.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkNormalData)
                {
                    if (GetRowNode(rowNo).RecordIntf.GetIsNullOf(i))
                        record.SetIsNull(record.GetFields(i).FieldName, true);
                    else
                    {
                        object fieldValue = GetRowNode(rowNo).RecordIntf.GetAsStringOf(i);
                        record.SetValue(record.GetFields(i).FieldName, fieldValue);
                    }
                }
            }
            //设置父键
            int iParentKeyIndex = GetViewNode(rowNo).ParentKeyIndex;
            int parentID = GetRowNode(rowNo).RecordIntf.ID;
            object val = parentID;
            record.SetValue(record.GetFields(iParentKeyIndex).FieldName, val);
            //类似InsertSelf,找到子对象的前后关系索引
            int hirPreOrAfter;
            // Insert position: -1 when the row has no children, which is also the value DoAppend
            // passes. When before is true it is the first child's index, so the new record comes
            // ahead of the existing children. When before is false it stays -1.
            if (!GetHasChild(view, rowNo))
                hirPreOrAfter = -1;
            else
            {
                if (before)
                {
                    hirPreOrAfter = GetInsertIndex(view, GetFirstChild(view, rowNo).RecordIntf, before);
                }
                else
                    hirPreOrAfter = -1;
            }
            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, rowNo);
            view.Insert(hirPreOrAfter, record);
            BRITETIXHelper.SetInsertRecordOrderNo(view, record, hirPreOrAfter, orderFieldName);
        }

        /// <summary>
        /// An empty data source accepts any insert and clears the message. Otherwise the target
        /// view must be the row's view, a sibling view, or either side of a master-detail pair with
        /// it. A level of -1 skips every level rule. The rule matcher is consulted last, and only
        /// when an associated row exists.
        /// </summary>
        public bool CanInsert(IGSPView view, int rowNo, int level, bool before, bool isTree)
        {
            if (DataSource.RowNodes.Count == 0)
            {
                _lastErrorMsg = string.Empty;
                return true;
            }
            ViewNode node = GetViewNode(rowNo);
            // When the row has no view node, the view-relationship check is skipped.
            if (GetViewNode(rowNo) != null)
                if ((GetView(rowNo) != view) && (!IsMasterDetailView(view, node)) &&
                    (!IsMasterDetailView(node, view)) && !IsSiblingView(node, view))
                {
                    _lastErrorMsg = SInvalidInsert;
                    return false;
                }
            int associatedRowNo = GetAssocRowNo(rowNo);
            if (level != -1)
            {
                if (GetViewNode(view).ParentKeyIndex == -1)
                {
                    _lastErrorMsg = SInvalidInsertParentNotExists;
                    return false;
                }
                // Same view: the level must equal the associated row's level or be one deeper.
                // With no associated row the base level is 0. Example: an associated row at level
                // 2 accepts level 2 or 3 and rejects 1 or 4.
                if (GetView(rowNo) == view)
                {
                    if (level <
                        (associatedRowNo == -1 ? 0 : GetRowNode(associatedRowNo).RecordIntf.Level(string.Empty)) ||
                        level >
                        (associatedRowNo == -1 ? 0 : GetRowNode(associatedRowNo).RecordIntf.Level(string.Empty)) + 1)
                    {
                        _lastErrorMsg = SInvalidSelfInsertLevel;
                        return false;
                    }
                }
                else if (IsMasterDetailView(view, node))
                {
                    if (associatedRowNo != -1)
                    {
                        IGSPRecord parentRecord = GetParentRecord(view, associatedRowNo);
                        // Three cases are rejected. With no parent record, only level 0 is
                        // allowed. Otherwise the level may not exceed the parent's level plus 1,
                        // and it may equal that only if the associated row has no previous
                        // sibling. Example: a parent at level 1 rejects level 3, and accepts level
                        // 2 only for a first sibling.
                        if ((parentRecord == null && level != 0) ||
                            (parentRecord != null && level > parentRecord.Level(string.Empty) + 1) ||
                            (parentRecord != null && level == parentRecord.Level(string.Empty) + 1
                            && GetPrevSibling(GetView(associatedRowNo), associatedRowNo) != null))
                        {
                            _lastErrorMsg = SInvalidInsertParentLevel;
                            return false;
                        }
                    }
                }
                else if (IsMasterDetailView(node, view))
                {
                    _lastErrorMsg = SInvalidInsertChildLevel;
                    return false;
                }
            }
            if (associatedRowNo != -1 && _ruleMatcher != null)
            {
                // The flags are encoded as 1 for true and -1 for false.
                if (_ruleMatcher.MatchRejectInsertRule(view, associatedRowNo, before ? 1 : -1,
                                                   isTree ? 1 : -1, level))
                {
                    _lastErrorMsg = SMatchRejectInsertRule;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The level sits in a different position here than in CanInsert, which takes level before
        /// the two flags. Arguments are reordered on the call below.
        /// </summary>
        private void CheckCanInsert(IGSPView view, int rowNo, bool before, bool isTree, int level)
        {
            if (!CanInsert(view, rowNo, level, before, isTree))
                throw new BRITETIXException(_lastErrorMsg);
        }

        /// <summary>
        /// Used when the row has no view; Insert passes DataSource.Cursor as rowNo. A foreign key
        /// the caller already set is kept. Otherwise it comes from the row's foreign key when the
        /// row is in the same view, or from the row's primary key when the row's view is the master
        /// of the target. The record is always inserted at -1.
        /// </summary>
        private void DoAppend(IGSPView view, int rowNo, int level, IGSPRecord record, string orderFieldName)
        {
            ViewNode viewNode = GetViewNode(rowNo);
            if (viewNode != null)
            {
                //设定外键
                int foreignKeyIndex = GetViewNode(view).ForeignKeyIndex; //获取当前表中相对于上层表的外键位置
                if (foreignKeyIndex != -1 && record.GetIsNullOf(foreignKeyIndex))
                {
                    if (viewNode.ViewIntf == view)
                    {
                        //设定表独立性
                        object val = GetRowNode(rowNo).RecordIntf.GetValueOf(foreignKeyIndex);
                        record.SetValue(record.GetFields(foreignKeyIndex).FieldName, val);
                    }
                    else if (IsMasterDetailView(viewNode, view))
                    {
                        int primaryKeyIndex = viewNode.PrimaryKeyIndex;
                        object val = GetRowNode(rowNo).RecordIntf.GetValueOf(primaryKeyIndex);
                        record.SetValue(record.GetFields(foreignKeyIndex).FieldName, val);
                    }
                }
            }
            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, -1);
            view.Insert(-1, record);
            BRITETIXHelper.SetInsertRecordOrderNo(view, record, -1, orderFieldName);
        }

        private int GetRowNoByLevel(int rowNo, int level)
        {
            int result;
            // Walks backward from the row above rowNo down to MinRowNo. It returns the nearest row
            // in the same view at the requested level. Example: rowNo 10 at level 3, asking for
            // level 1, checks 9, 8, ... and stops at the first level-1 row. It returns -1 when
            // none exists.
            for (int i = rowNo - 1; i >= MinRowNo(); --i)
            {
                if (GetView(rowNo) == GetView(i) && GetRowNode(i).RecordIntf.Level(string.Empty) == level)
                {
                    result = i;
                    return result;
                }
            }
            result = -1;
            return result;
        }

        /// <summary>
        /// Inserts into the view the row belongs to. rowNo is first replaced by its associated row;
        /// if that gives -1, no keys are set and the record goes in at -1. The requested level
        /// picks the placement: sibling of the row, sibling of an earlier ancestor, or first-level
        /// child. DoDSBeforeInsert receives the associated row number, not the caller's.
        /// </summary>
        private void DoSelfViewInsert(IGSPView view, int rowNo, int level, bool before, bool isTree,
                                      IGSPRecord record, string orderFieldName)
        {
            int hirPreOrAfter = -1;
            rowNo = GetAssocRowNo(rowNo);
            if (rowNo != -1)
            {
                //插入独立记录
                int iForeignKeyIndex = GetViewNode(rowNo).ForeignKeyIndex;
                // The foreign key is copied from the row only when the new record has none yet, so
                // a value the caller supplied wins.
                if (iForeignKeyIndex != -1 && record.GetIsNullOf(iForeignKeyIndex))
                {
                    if (GetRowNode(rowNo).RecordIntf.GetIsNullOf(iForeignKeyIndex))
                        record.SetIsNull(record.GetFields(iForeignKeyIndex).FieldName, true);
                    else
                    {
                        var fieldValue = GetRowNode(rowNo).RecordIntf.GetAsStringOf(iForeignKeyIndex);
                        record.SetValue(record.GetFields(iForeignKeyIndex).FieldName, fieldValue);
                    }
                }
                int parentKeyIndex = GetViewNode(rowNo).ParentKeyIndex;
                if (parentKeyIndex != -1)
                {
                    IGSPRecord parentRecord = null;
                    int rowNoLevel = GetRowNode(rowNo).RecordIntf.Level(string.Empty);
                    // Same level, or no level given: the record becomes a sibling placed before or
                    // after the row. Its parent key is taken from the row's parent key by the
                    // block further down.
                    if (level == -1 || rowNoLevel == level)
                    {
                        parentRecord = GetRowNode(rowNo).RecordIntf;
                        hirPreOrAfter = GetInsertIndex(view, parentRecord, before);
                    }
                    else if (level < rowNoLevel)
                    {
                        int rowNoByLevel = GetRowNoByLevel(rowNo, level);
                        if (rowNoByLevel != -1)
                        {
                            parentRecord = GetRowNode(rowNoByLevel).RecordIntf;
                            hirPreOrAfter = GetInsertIndex(view, parentRecord, false);
                        }
                        else
                        {
                            parentRecord = GetRowNode(rowNo).RecordIntf;
                            hirPreOrAfter = GetInsertIndex(view, parentRecord, before);
                        }
                    }
                    else if (level == rowNoLevel + 1)
                    {
                        if (record.GetIsNullOf(parentKeyIndex))
                        {
                            object val = GetRowNode(rowNo).RecordIntf.ID;
                            record.SetValue(record.GetFields(parentKeyIndex).FieldName, val);
                        }
                        hirPreOrAfter = GetInsertIndex(view, GetRowNode(rowNo).RecordIntf, false);
                    }
                    //设置父键
                    if (parentRecord != null && !parentRecord.GetIsNullOf(parentKeyIndex) &&
                        record.GetIsNullOf(parentKeyIndex))
                    {
                        object val = parentRecord.GetAsIntegerOf(parentKeyIndex);
                        record.SetValue(record.GetFields(parentKeyIndex).FieldName, val);
                    }
                }
                else
                    hirPreOrAfter = GetInsertIndex(view, GetRowNode(rowNo).RecordIntf, before);
            }
            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, rowNo);
            view.Insert(hirPreOrAfter, record);
            BRITETIXHelper.SetInsertRecordOrderNo(view, record, hirPreOrAfter, orderFieldName);
        }

        private void DoSiblingViewInsert(IGSPView view, int rowNo, int level, bool before, bool isTree, IGSPRecord record, string orderFieldName)
        {
            // Placement ignores where the row sits: 0 puts the record first, RecordCount puts it
            // last, and -1 is used when the view is empty.
            int insertPoint;
            if (view.RecordCount == 0)
                insertPoint = -1;
            else if (before)
                insertPoint = 0;
            else
                insertPoint = view.RecordCount;
            RowNode rowNode = GetRowNode(rowNo);
            ViewNode viewNode = GetViewNode(rowNo);
            //增加方向和视图方向一致
            if (view.Table == viewNode.TableIntf && viewNode.ParentKeyIndex != -1)
            {
                IGSPRecord rowRecord = rowNode.RecordIntf;
                int parentKeyIndex = GetParentKeyIndex(view);
                if (!rowRecord.GetIsNullOf(parentKeyIndex) && record.GetIsNullOf(parentKeyIndex))
                {
                    int fieldValue = rowRecord.GetAsIntegerOf(parentKeyIndex);
                    object val = fieldValue;
                    record.SetValue(record.GetFields(parentKeyIndex).FieldName, val);
                }
            }
            // 维护外键
            if (viewNode.Parent != null &&
                viewNode.Parent.TableIntf.TableKind != TGSPTableKind.tkPropTable)
            {
                RowNode parentNode = GetParent(rowNo);
                if (parentNode != null)
                {
                    int parentID = parentNode.RecordIntf.ID;
                    int foreignKeyIndex = GetViewNode(view).ForeignKeyIndex; //获取当前表中相对于上层表的外键位置
                    if (foreignKeyIndex != -1 && record.GetIsNullOf(foreignKeyIndex))
                    {
                        object val = parentID;
                        record.SetValue(record.GetFields(foreignKeyIndex).FieldName, val);
                    }
                }
            }
            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, rowNo);
            view.Insert(insertPoint, record);
            BRITETIXHelper.SetInsertRecordOrderNo(view, record, insertPoint, orderFieldName);
        }

        /// <summary>
        /// The new record becomes a detail of the row: its foreign key gets the row's ID unless the
        /// caller set one. It goes ahead of the first existing child when before is true, after the
        /// last one otherwise, and at -1 when the row has no children.
        /// </summary>
        private void DoChildViewInsert(IGSPView view, int rowNo, int level, bool before, bool isTree, IGSPRecord record, string orderFieldName)
        {
            //设置外键
            int foreignKeyIndex = GetViewNode(view).ForeignKeyIndex; //获取当前表中相对于上层表的外键位置
            int tempId = GetRowNode(rowNo).RecordIntf.ID;
            object val;
            if (record.GetIsNullOf(foreignKeyIndex))
            {
                val = tempId;
                record.SetValue(record.GetFields(foreignKeyIndex).FieldName, val);
            }
            //查找插入点
            int preOrAfter;
            if (!GetHasChild(view, rowNo))
                preOrAfter = -1;
            else
            {
                if (before)
                    preOrAfter = GetInsertIndex(view, GetFirstChild(view, rowNo).RecordIntf, before);
                else
                    preOrAfter = GetInsertIndex(view, GetLastChild(view, rowNo).RecordIntf, before);
            }
            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, rowNo);
            view.Insert(preOrAfter, record);
            BRITETIXHelper.SetInsertRecordOrderNo(view, record, preOrAfter, orderFieldName);
        }

        /// <summary>
        /// Used when the row is alone. The master record is found through the index on
        /// MasterPrimaryKeyFieldName, using the row's foreign key. The new record goes into the
        /// table right after that master record (RecNo + 1), or at 0 when none is found. The row
        /// and its later siblings are then pointed at the new record.
        /// </summary>
        private void DoParentViewInsertInAloneRowNo(IGSPView view, int rowNo, bool before,
                                            IGSPRecord record, string orderFieldName)
        {
            //-------找到需要修改父键的记录-------
            int insertNo;
            IGSPIndexFile masterPrimaryKeyFile;
            // Collected before the insert, so the list reflects the rows as they were before the
            // new record was added.
            List<RowNode> sameLevelNodes = GetNextSiblingRowNodes(rowNo, true);
            int foreignKeyIndex = GetViewNode(rowNo).ForeignKeyIndex;
            string foreignKeyValue = GetRowNode(rowNo).RecordIntf.GetAsStringOf(foreignKeyIndex);
            IGSPRecord rowParentRecord = null;
            masterPrimaryKeyFile = view.Table.IndexFiles.Find(GetViewNode(rowNo).MasterPrimaryKeyFieldName);
            // An empty foreign key string skips the lookup, and the record then goes in at table
            // position 0.
            if (!string.IsNullOrEmpty(foreignKeyValue))
            {
                object val = foreignKeyValue;
                rowParentRecord = masterPrimaryKeyFile.Find(val);
            }

            if (rowParentRecord != null)
            {
                insertNo = rowParentRecord.RecNo + 1;
                int iParentKeyIndex = GetParentKeyIndex(view);
                if (iParentKeyIndex != -1 && !rowParentRecord.GetIsNullOf(iParentKeyIndex) && record.GetIsNullOf(iParentKeyIndex))
                {
                    object val = rowParentRecord.GetAsIntegerOf(iParentKeyIndex);
                    record.SetValue(record.GetFields(iParentKeyIndex).FieldName, val);
                }
            }
            else
                insertNo = 0;
            DoSetOtherForeignKey(view, record);
            DoDSBeforeInsert(record, rowNo);

            if (insertNo == -1)
            {
                view.Insert(insertNo, record);
                BRITETIXHelper.SetInsertRecordOrderNo(view, record, insertNo, orderFieldName);
            }
            else
            {
                // Inserts into the underlying table rather than the view. The table is cast to
                // IGSPView so the order number can be assigned.
                view.Table.Insert(insertNo, record);
                BRITETIXHelper.SetInsertRecordOrderNo((IGSPView)view.Table, record, insertNo, orderFieldName);
            }
            //-------------批量修改父键--------------
            foreignKeyValue = record.GetAsStringOf(GetViewNode(rowNo).MasterViewKeyIndex);
            for (int i = 0; i < sameLevelNodes.Count; ++i)
            {
                RowNode node = sameLevelNodes[i];
                object val = foreignKeyValue;
                node.RecordIntf.SetValue(node.RecordIntf.GetFields(foreignKeyIndex).FieldName, val);
            }
        }

        /// <summary>
        /// Scans forward from the row and stops at the first row whose level is not deeper than the
        /// row's, which ends its subtree. Only direct children (level + 1) in the given view are
        /// collected. Example: row 4 at level 1, followed by levels 2, 3, 2, 1, yields rows 5 and
        /// 7.
        /// </summary>
        protected List<int> GetChildrenRowNo(IGSPView view, int rowNo)
        {
            List<int> result = new List<int>();

            RowNode rowNode = GetRowNode(rowNo);
            for (int i = rowNo + 1; i < DataSource.RowNodes.Count; ++i)
            {
                if (GetRowNode(i).Level <= rowNode.Level)
                    return result;
                else if (GetRowNode(i).Level == rowNode.Level + 1 &&
                         GetRowNode(i).ViewNode.ViewIntf == view)
                    result.Add(i);
            }
            return result;
        }

        //递归查找所有子节点，用于对象替换
        private void AddChildren(List<RowNode> result, IGSPView view, int rowIndex)
        {
            int i;
            List<int> sources = GetChildrenRowNo(view, rowIndex);
            for (i = 0; i < sources.Count; ++i)
            {
                result.Add(GetRowNode(sources[i]));
                AddChildren(result, view, sources[i]);
            }
        }

        /// <summary>
        /// Rows whose foreign key must point to a newly inserted master record. With before set,
        /// the row and its whole subtree come first; each following sibling and its subtree is
        /// always added.
        /// </summary>
        private List<RowNode> GetNeedModifyForeignKeyRowNodes(IGSPView view, int rowNo, int level, bool before, bool isTree, IGSPRecord record, string orderFieldName)
        {
            List<RowNode> result = new List<RowNode>();

            IGSPView parentView = GetView(rowNo);

            if (before)
            {
                // 如果向前插入，自身所有子对象的外键需要修改
                result.Add(GetRowNode(rowNo));
                AddChildren(result, parentView, rowNo);
            }

            int nextSiblingPos = GetNextSiblingRowNo(parentView, rowNo);
            while (nextSiblingPos != -1)
            {
                result.Add(GetRowNode(nextSiblingPos));
                AddChildren(result, parentView, nextSiblingPos);
                nextSiblingPos = GetNextSiblingRowNo(parentView, nextSiblingPos);
            }
            return result;
        }

        /// <summary>
        /// Inserts a master record above a detail row. A row that is alone takes the separate path.
        /// Otherwise the affected rows are gathered first. If the row has a parent node, the record
        /// is inserted after that parent row through DoSelfViewInsert. If not, it goes after the
        /// row's parent record, or at 0. Finally the gathered rows get the new record's master key.
        /// </summary>
        private void DoParentViewInsert(IGSPView view, int rowNo, int level, bool before, bool isTree,
                                        IGSPRecord record, string orderFieldName)
        {
            if (IsAloneRowNo(rowNo))
            {
                DoParentViewInsertInAloneRowNo(view, rowNo, before, record, orderFieldName);
                return;
            }
            ViewNode viewNode = GetViewNode(rowNo);
            List<RowNode> sameLevelNodes = GetNeedModifyForeignKeyRowNodes(view, rowNo, level, before, isTree,
                                         record, orderFieldName);

            RowNode rowParentNode = GetParent(rowNo);
            if (rowParentNode != null)
            {
                DoSelfViewInsert(view, GetParentRowNo(rowNo), level, false, isTree, record, orderFieldName);
            }
            else
            {
                int insertPosition = 0;
                IGSPRecord rowParentRecord = GetParentRecord(view, rowNo); //1.对于新插入的记录其父记录肯定存在；
                if (rowParentRecord != null) //2.但是操作时如对自身视图中删除除最后一行的任意一行进行移动时，无法成功
                    insertPosition = GetInsertIndex(view, rowParentRecord, false);
                int iParentKeyIndex = GetParentKeyIndex(view);
                // The parent key is copied from the row's parent record only when that record
                // exists and the caller left the key empty.
                if (iParentKeyIndex != -1 && rowParentRecord != null && record.GetIsNullOf(iParentKeyIndex))
                {
                    object val = rowParentRecord.GetAsIntegerOf(iParentKeyIndex);
                    record.SetValue(record.GetFields(iParentKeyIndex).FieldName, val);
                }

                DoSetOtherForeignKey(view, record);
                DoDSBeforeInsert(record, rowNo);
                view.Insert(insertPosition, record);
                Braletor.BRITETIX.Core.BRITETIXHelper.SetInsertRecordOrderNo(view, record, insertPosition, orderFieldName);
            }

            int foreignKeyIndex = viewNode.ForeignKeyIndex;
            // The foreign keys are rewritten inside one model update. If any SetValue or EndUpdate
            // throws, CancelUpdate runs and the exception is rethrown.
            if (sameLevelNodes.Count > 0)
            {
                sameLevelNodes[0].RecordIntf.Table.Model.BeginUpdate();
                try
                {
                    string foreignKeyValue = record.GetAsStringOf(viewNode.MasterViewKeyIndex);
                    for (int i = 0; i < sameLevelNodes.Count; ++i)
                    {
                        IGSPRecord node = sameLevelNodes[i].RecordIntf;
                        object val = foreignKeyValue;
                        node.SetValue(node.GetFields(foreignKeyIndex).FieldName, val);
                    }
                    sameLevelNodes[0].RecordIntf.Table.Model.EndUpdate();
                }
                catch
                {
                    sameLevelNodes[0].RecordIntf.Table.Model.CancelUpdate();
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates the record with view.NewRecord and runs the full Insert, which fires
        /// AfterInsert. It then makes the record current, but only when it is not alone and the
        /// cursor moves automatically, and logs the command.
        /// </summary>
        public IGSPRecord Insert(IGSPView view, int rowNo,
                                 bool before, bool isTree, int level, string orderFieldName)
        {
            IGSPRecord result = view.NewRecord();
            Insert(view, rowNo, result, before, isTree, orderFieldName, level);
            if (!result.IsAlone() && DataSource.CursorMoveKind == CursorMoveKind.Auto)
                DataSource.CurrentRecord = result;
            DoLogCommand();
            return result;
        }

        /// <summary>
        /// A rowNo of -1 is accepted without a row check and stands for inserting with no reference
        /// row. The view check and CanInsert run before any change. Dispatch order: no row view
        /// means append at the cursor; then same view; then sibling view; then a detail of the
        /// row's view; then a master of it.
        /// </summary>
        public IGSPRecord Insert(IGSPView view, int rowNo, IGSPRecord record,
                                 bool before, bool isTree, string orderFieldName, int level)
        {
            if (rowNo != -1)
                CheckRowNo(rowNo); //没有记录的情况
            CheckView(view);
            CheckCanInsert(view, rowNo, before, isTree, level); //插入前的验证
            // EndUpdate sits in finally, so the update state is closed even when an insert routine
            // throws. AfterInsert fires only after a successful run.
            BeginUpdate();
            try
            {
                ViewNode viewNode = GetViewNode(rowNo);
                IGSPView viewIntf = GetView(rowNo);
                if (viewIntf == null)
                    DoAppend(view, DataSource.Cursor, level, record, orderFieldName);
                else if (viewIntf == view)
                    DoSelfViewInsert(view, rowNo, level, before, isTree, record, orderFieldName);
                else if (IsSiblingView(viewNode, view))
                    DoSiblingViewInsert(view, rowNo, level, before, isTree, record, orderFieldName);
                else if (IsMasterDetailView(viewNode, view))
                    DoChildViewInsert(view, rowNo, level, before, isTree, record, orderFieldName);
                else if (IsMasterDetailView(view, viewNode))
                    DoParentViewInsert(view, rowNo, level, before, isTree, record, orderFieldName);
            }
            finally
            {
                EndUpdate();
            }
            DoDSAfterInsert(record);
            return record;
        }

        /// <summary>
        /// Validates the row and the parent rules, creates the record in the row's own view and
        /// runs DoInsertParent inside an update. It then sets the current record, logs the command
        /// and fires AfterInsert, in that order.
        /// </summary>
        public IGSPRecord InsertParent(int rowNo, bool before, bool isTree, string orderFieldName)
        {
            CheckRowNo(rowNo); //没有记录的情况
            CheckCanInsertParent(rowNo, before, isTree); //插入前的验证
            BeginUpdate();
            IGSPRecord record;
            try
            {
                IGSPView view = GetView(rowNo);
                record = view.NewRecord();
                DoInsertParent(rowNo, before, record, orderFieldName);
            }
            finally
            {
                EndUpdate();
            }
            if (!record.IsAlone() && DataSource.CursorMoveKind == CursorMoveKind.Auto)
                DataSource.CurrentRecord = record;
            DoLogCommand();
            DoDSAfterInsert(record);
            return record;
        }

        /// <summary>
        /// Same sequence as InsertParent, for a child one level below the row in its own view. A
        /// failed CanInsertChild throws before any record is created.
        /// </summary>
        public IGSPRecord InsertChild(int rowNo, bool before, bool isTree, int maxLevel, string orderFieldName)
        {
            CheckRowNo(rowNo); //没有记录的情况
            IGSPView view = GetView(rowNo);
            CheckCanInsertChild(view, rowNo, before, isTree, maxLevel); //插入前的验证
            BeginUpdate();
            IGSPRecord record;
            try
            {
                record = view.NewRecord();
                DoInsertChild(rowNo, before, record, orderFieldName);
            }
            finally
            {
                EndUpdate();
            }
            if (!record.IsAlone() && DataSource.CursorMoveKind == CursorMoveKind.Auto)
                DataSource.CurrentRecord = record;
            DoLogCommand();
            DoDSAfterInsert(record);
            return record;
        }

        /// <summary>
        /// When the target view is the row's own view, the tree child path is used. Any other view
        /// goes through the general Insert with level -1, so no level rule is applied.
        /// </summary>
        public IGSPRecord InsertChild(IGSPView view, int rowNo, bool before,
                                      bool isTree, int maxLevel, string orderFieldName)
        {
            IGSPRecord record;
            if (view == GetView(rowNo))
                record = InsertChild(rowNo, before, isTree, maxLevel, orderFieldName);
            else
                record = Insert(view, rowNo, before, isTree,-1, orderFieldName);
            DoLogCommand();
            return record;
        }
    }
}
