/*
 * Describes a source table for a transfer: where its rows come from, either a named table in the
 * source model or the result of running the Filter text as SQL, plus flags for detail records and
 * whether the table takes part at all. Compile resolves the schema, links a nested table to its
 * master source table, sets Enabled once from EnableExpr, and validates the filter. TableSchema,
 * SQLTable, Enabled and NestedTableMasterSourceTable hold values for the current model only after
 * Compile. Loading reads different attribute names depending on the global data version, while
 * saving writes one fixed set. The generic list base shared by table collections is defined here
 * as well.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    public class BRITETIXSourceTable : BRITETIXTransferTable
    {
        public const String SInvalidFilter = "表[{0}]过滤条件[{1}]非法";

        public const String SInvalidEnableExpr = "表[{0}]匹配条件[{1}]非法";

        /// <summary>
        /// This field plays two roles. With IsSQL it is the SQL text run by Compile; otherwise it
        /// is a boolean filter expression over the table.
        /// </summary>
        private String _filter = string.Empty;
        private String _enableExpr;
        private Boolean _isSQL;

        /// <summary>
        /// By default ignoring is allowed, and detail records are skipped both when not matched and
        /// when overridden. LoadFromXML may replace the last two defaults according to the data
        /// version.
        /// </summary>
        private Boolean _allowIgnore = true;
        private Boolean _ignoreDetailRecordWhenNotMatch = true;
        private Boolean _ignoreDetailRecordWhenOverride = true;

        /// <summary>
        /// False until Compile runs. Only Compile writes it, so it reflects the data at the last
        /// compile.
        /// </summary>
        private Boolean _enabled;

        /// <summary>
        /// Assigned only on an SQL compile. A later non-SQL compile leaves the old table here.
        /// </summary>
        private IGSPTable _tempTable;
        /// <summary>
        /// Assigned by Compile, and reset to null when the table is not nested.
        /// </summary>
        private BRITETIXSourceTable _nestedTableMasterSourceTable;
        /// <summary>
        /// Both lists are emptied at the start of every Compile.
        /// </summary>
        private List<IGSPRecordList> _targetRecordLists =
            new List<IGSPRecordList>();
        private List<IList<TGSPTransferMode>> _transferModeList =
            new List<IList<TGSPTransferMode>>();

        public String EnableExpr
        {
            get
            {
                return _enableExpr;
            }
            set
            {
                _enableExpr = value;
            }
        }

        public Boolean Enabled
        {
            get
            {
                return _enabled;
            }
        }

        public String Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // The setter trims, but LoadFromXML stores the attribute text unchanged.
                _filter = value.Trim();
            }
        }

        public Boolean IsSQL
        {
            get
            {
                return _isSQL;
            }
            set
            {
                _isSQL = value;
            }
        }

        public IGSPTable SQLTable
        {
            get
            {
                return _tempTable;
            }
        }

        public Boolean IgnoreDetailRecordWhenNotMatch
        {
            get
            {
                return _ignoreDetailRecordWhenNotMatch;
            }
            set
            {
                _ignoreDetailRecordWhenNotMatch = value;
            }
        }

        public Boolean IgnoreDetailRecordWhenOverride
        {
            get
            {
                return _ignoreDetailRecordWhenOverride;
            }
            set
            {
                _ignoreDetailRecordWhenOverride = value;
            }
        }
        public Boolean AllowIgnore
        {
            get
            {
                return _allowIgnore;
            }
            set
            {
                _allowIgnore = value;
            }
        }

        public List<IGSPRecordList> TargetRecordLists
        {
            get
            {
                return _targetRecordLists;
            }
        }

        public List<IList<TGSPTransferMode>> TargetRecordListTransferModes
        {
            get
            {
                return _transferModeList;
            }
        }
        public BRITETIXSourceTable NestedTableMasterSourceTable
        {
            get
            {
                return _nestedTableMasterSourceTable;
            }
        }

        internal override void Compile(
            BRITETIXDataTransferRule.CompileContext context)
        {
            IGSPModel model = context.SourceModel;
            _targetRecordLists.Clear();
            _transferModeList.Clear();
            // A non-SQL table is resolved by DatabaseName and TableName, and ExtractTable throws
            // if either cannot be found. An SQL table runs the Filter text on the source model,
            // and a null result is reported with the invalid-filter message.
            if (!_isSQL)
            {
                _tableSchema = ExtractTable(model, DatabaseName, TableName);
            }
            else
            {
                _tempTable = model.ExecuteSQL(_filter, false);
                if (_tempTable == null)
                {
                    throw new BRITETIXSourceTableException(
                        String.Format(
                            SInvalidFilter,
                            FullName,
                            _filter), this);
                }
                // The schema comes from the result table, so the enable and filter checks that
                // follow run against the SQL result's columns.
                _tableSchema = _tempTable.TableSchema;
            }
            // A nested table finds its master source table among the sources. If that master is
            // not a source, the reference stays null.
            if (_tableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                // Searches the sources by the owning table's database name and its FullName. These
                // are compared, ignoring case, with each entry's DatabaseName and TableName.
                _nestedTableMasterSourceTable =
                    context.SourceTables.Find(_tableSchema.OwnerFieldSchema.TableSchema.Table.Database.Name,
                        _tableSchema.OwnerFieldSchema.TableSchema.Table.FullName);
            }
            else
            {
                _nestedTableMasterSourceTable = null;
            }
            // With no expression the table is enabled. A non-boolean expression throws here, while
            // problems during evaluation are swallowed below.
            if (String.IsNullOrEmpty(_enableExpr))
            {
                _enabled = true;
            }
            else
            {
                if (!_tableSchema.CheckExpr(_enableExpr, TGSPDataType.dtBoolean))
                {
                    throw new BRITETIXSourceTableException(
                    String.Format(
                        SInvalidEnableExpr,
                        FullName,
                        _enableExpr), this);
                }
                // The expression is evaluated once, here, against the current data. For nested
                // tables it is evaluated on the master source's table. Any failure during
                // evaluation, including a null master, disables the table instead of throwing.
                try
                {
                    if (_tableSchema.TableKind == TGSPTableKind.tkNestedTable)
                    {
                        _enabled =
                            _nestedTableMasterSourceTable.TableSchema.Table.EvalExpr(EnableExpr).AsBoolean;
                    }
                    else
                    {
                        _enabled = _tableSchema.Table.EvalExpr(EnableExpr).AsBoolean;
                    }
                }
                catch
                {
                    _enabled = false;
                }
            }
            // The filter is checked only for enabled, non-SQL tables with a non-empty filter. A
            // disabled table's filter is never validated, and an SQL table's filter was already
            // tested by running it.
            if ((Enabled == true) && !_isSQL && !string.IsNullOrEmpty(_filter) && !_tableSchema.CheckExpr(_filter, TGSPDataType.dtBoolean))
            {
                throw new BRITETIXSourceTableException(
                                        String.Format(
                                            SInvalidFilter,
                                            FullName,
                                            _filter), this);
            }
        }

        public override void LoadFromXML(IXMLNode node)
        {
            // The base class loads the database name, table name and remark first.
            base.LoadFromXML(node);
            if (node.Attributes["a:Filter"] != null)
            {
                _filter = node.Attributes["a:Filter"].AsString;
            }
            if (node.Attributes["a:IsSQL"] != null)
            {
                _isSQL = node.Attributes["a:IsSQL"].AsBoolean;
            }
            // GDataVersion is read from the type, not from this node, so the version in effect at
            // load time picks the attribute names. Below 1.0.1 unmatched detail records are always
            // ignored. From 1.0.1 up to 1.0.2 the a:Ignore attribute is read, and from 1.0.2 the
            // named attribute is read. Example: version 1.0.1 reads a:Ignore.
            if (BRITETIXHelper.EvaluateVersion(BRITETIXDataTransferRule.GDataVersion) <
                BRITETIXHelper.EvaluateVersion("1.0.1"))
            {
                _ignoreDetailRecordWhenNotMatch = true;
            }
            else if (BRITETIXHelper.EvaluateVersion(BRITETIXDataTransferRule.GDataVersion) <
                BRITETIXHelper.EvaluateVersion("1.0.2"))
            {
                if (node.Attributes["a:Ignore"] != null)
                {
                    _ignoreDetailRecordWhenNotMatch = node.Attributes["a:Ignore"].AsBoolean;
                }
            }
            else
            {
                if (node.Attributes["a:IgnoreDetailRecordWhenNotMatch"] != null)
                {
                    _ignoreDetailRecordWhenNotMatch = node.Attributes["a:IgnoreDetailRecordWhenNotMatch"].AsBoolean;
                }
            }
            // Below 1.0.2 any enable or override attribute in the node is skipped. The empty
            // EnableExpr makes Compile enable the table, and the override flag's default of true
            // is replaced by false.
            if (BRITETIXHelper.EvaluateVersion(BRITETIXDataTransferRule.GDataVersion) <
                BRITETIXHelper.EvaluateVersion("1.0.2"))
            {
                _enableExpr = "";
                _ignoreDetailRecordWhenOverride = false;
            }
            else
            {
                if(node.Attributes["a:EnableExpr"] != null)
                {
                    _enableExpr = node.Attributes["a:EnableExpr"].AsString;
                }
                if (node.Attributes["a:IgnoreDetailRecordWhenOverride"] != null)
                {
                    _ignoreDetailRecordWhenOverride = node.Attributes["a:IgnoreDetailRecordWhenOverride"].AsBoolean;
                }
            }
            // Read in every version, and kept at its default when absent.
            if (node.Attributes["a:AllowIgnore"] != null)
            {
                _allowIgnore = node.Attributes["a:AllowIgnore"].AsBoolean;
            }
            return;
        }

        public override void SaveToXML(IXMLNode node)
        {
            base.SaveToXML(node);
            // Always writes the attribute names that the 1.0.2 branch of LoadFromXML reads.
            // a:Ignore is never written.
            node.Attributes["a:EnableExpr"].AsString = _enableExpr;
            node.Attributes["a:Filter"].AsString = _filter;
            node.Attributes["a:IsSQL"].AsBoolean = _isSQL;
            node.Attributes["a:IgnoreDetailRecordWhenNotMatch"].AsBoolean = _ignoreDetailRecordWhenNotMatch;
            node.Attributes["a:IgnoreDetailRecordWhenOverride"].AsBoolean = _ignoreDetailRecordWhenOverride;
            node.Attributes["a:AllowIgnore"].AsBoolean = _allowIgnore;
            return;
        }
    }

    /// <summary>
    /// Base list for table collections. _saveName is the child node name used by SaveToXML and is
    /// only set by the named constructor.
    /// </summary>
    public abstract class BRITETIXTransferTables<T> :
        List<T> where T : BRITETIXTransferTable
    {
        protected String _saveName;
        internal abstract void Compile(BRITETIXDataTransferRule.CompileContext target);
        public BRITETIXTransferTables()
        {
        }
        public BRITETIXTransferTables(String name)
        {
            _saveName = name;
        }
        /// <summary>
        /// Both names are compared ignoring case, and the first match wins. The result is null, the
        /// default for these class types, when nothing matches.
        /// </summary>
        public T Find(String _databaseName, String _tableName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].DatabaseName, _databaseName, StringComparison.OrdinalIgnoreCase))
                {
                    if (string.Equals(this[i].TableName, _tableName, StringComparison.OrdinalIgnoreCase))
                    {
                        return this[i];
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// Compares schema references, not names, so it only finds tables whose compiled schema is
        /// that same object. It is meaningful only after the tables have compiled.
        /// </summary>
        public T Find(IGSPTableSchema _tableSchema)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].TableSchema == _tableSchema)
                {
                    return this[i];
                }
            }
            return default(T);
        }
        /// <summary>
        /// Replaces the contents with one new T per child node, whatever the child's name. T needs
        /// a public parameterless constructor for Activator.CreateInstance.
        /// </summary>
        public virtual void LoadFromXML(IXMLNode node)
        {
            Clear();
            for (int i = 0; i < node.Childs.Count; i++)
            {
                T fieldRule = Activator.CreateInstance<T>();
                fieldRule.LoadFromXML(node.Childs[i]);
                Add(fieldRule);
            }
        }

        /// <summary>
        /// Appends one child per table, named by _saveName, and does not clear the node first.
        /// </summary>
        public virtual void SaveToXML(IXMLNode node)
        {
            for (int i = 0; i < Count; i++)
            {
                T fieldRule = this[i];
                fieldRule.SaveToXML(node.AddChild(_saveName));
            }
        }
    }
}
