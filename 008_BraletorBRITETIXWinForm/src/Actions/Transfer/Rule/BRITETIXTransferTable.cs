/*
 * Base for the tables a transfer rule reads from or writes to. It stores a database name, a table
 * name and a remark, persists them as attributes, and leaves schema resolution to each subclass's
 * Compile. ExtractTable turns a name pair into a schema from a model, including nested tables
 * written as table dot field, and throws when either part cannot be found. TableSchema stays null
 * until a subclass's Compile assigns it.
 */
using System;
using Braletor.Common.Xml;
using Braletor.BRITETIX.Core;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    public abstract class BRITETIXTransferTable
    {
        public const String SInvalidSourceTableName = "非法源表名[{0}]";
        public const String SInvalidTargetTableName = "非法目标表名[{0}]";
        /// <summary>
        /// Defaults to "DB" when no name is set or loaded.
        /// </summary>
        protected String _databaseName = "DB";
        private String _tableName;
        private String _remark;
        protected IGSPTableSchema _tableSchema;
        internal abstract void Compile(
            BRITETIXDataTransferRule.CompileContext context);
        public String DatabaseName
        {
            get
            {
                return _databaseName;
            }
            set
            {
                _databaseName = value;
            }
        }

        public String TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }

        public String FullName
        {
            get
            {
                // Example: database DB and table Orders give "DB.Orders", the form used in error
                // messages.
                return _databaseName + "." + _tableName;
            }
        }

        public String Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                _remark = value;
            }
        }

        public IGSPTableSchema TableSchema
        {
            get
            {
                return _tableSchema;
            }
        }

        protected IGSPTableSchema ExtractTable(IGSPModel model, String databaseName, String tableName)
        {
            IGSPDatabase database = model.Find(databaseName);
            // A missing database throws with the SInvalidSourceTableName message, which carries
            // the database name.
            if (database == null)
            {
                throw new BRITETIXException(
                    String.Format(
                        SInvalidSourceTableName,
                        databaseName));
            }
            IGSPTableSchema tableSchema = null;

            // A dot after the first character marks a nested table: "Orders.Lines" looks up table
            // Orders and its field Lines. Only the first dot splits, so "A.B.C" looks for field
            // "B.C". A leading dot falls through to a plain lookup of the whole name.
            if (tableName.IndexOf(".") > 0)
            {
                IGSPTable tmpTable;
                IGSPFieldSchema tmpFieldSchema;
                String tmpTableName;
                String tmpFieldName;
                tmpTableName =
                    tableName.Substring(
                        0,
                        tableName.IndexOf("."));
                tmpFieldName =
                    tableName.Substring(
                        tableName.IndexOf(".") + 1);
                tmpTable = database.Tables.Find(tmpTableName);
                if (tmpTable != null)
                {
                    tmpFieldSchema = tmpTable.TableSchema.FieldSchemas.Find(tmpFieldName);
                    // A field that exists but is not of nested-table kind yields no schema, which
                    // leads to the throw below.
                    if ((tmpFieldSchema != null) && (tmpFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable))
                    {
                        tableSchema = ((IGSPNestedTableFieldSchema)tmpFieldSchema).NestedTableSchema;
                    }
                }
            }
            else
            {
                IGSPTable table = database.Tables.Find(tableName);
                if (table != null)
                {
                    tableSchema = table.TableSchema;
                }
            }
            // Every path that found nothing ends here with the SInvalidTargetTableName message,
            // which carries the table name.
            if (tableSchema == null)
            {
                throw new BRITETIXException(String.Format(SInvalidTargetTableName, tableName));
            }
            return tableSchema;
        }

        public virtual void LoadFromXML(IXMLNode node)
        {
            // Absent attributes keep their current values, so a node without a database name
            // leaves "DB" in place.
            if (node.Attributes["a:DatabaseName"] != null)
            {
                _databaseName = node.Attributes["a:DatabaseName"].AsString;
            }
            if (node.Attributes["a:TableName"] != null)
            {
                _tableName = node.Attributes["a:TableName"].AsString;
            }
            if (node.Attributes["a:Remark"] != null)
            {
                _remark = node.Attributes["a:Remark"].AsString;
            }
            return;
        }

        public virtual void SaveToXML(IXMLNode node)
        {
            node.Attributes["a:DatabaseName"].AsString = _databaseName;
            node.Attributes["a:TableName"].AsString = _tableName;
            node.Attributes["a:Remark"].AsString = _remark;
            return;
        }
    }
}
