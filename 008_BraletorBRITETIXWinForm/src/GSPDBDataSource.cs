/*
 * Holds the tree of views behind a data source and the rows shown from it, plus the component that
 * assembles that tree. ViewNode describes one view with its master, children and siblings, and
 * Compile resolves its key field names to schema and index file positions; KeyRecordHash groups a
 * view's records by one key field for lookup. ViewNodeCollection builds the tree and links
 * siblings, while RowNodeCollection lists displayed rows with their levels and answers record and
 * relation queries. GSPDBDataSource turns its view provider items into view nodes on activation,
 * binds its BRITETIXDataSource and forwards cursor calls to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braletor.Common;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// One displayed row: the record it shows, the view node it comes from and its depth.
    /// </summary>
    public class RowNode
    {
        /// <summary>
        /// Depth used by GetMasterRow: the nearest earlier row with a lower Level is this row's
        /// master.
        /// </summary>
        public int Level { get; set; }
        public int DisplayLevel { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Position in the RowNodeCollection at the time of Add; ParentRowIndex starts at -1 there.
        /// </summary>
        public int Index { get; set; }
        public int ParentRowIndex { get; set; }
        public bool HasBrother { get; set; }
        public ViewNode ViewNode { get; set; }
        public IGSPRecord RecordIntf { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// 每个表多点当前记录值和记录队列的对应关系信息类
    /// </summary>
    public class KeyRecordHash
    {
        /// <summary>
        /// 对应的GSP表
        /// </summary>
        private IGSPView _view;
        /// <summary>
        /// 字段名
        /// </summary>
        private string _keyFieldName;
        /// <summary>
        /// 字段索引
        /// </summary>
        private int _keyFieldIndex;
        /// <summary>
        /// 关键字排序视图
        /// </summary>
        private IGSPView _keySortedView;
        /// <summary>
        /// 根据多点字段值获取对应的记录
        /// </summary>
        private IDictionary<object, List<IGSPRecord>> _hash;
        /// <summary>
        /// 多点记录和记录队列的键值对
        /// </summary>
        public IDictionary<object, List<IGSPRecord>> Hash
        {
            get { return _hash; }
        }
        /// <summary>
        /// 关键字为空值的记录
        /// </summary>
        public List<IGSPRecord> NullValueRecords { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="view">对应视图</param>
        /// <param name="keyFieldName">字段名</param>
        public KeyRecordHash(IGSPView view, string keyFieldName)
        {
            // The groups are filled once here; nothing in this class updates them when the view's
            // records change.
            _view = view;
            _keyFieldName = keyFieldName;
            NullValueRecords = new List<IGSPRecord>();
            _hash = new Dictionary<object,List<IGSPRecord>>();
            BuildHash();
        }

        /// <summary>
        /// 获取table中整数值为key的记录
        /// </summary>
        /// <param name="key">整数值</param>
        /// <returns>整数值为key的记录队列</returns>
        public List<IGSPRecord> GetIntegerKeyRecords(int key)
        {
            // Looks only in the integer groups, so for a non-integer key field it always returns
            // an empty list, and records with a null key are never returned. A found key returns
            // the stored list itself, so changes to it change the hash.
            if (_hash.ContainsKey(key))
                return _hash[key];
            return new List<IGSPRecord>();
        }
        /// <summary>
        /// value值所对应的记录队列
        /// </summary>
        /// <param name="key">数据库字段值</param>
        /// <returns>对应的记录队列</returns>
        public List<IGSPRecord> GetRecords(object key)
        {
            // Without a sorted view the key is looked up in the integer groups; a null key returns
            // NullValueRecords.
            if (_keySortedView == null)
            {
                if (key == null)
                    return NullValueRecords;
                // Dictionary keys here are boxed ints, so the key must be an int: a long 5 does
                // not find the group of the int 5.
                if (_hash.ContainsKey(key))
                    return _hash[key];
                else
                    return new List<IGSPRecord>();
            }
            else
            {
                // Seek with gsoFirst gives the first row holding the key, or -1; the loop then
                // collects rows until the value differs. Example: sorted keys "A", "B", "B", "C"
                // and key "B" give rows 1 and 2, stopping at row 3.
                int index = _keySortedView.Seek(key, TGSPSeekOption.gsoFirst) ;
                if (index == -1)
                    return new List<IGSPRecord>();
                List<IGSPRecord> rt = new List<IGSPRecord>() ;
                for (; index < _keySortedView.RecordCount; index++)
                {
                    IGSPRecord record = _keySortedView.GetRecords(index);
                    // object.Equals compares the boxed field value with the key, so a key of
                    // another type than the stored value never matches.
                    if (!object.Equals(record.GetValueOf(_keyFieldIndex), key))
                        break;
                    rt.Add(record);
                }
                return rt;
            }
        }
        /// <summary>
        /// 创建Hash表
        /// </summary>
        private void BuildHash()
        {
            // Integer key fields are bucketed by value; other types fall back to the sorted view,
            // which GetRecords uses whenever it exists.
            _keyFieldIndex = _view.Table.TableSchema.FieldSchemas.IndexOf(_keyFieldName);
            if (_view.Table.TableSchema.FieldSchemas[_keyFieldIndex].BaseDataType == TGSPBaseDataType.bdtInteger)
            {
                for (int i = 0; i < _view.RecordCount; i++)
                {
                    IGSPRecord record = _view.GetRecords(i);
                    int key = record.GetAsIntegerOf(_keyFieldIndex);
                    // A value read as 0 is checked with GetIsNullOf, so a null key goes to
                    // NullValueRecords while a stored 0 gets its own group.
                    if ((key == 0) && record.GetIsNullOf(_keyFieldIndex))
                        NullValueRecords.Add(record);
                    else
                    {
                        // Records keep view order inside each group. Example: keys 3, 7, 3 in view
                        // order give 3 → [first, third] and 7 → [second].
                        if (_hash.ContainsKey(key))
                        {
                            List<IGSPRecord> subRecordNodes = _hash[key];
                            subRecordNodes.Add(record);
                        }
                        else
                        {
                            List<IGSPRecord> subRecordNodes = new List<IGSPRecord>();
                            subRecordNodes.Add(record);
                            _hash.Add(key, subRecordNodes);
                        }
                    }
                }
            }
            else
            {
                // Other key types leave _hash and NullValueRecords empty; the view copy is sorted
                // once by the key field for Seek.
                _keySortedView = _view.CreateStaticView(string.Empty, null);
                _keySortedView.Sort(_keyFieldName);
            }
        }
    }

    /// <summary>
    /// One view in the data source's view tree: Childs are its detail views, PrevSibling and
    /// NextSibling link nodes under the same parent, and the three key hashes are built on first
    /// use from the key fields.
    /// </summary>
    public class ViewNode
    {
        private IGSPView _viewIntf = null;
        private IGSPTable _table = null;
        private List<ViewNode> _childs = null;
        private KeyRecordHash _parentKeyHash = null;
        private KeyRecordHash _foreignKeyHash = null;
        private KeyRecordHash _primaryKeyHash = null;

        public bool IsTree { get; set; }
        public bool IsTreeWithMasterView { get; set; }
        public string ForeignKeyFieldName { get; set; }
        public string MasterPrimaryKeyFieldName { get; set; }
        public string PrimaryKeyFieldName { get; set; }
        public string ParentKeyFieldName { get; set; }
        public bool IsDefault { get; set; }
        public ViewNode Parent { get; set; }
        public ViewNode PrevSibling { get; set; }
        public ViewNode NextSibling { get; set; }
        /// <summary>
        /// The field and index file positions below are -1 from the constructor; Compile replaces
        /// them with the positions of the named fields.
        /// </summary>
        public int ForeignKeyIndex { get; set; }
        public int MasterViewKeyIndex { get; set; }
        public int PrimaryKeyIndex { get; set; }
        public int ParentKeyIndex { get; set; }
        public int ParentKeyIndexFileIndex { get; set; }
        public int ForeignKeyIndexFileIndex { get; set; }
        public IGSPTable TableIntf { get { return _table; } }
        public IGSPView ViewIntf 
        { 
            get 
            { 
                return _viewIntf; 
            }
            set
            {
                // Setting the same view is a no-op; otherwise TableIntf follows the new view's
                // table, or becomes null.
                if (_viewIntf == value) return;
                _viewIntf = value;
                if (_viewIntf != null)
                    _table = _viewIntf.Table;
                else
                    _table = null;
            }
        }
        public bool ViewIsTable 
        { 
            get 
            { 
                // True when the view object is the table itself rather than a view over it.
                return _viewIntf is IGSPTable;
            } 
        }
        public IList<ViewNode> Childs { get { return _childs; } }

        /// <summary>
        /// True when the node has at least one child view.
        /// </summary>
        public bool HashChild { get { return Childs.Count > 0; } }
        public ViewNode FirstChild 
        { 
            get
            { 
                return _childs.Count == 0 ? null : _childs[0]; 
            }
        }
        public ViewNode LastChild
        {
            get
            {
                return _childs.Count == 0 ? null : _childs[_childs.Count - 1];
            }
        }
        public KeyRecordHash ParentKeyHash
        {
            get
            {
                // Built on first read and cached; stays null while ParentKeyIndex is -1, as it is
                // before Compile or when the table has no foreign key to itself.
                if ((_parentKeyHash == null) && (ParentKeyIndex != -1))
                    _parentKeyHash = new KeyRecordHash(ViewIntf, TableIntf.TableSchema.FieldSchemas[ParentKeyIndex].FieldName);
                return _parentKeyHash;
            }
            set
            {
                _parentKeyHash = value;
            }
        }
        public KeyRecordHash ForeignKeyHash
        {
            get
            {
                // A root node, or one whose parent table is an IGSPPropTable, has no foreign key
                // hash; this check runs on every read, before the cache.
                if ((Parent == null) || (Parent.TableIntf is IGSPPropTable)) return null;
                if (_foreignKeyHash == null)
                    _foreignKeyHash = new KeyRecordHash(ViewIntf, ForeignKeyFieldName);
                return _foreignKeyHash;
            }
            set
            {
                _foreignKeyHash = value;
            }
        }
        public KeyRecordHash PrimaryKeyHash
        {
            get
            {
                // Built on first read from PrimaryKeyFieldName, which Compile or the item settings
                // fill in.
                if (_primaryKeyHash == null)
                    _primaryKeyHash = new KeyRecordHash(ViewIntf, PrimaryKeyFieldName);
                return _primaryKeyHash;
            }
            set
            {
                _primaryKeyHash = value;
            }
        }

        public ViewNode()
        {
            // The -1 indexes mean unresolved; IsDefault set to true lets Compile take the key
            // field names from the schema.
            PrimaryKeyFieldName = string.Empty;
            PrimaryKeyIndex = -1;
            ParentKeyIndex = -1;
            ParentKeyIndexFileIndex = -1;
            ForeignKeyIndex = -1;
            ForeignKeyIndexFileIndex = -1;
            MasterViewKeyIndex = -1;
            IsDefault = true;
            IsTree = true;
            IsTreeWithMasterView = true;
            _childs = new List<ViewNode>();
        }

        public void AttachObserver(IGSPViewObserver observer)
        {
            // Exists keeps the observer from being attached twice to one view.
            if ((ViewIntf != null) && (ViewIntf.Observers != null) && !ViewIntf.Observers.Exists(observer))
                ViewIntf.Observers.Attach(observer);
            // Recurses into children and then the next sibling, so a call on the first root
            // reaches every node.
            for (int i = 0; i < Childs.Count; i++)
                Childs[i].AttachObserver(observer);
            if (this.NextSibling != null)
                this.NextSibling.AttachObserver(observer) ;
        }
        public void DetachObserver(IGSPViewObserver observer)
        {
            if ((ViewIntf != null) && (ViewIntf.Observers != null))
                try
                {
                    if ((ViewIntf.Observers.Exists(observer)))
                        ViewIntf.Observers.Detach(observer);
                }
                catch (Exception e)
                {
                    // An InvalidComObjectException, raised when the view's COM wrapper is no
                    // longer connected to its object, is ignored so detaching goes on through the
                    // rest of the tree; other exceptions propagate.
                    if (!(e is System.Runtime.InteropServices.InvalidComObjectException))
                        throw;
                }
            for (int i = 0; i < Childs.Count; i++)
                Childs[i].DetachObserver(observer);
            if (this.NextSibling != null)
                this.NextSibling.DetachObserver(observer);
        }

        public void Compile()
        {
            // A node without a table is skipped along with its children and the siblings after it.
            if (TableIntf == null)
                return;
            // With IsDefault the key field names come from the schema; otherwise the names already
            // set are kept and only resolved to indexes.
            if (IsDefault)
            {
                IGSPForeignKeyFieldSchema foreignKeySchema;
                if (Parent != null)
                {
                    // The parent table is looked up as "database.table" when it belongs to a
                    // database, so a parent "Orders" in database "Sales" is searched as
                    // "Sales.Orders".
                    if (Parent.TableIntf.Database != null)
                        foreignKeySchema = TableIntf.TableSchema.FindForeignKey(string.Format("{0}.{1}", Parent.TableIntf.Database.Name, Parent.TableIntf.FullName));
                    else
                        foreignKeySchema = TableIntf.TableSchema.FindForeignKey(Parent.TableIntf.FullName);
                    // A detail table without a foreign key to its parent cannot be linked, so
                    // compiling fails.
                    if (foreignKeySchema == null)
                        throw new BRITETIXException("主外键关系设置错误");
                    ForeignKeyFieldName = foreignKeySchema.FieldName;
                    MasterPrimaryKeyFieldName = Parent.TableIntf.TableSchema.PrimaryKey;
                }
                // A foreign key to its own table marks a self-referencing tree and supplies the
                // parent key field.
                foreignKeySchema = TableIntf.TableSchema.FindForeignKey(TableIntf.FullName);
                if (foreignKeySchema != null)
                    ParentKeyFieldName = foreignKeySchema.FieldName;
                PrimaryKeyFieldName = TableIntf.TableSchema.PrimaryKey;
            }
            // Each name is resolved both to a field position and to a position in the table's
            // index files.
            ForeignKeyIndex = TableIntf.TableSchema.FieldSchemas.IndexOf(ForeignKeyFieldName);
            ForeignKeyIndexFileIndex = this.TableIntf.IndexFiles.IndexOf(ForeignKeyFieldName);
            PrimaryKeyIndex = TableIntf.TableSchema.FieldSchemas.IndexOf(PrimaryKeyFieldName);
            ParentKeyIndex = TableIntf.TableSchema.FieldSchemas.IndexOf(ParentKeyFieldName);
            ParentKeyIndexFileIndex = this.TableIntf.IndexFiles.IndexOf(ParentKeyFieldName);
            // A root has no master key; a detail node resolves the master's primary key field in
            // the parent's schema.
            if (Parent == null)
                MasterViewKeyIndex = -1;
            else
                MasterViewKeyIndex = Parent.TableIntf.TableSchema.FieldSchemas.IndexOf(MasterPrimaryKeyFieldName);
            // Children are compiled before the next sibling, depth first through the whole tree.
            foreach (ViewNode childViewNode in this.Childs)
                childViewNode.Compile();
            if (this.NextSibling != null)
                this.NextSibling.Compile();
        }
    }

    /// <summary>
    /// The rows of a BRITETIXDataSource in display order. After BuildRecordsHash, FindRows looks
    /// a record up in a hash; any later Add drops the hash and FindRows scans the list.
    /// </summary>
    public class RowNodeCollection : List<RowNode>
    {
        /// <summary>
        /// Maps a record to the row positions showing it; null when rows were added or cleared
        /// since the last build.
        /// </summary>
        private Dictionary<IGSPRecord, List<int>> _recordsHash;

        public RowNode Add(ViewNode viewNode, IGSPRecord record, int level, int displayLevel)
        {
            RowNode node = new RowNode();
            node.ViewNode = viewNode;
            node.RecordIntf = record;
            node.Level = level;
            node.DisplayLevel = displayLevel;
            node.Visible = true;
            // Index is the position the row takes in the list; ParentRowIndex is left at -1 for
            // the caller to set.
            node.Index = Count;
            node.ParentRowIndex = -1;
            base.Add(node);
            _recordsHash = null;
            return node;
        }

        /// <summary>
        /// Hides List.Clear, so only calls through a RowNodeCollection reference also drop the
        /// hash.
        /// </summary>
        public new void Clear()
        {
            _recordsHash = null;
            base.Clear();
        }

        public void BuildRecordsHash()
        {
            _recordsHash = new Dictionary<IGSPRecord, List<int>>();
            for (int i = 0; i < Count; i++)
            {
                // Rows without a record are left out. Example: records A, B, A give A → [0, 2] and
                // B → [1].
                IGSPRecord record = this[i].RecordIntf;
                if (record == null)
                    continue;
                List<int> rows;
                if (!_recordsHash.TryGetValue(record, out rows))
                {
                    rows = new List<int>();
                    _recordsHash.Add(record, rows);
                }
                rows.Add(i);
            }
        }

        /// <summary>
        /// The rows that show the record, in row order; empty when none does.
        /// </summary>
        public IList<int> FindRows(IGSPRecord record)
        {
            List<int> rows;
            if (record == null)
                return new List<int>();
            if (_recordsHash != null)
                return _recordsHash.TryGetValue(record, out rows) ? rows : new List<int>();
            rows = new List<int>();
            for (int i = 0; i < Count; i++)
            {
                // The scan compares references, while the hash uses the record's Equals and
                // GetHashCode.
                if (this[i].RecordIntf == record)
                    rows.Add(i);
            }
            return rows;
        }

        /// <summary>
        /// The nearest row above with a lower Level, which holds the master or parent record; -1
        /// for a top row.
        /// </summary>
        private int GetMasterRow(int row)
        {
            // Example: levels 0, 1, 2, 1 give row 3 the master row 0 and row 2 the master row 1.
            for (int i = row - 1; i >= 0; i--)
            {
                if (this[i].Level < this[row].Level)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// How row2 relates to row1: MasterDetail when row2 lies under row1, DetailMaster the other
        /// way round, EqualLevel for rows on one level under the same master.
        /// </summary>
        public RowRelation GetRowRelation(int row1, int row2)
        {
            // Out-of-range rows give None.
            if (row1 < 0 || row2 < 0 || row1 >= Count || row2 >= Count)
                return RowRelation.None;
            if (row1 == row2)
                return RowRelation.Same;
            // Walks row2's chain of masters up to the top looking for row1, then row1's chain
            // looking for row2. Example with levels 0, 1, 2, 1: (0, 2) is MasterDetail, (2, 0)
            // DetailMaster, (1, 3) EqualLevel since both have master 0, and (2, 3) None.
            for (int i = GetMasterRow(row2); i != -1; i = GetMasterRow(i))
            {
                if (i == row1)
                    return RowRelation.MasterDetail;
            }
            for (int i = GetMasterRow(row1); i != -1; i = GetMasterRow(i))
            {
                if (i == row2)
                    return RowRelation.DetailMaster;
            }
            // Two top rows on one level also count as EqualLevel, since both have master -1.
            if (this[row1].Level == this[row2].Level && GetMasterRow(row1) == GetMasterRow(row2))
                return RowRelation.EqualLevel;
            return RowRelation.None;
        }
    }

    /// <summary>
    /// Every view node of a data source; RootNodes holds the top nodes, linked as siblings.
    /// </summary>
    public class ViewNodeCollection : List<ViewNode>
    {
        public ViewNodeCollection()
        {
            RootNodes = new List<ViewNode>();
        }

        public List<ViewNode> RootNodes { get; private set; }

        /// <summary>
        /// Adds a node for the view, as the last child of parent, or as the last root when parent
        /// is null.
        /// </summary>
        public ViewNode Add(IGSPView view, ViewNode parent = null)
        {
            // The node goes both into the flat list and into RootNodes or the parent's Childs.
            ViewNode node = new ViewNode();
            node.ViewIntf = view;
            node.Parent = parent;
            IList<ViewNode> siblings = (parent == null) ? RootNodes : parent.Childs;
            // The new node is chained after the last sibling; the NextSibling walks in Compile and
            // AttachObserver follow this chain.
            if (siblings.Count > 0)
            {
                ViewNode last = siblings[siblings.Count - 1];
                last.NextSibling = node;
                node.PrevSibling = last;
            }
            siblings.Add(node);
            base.Add(node);
            return node;
        }

        /// <summary>
        /// Empties both lists; the removed nodes keep their links to each other.
        /// </summary>
        public new void Clear()
        {
            RootNodes.Clear();
            base.Clear();
        }
    }

    /// <summary>
    /// Data source component: it owns a BRITETIXDataSource and, on activation, activates its view
    /// provider items and builds the data source's view nodes from them (an item's MasterIndex
    /// makes its view a detail of that item's view). The cursor members forward to DataSource.
    /// </summary>
    [ToolboxItem(true), DesignTimeVisible(true), DefaultProperty("ViewProviders")]
    public class GSPDBDataSource : BRITETIXComponent
    {
        private BRITETIXModelProvider _modelProvider;

        public GSPDBDataSource()
            : this(null)
        {
        }

        public GSPDBDataSource(IGSPComponent owner)
            : base(owner)
        {
            // The data source and item list exist from construction, so the forwarding members
            // below use them without checks.
            this.DataSource = new BRITETIXDataSource();
            this.ViewProviders = new BRITETIXViewProviderList(this);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BRITETIXDataSource DataSource { get; private set; }

        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BRITETIXViewProviderList ViewProviders { get; private set; }

        /// <summary>
        /// The model whose commands the bound controls log.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BRITETIXModelProvider ModelProvider
        {
            get { return _modelProvider; }
            set
            {
                // Moves the BeforeDispose handler from the old provider to the new one; the same
                // provider returns early.
                if (_modelProvider == value)
                    return;
                if (_modelProvider != null)
                    _modelProvider.BeforeDispose -= OnModelProviderBeforeDispose;
                _modelProvider = value;
                if (_modelProvider != null)
                    _modelProvider.BeforeDispose += OnModelProviderBeforeDispose;
            }
        }

        /// <summary>
        /// Set when an item setting changed; the next activation or rebuild builds the view nodes
        /// again and clears it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool NeedRebuild { get; set; }

        #region Cursor
        /// <summary>
        /// Reads and writes go straight to DataSource; this component keeps no cursor of its own.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Cursor
        {
            get { return DataSource.Cursor; }
            set { DataSource.Cursor = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPRecord CurrentRecord
        {
            get { return DataSource.CurrentRecord; }
            set { DataSource.CurrentRecord = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewNode CurrentViewNode
        {
            get { return DataSource.CurrentViewNode; }
        }

        [Category("BRITETIX"), DefaultValue(CursorMoveKind.Auto)]
        public CursorMoveKind CursorMoveKind
        {
            get { return DataSource.CursorMoveKind; }
            set { DataSource.CursorMoveKind = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RowNodeCollection RowNodes
        {
            get { return DataSource.RowNodes; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ViewNodeCollection ViewNodes
        {
            get { return DataSource.ViewNodes; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFirst
        {
            get { return DataSource.IsFirst; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLast
        {
            get { return DataSource.IsLast; }
        }

        public void First()
        {
            DataSource.First();
        }

        public void Prior()
        {
            DataSource.Prior();
        }

        public void Next()
        {
            DataSource.Next();
        }

        public void Last()
        {
            DataSource.Last();
        }

        public void AttachObserver(IGSPDataSourceObserver observer)
        {
            DataSource.AttachObserver(observer);
        }

        public void DetachObserver(IGSPDataSourceObserver observer)
        {
            DataSource.DetachObserver(observer);
        }
        #endregion

        /// <summary>
        /// Activates the items in order and hangs each item's view under its master's node, then
        /// binds the data source.
        /// </summary>
        protected override void OnActive()
        {
            // The old binding and nodes go first, so an activation after a rebuild starts from an
            // empty tree.
            DataSource.UnBind();
            DataSource.ViewNodes.Clear();
            // Nodes are kept by item position, so an item's MasterIndex can find the node built
            // for an earlier item.
            ViewNode[] nodes = new ViewNode[ViewProviders.Count];
            for (int i = 0; i < ViewProviders.Count; i++)
            {
                BRITETIXViewProviderItem item = ViewProviders[i];
                // Activated first so item.View holds its view before the node is built.
                item.Active();
                // A MasterIndex that is negative or points to the same or a later item makes the
                // node a root. Example: item 1 with MasterIndex 0 becomes a child of item 0's
                // node, and item 2 with MasterIndex 5 becomes a root.
                ViewNode master = (item.MasterIndex >= 0 && item.MasterIndex < i) ? nodes[item.MasterIndex] : null;
                ViewNode node = DataSource.ViewNodes.Add(item.View, master);
                node.IsDefault = item.IsDefault;
                node.IsTree = item.IsTree;
                node.IsTreeWithMasterView = item.IsTreeWithMasterView;
                // Non-default items carry their own key field names; default ones leave them for
                // ViewNode.Compile to take from the schema.
                if (!item.IsDefault)
                {
                    node.ForeignKeyFieldName = item.ForeignKeyFieldName;
                    node.MasterPrimaryKeyFieldName = item.MasterPrimaryKeyFieldName;
                    node.ParentKeyFieldName = item.ParentKeyFieldName;
                    node.PrimaryKeyFieldName = item.PrimaryKeyFieldName;
                }
                nodes[i] = node;
            }
            // With no items there is no root, and the data source stays unbound.
            if (DataSource.ViewNodes.RootNodes.Count > 0)
                DataSource.Bind();
            // Cleared after every activation, including one run for a rebuild.
            NeedRebuild = false;
        }

        protected override void OnDeactive()
        {
            // Unbinds and drops the nodes before the items deactivate, the reverse of OnActive.
            DataSource.UnBind();
            DataSource.ViewNodes.Clear();
            for (int i = 0; i < ViewProviders.Count; i++)
                ViewProviders[i].Deactive();
        }

        /// <summary>
        /// A rebuild that an item's view starts while the data source is inactive waits for the
        /// next activation.
        /// </summary>
        protected override void OnRebuild()
        {
            if (this.Actived)
                this.OnActive();
        }

        protected override void OnDispose()
        {
            // Deactivates and drops the provider before the base cleanup, and disposes DataSource
            // last, once nothing is bound to it.
            this.Deactive();
            this.ModelProvider = null;
            base.OnDispose();
            DataSource.Dispose();
        }

        private void OnModelProviderBeforeDispose(object sender, EventArgs e)
        {
            // Dropping the provider also removes this handler from it.
            this.ModelProvider = null;
        }
    }
}
