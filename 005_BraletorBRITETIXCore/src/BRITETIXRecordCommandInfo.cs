/*
 * Names a record by database name, table name and record ID, stores those three values in a
 * stream, and resolves them against a model. GetRecord(IGSPModel) finds the table through the
 * helper and then the record, while GetTableSchema resolves the schema itself, including a
 * nested-table path. Every failed lookup it checks throws a BRITETIXException built from the
 * message formats.
 */
using System;
using System.IO;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXRecordCommandInfo : IGSPRecordCommandInfo
    {
        /// <summary>
        /// Message formats, where {0} is the record ID or full table name and {1} the field name
        /// taken from a nested path.
        /// </summary>
        public const String SInvalidRecordID = @"记录ID[{0}]非法";
        public const String SInvalidNestedTableName = @"嵌套表名[{0}]非法";
        public const String SInvalidFieldNameInTableName = @"嵌套表名[{0}]中包含的字段名[{1}]非法";
        public const String SObserverExisted = @"观察者已存在";
        /// <summary>
        /// The names start as empty strings, not null, because the empty-name checks in
        /// GetTableSchema compare against "".
        /// </summary>
        private int FRecordID;
        private string FDatabaseName = String.Empty;
        private string FTableName = String.Empty;

        #region Public Methods

        /// <summary>
        /// Reads in the same order SaveToStream writes (database name, table name, record ID), so
        /// the two methods must change together.
        /// </summary>
        public virtual void LoadFromStream(Stream AStream)
        {
            BRITETIXHelper.ReadStrFromStream(AStream, ref FDatabaseName);
            BRITETIXHelper.ReadStrFromStream(AStream, ref FTableName);
            BRITETIXHelper.ReadIntFromStream(AStream, ref FRecordID);
        }

        public virtual void SaveToStream(Stream AStream)
        {
            BRITETIXHelper.WriteStrToStream(AStream, FDatabaseName);
            BRITETIXHelper.WriteStrToStream(AStream, FTableName);
            BRITETIXHelper.WriteIntToStream(AStream, FRecordID);
        }
        public IGSPRecord GetRecord(IGSPModel AModel)
        {
            IGSPRecord Record = GetRecord(GetTable(AModel));
            return Record;
        }

        /// <summary>
        /// Property tables always yield their first record and ignore FRecordID, while other tables
        /// look the record up by ID. A null result throws in both cases, so callers never receive
        /// null.
        /// </summary>
        public IGSPRecord GetRecord(IGSPTable ATable)
        {
            IGSPRecord Record;
            if (ATable.TableKind == TGSPTableKind.tkPropTable)
            {
                Record = ATable.GetRecords(0);
            }
            else
            {
                Record = ATable.FindByID(FRecordID);
            }
            if (Record == null)
            {
                throw new BRITETIXException(String.Format(SInvalidRecordID, FRecordID));
            }
            return Record;
        }
        public IGSPTable GetTable(IGSPModel AModel)
        {
            IGSPTable Table = BRITETIXHelper.GetCommandTable(AModel, FDatabaseName, FTableName);
            return Table;
        }

        public IGSPTableSchema GetTableSchema(IGSPModel AModel)
        {
            IGSPTableSchema TableSchema;
            int CommaStrPos, LastCommaStrPos;
            IGSPDatabase Database;

            // An empty database name selects the model's first database.
            if (this.FDatabaseName == "")
            {
                Database = AModel.GetDatabases(0);
            }
            else
            {
                Database = AModel.Find(this.FDatabaseName);
            }
            if (Database == null)
            {
                throw new BRITETIXException(String.Format(@"数据库名{0}非法", this.FDatabaseName));
            }
            // An empty table name selects the first table's schema.
            if (FTableName == "")
            {
                TableSchema = Database.Tables[0].TableSchema;
            }
            else
            {
                // A name with commas is a nested path whose first segment is the outer table and
                // whose last segment is a nested-table field in it. For example, "A,B,C" looks up
                // table "A" and field "C", and the middle segment "B" is not used.
                CommaStrPos = FTableName.IndexOf(',');
                if (CommaStrPos == -1)
                {
                    // Find is dereferenced directly, so an unknown plain table name throws a null
                    // reference error, not a BRITETIXException.
                    TableSchema = Database.Tables.Find(FTableName).TableSchema;
                }
                else
                {
                    IGSPTable NestedTable = Database.Tables.Find(FTableName.Substring(0, CommaStrPos));
                    if (NestedTable == null)
                    {
                        throw new BRITETIXException(String.Format(@"表名{0}非法", FTableName));
                    }
                    LastCommaStrPos = FTableName.LastIndexOf(',');
                    // With a single comma the first and last positions match, so "A,B" is rejected
                    // as an invalid nested name, and a nested path needs at least two commas.
                    if (LastCommaStrPos == CommaStrPos)
                    {
                        throw new BRITETIXException(String.Format(SInvalidNestedTableName, FTableName));
                    }
                    IGSPFieldSchema FieldSchema;
                    String FieldName = FTableName.Substring(LastCommaStrPos + 1);
                    // Because the field name is trimmed, "A,B, " yields an empty field name and
                    // throws.
                    FieldName = FieldName.Trim();
                    if (FieldName == "")
                    {
                        throw new BRITETIXException(String.Format(SInvalidFieldNameInTableName, FTableName, FieldName));
                    }
                    FieldSchema = NestedTable.TableSchema.FieldSchemas.Find(FieldName);
                    if (FieldSchema == null)
                    {
                        throw new BRITETIXException(String.Format(SInvalidFieldNameInTableName, FTableName, FieldName));
                    }
                    // The field must be of nested-table kind, and its nested schema becomes the
                    // result.
                    if (FieldSchema.FieldKind != TGSPFieldKind.fkNestedTable)
                    {
                        throw new BRITETIXException(String.Format(SInvalidNestedTableName, FTableName));
                    }
                    TableSchema = ((IGSPNestedTableFieldSchema)FieldSchema).NestedTableSchema;
                }
            }
            // This check catches a null schema coming from any branch above.
            if (TableSchema == null)
            {
                throw new BRITETIXException(String.Format(@"表名{0}非法", this.FTableName));
            }
            return TableSchema;
        }
        #endregion

        /// <summary>
        /// 数据库名称，为空时默认指向该模型第0个数据库
        /// </summary>
        public String DatabaseName
        {
            get { return FDatabaseName; }
            set { FDatabaseName = value; }
        }

        /// <summary>
        /// 表名称，为空时默认指向该数据库的第0个表
        /// </summary>
        public String TableName
        {
            get { return FTableName; }
            set { FTableName = value; }
        }

        /// <summary>
        /// Used only by GetRecord, and only for tables that are not property tables.
        /// </summary>
        public int RecordID
        {
            get { return FRecordID; }
            set { FRecordID = value; }
        }
    }
}
