/*
 * Declares a table's schema: names and catalog, table kind, the primary key, field schemas, and
 * macro and constant definitions. It also holds per-operation rule sets, event containers and
 * master-detail relations, and offers expression checks. It links back to its IGSPModel and its
 * IGSPTable.
 */
namespace Braletor.BRITETIX.Core
{
    using System;

    public interface IGSPTableSchema
    {
        /// <summary>
        /// The primary key appears twice, as this index and as the PrimaryKey string below.
        /// </summary>
        int PrimaryKeyFieldIndex { get; }
        IGSPForeignKeyFieldSchemaList DirectDetailTableForeignKeys { get; }
        //属性
        IGSPModel Model { get; }
        TGSPTableKind TableKind { get; }
        string NameSpace { get; set; }
        string Name { get; set; }
        string AliasName { get; set; }
        string FullName { get; set; }
        string FullAliasName { get; set; }
        string DisplayName { get; set; }
        string Catalog { get; set; }
        string Remark { get; set; }
        string ExtData { get; set; }
        IGSPExtPropDefs ExtPropDefs { get; }
        bool CommandEnable { get; set; }
        bool ApplyUpdateEnabled { get; set; }
        bool RowRefEnable { get; set; }
        string PrimaryKey { get; }
        IGSPFieldSchemas FieldSchemas { get; }
        IGSPCustomMacroDefs CustomMacroDefs { get; }
        IGSPKeyValueMacroDef KeyValueMacroDef { get; }
        IGSPConstDefs ConstDefs { get; }
        /// <summary>
        /// Separate rule sets for insert, delete, move and modify, with readonly rules under their
        /// own type.
        /// </summary>
        IGSPRuleDefs InsertRuleDefs { get; }
        IGSPRuleDefs DeleteRuleDefs { get; }
        IGSPRuleDefs MoveRuleDefs { get; }
        IGSPRuleDefs ModifyRuleDefs { get; }
        IGSPReadonlyRuleDefs ReadonlyRuleDefs { get; }
        int PrimaryKeyMinVal { get; set; }
        string KeyValueMacroFriendTableNames { get; set; }
        IGSPRecordEventContainer RecordEventContainer { get; }
        IGSPFieldEventContainer FieldEventContainer { get; }
        IGSPTableSchema[] MasterTableSchemas { get; }
        IGSPFieldSchema OwnerFieldSchema { get; }
        IGSPTable Table { get; }
        object Tag { get; set; }
        // 方法
        void Assign(IGSPTableSchema ASource);
        void Clear();
        /// <summary>
        /// All three master/detail checks take a table name string, as does FindForeignKey.
        /// </summary>
        Boolean IsMasterTable(String AMasterTableName);
        bool IsDirectMasterTable(string AMasterTableName);
        Boolean IsDirectDetailTable(String ADetailTableName);
        IGSPForeignKeyFieldSchema FindForeignKey(String AMasterTableName);
        void Rename(String ANewFullName);
        IGSPFieldSchema FindFieldSchema(String AFieldName);
        /// <summary>
        /// CheckExpr takes an expression and a required result type, while AnalyzeDataType returns
        /// a type for an expression.
        /// </summary>
        Boolean CheckExpr(String AExpr, TGSPDataType AResultDataType);
        TGSPDataType AnalyzeDataType(String AExpr);
    }
}
