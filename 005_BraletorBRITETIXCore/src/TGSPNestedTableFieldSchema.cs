/*
 * A field whose value is a whole table. The constructor builds a nested table schema owned by this
 * field, and the field then serves as that schema's owner by forwarding database, model, table,
 * database-name and variable-register queries to the owner of its own table. Lifecycle calls such
 * as PreCompile, Compile, InitFieldClassInfo, SetMode, the origin-name marks and the rename
 * handlers run on the field first and are then passed on to the nested schema, so the inner table
 * stays in step with the outer one.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// TGSPNestedTableFieldSchema 嵌套表字段结构定义对象，嵌套表依赖数据集
    /// </summary>
    public class TGSPNestedTableFieldSchema : TGSPFieldSchema,IGSPNestedTableFieldSchema, IGSPTableSchemaOwner
    {
        private TGSPTableSchema FNestedTableSchema;
        /// <summary>
        /// 获取嵌套表结构定义对象
        /// </summary>
        public override TGSPTableSchema NestedTableSchema
        {
            get { return FNestedTableSchema; }
        }

        IGSPTableSchema IGSPNestedTableFieldSchema.NestedTableSchema
        {
            get { return FNestedTableSchema; }
        }

        /// <summary>
        /// The type is fixed: the getter always answers dtTable, and the setter only asserts that
        /// dtTable was passed and stores nothing.
        /// </summary>
        public override TGSPDataType DataType
        {
            get { return TGSPDataType.dtTable; }
            set
            {
                BRITETIXDebug.Assert(value == TGSPDataType.dtTable);
            }
        }

        public override TGSPBaseDataType BaseDataType
        {
            get { return TGSPBaseDataType.bdtTable; }
        }

        public TGSPNestedTableFieldSchema(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
            // This private field is assigned only here, so every forwarding call below can use the
            // nested schema without a null check.
            FNestedTableSchema = new TGSPNestedTableSchema(this);
            FDataType = TGSPDataType.dtTable;
            FBaseDataType = TGSPBaseDataType.bdtTable;
            FieldKind = TGSPFieldKind.fkNestedTable;
        }

        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            // Only another nested table field carries a nested schema, so a source of any other
            // kind copies just the base settings.
            if (ASource is TGSPNestedTableFieldSchema)
                FNestedTableSchema.Assign(((TGSPNestedTableFieldSchema)ASource).NestedTableSchema);
        }

        public override void BuildCalcFieldSchemaGraph(TGSPCalcFieldSchemaGraph AGraph)
        {
            BRITETIXDebug.Assert(FNestedTableSchema != null);
            // Only the nested schema's fields are added to the graph; the base class
            // implementation is not called.
            FNestedTableSchema.BuildCalcFieldSchemaGraph(AGraph);
        }

        public override void Compile()
        {
            base.Compile();

            // Looks up a table by the field name, and then by the alias when one is set; a match
            // raises 8034 or 8035 before the nested schema is compiled.
            if (QueryTableSchema("", FieldName) != null)
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("嵌套表字段名[{0}]和表名冲突",
                    FieldName), this, 8034);

            if (!string.IsNullOrEmpty(AliasName) &&
                QueryTableSchema("", AliasName) != null)
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("嵌套表字段别名[{0}]和表名冲突",
                    AliasName), this, 8035);

            FNestedTableSchema.Compile();
        }

        /// <summary>
        /// 函数获取嵌套表结构的运行模式
        /// </summary>
        protected TGSPMode GetMode()
        {
            return FNestedTableSchema.Mode;
        }

        /// <summary>
        /// 内部使用，初始化字段类信息
        /// </summary>
        internal override void InitFieldClassInfo()
        {
            base.InitFieldClassInfo();
            FNestedTableSchema.InitFieldClassInfo();
        }

        /// <summary>
        /// 实现IGSPTableSchemaOwner的属性，返回所属表结构的数据库
        /// </summary>
        public TGSPDatabase Database
        {
            get { return TableSchema.Database; }
        }

        /// <summary>
        /// 实现IGSPTableSchemaOwner的属性，返回所属表结构的模型
        /// </summary>
        public TGSPModel Model
        {
            // Casts the owner's model to the concrete class; a model of another class would throw
            // InvalidCastException here, unlike the 'as' casts in the query methods.
            get { return (TGSPModel)TableSchema.OwnerIntf.Model; }
        }

        /// <summary>
        /// 判断是否为所属表结构自身的数据库
        /// </summary>
        public bool IsSelfDatabase(String ADatabaseName)
        {
            return TableSchema.OwnerIntf.IsSelfDatabase(ADatabaseName);
        }

        /// <summary>
        /// 判断名称是否为本字段的字段名或别名
        /// </summary>
        public bool IsSelfName(String AName)
        {
            // A null or empty name counts as a match. Otherwise both comparisons ignore case; for
            // field name 'Items' with alias 'Lines', both 'items' and 'LINES' return true.
            if (String.IsNullOrEmpty(AName))
            {
                return true;
            }
            return AName.ToLower().Equals(FieldName.ToLower()) ||
                !String.IsNullOrEmpty(AliasName) && AName.ToLower().Equals(AliasName.ToLower());
        }

        /// <summary>
        /// 判断数据库名称是否有效
        /// </summary>
        public bool IsValidDatabaseName(String ADatabaseName)
        {
            return TableSchema.OwnerIntf.IsValidDatabaseName(ADatabaseName);
        }

        internal override void MarkOriginFieldName()
        {
            base.MarkOriginFieldName();
            FNestedTableSchema.MarkOriginFieldName();
        }

        internal override void ClearOriginFieldName()
        {
            base.ClearOriginFieldName();
            FNestedTableSchema.ClearOriginFieldName();
        }

        internal override void OnRenameField(TGSPFieldSchema ASourceField,
            string ANewFieldName)
        {
            base.OnRenameField(ASourceField, ANewFieldName);
            FNestedTableSchema.OnRenameField(ASourceField, ANewFieldName);
        }

        internal override void OnRenameTable(TGSPTableSchema ASourceTable,
            string ANewFullName)
        {
            base.OnRenameTable(ASourceTable, ANewFullName);
            FNestedTableSchema.OnRenameTable(ASourceTable, ANewFullName);
        }

        public override void PreCompile(bool AIgnoreForeignKey)
        {
            base.PreCompile(AIgnoreForeignKey);
            FNestedTableSchema.PreCompile(AIgnoreForeignKey);
        }

        /// <summary>
        /// 实现IGSPTableSchemaOwner的函数，查找表结构
        /// </summary>
        public TGSPTableSchema QueryTableSchema(string ADatabaseName, string ATableName)
        {
            // Returns null when the owner's result is not a TGSPTableSchema, because of the 'as'
            // cast.
            return TableSchema.OwnerIntf.QueryTableSchema(ADatabaseName, ATableName) as TGSPTableSchema;
        }

        /// <summary>
        /// 实现IGSPTableSchemaOwner的函数，查找数据库
        /// </summary>
        public TGSPDatabase QueryDatabase(String ADatabaseName)
        {
            return TableSchema.OwnerIntf.QueryDatabase(ADatabaseName) as TGSPDatabase;
        }

        /// <summary>
        /// 修改运行模式
        /// </summary>
        internal override void SetMode(TGSPMode AValue)
        {
            base.SetMode(AValue);
            // Setting the nested schema's Mode keeps the inner table in the same run mode as this
            // field; GetMode reads it back from there.
            FNestedTableSchema.Mode = AValue;
        }

        /// <summary>
        /// 实现IGSPTableSchemaOwner的函数，返回变量注册器
        /// </summary>
        public TGSPVariableRegister VariableRegister()
        {
            return TableSchema.OwnerIntf.VariableRegister() as TGSPVariableRegister;
        }

        public override bool CanModify()
        {
            // Always false for this field kind, whatever state the table is in.
            return false;
        }

        /// <summary>
        /// The explicit interface members below return the typed public members under their
        /// interface types, so both paths share one implementation.
        /// </summary>
        IGSPDatabase IGSPTableSchemaOwner.Database
        {
            get { return Database; }
        }

        IGSPModel IGSPTableSchemaOwner.Model
        {
            get { return Model; }
        }

        IGSPDatabase IGSPTableSchemaOwner.QueryDatabase(string ADatabaseName)
        {
            return QueryDatabase(ADatabaseName);
        }

        IGSPTableSchema IGSPTableSchemaOwner.QueryTableSchema(string ADatabaseName, string ATableName)
        {
            return QueryTableSchema(ADatabaseName, ATableName);
        }

        IGSPVariableRegister IGSPTableSchemaOwner.VariableRegister()
        {
            return VariableRegister();
        }
    }
}
