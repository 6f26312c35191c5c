/*
 * Runs a SQL-like script against a model of databases, tables and records. A static Execute opens
 * a model transaction and locks observers. DoExecuteSQLText then parses and compiles the text, and
 * DoExecuteSQLInfos sends each statement to its handler, recursing into loop and if bodies. A
 * select builds a temporary result table in fixed stages: field expansion, schema, records, group
 * by, having, distinct, order by and top. Later union branches are merged into the first branch's
 * result. FSelectSQLLevel counts nesting, and only top-level selects without Into are collected in
 * FResultTables and returned to the caller.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public class TGSPSQLExecutor
    {
        /// <summary>
        /// The model that every statement resolves databases, tables, variables and temp tables
        /// against. Execute sets it before DoExecuteSQLText runs, and FModel[0] is the database in
        /// which all free expressions, conditions and loop sources are evaluated.
        /// </summary>
        private TGSPModel FModel;
        /// <summary>
        /// Set only by the table overload of Execute. DoQuerySQLTable returns it for any statement
        /// that names no table. With the model overload it stays null, so such a statement reports
        /// a missing-table error.
        /// </summary>
        private TGSPTable FTable;
        //结果值积累表，作为Execute方法的返回值
        private List<TGSPTable> FResultTables = new List<TGSPTable>();
        /// <summary>
        /// Parsed and compiled statement list of the current script; DoExecuteSQLText replaces it
        /// on each call before running it.
        /// </summary>
        private TSQLInfos FSQLInfos;
        /// <summary>
        /// When true, each single select builds only its result schema with no records.
        /// DoExecuteSelectSQL also stops after the first union branch, so callers get column
        /// layouts without running where, group or union work.
        /// </summary>
        private bool FSchemaOnly;
        //为0说明不是嵌套的select
        private int FSelectSQLLevel;
        //用于存储语句中声明的变量，将变量的生命周期和语句一致
        private List<IGSPVariable> FVarList;

        /// <summary>
        /// Byte codes compared against IGSPVariable.DataType and IGEPData.DataType to decide how a
        /// value is read or written. Single objects (database, table, view) go through
        /// Value.AsInterface, arrays (databases, tables, records) through Value.AsPointer. GdtModel
        /// is only used to register the _SQLModel variable.
        /// </summary>
        private const byte GdtModel = 50;
        private const byte GdtDatabase = 51;
        private const byte GdtTable = 52;
        private const byte GdtRecord = 53;
        private const byte GdtView = 56;
        private const byte GdtDatabases = 60;
        private const byte GdtTables = 61;
        private const byte GdtRecords = 62;
        /// <summary>
        /// Marker written to the Tag of the primary key field that BuildSelectTableSchema adds on
        /// its own. UnionTable and UnionTable_AssignRecord test it to give merged rows fresh keys
        /// instead of copying source keys, and distinct handling skips fields whose Tag is set.
        /// </summary>
        private const int AddByCodeTag = 1;

        /// <summary>
        /// Holds no setup; the static Execute methods fill FTable, FModel and FSchemaOnly directly
        /// on the new instance before running the script.
        /// </summary>
        public TGSPSQLExecutor()
        {
            //无相关操作
        }
  
        /// <summary>
        /// Copies both the status and the value data objects from the source field to the target
        /// field by schema index, with no type conversion and no length or precision check. Callers
        /// reach it only when DoExecuteSingleSelectSQL_DoCheckDataStruMatched returned true for
        /// this field pair.
        /// </summary>
        public void DoAssignFieldValue_DoQuickAssignFieldValue(TGSPRecord ASourceRecord, TGSPRecord ATargetRecord, TGSPFieldSchema ASourceFieldSchema, TGSPFieldSchema ATargetFieldSchema)
        {
            ///仅在目标表是临时表，且源字段和目标字段的数据结构上是相同的情况下使用
            ///此时，不管数据类型如何，直接进行赋值操作即可
            TGSPFieldDataRec SourceDataRec = ASourceRecord.GetDataObject(ASourceFieldSchema.Index);
            TGSPFieldDataRec TargetDataRec = ATargetRecord.GetDataObject(ATargetFieldSchema.Index);
            TargetDataRec.Status = SourceDataRec.Status;
            TargetDataRec.Value = SourceDataRec.Value;
        }

        /// <summary>
        /// Shared by two callers. In select record building, ARefRecord is a source row and
        /// ATargetRecord a fresh result row. In update, both are the same record, so assigned
        /// fields can feed later fields in the list. ARefProviders is only handed to Evaluate, so
        /// one provider set serves every row of a statement.
        /// </summary>
        private void DoAssignFieldValue(List<TGSPUpdateFieldInfo> AUpdateFieldInfos, TGSPRecord ARefRecord, TGSPRecord ATargetRecord, TGSPRefProviders ARefProviders)
        {
            TGSPRecord RefFieldRecord;
            TGSPRefInfo RefInfo;
            for (int i = 0; i < AUpdateFieldInfos.Count; i++)
            {
                TGSPUpdateFieldInfo UpdateFieldInfo = AUpdateFieldInfos[i];
                // Three paths: copy a field of the same record, follow a reference to another
                // record, or evaluate a general expression. In runtime mode, the target is always
                // assigned through BRITETIXHelper's conversion. In other modes, a raw copy is used when
                // the structures match.
                if (UpdateFieldInfo.RefPathType == TGSPRefPathType.rptSelf)
                {
                    if (ATargetRecord.Table.Mode == TGSPMode.gmRuntime)
                    {
                        BRITETIXHelper.AssignFieldValue(ARefRecord.Fields(UpdateFieldInfo.RefFieldSchema.Index), ATargetRecord.Fields(UpdateFieldInfo.FieldSchema.Index), false, false);
                    }
                    else if (UpdateFieldInfo.DataStruMatched)
                    {
                        DoAssignFieldValue_DoQuickAssignFieldValue(ARefRecord, ATargetRecord, UpdateFieldInfo.RefFieldSchema, UpdateFieldInfo.FieldSchema);
                    }
                    else
                    {
                        BRITETIXModelUtils.InnerAssignFieldValue(ARefRecord, ATargetRecord, UpdateFieldInfo.RefFieldSchema, UpdateFieldInfo.FieldSchema);
                    }                  
                }
                else if (UpdateFieldInfo.RefPathType != TGSPRefPathType.rptUnknown)
                {
                    // VarInfos[0] is the single field reference found when the field info was
                    // compiled: a ref path other than unknown is only set when the parser has
                    // exactly one variable and its root node is that variable.
                    RefInfo = UpdateFieldInfo.Parser.VarInfos[0];
                    RefFieldRecord = null;
                    switch (UpdateFieldInfo.RefPathType)
                    {
                        case TGSPRefPathType.rptSelfParent:
                        case TGSPRefPathType.rptAggregateMaster:
                        case TGSPRefPathType.rptNotAggregateMaster:
                            // Self-parent and both master path kinds look up the master record
                            // from the current source record, with 0 as the last argument.
                            RefFieldRecord = ARefRecord.Table.GetMasterRecordObj(RefInfo, ARefRecord, 0);
                            break;
                        case TGSPRefPathType.rptPropTable:
                            // A property-table reference reads from the first record (index 0) of
                            // the table that owns the referenced table schema, whatever the
                            // current row is.
                            RefFieldRecord = ((TGSPTable)RefInfo.TableSchema.Owner)[0];
                            break;
                        case TGSPRefPathType.rptPropTableMaster:
                            // The property-table master path starts from the first record of the
                            // table owning the schema of the second foreign key in the reference
                            // (ForeignKeys[1]) and looks up the master with 1 as the last
                            // argument.
                            RefFieldRecord = ARefRecord.Table.GetMasterRecordObj(RefInfo, ((TGSPTable)(RefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner).Records[0], 1);
                            break;
                    }
                    // When no record was found, or the path kind is not handled by the switch
                    // above, the target field is left as it was; no null is written.
                    if (RefFieldRecord != null)
                    {
                        if (ATargetRecord.Table.Mode == TGSPMode.gmRuntime)
                        {
                            BRITETIXHelper.AssignFieldValue(RefFieldRecord.Fields(UpdateFieldInfo.RefFieldSchema.Index), ATargetRecord.Fields(UpdateFieldInfo.FieldSchema.Index), false, false);
                        }
                        else if (UpdateFieldInfo.DataStruMatched)
                        {
                            DoAssignFieldValue_DoQuickAssignFieldValue(RefFieldRecord, ATargetRecord, UpdateFieldInfo.RefFieldSchema, UpdateFieldInfo.FieldSchema);
                        }
                        else
                        {
                            BRITETIXModelUtils.InnerAssignFieldValue(RefFieldRecord, ATargetRecord, UpdateFieldInfo.RefFieldSchema, UpdateFieldInfo.FieldSchema);
                        }
                    }
                }
                else
                {
                    // Evaluate runs the parser against the source record and leaves the outcome in
                    // Parser.ResultData, which both branches below read.
                    ARefRecord.Evaluate(UpdateFieldInfo.Parser, ARefProviders);
                    if (ATargetRecord.Table.Mode == TGSPMode.gmRuntime)
                    {
                        BRITETIXHelper.AssignFieldValue(UpdateFieldInfo.Parser.ResultData, ATargetRecord.Fields(UpdateFieldInfo.FieldSchema.Index));
                    }
                    else
                    {
                        // Outside runtime mode the value is written through a proxy field from
                        // BRITETIXModelUtils.ProxyField rather than through ATargetRecord.Fields.
                        BRITETIXHelper.AssignFieldValue(UpdateFieldInfo.Parser.ResultData, (IGSPField)BRITETIXModelUtils.ProxyField(ATargetRecord, UpdateFieldInfo.FieldSchema.Index, false));
                    }
                }
            }

        }

        private void DoExecuteSQLText(string ASQLText)
        {
            // The _SQLModel variable exposes the model itself to expressions for the whole run;
            // the using block disposes it once every statement has run or failed.
            using (IGSPVariable gspv = FModel.RegisterVar("_SQLModel", GdtModel))
            {
                gspv.Value.AsInterface = FModel;
                FSQLInfos = TSQLParser.ParseSQL(ASQLText);
                // Compile receives an empty list. Whatever variables it puts there are disposed
                // and removed right away, so during execution the list holds only variables added
                // by declare statements, which the finally block below disposes.
                FVarList = new List<IGSPVariable>();
                FSQLInfos.Compile(FModel, FVarList);
                for (int i = 0; i < FVarList.Count; i++)
                {
                    FVarList[i].Dispose();
                }
                FVarList.Clear();
                // Statements run in order. The first error stops execution, and the caller's
                // Execute rolls back. The variables the script declared end with it.
                try
                {
                    DoExecuteSQLInfos(FSQLInfos);
                }
                finally
                {
                    for (int i = 0; i < FVarList.Count; i++)
                    {
                        FVarList[i].Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs statements one after another in list order, casting each to the info class that
        /// matches its SQLType. Loop bodies and if branches call back into this method with their
        /// own lists, so a break or continue exception thrown deep inside passes through here up to
        /// the nearest loop helper.
        /// </summary>
        private void DoExecuteSQLInfos(TSQLInfos ASQLInfos)
        {
            for (int i = 0; i < ASQLInfos.Count; i++)
            {
                switch (ASQLInfos[i].SQLType)
                {
                    case TSQLType.stSelect:
                        // A plain select statement passes ANeedPrimaryKey false and AForceRuntime
                        // true. Its result is kept only through FResultTables, which happens when
                        // it is top level and has no Into clause.
                        DoExecuteSelectSQL((TSQLSelectInfos)ASQLInfos[i], false, true);
                        break;
                    case TSQLType.stInsert:
                        DoExecuteInsertSQL((TSQLInsertInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stDelete:
                        DoExecuteDeleteSQL((TSQLDeleteInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stUpdate:
                        DoExecuteUpdateSQL((TSQLUpdateInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stCreateTable:
                        DoExecuteCreateTableSQL((TSQLCreateTableInfos)ASQLInfos[i]);
                        break;
                    case TSQLType.stRemoveTable:
                        DoExecuteRemoveTableSQL((TSQLRemoveTableInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stRemoveDatabase:
                        DoExecuteRemoveDatabaseSQL((TSQLRemoveDatabaseInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stCreateView:
                        DoExecuteCreateViewSQL((TSQLCreateViewInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stDeclareVar:
                        DoExecuteDeclareVarSQL((TSQLDeclareVarInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stAssignVar:
                        DoExecuteAssignVarSQL((TSQLAssignVarInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stFor:
                        DoExecuteForSQL((TSQLForInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stBreak:
                        DoExecuteBreakSQL((TSQLBreakInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stContinue:
                        DoExecuteContinueSQL((TSQLContinueInfo)ASQLInfos[i]);
                        break;
                    case TSQLType.stIf:
                        DoExecuteIfThenSQL((TSQLIfThenInfos)ASQLInfos[i]);
                        break;
					case TSQLType.stExpression:
						DoExecuteExpressionSQL((Braletor.GEP.Core.TSQLExprInfo)ASQLInfos[i]);
						break;
                    default:
                        // Any statement type not listed above is reported as an illegal statement.
                        BRITETIXException.BRITETIXError("非法SQL语句", -1);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds each declared field in turn. The FieldKind property is read first because it
        /// decides which schema class AddFieldSchema creates. Then every property, FieldKind
        /// included, is applied through DoSetFieldProp in declaration order, so later entries
        /// override earlier ones.
        /// </summary>
        public void DoExecuteCreateTableSQL_DoAddFieldSchema(TGSPTableSchema ATableSchema, TSQLFieldInfos AFieldDefs)
        {
            for (int i = 0; i < AFieldDefs.Count; i++)
            {
                TGSPFieldKind fieldKind = BRITETIXHelper.StrToFieldKind(AFieldDefs[i].FieldPropDefs.ValueOf("FieldKind"));
                TGSPFieldSchema fieldSchema = ATableSchema.AddFieldSchema(fieldKind);
                fieldSchema.FieldName = AFieldDefs[i].FieldName;
                // DoSetFieldProp takes the schema by ref because a FieldKind entry replaces the
                // schema object, and later properties must be applied to the replacement.
                for (int j = 0; j < AFieldDefs[i].FieldPropDefs.Count; j++)
                {
                    DoSetFieldProp(ref fieldSchema, AFieldDefs[i].FieldPropDefs[j]);
                }
            }
        }

        /// <summary>
        /// Creates every table of one statement in the database named by the first entry, including
        /// entries that name a different one. Each entry either lists fields or takes its structure
        /// and rows from a select. The tables are added in one call after all are built, and a
        /// database created here is added to the model last.
        /// </summary>
        private TGSPTable[] DoExecuteCreateTableSQL(TSQLCreateTableInfos ASQLInfo)
        {
            TGSPTable[] result;
            TGSPDatabase oDatabase;
            TGSPTableKind tableKind;
            bool isNewDatabase;
            TSQLCreateTableInfo sqlCreateTableInfo;
            TGSPTable createTable;
            string sSelectInfoTableName;
            // GetDatabase returns the first database for an empty name and creates a database when
            // the name is not found, reporting that through isNewDatabase.
            oDatabase = GetDatabase(ASQLInfo[0].DatabaseName, out isNewDatabase);
            result = new TGSPTable[ASQLInfo.Count];
            for (int i = 0; i < ASQLInfo.Count; i++)
            {
                sqlCreateTableInfo = ASQLInfo[i];
                if (sqlCreateTableInfo.FieldDefs.Count > 0)
                {
                    tableKind = sqlCreateTableInfo.TableKind;
                    result[i] = oDatabase.Tables.New(tableKind);
                    result[i].FullName = sqlCreateTableInfo.TableName;
                    result[i].TableSchema.DisplayName = sqlCreateTableInfo.DisplayName;
                    result[i].TableSchema.AliasName = sqlCreateTableInfo.AliasName;
                    result[i].TableSchema.Catalog = sqlCreateTableInfo.Catalog;
                    result[i].TableSchema.PrimaryKeyMinVal = sqlCreateTableInfo.PrimaryKeyMinVal;
                    result[i].TableSchema.CommandEnable = !sqlCreateTableInfo.CommandDisable;
                    result[i].TableSchema.ExtData = sqlCreateTableInfo.ExtData;
                    result[i].TableSchema.RowRefEnable = sqlCreateTableInfo.RowRefEnable;
                    result[i].TableSchema.KeyValueMacroFriendTableNames = sqlCreateTableInfo.KeyValueMacroFriendTableNames;
                    result[i].TableSchema.ExtPropDefs.AsString = sqlCreateTableInfo.TablePropDefs.AsString;
                    DoExecuteCreateTableSQL_DoAddFieldSchema(result[i].TableSchema, sqlCreateTableInfo.FieldDefs);
                }
                else if (sqlCreateTableInfo.SelectInfos != null)
                {
                    // Raising the level makes the inner select count as nested: an Into clause is
                    // rejected and its result is not added to FResultTables. The finally block
                    // lowers the level again even if the select fails.
                    FSelectSQLLevel++;
                    try
                    {
                        sSelectInfoTableName = sqlCreateTableInfo.SelectInfos[0].Name;
                        try
                        {
                            // The first select's Name is swapped for the new table name so
                            // BuildSelectTableSchema, which prefers ASelectInfo.Name, gives the
                            // result that name. The finally block restores the compiled info, so a
                            // statement run again, for example inside a loop, starts from its own
                            // name.
                            sqlCreateTableInfo.SelectInfos[0].Name = sqlCreateTableInfo.TableName;
                            // ANeedPrimaryKey true asks the schema builder to keep or add a
                            // primary key. AForceRuntime false leaves the temp table out of
                            // runtime mode before its records are moved.
                            createTable = DoExecuteSelectSQL(sqlCreateTableInfo.SelectInfos, true, false);
                        }
                        finally
                        {
                            sqlCreateTableInfo.SelectInfos[0].Name = sSelectInfoTableName;
                        }
                        // DoAddTempTableToModel moves the selected records into a new normal table
                        // in the target database and empties the temp table.
                        result[i] = DoAddTempTableToModel(createTable, oDatabase, sqlCreateTableInfo.TableName, sqlCreateTableInfo.TablePropDefs);
                    }
                    finally
                    {
                        FSelectSQLLevel--;
                    }
                }
            }

            oDatabase.Tables.Add(result);
            // A new database gets LogCommand true if any created table has CommandEnable set,
            // otherwise false. For example, tables with CommandDisable true and false give true.
            // An existing database keeps its current setting.
            if (isNewDatabase)
            {
                oDatabase.LogCommand = false;
                for (int i = result.GetLowerBound(0); i <= result.GetUpperBound(0); i++)
                {
                    if (result[i].TableSchema.CommandEnable)
                    {
                        oDatabase.LogCommand = true;
                        break;
                    }
                }
                FModel.Add(oDatabase);
            }
            return result;
        }

        /// <summary>
        /// Builds a static view over the statement's table. A missing filter clause becomes an
        /// empty filter expression, which is passed on as is.
        /// </summary>
        private TGSPView DoExecuteCreateViewSQL(TSQLCreateViewInfo ASQLInfo)
        {
            TGSPView result;
            TGSPTable ExecTable = DoQuerySQLTable(ASQLInfo);
            string filterExpr;
            if (ASQLInfo.FilterInfo == null)
            {
                filterExpr = "";
            }
            else
            {
                filterExpr = ASQLInfo.FilterInfo.Expression;
            }
            result = ExecTable.CreateStaticView(filterExpr, null) as TGSPView;
            return result;
        }

        /// <summary>
        /// Groups the named tables by database, comparing database names case-insensitively with
        /// the current culture, then removes each group with one call. Returned tables follow the
        /// grouping, not the statement order: a.T1, b.T2, a.T3 puts T1 and T3 next to each other.
        /// An empty database name means the model's first database.
        /// </summary>
        private TGSPTable[] DoExecuteRemoveTableSQL(TSQLRemoveTableInfo ASQLInfo)
        {
            TGSPTable[] result;
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);

            List<string> listTemp;
            int i, j;
            string sDBName, sTableName;
            TGSPDatabase database;
            TStringDynArray arrTemp;
            for (i = 0; i < ASQLInfo.TableNames.Count; i++)
            {
                // ExtractTableName splits a possibly qualified name into database and table parts;
                // an unqualified name yields an empty database part, handled below.
                BRITETIXHelper.ExtractTableName(ASQLInfo.TableNames[i], out sDBName, out sTableName, false);
                if (!dict.ContainsKey(sDBName))
                {
                    listTemp = new List<string>();
                    dict.Add(sDBName, listTemp);
                }
                else
                {
                    listTemp = dict[sDBName];
                }
                listTemp.Add(sTableName);
            }

            // The result has one slot per named table; index walks it across all groups in the
            // order they are filled.
            result = new TGSPTable[ASQLInfo.TableNames.Count];
            int index = 0;
            List<string> keys = new List<string>(dict.Keys);
            for (i = 0; i < keys.Count; i++)
            {
                sDBName = keys[i];
                if (string.IsNullOrEmpty(sDBName))
                {
                    database = FModel[0];
                }
                else
                {
                    database = FModel.Find(sDBName);
                }
                listTemp = dict[sDBName];
                arrTemp = new TStringDynArray();
                for (j = 0; j < listTemp.Count; j++)
                {
                    arrTemp.Add(listTemp[j]);
                    // Each table is looked up before the group is removed, so the caller gets the
                    // removed table objects back.
                    result[index] = database.FindTable(arrTemp[j]);
                    index++;
                }
                database.Tables.Remove(arrTemp);
            }
            return result;
        }

        /// <summary>
        /// Looks up every named database before removing them, so the returned array holds the
        /// database objects as they were found, in statement order.
        /// </summary>
        private TGSPDatabase[] DoExecuteRemoveDatabaseSQL(TSQLRemoveDatabaseInfo ASQLInfo)
        {
            TGSPDatabase[] result = new TGSPDatabase[ASQLInfo.DatabaseNames.Count];
            for (int i = 0; i < ASQLInfo.DatabaseNames.Count; i++)
            {
                result[i] = FModel.Find(ASQLInfo.DatabaseNames[i]);
            }
            FModel.Remove(ASQLInfo.DatabaseNames.ToArray());
            return result;
        }

        /// <summary>
        /// The variable is registered with the model for lookup by later statements and also kept
        /// in FVarList. The finally block in DoExecuteSQLText then disposes it when the script
        /// ends, even after an error.
        /// </summary>
        private void DoExecuteDeclareVarSQL(TSQLDeclareVarInfo ASQLInfo)
        {
            FVarList.Add(FModel.RegisterVar(ASQLInfo.VarCode, ASQLInfo.DataType));
        }

        /// <summary>
        /// Assigns the result of an inner statement or expression to a declared variable. For
        /// create and remove statements, the variable's DataType picks between storing the first
        /// object and storing the whole array. For example, removing T1 and T2 into a single-table
        /// variable removes both but keeps only T1.
        /// </summary>
        private void DoExecuteAssignVarSQL(TSQLAssignVarInfo ASQLInfo)
        {
            IGSPVariable var = FModel.FindVar(ASQLInfo.VarCode);
            if (var == null)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("变量@{0}不存在", ASQLInfo.VarCode), -1);
            }
            switch (ASQLInfo.ValueInfo.SQLType)
            {
                case TSQLType.stSelect:
                    // The select is run at the current level. At top level with no Into, its
                    // result is also added to FResultTables, so it is both stored in the variable
                    // and returned by Execute.
                    var.Value.AsInterface = DoExecuteSelectSQL((TSQLSelectInfos)ASQLInfo.ValueInfo, false, true);
                    break;
                case TSQLType.stCreateTable:
                    switch (var.DataType)
                    {
                        case GdtTable:
                            var.Value.AsInterface = DoExecuteCreateTableSQL((TSQLCreateTableInfos)ASQLInfo.ValueInfo)[0];
                            break;
                        case GdtTables:
                            var.Value.AsPointer = DoExecuteCreateTableSQL((TSQLCreateTableInfos)ASQLInfo.ValueInfo);
                            break;
                        default:
                            BRITETIXException.BRITETIXErrorFmt(string.Format("变量@{0}和赋值语句数据类型不匹配", ASQLInfo.VarCode), -1);
                            break;
                    }
                    break;
                case TSQLType.stCreateView:
                    var.Value.AsInterface = DoExecuteCreateViewSQL((TSQLCreateViewInfo)ASQLInfo.ValueInfo);
                    break;
                case TSQLType.stRemoveTable:
                    switch (var.DataType)
                    {
                        case GdtTable:
                            var.Value.AsInterface = DoExecuteRemoveTableSQL((TSQLRemoveTableInfo)ASQLInfo.ValueInfo)[0];
                            break;
                        case GdtTables:
                            var.Value.AsPointer = DoExecuteRemoveTableSQL((TSQLRemoveTableInfo)ASQLInfo.ValueInfo);
                            break;
                        default:
                            BRITETIXException.BRITETIXErrorFmt(string.Format("变量@{0}和赋值语句数据类型不匹配", ASQLInfo.VarCode), -1);
                            break;
                    }
                    break;
                case TSQLType.stRemoveDatabase:
                    switch (var.DataType)
                    {
                        case GdtDatabase:
                            var.Value.AsInterface = DoExecuteRemoveDatabaseSQL((TSQLRemoveDatabaseInfo)ASQLInfo.ValueInfo)[0];
                            break;
                        case GdtDatabases:
                            var.Value.AsPointer = DoExecuteRemoveDatabaseSQL((TSQLRemoveDatabaseInfo)ASQLInfo.ValueInfo);
                            break;
                        default:
                            BRITETIXException.BRITETIXErrorFmt(string.Format("变量@{0}和赋值语句数据类型不匹配", ASQLInfo.VarCode), -1);
                            break;
                    }
                    break;
                case TSQLType.stExpression:
                    // The expression is evaluated in the context of the first database. Value
                    // types beyond the listed statement kinds fall through the switch and leave
                    // the variable unchanged.
                    IGEPData data = FModel[0].EvalExpr(((TSQLExprInfo)ASQLInfo.ValueInfo).Expression);

                    if (String.IsNullOrEmpty(ASQLInfo.ExtCode))
                    {
                        //Select Max(ID)+1 From CustomerTable into @Model.CustomerTable 这种语句，将被编译为expression语句
                        //此语句处理的结果，是将把CustomerTable的新主键值，赋值给变量@Model.CustomerTable
                        var.Value.Assign(data);
                    }
                    else
                    {
                        //Select Max(ID)+1 From CustomerTable into @temp 这种语句, 将被编译为expression语句
                        //此语句处理的结果，与Select Max(ID)+1 From CustomerTable into @temp.ID是完全一样的，都是设置临时表记录的某个字段值
                        //@Model.CustomerTable.ID = Select Max(ID)+1 From CustomerTable 这种语句, 也将被编译为expression语句
                        TGSPRecord record = (TGSPRecord)var.Value.AsInterface;
                        // Here the variable is expected to hold a record, and ExtCode names the
                        // field in that record that receives the value.
                        IGSPField field = record.FindField(ASQLInfo.ExtCode);
                        if (field == null)
                        {
                            BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", record.Table.FullName, ASQLInfo.ExtCode), -1);
                        }
                        field.Assign(data);
                    }
                    break;
            }
        }

        private void DoExecuteBreakSQL(TSQLBreakInfo ASQLInfo)
        {
            // Break and continue are signalled with exceptions, which the innermost loop catches.
            throw new EGSPSQLBreakException(string.Empty, -1);
        }

        private void DoExecuteContinueSQL(TSQLContinueInfo ASQLInfo)
        {
            throw new EGSPSQLContinueException(string.Empty, -1);
        }

        /// <summary>
        /// Sets the loop variable to each record in index order and runs the body each time. A
        /// break exception ends this loop only; a continue exception moves to the next record; any
        /// other exception propagates. Because the handlers wrap the whole body run, a break inside
        /// an if branch still ends this loop.
        /// </summary>
        public void DoExecuteForSQL_DoForRecordInRecordDynArray(IGSPVariable AVariable, TGSPRecord[] ARecords, TSQLForInfo ASQLInfo)
        {
            for (int i = ARecords.GetLowerBound(0); i <= ARecords.GetUpperBound(0); i++)
            {
                AVariable.Value.AsInterface = ARecords[i];
                try
                {
                    DoExecuteSQLInfos(ASQLInfo.ExecuteInfos);
                }
                catch (EGSPSQLBreakException)
                {
                    break;
                }
                catch (EGSPSQLContinueException)
                {
                    //nothing here
                }
                catch
                {
                    throw;
                }
            }
        }

        public void DoExecuteForSQL_DoForRecordInTable(IGSPVariable AVariable, TGSPTable ATable, TSQLForInfo ASQLInfo)
        {
            // The loop runs over the array returned by GetRecordArray for an unfiltered record
            // list of the table.
            DoExecuteForSQL_DoForRecordInRecordDynArray(AVariable, ATable.CreateRecordList(string.Empty, null).GetRecordArray(), ASQLInfo);
        }

        public void DoExecuteForSQL_DoForRecordInView(IGSPVariable AVariable, TGSPView AView, TSQLForInfo ASQLInfo)
        {
            DoExecuteForSQL_DoForRecordInRecordDynArray(AVariable, AView.CreateRecordList(string.Empty, null).GetRecordArray(), ASQLInfo);
        }

        /// <summary>
        /// Sets the loop variable from each list item in turn, always as a string through AsString,
        /// whatever the variable's declared type. Break and continue are handled as in the record
        /// loop. AList.Count is read on each pass.
        /// </summary>
        public void DoExecuteForSQL_DoForVarInList(IGSPVariable AVariable, IGEPListData AList, TSQLForInfo ASQLInfo)
        {
            for (int i = 0; i < AList.Count; i++)
            {
                AVariable.Value.AsString = AList.GetStringValues(i);
                try
                {
                    DoExecuteSQLInfos(ASQLInfo.ExecuteInfos);
                }
                catch (EGSPSQLBreakException)
                {
                    break;
                }
                catch (EGSPSQLContinueException)
                {
                }
            }
        }

        /// <summary>
        /// Raises the select level for both the In source and the whole body. As a result, selects
        /// inside a loop body are nested: they cannot use Into and their results are not returned
        /// by Execute. In-clause kinds other than select, view or expression fall through the
        /// switch and run no iterations.
        /// </summary>
        private void DoExecuteForSQL(TSQLForInfo ASQLInfo)
        {
            FSelectSQLLevel++;
            IGEPData inExprValue;
            IGSPVariable var = FModel.FindVar(ASQLInfo.VarCode);
            try
            {
                switch (ASQLInfo.InExprInfo.SQLType)
                {
                    case TSQLType.stSelect:
                        DoExecuteForSQL_DoForRecordInTable(var, DoExecuteSelectSQL((TSQLSelectInfos)ASQLInfo.InExprInfo, false, true), ASQLInfo);
                        break;
                    case TSQLType.stCreateView:
                        DoExecuteForSQL_DoForRecordInView(var, DoExecuteCreateViewSQL((TSQLCreateViewInfo)ASQLInfo.InExprInfo), ASQLInfo);
                        break;
                    case TSQLType.stExpression:
                        inExprValue = FModel[0].EvalExpr(((TSQLExprInfo)ASQLInfo.InExprInfo).Expression);
                        // A record-typed loop variable accepts a table, an array of tables, a view
                        // or an array of records. For an array of tables, each table gets its own
                        // loop in turn, so a break ends only the current table's loop and the next
                        // table still runs.
                        if (var.DataType == GdtRecord)
                        {
                            switch (inExprValue.DataType)
                            {
                                case GdtTable:
                                    DoExecuteForSQL_DoForRecordInTable(var, (TGSPTable)inExprValue.AsInterface, ASQLInfo);
                                    break;
                                case GdtTables:
                                    TGSPTable[] tables = (TGSPTable[])inExprValue.AsPointer;
                                    foreach (TGSPTable table in tables)
                                    {
                                        DoExecuteForSQL_DoForRecordInTable(var, table, ASQLInfo);
                                    }
                                    break;
                                case GdtView:
                                    DoExecuteForSQL_DoForRecordInView(var, (TGSPView)inExprValue.AsInterface, ASQLInfo);
                                    break;
                                case GdtRecords:
                                    DoExecuteForSQL_DoForRecordInRecordDynArray(var, (TGSPRecord[])inExprValue.AsPointer, ASQLInfo);
                                    break;
                                default:
                                    BRITETIXException.BRITETIXError("For语句的In表达式不支持", -1);
                                    break;
                            }
                        }
                        else
                        {
                            // Any other variable type needs a list value; each list item is passed
                            // as a string.
                            if (!inExprValue.IsList)
                            {
                                BRITETIXException.BRITETIXError("For语句的In表达式不支持", -1);
                            }
                            DoExecuteForSQL_DoForVarInList(var, (IGEPListData)inExprValue, ASQLInfo);
                        }
                        break;
                }
            }
            finally
            {
                FSelectSQLLevel--;
            }
        }

        /// <summary>
        /// Checks branches in order and runs only the first one whose condition is absent (the else
        /// branch) or evaluates true, then returns. When no condition holds and there is no else
        /// branch, nothing runs. Conditions are evaluated in the first database's context.
        /// </summary>
        private void DoExecuteIfThenSQL(TSQLIfThenInfos ASQLInfo)
        {
            TSQLIfThenInfo oThenInfo;
            IGEPData conditionValue;
            for (int i = 0; i < ASQLInfo.Count; i++)
            {
                oThenInfo = ASQLInfo[i];
                if (oThenInfo.ConditionInfo == null)
                {
                    DoExecuteSQLInfos(oThenInfo.ExecuteInfos);
                    return;
                }
                else
                {
                    conditionValue = FModel[0].EvalExpr(oThenInfo.ConditionInfo.Expression);
                    if (conditionValue.AsBoolean)
                    {
                        DoExecuteSQLInfos(oThenInfo.ExecuteInfos);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Fails early on a read-only table. The where clause yields the directly matched records.
        /// BuildCascadeDeleteRecordList expands them into the list to delete, which the table's
        /// context model then deletes in a single call.
        /// </summary>
        private void DoExecuteDeleteSQL(TSQLDeleteInfo ASQLInfo)
        {
            TGSPRecordList downRecords, upRecords;
            TGSPTable oExecTable = DoQuerySQLTable(ASQLInfo);
            oExecTable.CheckReadonly();
            downRecords = oExecTable.CreateRecordObjectList(ASQLInfo.Where, false, true);
            upRecords = BRITETIXModelUtils.BuildCascadeDeleteRecordList(downRecords);
            oExecTable.ContextModel.DoDeleteRecords(upRecords);
        }

		/// <summary>
		/// Evaluates the expression only for its side effects; the result is dropped.
		/// </summary>
		private void DoExecuteExpressionSQL(TSQLExprInfo ASQLInfo)
		{
			FModel[0].EvalExpr(ASQLInfo.Expression);
		}

        /// <summary>
        /// Maps each value to a field index and writes it into one new record. With the all-field
        /// form, the value count must equal the field count, and values map by position: three
        /// fields and three values give indices 0, 1, 2. Otherwise each named field is found by
        /// name, and an unknown name is reported.
        /// </summary>
        public void DoExecuteInsertSQL_DoExecuteInsertValues(TSQLInsertInfo ASQLInfo, TGSPTable oExecTable)
        {
            List<int> indexArray = new List<int>();
            if (ASQLInfo.AllField)
            {
                if (oExecTable.TableSchema.FieldSchemas.Count != ASQLInfo.FieldDefs.Count)
                {
                    BRITETIXException.BRITETIXError("字段名和值个数不匹配", -1);
                }
                for (int i = 0; i < oExecTable.TableSchema.FieldSchemas.Count; i++)
                {
                    indexArray.Add(i);
                }
            }
            else
            {
                for (int i = 0; i < ASQLInfo.FieldDefs.Count; i++)
                {
                    indexArray.Add(oExecTable.TableSchema.FieldSchemas.IndexOf(ASQLInfo.FieldDefs[i].FieldName));
                    if (indexArray[i] == -1)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", oExecTable.FullName, ASQLInfo.FieldDefs[i].FieldName), -1);
                    }
                }
            }
            // The record is created first and only appended after every field is set, so a failing
            // expression leaves the table without a half-filled row.
            TGSPRecord targetRecord = oExecTable.CreateRecord();
            for (int i = 0; i < indexArray.Count; i++)
            {
                TGSPField targetField = BRITETIXModelUtils.ProxyField(targetRecord, indexArray[i], false);
                // For expression-kind fields the evaluated string becomes the field's expression
                // text. Other fields receive the evaluated value. Every value expression is
                // evaluated against the table, not against the new record.
                if (targetField.FieldKind == TGSPFieldKind.fkExpr)
                {
                    targetField.Expression = oExecTable.EvalExpr(ASQLInfo.FieldDefs[i].Expr).AsString;
                }
                else
                {
                    targetField.Value = oExecTable.EvalExpr(ASQLInfo.FieldDefs[i].Expr).AsVariant;
                }

            }
            oExecTable.Insert(-1, targetRecord);
        }

        /// <summary>
        /// Runs the select as nested, which rejects Into and keeps the result out of FResultTables.
        /// The select builds no required key and is forced to runtime before AppendFrom copies its
        /// rows into the target table.
        /// </summary>
        public void DoExecuteInsertSQL_DoExecuteInsertSelect(TSQLInsertInfo ASQLInfo, TGSPTable oExecTable)
        {
            FSelectSQLLevel++;
            try
            {
                TGSPTable oSelectTable = DoExecuteSelectSQL(ASQLInfo.SelectInfos, false, true);
                oExecTable.AppendFrom(oSelectTable);
            }
            finally
            {
                FSelectSQLLevel--;
            }
        }

        /// <summary>
        /// Fails early on a read-only target, then inserts either the literal values or the rows of
        /// the select, depending on whether the statement carries select infos.
        /// </summary>
        private void DoExecuteInsertSQL(TSQLInsertInfo ASQLInfo)
        {
            TGSPTable oExecTable = DoQuerySQLTable(ASQLInfo);
            oExecTable.CheckReadonly();
            if (ASQLInfo.SelectInfos == null)
            {
                DoExecuteInsertSQL_DoExecuteInsertValues(ASQLInfo, oExecTable);
            }
            else
            {
                DoExecuteInsertSQL_DoExecuteInsertSelect(ASQLInfo, oExecTable);
            }
        }

        /// <summary>
        /// Runs a select and its union branches. Branch 0 builds the result and later branches are
        /// merged into it. Each branch reads a named table or a nested select run at a higher
        /// level. The primary-key handling value passes by ref through every branch, so the first
        /// branch's decision carries over to the later ones.
        /// </summary>
        private TGSPTable DoExecuteSelectSQL(TSQLSelectInfos ASQLInfo, bool ANeedPrimaryKey, bool AForceRuntime)
        {
            TGSPTable result = null;
            // Into is allowed only at top level; nested selects, loop bodies and create-as-select
            // run with a raised level.
            if (FSelectSQLLevel > 0 && !string.IsNullOrEmpty(ASQLInfo[0].Into))
            {
                BRITETIXException.BRITETIXError("不允许有Into子句", -1);
            }
            // Writing into a table needs a key, so an Into clause overrides the caller and
            // requests a primary key.
            if (!string.IsNullOrEmpty(ASQLInfo[0].Into))
            {
                ANeedPrimaryKey = true;
            }

            int i;
            TGSPTable ALeftTable;
            TGSPTable ARightTable;
            TGSPTable union;
            string databaseName;
            string tableName;
            TGSPDatabase database;
            bool isNewDatabase;
            TGSPSelectTablePrimaryKeyHandleType handleType;
            if (ANeedPrimaryKey)
            {
                handleType = TGSPSelectTablePrimaryKeyHandleType.htNeed;
            }
            else
            {
                handleType = TGSPSelectTablePrimaryKeyHandleType.htIgnore;
            }
            for (i = 0; i < ASQLInfo.Count; i++)
            {
                if (ASQLInfo[i].FromInfos == null)
                {
                    ALeftTable = DoQuerySQLTable(ASQLInfo[i]);
                }
                else
                {
                    FSelectSQLLevel++;
                    try
                    {
                        ARightTable = DoExecuteSelectSQL(ASQLInfo[i].FromInfos, false, true);
                        ALeftTable = ARightTable;
                    }
                    finally
                    {
                        FSelectSQLLevel--;
                    }
                }
                if (i == 0)
                {
                    result = DoExecuteSingleSelectSQL(ALeftTable, ASQLInfo[i], ref handleType);
                }
                else
                {
                    // In schema-only mode only the first branch is built; later union branches are
                    // not run at all.
                    if (FSchemaOnly)
                    {
                        break;
                    }
                    union = DoExecuteSingleSelectSQL(ALeftTable, ASQLInfo[i], ref handleType);
                    // A plain UNION asks for duplicates to be removed, while UNION ALL keeps them.
                    UnionTable(union, result, !ASQLInfo[i].UnionAll);
                }
            }
            // The result rows move into a new normal table named by Into. The database is created
            // when missing, and result is replaced by that stored table. That table is what the
            // select returns, and it is not collected in FResultTables.
            if (!string.IsNullOrEmpty(ASQLInfo[0].Into))
            {
                BRITETIXHelper.ExtractTableName(ASQLInfo[0].Into, out databaseName, out tableName, false);
                database = GetDatabase(databaseName, out isNewDatabase);
                result = DoAddTempTableToModel(result, database, tableName, null);
                database.Tables.Add(result);
                if (isNewDatabase)
                {
                    database.LogCommand = result.TableSchema.CommandEnable;
                    FModel.Add(database);
                }
            }
            if (FSelectSQLLevel == 0 && string.IsNullOrEmpty(ASQLInfo[0].Into))
            {
                FResultTables.Add(result);
            }
            // Only a caller asking for runtime gets the switch, and only when IsAlone reports true
            // for the result.
            if (AForceRuntime && result.IsAlone())
            {
                result.Mode = TGSPMode.gmRuntime;
            }
            return result;
        }

        /// <summary>
        /// Compares the name with every field already expanded, ignoring case, and reports a
        /// duplicate. Fields added later by star expansion are not checked here.
        /// </summary>
        public void DoExecuteSingleSelectSQL_ExpandSelectFields_CheckDuplicateFieldName(string AFieldName, List<TGSPSelectFieldInfo> ASelectFields)
        {
            for (int i = 0; i < ASelectFields.Count; i++)
            {
                if (ASelectFields[i].FieldName.ToLower().Equals(AFieldName.ToLower()))
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("字段名{0}重复", AFieldName), -1);
                }
            }
        }

        /// <summary>
        /// Detects an aggregate call and strips it to its argument, returning stNone when no
        /// aggregate is found. Aggregates are only recognized when the select has a group by. The
        /// leading name must be Sum, Count, Max, Min or Average in any case, and the text must end
        /// with a closing bracket.
        /// </summary>
        public TGSPStatType DoExecuteSingleSelectSQL_ExpandSelectFields_ParserStatType(ref string AExpr, TSQLSelectInfo ASelectInfo)
        {
            TGSPStatType result = TGSPStatType.stNone;
            if (ASelectInfo.GroupBy.Count == 0)
            {
                return result;
            }
            // Worked example: " sum( Qty ) " trims to "sum( Qty )" of length 10, the bracket sits
            // at index 3, the name "sum" gives stSum, and the argument becomes Substring(4, 5),
            // that is " Qty ".
            AExpr = AExpr.Trim();
            if (!AExpr.EndsWith(")"))
            {
                return result;
            }
            string FieldName = "";
            int index = AExpr.IndexOf('(');
            if (index == -1)
            {
                return result;
            }
            FieldName = AExpr.Substring(0, index).Trim();
            if (FieldName.ToLower().Equals("Sum".ToLower()))
            {
                result = TGSPStatType.stSum;
            }
            else if (FieldName.ToLower().Equals("Count".ToLower()))
            {
                result = TGSPStatType.stCount;
            }
            else if (FieldName.ToLower().Equals("Max".ToLower()))
            {
                result = TGSPStatType.stMax;
            }
            else if (FieldName.ToLower().Equals("Min".ToLower()))
            {
                result = TGSPStatType.stMin;
            }
            else if (FieldName.ToLower().Equals("Average".ToLower()))
            {
                result = TGSPStatType.stAverage;
            }
            else
            {
                return result;
            }
            // The kept part runs from after the first opening bracket to just before the final
            // closing bracket, and AExpr is rewritten through ref for the caller.
            AExpr = AExpr.Substring(index + 1, AExpr.Length - index - 2);
            return result;
        }

        public void DoExecuteSingleSelectSQL_ExpandSelectFields_CheckGroupByField(List<TGSPSelectFieldInfo> ASelectFields, TSQLSelectInfo ASelectInfo)
        {
            if (ASelectInfo.GroupBy.Count == 0)
            {
                return;
            }
            for (int i = 0; i < ASelectFields.Count; i++)
            {
                TGSPSelectFieldInfo selectField = ASelectFields[i];
                if (selectField.StatType == TGSPStatType.stNone && ASelectInfo.GroupBy.IndexOf(selectField.FieldName) == -1)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("字段{0}不再GroupBy列表中，必须是统计字段", selectField.FieldName), -1);
                }
            }
        }

        /// <summary>
        /// Turns the select list into field infos in list order, then appends every table field not
        /// yet named when a star entry was present. Explicit fields therefore come first. For
        /// example, "*, Price" over ID, Name, Price gives Price, ID, Name, if the star entry lists
        /// no names.
        /// </summary>
        public void DoExecuteSingleSelectSQL_ExpandSelectFields(List<TGSPSelectFieldInfo> ASelectFields, TSQLSelectInfo ASelectInfo, TGSPTable AExecTable)
        {
            bool IsMatchAllField = false;
            List<string> matchFieldNames = new List<string>();
            for (int i = 0; i < ASelectInfo.Fields.Count; i++)
            {
                // A star entry only sets the flag and collects the names ExtractMatchAllFieldNames
                // returns. Those names, like explicit ones, are excluded from the star expansion
                // after the loop.
                if (ASelectInfo.Fields[i].FieldName[0] == '*')
                {
                    IsMatchAllField = true;
                    if (!BRITETIXHelper.ExtractMatchAllFieldNames(ASelectInfo.Fields[i].FieldName, matchFieldNames))
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", AExecTable.FullName, ASelectInfo.Fields[i].FieldName), -1);
                    }
                }
                else
                {
                    DoExecuteSingleSelectSQL_ExpandSelectFields_CheckDuplicateFieldName(ASelectInfo.Fields[i].FieldName, ASelectFields);
                    matchFieldNames.Add(ASelectInfo.Fields[i].FieldName);
                    string expr = ASelectInfo.Fields[i].Expr.Trim();
                    TGSPStatType statType = TGSPStatType.stNone;
                    TGSPRefPathType refPathType = TGSPRefPathType.rptUnknown;
                    TGSPFieldSchema refFieldSchema;
                    TGSPTableSchema refTableSchema;
                    TGSPParser parser;
                    // An empty expression means a plain column of the source table by name. It is
                    // copied as is, with the rptSelf path and no parser.
                    if (string.IsNullOrEmpty(expr))
                    {
                        refFieldSchema = AExecTable.TableSchema.FieldSchemas.Find(ASelectInfo.Fields[i].FieldName) as TGSPFieldSchema;
                        if (refFieldSchema == null)
                        {
                            BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", AExecTable.FullName, ASelectInfo.Fields[i].FieldName), -1);
                        }
                        refTableSchema = AExecTable.TableSchema;
                        refPathType = TGSPRefPathType.rptSelf;
                        parser = null;
                    }
                    else
                    {
                        statType = DoExecuteSingleSelectSQL_ExpandSelectFields_ParserStatType(ref expr, ASelectInfo);
                        refTableSchema = null;
                        refFieldSchema = null;
                        // A count is turned into a per-row value: a constant 1 for Count(*),
                        // otherwise 1 or a null integer depending on the argument being null.
                        // Group handling later counts the non-null values.
                        if (statType == TGSPStatType.stCount || statType == TGSPStatType.stExist)
                        {
                            if (expr == "*")
                            {
                                parser = TGSPParserFactory.CreateParser("1", true, false, AExecTable.TableSchema, null);
                            }
                            else
                            {
                                parser = TGSPParserFactory.CreateParser(string.Format("IIF({0} = Null, NullInteger, 1)", expr), true, false, AExecTable.TableSchema, null);
                            }
                        }
                        else
                        {
                            // A general expression is parsed against the table. When it is exactly
                            // one field reference, the referenced schemas and path kind are kept
                            // so DoAssignFieldValue can copy or follow the reference directly
                            // instead of evaluating.
                            parser = BRITETIXModelUtils.CreateParser(AExecTable, expr, true, true, true);
                            if (parser.VarCount == 1 && parser.Root.NodeType == TGEPNodeType.ntVar && parser.VarInfos[0].RefVarType() == TGSPRefVarType.rvtField)
                            {
                                refTableSchema = parser.VarInfos[0].TableSchema;
                                refFieldSchema = ((TGSPRefFieldInfo)parser.VarInfos[0]).FieldSchema;
                                refPathType = AExecTable.TableSchema.AnalyzeRefPathType(parser.VarInfos[0]);
                            }
                            // Sum, Max, Min and Average over string or boolean results are
                            // rejected, since group handling reads stat values as floating point
                            // numbers.
                            if (statType != TGSPStatType.stNone)
                            {
                                if ((new List<TGSPBaseDataType>(new TGSPBaseDataType[] { TGSPBaseDataType.bdtString, TGSPBaseDataType.bdtBoolean })).Contains(BRITETIXHelper.BaseDataTypeOf(BRITETIXHelper.TransDataType(parser.ResultDataType))))
                                {
                                    BRITETIXException.BRITETIXErrorFmt(string.Format("字段{0}数据类型非法", ASelectInfo.Fields[i].FieldName), -1);
                                }
                            }
                        }
                    }
                    // Expr holds the text after aggregate stripping, and any field properties from
                    // the select list are copied for use after the schema is built.
                    TGSPSelectFieldInfo selectField = new TGSPSelectFieldInfo();
                    selectField.Expr = expr;
                    selectField.FieldName = ASelectInfo.Fields[i].FieldName;
                    selectField.FieldPropDefs.Assign(ASelectInfo.Fields[i].FieldPropDefs);
                    selectField.RefFieldSchema = refFieldSchema;
                    selectField.StatType = statType;
                    selectField.RefTableSchema = refTableSchema;
                    selectField.RefPathType = refPathType;
                    selectField.Parser = parser;
                    ASelectFields.Add(selectField);
                }
            }
            // Star expansion adds each remaining source field as a plain self-copy with no
            // expression or parser.
            if (IsMatchAllField)
            {
                for (int i = 0; i < AExecTable.TableSchema.FieldSchemas.Count; i++)
                {
                    if (matchFieldNames.IndexOf(AExecTable.TableSchema.FieldSchemas[i].FieldName) == -1)
                    {
                        TGSPSelectFieldInfo selectField = new TGSPSelectFieldInfo();
                        selectField.Expr = string.Empty;
                        selectField.StatType = TGSPStatType.stNone;
                        selectField.FieldName = AExecTable.TableSchema.FieldSchemas[i].FieldName;
                        selectField.RefTableSchema = AExecTable.TableSchema;
                        selectField.RefFieldSchema = AExecTable.TableSchema.FieldSchemas[i];
                        selectField.RefPathType = TGSPRefPathType.rptSelf;
                        selectField.Parser = null;
                        ASelectFields.Add(selectField);
                    }
                }
            }
        }

        /// <summary>
        /// Copies alias and display names, the properties specific to foreign-key and enum fields,
        /// then the data type with its size. Callers run it right after creating the target field,
        /// so the target's kind is already final here.
        /// </summary>
        public void DoExecuteSingleSelectSQL_DoAssignFieldSchema(TGSPFieldSchema ASourceFieldSchema, TGSPFieldSchema ATargetFieldSchema)
        {
            ATargetFieldSchema.AliasName = ASourceFieldSchema.AliasName;
            ATargetFieldSchema.DisplayName = ASourceFieldSchema.DisplayName;
            switch (ATargetFieldSchema.FieldKind)
            {
                case TGSPFieldKind.fkForeignKey:
                    {
                        TGSPForeignKeyFieldSchema foreignKeyFieldSchema = (TGSPForeignKeyFieldSchema)ATargetFieldSchema;
                        foreignKeyFieldSchema.IsUnique = ASourceFieldSchema.IsUnique;
                        foreignKeyFieldSchema.MasterTableName = ((TGSPForeignKeyFieldSchema)ATargetFieldSchema).TableSchema.FullName;
                        foreignKeyFieldSchema.Aggregate = ((TGSPForeignKeyFieldSchema)ASourceFieldSchema).Aggregate;
                        foreignKeyFieldSchema.Relationship = ((TGSPForeignKeyFieldSchema)ASourceFieldSchema).Relationship;
                    }
                    break;
                case TGSPFieldKind.fkEnum:
                    ((TGSPEnumFieldSchema)(ATargetFieldSchema)).EnumNames = ((TGSPEnumFieldSchema)(ASourceFieldSchema)).EnumNames;
                    break;
            }

            // An expression-kind source becomes a text column in the result and returns before any
            // length or precision is copied, so the result holds the field's content as text.
            if (ASourceFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
            {
                ATargetFieldSchema.DataType = TGSPDataType.dtText;
                return;
            }

            // Only string and text lengths and decimal precision are carried over; other types
            // take just the data type.
            ATargetFieldSchema.DataType = ASourceFieldSchema.DataType;
            switch (ATargetFieldSchema.DataType)
            {
                case TGSPDataType.dtString:
                case TGSPDataType.dtText:
                    ATargetFieldSchema.StrLength = ASourceFieldSchema.StrLength;
                    break;
                case TGSPDataType.dtDecimal:
                    ATargetFieldSchema.Precision = ASourceFieldSchema.Precision;
                    break;
                case TGSPDataType.dtDateTime:
                    break;
            }
        }

        /// <summary>
        /// Chooses the result field kind for a source field. A parent-key foreign key stays a
        /// foreign key, and any other foreign key becomes normal data marked as an index field.
        /// Calculated, expression and null-expression fields become normal data holding plain
        /// values. Every other kind is kept. Extended properties are copied in their string form.
        /// </summary>
        public TGSPFieldSchema DoExecuteSingleSelectSQL_DoCreateTargetFieldSchema(TGSPFieldSchema ASourceFieldSchema, IGSPFieldSchemas ATargetFieldSchemas)
        {
            TGSPFieldSchema result;
            if (ASourceFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey)
            {
                if (((TGSPForeignKeyFieldSchema)ASourceFieldSchema).IsParentKey)
                {
                    result = ATargetFieldSchemas.Add(TGSPFieldKind.fkForeignKey) as TGSPFieldSchema;
                }
                else
                {
                    result = ATargetFieldSchemas.Add(TGSPFieldKind.fkNormalData) as TGSPFieldSchema;
                    result.IsIndexField = true;
                }
            }
            else if (ASourceFieldSchema.FieldKind == TGSPFieldKind.fkCalc ||
                ASourceFieldSchema.FieldKind == TGSPFieldKind.fkExpr ||
                ASourceFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
            {
                result = ATargetFieldSchemas.Add(TGSPFieldKind.fkNormalData) as TGSPFieldSchema;
            }
            else
            {
                result = ATargetFieldSchemas.Add(ASourceFieldSchema.FieldKind) as TGSPFieldSchema;
            }
            result.ExtPropDefs.AsString = ASourceFieldSchema.ExtPropDefs.AsString;
            return result;
        }

        /// <summary>
        /// Applies the property entries written in the select list after the schema was copied from
        /// the source, so an explicit property overrides the copied value.
        /// </summary>
        public void DoExecuteSingleSelectSQL_DoHandleFieldPropDefs(TGSPFieldSchema AFieldSchema, TGSPSelectFieldInfo ASelectFieldInfo)
        {
            for (int i = 0; i < ASelectFieldInfo.FieldPropDefs.Count; i++)
            {
                DoSetFieldProp(ref AFieldSchema, ASelectFieldInfo.FieldPropDefs[i]);
            }
        }

        /// <summary>
        /// Decides whether a field can be filled with the raw copy in
        /// DoAssignFieldValue_DoQuickAssignFieldValue. Both fields need the same data type and must
        /// not be nested tables or expression fields. A null-expression source needs a
        /// null-expression target, and the target must be able to hold every source value.
        /// </summary>
        public bool DoExecuteSingleSelectSQL_DoCheckDataStruMatched(TGSPFieldSchema ASourceFieldSchema, TGSPFieldSchema ATargetFieldSchema)
        {
            bool result = false;
            ///仅在目标表是临时表情况下，调用本函数才有意义，如果源表是物理表，则一定会返回false
            if (ASourceFieldSchema.DataType != ATargetFieldSchema.DataType)
            {
                return result;
            }
            if (ASourceFieldSchema.DataType == TGSPDataType.dtTable)
            {//源字段是嵌套表字段，则目标字段必须使用嵌套表字段
                return result;
            }
            if (ASourceFieldSchema.FieldKind == TGSPFieldKind.fkExpr || ATargetFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
            {//表达式字段不使用快速赋值
                return result;
            }
            if (ASourceFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
            {//源字段是空表达式字段，则目标字段一定是NullExpr
                if (ATargetFieldSchema.FieldKind != TGSPFieldKind.fkNullExprData)
                {
                    return result;
                }
            }
            // String rule: a target length of 0 accepts any source, otherwise the source length
            // must be nonzero and no larger. Source 10 into target 20 matches, while 20 into 10,
            // or 0 into 20, does not. Decimal sources need a precision no larger than the
            // target's.
            switch (ASourceFieldSchema.DataType)
            {
                case TGSPDataType.dtString:
                case TGSPDataType.dtText:
                    if (ATargetFieldSchema.StrLength != 0 && (ASourceFieldSchema.StrLength == 0 || ASourceFieldSchema.StrLength > ATargetFieldSchema.StrLength))
                    {
                        return result;
                    }
                    break;
                case TGSPDataType.dtDecimal:
                    if (ASourceFieldSchema.Precision > ATargetFieldSchema.Precision)
                    {
                        return result;
                    }
                    break;
            }
            //源字段和目标字段的数据结构匹配，可以快速赋值
            result = true;
            return result;
        }

        /// <summary>
        /// Builds the result table's schema from the expanded field infos, then fixes its primary
        /// key, checks the having clause and links each field info to its created target field. The
        /// result name comes from the select's own Name, else from a table name that is not a
        /// variable reference, else from the source table's name.
        /// </summary>
        public void DoExecuteSingleSelectSQL_BuildSelectTableSchema(List<TGSPSelectFieldInfo> ASelectFields, TGSPTable AResultTable, TGSPTable AExecTable, TSQLSelectInfo ASelectInfo, ref TGSPSelectTablePrimaryKeyHandleType APKHandleType)
        {
            // Schema changes happen in design mode; the table switches to load mode once the
            // schema is final, before any records are added.
            AResultTable.Mode = TGSPMode.gmDesign;
            TGSPSelectFieldInfo selectField;
            TGSPFieldSchema sourceFieldSchema, targetFieldSchema;
            TGSPFieldSchema targetChildSchema;
            TGSPFieldSchema sourceChildSchema;
            TGSPTableSchema sourceNestedTableSchema;
            TGSPTableSchema targetNestedTableSchema;
            string tableFullName = ASelectInfo.Name;
            if (string.IsNullOrEmpty(tableFullName) && !string.IsNullOrEmpty(ASelectInfo.TableName) && ASelectInfo.TableName[0] != '@')
            {
                tableFullName = ASelectInfo.TableName;
            }
            if (string.IsNullOrEmpty(tableFullName))
            {
                tableFullName = AExecTable.FullName;
            }
            AResultTable.TableSchema.FullName = tableFullName;
            AResultTable.TableSchema.PKMinVal = AExecTable.TableSchema.PKMinVal;
            for (int i = 0; i < ASelectFields.Count; i++)
            {
                selectField = ASelectFields[i];
                if (selectField.StatType == TGSPStatType.stNone)
                {
                    if (selectField.RefPathType != TGSPRefPathType.rptUnknown)
                    {
                        sourceFieldSchema = selectField.RefFieldSchema;
                        // A field of the source table itself follows the kind rules of
                        // DoCreateTargetFieldSchema. A field reached through a reference to
                        // another table keeps only the enum or nested-table kind, and otherwise
                        // becomes normal data.
                        if (selectField.RefTableSchema == AExecTable.TableSchema)
                        {
                            targetFieldSchema = DoExecuteSingleSelectSQL_DoCreateTargetFieldSchema(sourceFieldSchema, AResultTable.TableSchema.FieldSchemas);
                        }
                        else if (sourceFieldSchema.FieldKind == TGSPFieldKind.fkEnum || sourceFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
                        {
                            targetFieldSchema = AResultTable.TableSchema.AddFieldSchema(sourceFieldSchema.FieldKind);
                        }
                        else
                        {
                            targetFieldSchema = AResultTable.TableSchema.AddFieldSchema(TGSPFieldKind.fkNormalData);
                        }
                        // The result field takes the select-list name, which may differ from the
                        // source field's name when the select uses an alias.
                        targetFieldSchema.FieldName = selectField.FieldName;
                        DoExecuteSingleSelectSQL_DoAssignFieldSchema(sourceFieldSchema, targetFieldSchema);

                        if (!targetFieldSchema.FieldName.ToLower().Equals(sourceFieldSchema.FieldName.ToLower()))//切记字段名称比较时不要用"!="符号比较，它是严格区分大小写的，如sm_vender_name，和sm_Vender_Name，俩个字段的值大小写除了一个V的大小写不同，其余全相同。如果使用"!="比较，则结果不相同，从而把别名清除掉，导致设置后面字段属性（setfieldpropos）时，找不到对应的字段，抛异常。
                        {
                            targetFieldSchema.AliasName = string.Empty;
                        }
                        // A nested-table field gets its child fields rebuilt inside the result's
                        // nested schema with the same kind rules, keeping the child names.
                        if (targetFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
                        {
                            sourceNestedTableSchema = ((TGSPNestedTableFieldSchema)sourceFieldSchema).NestedTableSchema;
                            targetNestedTableSchema = ((TGSPNestedTableFieldSchema)targetFieldSchema).NestedTableSchema;
                            for (int j = 0; j < sourceNestedTableSchema.FieldSchemas.Count; j++)
                            {
                                sourceChildSchema = sourceNestedTableSchema.FieldSchemas[j];
                                targetChildSchema = DoExecuteSingleSelectSQL_DoCreateTargetFieldSchema(sourceChildSchema, targetNestedTableSchema.FieldSchemas);
                                targetChildSchema.FieldName = sourceChildSchema.FieldName;
                                DoExecuteSingleSelectSQL_DoAssignFieldSchema(sourceChildSchema, targetChildSchema);
                            }
                        }
                    }
                    else
                    {
                        // A computed expression column is plain data typed from the parser's
                        // result type.
                        targetFieldSchema = AResultTable.TableSchema.AddFieldSchema(TGSPFieldKind.fkNormalData);
                        targetFieldSchema.FieldName = selectField.FieldName;
                        if (selectField.StatType == TGSPStatType.stCount)
                        {
                            targetFieldSchema.DataType = TGSPDataType.dtLongInt;
                        }
                        else if (selectField.StatType == TGSPStatType.stAverage)
                        {
                            targetFieldSchema.DataType = TGSPDataType.dtDouble;
                        }
                        else
                        {
                            targetFieldSchema.DataType = BRITETIXHelper.TransDataType(selectField.Parser.ResultDataType);
                        }
                    }
                }
                else
                {
                    // Aggregate columns are plain data: Count is a long integer, Average a double,
                    // and Sum, Max and Min take the parser's result type.
                    targetFieldSchema = AResultTable.TableSchema.AddFieldSchema(TGSPFieldKind.fkNormalData);
                    targetFieldSchema.FieldName = selectField.FieldName;
                    if (selectField.StatType == TGSPStatType.stCount)
                    {
                        targetFieldSchema.DataType = TGSPDataType.dtLongInt;
                    }
                    else if (selectField.StatType == TGSPStatType.stAverage)
                    {
                        targetFieldSchema.DataType = TGSPDataType.dtDouble;
                    }
                    else
                    {
                        targetFieldSchema.DataType = BRITETIXHelper.TransDataType(selectField.Parser.ResultDataType);
                    }
                }
                // Applied last for every column, so properties written in the select list win over
                // anything copied from the source.
                DoExecuteSingleSelectSQL_DoHandleFieldPropDefs(targetFieldSchema, selectField);
            }

            //修饰主键字段的代码
            int pkCount = 0;
            // Only the first primary key is kept; every later one becomes normal data. With key
            // fields A and B, B is demoted and pkCount still ends above zero.
            for (int i = 0; i < AResultTable.TableSchema.FieldSchemas.Count; i++)
            {
                targetFieldSchema = AResultTable.TableSchema.FieldSchemas[i];
                if (targetFieldSchema.FieldKind == TGSPFieldKind.fkPrimaryKey)
                {
                    pkCount++;
                    if (pkCount > 1)
                    {
                        AResultTable.TableSchema.ChangeFieldKind(i, TGSPFieldKind.fkNormalData);
                    }
                }
            }
            // With no primary key, foreign keys are turned into normal data, and a requested key
            // changes to htAdd. An existing key satisfies a request, which then becomes htIgnore.
            // An htAdd carried from an earlier union branch stays htAdd.
            if (pkCount == 0)
            {
                for (int i = 0; i < AResultTable.TableSchema.FieldSchemas.Count; i++)
                {
                    targetFieldSchema = AResultTable.TableSchema.FieldSchemas[i];
                    if (targetFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey)
                    {
                        AResultTable.TableSchema.ChangeFieldKind(i, TGSPFieldKind.fkNormalData);
                    }
                }
                if (APKHandleType == TGSPSelectTablePrimaryKeyHandleType.htNeed)
                {
                    APKHandleType = TGSPSelectTablePrimaryKeyHandleType.htAdd;
                }
            }
            else if (APKHandleType == TGSPSelectTablePrimaryKeyHandleType.htNeed)
            {
                APKHandleType = TGSPSelectTablePrimaryKeyHandleType.htIgnore;
            }
            string uniqueName;
            int fieldSchemaCount = AResultTable.TableSchema.FieldSchemas.Count;
            // With htAdd, any primary key left is demoted and a new key field is appended. Its
            // name is built from "_ID" without clashing, and it is tagged with AddByCodeTag. Being
            // last, it keeps field indices in step with select field indices.
            if (APKHandleType == TGSPSelectTablePrimaryKeyHandleType.htAdd)
            {
                for (int i = 0; i < fieldSchemaCount; i++)
                {
                    if (AResultTable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkPrimaryKey)
                    {
                        AResultTable.TableSchema.ChangeFieldKind(i, TGSPFieldKind.fkNormalData);
                    }
                }
                uniqueName = BRITETIXHelper.GetUniqueFieldName(AResultTable.TableSchema, "_ID");
                IGSPFieldSchema pkFieldSchema = AResultTable.TableSchema.AddFieldSchema(TGSPFieldKind.fkPrimaryKey);
                pkFieldSchema.FieldName = uniqueName;
                pkFieldSchema.Tag = AddByCodeTag;
            }

            // The result switches to load mode before records are added. A having clause is parsed
            // here against the finished schema only to catch errors early; the parser is not kept,
            // since HandleHaving builds its own filter.
            AResultTable.Mode = TGSPMode.gmLoad;
            //用于判断Having表达式是否合法
            if (!string.IsNullOrEmpty(ASelectInfo.Having))
            {
                try
                {
                    BRITETIXModelUtils.CreateFilterParser(AResultTable, ASelectInfo.Having, true, true);
                }
                catch (Exception e)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("Having条件非法，{0}", e.Message), e);
                }
            }

            //创建运行期出值临时表
            for (int i = 0; i < ASelectFields.Count; i++)
            {
                // Each field info is linked to its result field by name. Only infos with a known
                // reference path get DataStruMatched; the others go through evaluation in
                // DoAssignFieldValue.
                selectField = ASelectFields[i];
                selectField.FieldSchema = AResultTable.TableSchema.FindFieldSchemaByName(selectField.FieldName);
                if (selectField.RefPathType != TGSPRefPathType.rptUnknown)
                {
                    selectField.DataStruMatched = DoExecuteSingleSelectSQL_DoCheckDataStruMatched(selectField.RefFieldSchema, selectField.FieldSchema);
                }
            }
        }

        /// <summary>
        /// Fills the result with one record per source record matching the where clause. Each
        /// record is built by DoAssignFieldValue and then appended. A failing where clause is
        /// reported with its message wrapped.
        /// </summary>
        public void DoExecuteSingleSelectSQL_BuildSelectTableRecords(List<TGSPSelectFieldInfo> ASelectFields, TGSPTable AExecTable, TSQLSelectInfo ASelectInfo, TGSPTable AResultTable)
        {
            TGSPRecord resultRecord;
            TGSPRecordList recordList = null;
            try
            {
                recordList = AExecTable.CreateRecordObjectList(ASelectInfo.Where, false, true);
            }
            catch (Exception e)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("Where条件非法，{0}", e.Message), e);
            }
            //为了提升性能，减少ref对象的重复创建次数
            TGSPRefProviders refProviders = new TGSPRefProviders();
            // One provider set is shared by every row's evaluation and disposed when the loop
            // ends.
            using (refProviders)
            {
                for (int j = 0; j < recordList.Count; j++)
                {
                    resultRecord = AResultTable.CreateRecord();
                    // The select field infos are passed as update field infos; a new list is built
                    // from them for each row.
                    DoAssignFieldValue(new List<TGSPUpdateFieldInfo>(ASelectFields.ToArray()), recordList[j], resultRecord, refProviders);
                    AResultTable.Insert(-1, resultRecord);
                }
            }

        }

        /// <summary>
        /// Reports whether sorting on the given fields needs runtime mode, which is the case when
        /// any of them is a calculated, null-expression or expression field. A null name list
        /// checks every field of the schema.
        /// </summary>
        public bool DoExecuteSingleSelectSQL_NeedRuntime(TGSPFieldSchemas AFieldSchemas, TDelimiterStrings AFieldNames)
        {
            bool result = false;
            string field_name;
            int posPaceChar;
            if (AFieldNames != null)
            {
                for (int i = 0; i < AFieldNames.Count; i++)
                {
                    field_name = AFieldNames[i];
                    // A sort entry may carry a direction after a space, so only the part before
                    // the first space is looked up: "Price desc" checks the field Price.
                    posPaceChar = field_name.IndexOf(' ');
                    if (posPaceChar >= 0)
                    {
                        field_name = field_name.Substring(0, posPaceChar).Trim();
                    }
                    TGSPFieldSchema aFieldSchema = AFieldSchemas.FindObj(field_name);
                    if (aFieldSchema.FieldKind == TGSPFieldKind.fkCalc ||
                        aFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData ||
                        aFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            else
            {
                for (int i = 0; i < AFieldSchemas.Count; i++)
                {
                    TGSPFieldSchema aFieldSchema = AFieldSchemas[i];
                    if (aFieldSchema.FieldKind == TGSPFieldKind.fkCalc ||
                        aFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData ||
                        aFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// SELECT语句的group by子句处理
        /// </summary>
        /// <param name="AResultTable"></param>
        /// <param name="ASelectFields"></param>
        /// <param name="ASelectInfo"></param>
        public void DoExecuteSingleSelectSQL_HandleGroupBy(TGSPTable AResultTable, List<TGSPSelectFieldInfo> ASelectFields, TSQLSelectInfo ASelectInfo)
        {
            if (ASelectInfo.GroupBy.Count == 0)
            {
                return;
            }
            int i, j, n, m, k;
            List<int> indexList;
            List<TGSPFieldSchema> fieldSchemaList;
            // Group fields are joined with ";" into one sort expression, for example "Dept;Year",
            // so records of one group end up next to each other.
            string tempExpr = ASelectInfo.GroupBy[0];
            for (i = 1; i < ASelectInfo.GroupBy.Count; i++)
            {
                tempExpr = tempExpr + ";" + ASelectInfo.GroupBy[i];
            }
            if (DoExecuteSingleSelectSQL_NeedRuntime(AResultTable.TableSchema.FieldSchemas, ASelectInfo.GroupBy))
            {
                AResultTable.Mode = TGSPMode.gmRuntime;
            }
            AResultTable.Sort(tempExpr);
            AResultTable.Mode = TGSPMode.gmLoad;
            //首先统计待统计的列
            indexList = new List<int>();
            for (i = 0; i < ASelectFields.Count; i++)
            {
                if (ASelectFields[i].StatType != TGSPStatType.stNone)
                {
                    indexList.Add(i);
                }
            }
            fieldSchemaList = new List<TGSPFieldSchema>();
            for (i = 0; i < ASelectInfo.GroupBy.Count; i++)
            {
                fieldSchemaList.Add(AResultTable.TableSchema.FieldSchemas.FindObj(ASelectInfo.GroupBy[i]));
            }
            TGSPField oFieldValue;
            double oCurrValue;
            bool isRecordChanged = false;
            // Scans from the end. For record i, j walks back while the group values match, and j++
            // then points at the first record of the run. Single-record groups (j == i) are left
            // untouched, keeping the values written during record building.
            for (i = AResultTable.RecordCount - 1; i >= 1; i--)
            {
                for (j = i - 1; j >= 0; j--)
                {
                    if (!BRITETIXModelUtils.IsSameRecordValue(AResultTable[i], AResultTable[j], fieldSchemaList))
                    {
                        break;
                    }
                }
                j++;
                if (j < i)
                {
                    // One non-null counter per aggregate column, reset for every group.
                    int[] count = new int[indexList.Count];
                    for (k = 0; k < indexList.Count; k++)
                    {
                        n = indexList[k];
                        if (AResultTable[j].GetNullVal(AResultTable.TableSchema.FieldSchemas[n]))
                        {
                            ASelectFields[n].StatIsNull = true;
                            ASelectFields[n].StatBuffer = 0;
                        }
                        else
                        {
                            ASelectFields[n].StatIsNull = false;
                            ASelectFields[n].StatBuffer = AResultTable[j].GetFloatVal(AResultTable.TableSchema.FieldSchemas[n]);
                            count[k] = 1;
                        }
                    }
                    // Folds records i down to j+1 into the buffers, skipping nulls, and removes
                    // each one after it is read. Example for Sum over 5, null, 7: the seed is 5
                    // with count 1, 7 makes 12 with count 2, and the null is skipped.
                    for (k = i; k > j; k--)
                    {
                        for (n = 0; n < indexList.Count; n++)
                        {
                            m = indexList[n];
                            if (!AResultTable[k].GetNullVal(AResultTable.TableSchema.FieldSchemas[m]))
                            {
                                count[n]++;
                                oCurrValue = AResultTable[k].GetFloatVal(AResultTable.TableSchema.FieldSchemas[m]);
                                TGSPSelectFieldInfo oStatInfo = ASelectFields[m];
                                oStatInfo.StatIsNull = false;
                                switch (oStatInfo.StatType)
                                {
                                    case TGSPStatType.stSum:
                                    case TGSPStatType.stAverage:
                                        oStatInfo.StatBuffer = GrandSysUtils.DoubleAdd(oStatInfo.StatBuffer, oCurrValue);
                                        break;
                                    case TGSPStatType.stMax:
                                        // The buffer is replaced when CompareValue of buffer and
                                        // current value returns -1, or when this is the first
                                        // non-null value, so a group whose first record was null
                                        // does not keep the seed 0.
                                        if (count[n] == 1 || GrandSysUtils.CompareValue(oStatInfo.StatBuffer, oCurrValue) == -1)
                                        {
                                            oStatInfo.StatBuffer = oCurrValue;
                                        }
                                        break;
                                    case TGSPStatType.stMin:
                                        if (count[n] == 1 || GrandSysUtils.CompareValue(oStatInfo.StatBuffer, oCurrValue) == 1)
                                        {
                                            oStatInfo.StatBuffer = oCurrValue;
                                        }
                                        break;
                                }
                            }
                        }
                        // Each folded record is removed once its values are read; only record j
                        // stays to represent the group.
                        AResultTable.Records.RemoveAt(k);
                        isRecordChanged = true;
                    }
                    // Writes the results into record j. Average divides the sum by the non-null
                    // count (12 / 2 = 6 in the example above), Count writes the non-null count,
                    // and integer columns receive the rounded buffer.
                    for (n = 0; n < indexList.Count; n++)
                    {
                        m = indexList[n];
                        oFieldValue = BRITETIXModelUtils.ProxyField(AResultTable.Records[j], m, false);
                        TGSPSelectFieldInfo oStatInfo = ASelectFields[m];
                        switch (oStatInfo.StatType)
                        {
                            case TGSPStatType.stAverage:
                                if (oStatInfo.StatIsNull)
                                {
                                    oFieldValue.IsNull = true;
                                }
                                else if (count[n] == 0)
                                {
                                    oFieldValue.AsFloat = 0;
                                }
                                else
                                {
                                    oFieldValue.AsFloat = oStatInfo.StatBuffer / count[n];
                                }
                                break;
                            case TGSPStatType.stMax:
                            case TGSPStatType.stMin:
                                if (count[n] == 0 || oStatInfo.StatIsNull)
                                {
                                    oFieldValue.IsNull = true;
                                }
                                else if (oFieldValue.BaseDataType == TGSPBaseDataType.bdtInteger)
                                {
                                    oFieldValue.AsInteger = (int)GrandSysUtils.Round(oStatInfo.StatBuffer);
                                }
                                else if (oFieldValue.BaseDataType == TGSPBaseDataType.bdtInt64)
                                {
                                    oFieldValue.AsInt64 = (long)GrandSysUtils.Round(oStatInfo.StatBuffer);
                                }
                                else
                                {
                                    oFieldValue.AsFloat = oStatInfo.StatBuffer;
                                }
                                break;
                            case TGSPStatType.stCount:
                                oFieldValue.AsInteger = count[n];
                                break;
                            default:
                                if (oStatInfo.StatIsNull)
                                {
                                    oFieldValue.IsNull = true;
                                }
                                else if (oFieldValue.BaseDataType == TGSPBaseDataType.bdtInteger)
                                {
                                    oFieldValue.AsInteger = (int)GrandSysUtils.Round(oStatInfo.StatBuffer);
                                }
                                else if (oFieldValue.BaseDataType == TGSPBaseDataType.bdtInt64)
                                {
                                    oFieldValue.AsInt64 = (long)GrandSysUtils.Round(oStatInfo.StatBuffer);
                                }
                                else
                                {
                                    oFieldValue.AsFloat = oStatInfo.StatBuffer;
                                }
                                break;
                        }
                    }
                    // The next pass resumes just before this group's first record once the outer
                    // loop decrements i.
                    i = j;
                }
            }
            if (isRecordChanged)
            {
                // Removal leaves gaps in record numbers, so FRecNo is rewritten from 0 up.
                for (i = 0; i < AResultTable.RecordCount; i++)
                {
                    AResultTable[i].FRecNo = i;
                }
            }
        }

        /// <summary>
        /// Filters the grouped result by the having clause in runtime mode. Only when some records
        /// fail is the record list rebuilt with the survivors, which are renumbered from 0.
        /// </summary>
        public void DoExecuteSingleSelectSQL_HandleHaving(TGSPTable AResultTable, TSQLSelectInfo ASelectInfo)
        {
            if (string.IsNullOrEmpty(ASelectInfo.Having))
            {
                return;
            }
            AResultTable.Mode = TGSPMode.gmRuntime;
            TGSPRecordList records = AResultTable.CreateRecordObjectList(ASelectInfo.Having, true, false);
            AResultTable.Mode = TGSPMode.gmLoad;
            if (records.Count < AResultTable.RecordCount)
            {
                AResultTable.Records.Clear();
                for (int i = 0; i < records.Count; i++)
                {
                    TGSPRecord record = records[i];
                    record.FRecNo = i;
                    AResultTable.Records.Add(record);
                }
            }
        }

        /// <summary>
        /// Joins the order entries with ";" and sorts. When a sort field needs runtime mode, the
        /// table is switched to it and left in that mode.
        /// </summary>
        public void DoExecuteSingleSelectSQL_HandleOrderBy(TGSPTable AResultTable, TSQLSelectInfo ASelectInfo)
        {
            if (ASelectInfo.OrderBy.Count == 0)
            {
                return;
            }

            int i;
            string orderExpr = ASelectInfo.OrderBy[0];
            for (i = 1; i < ASelectInfo.OrderBy.Count; i++)
            {
                orderExpr = orderExpr + ";" + ASelectInfo.OrderBy[i];
            }
            if (DoExecuteSingleSelectSQL_NeedRuntime(AResultTable.TableSchema.FieldSchemas, ASelectInfo.OrderBy))
            {
                AResultTable.Mode = TGSPMode.gmRuntime;
            }

            AResultTable.Sort(orderExpr);
        }

        /// <summary>
        /// Removes duplicate rows while keeping the surviving rows in their earlier order. Rows are
        /// compared on every field whose Tag is null, which leaves out the tagged key added by the
        /// schema builder; otherwise its unique values would make every row distinct.
        /// </summary>
        public void DoExecuteSingleSelectSQL_HandleDistinct(TGSPTable AResultTable, TSQLSelectInfo ASelectInfo)
        {
            if (!ASelectInfo.Distinct)
            {
                return;
            }
            if (DoExecuteSingleSelectSQL_NeedRuntime(AResultTable.TableSchema.FieldSchemas, null))
            {
                AResultTable.Mode = TGSPMode.gmRuntime;
            }
            AResultTable.Mode = TGSPMode.gmLoad;
            int i, j, n;
            List<TGSPFieldSchema> fieldSchemaList;
            string orderExpr = "";
            fieldSchemaList = new List<TGSPFieldSchema>();
            foreach (TGSPFieldSchema fieldSchema in AResultTable.TableSchema.FieldSchemas)
            {
                if (fieldSchema.Tag == null)
                {
                    orderExpr = orderExpr + ";" + fieldSchema.FieldName;
                    fieldSchemaList.Add(fieldSchema);
                }
            }
            orderExpr = orderExpr.Substring(1);
            //为了方便排序后返回结果，这里使用Tag属性来记录插入时候的顺序
            for (i = 0; i < AResultTable.RecordCount; i++)
            {
                AResultTable[i].Tag = i;
            }
            // After sorting, equal rows are adjacent. Each run is reduced to its first row by the
            // same backward scan as group by, so rows (x), (y), (x) become one x and one y.
            AResultTable.Sort(orderExpr);
            bool isRecordChanged = false;
            for (i = AResultTable.RecordCount - 1; i >= 1; i--)
            {
                for (j = i - 1; j >= 0; j--)
                {
                    if (!BRITETIXModelUtils.IsSameRecordValue(AResultTable[i], AResultTable[j], fieldSchemaList))
                    {
                        break;
                    }
                }
                j++;
                if (j < i)
                {
                    for (n = i; n > j; n--)
                    {
                        AResultTable.Records.RemoveAt(n);
                        isRecordChanged = true;
                    }
                    i = j;
                }
            }
            if (isRecordChanged)
            {
                for (i = 0; i < AResultTable.RecordCount; i++)
                {
                    AResultTable[i].FRecNo = i;
                }
            }
            // Sorting on the stored Tag puts the surviving rows back in their original order
            // before the tags are cleared.
            AResultTable.Sort("@Tag");
            for (i = 0; i < AResultTable.RecordCount; i++)
            {
                AResultTable[i].Tag = null;
            }
        }

        /// <summary>
        /// Keeps only the first Top records by removing from the end. Five records with Top "2"
        /// lose indices 4, 3 and 2, and a zero or negative count removes every record. Text that is
        /// not an integer makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public void DoExecuteSingleSelectSQL_HandleTop(TGSPTable AResultTable, TSQLSelectInfo ASelectInfo)
        {
            if (string.IsNullOrEmpty(ASelectInfo.Top))
            {
                return;
            }
            int topCount = Convert.ToInt32(ASelectInfo.Top);
            if (topCount >= AResultTable.RecordCount)
            {
                return;
            }
            AResultTable.Mode = TGSPMode.gmLoad;
            for (int i = AResultTable.RecordCount - 1; i >= topCount; i--)
            {
                AResultTable.Records.RemoveAt(i);
            }

        }

        /// <summary>
        /// Builds one select branch over AExecTable as a new temporary table owned by the source
        /// table's model, with commands disabled. The stages run in a fixed order. Group by comes
        /// before having so having sees aggregates, distinct comes before order by, and top comes
        /// last so it keeps the first rows of the final order.
        /// </summary>
        private TGSPTable DoExecuteSingleSelectSQL(TGSPTable AExecTable, TSQLSelectInfo ASelectInfo, ref TGSPSelectTablePrimaryKeyHandleType APKHandleType)
        {
            TGSPTable result;
            List<TGSPSelectFieldInfo> selectFields = new List<TGSPSelectFieldInfo>();
            TGSPTable resultTable = null;
            DoExecuteSingleSelectSQL_ExpandSelectFields(selectFields, ASelectInfo, AExecTable);
            resultTable = new TGSPTempTableWrapper(null, FModel.GEPEngine, null);
            resultTable.TableSchema.CommandEnable = false;
            if (AExecTable.Model != null)
            {
                ((TGSPTempTable)resultTable).Model = AExecTable.Model;
            }
            try
            {
                DoExecuteSingleSelectSQL_BuildSelectTableSchema(selectFields, resultTable, AExecTable, ASelectInfo, ref APKHandleType);
            }
            catch (Exception)
            {
                throw;
            }
            // Schema-only runs stop after the schema, leaving the result without records.
            if (!FSchemaOnly)
            {
                DoExecuteSingleSelectSQL_BuildSelectTableRecords(selectFields, AExecTable, ASelectInfo, resultTable);
                DoExecuteSingleSelectSQL_HandleGroupBy(resultTable, selectFields, ASelectInfo);
                DoExecuteSingleSelectSQL_HandleHaving(resultTable, ASelectInfo);
                DoExecuteSingleSelectSQL_HandleDistinct(resultTable, ASelectInfo);
                DoExecuteSingleSelectSQL_HandleOrderBy(resultTable, ASelectInfo);
                DoExecuteSingleSelectSQL_HandleTop(resultTable, ASelectInfo);
            }
            result = resultTable;
            return result;
        }

        /// <summary>
        /// Compiles each SET item against the table. The target field must exist, and the
        /// expression's result type must be assignable to the target's data type. A bare single
        /// field reference also records the referenced schemas and path kind, so DoAssignFieldValue
        /// can copy it without evaluating.
        /// </summary>
        public void DoExecuteUpdateSQL_CompileFieldInfo(List<TGSPUpdateFieldInfo> AFieldInfos, TSQLUpdateInfo ASQLInfo, TGSPTable oExecTable)
        {
            for (int i = 0; i < ASQLInfo.Fields.Count; i++)
            {
                TGSPParser Parser;
                TGSPTableSchema RefTableSchema;
                TGSPFieldSchema RefFieldSchema;
                TGSPRefPathType RefPathType;
                TGSPFieldSchema TargetField = oExecTable.TableSchema.FieldSchemas.FindObj(ASQLInfo.Fields[i].FieldName);
                if (TargetField == null)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", oExecTable.FullName, ASQLInfo.Fields[i].FieldName), -1);
                }
                string SourceExpr = ASQLInfo.Fields[i].Expr.Trim();
                Parser = BRITETIXModelUtils.CreateParser(oExecTable, SourceExpr, true, true, true);
                if (!BRITETIXHelper.CanAssignTo(Parser.ResultDataType, TargetField.DataType))
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("数据类型不匹配", TargetField.FieldName), -1);
                }
                if (Parser.VarCount == 1 && Parser.Root.NodeType == TGEPNodeType.ntVar && Parser.VarInfos[0].RefVarType() == TGSPRefVarType.rvtField)
                {
                    RefTableSchema = Parser.VarInfos[0].TableSchema;
                    RefFieldSchema = ((TGSPRefFieldInfo)Parser.VarInfos[0]).FieldSchema;
                    RefPathType = oExecTable.TableSchema.AnalyzeRefPathType(Parser.VarInfos[0]);
                }
                else
                {
                    RefTableSchema = null;
                    RefFieldSchema = null;
                    RefPathType = TGSPRefPathType.rptUnknown;
                }
                TGSPUpdateFieldInfo FieldInfo = new TGSPUpdateFieldInfo();
                FieldInfo.FieldSchema = TargetField;
                FieldInfo.RefTableSchema = RefTableSchema;
                FieldInfo.RefFieldSchema = RefFieldSchema;
                FieldInfo.RefPathType = RefPathType;
                FieldInfo.Parser = Parser;
                AFieldInfos.Add(FieldInfo);
            }
        }

        /// <summary>
        /// Updates matching records in place inside a transaction of the table's command center,
        /// with observers locked. Any failure, from compiling, filtering or assigning, rolls the
        /// transaction back and rethrows. The observers are unlocked in every case.
        /// </summary>
        private void DoExecuteUpdateSQL(TSQLUpdateInfo ASQLInfo)
        {
            TGSPTable oExecTable = DoQuerySQLTable(ASQLInfo);
            List<TGSPUpdateFieldInfo> FieldInfos = new List<TGSPUpdateFieldInfo>();
            oExecTable.Context.BeginLockObservers();
            try
            {
                oExecTable.Context.CommandCenter.BeginTransaction();
                try
                {
                    DoExecuteUpdateSQL_CompileFieldInfo(FieldInfos, ASQLInfo, oExecTable);
                    TGSPRecordList RecordList = null;
                    try
                    {
                        RecordList = oExecTable.CreateRecordObjectList(ASQLInfo.Where, false, true);
                    }
                    catch (Exception e)
                    {
                        // The message carries the where clause text, followed by the inner
                        // exception's message.
                        BRITETIXException.BRITETIXErrorFmt(string.Format("Where条件非法，{0}" + e.Message, ASQLInfo.Where), e);
                    }
                    //为了提升性能，减少ref对象的重复创建次数
                    TGSPRefProviders refProviders = new TGSPRefProviders();
                    using (refProviders)
                    {
                        for (int i = 0; i < RecordList.Count; i++)
                        {
                            // The record is both the source and the target, so fields assigned
                            // earlier in the SET list are already visible to later expressions.
                            DoAssignFieldValue(FieldInfos, RecordList[i], RecordList[i], refProviders);
                        }
                    }
                    oExecTable.Context.CommandCenter.EndTransaction();
                }
                catch
                {
                    oExecTable.Context.CommandCenter.Rollback();
                    throw;
                }
            }
            finally
            {
                oExecTable.Context.EndLockObservers();
            }
        }

        /// <summary>
        /// Runs a script with ATable as the default table for statements that name none. The
        /// transaction opens before the mode check, so a table not in runtime mode makes the catch
        /// roll that transaction back. EndTransaction is reached only after every statement ran,
        /// and any exception from the script rolls everything back.
        /// </summary>
        public static TGSPTable[] Execute(TGSPTable ATable, string ASQLText, bool ASchemaOnly)
        {
            ATable.ContextModel.BeginTransaction();
            TGSPTable[] result;
            try
            {
                if (ATable.Mode != TGSPMode.gmRuntime)
                {
                    BRITETIXException.BRITETIXError("当前操作只能在运行期执行", 46);
                }
                // The update count is cleared for the run. The value returned here is handed back
                // to ResetUpdateCount in the finally block, so the provider's count is restored
                // whatever the script did.
                int updateCount = ATable.ContextModel.ProviderCenter.ClearUpdateCount();
                ATable.ContextModel.Context.BeginLockObservers();
                TGSPSQLExecutor sqlExecutor = new TGSPSQLExecutor();
                try
                {
                    sqlExecutor.FTable = ATable;
                    sqlExecutor.FModel = sqlExecutor.FTable.ContextModel;
                    sqlExecutor.FSchemaOnly = ASchemaOnly;
                    sqlExecutor.DoExecuteSQLText(ASQLText);
                    result = sqlExecutor.FResultTables.ToArray();
                }
                finally
                {
                    ATable.ContextModel.Context.EndLockObservers();
                    ATable.ContextModel.ProviderCenter.ResetUpdateCount(updateCount);
                }
                ATable.ContextModel.EndTransaction();
            }
            catch
            {
                ATable.ContextModel.Rollback();
                throw;
            }
            return result;
        }

        /// <summary>
        /// An empty name gives the model's first database and is never flagged new. An unknown name
        /// creates a database with that name. Callers add the new database to the model only after
        /// filling it with tables.
        /// </summary>
        private TGSPDatabase GetDatabase(string ADatabaseName, out bool AIsNewDatabase)
        {
            AIsNewDatabase = false;
            TGSPDatabase result;
            if (string.IsNullOrEmpty(ADatabaseName))
            {
                result = (TGSPDatabase)FModel[0];
            }
            else
            {
                result = (TGSPDatabase)FModel.Find(ADatabaseName);
                if (result == null)
                {
                    result = (TGSPDatabase)FModel.New(ADatabaseName, "");
                    AIsNewDatabase = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a script with no default table, so every statement must name its table. Unlike the
        /// table overload, the runtime check happens before the transaction opens. The transaction,
        /// observer lock and update count are handled the same way.
        /// </summary>
        public static TGSPTable[] Execute(TGSPModel AModel, string ASQLText, bool ASchemaOnly)
        {
            if (AModel.Mode != TGSPMode.gmRuntime)
            {
                BRITETIXException.BRITETIXError("当前操作只能在运行期执行", 46);
            }
            AModel.BeginTransaction();
            TGSPTable[] result;

            try
            {
                int updateCount = AModel.ProviderCenter.ClearUpdateCount();
                AModel.Context.BeginLockObservers();
                TGSPSQLExecutor sqlExecutor = new TGSPSQLExecutor();
                try
                {
                    sqlExecutor.FModel = AModel;
                    sqlExecutor.FSchemaOnly = ASchemaOnly;
                    sqlExecutor.DoExecuteSQLText(ASQLText);
                    result = (sqlExecutor.FResultTables.ToArray());
                }
                finally
                {
                    AModel.Context.EndLockObservers();
                    AModel.ProviderCenter.ResetUpdateCount(updateCount);
                }
                AModel.EndTransaction();

            }
            catch
            {
                AModel.Rollback();
                throw;
            }
            return result;
        }

        /// <summary>
        /// Resolves the table for a statement in a fixed order. An empty name gives FTable. A
        /// database-qualified name is looked up there. A name starting with '@' reads a table-typed
        /// variable. Any other name searches the databases by index, then the registered temp
        /// tables by IsSelfName. A name present in databases 0 and 1 resolves to database 0.
        /// </summary>
        private TGSPTable DoQuerySQLTable(TSQLTableInfo ASQLTableInfo)
        {
            TGSPTable result;
            if (string.IsNullOrEmpty(ASQLTableInfo.TableName))
            {
                result = FTable;
                if (result == null)
                {
                    BRITETIXException.BRITETIXError("SQL语句缺表名", -1);
                }
            }
            else if (!string.IsNullOrEmpty(ASQLTableInfo.DatabaseName))
            {
                result = FModel.FindTable(ASQLTableInfo.DatabaseName, ASQLTableInfo.TableName);
                if (result == null)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", ASQLTableInfo.SQLTable), -1);
                }
            }
            else
            {
                if (ASQLTableInfo.TableName[0] == '@')
                {
                    string tempVarCode = ASQLTableInfo.TableName.Substring(1).Trim();
                    IGSPVariable oVariable = FModel.Context.VariableRegister.Find(tempVarCode);
                    if (oVariable == null)
                    {
                        BRITETIXException.BRITETIXErrorFmt(String.Format("变量{0}没有定义", tempVarCode), -1);
                    }
                    if (oVariable.DataType != GdtTable)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}必须是表类型", tempVarCode), -1);
                    }
                    result = (TGSPTable)oVariable.Value.AsInterface;
                }
                else
                {
                    result = null;
                    for (int i = 0; i < FModel.DatabaseCount; i++)
                    {
                        result = FModel[i].FindTable(ASQLTableInfo.TableName);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                    //如果不是表，搜搜临时表注册缓存
                    for (int i = 0; i < FModel.TempTables.Count; i++)
                    {
                        if (((TGSPTempTable)(FModel.TempTables[i])).IsSelfName(ASQLTableInfo.TableName))
                        {
                            result = (TGSPTempTable)FModel.TempTables[i];
                            return result;
                        }
                    }
                }
                if (result == null)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", ASQLTableInfo.SQLTable), -1);
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a temporary result into a normal table of ADatabase. The schema is assigned from
        /// the temp table, optional property definitions are applied, the table is renamed, and
        /// each record is re-owned and moved. The primary-key counter carries over, and the temp
        /// table's list is cleared so the records belong only to the new table.
        /// </summary>
        private TGSPTable DoAddTempTableToModel(TGSPTable ATempTable, TGSPDatabase ADatabase, string ATableName, BRITETIXKeyValueItems ATablePropDefs)
        {
            // A database in design mode is moved to load mode before the new table is created in
            // it.
            if (ADatabase.Mode == TGSPMode.gmDesign)
            {
                ADatabase.Mode = TGSPMode.gmLoad;
            }
            ATempTable.Mode = TGSPMode.gmLoad;

            TGSPTable table = ADatabase.Tables.New(TGSPTableKind.tkNormalTable);
            table.TableSchema.Assign(ATempTable.TableSchema);
            if (ATablePropDefs != null)
            {
                GSPSQLExecutor.SetTablePropDefs(table, ATablePropDefs);
            }
            table.TableSchema.FullName = ATableName;
            table.Mode = TGSPMode.gmLoad;
            TGSPTable oChildTable = table;
            for (int i = 0; i < ATempTable.RecordCount; i++)
            {
                TGSPRecord record = ATempTable[i];
                record.FOwner = oChildTable;
                oChildTable.Records.Add(record);
            }
            oChildTable.PKNewVal = ATempTable.PKNewVal;
            ATempTable.Records.Clear();
            return table;
        }

        /// <summary>
        /// Applies one named property to a field schema, matching keys without regard to case.
        /// FieldKind replaces the schema object, re-reads it by index and hands it back through
        /// ref. FieldName is ignored here. Enum names turn '|' into '\r', so "A|B|C" becomes
        /// "A\rB\rC". Keys specific to foreign-key, enum, calculated or null-expression fields cast
        /// to that schema class.
        /// </summary>
        private void DoSetFieldProp(ref TGSPFieldSchema AFieldSchema, TGSPKeyValueItem APropDef)
        {
            if (APropDef.Key.ToLower().Equals("FieldKind".ToLower()))
            {
                TGSPTableSchema oTableSchema = AFieldSchema.TableSchema;
                int oFieldIndex = AFieldSchema.Index;
                oTableSchema.FieldSchemas.ChangeFieldKind(oFieldIndex, BRITETIXHelper.StrToFieldKind(APropDef.Value));
                AFieldSchema = oTableSchema.FieldSchemas[oFieldIndex];
            }
            else if (APropDef.Key.ToLower().Equals("FieldName".ToLower()))
            {
                //nothing here
            }
            else if (APropDef.Key.ToLower().Equals("AliasName".ToLower()))
            {
                AFieldSchema.AliasName = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("DisplayName".ToLower()))
            {
                AFieldSchema.DisplayName = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("DataType".ToLower()))
            {
                AFieldSchema.DataType = BRITETIXHelper.StrToBRITETIXDataType(APropDef.Value);
            }
            else if (APropDef.Key.ToLower().Equals("Precision".ToLower()))
            {
                // Precision is cast to byte and StrLength to ushort. In an unchecked context an
                // out-of-range value wraps, so a precision of 300 becomes 44.
                AFieldSchema.Precision = (byte)APropDef.AsInteger;
            }
            else if (APropDef.Key.ToLower().Equals("IsIndexField".ToLower()))
            {
                AFieldSchema.IsIndexField = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("StrLength".ToLower()))
            {
                AFieldSchema.StrLength = (ushort)APropDef.AsInteger;
            }
            else if (APropDef.Key.ToLower().Equals("TrimSpace".ToLower()))
            {
                AFieldSchema.TrimSpace = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("CaseSensitive".ToLower()))
            {
                AFieldSchema.CaseSensitive = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("IgnoreZero".ToLower()))
            {
                AFieldSchema.IgnoreZero = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("IsUnique".ToLower()))
            {
                AFieldSchema.IsUnique = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("IsUniqueErrMsg".ToLower()))
            {
                AFieldSchema.IsUniqueErrMsg = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("Required".ToLower()))
            {
                AFieldSchema.Required = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("RequiredErrMsg".ToLower()))
            {
                AFieldSchema.RequiredErrMsg = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupKind".ToLower()))
            {
                AFieldSchema.LookupKind = BRITETIXHelper.StrToLookupKind(APropDef.Value);
            }
            else if (APropDef.Key.ToLower().Equals("LookupList".ToLower()))
            {
                AFieldSchema.LookupList = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupSQL".ToLower()))
            {
                AFieldSchema.LookupSQL = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupTableName".ToLower()))
            {
                AFieldSchema.LookupTableName = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupDescription".ToLower()))
            {
                AFieldSchema.LookupDescription = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupResult".ToLower()))
            {
                AFieldSchema.LookupResult = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupCondition".ToLower()))
            {
                AFieldSchema.LookupCondition = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("LookupNullStr".ToLower()))
            {
                AFieldSchema.LookupNullStr = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("DefaultExpr".ToLower()))
            {
                AFieldSchema.DefaultExpr = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("ReadonlyExpr".ToLower()))
            {
                AFieldSchema.ReadonlyExpr = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("ApplyUpdateEnabled".ToLower()))
            {
                AFieldSchema.ApplyUpdateEnabled = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("Aggregate".ToLower()))
            {
                ((TGSPForeignKeyFieldSchema)AFieldSchema).Aggregate = APropDef.AsBoolean;
            }
            else if (APropDef.Key.ToLower().Equals("Relationship".ToLower()))
            {
                ((TGSPForeignKeyFieldSchema)AFieldSchema).Relationship = BRITETIXHelper.StrToMasterDetailRelationship(APropDef.Value);
            }
            else if (APropDef.Key.ToLower().Equals("MasterTableName".ToLower()))
            {
                ((TGSPForeignKeyFieldSchema)AFieldSchema).MasterTableName = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("Constraint".ToLower()))
            {
                AFieldSchema.Constraint = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("ConstraintErrMsg".ToLower()))
            {
                AFieldSchema.ConstraintErrMsg = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("EnumNames".ToLower()))
            {
                ((TGSPEnumFieldSchema)AFieldSchema).EnumNames = APropDef.Value.Replace('|', '\r');
            }
            else if (APropDef.Key.ToLower().Equals("CalcExpr".ToLower()))
            {
                ((TGSPCalcFieldSchema)AFieldSchema).CalcExpr = APropDef.Value;
            }
            else if (APropDef.Key.ToLower().Equals("NullExpr".ToLower()))
            {
                ((TGSPNullExprDataFieldSchema)AFieldSchema).NullExpr = APropDef.Value;
            }
            else
            {
                // Any key not listed above is stored as an extended property: an existing entry
                // with that code is updated, otherwise a new entry is appended.
                IGSPExtPropDef extDef = AFieldSchema.ExtPropDefs.Find(APropDef.Key);
                if (extDef == null)
                {
                    extDef = AFieldSchema.ExtPropDefs.Insert(-1);
                    extDef.Code = APropDef.Key;
                }
                extDef.Value = APropDef.Value;
            }
        }

        /// <summary>
        /// Makes the target able to take the source rows. Both need the same field count, and each
        /// source type must be assignable to the target type at the same position. Target fields
        /// may not be calculated, expression, null-expression or nested tables. Where kinds differ,
        /// a target field that is not normal data is turned into normal data in design mode, and
        /// the old mode is restored.
        /// </summary>
        public void UnionTable_DoCheckTableSchema(TGSPTable AFromTable, TGSPTable AToTable, bool ADistinct)
        {
            int index;
            List<int> convertToNormalArray = null;
            if (AFromTable.TableSchema.FieldSchemas.Count != AToTable.TableSchema.FieldSchemas.Count)
            {
                BRITETIXException.BRITETIXTableError("两个表的结构不同", AToTable, 4029);
            }
            for (index = 0; index < AFromTable.TableSchema.FieldSchemas.Count; index++)
            {
                if (!BRITETIXHelper.CanAssignTo(AFromTable.TableSchema.FieldSchemas[index].DataType, AToTable.TableSchema.FieldSchemas[index].DataType))
                {
                    BRITETIXException.BRITETIXTableError("数据类型不匹配", AToTable, 17);
                }
                if (AToTable.TableSchema.FieldSchemas[index].FieldKind == TGSPFieldKind.fkCalc ||
                    AToTable.TableSchema.FieldSchemas[index].FieldKind == TGSPFieldKind.fkExpr ||
                    AToTable.TableSchema.FieldSchemas[index].FieldKind == TGSPFieldKind.fkNullExprData ||
                    AToTable.TableSchema.FieldSchemas[index].FieldKind == TGSPFieldKind.fkNestedTable)
                {
                    BRITETIXException.BRITETIXTableError("Union操作不支持计算字段、表达式字段、嵌套表字段", AToTable, 4030);
                }
                if (AToTable.TableSchema.FieldSchemas[index].FieldKind != AFromTable.TableSchema.FieldSchemas[index].FieldKind)
                {
                    if (AToTable.TableSchema.FieldSchemas[index].FieldKind != TGSPFieldKind.fkNormalData)
                    {
                        // The array is made on the first field to convert, so it stays null when
                        // there is none.
                        if (convertToNormalArray == null)
                            convertToNormalArray = new List<int>();
                        BRITETIXHelper.AppendIntegerArray<int>(index, convertToNormalArray, false);
                    }
                }
            }
            if (convertToNormalArray != null)
            {
                TGSPMode oOldMode = AToTable.Mode;
                AToTable.Mode = TGSPMode.gmDesign;
                foreach (int i in convertToNormalArray)
                {
                    AToTable.TableSchema.FieldSchemas.ChangeFieldKind(i, TGSPFieldKind.fkNormalData);
                }
                AToTable.Mode = oOldMode;
            }
        }

        /// <summary>
        /// Decides whether source records can be moved into the target as they are instead of
        /// copied. The target must have no parent-key fields. Every field pair needs the same kind
        /// and type, decimal precision must fit, string lengths must fit with 0 on the target
        /// meaning any, and nested-table fields rule it out.
        /// </summary>
        public bool UnionTable_CanMergeRecord(TGSPTable AFromTable, TGSPTable AToTable, bool ADistinct)
        {
            bool result = false;
            if (AToTable.TableSchema.ParentKeyFields.Count > 0)
            {
                return result;
            }
            for (int index = 0; index < AFromTable.TableSchema.FieldSchemas.Count; index++)
            {
                IGSPFieldSchema oFromFieldSchema = AFromTable.TableSchema.FieldSchemas[index];
                IGSPFieldSchema oToFieldSchema = AToTable.TableSchema.FieldSchemas[index];
                if (oFromFieldSchema.FieldKind != oToFieldSchema.FieldKind)
                {
                    return result;
                }
                if (oFromFieldSchema.DataType != oToFieldSchema.DataType)
                {
                    return result;
                }
                switch (oFromFieldSchema.DataType)
                {
                    case TGSPDataType.dtDateTime:
                    case TGSPDataType.dtBlob:
                        break;
                    case TGSPDataType.dtDecimal:
                        if (oFromFieldSchema.Precision > oToFieldSchema.Precision)
                        {
                            return result;
                        }
                        break;
                    case TGSPDataType.dtString:
                    case TGSPDataType.dtText:
                        if (oToFieldSchema.StrLength != 0)
                        {
                            if (oFromFieldSchema.StrLength == 0 || oFromFieldSchema.StrLength > oToFieldSchema.StrLength)
                            {
                                return result;
                            }
                        }
                        break;
                    case TGSPDataType.dtTable:
                        return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Copies one source record into a new target record field by field. A source key added by
        /// the schema builder is not copied; the target keeps its own key, and that key is recorded
        /// in oIDHash. For other key fields, the source key is applied only when it is not null and
        /// not already in oIDHash, and the final key is then recorded.
        /// </summary>
        public void UnionTable_AssignRecord(TGSPRecord AFromRecord, TGSPRecord AToRecord, BraletorHashtable oIDHash)
        {
            for (byte fieldIndex = 0; fieldIndex < AToRecord.FieldCount; fieldIndex++)
            {
                TGSPField sourceField = BRITETIXModelUtils.ProxyField(AFromRecord, fieldIndex, false);
                TGSPField targetField = BRITETIXModelUtils.ProxyField(AToRecord, fieldIndex, false);
                int ivalue = 0;
                if ((sourceField.FieldKind == TGSPFieldKind.fkPrimaryKey) && int.TryParse(Convert.ToString(sourceField.FieldSchema.Tag), out ivalue) && ivalue == AddByCodeTag)
                {
                    oIDHash.Add(targetField.AsInteger, targetField.AsInteger);
                }
                else
                {
                    BRITETIXModelUtils.InnerAssignFieldValue(AFromRecord, AToRecord, fieldIndex, fieldIndex);
                    if (targetField.FieldKind == TGSPFieldKind.fkPrimaryKey)
                    {
                        if (!sourceField.IsNull)
                        {
                            if (!oIDHash.Contains(sourceField.AsInteger))
                            {
                                targetField.AsInteger = sourceField.AsInteger;
                            }
                        }
                        oIDHash.Add(targetField.AsInteger, targetField.AsInteger);
                    }
                }
            }
        }

        /// <summary>
        /// Distinct handling for a union, comparing fields whose Tag is null, the same way as
        /// single-select distinct. Rows are sorted, equal runs are trimmed from the end, and the
        /// original order is restored through the record Tag. Here the tags are reset to 0
        /// afterwards.
        /// </summary>
        public void UnionTable_HandleDistinct(BraletorHashtable AAddRecordHash, TGSPTable AToTable)
        {
            int i, j, n;
            string orderExpr;
            List<TGSPFieldSchema> fieldSchemaList = new List<TGSPFieldSchema>();
            orderExpr = "";
            foreach (TGSPFieldSchema fieldSchema in AToTable.TableSchema.FieldSchemas)
            {
                if (fieldSchema.Tag == null)
                {
                    orderExpr = orderExpr + ";" + fieldSchema.FieldName;
                    fieldSchemaList.Add(fieldSchema);
                }
            }
            orderExpr = orderExpr.Substring(1);
            //为了方便排序后返回结果，这里使用Tag属性来记录插入时候的顺序
            for (i = 0; i < AToTable.RecordCount; i++)
            {
                // Each record's position is stored in its Tag so the original order can be
                // restored after sorting.
                AToTable[i].Tag = i;
            }
            AToTable.Sort(orderExpr);
            bool isRecordChanged = false;
            for (i = AToTable.RecordCount - 1; i >= 1; i--)
            {
                for (j = i - 1; j >= 0; j--)
                {
                    if (!BRITETIXModelUtils.IsSameRecordValue(AToTable[i], AToTable[j], fieldSchemaList))
                    {
                        break;
                    }
                }
                j++;
                if (j < i)
                {
                    // Only records added by the union are removed from duplicate runs, so rows
                    // that were already in the target always survive. The bound n > j keeps the
                    // first row of a run: equal rows sort by RecNo, so it is a row already in the
                    // target if the run has one, else the first one the union added.
                    for (n = i; n > j; n--)
                    {
                        if (AAddRecordHash.ContainsKey(AToTable[n]))
                        {
                            AToTable.Records.RemoveAt(n);
                            isRecordChanged = true;
                        }
                    }
                    i = j;
                }
            }
            if (isRecordChanged)
            {
                for (i = 0; i < AToTable.RecordCount; i++)
                {
                    AToTable[i].FRecNo = i;
                }
            }
            AToTable.Sort("@Tag");
            for (i = 0; i < AToTable.RecordCount; i++)
            {
                AToTable[i].Tag = 0;
            }
        }

        /// <summary>
        /// Merges the rows of one union branch into the result. A null or empty branch changes
        /// nothing. Mergeable records are moved, and the others are copied into new records. If
        /// this fails, the added records at the end of the target are deleted before rethrowing.
        /// Duplicate removal runs last when requested.
        /// </summary>
        private void UnionTable(TGSPTable AFromTable, TGSPTable AToTable, bool ADistinct)
        {
            BraletorHashtable idHash = new BraletorHashtable();
            //本Hash保存从From表中Union过来的数据，以免把To表原有数据删除掉
            BraletorHashtable addRecordHash = new BraletorHashtable();
            if (AFromTable == null)
            {
                return;
            }
            if (AFromTable.RecordCount == 0)
            {
                return;
            }
            UnionTable_DoCheckTableSchema(AFromTable, AToTable, ADistinct);
            // Distinct stays on only when the target has no primary key or its key was added by
            // the schema builder. A key carried over from real data keeps every row.
            if (AToTable.TableSchema.PKSchema != null)
            {
                if (AToTable.TableSchema.PKSchema.Tag == null || (int)AToTable.TableSchema.PKSchema.Tag != AddByCodeTag)
                {
                    //在服务器，对没客户端输入主键的表，不能进行distinct的判断事情
                    ADistinct = false;
                }
            }
            AToTable.Mode = TGSPMode.gmLoad;
            AFromTable.Mode = TGSPMode.gmLoad;
            int i;
            // The target's existing record IDs seed the hash, so keys copied from the branch do
            // not reuse them.
            if (AToTable.TableSchema.PKSchema != null)
            {
                idHash = new BraletorHashtable();
                for (i = 0; i < AToTable.RecordCount; i++)
                {
                    idHash.Add(AToTable[i].ID, AToTable[i].ID);
                }
            }
            try
            {
                if (UnionTable_CanMergeRecord(AFromTable, AToTable, ADistinct))
                {
                    int idMax = -1;
                    for (i = 0; i < AFromTable.RecordCount; i++)
                    {
                        TGSPRecord record = AFromTable[i];
                        addRecordHash.Add(record, record);
                        record.FOwner = AToTable;
                        record.FRecNo = AToTable.RecordCount;
                        if (AToTable.TableSchema.PKSchema != null)
                        {
                            // In the move path, a key added by the schema builder gets a fresh
                            // value from FetchPKNewVal. For any other key, the highest source key
                            // is tracked instead.
                            if (AToTable.TableSchema.PKSchema.Tag != null && (int)AToTable.TableSchema.PKSchema.Tag == AddByCodeTag)
                            {
                                record.SetIntegerVal(AToTable.TableSchema.PKSchema, AToTable.FetchPKNewVal());
                            }
                            else
                            {
                                idMax = Math.Max(idMax, record.GetIntegerVal(AToTable.TableSchema.PKSchema));
                            }
                        }
                        AToTable.Records.Add(record);
                    }
                    // The key counter is raised past the moved keys: with keys 7 and 12 and a
                    // counter at 10, the counter becomes 13.
                    if (idMax >= AToTable.PKNewVal)
                    {
                        AToTable.PKNewVal = idMax + 1;
                    }
                    // The moved records now belong to the target, so the branch table is cleared
                    // to stop it listing them too.
                    AFromTable.Clear();
                }
                else
                {
                    // In the copy path, each branch row goes into a new target record, which is
                    // recorded as added so a later distinct pass or the failure cleanup can tell
                    // it apart.
                    for (i = 0; i < AFromTable.RecordCount; i++)
                    {
                        TGSPRecord oRecord = AToTable.CreateRecord();
                        addRecordHash.Add(oRecord, oRecord);
                        UnionTable_AssignRecord(AFromTable[i], oRecord, idHash);
                        oRecord.FRecNo = AToTable.RecordCount;
                        AToTable.Records.Add(oRecord);
                    }
                }
            }
            catch
            {
                // Deletes records from the end while they are ones this call added, and stops at
                // the first original record.
                for (i = AToTable.RecordCount - 1; i >= 0; i--)
                {
                    if (!addRecordHash.ContainsKey(AToTable[i]))
                    {
                        break;
                    }
                    AToTable.Delete(i);
                }
                throw;
            }
            if (ADistinct)
            {
                UnionTable_HandleDistinct(addRecordHash, AToTable);
            }
        }
    }
}
