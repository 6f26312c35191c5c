/*
 * Turns GQL text or parsed GQL statements into SQL text for a business model, and builds select
 * SQL for a single table or table function through GenerateSQL with a table name. Every entry
 * point checks syntax first, then the private DoGenerateSQL overloads render each statement and
 * join the pieces with line breaks chosen by statement kind. The instance holds shared state that
 * builds up across calls: query parameters, temp tables, function tables, views and procedures,
 * all keyed by name. Helpers create in-memory table schemas by switching a table to design mode,
 * adding fields and switching back to runtime. Subclasses supply dialect details such as the
 * parameter prefix, top token, type SQL and drop-table SQL.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Braletor.Common;

using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLType;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;


 

namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
    /// <summary>
    /// GQL转换器
    /// </summary>
    public abstract partial class BaseGQLTransfer : IGQLTransfer, IDisposable
    {
        /// <summary>
        /// Business model used for every table lookup and passed to the expression parser; the
        /// constructor puts it into runtime mode.
        /// </summary>
        private IGSPModel FBizModel;
        /// <summary>
        /// Names of temp tables added with needRemove true and not starting with '@', kept in the
        /// order they were added.
        /// </summary>
        private List<string> _tempTablesForOrder;
        private BraletorHashtable FFuncs;//Function----Function/GQLInlineTableFunction
        private bool FSimplifyExpr;
        /// <summary>
        /// When true, DoGenerateSQL(TGQLStatements) runs TransParameters on the statements before
        /// rendering them.
        /// </summary>
        private bool _transParams;
        private bool FTransGetTableStatement;
        /// <summary>
        /// 获得参数前缀
        /// </summary>
        protected abstract string GetParamPrefix();

        /// <summary>
        /// Reads the prefix from the subclass on each access, so nothing is cached here.
        /// </summary>
        public string ParamPrefix
        {
            get { return GetParamPrefix(); }
        }

        /// <summary>
        /// 获得top字段
        /// </summary>
        protected abstract string GetTopToken(string top);

        /// <summary>
        /// 获得top的位置
        /// </summary>
        protected abstract GQLTopTokenPos GetTopTokenPos();

        /// <summary>
        /// 获得临时表的创建方式
        /// </summary>
        protected abstract TGQLTempTableCreateType GetTempTableCreateType();

        /// <summary>
        /// 生成基本数据类型的SQL
        /// </summary>
        /// <param name="dataType">数据类型</param>
        /// <param name="dataTypeExtInfo">数据类型扩展信息</param>
        protected abstract string GenBasicDataTypeSQL(TGQLDataType dataType, int dataTypeExtInfo);

        /// <summary>
        /// 生成删除表的SQL
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="indentCount">缩进数</param>
        protected abstract string GenerateDropTableSQL(string tableName, int indentCount = 0);

        /// <summary>
        /// 参数参数
        /// </summary>
        public GQLParamStackHash Params { get; private set; }

        /// <summary>
        /// 临时表
        /// </summary>
        public BraletorHashtable TempTables { get; private set; }

        /// <summary>
        /// 函数表
        /// </summary>
        public BraletorHashtable FuncTables { get; private set; }

        /// <summary>
        /// 视图
        /// </summary>
        public BraletorHashtable ViewTables { get; private set; }

        /// <summary>
        /// 存储过程
        /// </summary>
        public BraletorHashtable Procedures { get; private set; }

        /// <summary>
        /// 脚本
        /// </summary>
        public TGQLModelScriptsInfo ModelScriptsInfo { get; private set; }

        /// <summary>        
        /// 脚本中心
        /// </summary>
        public GQLModelScriptsCenter ModelScriptsCenter { get; private set; }

        /// <summary>
        /// 解析变量编码事件，转换后的结果返回，可返回命中的参数编码信息
        /// Func第一个参数为原有变量编码，变量作用域如 :TEST等；
        /// 第二个参数，GQLParamInfo为增加的参数编码信息，即SQL处理后的参数编码信息，用于执行时进行参数赋值。
        /// </summary>
        public GQLAnalyzeVarCodeEvent OnAnalyzeVarCode
        {
            get;
            set;
        }

        /// <summary>
        /// gql转换器
        /// </summary>
        /// <param name="bizModel">当前最新业务模型</param>
        /// <param name="simplifyExpr">是否需要将字面量表达式直接返回值</param>
        /// <param name="transParams">是否需要将"@@T.C" / ":@T.C"直接替换为"T__C" /":T__C"</param>
        /// <param name="transGetTableStatement">是否调用了GQLGetTable</param>
        public BaseGQLTransfer(IGSPModel bizModel, TGQLModelScriptsInfo modelScriptsInfo, GQLModelScriptsCenter modelScriptsCenter, bool simplifyExpr = false, bool transParams = false, bool transGetTableStatement = false)
        {
            // A null model fails at once with a message-less exception, before any collection is
            // created.
            if (bizModel == null)
            {
                throw new GQLTransferException();
            }

            FBizModel = bizModel;
            // Changes the mode of the model the caller passed in, not of a private instance.
            FBizModel.Mode = TGSPMode.gmRuntime;
            // All name tables start empty and grow as statements are rendered, so one instance
            // carries state from one GenerateSQL call into the next.
            Params = new GQLParamStackHash(false);
            TempTables = new BraletorHashtable();
            FuncTables = new BraletorHashtable();
            FFuncs = new BraletorHashtable();
            ViewTables = new BraletorHashtable();
            Procedures = new BraletorHashtable();
            ModelScriptsCenter = modelScriptsCenter;
            ModelScriptsInfo = modelScriptsInfo;
            FSimplifyExpr = simplifyExpr;
            _transParams = transParams;
            FTransGetTableStatement = transGetTableStatement;
            _tempTablesForOrder = new List<string>();
        }

        /// <summary>
        /// 基于 GQLGetTable*类生成的SQL
        /// </summary>
        /// <param name="ATableName">表名，可表示为表如A，或者为GQLGetTableFunction(参数1,参数2...)</param>
        /// <param name="AAliasName">ATableName的别名，若AFilter含有聚合函数则AAliasName应为空</param>
        /// <param name="ATempTableName">生成的BasicTable后放入gql转换器中，放入后用该名称可取出GQLSelectStatement.SelectInfo.Table/GQLGetTableFunction.BasicTable/GQLInlineTableFunction.BasicTable</param>
        /// <param name="AFilter">过滤条件</param>
        /// <param name="ASelectFieldInfos">剩余字段信息</param>
        /// <param name="ADistinct">是否调用distinct</param>
        /// <param name="AOrderByInfos">OrderBy搜索条件</param>
        /// <param name="ATop">取前几条</param>
        /// <param name="AIndentCount">generate生出的sql的缩进数</param>
        /// <param name="AHasJoinStatement">是否含有join语句</param>
        /// <param name="ATableInfo">当调用此方法时，会自动计算selectfields，并将最初始值存放于该变量</param>
        /// <param name="AOrderFieldToSelect">当order中含有非select的字段时，会将这个变量加入select中，并在后续处理中：1.若有GQLSelectStatement内有一个语句则会除去；2.若有多个语句，则这个字段将会保留</param>
        public string GenerateSQL(string ATableName, string AAliasName, string ATempTableName,
            string AFilter, GQLSelectFieldInfos ASelectFieldInfos, bool ADistinct,
            TGQLOrderBys AOrderByInfos, string ATop, int AIndentCount, out bool AHasJoinStatement,
            TGQLGetTableStatement ATableInfo = null, bool AOrderFieldToSelect = false)
        {
            string returnString;

            int inlineIndex;
            int i;
            string tbName;

            IGSPTable table;
            IGSPTable tempTable;

            GQLExprCompileInfo filterInfo = null;
            //根据获得的BasicTable确定DistinctSelectFieldInfos(Add操作)
            GQLSelectFieldInfos distinctSelectFieldInfos;

            bool isInlineTbFunc = false;//判断此方法是否为gqlinlinetablefunction
            // A '(' anywhere after the first character marks an inline table function call such as
            // F(1,2); a name that starts with '(' or has none is a plain table name.
            inlineIndex = ATableName.IndexOf('(');
            //获得正确的表名
            tbName = ATableName;
            if (inlineIndex > 0)
            {
                // Only the text before '(' is the function name used for lookup; the whole call
                // text is then run through the expression parser to get the SQL used as the table
                // source.
                table = FindFromFuncTables(ATableName.Substring(0, inlineIndex));
                tbName = GQLExprParser.Execute(ATableName, GQLReturnType.rtAny, "", "", FBizModel, ModelScriptsCenter, null, null, Params, TempTables, null, true, true, null, null, FSimplifyExpr, OnAnalyzeVarCode);
                isInlineTbFunc = true;
            }
            else
            {
                table = FBizModel.FindTable("", ATableName);
            }

            // Tables not found in the model or function tables are looked up in the temp tables by
            // the full ATableName text, parentheses included.
            if (table == null)
            {
                table = FindFromTempTables(ATableName);
            }

            if (table == null)
            {
                throw new GQLTransferException(string.Format("表名[{0}]非法", ATableName));
            }

            // Later steps add fields to this clone, and the clone is what gets stored into
            // ATableInfo at the end.
            distinctSelectFieldInfos = ASelectFieldInfos.Clone();

            GQLTableRelationMap tableMap = new GQLTableRelationMap();

            //获得所有字段
            ExpandFieldInfos(table, distinctSelectFieldInfos);
            // Order-by expressions are copied into the select list only when all four conditions
            // hold: the flag is set, a temp table name is given, table info exists and it has
            // order-by items.
            if (AOrderFieldToSelect && !string.IsNullOrEmpty(ATempTableName) && ATableInfo != null && ATableInfo.OrderBy.Count > 0)
            {
                for (var i1 = 0; i1 < ATableInfo.OrderBy.Count; i1++)
                {
                    // Each order expression is matched case-insensitively against both the Expr
                    // and the FieldName of every select field; a match on either counts as already
                    // selected.
                    var s = ATableInfo.OrderBy[i1].Expression;
                    var find = false;
                    for (var i2 = 0; i2 < distinctSelectFieldInfos.Count; i2++)
                        if (string.Equals(distinctSelectFieldInfos[i2].Expr, s, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(distinctSelectFieldInfos[i2].FieldName, s, StringComparison.OrdinalIgnoreCase))
                        {
                            find = true;
                            break;
                        }
                    // The new field name is derived from the expression: '~' becomes '___' first,
                    // then '.' becomes '__', so "A.B~C" becomes "A__B___C"; its data type is left
                    // undefined.
                    if (!find)
                    {
                        //添加
                        distinctSelectFieldInfos.Add("", ATableInfo.OrderBy[i1].Expression.Replace("~", "___").Replace(".", "__"),
                            ATableInfo.OrderBy[i1].Expression, GEPDataType.gdtUndefined, false);
                    }
                }
            }

            // The table is registered under its alias only when both name and alias are non-empty;
            // the filter and order-by compilers below resolve names through this map.
            if (!string.IsNullOrEmpty(ATableName) && !string.IsNullOrEmpty(AAliasName))
            {
                tableMap.Add(ATableName, AAliasName);
            }

            //生成过滤条件
            if (!string.IsNullOrEmpty(AFilter))
            {
                // The filter is compiled as a boolean expression against the resolved table, with
                // the alias serving as both the main and the secondary alias.
                filterInfo = new GQLExprCompileInfo(AFilter, GQLReturnType.rtBoolean,
                    FBizModel, ModelScriptsCenter, AAliasName, AAliasName, table, table, Params, TempTables, tableMap, 0, null, null, FSimplifyExpr, OnAnalyzeVarCode);
            }
            //生成Order By
            GQLOrderByCompileInfos orderBy = null;
            // A null or empty order list leaves orderBy null, so no ORDER BY is passed on.
            if (AOrderByInfos != null && AOrderByInfos.Count > 0)
            {
                orderBy = new GQLOrderByCompileInfos(AOrderByInfos, FBizModel, ModelScriptsCenter, AAliasName, AAliasName, table, table, Params, TempTables, tableMap, 0, AOrderByInfos, null, FSimplifyExpr, OnAnalyzeVarCode);
            }
            // tbName is the table name or the parsed function call text; the final select list,
            // filter and order-by all go into the subclass-independent select builder, which also
            // reports whether joins were emitted.
            returnString = DoGenerateSelectSQL(ADistinct, ATop, tbName, AAliasName, table, isInlineTbFunc, "", tableMap, null, filterInfo, null, FBizModel, distinctSelectFieldInfos, null,
                ATempTableName, null, orderBy, null, AIndentCount, out AHasJoinStatement);

            //若包含Join,则SelectFieldInfosList不会成功执行，必须在后续代码进行
            if (!string.IsNullOrEmpty(ATempTableName))
            {
                // A temp table with one normal data field per final select field is registered
                // under ATempTableName, so later statements can select from this result by that
                // name.
                tempTable = BRITETIXEngine.Instance().CreateTempTable("", null, null);
                // Field schemas can only be added in design mode, so the mode is switched to
                // design here and back to runtime after the fields are added.
                tempTable.Mode = TGSPMode.gmDesign;
                for (i = 0; i <= distinctSelectFieldInfos.Count - 1; i++)
                {
                    var tempFieldSchema = tempTable.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    tempFieldSchema.FieldName = distinctSelectFieldInfos[i].FieldName;
                    // The GEP data type is cast to a byte and mapped to the table's field data
                    // type; order fields added above carry the undefined type.
                    tempFieldSchema.DataType = Core.BRITETIXHelper.TransDataType((byte)distinctSelectFieldInfos[i].DataType);
                }
                tempTable.Mode = TGSPMode.gmRuntime;
                // Replaces any temp table already registered under the same name.
                DoAddTempTable(ATempTableName, tempTable);
            }

            if (ATableInfo != null)
            {
                // Gives the caller the final select field list, including expanded and
                // order-derived fields.
                ATableInfo.SelectInfo.SelectFieldInfos = distinctSelectFieldInfos;
            }

            return returnString;
        }

        /// <summary>
        /// 生成SQL
        /// </summary>
        /// <param name="AGQLText">GQL语句</param>
        public string GenerateSQL(string AGQLText, string ACurrentDir = "", IEnumerable<GQLQueryParam> AQueryParams = null, int AIndentCount = 0)
        {
            string result;

            // Parameters are registered before parsing so that rendering can resolve them; they
            // stay in Params for later calls on this instance.
            if (AQueryParams != null)
            {
                foreach (GQLQueryParam param in AQueryParams)
                {
                    Params.Add(param.Code, param.DataType);
                }
            }

            TGQLMapInfos mapInfos = new TGQLMapInfos();
            // The parser fills mapInfos with the link between statements and source positions,
            // which is then passed to the syntax check.
            TGQLStatements LStatements = TGQLParser.ParseGQL(AGQLText, mapInfos, 1);
            result = GenerateSQL(LStatements, mapInfos, ACurrentDir, AIndentCount);

            return result;
        }

        /// <summary>
        /// 生成SQL
        /// </summary>
        /// <param name="AStatement">GQL语法树单句</param>
        /// <param name="AMapInfos">语法树单句和GQL分析文本的行列信息对应关系</param>
        /// <param name="ACurrentDir">GQL文本所在路径</param>
        /// <param name="AIndentCount">GQL缩进级别</param>
        public string GenerateSQL(TGQLStatement AStatement, TGQLMapInfos AMapInfos = null, string ACurrentDir = "", int AIndentCount = 0)
        {
            // The syntax check runs before any SQL is produced, so an invalid statement fails
            // without adding temp tables or other state.
            AStatement.CheckSyntax(ACurrentDir, ModelScriptsInfo, AMapInfos);
            return DoGenerateSQL(AStatement, AMapInfos, AIndentCount);
        }

        /// <summary>
        /// 生成SQL
        /// </summary>
        /// <param name="AStatements">GQL语法树多句</param>
        /// <param name="AMapInfos">语法树单句和GQL分析文本的行列信息对应关系</param>
        /// <param name="ACurrentDir">GQL文本所在路径</param>
        /// <param name="AIndentCount">GQL缩进级别</param>
        public string GenerateSQL(List<TGQLStatement> AStatements, TGQLMapInfos AMapInfos = null, string ACurrentDir = "", int AIndentCount = 0)
        {
            // Every statement is checked before any is rendered, so one bad statement stops the
            // whole batch.
            for (int i = 0; i < AStatements.Count; i++)
            {
                AStatements[i].CheckSyntax(ACurrentDir, ModelScriptsInfo, AMapInfos);
            }
            return DoGenerateSQL(AStatements, AMapInfos, AIndentCount);
        }

        public string GenerateSQL(TGQLStatements AStatements, TGQLMapInfos AMapInfos = null, string ACurrentDir = "", int AIndentCount = 0)
        {
            // Goes through the TGQLStatements overload of DoGenerateSQL, which is the only path
            // that applies parameter transformation.
            AStatements.CheckSyntax(ACurrentDir, ModelScriptsInfo, AMapInfos);
            return DoGenerateSQL(AStatements, AMapInfos, AIndentCount);
        }

        private string DoGenerateSQL(List<TGQLStatement> AStatements, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result = string.Empty;

            int intI;
            int intJ;
            string statementStr = string.Empty;

            // A null or empty list yields an empty string.
            if (AStatements == null || AStatements.Count == 0)
            {
                result = "";
            }
            else
            {
                // Leading statements that render only whitespace are skipped; if all of them do,
                // the result is the last statement's output.
                intI = 0;
                result = DoGenerateSQL(AStatements[intI], AMapInfos, AIndentCount);
                while (string.IsNullOrEmpty(result.Trim()) && intI + 1 < AStatements.Count)
                {
                    intI = intI + 1;
                    result = DoGenerateSQL(AStatements[intI], AMapInfos, AIndentCount);
                }

                // Later statements whose output is blank are dropped, but the separator for the
                // next statement still looks at the dropped statement by index.
                for (intJ = intI + 1; intJ < AStatements.Count; intJ++)
                {
                    statementStr = DoGenerateSQL(AStatements[intJ], AMapInfos, AIndentCount);

                    if (!string.IsNullOrEmpty(statementStr.Trim()))
                    {
                        // A statement after a comment statement starts on the next line with no
                        // blank line between them.
                        if (AStatements[intJ - 1] is GQLObject.Statements.Comments.TGQLCommentStatement)
                        {
                            result = result + Environment.NewLine + statementStr;//加个断开
                        }
                        else
                        {
                            // Complex clauses, as judged by IsComplexClause, are set off by a
                            // blank line written as "\r\n\r\n" rather than Environment.NewLine.
                            if (IsComplexClause(AStatements[intJ]))
                            {
                                result = result + "\r\n\r\n" + statementStr;
                            }
                            else
                            {
                                if (AStatements[intJ] is GQLObject.Statements.Comments.TGQLCommentStatement)
                                {
                                    // An end-of-statement comment is placed on the same line after
                                    // a ';' and is rendered again with its own IndentSpace as
                                    // indent, so statementStr is not used here; e.g. "S1" plus
                                    // comment C gives "S1;C".
                                    if (((AStatements[intJ] as GQLObject.Statements.Comments.TGQLCommentStatement).IsStatementEndComment))
                                    {
                                        result = result + ';' + DoGenerateSQL(AStatements[intJ], AMapInfos,
                                        (AStatements[intJ] as GQLObject.Statements.Comments.TGQLCommentStatement).IndentSpace);
                                    }
                                    else
                                    {
                                        // Any other comment is set off by a blank line.
                                        result = result + "\r\n\r\n" + statementStr;
                                    }
                                }
                                else
                                {
                                    // A plain statement following a complex clause also gets a
                                    // blank line; two plain statements in a row are joined by a
                                    // single line break.
                                    if (IsComplexClause(AStatements[intJ - 1]))
                                    {
                                        result = result + "\r\n\r\n" + statementStr;
                                    }
                                    else
                                    {
                                        result = result + Environment.NewLine + statementStr;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 生成SQL
        /// </summary>
        /// <param name="AStatements">GQL语法树多句</param>
        /// <param name="AMapInfos">语法树单句和GQL分析文本的行列信息对应关系</param>
        /// <param name="AIndentCount">GQL缩进级别</param>
        private string DoGenerateSQL(TGQLStatements AStatements, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            int i;
            List<GQLObject.Statements.TGQLStatement> statements = new List<GQLObject.Statements.TGQLStatement>();
            // Parameters are transformed in place on the statement objects before rendering.
            if (_transParams)
                TransParameters(AStatements);
            // Copies into a List so the shared joining logic above can handle them.
            for (i = 0; i <= AStatements.Count - 1; i++)
                statements.Add(AStatements[i]);

            return DoGenerateSQL(statements, AMapInfos, AIndentCount);
        }

        /// <summary>
        /// Builds an in-memory table schema from GQL field definitions; the table is in runtime
        /// mode when returned.
        /// </summary>
        private static IGSPTable CreateTable(string tableName, TGQLFieldDefs fieldDefs)
        {
            IGSPTable result;

            result = BRITETIXEngine.Instance().CreateTempTable("", null, null);
            result.Mode = TGSPMode.gmDesign;

            // Names starting with '#' or '@' and empty names are not set on the table, which then
            // keeps the name the engine gave it.
            if (!string.IsNullOrEmpty(tableName) && tableName[0] != '#' && tableName[0] != '@')
            {
                result.Name = tableName;
            }

            IGSPFieldSchema item = null;
            for (int i = 0; i < fieldDefs.Count; i++)
            {
                // A field becomes a foreign key only when its master table name equals this
                // table's own name (case-insensitive), so tables left unnamed get no foreign keys.
                if (fieldDefs[i].PrimaryKey)
                {
                    item = result.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkPrimaryKey);
                }
                else if (!string.IsNullOrEmpty(fieldDefs[i].MasterTableName)
                    && string.Equals(fieldDefs[i].MasterTableName, result.Name, StringComparison.OrdinalIgnoreCase))
                {
                    item = result.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkForeignKey);
                }
                else
                {
                    item = result.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                }
                item.FieldName = fieldDefs[i].FieldName;

                // Primary-key fields get only a name; foreign-key fields get a master table name;
                // only normal fields get a data type and size here.
                if (item.FieldKind != TGSPFieldKind.fkPrimaryKey)
                {
                    if (item.FieldKind == TGSPFieldKind.fkForeignKey)
                    {
                        ((IGSPForeignKeyFieldSchema)item).MasterTableName = fieldDefs[i].MasterTableName;
                    }
                    else
                    {
                        item.DataType = GQLDataTypeToBRITETIXDataType(fieldDefs[i].DataType);
                        if (item.DataType == TGSPDataType.dtString)
                        {
                            // A string longer than 255 becomes text, e.g. extra info 300 gives
                            // dtText with StrLength 300, while 100 stays dtString with StrLength
                            // 100.
                            if (fieldDefs[i].DataTypeExtInfo > 255)
                            {
                                item.DataType = TGSPDataType.dtText;
                            }
                            item.StrLength = (short)(fieldDefs[i].DataTypeExtInfo);
                        }
                        else if (item.DataType == TGSPDataType.dtText)
                        {
                            item.StrLength = (short)(fieldDefs[i].DataTypeExtInfo);
                        }
                        else if (item.DataType == TGSPDataType.dtDecimal)
                        {
                            // Decimal precision is the extra info, or 2 when it is 0.
                            item.Precision = fieldDefs[i].DataTypeExtInfo == 0 ? (byte)2 : (byte)fieldDefs[i].DataTypeExtInfo;
                        }
                    }
                }
            }
            // Back to runtime mode so the table can be used once registered.
            result.Mode = TGSPMode.gmRuntime;
            return result;
        }

        /// <summary>
        /// Maps scalar GQL types to table field types; integer maps to long int, char to string,
        /// and float, currency and timestamp to double.
        /// </summary>
        private static TGSPDataType GQLDataTypeToBRITETIXDataType(TGQLDataType dataType)
        {
            switch (dataType)
            {
                case TGQLDataType.gdtInteger:
                    return TGSPDataType.dtLongInt;
                case TGQLDataType.gdtInt64:
                    return TGSPDataType.dtInt64;
                case TGQLDataType.gdtString:
                    return TGSPDataType.dtString;
                case TGQLDataType.gdtChar:
                    return TGSPDataType.dtString;
                case TGQLDataType.gdtFloat:
                    return TGSPDataType.dtDouble;
                case TGQLDataType.gdtDecimal:
                    return TGSPDataType.dtDecimal;
                case TGQLDataType.gdtBoolean:
                    return TGSPDataType.dtBoolean;
                case TGQLDataType.gdtDatetime:
                    return TGSPDataType.dtDateTime;
                case TGQLDataType.gdtCurrency:
                    return TGSPDataType.dtDouble;
                case TGQLDataType.gdtText:
                    return TGSPDataType.dtText;
                case TGQLDataType.gdtBlob:
                    return TGSPDataType.dtBlob;
                case TGQLDataType.gdtTimeStamp:
                    return TGSPDataType.dtDouble;
                case TGQLDataType.gdtTable:
                    return TGSPDataType.dtTable;
                // List types and any other type not listed throw.
                default:
                    throw new GQLTransferException();
            }
        }

        /// <summary>
        /// Registers a table function under its name in both FuncTables and TempTables, so lookups
        /// that go through the temp tables also find it.
        /// </summary>
        private void DoAddFunc(string funcName, IGSPTable table)
        {
            // A second definition with the same name throws, and neither table is changed.
            if (FuncTables.Contains(funcName))
            {
                throw new GQLTransferException(string.Format("函数{0}重复定义", funcName));
            }

            FuncTables.Add(funcName, table);
            TempTables.Add(funcName, table);
        }

        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <param name="needRemove">需要移除，如果为false，则交由GSPContext进行处理，使得临时表在需要移除的环境中被移除</param>
        protected void DoAddTempTable(string tableName, IGSPTable table, bool needRemove = true)
        {
            // tableName must be non-empty, since its first character is read below.
            if (table == null)
            {
                throw new GQLTransferException();
            }

            // Removing first lets a repeated name replace the existing table instead of failing on
            // a duplicate key.
            TempTables.Remove(tableName);
            TempTables.Add(tableName, table);
            // Names starting with '@' are never tracked in _tempTablesForOrder; others are tracked
            // only when needRemove is true.
            if (tableName[0] != '@')
            {
                if (needRemove)
                    this._tempTablesForOrder.Add(tableName);
            }
        }

        /// <summary>
        /// 创建临时表，
        /// 类型为int、int64、string、char、float、decimal、boolean、datetime、currency的List
        /// </summary>
        /// <param name="tableName">临时表名，需要带'#'号</param>
        /// <param name="listDataType">数据类型</param>
        protected void DoAddTempTable(string tableName, TGQLDataType listDataType)
        {
            // Creates a one-column temp table whose column DATA holds values of the list's element
            // type.
            TGSPDataType dataType;
            switch (listDataType)
            {
                case TGQLDataType.gdtIntegerList:
                    dataType = TGSPDataType.dtLongInt;
                    break;
                case TGQLDataType.gdtInt64List:
                    dataType = TGSPDataType.dtInt64;
                    break;
                case TGQLDataType.gdtStringList:
                    dataType = TGSPDataType.dtString;
                    break;
                case TGQLDataType.gdtCharList:
                    dataType = TGSPDataType.dtString;
                    break;
                case TGQLDataType.gdtFloatList:
                    dataType = TGSPDataType.dtDouble;
                    break;
                case TGQLDataType.gdtDecimalList:
                    dataType = TGSPDataType.dtDecimal;
                    break;
                case TGQLDataType.gdtBooleanList:
                    dataType = TGSPDataType.dtBoolean;
                    break;
                case TGQLDataType.gdtDatetimeList:
                    dataType = TGSPDataType.dtDateTime;
                    break;
                // Currency lists map to decimal, while scalar currency maps to double in
                // GQLDataTypeToBRITETIXDataType.
                case TGQLDataType.gdtCurrencyList:
                    dataType = TGSPDataType.dtDecimal;
                    break;
                // Scalar types and table types are not accepted here and throw.
                default:
                    throw new GQLTransferException();
            }

            // Same design-then-runtime sequence as in CreateTable, with a single field named DATA.
            IGSPTable table = BRITETIXEngine.Instance().CreateTempTable("", null, null);
            table.Mode = TGSPMode.gmDesign;
            IGSPFieldSchema fieldSchema = table.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
            fieldSchema.FieldName = "DATA";
            fieldSchema.DataType = dataType;
            table.Mode = TGSPMode.gmRuntime;

            DoAddTempTable(tableName, table);

        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldDefs"></param>
        /// <param name="needRemove">需要移除，如果为false，则交由GSPContext进行处理，使得临时表在需要移除的环境中被移除</param>
        protected void DoAddTempTable(string tableName, TGQLFieldDefs fieldDefs, bool needRemove = true)
        {
            // Same replace-and-track rules as the table overload, but the schema is built from
            // field definitions through CreateTable.
            TempTables.Remove(tableName);
            TempTables.Add(tableName, CreateTable(tableName, fieldDefs));
            if (tableName[0] != '@')
            {
                if (needRemove)
                    this._tempTablesForOrder.Add(tableName);
            }
        }

        /// <summary>
        /// Registers a view as a temp table that is not tracked for removal, then records it in
        /// ViewTables.
        /// </summary>
        private void DoAddView(string viewName, IGSPTable table)
        {
            // A view name already in ViewTables throws before anything is registered.
            if (ViewTables.ContainsKey(viewName))
            {
                throw new GQLTransferException(string.Format("视图{0}已存在", viewName));
            }

            // Runs before ViewTables.Add, so a null table throws inside DoAddTempTable and the
            // view is not recorded.
            DoAddTempTable(viewName, table, false);//视图，加入生成的sql中，不能移除
            ViewTables.Add(viewName, table);
        }

        /// <summary>
        /// 生成删除字段约束的SQL
        /// </summary>
        /// <param name="tableName">字段所属表</param>
        /// <param name="fieldName">字段名</param>
        public virtual string DoDropFieldConstraint(string tableName, string fieldName, int indentCount = 0)
        {
            // Same as the overload below with no original field definition, so only the field's
            // current constraint text decides whether a CHECK drop is emitted.
            return DoDropFieldConstraint(tableName, fieldName, null, indentCount);
        }

        /// <summary>
        /// 生成删除字段约束的SQL
        /// </summary>
        /// <param name="tableName">字段所属表</param>
        /// <param name="fieldName">字段名</param>
        public virtual string DoDropFieldConstraint(string tableName, string fieldName, TGQLFieldDef originFieldDef, int indentCount = 0)
        {
            StringBuilder result = new StringBuilder();
            // Only business-model tables are looked up, not temp tables; an unknown table or field
            // throws.
            IGSPTable table = FBizModel.FindTable("", tableName);

            if (table == null)
            {
                throw new GQLTransferException(string.Format("表名{0}非法", tableName));
            }

            IGSPFieldSchema field = table.TableSchema.FindFieldSchema(fieldName);

            if (field == null)
            {
                throw new GQLTransferException(string.Format("字段名{0}非法", fieldName));
            }

            // Each constraint kind the field has adds one guarded drop statement, so a field can
            // produce several statements and a plain field produces an empty string.
            if (field.FieldKind == TGSPFieldKind.fkPrimaryKey)
            {
                result.AppendLine(GEPUtils.Indent(indentCount)).Append(string.Format("IF OBJECT_ID('{0}') IS NOT NULL ALTER TABLE [{1}] " +
                    "DROP CONSTRAINT {0}", "PK_" + tableName + "_" + fieldName, tableName));
            }
            if (field.FieldKind == TGSPFieldKind.fkForeignKey)
            {
                // Foreign-key constraint names combine field, table and master table, e.g. field
                // CUST on ORD with master CUSTOMER gives FK_CUST_ORD_CUSTOMER.
                result.AppendLine(GEPUtils.Indent(indentCount)).Append(string.Format("IF OBJECT_ID('{0}') IS NOT NULL ALTER TABLE [{1}] DROP CONSTRAINT {0}",
                    "FK_" + fieldName + "_" + tableName + "_" + ((IGSPForeignKeyFieldSchema)field).MasterTableName, tableName));
            }
            if (field.IsUnique)
            {
                result.AppendLine(GEPUtils.Indent(indentCount)).Append(string.Format("IF OBJECT_ID('{0}') IS NOT NULL ALTER TABLE [{1}] DROP CONSTRAINT {0}",
                    "UNIQUE_" + tableName + "_" + fieldName, tableName));
            }
            // Default, unique and primary-key constraint names follow the pattern
            // KIND_table_field.
            if (!string.IsNullOrEmpty(field.DefaultExpr))
            {
                result.AppendLine(GEPUtils.Indent(indentCount)).Append(string.Format("IF OBJECT_ID('{0}') IS NOT NULL ALTER TABLE [{1}] DROP CONSTRAINT {0}",
                    "DEFAULT_" + tableName + "_" + fieldName, tableName));
            }
            // A CHECK drop is also emitted when only the original definition had a check
            // expression and the current field has no constraint text.
            if (!string.IsNullOrEmpty(field.Constraint) || (originFieldDef != null && !string.IsNullOrEmpty(originFieldDef.Check.Expression)))
            {
                result.AppendLine(GEPUtils.Indent(indentCount)).Append(string.Format("IF OBJECT_ID('{0}') IS NOT NULL ALTER TABLE [{1}] DROP CONSTRAINT {0}",
                    "CHECK_" + tableName + "_" + fieldName, tableName));
            }
            // Indexes are tested for in SYS.INDEXES by name IDX_table_field and dropped with DROP
            // INDEX ... ON rather than ALTER TABLE.
            if (field.IsIndexField)
            {
                result.AppendLine(GEPUtils.Indent(indentCount)).Append(string.Format("IF EXISTS(SELECT 1 FROM SYS.INDEXES WHERE NAME = '{0}') DROP INDEX {0} ON [{1}]",
                    "IDX_" + tableName + "_" + fieldName, tableName));
            }

            return result.ToString();
        }

        /// <summary>
        /// Builds JOIN clauses level by level for master-table references: level 0 joins from the
        /// source table, and each later level joins from aliases that earlier levels registered in
        /// tableMap.
        /// </summary>
        protected string DoGenerateJoinSQL(string fromTableName, string fromAliasName,
            List<GQLMasterRefParserInfo> refMasterInfos, GQLTableRelationMap tableMap, int indentCount = 0)
        {
            StringBuilder result = new StringBuilder();

            GQLMasterRefCompileInfos masterRefInfos = new GQLMasterRefCompileInfos();
            var i = 0;
            var num = 1;
            // Build is skipped when there are no references; the loop below ends once Build gives
            // no entries for the current level.
            if (refMasterInfos.Count > 0)
            {
                masterRefInfos.Build(fromTableName, refMasterInfos, i);
            }

            while (masterRefInfos.Count > 0)
            {
                for (int j = 0; j < masterRefInfos.Count; j++)
                {
                    string AliasName;
                    // At level 0 the join starts from the given alias, or from the table name when
                    // no alias is given.
                    if (i == 0)//代表没有找到，第一次循环且没有链接信息
                    {
                        AliasName = !string.IsNullOrEmpty(fromAliasName) ? fromAliasName : fromTableName;
                    }
                    else
                    {
                        AliasName = tableMap.FindAliasName(masterRefInfos[j].CurTableName, masterRefInfos[j].Paths);
                    }

                    // Join aliases are numbered JT_1, JT_2 and so on across all levels, so each
                    // one is unique within the clause.
                    string joinTableAlias = "JT_" + Convert.ToString(num);
                    num = num + 1;

                    // The first join has no leading line break, and each later join starts on a
                    // new line; all are indented two more than indentCount.
                    if (string.IsNullOrEmpty(result.ToString()))
                    {
                        // A required foreign key gives an INNER JOIN; otherwise a LEFT JOIN keeps
                        // rows whose reference is empty.
                        if (masterRefInfos[j].ForeignKeyRequired)
                        {
                            result.Append(GEPUtils.Indent(indentCount + 2)).Append(string.Format(
                            "INNER JOIN {0} AS {1} ON {2}.{3} = {4}.{5}", TransferUtils.Bracket(masterRefInfos[j].MasterTableName), TransferUtils.Bracket(joinTableAlias),
                            TransferUtils.Bracket(AliasName), TransferUtils.Bracket(masterRefInfos[j].ForeignKey),
                            TransferUtils.Bracket(joinTableAlias), TransferUtils.Bracket(masterRefInfos[j].MasterPrimaryKey)
                            ));
                        }
                        else
                        {
                            result.Append(GEPUtils.Indent(indentCount + 2)).Append(string.Format(
                            "LEFT JOIN {0} AS {1} ON {2}.{3} = {4}.{5}", TransferUtils.Bracket(masterRefInfos[j].MasterTableName), TransferUtils.Bracket(joinTableAlias),
                            TransferUtils.Bracket(AliasName), TransferUtils.Bracket(masterRefInfos[j].ForeignKey),
                            TransferUtils.Bracket(joinTableAlias), TransferUtils.Bracket(masterRefInfos[j].MasterPrimaryKey)
                            ));
                        }
                    }
                    else
                    {
                        if (masterRefInfos[j].ForeignKeyRequired)
                        {
                            result.AppendLine().Append(GEPUtils.Indent(indentCount + 2)).Append(string.Format(
                                "INNER JOIN {0} AS {1} ON {2}.{3} = {4}.{5}", TransferUtils.Bracket(masterRefInfos[j].MasterTableName), TransferUtils.Bracket(joinTableAlias),
                                TransferUtils.Bracket(AliasName), TransferUtils.Bracket(masterRefInfos[j].ForeignKey),
                                TransferUtils.Bracket(joinTableAlias), TransferUtils.Bracket(masterRefInfos[j].MasterPrimaryKey)
                                ));
                        }
                        else
                        {
                            result.AppendLine().Append(GEPUtils.Indent(indentCount + 2)).Append(
                                (string.Format("LEFT JOIN {0} AS {1} ON {2}.{3} = {4}.{5}",
                                TransferUtils.Bracket(masterRefInfos[j].MasterTableName), TransferUtils.Bracket(joinTableAlias),
                                TransferUtils.Bracket(AliasName), TransferUtils.Bracket(masterRefInfos[j].ForeignKey),
                                TransferUtils.Bracket(joinTableAlias), TransferUtils.Bracket(masterRefInfos[j].MasterPrimaryKey))));
                        }
                    }
                    // Records the master table under its new alias and path so the next level and
                    // later expression compilation can resolve it.
                    tableMap.Add(masterRefInfos[j].MasterTableName, joinTableAlias, null, masterRefInfos[j].Paths);
                }
                // Moves to the next level of references and rebuilds the collection for it.
                i++;
                masterRefInfos.Build(fromTableName, refMasterInfos, i);
            }
            return result.ToString();
        }
    }
}
