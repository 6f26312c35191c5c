using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    public class RowNode
    {
        public int Level { get; set; }
        public int DisplayLevel { get; set; }
        public bool Visible { get; set; }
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
            // A miss returns a new empty list, so callers may add to it without touching the
            // index.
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
            if (_hash != null)
            {
                // Null keys are kept apart from the dictionary, which cannot hold a null key.
                if (key == null)
                    return NullValueRecords;
                if (_hash.ContainsKey(key))
                    return _hash[key];
                else
                    return new List<IGSPRecord>();
            }
            else
            {
                // Non-integer keys use a sorted view instead of a dictionary: seek the first match
                // and read forward while the key stays equal.
                int index = _keySortedView.Seek(key, TGSPSeekOption.First) ;
                if (index == -1)
                    return new List<IGSPRecord>();
                List<IGSPRecord> rt = new List<IGSPRecord>() ;
                for (; index < _keySortedView.RecordCount; index++)
                {
                    IGSPRecord record = _keySortedView.GetRecords(index);
                    // Compared with != on object, which is reference inequality, not value
                    // equality.
                    if (record.GetValueOf(_keyFieldIndex) != key)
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
            // and _hash stays set either way.
            _keyFieldIndex = _view.Table.TableSchema.FieldSchemas.IndexOf(_keyFieldName);
            if (_view.Table.TableSchema.FieldSchemas[_keyFieldIndex].BaseDataType == TGSPBaseDataType.Integer)
            {
                for (int i = 0; i < _view.RecordCount; i++)
                {
                    IGSPRecord record = _view.GetRecords(i);
                    int key = record.GetAsIntegerOf(_keyFieldIndex);
                    // GetAsIntegerOf returns 0 for null, so 0 only counts as null when the null
                    // flag is also set; a real 0 is hashed normally.
                    if ((key == 0) && record.GetIsNullOf(_keyFieldIndex))
                        NullValueRecords.Add(record);
                    else
                    {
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
                // A static copy is sorted so the live view's order is left as it was.
                _keySortedView = _view.CreateStaticView(string.Empty, null);
                _keySortedView.Sort(_keyFieldName);
            }
        }
    }

    /// <summary>
    /// Node in a master/detail view tree; children are in Childs, and siblings are linked through
    /// NextSibling.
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
                return _viewIntf is IGSPTable;
            } 
        }
        public IList<ViewNode> Childs { get { return _childs; } }

        /// <summary>
        /// Reads "has child"; true when at least one child view is attached.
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
                // Built lazily; stays null when the table has no self-referencing parent key
                // (index -1).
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
                // No foreign-key index for a root node or one under a property table.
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

        /// <summary>
        /// Walks children and following siblings, so calling it on the first root covers the whole
        /// tree; Exists prevents double attachment.
        /// </summary>
        public void AttachObserver(IGSPViewObserver observer)
        {
            if ((ViewIntf != null) && (ViewIntf.Observers != null) && !ViewIntf.Observers.Exists(observer))
                ViewIntf.Observers.Attach(observer);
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
                    // A released COM view can throw here; only that case is ignored so teardown of
                    // the rest continues.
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
            if (TableIntf == null)
                return;
            // Default nodes derive key names from the schema; otherwise the preset names are kept
            // and only indexes are resolved.
            if (IsDefault)
            {
                IGSPForeignKeyFieldSchema foreignKeySchema;
                if (Parent != null)
                {
                    // The foreign key is looked up by database-qualified name when the parent's
                    // table has a database.
                    if (Parent.TableIntf.Database != null)
                        foreignKeySchema = TableIntf.TableSchema.FindForeignKey(string.Format("{0}.{1}", Parent.TableIntf.Database.Name, Parent.TableIntf.FullName));
                    else
                        foreignKeySchema = TableIntf.TableSchema.FindForeignKey(Parent.TableIntf.FullName);
                    if (foreignKeySchema == null)
                        throw new BRITETIXException("主外键关系设置错误");
                    ForeignKeyFieldName = foreignKeySchema.FieldName;
                    MasterPrimaryKeyFieldName = Parent.TableIntf.TableSchema.PrimaryKey;
                }
                // A foreign key to the table itself marks a tree; its field becomes the parent
                // key.
                foreignKeySchema = TableIntf.TableSchema.FindForeignKey(TableIntf.FullName);
                if (foreignKeySchema != null)
                    ParentKeyFieldName = foreignKeySchema.FieldName;
                PrimaryKeyFieldName = TableIntf.TableSchema.PrimaryKey;
            }
            // IndexOf gives -1 for names not found, which the lazy hash getters treat as absent.
            ForeignKeyIndex = TableIntf.TableSchema.FieldSchemas.IndexOf(ForeignKeyFieldName);
            ForeignKeyIndexFileIndex = this.TableIntf.IndexFiles.IndexOf(ForeignKeyFieldName);
            PrimaryKeyIndex = TableIntf.TableSchema.FieldSchemas.IndexOf(PrimaryKeyFieldName);
            ParentKeyIndex = TableIntf.TableSchema.FieldSchemas.IndexOf(ParentKeyFieldName);
            ParentKeyIndexFileIndex = this.TableIntf.IndexFiles.IndexOf(ParentKeyFieldName);
            if (Parent == null)
                MasterViewKeyIndex = -1;
            else
                MasterViewKeyIndex = Parent.TableIntf.TableSchema.FieldSchemas.IndexOf(MasterPrimaryKeyFieldName);
            foreach (ViewNode childViewNode in this.Childs)
                childViewNode.Compile();
            if (this.NextSibling != null)
                this.NextSibling.Compile();
        }
    }

}
