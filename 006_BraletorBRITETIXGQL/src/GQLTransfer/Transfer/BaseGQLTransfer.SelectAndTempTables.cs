/*
 * Builds SELECT SQL from the parts of a GQL select and describes its output columns as a temporary
 * result table; it also holds smaller helpers around that work. GenerateSelectSQL first compiles
 * WHERE, HAVING, GROUP BY and ORDER BY into compile-info objects that share one context
 * (FBizModel, ModelScriptsCenter, Params, TempTables, the join map and map infos). It hands them
 * to DoGenerateSelectSQL, then builds the result table's schema between gmDesign and gmRuntime and
 * may register it in TempTables. GenerateSelectSQL_AssignVars follows the same compile step for
 * variable-assigning selects but builds no result table. The other helpers expand "*" selectors,
 * list or edit the TempTables, FuncTables and ViewTables hashtables, rebuild a table schema from
 * field definitions, and replace declared parameters with their defaults.
 */
using Braletor.GEP.Core;
using Braletor.Common;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Var;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.Graph;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
    /// <summary>
    /// GQL语句转换为IGSPTable基类
    /// </summary>
    public abstract partial class BaseGQLTransfer : IGQLTransfer, IDisposable
    {
        /// <summary>
        /// 返回SELECT语句
        /// </summary>
        /// <param name="ADistinct">是否去重</param>
        /// <param name="AFieldInfos">账表字段列表</param>
        /// <param name="AFromTable">指定账表对象</param>
        /// <param name="AIsFuncResultTable">是否函数</param>
        /// <param name="AFromSelect">From指定的子查询代码</param>
        /// <param name="ATableName">要生成的From部分的表名</param>
        /// <param name="AAliasName">账表的别名</param>
        /// <param name="AJoinTableMap">Jion的账表映射</param>
        /// <param name="AJoinCompileInfos">Join信息</param>
        /// <param name="ATempTableName">临时账表名</param>
        /// <param name="AGroupByInfos">分组信息</param>
        /// <param name="AOrderByInfos">排序信息</param>
        /// <param name="AWhere">Where信息</param>
        /// <param name="AHaving">Having信息</param>
        /// <param name="AIsSubSelect">是否子查询</param>
        /// <param name="ASubSelectAliasName">子查询别名</param>
        /// <param name="ASender">发起对象</param>
        /// <param name="AMapInfos">Map字段信息</param>
        /// <param name="AIndentCount">缩进层次</param>
        private string GenerateSelectSQL(bool ADistinct, string ATop, TGQLSelectFields AFieldInfos, IGSPTable AFromTable,
            bool AIsFuncResultTable, out IGSPTable AResultTable, string AFromSelect, string ATableName, string AAliasName,
            GQLTableRelationMap AJoinTableMap, GQLJoinCompileInfos AJoinCompileInfos, string ATempTableName,
            TGQLExprStatements AGroupByInfos, TGQLOrderBys AOrderByInfos, TGQLExprStatement AWhere,
            TGQLExprStatement AHaving, bool AIsSubSelect, string ASubSelectAliasName, TGQLSelectBlock ASender, 
            TGQLMapInfos AMapInfos, int AIndentCount)
        {
            //处理SELECT字段>
            string result = string.Empty;
            // oSelectFieldInfos starts null and is filled through ref by ExpandFieldInfos;
            // oSubSelectFields gathers the output columns that the loop below turns into
            // result-table fields.
            GQLSelectFieldInfos oSelectFieldInfos = null;
            List<GQLSubSelectField> oSubSelectFields = new List<GQLSubSelectField>();
            // Must run before the schema loop, because it supplies the select-field infos, the
            // sub-select field list and the origin table (oOriginTable) that the later steps read.
            ExpandFieldInfos(AMapInfos, ATableName, AAliasName, AJoinTableMap, AFieldInfos, AFromTable, ref oSelectFieldInfos, ref oSubSelectFields, out IGSPTable oOriginTable);
            // WHERE is compiled as a boolean expression only when its text is non-empty, otherwise
            // null is passed on; AWhere itself must be non-null because its Expression is read
            // either way.
            GQLExprCompileInfo oWhereInfos = !string.IsNullOrEmpty(AWhere.Expression) ?
                new GQLExprCompileInfo(AWhere.Expression, GQLReturnType.rtBoolean, FBizModel, ModelScriptsCenter, ATableName, ATableName, AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AWhere, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode) : null;

            // HAVING follows the same rule as WHERE: compiled as boolean when non-empty, null
            // otherwise.
            GQLExprCompileInfo oHavingInfos = !string.IsNullOrEmpty(AHaving.Expression) ?
                new GQLExprCompileInfo(AHaving.Expression, GQLReturnType.rtBoolean, FBizModel, ModelScriptsCenter, ATableName, ATableName, AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AHaving, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode) : null;

            // GROUP BY is built as GQLGroupByCompileInfos but held through the base type
            // GQLExprCompileInfos; with zero items it stays null.
            GQLExprCompileInfos oGroupByInfos = AGroupByInfos.Count > 0 ? new GQLGroupByCompileInfos(AGroupByInfos, FBizModel, ModelScriptsCenter, ATableName, ATableName, AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AGroupByInfos, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode) : null;

            // ORDER BY is compiled only when at least one item exists, otherwise null.
            GQLOrderByCompileInfos oOrderByInfos = AOrderByInfos.Count > 0 ? new GQLOrderByCompileInfos(AOrderByInfos, FBizModel, ModelScriptsCenter, ATableName, ATableName, AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AOrderByInfos, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode) : null;

            bool bExecDelaySQL = false;
            // Passes the select-field infos and null for assign-var infos;
            // GenerateSelectSQL_AssignVars does the reverse, so each call to DoGenerateSelectSQL
            // gets exactly one of the two.
            result = DoGenerateSelectSQL(ADistinct, ATop, ATableName, AAliasName, AFromTable, AIsFuncResultTable, AFromSelect, AJoinTableMap, AJoinCompileInfos, oWhereInfos,
                oHavingInfos, FBizModel, oSelectFieldInfos, null, ATempTableName, oGroupByInfos, oOrderByInfos, AMapInfos, AIndentCount, out bExecDelaySQL);

            //生成输出账表结构
            if (AIsSubSelect)
            {
                // GetOffset runs before the alias check, so it is called even when the check below
                // then throws.
                ASender.GetOffset(AMapInfos, "");
                // A sub-select without an alias ends generation with a GQLTransferException, code
                // 1.
                if (string.IsNullOrEmpty(ASubSelectAliasName))
                    throw new GQLTransferException("子查询必须指定别名", 1);
                AResultTable = BRITETIXEngine.Instance().CreateTempTable(ASubSelectAliasName, null, null);   //主要用于执行时防止账表同名
            }
            else
            {
                // A top-level select gets a temp table with an empty name; only sub-selects are
                // named after their alias.
                AResultTable = BRITETIXEngine.Instance().CreateTempTable("", null, null);
            }
            // Schema edits are made only while the table is in gmDesign; it is switched back to
            // gmRuntime once all fields exist, the same pattern UpdateTable uses.
            AResultTable.Mode = TGSPMode.gmDesign;

            // The origin table's full name is stored as the "_OriginTableName" ext prop only for a
            // normal table; the per-field "_OriginFieldExpr" below uses the same condition.
            if (oOriginTable != null && oOriginTable.TableKind == TGSPTableKind.tkNormalTable)
            {
                IGSPExtPropDef oOriginTableNameExtProp = AResultTable.TableSchema.ExtPropDefs.Add();
                oOriginTableNameExtProp.Code = "_OriginTableName";
                oOriginTableNameExtProp.Value = oOriginTable.FullName;
            }

            // Tracks names already created so each output column appears once; List.Contains
            // compares exactly, so "Amount" and "amount" would both be created.
            List<string> sCreatedFieldNames = new List<string>();
            foreach (GQLSubSelectField oSubSelectField in oSubSelectFields)
            {
                string sFieldName;
                // The column name comes from the field's schema when one exists, otherwise from
                // the sub-select field's own FieldName.
                if (oSubSelectField.FieldSchema != null)
                {
                    sFieldName = oSubSelectField.FieldSchema.FieldName;
                }
                else
                {
                    sFieldName = oSubSelectField.FieldName;
                }
                // The first field with a given name wins; later duplicates are skipped entirely,
                // including their schema and origin expression.
                if (!sCreatedFieldNames.Contains(sFieldName))
                {
                    sCreatedFieldNames.Add(sFieldName);
                    // Every output column is added as fkNormalData, whatever kind the source field
                    // had.
                    IGSPFieldSchema oNewFieldSchema = AResultTable.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    if (oSubSelectField.FieldSchema != null)
                    {
                        // A wrapped schema is unwrapped so Assign receives its InnerObject rather
                        // than the wrapper.
                        if (oSubSelectField.FieldSchema is BRITETIXFieldSchemaWrapper)
                        {
                            oNewFieldSchema.Assign(((BRITETIXFieldSchemaWrapper)oSubSelectField.FieldSchema).InnerObject);
                        }
                        else
                        {
                            oNewFieldSchema.Assign(oSubSelectField.FieldSchema);
                        }
                        // Lookup settings survive only for lkNone or lkTable; any other lookup
                        // kind is reset to lkNone and all its lookup strings are emptied.
                        if (oNewFieldSchema.LookupKind != TGSPLookupKind.lkNone && oNewFieldSchema.LookupKind != TGSPLookupKind.lkTable)
                        {
                            oNewFieldSchema.LookupKind = TGSPLookupKind.lkNone;
                            oNewFieldSchema.LookupSQL = "";
                            oNewFieldSchema.LookupTableName = "";
                            oNewFieldSchema.LookupDescription = "";
                            oNewFieldSchema.LookupResult = "";
                            oNewFieldSchema.LookupCondition = "";
                            oNewFieldSchema.LookupNullStr = "";
                        }
                    }
                    else
                    {
                        // Without a source schema only the name and data type are set, leaving
                        // every other schema property at its default.
                        oNewFieldSchema.FieldName = oSubSelectField.FieldName;
                        oNewFieldSchema.DataType = oSubSelectField.DataType;
                    }
                    if (oOriginTable != null && oOriginTable.TableKind == TGSPTableKind.tkNormalTable)
                    {
                        // Records the sub-select field's Expr on the new column so the output
                        // column can be traced back to its source expression.
                        TransferUtils.AddExtPropDef(oNewFieldSchema.ExtPropDefs, "_OriginFieldExpr", oSubSelectField.Expr);
                    }
                }
            }
            AResultTable.Mode = TGSPMode.gmRuntime;

            // The result table is registered under ATempTableName only when a name was given;
            // otherwise it is returned just through AResultTable.
            if (!string.IsNullOrEmpty(ATempTableName))
                DoAddTempTable(ATempTableName, AResultTable, true);
            return result;
        }

        /// <summary>
        /// 返回最终生成的SELECT语句，用于对账表进行分页处理时。
        /// </summary>
        /// <param name="ADistinct">是否去重</param>
        /// <param name="AAssignVarInfos">赋值字段列表</param>
        /// <param name="ATableName">要生成的From部分的表名</param>
        /// <param name="AAliasName">账表的别名</param>
        /// <param name="AGroupByInfos">分组的表达式信息列表</param>
        /// <param name="AOrderByInfos">排序的表达式信息列表</param>
        /// <param name="AFromTable">TableName的账表对象</param>
        /// <param name="AIsFuncResultTable">是否函数</param>
        /// <param name="AFromSelect">From指定的子查询代码</param>
        /// <param name="AWhereInfo">Where信息</param>
        /// <param name="AHavingInfo">Having信息</param>
        /// <param name="AJoinTableMap">Jion的账表映射</param>
        /// <param name="AJoinCompileInfos">Join信息</param>
        /// <param name="AMapInfos">Map字段信息</param>
        /// <param name="ASender">发起对象</param>
        /// <param name="AIndentCount">缩进层次</param>
        private string GenerateSelectSQL_AssignVars(bool ADistinct, string ATop, TGQLAssignVarStatements AAssignVarInfos, IGSPTable AFromTable, bool AIsFuncResultTable, string AFromSelect,
            string ATableName, string AAliasName, GQLTableRelationMap AJoinTableMap, GQLJoinCompileInfos AJoinCompileInfos,
            TGQLExprStatements AGroupByInfos, TGQLOrderBys AOrderByInfos, TGQLExprStatement AWhereInfo,
            TGQLExprStatement AHavingInfo, TGQLSelectBlock ASender, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // All compile infos start null; the parts below fill only those that have content,
            // except the assign-var infos, which are always built.
            GQLExprCompileInfo oWhereCompileInfos = null;
            GQLExprCompileInfo oHavingCompileInfos = null;
            GQLAssignVarCompileInfos oAssignVarCompileInfos = null;
            GQLExprCompileInfos oGroupByCompileInfos = null;
            GQLOrderByCompileInfos oOrderByCompileInfos = null;

            if (!string.IsNullOrEmpty(AWhereInfo.Expression))
            {
                oWhereCompileInfos = new GQLExprCompileInfo(AWhereInfo.Expression, GQLReturnType.rtBoolean, FBizModel,
                ModelScriptsCenter, ATableName, ATableName, AFromTable, AFromTable,  Params, TempTables, AJoinTableMap, 0, AWhereInfo, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
            }
            if (!string.IsNullOrEmpty(AHavingInfo.Expression))
            {
                oHavingCompileInfos = new GQLExprCompileInfo(AHavingInfo.Expression, GQLReturnType.rtBoolean, FBizModel,
                ModelScriptsCenter, ATableName, ATableName, AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AHavingInfo, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
            }
            // Assign-var statements are compiled unconditionally, even when the list is empty.
            oAssignVarCompileInfos = new GQLAssignVarCompileInfos(AAssignVarInfos, FBizModel, ModelScriptsCenter, ATableName, ATableName,
                                        AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AAssignVarInfos, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);

            if (AGroupByInfos.Count > 0) oGroupByCompileInfos = new GQLGroupByCompileInfos(AGroupByInfos, FBizModel, ModelScriptsCenter, ATableName, ATableName,
                                                                    AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AGroupByInfos, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);

            if (AOrderByInfos.Count > 0) oOrderByCompileInfos = new GQLOrderByCompileInfos(AOrderByInfos, FBizModel, ModelScriptsCenter, ATableName, ATableName,
                                                                    AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0, AOrderByInfos, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);

            bool bExecDelaySQL = false;
            // Passes null select-field infos and an empty temp table name, so this path returns
            // SQL only and never creates or registers a result table.
            string result = DoGenerateSelectSQL(ADistinct, ATop, ATableName, AAliasName, AFromTable, AIsFuncResultTable, AFromSelect, AJoinTableMap, AJoinCompileInfos, oWhereCompileInfos,
                oHavingCompileInfos, FBizModel, null, oAssignVarCompileInfos, "", oGroupByCompileInfos,
                oOrderByCompileInfos, AMapInfos, AIndentCount, out bExecDelaySQL);
            return result;
        }

        /// <summary>
        /// 处理*ALL的情况，并记录生成的结果账表信息
        /// </summary>
        private void ExpandFieldInfos(IGSPTable AFromTable, GQLSelectFieldInfos ASelectFieldInfos)
        {
            //查找出在FieldInfos中引用AForeignKeyFieldName*的字段列表
            List<IGSPFieldSchema> oUnDeleteFieldNames = new List<IGSPFieldSchema>();
            // Collects the names that a "*" entry lists; source fields whose names appear here are
            // left out of the expansion.
            List<string> FMatchAllFieldNames = new List<string>();
            List<string> oExistFieldNames = new List<string>();
            // Walks backwards so that Delete(i) on a wildcard entry does not shift the entries not
            // yet visited.
            for (int i = ASelectFieldInfos.Count - 1; i >= 0; i--)
            {
                // For a "*" entry, each source field that is neither in the extracted name list
                // (case-insensitive) nor already selected is queued. Example: with source fields
                // A, B, C, an extracted list holding B and no explicit selects, A and C are
                // queued.
                if (ASelectFieldInfos[i].FieldName.StartsWith("*"))
                {
                    BRITETIXHelper.ExtractMatchAllFieldNames(ASelectFieldInfos[i].FieldName, FMatchAllFieldNames);
                    for (int j = 0; j <= AFromTable.TableSchema.FieldSchemas.Count - 1; j++)
                    {
                        var oFieldSchema = AFromTable.TableSchema.FieldSchemas[j];
                        if (FMatchAllFieldNames.FindIndex(t => string.Compare(t, oFieldSchema.FieldName, true) == 0) == -1 && ASelectFieldInfos.IndexOf(oFieldSchema.FieldName) == -1)
                        {
                            oUnDeleteFieldNames.Add(oFieldSchema);
                        }
                    }
                    // The wildcard entry itself is removed; the queued fields take its place at
                    // the end of the list.
                    ASelectFieldInfos.Delete(i);
                }
                else
                {
                    // Explicit entries record their lowercased name for the duplicate check and
                    // take their data type from the matching source field when one exists.
                    oExistFieldNames.Add(ASelectFieldInfos[i].FieldName.ToLower());
                    var fieldSchema = AFromTable.TableSchema.FieldSchemas.Find(ASelectFieldInfos[i].FieldName);
                    if (fieldSchema != null)
                    {
                        ASelectFieldInfos[i].DataType = (GEPDataType)BRITETIXHelper.TransDataType(fieldSchema.DataType);
                    }
                }
            }

            // Queued fields are appended after every explicit entry; the lowercase check keeps a
            // field queued by two wildcards, or already selected in another case, from being added
            // twice.
            for (int i = 0; i < oUnDeleteFieldNames.Count; i++)
            {
                if (!oExistFieldNames.Contains(oUnDeleteFieldNames[i].FieldName.ToLower()))
                {
                    ASelectFieldInfos.Add("", oUnDeleteFieldNames[i].FieldName, "", (GEPDataType)BRITETIXHelper.TransDataType(oUnDeleteFieldNames[i].DataType), false);
                    oExistFieldNames.Add(oUnDeleteFieldNames[i].FieldName.ToLower());
                }
            }
        }

        /// <summary>
        /// 从文件读取GQL生成SQL
        /// </summary>
        /// <param name="AFileName">文件名</param>
        protected string GenerateSQLFromFile(string AFileName)
        {
            string result;
            // The file's directory is passed as the second argument of GenerateSQL, with no query
            // params and 0 as the last argument; ReadAllText throws if the file cannot be read.
            FileInfo oFileName = new FileInfo(AFileName);
            string GQL = System.IO.File.ReadAllText(AFileName);
            result = GenerateSQL(GQL, oFileName.DirectoryName, (IEnumerable<GQLQueryParam>)null, 0);
            return result;
        }

        /// <summary>
        /// 从TGQLSelectStatement生成GSPTable
        /// </summary>
        public IGSPTable GenerateTableFromSelectStatament(TGQLSelectStatement ASelectStatement)
        {
            IGSPTable result = null;
            // Runs the statement through DoHandleSelectStatement with no sender, no temp table
            // name and indent 0, and returns the table it reports through its out parameter.
            this.DoHandleSelectStatement(ASelectStatement, null, out result, false, "", null, 0);
            return result;
        }

        /// <summary>
        /// 返回使用到的函数列表
        /// </summary>
        /// <param name="AFuncNames">返回函数名列表</param>
        /// <param name="ATables">返回账表列表</param>
        protected void GetFuncTables(List<string> AFuncNames, List<IGSPTable> ATables)
        {
            // Both lists are cleared first, so their old contents are replaced; afterwards
            // AFuncNames[i] names ATables[i], and a value that is not an IGSPTable is added as
            // null.
            AFuncNames.Clear();
            ATables.Clear();
            // Hashtable enumeration order is not defined, so the order of the returned names
            // cannot be relied on.
            foreach (string item in FuncTables.Keys)
            {
                AFuncNames.Add(item);
                ATables.Add(FuncTables[item] as IGSPTable);
            }
        }

        /// <summary>
        /// 返回使用到的临时账表
        /// </summary>
        public List<string> GetTempTables()
        {
            // Returns a new list of the keys, each converted with ToString; changing it does not
            // change TempTables.
            List<string> result = new List<string>();
            foreach (Object oTableName in TempTables.Keys)
            {
                result.Add(oTableName.ToString());
            }
            return result;
        }

        /// <summary>
        /// 返回使用到的参照账表
        /// </summary>
        /// <param name="AViewNames">账表名</param>
        /// <param name="ATables">账表</param>
        protected void GetViewTables(List<string> AViewNames, List<IGSPTable> ATables)
        {
            // Same pairing as GetFuncTables: the lists are cleared, then AViewNames[i] names
            // ATables[i], with null for any non-IGSPTable value.
            AViewNames.Clear();
            ATables.Clear();
            foreach (Object oTableName in ViewTables.Keys)
            {
                AViewNames.Add(oTableName.ToString());
                ATables.Add(ViewTables[oTableName] as IGSPTable);
            }
        }

        /// <summary>
        /// 账表是否为表变量
        /// </summary>
        /// <param name="ATableName">账表名</param>
        /// <returns>表变量</returns>
        protected bool IsTableVar(string ATableName)
        {
            // Only the first character is checked; an empty string throws IndexOutOfRangeException
            // and null throws NullReferenceException.
            return ATableName[0] == '@';
        }

        /// <summary>
        /// 从查询使用的临时账表集合中删除指定账表对象
        /// </summary>
        /// <param name="ATableName">账表名</param>
        protected void RemoveFromTempTables(string ATableName)
        {
            // Hashtable.Remove does nothing when the name is not present.
            TempTables.Remove(ATableName);
        }

        /// <summary>
        /// 根据指定字段列表更新账表对象
        /// </summary>
        /// <param name="ATable">账表</param>
        /// <param name="AFieldDefs">账表字段</param>
        protected static void UpdateTable(IGSPTable ATable, TGQLFieldDefs AFieldDefs)
        {
            //添加字段信息
            ATable.Mode = TGSPMode.gmDesign;
            // The field kind is chosen per definition: PrimaryKey gives fkPrimaryKey; a
            // MasterTableName equal to this table's own name (ignoring case) gives fkForeignKey;
            // anything else gives fkNormalData.
            IGSPFieldSchema oFieldSchema;
            for (int i = 0; i < AFieldDefs.Count; i++)
            {
                if (AFieldDefs[i].PrimaryKey)
                {
                    oFieldSchema = ATable.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkPrimaryKey);
                }
                else if (!string.IsNullOrEmpty(AFieldDefs[i].MasterTableName) && string.Equals(AFieldDefs[i].MasterTableName, ATable.Name, StringComparison.OrdinalIgnoreCase))
                {
                    oFieldSchema = ATable.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkForeignKey);
                }
                else
                {
                    oFieldSchema = ATable.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                }
                oFieldSchema.FieldName = AFieldDefs[i].FieldName;
                // Key fields of both kinds get only their MasterTableName here, through the
                // foreign-key schema interface; no data type is set for them.
                switch (oFieldSchema.FieldKind)
                {
                    case TGSPFieldKind.fkPrimaryKey:
                    case TGSPFieldKind.fkForeignKey:
                        (oFieldSchema as IGSPForeignKeyFieldSchema).MasterTableName = AFieldDefs[i].MasterTableName;
                        break;

                    default:
                        // For a string, DataTypeExtInfo is the length: string(50) stays dtString
                        // with StrLength 50, while string(300) becomes dtText and still gets
                        // StrLength 300.
                        oFieldSchema.DataType = GQLDataTypeToBRITETIXDataType(AFieldDefs[i].DataType);
                        if (oFieldSchema.DataType == TGSPDataType.dtString)
                        {
                            if (AFieldDefs[i].DataTypeExtInfo > 255)
                                oFieldSchema.DataType = TGSPDataType.dtText;
                            oFieldSchema.StrLength = AFieldDefs[i].DataTypeExtInfo;
                        }
                        else if (oFieldSchema.DataType == TGSPDataType.dtText)
                        {
                            oFieldSchema.StrLength = AFieldDefs[i].DataTypeExtInfo;
                        }
                        else if (oFieldSchema.DataType == TGSPDataType.dtDecimal)
                        {
                            // For a decimal, DataTypeExtInfo is the precision, and 0 means the
                            // default of 2; for example, decimal(0) gets precision 2 and
                            // decimal(4) gets 4.
                            oFieldSchema.Precision = (byte)(AFieldDefs[i].DataTypeExtInfo == 0 ? 2 : AFieldDefs[i].DataTypeExtInfo);
                        }
                        break;
                }
            }
            // Restores runtime mode only after every field has been added and typed.
            ATable.Mode = TGSPMode.gmRuntime;
        }

        /// <summary>
        /// 返回指定代码类型的Null的常量代码
        /// </summary>
        /// <param name="ADataType">代码类型</param>
        private string GetNullConstStr(GEPDataType ADataType)
        {
            string result = string.Empty;
            // Each list type maps to the same null constant as its element type, so dtIntegerList
            // yields "NullInteger"; any type not listed throws GQLTransferException, code 1.
            switch (ADataType)
            {
                case GEPDataType.dtInteger:
                case GEPDataType.dtIntegerList:
                    result = "NullInteger";
                    break;
                case GEPDataType.dtInt64:
                case GEPDataType.dtInt64List:
                    result = "NullInt64";
                    break;
                case GEPDataType.dtString:
                case GEPDataType.dtStringList:
                    result = "NullString";
                    break;
                case GEPDataType.dtFloat:
                case GEPDataType.dtFloatList:
                    result = "NullFloat";
                    break;
                case GEPDataType.dtBoolean:
                case GEPDataType.dtBooleanList:
                    result = "NullBoolean";
                    break;
                case GEPDataType.dtDatetime:
                case GEPDataType.dtDatetimeList:
                    result = "NullDatetime";
                    break;

                default:
                    throw new GQLTransferException("无法转换为Null常量", 1);
            }
            return result;
        }

        /// <summary>
        /// 转换参数定义，将参数替换为常量
        /// </summary>
        private void TransParameters(TGQLStatements AGQLStatements)
        {
            // The first pass maps each declared parameter's code to replacement text: a list type
            // becomes "[" + its defaults + "]" or "[]" when it has none; a scalar becomes its
            // first default's Expression, or its type's null constant when it has none.
            Hashtable oParams = new BraletorHashtable();
            for (int i = 0; i <= AGQLStatements.Count - 1; i++)
            {
                if (AGQLStatements[i].GQLType == TGQLType.gtDeclareParameter)
                {
                    TGQLDeclareParameterStatement oDeclareVar = AGQLStatements[i] as TGQLDeclareParameterStatement;
                    int nDataType = GQLParserUtils.GQLDataTypeToGEPDataType(oDeclareVar.DataType);
                    if (BRITETIXHelper.IsListDataType(nDataType))
                    {
                        if (oDeclareVar.DefaultValues.Count == 0)
                            oParams.Add(oDeclareVar.ParamCode, "[]");
                        else
                            oParams.Add(oDeclareVar.ParamCode, "[" + oDeclareVar.DefaultValues.AsString + "]");
                    }
                    else
                    {
                        // Only DefaultValues[0] is used for a scalar; any further defaults are
                        // ignored.
                        if (oDeclareVar.DefaultValues.Count == 0)
                            oParams.Add(oDeclareVar.ParamCode, GetNullConstStr((GEPDataType)GQLParserUtils.GQLDataTypeToGEPDataType(oDeclareVar.DataType)));
                        else
                            oParams.Add(oDeclareVar.ParamCode, oDeclareVar.DefaultValues[0].Expression);
                    }
                }
            }
            // With no declared parameters the statements are left untouched.
            if (oParams.Count == 0)
                return;
            // The second pass substitutes into every statement except the declarations, which are
            // kept as they are.
            for (int i = 0; i <= AGQLStatements.Count - 1; i++)
            {
                if (AGQLStatements[i].GQLType != TGQLType.gtDeclareParameter)
                    AGQLStatements[i].TransParameters(oParams);
            }
        }

        /// <summary>
        /// 将列表类型转换为基本类型（数据类型前面加了List）
        /// </summary>
        protected TGQLDataType GQLListDataTypeToBasicDataType(TGQLDataType ADataType)
        {
            TGQLDataType result;
            // Each list type maps to its element type, for example gdtDecimalList to gdtDecimal; a
            // non-list type throws a GQLTransferException with no message.
            switch (ADataType)
            {
                case TGQLDataType.gdtIntegerList: result = TGQLDataType.gdtInteger; break;
                case TGQLDataType.gdtInt64List: result = TGQLDataType.gdtInt64; break;
                case TGQLDataType.gdtStringList: result = TGQLDataType.gdtString; break;
                case TGQLDataType.gdtCharList: result = TGQLDataType.gdtChar; break;
                case TGQLDataType.gdtFloatList: result = TGQLDataType.gdtFloat; break;
                case TGQLDataType.gdtDecimalList: result = TGQLDataType.gdtDecimal; break;
                case TGQLDataType.gdtBooleanList: result = TGQLDataType.gdtBoolean; break;
                case TGQLDataType.gdtDatetimeList: result = TGQLDataType.gdtDatetime; break;
                case TGQLDataType.gdtCurrencyList: result = TGQLDataType.gdtCurrency; break;

                default:
                    throw new GQLTransferException();
            }
            return result;
        }

        /// <summary>
        /// 释放内部资源
        /// </summary>
        public void Dispose()
        {
            // Drops model and script references and clears Params, FFuncs, the three table
            // hashtables and Procedures; the collections still exist but are empty, and any later
            // generation sees the nulled members.
            FBizModel = null;
            Params.Clear();
            FFuncs.Clear();
            FreeBRITETIXTableHash(TempTables);
            FreeBRITETIXTableHash(FuncTables);
            FreeBRITETIXTableHash(ViewTables);
            Procedures.Clear();
            ModelScriptsCenter = null;
            ModelScriptsInfo = null;
            OnAnalyzeVarCode = null;
        }

        /// <summary>
        /// 释放账表集合
        /// </summary>
        private void FreeBRITETIXTableHash(Hashtable hashTable)
        {
            // Only empties the hashtable; the table objects it held are not disposed here.
            hashTable.Clear();
        }
    }
}
