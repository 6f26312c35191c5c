/*
 * Flattens a tree of view nodes (master views, detail tables and views, and self-referencing
 * trees) into one ordered list of row nodes, with header and total markers, and keeps a cursor
 * over that list. BuildRows starts at the first root view node and calls BuildRowNodes.
 * BuildRowNodes picks a master, detail or tree builder for each node in a sibling chain, and each
 * builder recurses into child views row by row; BuildParentRowIndexs then links each row to its
 * display parent. As an observer of the views, the class turns inserts, deletes, moves, rebuild
 * notices and key-field edits into a deferred rebuild. These changes happen inside
 * OnBeginUpdate/OnEndUpdate, and the outermost OnEndUpdate either rebuilds or flushes queued field
 * updates, then places the cursor from the focus record. Cursor moves ask CanMoveTo for a veto,
 * and NotifyRecordChanged reports only when the record or the cursor differs from the last report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braletor.BRITETIX.Core;
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// GSP数据集
    /// 除了Table, View还包括树，主从结构的数据集
    /// </summary>
    public class BRITETIXDataSource : IGSPDataSource, IGSPViewObserver, IGSPSubject, IDisposable
    {
        /// <summary>
        /// Holds everything attached through AttachObserver. Members are filtered by interface:
        /// grid observers get bind brackets, view observers get update, rebuild and field notices,
        /// and all of them get record and cursor changes.
        /// </summary>
        protected List<IGSPDataSourceObserver> Observers { get; private set; }
        /// <summary>
        /// Nesting depth of OnBeginUpdate/OnEndUpdate. While it is above zero, the Cursor setter
        /// and ApplyFocusRecord return at once and field updates go to _updateFieldBuffer. The call
        /// that brings the depth back to zero does the deferred work.
        /// </summary>
        int _updateCount;
        /// <summary>
        /// Cursor sent with the last NotifyRecordChanged; a report goes out only when this or the
        /// record differs. It starts at 0 while _cursor starts at -1, so the first move to row 0
        /// reports a record change but no cursor change.
        /// </summary>
        int _prevNotifyCursor;
        /// <summary>
        /// Above zero while NotifyRecordChanged or CanMoveTo is calling observers or handlers.
        /// OnRebuild reads it so that a rebuild requested from inside such a callback does not
        /// re-derive the focus record.
        /// </summary>
        int _refreshObserversCount;
        /// <summary>
        /// Set by SetNeedRebuild and cleared only by the outermost OnEndUpdate, which then calls
        /// BuildRows. While it is set, OnUpdateField drops field changes.
        /// </summary>
        bool _needRebuild;
        /// <summary>
        /// Record sent with the last NotifyRecordChanged. UnBind leaves it in place, so Bind can
        /// use it to put the cursor back on the same record after rebinding.
        /// </summary>
        IGSPRecord _prevNotifyRecord;
        /// <summary>
        /// 构造方法
        /// </summary>
        public BRITETIXDataSource()
        {
            // A cursor of -1 means no current record. The default mode is Auto, which follows the
            // focus record across rebuilds.
            Observers = new List<IGSPDataSourceObserver>();
            ViewNodes = new ViewNodeCollection();
            RowNodes = new RowNodeCollection();
            AssocInfos = new AssocInfoCollection();
            CursorMoveKind = CursorMoveKind.Auto;
            _cursor = -1;
            _updateFieldBuffer = new List<IGSPField>();
        }

        /**
         * 设置DataSource当前记录为改变所引发Rebuild操作后，本应处于的记录。
         * Rebuild当前记录本应为传入的Record，如果为null，则保持当前记录不动。
         * _focusdRecord的优先级要高于Cursor属性和CurrentRecord属性，也就是说，
         * 从逻辑上说，他们都在引用_focusdRecord，而其他属性则只读。
         * */

        /// <summary>
        /// 在发生Rebuild事件的时候（比如插入了记录），当前记录这时候是找不到的，
        /// 于是需要在调用Rebuild前，记住插入的记录（插入记录就是当前记录），
        /// 因为接下去一定会调用Rebuild，这时候就可以定位到当前记录
        /// </summary>
        IGSPRecord _focusdRecord;
        /// <summary>
        /// The buffer is cleared only when the flag is first raised. Field updates queued before
        /// that point are dropped because the coming BuildRows and OnRebuild notices redraw
        /// everything anyway.
        /// </summary>
        void SetNeedRebuild()
        {
            if (!_needRebuild)
            {
                _needRebuild = true;
                _updateFieldBuffer.Clear();
            }
        }
        /// <summary>
        /// 设置当前记录值，
        /// 如果传入了Record，Rebuild当前记录应为传入的Record，
        /// 如果未传入Record，保持当前记录不动
        /// </summary>
        /// <param name="record">如果为指定当前记录，则设置下一次为此记录</param>
        void SetFocusRecord(IGSPRecord record = null)
        {
            // In Auto mode a non-null record becomes the target, and a null one leaves the earlier
            // target in place. In KeepCursor mode the target is the current row's record; if
            // IsAlone is true for it, the nearest row below and then above whose record is not
            // alone is used. For example, with the cursor on row 3, rows 4, 5 and on are tried
            // before rows 2, 1 and 0, and if all are alone the target is null. Other modes change
            // nothing.
            if (CursorMoveKind == CursorMoveKind.Auto)
            {
                if (record != null)
                {
                    _focusdRecord = record;
                    return;
                }
            }
            else if(CursorMoveKind == CursorMoveKind.KeepCursor)
            {
                _focusdRecord = CurrentRecord;
                if (_focusdRecord != null && _focusdRecord.IsAlone())
                {
                    _focusdRecord = null;
                    //Try forward
                    for (int i = Cursor + 1; i < RowNodes.Count; i ++ )
                    {
                        if(!RowNodes[i].RecordIntf.IsAlone())
                        {
                            _focusdRecord = RowNodes[i].RecordIntf;
                            break;
                        }
                    }
                    if(_focusdRecord == null)
                    {
                        // Try backward
                        for (int i = Cursor - 1; i >= 0; i--)
                        {
                            if (!this.RowNodes[i].RecordIntf.IsAlone())
                            {
                                this._focusdRecord = this.RowNodes[i].RecordIntf;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 按当前记录值，设置dataSource实际的应该处于的cursor值
        /// </summary>
        void ApplyFocusRecord()
        {
            // Deferred while an update is open; the outermost OnEndUpdate calls this again once
            // the rows are rebuilt.
            if (_updateCount > 0)
            {
                return;
            }
            bool adjust = true;
            // No target means no current record, and the change is still reported below.
            if (_focusdRecord == null)
            {
                _cursor = -1;
            }
            else
            {
                // A record can occupy several rows; the first one is chosen.
                IList<int> rows =  RowNodes.FindRows(_focusdRecord);
                if(rows != null && rows.Count > 0)
                {
                    // When the target already is the current record, the cursor stays where it is,
                    // even if an earlier row holds the same record.
                    if (_focusdRecord != CurrentRecord)
                    {
                        _cursor = rows[0];
                    }
                    //should not check cursor here
                    //because when _focusdRecord raise a property changed event (isModified for example)
                    //cursor will not change but cursor changed should trigger
                }
                else
                {
                    // The target is no longer in the rows, for instance after it was deleted.
                    // AdjustCursor clamps the index and re-enters with the record found there, and
                    // that nested call does the notifying, so this call skips it.
                    adjust = false;
                    AdjustCursor();
                }
            }
            if(adjust)
                NotifyRecordChanged();
        }
        /// <summary>
        /// Sets the target and applies it in one step. AdjustCursor, the navigation methods and the
        /// CurrentRecord setter all go through here.
        /// </summary>
        void ApplyFocusRecord(IGSPRecord record)
        {
            _focusdRecord = record;
            ApplyFocusRecord();
        }
        /// <summary>
        /// Clamps the cursor to the rebuilt rows and focuses the record there. A cursor of -1
        /// becomes 0 if any row exists, and an index past the end becomes the last row (cursor 7
        /// with 5 rows gives 4). With no rows the cursor is -1 and the target null. An index still
        /// in range is kept, so the row that took the lost record's place becomes current.
        /// </summary>
        void AdjustCursor()
        {
            if (_cursor == -1)
            {
                if (RowNodes.Count > 0)
                {
                    _cursor = 0;
                    ApplyFocusRecord(CurrentRecord);
                }
            }
            else
            {
                if (RowNodes.Count > 0)
                {
                    if (_cursor >= RowNodes.Count)
                    {
                        _cursor = RowNodes.Count - 1;
                    }
                    ApplyFocusRecord(CurrentRecord);
                }
                else
                {
                    _cursor = -1;
                    ApplyFocusRecord(CurrentRecord);
                }
            }
        }

        #region BuildRows Methods
        /// <summary>
        /// Position is RowNodes.Count at the time of the call, the index the next row would get. A
        /// total marker therefore sits just after the last row of its block.
        /// </summary>
        void AddTotalInfo(ViewNode viewNode, int position, int level, int displayLevel)
        {
            TotalInfo total = new TotalInfo();
            total.ViewNode = viewNode;
            total.Position = position;
            total.Level = level;
            total.DisplayLevel = displayLevel;
            AssocInfos.Add(total);
        }
        /// <summary>
        /// Same layout as AddTotalInfo; a header is added just before the first row of a view's
        /// block.
        /// </summary>
        void AddHeaderInfo(ViewNode viewNode, int position, int level, int displayLevel)
        {
            HeaderInfo header = new HeaderInfo();
            header.ViewNode = viewNode;
            header.Position = position;
            header.Level = level;
            header.DisplayLevel = displayLevel;
            AssocInfos.Add(header);
        }

        /// <summary>
        /// 建立只有一个记录的关系
        /// </summary>
        void BuildMasterView(ViewNode viewNode, int level, int displayLevel)
        {
            // An empty master view still gets a total marker but no header, whereas the detail
            // builders add neither marker when they find no records.
            if(viewNode.ViewIntf.RecordCount == 0)
            {
                AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
                return;
            }
            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            for(int i = 0; i < viewNode.ViewIntf.RecordCount; i++)
            {
                // Each record is followed at once by the rows of its first child view and, through
                // BuildRowNodes, that child's siblings, giving a depth-first listing. A child that
                // is a tree under a master view is shown one display level deeper.
                IGSPRecord record = viewNode.ViewIntf.GetRecords(i); 
                RowNodes.Add(viewNode, record, level, displayLevel);
                ViewNode child = viewNode.FirstChild;
                if (child != null)
                {
                    // A record of a property table passes a null parent record down; BuildRowNodes
                    // also treats any child of a property table as a master.
                    if(record.Table.TableKind == TGSPTableKind.tkPropTable)
                    {
                        if (child.IsTreeWithMasterView)
                        {
                            BuildRowNodes(child, level + 1, displayLevel + 1, null);
                        }
                        else
                        {
                            BuildRowNodes(child, level + 1, displayLevel, null);
                        }
                    }
                    else
                    {
                        if (child.IsTreeWithMasterView)
                        {
                            BuildRowNodes(child, level + 1, displayLevel + 1, record);
                        }
                        else
                        {
                            BuildRowNodes(child, level + 1, displayLevel, record);
                        }
                    }
                }                            
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }

        void BuildDetailTable(ViewNode viewNode, int level, int displayLevel, IGSPRecord parentRecord)
        {
            // The table's foreign key index is searched with the parent's
            // MasterPrimaryKeyFieldName value, so only that parent's records are listed. Without a
            // parent the lookup key is null.
            IGSPIndexFile indexFile = (viewNode.ViewIntf as IGSPTable).IndexFiles[viewNode.ForeignKeyIndexFileIndex];
            object value = null;
            if (parentRecord != null)
            {
                value = parentRecord.GetValue(viewNode.MasterPrimaryKeyFieldName);
            }
            List<IGSPRecord> records = indexFile.GetRecords(value);
            // A detail with no matching records leaves neither a header nor a total behind.
            if (records == null || records.Count == 0)
            {
                return;
            }
            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            for (int i = 0; i < records.Count; i++)
            {
                IGSPRecord record = records[i];
                RowNodes.Add(viewNode, record, level, displayLevel);
                ViewNode firstNode = viewNode.FirstChild;
                if (firstNode != null)
                {
                    if (firstNode.IsTreeWithMasterView)
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel + 1, record);
                    }
                    else
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel, record);
                    }
                }
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }

        void BuildDetailView(ViewNode viewNode, int level, int displayLevel, IGSPRecord parentRecord, KeyRecordHash foreignKeyHash)
        {
            List<IGSPRecord> records;
            // When the hash holds integer keys, the parent key is read as an integer. A 0 that is
            // really null is sent to NullValueRecords, so a parent with a null key and one with
            // key 0 get different detail lists.
            if (foreignKeyHash.Hash.Count > 0)
            {
                // Detail view created with foreign key hash, need to get Integer Key to find the record.
                int parentKeyValue = parentRecord.GetAsIntegerOf(viewNode.MasterViewKeyIndex);
                if (parentKeyValue == 0 && parentRecord.GetIsNullOf(viewNode.MasterViewKeyIndex))
                {
                    records = foreignKeyHash.NullValueRecords;
                }
                else
                {
                    records = foreignKeyHash.GetIntegerKeyRecords(parentKeyValue);
                }

            }
            else if (parentRecord == null)
            {
                // Without a parent, the records filed under a null key are listed.
                records = foreignKeyHash.GetRecords(null);
            }
            else
            {
                records = foreignKeyHash.GetRecords(parentRecord.GetValueOf(viewNode.MasterViewKeyIndex));
            }
            if (records == null || records.Count == 0)
            {
                return;
            }
            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            for (int i = 0; i < records.Count; i++)
            {
                IGSPRecord record = records[i];
                RowNodes.Add(viewNode, record, level, displayLevel);
                ViewNode firstNode = viewNode.FirstChild;
                if (firstNode != null)
                {
                    if (firstNode.IsTreeWithMasterView)
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel + 1, record);
                    }
                    else
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel, record);
                    }
                }
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }

        void BuildMasterTreeTable(ViewNode viewNode, int level, int displayLevel)
        {
            if (viewNode.ViewIntf.RecordCount == 0)
            {
                AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
                return;
            }
            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            IGSPTable table = viewNode.ViewIntf as IGSPTable;
            // A property table contributes only its first record, and its first child view is
            // built with no parent record.
            if (table.TableKind == TGSPTableKind.tkPropTable)
            {
                RowNodes.Add(viewNode, viewNode.ViewIntf.GetRecords(0), level, displayLevel);
                ViewNode firstNode = viewNode.FirstChild;
                if (firstNode != null && firstNode.IsTreeWithMasterView)
                {
                    BuildRowNodes(firstNode, level + 1, displayLevel + 1, null);
                }
                else if (firstNode != null)
                {
                    BuildRowNodes(firstNode, level + 1, displayLevel, null);
                }
            }
            else
            {
                // Top-level tree rows are the records filed under a null key in the parent key
                // index; AddChildren then descends from each of them.
                AddChildren(viewNode, table.IndexFiles[viewNode.ParentKeyIndexFileIndex], null, viewNode.ParentKeyIndex, null, level, displayLevel);
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }

        /// <summary>
        /// Lists the children of parentRecord by looking up its PrimaryKeyIndex value, in indexFile
        /// when one is given and otherwise in parentKeyHash; with no parent the key is null. Each
        /// child row is followed by its first child view's rows, then by its own children one level
        /// deeper; the display level goes up only for a tree. Example: if A has key 10 and B and C
        /// give 10 as parent, the call for A adds B, B's detail rows, B's descendants, then C and
        /// its rows.
        /// </summary>
        void AddChildren(ViewNode viewNode, IGSPIndexFile indexFile, KeyRecordHash parentKeyHash, int parentKeyIndex, IGSPRecord parentRecord, int level, int displayLevel)
        {
            object primaryKey = null;
            if (parentRecord != null)
            {
                primaryKey = parentRecord.GetValueOf(viewNode.PrimaryKeyIndex);
            }
            if (indexFile != null)
            {
                List<IGSPRecord> records = indexFile.GetRecords(primaryKey);
                if (records == null || records.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < records.Count; i++)
                {
                    RowNodes.Add(viewNode, records[i], level, displayLevel);
                    ViewNode firstNode = viewNode.FirstChild;
                    if (firstNode != null)
                    {
                        if (firstNode.IsTreeWithMasterView)
                        {
                            BuildRowNodes(firstNode, level + 1, displayLevel + 1, records[i]);
                        }
                        else
                        {
                            BuildRowNodes(firstNode, level + 1, displayLevel, records[i]);
                        }
                    }
                    if (viewNode.IsTree)
                    {
                        AddChildren(viewNode, indexFile, parentKeyHash, parentKeyIndex, records[i], level + 1, displayLevel + 1);
                    }
                    else
                    {
                        AddChildren(viewNode, indexFile, parentKeyHash, parentKeyIndex, records[i], level + 1, displayLevel);
                    }
                }
            }
            else
            {
                // Same walk as above with the lookup taken from the hash. The callers pass a null
                // indexFile only from the view-based tree builders.
                List<IGSPRecord> records = parentKeyHash.GetRecords(primaryKey);
                if (records == null || records.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < records.Count; i++)
                {
                    RowNodes.Add(viewNode, records[i], level, displayLevel);
                    ViewNode firstNode = viewNode.FirstChild;
                    if (firstNode != null)
                    {
                        if (firstNode.IsTreeWithMasterView)
                        {
                            BuildRowNodes(firstNode, level + 1, displayLevel + 1, records[i]);
                        }
                        else
                        {
                            BuildRowNodes(firstNode, level + 1, displayLevel, records[i]);
                        }
                    }
                    if (viewNode.IsTree)
                    {
                        AddChildren(viewNode, indexFile, parentKeyHash, parentKeyIndex, records[i], level + 1, displayLevel + 1);
                    }
                    else
                    {
                        AddChildren(viewNode, indexFile, parentKeyHash, parentKeyIndex, records[i], level + 1, displayLevel);
                    }
                }
            }
        }

        void BuildMasterTreeView(ViewNode viewNode, int level, int displayLevel, KeyRecordHash primaryKeyHash, KeyRecordHash parentKeyHash)
        {
            if (viewNode.ViewIntf.RecordCount == 0)
            {
                AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
                return;
            }
            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            // A property table contributes only its first record, and its first child view is
            // built with no parent record.
            if (viewNode.TableIntf.TableKind == TGSPTableKind.tkPropTable)
            {
                RowNodes.Add(viewNode, viewNode.ViewIntf.GetRecords(0), level, displayLevel);
                ViewNode firstNode = viewNode.FirstChild;
                if (firstNode != null)
                {
                    if (firstNode.IsTreeWithMasterView)
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel + 1, null);
                    }
                    else
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel, null);
                    }
                }
            }
            else
            {
                int parentKeyIndex = viewNode.ParentKeyIndex;
                object key = null;
                object pKey = null;
                for (int i = 0; i < viewNode.ViewIntf.RecordCount; i++)
                {
                    // A record is a root when its parent key is null or primaryKeyHash holds no
                    // record with that key. So a record whose parent is missing from the view
                    // appears at the top instead of being left out. Records whose parent is found
                    // are skipped here and left for AddChildren, which reaches them from that
                    // parent.
                    key = viewNode.ViewIntf.GetRecords(i).GetFields(parentKeyIndex).AsVariant;
                    if (key == null || primaryKeyHash.GetRecords(key).Count == 0)
                    {
                        RowNodes.Add(viewNode, viewNode.ViewIntf.GetRecords(i), level, displayLevel);
                        ViewNode firstNode = viewNode.FirstChild;
                        if (firstNode != null)
                        {
                            if (firstNode.IsTreeWithMasterView)
                            {
                                BuildRowNodes(firstNode, level + 1, displayLevel + 1, viewNode.ViewIntf.GetRecords(i));
                            }
                            else
                            {
                                BuildRowNodes(firstNode, level + 1, displayLevel, viewNode.ViewIntf.GetRecords(i));
                            }
                        }
                        // Only a record with a non-null primary key can have children, so the
                        // descent is skipped otherwise.
                        pKey = viewNode.ViewIntf.GetRecords(i).GetFields(viewNode.PrimaryKeyIndex).AsVariant;
                        if (pKey != null)
                        {
                            if (viewNode.IsTree)
                            {
                                AddChildren(viewNode, null, parentKeyHash, viewNode.ParentKeyIndex, viewNode.ViewIntf.GetRecords(i), level + 1, displayLevel + 1);
                            }
                            else
                            {
                                AddChildren(viewNode, null, parentKeyHash, viewNode.ParentKeyIndex, viewNode.ViewIntf.GetRecords(i), level + 1, displayLevel);
                            }
                        }
                    }
                }
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }
        void BuildDetailTreeTable(ViewNode viewNode, int level, int displayLevel, IGSPRecord parentRecord)
        {
            // Returns with no header or total for an empty view and when the parent has no
            // matching records.
            if (viewNode.ViewIntf.RecordCount == 0)
            {
                return;
            }
            object value = null;
            if (parentRecord != null)
            {
                value = parentRecord.GetValue(viewNode.MasterPrimaryKeyFieldName);
            }
            IGSPTable table = viewNode.ViewIntf as IGSPTable;
            int key = viewNode.ParentKeyIndex;
            IGSPIndexFile foreignKeyIndexFile = table.IndexFiles[viewNode.ForeignKeyIndexFileIndex];
            IGSPIndexFile primaryKeyIndexFile = table.IndexFiles[viewNode.ParentKeyIndexFileIndex];
            object foreignKey = value;
            List<IGSPRecord> records = foreignKeyIndexFile.GetRecords(foreignKey);
            if (records == null || records.Count == 0)
            {
                return;
            }

            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            for (int i = 0; i < records.Count; i++)
            {
                IGSPRecord record = records[i];
                object pKey;
                // Among the parent's records, one whose parent key is not null and resolves
                // through the parent key index is skipped here, because AddChildren lists it under
                // its own parent; the rest are this tree's roots. The key is read as an integer
                // before Find.
                if (!record.GetIsNullOf(key))
                {
                    pKey = record.GetFields(key).AsInteger;
                    if (primaryKeyIndexFile.Find(pKey) != null)
                    {
                        continue;
                    }
                }
                RowNodes.Add(viewNode, record, level, displayLevel);
                ViewNode firstNode = viewNode.FirstChild;
                if (firstNode != null)
                {
                    if (firstNode.IsTreeWithMasterView)
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel + 1, record);
                    }
                    else
                    {
                        BuildRowNodes(firstNode, level + 1, displayLevel, record);
                    }
                }
                if (viewNode.IsTree)
                {
                    // Children are looked up in the same index that resolved parents above, using
                    // each root's PrimaryKeyIndex value.
                    AddChildren(viewNode, primaryKeyIndexFile, null, key, record, level + 1, displayLevel + 1);
                }
                else
                {
                    AddChildren(viewNode, primaryKeyIndexFile, null, key, record, level + 1, displayLevel);
                }
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }
        void BuildDetailTreeView(ViewNode viewNode, int level, int displayLevel, IGSPRecord parentRecord, KeyRecordHash primaryKeyHash, KeyRecordHash foreignKeyHash, KeyRecordHash parentKeyHash)
        {
            if (viewNode.ViewIntf.RecordCount == 0)
            {
                return;
            }
            object value = null;
            if (parentRecord != null)
            {
                value = parentRecord.GetValueOf(viewNode.MasterViewKeyIndex);
            }
            List<IGSPRecord> records = foreignKeyHash.GetRecords(value);
            if (records == null || records.Count == 0)
            {
                return;
            }
            int key = viewNode.ParentKeyIndex;
            AddHeaderInfo(viewNode, RowNodes.Count, level, displayLevel);
            for (int i = 0; i < records.Count; i++)
            {
                IGSPRecord record = records[i];
                // Root test done with hashes: the parent key is null, or primaryKeyHash holds no
                // record under that integer key. Children then come from parentKeyHash.
                if (record.GetIsNullOf(key) || primaryKeyHash.GetIntegerKeyRecords(record.GetAsIntegerOf(key)).Count <= 0)
                {
                    RowNodes.Add(viewNode, record, level, displayLevel);
                    ViewNode firstNode = viewNode.FirstChild;
                    if (firstNode != null)
                    {
                        if (firstNode.IsTreeWithMasterView)
                        {
                            BuildRowNodes(firstNode, level + 1, displayLevel + 1, record);
                        }
                        else
                        {
                            BuildRowNodes(firstNode, level + 1, displayLevel, record);
                        }
                    }
                    if (viewNode.IsTree)
                    {
                        AddChildren(viewNode, null, parentKeyHash, key, record, level + 1, displayLevel + 1);
                    }
                    else
                    {
                        AddChildren(viewNode, null, parentKeyHash, key, record, level + 1, displayLevel);
                    }
                }
            }
            AddTotalInfo(viewNode, RowNodes.Count, level, displayLevel);
        }

        private void BuildRowNodes(ViewNode viewNode, int level, int displayLevel, IGSPRecord parentRecord)
        {
            // Only the first node of the sibling chain is checked for a missing view.
            if (viewNode.ViewIntf == null) return;
            while (viewNode != null)
            {
                // For all rowNodes of one view, the difference of level and displayLevel is the number of master view.
                // Each master view status will increase the level and displayLevel by 1.
                // for example:     
                // Node A is master view, it will displayed the records of Node A first,
                // then Node AB will be displayed as sub tree of Record a, both in level 1, but displayLevel 0 and 1
                // then Node ABC will be displayed as sub detail-view of Record ab, both in level 2, but displayLevel 0 and 2
                // then Node ABCD will be displayed as sub tree of Record abc, both in level 3, but displayLevel 0 and 3, and 3 and 4
                if (viewNode.ParentKeyIndex == -1)
                {
                    // A ParentKeyIndex of -1 means the view is not a tree. It is treated as a
                    // master at level 0 or under a property table. Because && binds tighter than
                    // ||, the property-table test applies only when Parent is not null.
                    if (level == 0 || viewNode.Parent != null && viewNode.Parent.TableIntf.TableKind == TGSPTableKind.tkPropTable)
                    {
                        BuildMasterView(viewNode, level, displayLevel);
                    }
                    else if (viewNode.ViewIsTable)
                    {
                        // A detail that is a table is filtered through its foreign key index,
                        // while a detail view uses the prepared foreign key hash.
                        BuildDetailTable(viewNode, level, displayLevel, parentRecord);
                    }
                    else
                    {
                        BuildDetailView(viewNode, level, displayLevel, parentRecord, viewNode.ForeignKeyHash);
                    }
                }
                else if (level == 0 || viewNode.Parent != null && viewNode.Parent.ViewIntf.Table.TableKind == TGSPTableKind.tkPropTable)
                { //  Build master tree
                    // A tree in master position lists all of its roots; in detail position it
                    // lists only the roots that match the parent record.
                    if (viewNode.ViewIsTable)
                    {
                        BuildMasterTreeTable(viewNode, level, displayLevel);
                    }
                    else
                    {
                        BuildMasterTreeView(viewNode, level, displayLevel, viewNode.PrimaryKeyHash, viewNode.ParentKeyHash);
                    }
                }
                else
                {
                    // Build detail tree
                    if (viewNode.ViewIsTable)
                    {
                        BuildDetailTreeTable(viewNode, level, displayLevel, parentRecord);
                    }
                    else
                    {
                        BuildDetailTreeView(viewNode, level, displayLevel, parentRecord, viewNode.PrimaryKeyHash, viewNode.ForeignKeyHash, viewNode.ParentKeyHash);
                    }
                }
                // Siblings share the same level and parent record, so all child views of one
                // record follow one another beneath it.
                viewNode = viewNode.NextSibling;
            }
        }

        /// <summary>
        /// Add parent RowCount for colors/levels, turn colors display based on the records rather than on the master record.
        /// </summary>
        private void BuildParentRowIndexs()
        {
            // Index is set to the row's position. Each row at display level 0 gets no parent and
            // starts a recursive scan for its descendants.
            for (int i = 0; i < RowNodes.Count; i++)
            {
                RowNode node = RowNodes[i];
                node.Index = i;
                if (node.DisplayLevel == 0)
                {
                    node.ParentRowIndex = -1;
                    BuildParentRowIndex(i, 0);
                }
            }
        }

        /// <summary>
        /// Iterate from next rowindex of parent to end, find all records with displayLevel parentDisplayLevel + 1
        /// </summary>
        /// <param name="parentRowIndex">parentRowNode.Index</param>
        /// <param name="parentRowLevel">parentRowNode.DisplayLevel</param>
        private void BuildParentRowIndex(int parentRowIndex, int parentRowLevel)
        {
            // Scans forward from the parent until it reaches a row at the parent's display level
            // or shallower. Every row exactly one level deeper becomes a child, and each child
            // except the last gets HasBrother. Example with display levels 0,1,2,1,0: rows 1 and 3
            // get parent 0, row 2 gets parent 1, row 1 gets HasBrother, and the scan from row 0
            // stops at row 4. A row two levels below the row scanning for it is not assigned a
            // parent here.
            int rowIndex = parentRowIndex + 1;
            RowNode lastNode = null;
            for (; rowIndex < RowNodes.Count; rowIndex++)
            {
                if (RowNodes[rowIndex].DisplayLevel <= parentRowLevel)
                {
                    return;
                }
                if (RowNodes[rowIndex].DisplayLevel == parentRowLevel + 1)
                {
                    RowNodes[rowIndex].ParentRowIndex = parentRowIndex;
                    if (lastNode != null)
                    {
                        lastNode.HasBrother = true;
                    }
                    lastNode = RowNodes[rowIndex];
                    BuildParentRowIndex(rowIndex, RowNodes[rowIndex].DisplayLevel);
                }
            }
        }

        #region FreeHash
        /// <summary>
        /// Drops the key hashes of every node reachable through Childs and NextSibling once the
        /// rows are built.
        /// </summary>
        void FreeTempViews(ViewNode viewNode)
        {
            viewNode.PrimaryKeyHash = null;
            viewNode.ForeignKeyHash = null;
            viewNode.ParentKeyHash = null;
            for (int i = 0; i < viewNode.Childs.Count; i++)
            {
                this.FreeTempViews(viewNode.Childs[i]);
            }
            if (viewNode.NextSibling != null)
            {
                FreeTempViews(viewNode.NextSibling);
            }
        }

        #endregion

        void BuildRows()
        {
            // Grid observers are bracketed with OnBeginBindRecords and OnEndBindRecords; the end
            // call is in finally, so it runs even if building throws.
            for (int i = 0; i < Observers.Count; i++)
            {
                if (Observers[i] is IGSPGridObserver)
                {
                    (Observers[i] as IGSPGridObserver).OnBeginBindRecords();
                }
            }
            try
            {
                // Both lists start empty on each build; without a root node the data source ends
                // with no rows.
                RowNodes.Clear();
                AssocInfos.Clear();
                if (ViewNodes.RootNodes.Count > 0)
                {
                    // Only the first root is passed, but BuildRowNodes also walks its NextSibling
                    // chain. Parent links need the finished row list, and the records hash is
                    // built last, after every row is in place.
                    BuildRowNodes(ViewNodes.RootNodes[0], 0, 0, null);
                    BuildParentRowIndexs();
                    FreeTempViews(ViewNodes.RootNodes[0]);
                    RowNodes.BuildRecordsHash();
                }
            }
            finally
            {
                for (int i = 0; i < Observers.Count; i++)
                {
                    if (Observers[i] is IGSPGridObserver)
                    {
                        (Observers[i] as IGSPGridObserver).OnEndBindRecords();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Fields changed while an update is open. OnEndUpdate flushes them when no rebuild is
        /// pending, and SetNeedRebuild and UnBind clear them.
        /// </summary>
        List<IGSPField> _updateFieldBuffer;
        /// <summary>
        /// Inside an update the field is queued instead; otherwise each view observer gets
        /// OnUpdateField at once.
        /// </summary>
        void UpdateField(IGSPView view, IGSPField field)
        {
            if (_updateCount > 0)
            {
                _updateFieldBuffer.Add(field);
                return;
            }
            for (int i = 0; i < Observers.Count; i++)
            {
                if (Observers[i] is IGSPViewObserver)
                {
                    (Observers[i] as IGSPViewObserver).OnUpdateField(view, field);
                }
            }
        }

        void NotifyRecordChanged()
        {
            // The counter stays raised for the whole call, so an OnRebuild arriving from an
            // observer's callback does not re-derive the focus record.
            _refreshObserversCount++;
            try
            {
                bool recordChanged = _prevNotifyRecord != CurrentRecord;
                bool cursorChanged = _prevNotifyCursor != Cursor;

                if (!recordChanged && !cursorChanged)
                {
                    return;
                }
                _prevNotifyRecord = CurrentRecord;
                _prevNotifyCursor = Cursor;

                // A copy is iterated so an observer may attach or detach observers from inside its
                // callback. Each observer gets the record notice before the cursor notice. The
                // RecordChanged event fires once, after all observers, and only when the record
                // changed.
                IGSPDataSourceObserver[] copy = Observers.ToArray();
                for (int i = 0; i < copy.Length; i++)
                {
                    if (recordChanged)
                    {
                        copy[i].OnAfterRecordChange(CurrentRecord);
                    }
                    if (cursorChanged)
                    {
                        copy[i].OnAfterCursorChange(Cursor);
                    }
                }

                if (recordChanged && chaneEventHandler != null)
                {
                    chaneEventHandler(this, new RecordChangeEventArgs(CurrentRecord));
                }
            }
            finally
            {
                _refreshObserversCount--;
            }
        }
        /// <summary>
        /// 只有MasterDetail的情况需要判断
        /// </summary>
        bool GetNeedRebuild(IGSPField field)
        {
            // Returns true when the field is the ForeignKeyIndex or ParentKeyIndex of a view node
            // on the same table schema. Changing those moves records between parents and so alters
            // the row layout, while any other field change only needs redrawing. Matching compares
            // schema objects, not tables.
            IGSPFieldSchema fieldSchema = field.FieldSchema;
            for (int i = 0; i < ViewNodes.Count; i++)
            {
                ViewNode viewNode = ViewNodes[i];
                if (viewNode.TableIntf.TableSchema == fieldSchema.TableSchema)
                {
                    if (fieldSchema.Index == viewNode.ForeignKeyIndex || fieldSchema.Index == viewNode.ParentKeyIndex)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first row holding record, or -1. When some view node uses the very table
        /// object of record, the record is looked up directly. Otherwise it is matched by ID
        /// against the records of the first view node whose table full name equals it, ignoring
        /// case, and this requires the schema to declare a primary key. Example: a record from
        /// another instance of the table with ID 42 maps to the row of the view's own record with
        /// ID 42.
        /// </summary>
        int FindPrevRecordCursor(IGSPRecord record)
        {
            if (record == null)
            {
                return -1;
            }
            if (record.Table == null)
            {
                return -1;
            }
            bool viewNodesContainsRecordTable = true;
            for (int i = 0; i < ViewNodes.Count; i++)
            {
                if (ViewNodes[i].TableIntf == record.Table)
                {
                    viewNodesContainsRecordTable = false;
                    break;
                }
            }
            if (!viewNodesContainsRecordTable)
            {
                IList<int> rows = RowNodes.FindRows(record);
                if (rows != null && rows.Count > 0)
                {
                    return rows[0];
                }
            }
            else
            {
                if (String.IsNullOrEmpty(record.Table.TableSchema.PrimaryKey))
                {
                    return -1;
                }
                ViewNode vn = null;
                for (int i = 0; i < ViewNodes.Count; i++)
                {
                    if (String.Compare(ViewNodes[i].TableIntf.FullName, record.Table.FullName, true) == 0)
                    {
                        vn = ViewNodes[i];
                        break;
                    }
                }
                if (vn == null)
                {
                    return -1;
                }
                IGSPRecord originalRecord = null;
                for (int i = 0; i < vn.ViewIntf.RecordCount; i++)
                {
                    if (vn.ViewIntf.GetRecords(i).ID == record.ID)
                    {
                        originalRecord = vn.ViewIntf.GetRecords(i);
                        break;
                    }
                }
                if (originalRecord == null)
                {
                    return -1;
                }
                IList<int> rows = RowNodes.FindRows(originalRecord);
                if (rows != null && rows.Count > 0)
                {
                    return rows[0];
                }
            }
            return -1;
        }

        /// <summary>
        /// Backing delegate for RecordChanging, invoked by CanMoveTo.
        /// </summary>
        private RecordChangingEventHandler chaningEventHandler;
        public event RecordChangingEventHandler RecordChanging
        {
            add
            {
                // Adding uses a compare-and-swap loop. The combined delegate is stored only if the
                // field still holds the value it was built from; otherwise the loop retries with
                // the newer value, so concurrent adds and removes are not lost.
                RecordChangingEventHandler handler = this.chaningEventHandler;
                RecordChangingEventHandler handler2;

                do
                {
                    handler2 = handler;
                    RecordChangingEventHandler eventHandler = (RecordChangingEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RecordChangingEventHandler>(ref this.chaningEventHandler, eventHandler, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                // Same retry loop, using Delegate.Remove.
                RecordChangingEventHandler handler = this.chaningEventHandler;
                RecordChangingEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RecordChangingEventHandler eventHandler = (RecordChangingEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RecordChangingEventHandler>(ref this.chaningEventHandler, eventHandler, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Backing delegate for RecordChanged, invoked by NotifyRecordChanged after the observers.
        /// </summary>
        private RecordChangeEventHandler chaneEventHandler;
        public event RecordChangeEventHandler RecordChanged
        {
            add
            {
                RecordChangeEventHandler handler = this.chaneEventHandler;
                RecordChangeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RecordChangeEventHandler eventHandler = (RecordChangeEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RecordChangeEventHandler>(ref this.chaneEventHandler, eventHandler, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                RecordChangeEventHandler handler = this.chaneEventHandler;
                RecordChangeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RecordChangeEventHandler eventHandler = (RecordChangeEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RecordChangeEventHandler>(ref this.chaneEventHandler, eventHandler, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Reads or replaces the whole handler list at once; setting it drops every subscriber
        /// added through RecordChanged.
        /// </summary>
        public RecordChangeEventHandler RecordChangedEvent
        {
            get
            {
                return chaneEventHandler;
            }
            set
            {
                chaneEventHandler = value;
            }
        }

        /// <summary>
        /// Reads or replaces all RecordChanging handlers at once, the same way RecordChangedEvent
        /// does for RecordChanged.
        /// </summary>
        public RecordChangingEventHandler RecordChangingEvent
        {
            get
            {
                return chaningEventHandler;
            }
            set
            {
                chaningEventHandler = value;
            }
        }

        public void ResetCursor()
        {
            // The focus record is left as it is, so the next OnEndUpdate in Auto mode can move the
            // cursor back to that record.
            _cursor = -1;
            if (_binded)
            {
                NotifyRecordChanged();
            }
        }

        /// <summary>
        /// 是否是第一条记录
        /// </summary>
        public bool IsFirst
        {
            get
            {
                // Having no current record also counts as first.
                if (_cursor == -1 || _cursor == 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 是否是最后一条记录
        /// </summary>
        public bool IsLast
        {
            get
            {
                // With no rows the cursor is -1 and Count - 1 is also -1, so an empty source is
                // both first and last.
                return _cursor == (RowNodes.Count - 1);
            }
        }

        /// <summary>
        /// Auto follows the focus record across rebuilds, for instance to a newly inserted record.
        /// KeepCursor keeps the row index, clamped to the new row count, and before a rebuild moves
        /// off a record whose IsAlone is true.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CursorMoveKind CursorMoveKind
        {
            get;
            set;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AssocInfoCollection AssocInfos
        {
            get;
            private set;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewNodeCollection ViewNodes
        {
            get;
            private set;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RowNodeCollection RowNodes
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets and sets the zero-based index of the currently selected record.
        /// </summary>
        int _cursor;
        /// <summary>
        /// Gets and sets the zero-based index of the currently selected record.
        /// </summary>
        public int Cursor
        {
            get
            {
                return _cursor;
            }
            set
            {
                // Ignored while an update is open. Out-of-range values are clamped, so -5 gives -1
                // and 10 with 4 rows gives 3. Unlike First, Prior, Next and Last, this setter does
                // not ask CanMoveTo first. The new record becomes the focus target, so later
                // rebuilds return to it.
                if (_updateCount > 0)
                    return;
                if (value < -1)
                {
                    _cursor = -1;
                }
                else if (value >= RowNodes.Count)
                {
                    _cursor = RowNodes.Count - 1;
                }
                else
                {
                    _cursor = value;
                }
                _focusdRecord = CurrentRecord;
                NotifyRecordChanged();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewNode CurrentViewNode
        {
            get
            {
                // Null when no row is current.
                if (Cursor < 0 || Cursor >= RowNodes.Count)
                {
                    return null;
                }
                return RowNodes[Cursor].ViewNode;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPRecord CurrentRecord
        {
            get
            {
                if (Cursor < 0 || Cursor >= RowNodes.Count)
                {
                    return null;
                }
                return RowNodes[Cursor].RecordIntf;
            }
            set
            {
                // Goes through ApplyFocusRecord, so no veto is asked and nothing happens during an
                // update. A record that is not in the rows makes AdjustCursor clamp the current
                // index instead.
                ApplyFocusRecord(value);
            }
        }


        public bool CanMoveTo(IGSPRecord record)
        {
            // Without a current record any move is allowed. Observers are asked in order, and the
            // first refusal ends the check without asking the rest or the event. The event's
            // handlers share one args object, so the value left by the last handler decides.
            if (CurrentRecord == null)
            {
                return true;
            }
            _refreshObserversCount++;
            try
            {
                for (int i = 0; i < Observers.Count; i++)
                {
                    bool Allow = true;
                    Observers[i].OnBeforeRecordChange(CurrentRecord, record, ref Allow);
                    if (!Allow)
                    {
                        return false;
                    }
                }
                if (chaningEventHandler != null)
                {
                    RecordChangingEventArgs e = new RecordChangingEventArgs(CurrentRecord, record);
                    e.AllowChange = true;
                    chaningEventHandler(this, e);
                    return e.AllowChange;
                }
                return true;
            }
            finally
            {
                _refreshObserversCount--;
            }
        }

        /// <summary>
        /// 实际构建GSPDataSource的内容
        /// </summary>
        public void Bind()
        {
            // Unbinding first detaches from the old root and clears the old rows. The data source
            // then attaches itself to the root, so inserts, deletes, moves and field updates in
            // the views reach the IGSPViewObserver methods below. In Auto mode the record last
            // reported is searched for and, if found, made current; AdjustCursor then clamps the
            // index and reports the result.
            this.UnBind();
            if (ViewNodes.RootNodes.Count == 0)
            {
                throw new BRITETIXException("ViewNode个数为0");
            }
            ViewNodes.RootNodes[0].Compile();
            ViewNodes.RootNodes[0].AttachObserver(this);
            BuildRows();
            _binded = true;
            if (this.CursorMoveKind == CursorMoveKind.Auto && _prevNotifyRecord != null)
            {
                int cursor = FindPrevRecordCursor(_prevNotifyRecord);
                if (cursor != -1)
                {
                    _cursor = cursor;
                }
            }
            this.AdjustCursor();
        }

        bool _binded;

        /// <summary>
        /// 取消绑定
        /// </summary>
        public void UnBind()
        {
            // Detaching from the root stops view notices. The cursor and the last reported record
            // are kept, which lets the next Bind restore the position.
            _updateFieldBuffer.Clear();
            if (ViewNodes.RootNodes.Count > 0)
            {
                ViewNodes.RootNodes[0].DetachObserver(this);
            }
            RowNodes.Clear();
            AssocInfos.Clear();
            _binded = false;
        }

        /// <summary>
        /// 重新构建
        /// </summary>
        public void Rebuild()
        {
            // The begin/end pair makes the rebuild run at once when no update is open, or at the
            // end of the outermost update otherwise.
            this.SetFocusRecord(null);
            this.OnBeginUpdate();
            try
            {
                this.SetNeedRebuild();
            }
            finally
            {
                this.OnEndUpdate();
            }
        }

        /// <summary>
        /// 移动当前记录到第一条记录
        /// </summary>
        public void First()
        {
            // An empty source sets the cursor to -1 without notifying anyone.
            if (RowNodes.Count == 0)
            {
                _cursor = -1;
                return;
            }
            if (_cursor == 0)
            {
                return;
            }
            // Observers may veto the move; after it, ApplyFocusRecord reports the change.
            if (this.CanMoveTo(RowNodes[0].RecordIntf))
            {
                _cursor = 0;
                ApplyFocusRecord(CurrentRecord);
            }
        }

        /// <summary>
        /// 移动当前记录到前一个记录
        /// </summary>
        public void Prior()
        {
            // Nothing happens with no current record or on the first row.
            if (_cursor <= 0)
            {
                return;
            }
            if (this.CanMoveTo(RowNodes[Cursor - 1].RecordIntf))
            {
                _cursor--;
                ApplyFocusRecord(CurrentRecord);
            }
        }
        /// <summary>
        /// 移动当前记录到后一个记录
        /// </summary>
        public void Next()
        {
            // Nothing happens on the last row, or on an empty source, since -1 >= -1.
            if (_cursor >= (RowNodes.Count - 1))
            {
                return;
            }
            if (this.CanMoveTo(RowNodes[_cursor + 1].RecordIntf))
            {
                _cursor++;
                ApplyFocusRecord(CurrentRecord);
            }
        }
        /// <summary>
        /// 移动当前记录到最后一个记录
        /// </summary>
        public void Last()
        {
            // An empty source is handled as in First.
            if (RowNodes.Count == 0)
            {
                _cursor = -1;
                return;
            }
            if (_cursor == RowNodes.Count - 1)
            {
                return;
            }
            if (_cursor != RowNodes.Count - 1 && this.CanMoveTo(RowNodes[RowNodes.Count - 1].RecordIntf))
            {
                _cursor = RowNodes.Count - 1;
                ApplyFocusRecord(CurrentRecord);
            }
        }

        #region IGSPViewObserver



        /// <summary>
        /// 插入记录时把数据集重建并定位插入的记录
        /// </summary>
        public void OnInsertRecord(IGSPView view, int index)
        {
            // In Auto mode the inserted record becomes the target, so after the rebuild the cursor
            // lands on it. In KeepCursor mode the current position is kept instead.
            this.SetFocusRecord(view.GetRecords(index));
            this.OnBeginUpdate();
            try
            {
                this.SetNeedRebuild();
            }
            finally
            {
                this.OnEndUpdate();
            }
        }

        public void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord)
        {
            // Passing null keeps the earlier target in Auto mode. If that target was the deleted
            // record, it is not found after the rebuild, and AdjustCursor keeps the index,
            // clamped.
            this.SetFocusRecord(null);
            this.OnBeginUpdate();
            try
            {
                this.SetNeedRebuild();
            }
            finally
            {
                this.OnEndUpdate();
            }
        }

        public void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
            // A move changes the row order, so the rows are rebuilt while Auto mode keeps the
            // focus on the same record.
            this.SetFocusRecord(null);
            this.OnBeginUpdate();
            try
            {
                this.SetNeedRebuild();
            }
            finally
            {
                this.OnEndUpdate();
            }
        }

        public void OnUpdateField(IGSPView view, IGSPField field)
        {
            // A pending rebuild will redraw everything, so the field is dropped.
            if (_needRebuild)
            {
                return;
            }
            // A key field change rebuilds the rows, at once when no update is open. The field is
            // still passed on afterward: queued if an update is open, sent directly otherwise.
            if (this.GetNeedRebuild(field))
            {
                this.SetFocusRecord(null);
                this.OnBeginUpdate();
                try
                {
                    this.SetNeedRebuild();
                }
                finally
                {
                    this.OnEndUpdate();
                }
            }
            if (_updateCount > 0)
            {
                _updateFieldBuffer.Add(field);
                return;
            }
            this.UpdateField(view, field);
        }

        public void OnRebuild(IGSPView AView)
        {
            // Only marks the rows stale. BuildRows runs when an OnEndUpdate brings the count to
            // zero, so a rebuild notice outside any update waits for the next one.
            if (_refreshObserversCount == 0)
            {
                this.SetFocusRecord(null);
            }
            this.SetNeedRebuild();
        }

        /// <summary>
        /// Exceptions reported by the views are ignored here.
        /// </summary>
        public void OnException(Exception AExceptObject)
        {
        }

        /// <summary>
        /// 实现IGSPViewObserver的接口
        /// </summary>
        public void OnBeginUpdate()
        {
            // Forwarding keeps each view observer's own update depth in step with this one.
            _updateCount++;
            for (int i = 0; i < Observers.Count; i++)
            {
                if (Observers[i] is IGSPViewObserver)
                {
                    (Observers[i] as IGSPViewObserver).OnBeginUpdate();
                }
            }
        }

        /// <summary>
        /// 实现IGSPViewObserver的接口
        /// </summary>
        public void OnEndUpdate()
        {
            // Every call, nested or not, ends by sending OnEndUpdate to view observers in finally,
            // matching the OnBeginUpdate they received.
            _updateCount--;
            try
            {
                if (_updateCount != 0)
                {
                    return;
                }
                // At the outermost end there is either a full rebuild, followed by OnRebuild(null)
                // to view observers, or a flush of queued field updates, never both.
                if (_needRebuild)
                {
                    _needRebuild = false;
                    BuildRows();
                    for (int i = 0; i < Observers.Count; i++)
                    {
                        if (Observers[i] is IGSPViewObserver)
                        {
                            (Observers[i] as IGSPViewObserver).OnRebuild(null);
                        }
                    }
                }
                else
                {
                    try
                    {
                        foreach (IGSPField item in _updateFieldBuffer)
                        {
                            // Fields no longer attached to a record are skipped.
                            if (item.Record != null)
                                UpdateField(null, item);
                        }
                    }
                    finally
                    {

                        _updateFieldBuffer.Clear();
                    }
                }
                // With no target the first row is used, so after an update something is current
                // whenever rows exist.
                if (_focusdRecord == null && this.RowNodes.Count > 0)
                {
                    _focusdRecord = RowNodes[0].RecordIntf;
                }
                // KeepCursor keeps the index, clamped: a cursor of 5 becomes 3 when the rows
                // shrink to 4, and -1 becomes 0 when rows exist. The record at that index becomes
                // the target. Auto moves to the target record instead.
                if (this.CursorMoveKind == CursorMoveKind.KeepCursor)
                {
                    if (this.RowNodes.Count == 0)
                    {
                        _cursor = -1;
                    }
                    else if (_cursor == -1)
                    {
                        _cursor = 0;
                    }
                    else if (this.Cursor >= this.RowNodes.Count)
                    {
                        _cursor = RowNodes.Count - 1;
                    }
                    this._focusdRecord = this.CurrentRecord;
                    this.NotifyRecordChanged();
                }
                else
                {
                    this.ApplyFocusRecord();
                }
            }
            finally
            {
                for (int i = 0; i < Observers.Count; i++)
                {
                    if (Observers[i] is IGSPViewObserver)
                    {
                        (Observers[i] as IGSPViewObserver).OnEndUpdate();
                    }
                }
            }
        }
        #endregion
        #region IGSPClient
        public void AttachObserver(IGSPDataSourceObserver observer)
        {
            // A repeated attach is ignored. A view observer attached during an update gets one
            // OnBeginUpdate per open level, for example two when _updateCount is 2, so the later
            // OnEndUpdate calls balance.
            if (!Observers.Contains(observer))
            {
                Observers.Add(observer);
                if (observer is IGSPViewObserver)
                {
                    for (int j = 0; j < _updateCount; j++)
                    {
                        (observer as IGSPViewObserver).OnBeginUpdate();
                    }
                }
            }
        }

        public void DetachObserver(IGSPDataSourceObserver observer)
        {
            // Sends one OnEndUpdate per open level, so the detached observer is not left inside an
            // update.
            if (Observers.Contains(observer))
            {
                Observers.Remove(observer);
                if (observer is IGSPViewObserver)
                {
                    for (int j = 0; j < _updateCount; j++)
                    {
                        (observer as IGSPViewObserver).OnEndUpdate();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Does not detach from the views; UnBind does that.
        /// </summary>
        public void Dispose()
        {
        }

    }
}
