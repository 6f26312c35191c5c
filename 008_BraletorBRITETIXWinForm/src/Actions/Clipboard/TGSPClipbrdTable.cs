/*
 * Describes one table entry of a clipboard rule: database and table names, a filter, two
 * comma-separated lists of master field names, a transfer mode, the override flag and the field
 * list. LoadFromXML and SaveToXML read and write these as a:-prefixed values plus a c:Fields
 * collection. Compile resolves the names against a model to set TableSchema and then compiles the
 * fields. TableSchema stays null until Compile succeeds, and the rule's builders read it
 * afterwards.
 */
using System;
using System.Collections;
using System.Windows.Forms;


using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;
using Braletor.Common.Text;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    public class TGSPClipbrdTable
    {
        #region 属性声明
        private string _databaseName = string.Empty;
        private string _tableName = string.Empty;
        private string _filter = string.Empty;
        private TDelimiterStrings _filterByMasterFieldNames;
        private TDelimiterStrings _filterMasterFieldNames;
        private TGSPTransferMode _transferMode;
        private int _index;
        private int _tag;
        private string _fullName = string.Empty;
        private int _detailTablecount;
        private ArrayList _masterTables;
        private ArrayList _detailTables;
        private IGSPTableSchema _tableSchema;
        private TGSPClipbrdFields _fields;
        private bool _ignoreDetailRecordWhenOverride = false;
        #endregion
        private TGSPClipbrdTables _owner;

        public ArrayList MasterTables
        {
            get { return _masterTables; }
        }

        public ArrayList DetailTables
        {
            get { return _detailTables; }
        }
        /// <summary>
        /// 库名称
        /// </summary>
        public string DatabaseName
        {
            get { return _databaseName; }
            // Trims the new value; while the stored value is null the assignment is ignored.
            // TableName below follows the same rule.
            set { if (_databaseName != null)_databaseName = value.Trim(); }
        }
        /// <summary>
        /// 表名称
        /// </summary>
        public string TableName
        {
            get { return _tableName; }
            set { if (_tableName != null)_tableName = value.Trim(); }
        }
        /// <summary>
        /// 条件
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                // Unlike the name setters, null is accepted here and kept as null.
                if (value != null)
                    _filter = value.Trim();
                else
                    _filter = null;
            }
        }
        /// <summary>
        /// BuildDataTransferRule copies this to the target table made for this entry.
        /// </summary>
        public TGSPTransferMode TransferMode
        {
            get { return _transferMode; }
            set { _transferMode = value; }
        }
        /// <summary>
        /// 序号
        /// </summary>
        public int Index
        {
            get { return _index; }
        }
        /// <summary>
        /// 完全的表名即为CatSqlTable;SqlTable
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
        }
        /// <summary>
        /// 主表数
        /// </summary>
        public int MasterTableCount
        {
            get { return _masterTables.Count; }
        }

        /// <summary>
        /// The as cast yields null for an item that is not a TGSPClipbrdTable, and an index out of
        /// range throws. Compile empties both the master and detail lists.
        /// </summary>
        public TGSPClipbrdTable GetMasterTables(int index)
        {
            TGSPClipbrdTable result = _masterTables[index] as TGSPClipbrdTable;
            return result;
        }

        public TGSPClipbrdTable GetDetailTables(int index)
        {
            TGSPClipbrdTable result = _detailTables[index] as TGSPClipbrdTable;
            return result;
        }
        public int DetailTablecount
        {
            get { return _detailTablecount; }
        }

        public TGSPClipbrdFields Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }


        public IGSPTableSchema TableSchema
        {
            get { return _tableSchema; }
        }
        /// <summary>
        /// 合并时如果粘贴类型为TGSPClipbrdType.ctOverride，则不合并子表
        /// </summary>
        public bool IgnoreDetailRecordWhenOverride
        {
            get { return _ignoreDetailRecordWhenOverride; }
            set { _ignoreDetailRecordWhenOverride = value; }
        }

        /// <summary>
        /// 以','分割的字符串
        /// </summary>
        public string FilterByMasterFieldNames
        {
            // An empty list reads as ""; otherwise the result is the entries as ToString joins
            // them with ','. Setting "" clears the list, and any other value is parsed on ','.
            // Example: "ID,CODE" gives two entries. FilterMasterFieldNames below behaves the same
            // way.
            get 
            {
                string result="";
                if (_filterByMasterFieldNames.Count == 0)
                {
                    result = "";
                }
                else
                {
                    result = _filterByMasterFieldNames.ToString();
                }
                return result;
            }
            set
            {
                if (value == "")
                {
                    _filterByMasterFieldNames.Clear();
                }
                else
                {
                    _filterByMasterFieldNames.AsString = value;
                }
            } }
        /// <summary>
        /// 以','分割的字符串
        /// </summary>
        public string FilterMasterFieldNames
        {
            get
            {
                string result = "";
                if (_filterMasterFieldNames.Count == 0)
                {
                    result = "";
                }
                else
                {
                    result = _filterMasterFieldNames.ToString();
                }
                return result;
            }
            set
            {
                if (value == "")
                {
                    _filterMasterFieldNames.Clear();
                }
                else
                {
                    _filterMasterFieldNames.AsString = value;
                }
            }
        }


        /// <summary>
        /// Returns the underlying list itself, so edits made through it change the string
        /// properties above.
        /// </summary>
        public TDelimiterStrings FilterByMasterFieldNameList
        {
            get { return _filterByMasterFieldNames; }
        }

        public TDelimiterStrings FilterMasterFieldNameList
        {
            get { return _filterMasterFieldNames; }
        }

        /// <summary>
        /// 如果大于0，则把它当做子表
        /// </summary>
        public int Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        #region 构造函数

        public TGSPClipbrdTable(TGSPClipbrdTables owner)
        {
            _owner = owner;
            _fields = new TGSPClipbrdFields(this);
            _masterTables = new ArrayList();
            _detailTables = new ArrayList();
            // Both lists are built with ',' as the delimiter; LoadFromXML switches it to ';' only
            // while parsing.
            _filterByMasterFieldNames = new TDelimiterStrings(',', true, true);
            _filterMasterFieldNames = new TDelimiterStrings(',', true, true);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Resets the schema and the master and detail lists before looking up the table, so a
        /// failed lookup leaves TableSchema null. An unknown database or table throws BRITETIXException.
        /// </summary>
        public void Compile(IGSPModel model)
        {
            _tableSchema = null;
            _masterTables.Clear();
            _detailTables.Clear();
            IGSPDatabase db = model.Find(DatabaseName);
            if (db == null)
                throw new BRITETIXException(String.Format("非法数据库名{0}", _databaseName));
            IGSPTable table = db.Tables.Find(_tableName);
            if (table == null)
                throw new BRITETIXException(String.Format("非法表名{0}", _tableName));
            _tableSchema = table.TableSchema;
            // The fields compile against the schema just found.
            _fields.Compile(_tableSchema);
        }

        public void LoadFromXML(IXMLNode node, string oldVersion)
        {
            // Names and filter are stored as read, bypassing the setters, so they are not trimmed.
            _databaseName = XmlHelper.ReadStrFromXML(node, "a:DatabaseName", null);
            _tableName = XmlHelper.ReadStrFromXML(node, "a:TableName", null);
            _filter = XmlHelper.ReadStrFromXML(node, "a:Filter", null);
            // An empty oldVersion selects the ';'-delimited form. The delimiter is switched for
            // parsing and set back to ',' in finally, even if parsing throws, so later reads and
            // saves use ','. Example: "ID;CODE" loads as two entries and is written back joined
            // with ','.
            if (oldVersion == "")
            {
                _filterByMasterFieldNames.Delimiter = ';';//为了兼容2.0版本的分隔符
                _filterMasterFieldNames.Delimiter = ';';
                try
                {
                    _filterByMasterFieldNames.AsString = XmlHelper.ReadStrFromXML(node, "a:FilterByMasterFieldNames", null);
                    _filterMasterFieldNames.AsString = XmlHelper.ReadStrFromXML(node, "a:FilterMasterFieldNames", null);
                }
                finally
                {
                    _filterByMasterFieldNames.Delimiter = ',';//为了兼容2.0版本的分隔符
                    _filterMasterFieldNames.Delimiter = ',';
                }
            }
            else
            {
                // Files with a version go through the property setters, so an empty string clears
                // the list.
                FilterByMasterFieldNames = XmlHelper.ReadStrFromXML(node, "a:FilterByMasterFieldNames", null);
                FilterMasterFieldNames = XmlHelper.ReadStrFromXML(node, "a:FilterMasterFieldNames", null);
            }
            _ignoreDetailRecordWhenOverride = XmlHelper.ReadBoolFromXML(node, "a:IgnoreDetailRecordWhenOverride", false);
            // A missing a:TransferMode falls back to 0, cast to TGSPTransferMode.
            _transferMode = (TGSPTransferMode)XmlHelper.ReadIntFromXML(node, "a:TransferMode", 0);

            // Clearing drops the default "*" entry, so a node without c:Fields leaves the table
            // with no fields at all.
            _fields.Clear();
            IXMLNode childNode = node.Childs["c:Fields"];
            if (childNode != null)
                _fields.LoadFromXML(childNode, oldVersion);
        }

        public void SaveToXML(IXMLNode node)
        {
            // Uses the same element names LoadFromXML reads. The filter lists go out through the
            // properties, so an empty list is written as "".
            XmlHelper.WriteStrToXML(node, "a:DatabaseName", _databaseName, null);
            XmlHelper.WriteStrToXML(node, "a:TableName", _tableName, null);
            XmlHelper.WriteStrToXML(node, "a:Filter", _filter, null);
            XmlHelper.WriteStrToXML(node, "a:FilterByMasterFieldNames", FilterByMasterFieldNames, null);
            XmlHelper.WriteStrToXML(node, "a:FilterMasterFieldNames", FilterMasterFieldNames, null);
            XmlHelper.WriteBoolToXML(node, "a:IgnoreDetailRecordWhenOverride", _ignoreDetailRecordWhenOverride, false);
            XmlHelper.WriteIntToXML(node, "a:TransferMode", (int)_transferMode, 0);
            _fields.SaveToXML(node.AddChild("c:Fields"));
        }
        #endregion
    }
}
