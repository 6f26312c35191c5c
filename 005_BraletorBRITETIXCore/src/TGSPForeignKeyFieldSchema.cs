/*
 * Foreign-key field: its data type is fixed to a long integer, it counts as an index field and a
 * lookup field, and it names a master table by text. PreCompile resolves that text to
 * FMasterTableSchema and requires the master to have a primary key; Compile then records the
 * master name as a referenced table unless the master is the owning table. Assign copies the name
 * but not the resolved schema, so PreCompile has to run again on the copy. The rename hooks keep
 * the master name and this field's own name in step with renamed tables and master fields.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public class TGSPForeignKeyFieldSchema : TGSPDataFieldSchema, IGSPForeignKeyFieldSchema, IGSPFieldSchema
    {
        private bool FIsUnique = false;
        private bool FAggregate = false;
        private TGSPMasterDetailRelationship FRelationship;
        private string FIsUniqueErrMsg = string.Empty;
        private string FMasterTableName = string.Empty;
        private string FConstraintErrMsg = string.Empty;
        /// <summary>
        /// Set by PreCompile from FMasterTableName, or through MasterTableSchema, whose setter
        /// calls neither the modify check nor OnSchemaChanged.
        /// </summary>
        private TGSPTableSchema FMasterTableSchema;

        public override bool IsUnique
        {
            get
            {
                bool result = FIsUnique;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FIsUnique = value;
                TableSchema.OnSchemaChanged();
            }
        }

        public override string IsUniqueErrMsg
        {
            get
            {
                var result = FIsUniqueErrMsg;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FIsUniqueErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public TGSPTableSchema MasterTableSchema
        {
            get { return FMasterTableSchema; }
            set
            {
                FMasterTableSchema = value;
            }
        }

        public override string ConstraintErrMsg
        {
            get
            {
                var result = FConstraintErrMsg;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FConstraintErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// True when the master resolves to the owning table, as in the self-reference case of
        /// PreCompile.
        /// </summary>
        public bool IsParentKey { get { bool result = MasterTableSchema == TableSchema; return result; } }

        public string MasterTableName
        {
            get { return FMasterTableName; }
            set
            {
                TableSchema.CheckCanModify();
                FMasterTableName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public bool Aggregate
        {
            get { return FAggregate; }
            set
            {
                TableSchema.CheckCanModify();
                FAggregate = value;
                TableSchema.OnSchemaChanged();
            }
        }

        public TGSPMasterDetailRelationship Relationship
        {
            get { return FRelationship; }
            set
            {
                TableSchema.CheckCanModify();
                FRelationship = value;
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// The getter is fixed and the setter discards its value, so the dtDecimal set by the base
        /// constructor has no effect on this class.
        /// </summary>
        public override TGSPDataType DataType
        {
            get { TGSPDataType result = TGSPDataType.dtLongInt; return result; }
            set { }
        }

        public override TGSPBaseDataType BaseDataType { get { TGSPBaseDataType result = TGSPBaseDataType.bdtInteger; return result; } }


        public override bool IsIndexField { get { bool result = true; return result; } }

        /// <summary>
        /// Copies the foreign-key settings only from another foreign-key field; FMasterTableSchema
        /// is left as it was.
        /// </summary>
        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            if (ASource is TGSPForeignKeyFieldSchema)
            {
                IGSPForeignKeyFieldSchema S = (IGSPForeignKeyFieldSchema)ASource;
                FIsUnique = S.IsUnique;
                FIsUniqueErrMsg = S.IsUniqueErrMsg;
                FAggregate = S.Aggregate;
                FRelationship = S.Relationship;
                FMasterTableName = S.MasterTableName;
                FConstraintErrMsg = S.ConstraintErrMsg;
            }
        }

        /// <summary>
        /// Reads FMasterTableSchema as PreCompile left it; when it differs from the owning table,
        /// the master name is added to RefTableNames.
        /// </summary>
        public override void Compile()
        {
            base.Compile();
            if (FMasterTableSchema != TableSchema)
            {
                TableSchema.RefTableNames.Add(FMasterTableName);
            }
        }

        public TGSPForeignKeyFieldSchema(TGSPSchemaDefs AOwner) : base(AOwner)
        {
            FBaseDataType = TGSPBaseDataType.bdtInteger;
            FieldKind = TGSPFieldKind.fkForeignKey;
        }

        /// <summary>
        /// True for this class whatever LookupKind holds.
        /// </summary>
        public override bool IsLookupField()
        {
            bool result = true;
            return result; 
        }

        /// <summary>
        /// Does not call the base hook, so default, readonly and lookup text are not rewritten
        /// here. The field renames itself only when a normal data field of the master table is
        /// renamed and the names match ignoring case; master field "CustID" renamed to "CustomerID"
        /// renames a foreign key named "custid" to "CustomerID".
        /// </summary>
        internal override void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            if (ASourceField.FieldKind == TGSPFieldKind.fkNormalData)
                if (MasterTableSchema == ASourceField.TableSchema)
                {
                    if (this.FieldName.ToLower().Equals(ASourceField.FieldName.ToLower()))
                    {
                        Rename(ANewFieldName);
                        return;
                    }
                }
        }

        /// <summary>
        /// When the master table is the renamed one, the new name is stored; a master in another
        /// database gets the name merged with that database's name by MergeTableName.
        /// </summary>
        internal override void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            base.OnRenameTable(ASourceTable, ANewFullName);
            if (FMasterTableSchema == ASourceTable)
            {
                if (ASourceTable.Database != TableSchema.Database)
                {
                    FMasterTableName = BRITETIXHelper.MergeTableName(ASourceTable.Database.Name, ANewFullName);
                }
                else
                {
                    FMasterTableName = ANewFullName;
                }
            }
        }

        /// <summary>
        /// With AIgnoreForeignKey set, only the base pre-compile runs and FMasterTableSchema keeps
        /// its previous value.
        /// </summary>
        public override void PreCompile(bool AIgnoreForeignKey)
        {
            base.PreCompile(AIgnoreForeignKey);
            if (AIgnoreForeignKey)
            {
                return;
            }

            if (string.IsNullOrEmpty(FMasterTableName.Trim()))
            {
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("主表名不能为空", FieldName),
                this, 8031, null);
            }
            // A name without a dot is looked up with an empty database name.
            int i = FMasterTableName.IndexOf('.');
            if (i == -1)
            {
                this.FMasterTableSchema = TableSchema.OwnerIntf.QueryTableSchema("", FMasterTableName) as 
                    TGSPTableSchema;
            }
            else
            {
                // A dotted name is split into parts; the first part is taken as a database name
                // only when OwnerIntf accepts it, and is then removed. One part left names a
                // table, two parts (table and field) are accepted only as a self-reference, and
                // any other count leaves no master.
                var Names = TableSchema.CreateRefNameList(FMasterTableName);
                string dbName;
                if (!TableSchema.OwnerIntf.IsValidDatabaseName(Names[0]))
                    dbName = "";
                else
                {
                    dbName = Names[0];
                    Names.RemoveAt(0);
                }
                if (Names.Count == 1)
                {
                    this.FMasterTableSchema = TableSchema.OwnerIntf.QueryTableSchema(dbName, Names[0]) 
                        as TGSPTableSchema;
                }
                else if (Names.Count == 2)
                {
                    var table = TableSchema.OwnerIntf.QueryTableSchema(dbName, Names[0]) as
                        TGSPTableSchema;
                    if (table != null)
                    {
                        // Two parts resolve only when this schema is the nested table of a field
                        // of the named table and the second part equals that field's name or alias
                        // ignoring case; "Orders.Lines" inside the nested table of field Lines in
                        // Orders makes this table its own master.
                        if (TableSchema.OwnerFieldSchema != null)
                        {
                            if (TableSchema.OwnerFieldSchema.TableSchema == table)
                            {
                                // 自引用，主表是自已
                                if (TableSchema.OwnerFieldSchema.FieldName.ToLower().Equals(
                                    Names[1].ToLower()) ||
                                    TableSchema.OwnerFieldSchema.AliasName.ToLower().Equals(
                                        Names[1].ToLower()))
                                    this.FMasterTableSchema = TableSchema;
                                else
                                    this.FMasterTableSchema = null;
                            }
                            else
                                this.FMasterTableSchema = null;
                        }
                        else
                            this.FMasterTableSchema = null;
                    }
                    else
                    {
                        this.FMasterTableSchema = null;
                    }
                }
                else
                {
                    this.FMasterTableSchema = null;
                }
            }
            // An unresolved name is error 8032, and a master without a primary key is error 8033.
            if (FMasterTableSchema == null)
            {
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("主表名[{0}]非法", FMasterTableName), 
                    this, 8032, null);
            }
            if (this.FMasterTableSchema.GetPrimaryKeyFieldSchema() == null)
            {
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("表[{0}]没有主键，不能定义为主表", FMasterTableName), 
                    this, 8033, null);
            }
        }

        /// <summary>
        /// Exposes the same schema through the interface type.
        /// </summary>
        IGSPTableSchema IGSPForeignKeyFieldSchema.MasterTableSchema { get { return MasterTableSchema; } }

    }
}
