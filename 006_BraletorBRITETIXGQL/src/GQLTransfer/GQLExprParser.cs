/*
 * Translates a GEP expression tree into SQL Server text. The constructor resolves the current and
 * parameter tables, creates a GEP parser with '[' ']' as ignore-code delimiters and '{' '}' as
 * comment delimiters, and registers this object as the parser's token, variable data-type and
 * constant-value handler. GetTransExpr stores the table relation maps and result table names, then
 * walks the root with DoGetTransExpr. DoGetTransExpr renders constants, operators and functions,
 * adds brackets by operator priority, and converts between BIT values and boolean predicates.
 * Variable tokens become qualified columns, scalar sub-selects for property and master references,
 * or condition-macro sub-queries built by GenerateCondMacroSQL. GenerateCondMacroSQL can translate
 * a nested parser's condition against the outer query's maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
    public partial class GQLExprParser : IGEPTransTokenEvent, IGEPQueryVarDataTypeEvent, IGEPQueryConstValueEvent
    {
        /// <summary>
        /// Used only to compute the offset passed to statistic-type parsing. When it is null, an
        /// offset of 1 is used instead.
        /// </summary>
        private GQLObject.TGQLObject FSender = null;
        /// <summary>
        /// Passed together with FSender to GetOffset. It has no other use in this code.
        /// </summary>
        private GQLObject.TGQLMapInfos FMapInfos = null;
        /// <summary>
        /// Created in the constructor. Its Root is the tree that every GetTransExpr call walks
        /// again from the top.
        /// </summary>
        private IGEPParser FParser = null;
        private IGSPModel FBizModel = null;
        /// <summary>
        /// May be null. When present, it supplies view tables, function tables named with a leading
        /// '#', and script functions. Calls to those script functions get a "dbo." prefix.
        /// </summary>
        private GQLModelScriptsCenter FModelScriptsCenter = null;

        /// <summary>
        /// Parameter stack keyed by token. Tokens starting with '@' or ':' that are found here skip
        /// field translation. List-typed entries are rendered as a SELECT from the parameter
        /// itself.
        /// </summary>
        internal GQLParamStackHash FParams = null;

        /// <summary>
        /// FindFromTempTables looks here first, by exact name, before it asks the scripts center.
        /// </summary>
        private Hashtable FTempTables = null;
        public GEPDataType ResultDataType { get; set; }
        /// <summary>
        /// Non-empty only when the root is a single constant or variable. Each GetTransExpr call
        /// then overwrites it with the translated text.
        /// </summary>
        public string SingleVarCode { get; set; }
        private GQLReturnType FReturnType = GQLReturnType.rtAny;

        /// <summary>
        /// May differ from FCurTable.FullName when the caller passes an explicit name. The
        /// last-resort branch of FindTable compares against this name.
        /// </summary>
        private string FCurTableName;
        private IGSPTable FCurTable = null;
        /// <summary>
        /// Name and table that '?'-prefixed fields resolve against, for example "?QTY".
        /// </summary>
        private string FParamTableName;
        private IGSPTable FParamTable = null;
        /// <summary>
        /// Nesting depth of condition macros. It forms the MT_&lt;level&gt; source alias and the
        /// MT_&lt;level&gt;_Join_&lt;n&gt; join aliases, so a macro nested inside another macro's
        /// condition gets distinct aliases.
        /// </summary>
        private int FCondMacroLevel = 0;

        /// <summary>
        /// Both maps start as the constructor's map. The four-argument GetTransExpr overload can
        /// give the parameter side its own map, which a nested macro condition uses.
        /// </summary>
        private GQLTableRelationMap FTableMap = null;
        private GQLTableRelationMap FParamTableMap = null;
        /// <summary>
        /// Qualifier for current-table fields in DoTrans. When it is empty, unprefixed fields stay
        /// unqualified. GenerateCondMacroSQL falls back to FCurTableName when it is empty.
        /// </summary>
        internal string FResultTableName = "";
        private string FParamResultTableName;

        /// <summary>
        /// DoTransRefField appends plain field references to ParamRefFieldInfos.
        /// GenerateCondMacroSQL reads a nested parser's RefMasterFieldInfos to decide which master
        /// tables to join.
        /// </summary>
        public List<GQLRefParserInfo> RefFieldInfos { get; set; }
        public List<GQLMasterRefParserInfo> RefMasterFieldInfos { get; set; }
        public List<GQLRefParserInfo> ParamRefFieldInfos { get; set; }
        public List<GQLMasterRefParserInfo> ParamRefMasterFieldInfos { get; set; }

        /// <summary>
        /// Nested condition parsers keyed by a variable node's Tag. DoTransRefCondMacro looks up
        /// its node's entry to translate the macro's bracketed condition.
        /// </summary>
        private Dictionary<Object, GQLExprParser> _macroParser = new Dictionary<Object, GQLExprParser>();

        private List<Object> FCondMacroParserList = null;

        private bool FSimplifyExpr = false;

        /// <summary>
        /// AnalyzeVarCode calls this when neither the table nor a temp table's origin table
        /// resolves a variable. The caller can then fill the GQLVarInfo itself.
        /// </summary>
        public GQLAnalyzeVarCodeEvent OnAnalyzeVarCode = null;

        /// <summary>
        /// When true, DoTrans returns the token untouched and DoTransRefField builds the reference
        /// SQL itself. When false, DoTrans renders the reference from the relation map, and
        /// DoTransRefField stops there.
        /// </summary>
        private bool FTransRefMasterField = false;
        private bool FTransParamRefMasterField = false;

        /// <summary>
        /// Resolves both tables and stores the translation context, then parses AExpr at once.
        /// Parse errors from SetExpression reach the caller. ACondMacroLevel is 0 for top-level
        /// expressions and is used to build aliases.
        /// </summary>
        public GQLExprParser(string AExpr,
            GQLReturnType AReturnType,
            string ACurTableName,
            string AParamTableName,
            IGSPModel ABizModel,
            GQLModelScriptsCenter AModelScriptsCenter,
            IGSPTable ACurTable,
            IGSPTable AParamTable,
            GQLParamStackHash AParams,
            Hashtable ATempTables,
            GQLTableRelationMap ATableMap,
            bool ATransRefMasterField,
            bool ATransParamRefMasterField,
            int ACondMacroLevel,
            GQLObject.TGQLObject ASender,
            GQLObject.TGQLMapInfos AMapInfos,
            Boolean ASimplifyExpr,
            GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode
            )
        {
            RefFieldInfos = new List<GQLRefParserInfo>();
            RefMasterFieldInfos = new List<GQLMasterRefParserInfo>();
            ParamRefFieldInfos = new List<GQLRefParserInfo>();
            ParamRefMasterFieldInfos = new List<GQLMasterRefParserInfo>();
            FBizModel = ABizModel;
            // The mode is set on the passed model object itself, before the table lookups below
            // use it.
            FBizModel.Mode = TGSPMode.gmRuntime;
            FModelScriptsCenter = AModelScriptsCenter;
            FParams = AParams;
            FTempTables = ATempTables;
            FSender = ASender;
            FMapInfos = AMapInfos;
            FReturnType = AReturnType;
            OnAnalyzeVarCode = AOnAnalyzeVarCode;
            // A given table object wins. A non-empty name only renames it. For example, a table
            // with FullName "ERP.ORDERS" plus the name "O" gives FCurTableName "O".
            if (ACurTable != null)
            {
                FCurTable = ACurTable;
                FCurTableName = FCurTable.FullName;
                if (!string.IsNullOrEmpty(ACurTableName))
                {
                    FCurTableName = ACurTableName;
                }
            }
            else if (!string.IsNullOrEmpty(ACurTableName))
            {
                FCurTableName = ACurTableName;
                IGSPTable TempTab = FindFromTempTables(ACurTableName);
                if (TempTab != null)
                {
                    FCurTable = TempTab;
                }
                else
                {
                    FCurTable = FBizModel.FindTable("", ACurTableName);
                }
            }

            // Same resolution order as for the current table, applied to the parameter table that
            // '?'-prefixed fields refer to.
            if (AParamTable != null)
            {
                FParamTable = AParamTable;
                FParamTableName = FParamTable.FullName;
                if (!string.IsNullOrEmpty(AParamTableName))
                {
                    FParamTableName = AParamTableName;
                }
            }
            else if (!string.IsNullOrEmpty(AParamTableName))
            {
                FParamTableName = AParamTableName;
                IGSPTable TempTab = FindFromTempTables(AParamTableName);
                if (TempTab != null)
                {
                    FParamTable = TempTab;
                }
                else
                {
                    FParamTable = FBizModel.FindTable("", AParamTableName);
                }
            }
            FTransRefMasterField = ATransRefMasterField;
            FTransParamRefMasterField = ATransParamRefMasterField;
            FCondMacroLevel = ACondMacroLevel;
            FCondMacroParserList = new List<Object>();
            // Both maps point at the constructor's map until a GetTransExpr overload replaces
            // them.
            FTableMap = ATableMap;
            FParamTableMap = ATableMap;
            FSimplifyExpr = ASimplifyExpr;
            // The delimiters must be registered before SetExpression. Text in square brackets,
            // such as a condition macro's condition, is then not parsed as code, and text in
            // braces is treated as a comment.
            FParser = TGQLParser.GEPEngine().CreateParser();
            FParser.RegisterIgnoreCodeDelimiter('[', ']');
            FParser.RegisterCommentDelimiter('{', '}');
            try
            {
                // This parser is passed as both handler arguments. ASender is forwarded as the
                // extra argument, or null when there is no sender.
                if (ASender != null)
                {
                    FParser.SetExpression(AExpr, this, this, 0, null, ASender);
                }
                else
                {
                    FParser.SetExpression(AExpr, this, this, 0, null, null);
                }

            }
            catch
            {
                throw;
            }
            this.ResultDataType = (GEPDataType)FParser.ResultDataType;

            // A root that is a lone constant or variable marks the expression as a single operand
            // by storing the raw text.
            if (FParser.Root.NodeType == TGEPNodeType.ntConst || FParser.Root.NodeType == TGEPNodeType.ntVar)
            {
                SingleVarCode = AExpr;
            }
        }


        /// <summary>
        /// Resolves a one-part constant code. A '?' prefix looks only in the parameter table's
        /// constants, using the name without the '?'. Otherwise the current table is searched
        /// first, then the first database's constants. If nothing matches, value keeps whatever the
        /// parser passed in. varCode must be non-empty because its first character is read.
        /// </summary>
        private void DoHandleRefSelfConst(ref string value, string varCode)
        {
            IGSPConstDef constDef;
            if (varCode[0] == '?')
            {
                if (FParamTable != null)
                {
                    constDef = FParamTable.TableSchema.ConstDefs.Find(varCode.Substring(1));
                    if (constDef != null)
                    {
                        value = constDef.Value;
                    }
                }
            }
            else
            {
                constDef = null;
                if (FCurTable != null)
                {
                    constDef = FCurTable.TableSchema.ConstDefs.Find(varCode);
                }
                // Database-level constants of database 0 are the fallback when the current table
                // is missing or lacks the constant.
                if (constDef == null)
                {
                    constDef = FBizModel.GetDatabases(0).ConstDefs.Find(varCode);
                }
                if (constDef != null)
                {
                    value = constDef.Value;
                }
            }
        }


        /// <summary>
        /// 处理另外一张表中的常量定义值，访问形式为:表名.常量名
        /// </summary>
        private void DoHandleRefOtherConst(ref string value, string AVarCode, List<string> AVarItems)
        {
            // The first part names the table, with any leading '?' stripped. FindTable checks the
            // relation map, temp tables, the model and the current table's name. The second part
            // is the constant name. For example, "?T.C" reads constant C of table T.
            IGSPTable table;
            IGSPConstDef constDef;
            bool isValueChanged = false;
            if (AVarItems[0][0] == '?')
            {
                table = FindTable(AVarItems[0].Substring(1));
            }
            else
            {
                table = FindTable(AVarItems[0]);
            }
            if (table != null)
            {
                constDef = table.TableSchema.ConstDefs.Find(AVarItems[1]);
                if (constDef != null)
                {
                    value = constDef.Value;
                    isValueChanged = true;
                }
            }

            // For this one exact code, a failed lookup raises an exception. Every other unresolved
            // code silently keeps its incoming value.
            if (AVarCode == "Org.DEPARTMENT")
            {
                if (!isValueChanged)
                {
                    throw new Exception("AVarCode == \"Org.DEPARTMENT\" && isValueChanged");
                }
            }
        }
        /// <summary>
        /// Parser callback for constant values. Codes that parse as condition macros are left
        /// alone. The rest are split on '.': one part is a constant of this table or database, two
        /// parts are a constant of another table, and three or more parts are ignored.
        /// </summary>
        private void DoQueryConstValue(string constCode, ref string value, Object statement)
        {
            string fieldName = string.Empty;
            string condition = string.Empty;
            TGQLStatType statType = TGQLStatType.stNone;
            int offset = 0;
            // The offset only affects how the statistic suffix is interpreted. Without a sender, 1
            // is used.
            if (FSender != null)
            {
                offset = FSender.GetOffset(FMapInfos, "");
            }
            else
            {
                offset = 1;
            }
            // This calls the TransferUtils parser, not the private method of the same name in this
            // class.
            if (!TransferUtils.ParserCondMacroCode(constCode, out fieldName, out condition, out statType, offset))
            {
                //处理本表和另外表中的常量定义值
                List<string> items = Braletor.BRITETIX.Core.BRITETIXHelper.ExtractDelimitedStrings(constCode, '.');
                if (items.Count == 1)
                {
                    DoHandleRefSelfConst(ref value, constCode);
                }
                else if (items.Count == 2)
                {
                    DoHandleRefOtherConst(ref value, constCode, items);
                }
            }
        }

        /// <summary>
        /// 外键引用中，包含主表的情况加入主表引用列表
        /// </summary>
        private void AddToRefMasterFieldInfos(string AVarCode, GQLVarInfo AVarInfo, List<GQLMasterRefParserInfo> AInfos)
        {
            // A one-step path whose step has no foreign-key field is accepted only for a field of
            // a property table, and then nothing is added. Any other such case throws. A longer or
            // non-null path adds one entry with parallel per-step lists: foreign-key field name,
            // required flag, master table full name and master primary key. A two-step path gives
            // four lists of two items each.
            if (AVarInfo.RefPaths.Count == 1 && AVarInfo.RefPaths[0].FieldSchema == null)
            {
                if (AVarInfo.TableSchema == null
                    || AVarInfo.TableSchema.TableKind != TGSPTableKind.tkPropTable
                    || AVarInfo.FieldIndex == -1)
                {
                    throw new GQLTransferException();
                }
            }
            else if (AVarInfo.RefPaths.Count > 0)
            {
                AInfos.Add(new GQLMasterRefParserInfo());
                AInfos[AInfos.Count - 1].OrgCode = AVarCode;
                for (int i = 0; i <= AVarInfo.RefPaths.Count - 1; i++)
                {
                    // Placeholders are appended first so index i exists before it is assigned.
                    // This keeps all four lists the same length as RefPaths.
                    AInfos[AInfos.Count - 1].RefPath.Add("");
                    AInfos[AInfos.Count - 1].RefRequired.Add(false);
                    AInfos[AInfos.Count - 1].RefTableName.Add("");
                    AInfos[AInfos.Count - 1].RefTablePrimaryKey.Add("");
                    AInfos[AInfos.Count - 1].RefPath[i] = AVarInfo.RefPaths[i].FieldSchema.FieldName;
                    AInfos[AInfos.Count - 1].RefRequired[i] = AVarInfo.RefPaths[i].FieldSchema.Required;
                    AInfos[AInfos.Count - 1].RefTableName[i] = AVarInfo.RefPaths[i].MasterTableSchema.FullName;
                    AInfos[AInfos.Count - 1].RefTablePrimaryKey[i] = AVarInfo.RefPaths[i].MasterTableSchema.PrimaryKey;
                }
                AInfos[AInfos.Count - 1].RefCode = AVarInfo.VarCode;
            }
        }

        /// <summary>
        /// Splits FIELD[condition] or FIELD[condition].STAT. For "QTY[A = 1].SUM", pos1 is 3 and
        /// pos2 is 9, the condition is "A = 1", the field is "QTY" and the statistic text is "SUM".
        /// It returns false when '[' is missing or first, when there is no ']' after it, or when
        /// ']' is followed by anything other than '.'.
        /// </summary>
        private bool ParserCondMacroCode(string AMacroCode, out string AFieldName, out string ACondition, out TGQLStatType AStatType, int AOffset = 1)
        {
            bool Result = false;
            AFieldName = ACondition = string.Empty;
            AStatType = TGQLStatType.stNone;
            int pos1 = AMacroCode.IndexOf('[');
            if (pos1 <= 0)
            {
                Result = false;
            }
            else
            {
                // LastIndexOf is used so that brackets nested inside the condition stay part of
                // it.
                int pos2 = AMacroCode.LastIndexOf(']');
                if (pos2 < pos1)
                {
                    return Result;
                }
                ACondition = AMacroCode.Substring(pos1 + 1, pos2 - pos1 - 1).Trim();
                string statTypeStr = string.Empty;
                if (pos2 == AMacroCode.Length - 1)
                {
                    // A macro that ends at ']' passes an empty statistic text. The stat type then
                    // depends on GQLHelper.StrToGQLStatType and the offset.
                    statTypeStr = "";
                }
                else
                {
                    if (AMacroCode[pos2 + 1] != '.')
                    {
                        return Result;
                    }
                    statTypeStr = AMacroCode.Substring(pos2 + 2);
                }
                AFieldName = AMacroCode.Substring(0, pos1);
                AStatType = GQLHelper.StrToGQLStatType(statTypeStr, AOffset);
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Returns false and leaves the token untouched when it is not a condition macro. Otherwise
        /// it replaces the token with a wrapped sub-query over the macro field's table and returns
        /// true. An unqualified field is resolved against the current table, and "T.F" against the
        /// model or temp tables. An unknown field raises an exception.
        /// </summary>
        private bool DoTransRefCondMacro(IGEPVarNode ANode, ref string AVarCode)
        {
            bool Result = false;
            string fieldName = string.Empty;
            string condition = string.Empty;
            TGQLStatType statType = TGQLStatType.stNone;
            int offset = 0;
            if (FSender != null)
            {
                offset = FSender.GetOffset(FMapInfos, "");
            }
            else
            {
                offset = 1;
            }
            Result = ParserCondMacroCode(AVarCode, out fieldName, out condition, out statType, offset);
            if (!Result)
            {
                return Result;
            }
            IGSPFieldSchema FieldSchema = FindFieldSchema(fieldName, FCurTable);
            if (FieldSchema == null)
            {
                throw new GQLTransferException(string.Format("条件宏统计字段{0}非法", fieldName), 1);
            }
            // When the field's schema has no full name, the table prefix written in the macro is
            // used instead.
            string tableName = FieldSchema.TableSchema.FullName;
            if (string.IsNullOrEmpty(tableName))
                tableName = ExtractTableName(fieldName);
            string fieldStr = FieldSchema.FieldName;
            string selectFields = string.Empty;
            GQLExprParser condParser = null;
            // A node without a Tag, or without a registered nested parser, yields a sub-query with
            // no condition from the brackets.
            if (ANode.Tag != null && _macroParser.ContainsKey(ANode.Tag))
            {
                condParser = _macroParser[ANode.Tag];
            }
            // Each statistic selects the MT_<level> column under an alias <table
            // alias>_<field>_<KIND>. At level 0 with field QTY and stSum, this gives
            // SUM(MT_0.<bracketed QTY>) AS MT_0_QTY_SUM. Distinct variants share the alias suffix
            // of their plain form.
            switch (statType)
            {
                case TGQLStatType.stNone:
                    selectFields = string.Format("{0}.{2} AS {0}_{1}_NONE", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stSum:
                    selectFields = string.Format("SUM({0}.{2}) AS {0}_{1}_SUM", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stDistinctSum:
                    selectFields = string.Format("SUM(DISTINCT {0}.{2}) AS {0}_{1}_SUM", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stMax:
                    selectFields = string.Format("MAX({0}.{2}) AS {0}_{1}_MAX", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stMin:
                    selectFields = string.Format("MIN({0}.{2}) AS {0}_{1}_MIN", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stCount:
                    selectFields = string.Format("COUNT({0}.{2}) AS {0}_{1}_COUNT", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stDistinctCount:
                    selectFields = string.Format("COUNT(DISTINCT {0}.{2}) AS {0}_{1}_COUNT", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stAverage:
                    selectFields = string.Format("AVG({0}.{2}) AS {0}_{1}_AVERAGE", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stDistinctAverage:
                    selectFields = string.Format("AVG(DISTINCT {0}.{2}) AS {0}_{1}_AVERAGE", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                // stExist and stFirst use SQL Server's TOP 1, so only one row is read.
                case TGQLStatType.stExist:
                    selectFields = string.Format("TOP 1 {0}.{2} AS {0}_{1}_EXIST", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stDistinct:
                    selectFields = string.Format("DISTINCT {0}.{2} AS {0}_{1}_DISTINCT", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                case TGQLStatType.stFirst:
                    selectFields = string.Format("TOP 1 {0}.{2} AS {0}_{1}_FIRST", GetCondMacroTableName(), fieldStr, TransferUtils.Bracket(fieldStr));
                    break;
                default:
                    throw new GQLTransferException();
            }
            // Without a nested parser, null is passed for both the condition parser and the
            // master-reference list.
            if (condParser == null)
            {
                AVarCode = GenerateCondMacroSQL(tableName, selectFields, statType, fieldStr, null, null, FBizModel);
            }
            else
            {
                AVarCode = GenerateCondMacroSQL(tableName, selectFields, statType, fieldStr, condParser, condParser.RefMasterFieldInfos, FBizModel);
            }
            // Sum, count and average sub-queries are wrapped in ISNULL(…, 0), so an empty set
            // yields 0. Exist becomes an EXISTS predicate rather than a value. The remaining kinds
            // are parenthesized scalar sub-queries.
            switch (statType)
            {
                case TGQLStatType.stSum:
                case TGQLStatType.stAverage:
                case TGQLStatType.stCount:
                case TGQLStatType.stDistinctSum:
                case TGQLStatType.stDistinctCount:
                case TGQLStatType.stDistinctAverage:
                    AVarCode = string.Format(" ISNULL(({0}), 0) ", AVarCode);
                    break;
                case TGQLStatType.stExist:
                    AVarCode = string.Format(" EXISTS({0}) ", AVarCode);
                    break;
                case TGQLStatType.stNone:
                case TGQLStatType.stMax:
                case TGQLStatType.stMin:
                case TGQLStatType.stDistinct:
                case TGQLStatType.stFirst:
                    AVarCode = string.Format(" ({0}) ", AVarCode);
                    break;
                default:
                    throw new GQLTransferException();
            }
            return Result;
        }

        /// <summary>
        /// Builds SELECT &lt;selectFields&gt; FROM &lt;table&gt; AS MT_&lt;level&gt;, with joins
        /// for the master tables referenced by the nested condition and a WHERE clause from its
        /// translation. Joins are added in rounds: Build produces the master references at depth
        /// nLoop, and the loop stops when a round is empty.
        /// </summary>
        private string GenerateCondMacroSQL(
            string tableName,
            string selectFields,
            TGQLStatType statType,
            string statFieldName,
            GQLExprParser condParser,
            List<GQLMasterRefParserInfo> refMasterFieldInfos,
            IGSPModel bizModel)
        {
            string mtTableName = string.Format("MT_{0}_Join_", FCondMacroLevel);
            GQLMasterRefCompileInfos _masterRefCompileInfos = new GQLMasterRefCompileInfos();
            GQLTableRelationMap macroTableMap = new GQLTableRelationMap();
            string strJoinList = string.Empty;
            int nLoop = 0;
            // The join counter runs across all rounds, so every joined table gets a distinct
            // alias: MT_0_Join_1, MT_0_Join_2, and so on.
            int nAliasSeq = 1;

            _masterRefCompileInfos.Build(tableName, refMasterFieldInfos, nLoop);
            while (_masterRefCompileInfos.Count > 0)
            {
                for (int i = 0; i < _masterRefCompileInfos.Count; i++)
                {
                    string masterTableName;
                    //找自身表名
                    if (nLoop == 0)
                    {
                        masterTableName = this.GetCondMacroTableName();
                    }
                    //找别名
                    else
                    {
                        masterTableName = macroTableMap.FindAliasName(_masterRefCompileInfos[i].CurTableName);
                    }
                    //加入表别名
                    string aliasInstanceName = string.Format("{0}{1}", mtTableName, nAliasSeq);
                    nAliasSeq++;
                    string condJoin = string.Empty;
                    // A required foreign key gives INNER JOIN; an optional one gives LEFT JOIN, so
                    // rows with an empty key are kept.
                    if (_masterRefCompileInfos[i].ForeignKeyRequired)
                    {
                        condJoin = " {0} INNER JOIN {1} AS {2} ON {3}.{4} = {5}.{6} ";
                    }
                    else
                    {
                        condJoin = " {0} LEFT JOIN {1} AS {2} ON {3}.{4} = {5}.{6} ";
                    }
                    // The accumulated list is fed back as {0}, so joins append in order. At level
                    // 0 with one required key, this gives INNER JOIN Master AS MT_0_Join_1 ON
                    // MT_0.FK = MT_0_Join_1.PK, with each name bracketed.
                    strJoinList = string.Format(condJoin,
                        //{0}
                        strJoinList,
                        //{1}
                        TransferUtils.Bracket(_masterRefCompileInfos[i].MasterTableName),
                        //{2}
                        TransferUtils.Bracket(aliasInstanceName),
                        //{3}
                        TransferUtils.Bracket(masterTableName),
                        //{4}
                        TransferUtils.Bracket(_masterRefCompileInfos[i].ForeignKey),
                        //{5}
                        TransferUtils.Bracket(aliasInstanceName),
                        //{6}
                        TransferUtils.Bracket(_masterRefCompileInfos[i].MasterPrimaryKey));
                    //把自身表放入MacroTableMap维护的表上下文环境中
                    macroTableMap.Add(
                        _masterRefCompileInfos[i].MasterTableName,
                        aliasInstanceName,
                        null,
                        _masterRefCompileInfos[i].Paths);
                }
                nLoop++;
                _masterRefCompileInfos.Build(tableName, refMasterFieldInfos, nLoop);
            }

            //条件语句解析
            string condition;
            // The nested parser translates its own fields against macroTableMap and the MT_<level>
            // alias. Its '?'-prefixed fields are resolved against this parser's FTableMap and
            // result table, which refer to the outer query's row.
            if (condParser != null)
            {
                string resultTableName = FResultTableName;
                if (string.IsNullOrEmpty(resultTableName))
                    resultTableName = FCurTableName;
                condition = condParser.GetTransExpr(macroTableMap, FTableMap, GetCondMacroTableName(), resultTableName);
            }
            else
            {
                condition = string.Empty;
            }
            string strExpr = string.Empty;
            // For plain and distinct value macros, null values of the statistic field are
            // excluded. This is added to any existing condition with AND.
            if (statType == TGQLStatType.stNone || statType == TGQLStatType.stDistinct)
            {
                if (string.IsNullOrEmpty(condition))
                {
                    condition = string.Format("{0}.{1} IS NOT NULL", GetCondMacroTableName(), statFieldName);
                }
                else
                {
                    condition = string.Format("({0}) AND ({1}.{2} IS NOT NULL)", condition, GetCondMacroTableName(), statFieldName);
                }
            }
            // With no condition at all, the WHERE keyword is omitted entirely.
            if (!string.IsNullOrEmpty(condition))
            {
                strExpr = string.Format("SELECT {0} FROM {1} AS {2} {3} WHERE {4}",
                    selectFields, TransferUtils.Bracket(tableName), GetCondMacroTableName(), strJoinList, condition);
            }
            else
            {
                strExpr = string.Format("SELECT {0} FROM {1} AS {2} {3}",
                    selectFields, TransferUtils.Bracket(tableName), GetCondMacroTableName(), strJoinList);
            }
            return strExpr;
        }

        /// <summary>
        /// Sorts a resolved variable: a plain field of another property table is a property reference,
        /// read with SELECT TOP 1; a variable with foreign-key steps is a master reference. A field
        /// of the current or parameter table, matched by the '?' prefix, is neither.
        /// </summary>
        private void AnalyzeRefType(ref string AVarCode, GQLVarInfo AVarInfo, out bool AIsMasterRef, out bool AIsPropRef)
        {
            AIsMasterRef = false;
            AIsPropRef = false;
            if ((AVarInfo.RefPaths == null || AVarInfo.RefPaths.Count == 0)
                && (AVarInfo.TableSchema != null) && (AVarInfo.TableSchema.TableKind == TGSPTableKind.tkPropTable)
                && (AVarInfo.FieldIndex != -1))
            {
                // A '?' field of the parameter table, or an unprefixed field of the current table,
                // is read directly, so neither flag is set.
                if (AVarCode[0] == '?' && AVarInfo.TableSchema.Table == FParamTable)
                {
                    return;
                }
                if (AVarCode[0] != '?' && AVarInfo.TableSchema.Table == FCurTable)
                {
                    return;
                }
                AIsPropRef = true;
                return;
            }
            // A single path step without a foreign-key field is also treated as a property
            // reference.
            if (AVarInfo.RefPaths != null && AVarInfo.RefPaths.Count == 1 && AVarInfo.RefPaths[0].FieldSchema == null)
            {
                //master.notexists会出现
                AIsPropRef = true;
                return;
            }
            // Any other non-empty foreign-key path means the value comes from a master table.
            if (AVarInfo.RefPaths != null && AVarInfo.RefPaths.Count > 0)
            {
                AIsMasterRef = true;
            }
        }

        /// <summary>
        /// Prefers the map's alias for the table's full name, then the alias for its full alias
        /// name, then the full name itself. A lookup result that differs from its input counts as
        /// an alias.
        /// </summary>
        private string GetResultTableName(IGSPTableSchema ATableSchema, GQLTableRelationMap ATableRelationMap)
        {
            string Result = ATableSchema.FullName;
            if (ATableRelationMap != null)
            {
                string tableName = ATableRelationMap.FindAliasName(ATableSchema.FullName);
                if (tableName != ATableSchema.FullName)
                {
                    Result = tableName;
                }
                else
                {
                    tableName = ATableRelationMap.FindAliasName(ATableSchema.FullAliasName);
                    if (tableName != ATableSchema.FullAliasName)
                    {
                        Result = tableName;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Splits an optional "T." prefix, resolves T through the map or FindTable, analyzes the
        /// remaining code and fills AVarInfo. When ATransField is false, it renders a qualified
        /// column or sub-select. When true, it returns AVarCode unchanged. For example, with alias
        /// O of ORDERS in the map, "O.QTY" gives O.QTY, bracketed.
        /// </summary>
        private string DoTrans(IGSPTable ACurTable, string ACurTableName, string AVarCode, out string ARefTableName, bool ATransField, GQLTableRelationMap ATableRelationMap, ref GQLVarInfo AVarInfo)
        {
            //RefTableName:引用来源表,可能是原始表、引用表(对另外一张表的引用:ERP.)、别名(在FROM列表中重命名)或空
            string Result;
            string RefTableName = string.Empty;
            string varCode;
            int period;
            string farAccessTableName = string.Empty;
            IGSPTable refTable = null;
            Result = AVarCode;
            TransferUtils.EmptyVarInfo(ref AVarInfo);
            ARefTableName = string.Empty;
            farAccessTableName = string.Empty;
            varCode = AVarCode;

            //解析表名
            period = varCode.IndexOf('.');
            // Only the first '.' is split. If the prefix is not a table, varCode keeps the whole
            // dotted text, which AnalyzeVarCode then resolves against the current table.
            if (period >= 0)
            {
                RefTableName = varCode.Substring(0, period);
                string tc = varCode.Substring(period + 1);
                if (ATableRelationMap != null)
                {
                    refTable = FindTable(RefTableName, ATableRelationMap);
                    if (refTable != null)
                    {
                        varCode = tc;
                        // If the written prefix is itself registered as an alias of that table, it
                        // is kept. Otherwise the map is asked for the alias of that name.
                        if ((!string.IsNullOrEmpty(refTable.FullName) && IsAliasName(refTable.FullName, RefTableName, ATableRelationMap))
                            || (!string.IsNullOrEmpty(refTable.FullAliasName) && IsAliasName(refTable.FullAliasName, RefTableName, ATableRelationMap)))
                        {
                            farAccessTableName = RefTableName;
                        }
                        else
                        {
                            farAccessTableName = ATableRelationMap.FindAliasName(RefTableName);
                        }
                    }
                }
                else
                {
                    refTable = FindTable(RefTableName);
                    if (refTable != null)
                    {
                        varCode = tc;
                        farAccessTableName = RefTableName;
                    }
                }
            }
            // Analysis failures are swallowed and leave an emptied AVarInfo. Callers must check
            // its contents before using it.
            try
            {
                if (refTable != null)
                {
                    ARefTableName = RefTableName;
                    AVarInfo = AnalyzeVarCode(FBizModel, refTable, varCode, OnAnalyzeVarCode);
                }
                else
                {
                    if (ACurTable != null)
                    {
                        ARefTableName = ACurTableName;
                        AVarInfo = AnalyzeVarCode(FBizModel, ACurTable, varCode, OnAnalyzeVarCode);
                    }
                }
            }
            catch
            {
                TransferUtils.EmptyVarInfo(ref AVarInfo);
            }
            if (!ATransField)
            {
                bool isMasterRef = false, isPropRef = false;
                AnalyzeRefType(ref AVarCode, AVarInfo, out isMasterRef, out isPropRef);
                // The column name is taken from the schema's FieldName when the field is found
                // there, instead of the text the user typed.
                varCode = AVarInfo.VarCode;
                if (AVarInfo.TableSchema != null)
                {
                    IGSPFieldSchema FieldSchema = AVarInfo.TableSchema.FieldSchemas.Find(varCode);
                    if (FieldSchema != null)
                    {
                        varCode = FieldSchema.FieldName;
                    }
                }
                // A property-table field becomes a one-row scalar sub-select of that table.
                if (isPropRef)
                {
                    Result = string.Format("(SELECT TOP 1 {0} FROM {1})", TransferUtils.Bracket(varCode), TransferUtils.Bracket(AVarInfo.TableSchema.FullName));
                }
                else if (isMasterRef)
                {
                    if (ATableRelationMap != null)
                    {
                        if (string.IsNullOrEmpty(farAccessTableName))
                        {
                            farAccessTableName = ATableRelationMap.FindAliasName(AVarInfo.TableSchema.FullName, AVarInfo);
                        }
                        if (!string.IsNullOrEmpty(farAccessTableName))
                        {
                            Result = string.Format("{0}.{1}", TransferUtils.Bracket(farAccessTableName), TransferUtils.Bracket(varCode));
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(farAccessTableName))
                    {
                        Result = string.Format("{0}.{1}", TransferUtils.Bracket(farAccessTableName), TransferUtils.Bracket(varCode));
                    }
                    else
                    {
                        if (refTable != null)
                        {
                            Result = string.Format("{0}.{1}", TransferUtils.Bracket(RefTableName), TransferUtils.Bracket(varCode));
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(ACurTableName))
                            {
                                Result = string.Format("{0}.{1}", TransferUtils.Bracket(ACurTableName), TransferUtils.Bracket(varCode));
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Copies the model's variable info and turns each foreign key, in order, into one RefPaths
        /// step holding the key field, its table and its master table.
        /// </summary>
        private void FillVarInfo(IGSPVarInfo AVarInfo, GQLVarInfo AGQLVarInfo)
        {
            AGQLVarInfo.DataType = (GEPDataType)AVarInfo.DataType;
            AGQLVarInfo.VarCode = AVarInfo.VarCode;
            AGQLVarInfo.TableSchema = AVarInfo.TableSchema;
            AGQLVarInfo.FieldIndex = AVarInfo.FieldIndex;
            for (int i = 0; i <= AVarInfo.ForeignKeyCount - 1; i++)
            {
                GQLRefPathInfo refPathInfo = new GQLRefPathInfo();
                refPathInfo.FieldSchema = AVarInfo.GetForeignKeys(i);
                refPathInfo.TableSchema = AVarInfo.GetForeignKeys(i).TableSchema;
                refPathInfo.MasterTableSchema = AVarInfo.GetForeignKeys(i).MasterTableSchema;
                AGQLVarInfo.RefPaths.Add(refPathInfo);
            }
        }
        /// <summary>
        /// Resolves a variable against the table first. For a temp table, it retries on the table
        /// named by the "_OriginTableName" extended property. If it is still unresolved, the
        /// callback gets the origin table's name (or the temp table's own name) to fill the result.
        /// The result may stay empty.
        /// </summary>
        private GQLVarInfo AnalyzeVarCode(IGSPModel ABizModel, IGSPTable ATable, string AVarCode, GQLAnalyzeVarCodeEvent ACallBack)
        {
            IGSPVarInfo varInfo;
            IGSPExtPropDef expropDef;
            IGSPTable localTable = null;
            GQLVarInfo result = new GQLVarInfo();
            varInfo = ATable.AnalyzeVarCode(AVarCode);
            if (varInfo != null)
            {
                FillVarInfo(varInfo, result);
            }
            //如果为会话表
            else
            {
                if (ATable.TableKind == TGSPTableKind.tkTempTable)
                {
                    expropDef = ATable.TableSchema.ExtPropDefs.Find("_OriginTableName");
                    if (expropDef != null)
                    {
                        localTable = ABizModel.FindTable("", expropDef.Value);
                        if (localTable != null)
                        {
                            varInfo = localTable.AnalyzeVarCode(AVarCode);
                            if (varInfo != null)
                            {
                                FillVarInfo(varInfo, result);
                            }
                        }
                    }
                }
                if (localTable == null)
                {
                    localTable = ATable;
                }
                if (varInfo == null && ACallBack != null)
                    ACallBack((IGSPModel)ABizModel, localTable.FullName, AVarCode, result);
            }
            return result;
        }
        /// <summary>
        /// Returns true only when it produced the final SQL for the token. It returns false for
        /// known parameters, for '?' tokens without a parameter table, and whenever the relevant
        /// master-field flag is off. In that last case AVarCode already holds DoTrans's rendering.
        /// </summary>
        private bool DoTransRefField(ref string AVarCode)
        {
            bool Result = false;
            int i;
            bool isMaster, isProp, preIsNull;

            GQLVarInfo varInfo = null;

            Result = false;
            // Tokens starting with '@' or ':' that are not in FParams fall through and are treated
            // as field names.
            if (AVarCode[0] == '@' || AVarCode[0] == ':')
            {
                if (FParams.ContainsKey(AVarCode))
                {
                    return Result;
                }
            }
            string refTableName;
            GQLTableRelationMap transTableMap;
            // '?' tokens use the parameter table, its map, its result name and the parameter flag.
            // All other tokens use the current-table counterparts.
            if (AVarCode[0] == '?')
            {
                if (FParamTable == null)
                {
                    return Result;
                }
                string paramVarCode = AVarCode.Substring(1);
                transTableMap = FParamTableMap;
                AVarCode = this.DoTrans(FParamTable, FParamResultTableName, paramVarCode, out refTableName, FTransParamRefMasterField, transTableMap, ref varInfo);
                if (!FTransParamRefMasterField)
                {
                    return Result;
                }
            }
            else
            {
                transTableMap = FTableMap;
                AVarCode = this.DoTrans(FCurTable, FResultTableName, AVarCode, out refTableName, FTransRefMasterField, transTableMap, ref varInfo);
                if (!FTransRefMasterField)
                {
                    return Result;
                }
            }

            // With the flag on, a variable that could not be analyzed is an error rather than
            // being passed through.
            if (varInfo.DataType == GEPDataType.gdUnknown)
            {
                throw new GQLTransferException();
            }
            AnalyzeRefType(ref AVarCode, varInfo, out isMaster, out isProp);
            // A variable that does not map to a schema field is left as DoTrans returned it, and
            // the method returns false.
            Result = varInfo.FieldIndex != -1;
            if (Result)
            {
                string tableName = varInfo.TableSchema.FullName;
                string fieldName = varInfo.TableSchema.FieldSchemas[varInfo.FieldIndex].FieldName;
                if (isProp)
                {
                    AVarCode = string.Format("(SELECT TOP 1 {0} FROM {1})",
                    TransferUtils.Bracket(fieldName),
                    TransferUtils.Bracket(tableName));
                }
                else if (isMaster)
                {
                    // For a master reference, the query starts from the final master table. Steps
                    // from the last one down to step 1 are joined back toward the source. Step 0
                    // goes into WHERE, which correlates the sub-query with the outer row's foreign
                    // key.
                    AVarCode = string.Format("SELECT {0}.{1} FROM {0}",
                    TransferUtils.Bracket(tableName),
                    TransferUtils.Bracket(fieldName));
                    preIsNull = false;
                    IGSPFieldSchema FieldSchema;
                    for (i = varInfo.RefPaths.Count - 1; i >= 1; i--)
                    {
                        FieldSchema = varInfo.RefPaths[i].FieldSchema;
                        string joinType;
                        // preIsNull latches. Once an optional key appears, every join after it is
                        // a LEFT JOIN even if later keys are required. For example, required, then
                        // optional, then required gives INNER, LEFT, LEFT.
                        if (FieldSchema.Required && !preIsNull)
                        {
                            joinType = "INNER JOIN";
                        }
                        else
                        {
                            preIsNull = true;
                            joinType = "LEFT JOIN";
                        }
                        AVarCode = string.Format("{0} {1} {2} ON {3}.{4} = {5}.{6}",
                            AVarCode,
                            joinType,
                            TransferUtils.Bracket(varInfo.RefPaths[i].TableSchema.FullName),
                            TransferUtils.Bracket(varInfo.RefPaths[i].MasterTableSchema.FullName),
                            TransferUtils.Bracket(varInfo.RefPaths[i].MasterTableSchema.PrimaryKey),
                            TransferUtils.Bracket(varInfo.RefPaths[i].TableSchema.FullName),
                            TransferUtils.Bracket(varInfo.RefPaths[i].FieldSchema.FieldName));
                    }
                    FieldSchema = varInfo.RefPaths[0].FieldSchema;
                    AVarCode = string.Format("{0} WHERE {1}.{2} = {3}.{4}",
                        AVarCode,
                        TransferUtils.Bracket(varInfo.RefPaths[0].TableSchema.FullName),
                        TransferUtils.Bracket(varInfo.RefPaths[0].FieldSchema.FieldName),
                        TransferUtils.Bracket(varInfo.RefPaths[0].MasterTableSchema.FullName),
                        TransferUtils.Bracket(varInfo.RefPaths[0].MasterTableSchema.PrimaryKey));
                    AVarCode = string.Format("({0})", AVarCode);
                }

                else
                { 
                    // A plain field is recorded in ParamRefFieldInfos with the token as it stands,
                    // the field name and the table, whether or not it had a '?' prefix.
                    GQLRefParserInfo aRefFieldInfo = new GQLRefParserInfo();
                    aRefFieldInfo.OrgCode = AVarCode;
                    aRefFieldInfo.RefCode = fieldName;
                    aRefFieldInfo.RefTableName = tableName;
                    ParamRefFieldInfos.Add(aRefFieldInfo);
                    // A schema with no full name cannot be aliased, so the written prefix table,
                    // or no qualifier at all, is used.
                    if (string.IsNullOrEmpty(varInfo.TableSchema.FullName))
                    {
                        // 1.notexist(master.select),该内层select中变量为空，例如:宏命令[zo_product.P_CODE = P_CODE]中P_CODE
                        if (!string.IsNullOrEmpty(refTableName))
                            AVarCode = TransferUtils.Bracket(refTableName) + "." + TransferUtils.Bracket(fieldName);
                        else
                            AVarCode = TransferUtils.Bracket(fieldName);
                    }
                    else
                    {
                        // Otherwise the field is qualified with the alias that the active map
                        // gives for its table.
                        AVarCode = string.Format("{0}.{1}",
                            TransferUtils.Bracket(GetResultTableName(varInfo.TableSchema, transTableMap)),
                            TransferUtils.Bracket(fieldName));
                    }
                }
            }
            return Result;
        }
        private void DoTransToken(IGEPNode ANode, ref string AToken, object AInfo)
        {
            if (ANode.NodeType == TGEPNodeType.ntConst)
            {
                if (string.Equals(ANode.Token, "True", StringComparison.OrdinalIgnoreCase))
                {
                    AToken = "1";
                }
                else if (string.Equals(ANode.Token, "False", StringComparison.OrdinalIgnoreCase))
                {
                    AToken = "0";
                }
            }
            else if (ANode.NodeType == TGEPNodeType.ntVar && AToken[0] != ':')
            {
                if (DoTransRefCondMacro((IGEPVarNode)ANode, ref AToken))
                {
                    return;
                }
                if (DoTransRefField(ref AToken))
                {
                    return;
                }
            }
            else if (AToken[0] == ':')
            {
                AToken = "@___" + AToken.Substring(1);
            }
        }
        /// <summary>
        /// Returns the text before the first '.', or "" when there is none. For example, "T.F"
        /// gives "T".
        /// </summary>
        private string ExtractTableName(string AFieldName)
        {
            string Result;
            int pos = AFieldName.IndexOf('.');
            if (pos >= 0)
            {
                Result = AFieldName.Substring(0, pos);
            }
            else
            {
                Result = "";
            }
            return Result;
        }
        /// <summary>
        /// Looks in the model before the temp tables, which is the reverse of FindTable's order. An
        /// empty table name returns null.
        /// </summary>
        private IGSPFieldSchema FindFieldSchema(string ATableName, string AFieldName)
        {
            IGSPFieldSchema Result = null;
            if (ATableName != "")
            {
                IGSPTable table = FBizModel.FindTable("", ATableName);
                if (table == null)
                {
                    table = FindFromTempTables(ATableName);
                }
                if (table != null)
                {
                    Result = table.TableSchema.FieldSchemas.Find(AFieldName);
                }
            }
            return Result;
        }
        /// <summary>
        /// One part resolves against the given table, or gives null without one. Two parts resolve
        /// as table and field through the model, then the temp tables. Three or more parts, such as
        /// "A.B.C", raise an exception.
        /// </summary>
        private IGSPFieldSchema FindFieldSchema(string AFieldName, IGSPTable ACurTable)
        {
            IGSPFieldSchema Result = null;
            List<string> itmes = Braletor.BRITETIX.Core.BRITETIXHelper.ExtractDelimitedStrings(AFieldName, '.');
            if (itmes.Count == 1)
            {
                if (ACurTable != null)
                {
                    Result = ACurTable.TableSchema.FieldSchemas.Find(itmes[0]);
                }
            }
            else if (itmes.Count == 2)
            {
                IGSPTable table = FBizModel.FindTable("", itmes[0]);
                if (table == null)
                {
                    table = FindFromTempTables(itmes[0]);
                }
                if (table != null)
                {
                    Result = table.TableSchema.FieldSchemas.Find(itmes[1]);
                }
            }
            else
            {
                throw new GQLTransferException(string.Format("字段名{0}错误", AFieldName), 1);
            }
            return Result;
        }

        /// <summary>
        /// Checks the temp-table hashtable, then the scripts center's view tables. A name with a
        /// leading '#' is then tried as a function table without the '#'. With no scripts center,
        /// only the hashtable is searched. ATableName must be non-empty for the '#' test.
        /// </summary>
        private IGSPTable FindFromTempTables(string ATableName)
        {
            IGSPTable Result = ((IGSPTable)(FTempTables[ATableName]));
            if (FModelScriptsCenter != null)
            {
                if (Result == null)
                {
                    Result = FModelScriptsCenter.FindViewTable(ATableName);
                }
                if (Result == null && ATableName[0] == '#')
                {
                    Result = FModelScriptsCenter.FindFuncTable(ATableName.Substring(1));
                }
            }
            return Result;
        }

        private IGSPTable FindTable(string ATableName)
        {
            return FindTable(ATableName, FTableMap);
        }
        /// <summary>
        /// Resolution order: the map's origin table for the name, then the map's origin name for an
        /// alias (an empty answer means the name is used as given), then temp tables, then the
        /// model. Finally, a case-insensitive match with FCurTableName returns the current table.
        /// </summary>
        private IGSPTable FindTable(string ATableName, GQLTableRelationMap ATableRelationMap)
        {
            IGSPTable Result = null;
            string tableName = ATableName;
            if (ATableRelationMap != null)
            {
                Result = ATableRelationMap.FindOriginTable(tableName);
                if (Result == null)
                {
                    tableName = ATableRelationMap.FindOriginName(tableName);
                    if (tableName == "")
                    {
                        tableName = ATableName;
                    }
                }
            }
            if (Result == null)
            {
                Result = FindFromTempTables(tableName);
            }
            if (Result == null)
            {
                Result = FBizModel.FindTable("", tableName);
            }
            //相同表名，说明是当前表，此时直接引用进来
            if (Result == null && FCurTable != null && string.Equals(FCurTableName, tableName, StringComparison.OrdinalIgnoreCase))
            {
                Result = FCurTable;
            }
            return Result;
        }
        /// <summary>
        /// For example, level 2 gives "MT_2". The join aliases in GenerateCondMacroSQL extend this
        /// name.
        /// </summary>
        private string GetCondMacroTableName()
        {
            return "MT_" + FCondMacroLevel.ToString();
        }
        /// <summary>
        /// Requires a non-null map. DoTrans calls this only inside its map branch.
        /// </summary>
        private bool IsAliasName(string ATableName, string AAliasName, GQLTableRelationMap ATableRelationMap)
        {
            return (ATableRelationMap.IndexOf(ATableName, AAliasName) != -1);
        }
        private bool IsListDataType(GEPDataType ADataType)
        {
            return
                ADataType == GEPDataType.gdStringList ||
                ADataType == GEPDataType.gdIntegerList ||
                ADataType == GEPDataType.gdInt64List ||
                ADataType == GEPDataType.gdFloatList ||
                ADataType == GEPDataType.gdBooleanList;
        }
        /// <summary>
        /// True only for a parameter that exists in FParams and has one of the five list types.
        /// </summary>
        private bool IsListParam(string AToken)
        {
            return (FParams.ContainsKey(AToken)) && (IsListDataType(FParams[AToken]));
        }
        /// <summary>
        /// Unlike IsListDataType, this also accepts the empty-list type. It applies only to
        /// constant nodes.
        /// </summary>
        private bool IsListConst(IGEPNode ANode)
        {
            return (ANode.NodeType == TGEPNodeType.ntConst) &&
                (ANode.DataType == (byte)GEPDataType.gdEmptyList ||
                 ANode.DataType == (byte)GEPDataType.gdIntegerList ||
                 ANode.DataType == (byte)GEPDataType.gdInt64List ||
                 ANode.DataType == (byte)GEPDataType.gdFloatList ||
                 ANode.DataType == (byte)GEPDataType.gdBooleanList ||
                 ANode.DataType == (byte)GEPDataType.gdStringList);
        }

        /// <summary>
        /// Builds a SQL value list and skips null items. Integers are written raw, floats and
        /// strings are quoted with embedded quotes doubled, and booleans become 1 or 0. For
        /// example, integer items 1, null, 3 give "(1, 3)". A list with no non-null items gives
        /// "(NULL)". Any other list type raises an exception.
        /// </summary>
        private string TransListConst(IGEPNode ANode)
        {
            string Result = "";
            int i;
            IGEPListData listData = (IGEPListData)ANode.Data;
            for (i = 0; i <= listData.Count - 1; i++)
            {
                if (!listData.GetNullValues(i))
                {
                    switch ((GEPDataType)(ANode.DataType))
                    {
                        case GEPDataType.gdIntegerList:
                        case (GEPDataType.gdInt64List):
                            Result = Result + ", " + listData.GetStringValues(i);
                            break;
                        case GEPDataType.gdFloatList:
                        case GEPDataType.gdStringList:
                            Result = Result + ", '" + (listData.GetStringValues(i) ?? "").Replace("'", "''") + "'";
                            break;
                        case GEPDataType.gdBooleanList:
                            Result = Result + ", " + (listData.GetBooleanValues(i) ? "1" : "0");
                            break;
                        default:
                            throw new GQLTransferException();
                    }
                }
            }
            if (Result == "")
            {
                Result = "(NULL)";
            }
            else
            {
                // Each item was prefixed with ", ", so dropping the first two characters removes
                // the leading separator.
                Result = string.Format("({0})", Result.Substring(2));
            }
            return Result;
        }

        /// <summary>
        /// Looks up a registered transfer by the node's token, for functions and also for binary
        /// operators. The transfer receives this parser, so it can call DoGetTransExpr on the
        /// arguments. Returns false with an empty result when none is registered.
        /// </summary>
        private bool TransFuncNode(IGEPNode ANode, out string AResult)
        {
            bool Result;
            GQLFunctionTransfer transfer = GQLFuncionClassCenter.Instance.Find(ANode.Token);
            Result = (transfer != null);
            if (Result)
            {
                AResult = transfer.Execute(ANode, this);
            }
            else
            {
                AResult = "";
            }
            return Result;
        }
        /// <summary>
        /// Brackets a child's SQL when it could bind wrongly. A lower-priority operator child is
        /// always bracketed. An equal-priority child is bracketed only on the right side, and not
        /// when it is a boolean AND or OR. For example, a - (b - c) keeps its brackets while (a -
        /// b) - c does not need them. Non-operator children are never bracketed.
        /// </summary>
        private void BracketChildNodeExpr(byte AParentPriority, IGEPNode AChildNode, bool AIsRightChild, ref string ANodeExpr)
        {
            IGEPCustomFunction childNodeOperator;
            if (AChildNode.NodeType == TGEPNodeType.ntLeftParamUnaryOperator || AChildNode.NodeType == TGEPNodeType.ntRightParamUnaryOperator)
            {
                childNodeOperator = ((IGEPUnaryOperatorNode)AChildNode).Operator;
            }
            else if (AChildNode.NodeType == TGEPNodeType.ntBinaryOperator)
            {
                childNodeOperator = ((IGEPBinaryOperatorNode)AChildNode).Operator;
            }
            else
            {
                childNodeOperator = null;
            }
            if (childNodeOperator != null)
            {
                bool IsAnd = TransferUtils.IsBooleanDataType(childNodeOperator.ResultDataType) && string.Equals(childNodeOperator.Name, "AND", StringComparison.OrdinalIgnoreCase);
                bool IsOr = TransferUtils.IsBooleanDataType(childNodeOperator.ResultDataType) && string.Equals(childNodeOperator.Name, "OR");
                
                if (childNodeOperator.Priority == AParentPriority)
                {
                    if (AIsRightChild && (IsAnd || IsOr))
                    {
                        return;
                    }
                    if (!AIsRightChild)
                    {
                        return;
                    }
                    ANodeExpr = '(' + ANodeExpr + ')';
                }
                else if (AParentPriority > childNodeOperator.Priority)
                {
                    ANodeExpr = '(' + ANodeExpr + ')';
                }
            }
        }

        /// <summary>
        /// Always parses with offset 1, regardless of any sender offset.
        /// </summary>
        private bool IsExistCondMacro(string AMacroCode)
        {
            string fieldName;
            string condition;
            TGQLStatType statType;
            return ParserCondMacroCode(AMacroCode, out fieldName, out condition, out statType, 1) && statType == TGQLStatType.stExist;
        }

        /// <summary>
        /// For IIF(c1, v1, c2, v2, …, else), parameter 0 and the even positions before the last are
        /// conditions. With five parameters, indices 0 and 2 are conditions and index 4 is the else
        /// value.
        /// </summary>
        private bool IsIIFCondition(IGEPNode ANode, IGEPFunctionNode AFuncNode)
        {
            bool Result = false;
            if (ANode == AFuncNode.Params[0])
            {
                Result = true;
            }
            else
            {
                for (int i = 1; i <= AFuncNode.ParamCount - 1; i++)
                {
                    if (i % 2 == 0 && (i < AFuncNode.ParamCount - 1) && AFuncNode.Params[i] == ANode)
                    {
                        Result = true;
                        return Result;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Tells whether a boolean node's SQL already yields a BIT value rather than a predicate.
        /// Typed boolean nulls, casts, constants, plain variables, IIF and custom-catalog functions
        /// yield BIT. Operators and exist macros yield predicates. Non-boolean nodes return false.
        /// </summary>
        private bool ReturnBit(IGEPNode ANode)
        {
            if (TransferUtils.IsBooleanDataType(ANode.DataType))
            {
                if (!string.Equals(ANode.Token, "NullBoolean", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(ANode.Token, "CastBoolean", StringComparison.OrdinalIgnoreCase)
                    && ((ANode.NodeType != TGEPNodeType.ntVar) || IsExistCondMacro(ANode.Token))
                    && ANode.NodeType != TGEPNodeType.ntConst
                    && !(ANode.NodeType == TGEPNodeType.ntFunction && string.Equals(ANode.Token, "IIF", StringComparison.OrdinalIgnoreCase))
                    && !(ANode.NodeType == TGEPNodeType.ntFunction && ((IGEPFunctionNode)ANode).Func.Catalog == "GQL自定义函数")
                    )
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A boolean node needs a BIT value when its parent is '=' or '&lt;&gt;', a custom-catalog
        /// function, or an IIF that uses it as a value rather than a condition.
        /// </summary>
        private bool RequireBit(IGEPNode ANode)
        {
            if (TransferUtils.IsBooleanDataType(ANode.DataType))
            {
                if (!(ANode.Parent != null && ANode.Parent.NodeType == TGEPNodeType.ntBinaryOperator && (ANode.Parent.Token == "=" || ANode.Parent.Token == "<>"))
                    && !(ANode.Parent != null && ANode.Parent.NodeType == TGEPNodeType.ntFunction && ((IGEPFunctionNode)ANode.Parent).Func.Catalog == "GQL自定义函数")
                    && !(ANode.Parent != null && ANode.Parent.NodeType == TGEPNodeType.ntFunction && string.Equals(ANode.Parent.Token, "IIF", StringComparison.OrdinalIgnoreCase) && !IsIIFCondition(ANode, (IGEPFunctionNode)ANode.Parent)))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A boolean node needs a predicate when its parent is NOT, AND, OR, or an IIF that uses it
        /// as a condition.
        /// </summary>
        private bool RequireBoolean(IGEPNode ANode)
        {
            if (TransferUtils.IsBooleanDataType(ANode.DataType))
            {
                if (!(ANode.Parent != null && ANode.Parent.NodeType == TGEPNodeType.ntRightParamUnaryOperator && string.Equals(ANode.Parent.Token, "Not", StringComparison.OrdinalIgnoreCase))
                    && !(ANode.Parent != null && ANode.Parent.NodeType == TGEPNodeType.ntBinaryOperator && (string.Equals(ANode.Parent.Token, "And", StringComparison.OrdinalIgnoreCase) || string.Equals(ANode.Parent.Token, "Or", StringComparison.OrdinalIgnoreCase)))
                    && !(ANode.Parent != null && ANode.Parent.NodeType == TGEPNodeType.ntFunction && string.Equals(ANode.Parent.Token, "IIF", StringComparison.OrdinalIgnoreCase) && IsIIFCondition(ANode, (IGEPFunctionNode)ANode.Parent)))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renders a unary operator's operand in the form its context requires, then brackets it as
        /// a left child against the operator's priority.
        /// </summary>
        private string GetParamTransExpr(IGEPNode AParam, IGEPCustomFunction ACustomFunction)
        {
            string Result;
            if (RequireBit(AParam))
            {
                Result = DoGetTransExpr(AParam, GQLReturnType.rtBit, false);
            }
            else if (RequireBoolean(AParam))
            {
                Result = DoGetTransExpr(AParam, GQLReturnType.rtBoolean, false);
            }
            else
            {
                Result = DoGetTransExpr(AParam, GQLReturnType.rtAny, false);
            }
            BracketChildNodeExpr(ACustomFunction.Priority, AParam, false, ref Result);
            return Result;
        }

        /// <summary>
        /// An Int64 operand on either side (plain or cached) enables rounding unless either
        /// operand is a string (plain or cached).
        /// </summary>
        private bool CanRound(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // The check passes when one side is Int64 and neither side is a string type. The
            // comparisons in DoGetTransExpr then round both sides.
            return ((ALeftParam.DataType == (byte)GEPDataType.gdInt64 || ALeftParam.DataType == (byte)GEPDataType.gdInt64Cached
                || ARightParam.DataType == (byte)GEPDataType.gdInt64 || ARightParam.DataType == (byte)GEPDataType.gdInt64Cached)
                    && ALeftParam.DataType != (byte)GEPDataType.gdString && ALeftParam.DataType != (byte)GEPDataType.gdStringCached
                    && ARightParam.DataType != (byte)GEPDataType.gdString && ARightParam.DataType != (byte)GEPDataType.gdStringCached);
        }

        // 当AIsExternalReturnTableFuncParam为True时，下层不能再处理函数的嵌套，此处BUG修改为如下类型:
        // LR(SUM(IIF(LR(BILLKIND=3),1,0)),20160301,1,0)的宏命令解析，使其在LR内能解析为Online中支持的宏命令语法
        // AIsExternalReturnTableFuncParam：True不允许调用函数，需要仅解析表达式
        public string DoGetTransExpr(IGEPNode ANode, GQLReturnType ANeedReturnType, bool AIsExternalReturnTableFuncParam = false)
        {
            string Result;
            bool isScriptFunc;
            string leftExpr;
            string rightExpr;
            if (ANode.NodeType == TGEPNodeType.ntConst || ANode.NodeType == TGEPNodeType.ntVar)
            {
                // Outside table-returning function parameters, typed null tokens become a CAST of
                // NULL, so the SQL keeps the intended type.
                if (string.Equals(ANode.Token, "NullString", StringComparison.OrdinalIgnoreCase))
                {
                    if (AIsExternalReturnTableFuncParam) { Result = "NULL"; } else { Result = "CAST(NULL AS VARCHAR(255))"; }
                }
                else if (string.Equals(ANode.Token, "NullInteger", StringComparison.OrdinalIgnoreCase))
                {
                    if (AIsExternalReturnTableFuncParam) { Result = "NULL"; } else { Result = "CAST(NULL AS INT)"; }
                }
                else if (string.Equals(ANode.Token, "NullInt64", StringComparison.OrdinalIgnoreCase))
                {
                    if (AIsExternalReturnTableFuncParam) { Result = "NULL"; } else { Result = "CAST(NULL AS BIGINT)"; }
                }
                else if (string.Equals(ANode.Token, "NullFloat", StringComparison.OrdinalIgnoreCase))
                {
                    if (AIsExternalReturnTableFuncParam) { Result = "NULL"; } else { Result = "CAST(NULL AS FLOAT)"; }
                }
                else if (string.Equals(ANode.Token, "NullBoolean", StringComparison.OrdinalIgnoreCase))
                {
                    if (AIsExternalReturnTableFuncParam) { Result = "NULL"; } else { Result = "CAST(NULL AS BIT)"; }
                }
                else if (string.Equals(ANode.Token, "NullDatetime", StringComparison.OrdinalIgnoreCase))
                {
                    if (AIsExternalReturnTableFuncParam) { Result = "NULL"; } else { Result = "CAST(NULL AS DATETIME)"; }
                }
                // 加单引号
                else if ((ANode.NodeType == TGEPNodeType.ntConst) && (ANode.DataType == (byte)GEPDataType.gdString))
                {
                    // String constants are quoted with embedded quotes doubled. For example,
                    // O'Neil gives 'O''Neil'.
                    Result = "'" + (ANode.AsString ?? "").Replace("'", "''") + "'";
                }
                else if (IsListParam(ANode.Token))
                {
                    // A list parameter is read as a table through its Data column, which suits IN.
                    Result = string.Format("(SELECT Data FROM {0})", ANode.Token);
                }
                else if (IsListConst(ANode))
                {
                    Result = TransListConst(ANode);
                }
                else
                {
                    try
                    {
                        // Other constants and variables are rendered by the node itself, with this
                        // parser passed as the context argument.
                        Result = ANode.GetExpression(this, 0);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            else if (ANode.NodeType == TGEPNodeType.ntLeftParamUnaryOperator)
            {
                IGEPUnaryOperatorNode theNode = (IGEPUnaryOperatorNode)ANode;
                // Operators cannot appear as arguments of a table-returning function. The parent's
                // token names the function in the message.
                if (AIsExternalReturnTableFuncParam)
                {
                    throw new GQLTransferException(string.Format("函数{0}调用错误，参数不能是表达式", ANode.Parent.Token), 1);
                }

                leftExpr = GetParamTransExpr(theNode.Param, theNode.Operator);
                Result = string.Format("{0} {1}", leftExpr, theNode.Token.ToUpper());
            }
            else if (ANode.NodeType == TGEPNodeType.ntRightParamUnaryOperator)
            {
                IGEPUnaryOperatorNode theNode = (IGEPUnaryOperatorNode)ANode;
                if (AIsExternalReturnTableFuncParam)
                {
                    throw new GQLTransferException(string.Format("函数{0}调用错误，参数不能是表达式", ANode.Parent.Token), 1);
                }
                leftExpr = GetParamTransExpr(theNode.Param, theNode.Operator);
                Result = string.Format("{0} {1}", theNode.Token.ToUpper(), leftExpr);
            }
            else if (ANode.NodeType == TGEPNodeType.ntBinaryOperator)
            {
                IGEPBinaryOperatorNode theNode = (IGEPBinaryOperatorNode)ANode;
                if (AIsExternalReturnTableFuncParam)
                {
                    throw new GQLTransferException(string.Format("函数{0}调用错误，参数不能是表达式", ANode.Parent.Token), 1);
                }
                // Comparing a list parameter with NULL using '=' or '<>' is rejected in favour of
                // IS NULL or IS NOT NULL.
                if ((string.Equals(theNode.Token, "=") || (string.Equals(theNode.Token, "<>"))) && (theNode.RightParam.DataType == (byte)GEPDataType.gdNull) && (IsListParam(theNode.LeftParam.Token)))
                {
                    throw new GQLTransferException("列表[{0}]错误，不能使用@List=Null、@List<>Null，请使用@List Is Null、@List Is Not Null", 1);
                }
                // IS NULL and IS NOT NULL on lists are resolved without testing values. An
                // empty-list constant IS NULL gives 1=1, and another list constant gives 1=2. A
                // list parameter is tested by its row count. The IS NOT NULL cases mirror these.
                if (string.Equals(theNode.Token, "Is", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.DataType == (byte)GEPDataType.gdNull && theNode.LeftParam.DataType == (byte)GEPDataType.gdEmptyList)
                {
                    Result = "(1=1)";
                }
                else if (string.Equals(theNode.Token, "Is", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.DataType == (byte)GEPDataType.gdNull && IsListConst(theNode.LeftParam))
                {
                    Result = "(1=2)";
                }
                else if (string.Equals(theNode.Token, "Is", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.DataType == (byte)GEPDataType.gdNull && IsListParam(theNode.LeftParam.Token))
                {
                    Result = string.Format("((SELECT COUNT(DATA) FROM {0}) = 0)", theNode.LeftParam.Token);
                }
                else if (string.Equals(theNode.Token, "Is", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.NodeType == TGEPNodeType.ntRightParamUnaryOperator && string.Equals(theNode.RightParam.Token, "Not", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.RightChild.DataType == (byte)GEPDataType.gdNull && theNode.LeftParam.DataType == (byte)GEPDataType.gdEmptyList)
                {
                    Result = "(1=2)";
                }
                else if (string.Equals(theNode.Token, "Is", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.NodeType == TGEPNodeType.ntRightParamUnaryOperator && string.Equals(theNode.RightParam.Token, "Not", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.RightChild.DataType == (byte)GEPDataType.gdNull && IsListConst(theNode.LeftParam))
                {
                    Result = "(1=1)";
                }
                else if (string.Equals(theNode.Token, "Is", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.NodeType == TGEPNodeType.ntRightParamUnaryOperator && string.Equals(theNode.RightParam.Token, "Not", StringComparison.OrdinalIgnoreCase) && theNode.RightParam.RightChild.DataType == (byte)GEPDataType.gdNull && IsListParam(theNode.LeftParam.Token))
                {
                    Result = string.Format("((SELECT COUNT(DATA) FROM {0}) > 0)", theNode.LeftParam.Token);
                }
                else if (!TransFuncNode(ANode, out Result))
                {
                    // Each operand is rendered in the BIT or predicate form its position needs,
                    // then bracketed against this operator's priority.
                    bool IsNeedBit = RequireBit(theNode.LeftParam);
                    bool IsNeedBoolean = RequireBoolean(theNode.LeftParam);
                    if (IsNeedBit)
                    {
                        leftExpr = DoGetTransExpr(theNode.LeftParam, GQLReturnType.rtBit, false);
                    }
                    else if (IsNeedBoolean)
                    {
                        leftExpr = DoGetTransExpr(theNode.LeftParam, GQLReturnType.rtBoolean, false);
                    }
                    else
                    {
                        leftExpr = DoGetTransExpr(theNode.LeftParam, GQLReturnType.rtAny, false);
                    }
                    BracketChildNodeExpr(theNode.Operator.Priority, theNode.LeftParam, false, ref leftExpr);

                    IsNeedBit = RequireBit(theNode.RightParam);
                    IsNeedBoolean = RequireBoolean(theNode.RightParam);
                    if (IsNeedBit)
                    {
                        rightExpr = DoGetTransExpr(theNode.RightParam, GQLReturnType.rtBit, false);
                    }
                    else if (IsNeedBoolean)
                    {
                        rightExpr = DoGetTransExpr(theNode.RightParam, GQLReturnType.rtBoolean, false);
                    }
                    else
                    {
                        rightExpr = DoGetTransExpr(theNode.RightParam, GQLReturnType.rtAny, false);
                    }
                    BracketChildNodeExpr(theNode.Operator.Priority, theNode.RightParam, true, ref rightExpr);

                    // AND and OR between two integers become bitwise operators. For example, 6 AND
                    // 3 becomes (6 & 3), which is 2.
                    if (string.Equals(theNode.Token, "AND", StringComparison.OrdinalIgnoreCase)
                        && (theNode.LeftParam.DataType == (byte)GEPDataType.gdInteger
                            || theNode.LeftParam.DataType == (byte)GEPDataType.gdIntegerCached)
                        && (theNode.RightParam.DataType == (byte)GEPDataType.gdInteger
                            || theNode.RightParam.DataType == (byte)GEPDataType.gdIntegerCached))
                    {
                        Result = string.Format("({0} & {1})", leftExpr, rightExpr);
                    }
                    else if (string.Equals(theNode.Token, "OR", StringComparison.OrdinalIgnoreCase)
                        && (theNode.LeftParam.DataType == (byte)GEPDataType.gdInteger
                            || theNode.LeftParam.DataType == (byte)GEPDataType.gdIntegerCached)
                        && (theNode.RightParam.DataType == (byte)GEPDataType.gdInteger
                            || theNode.RightParam.DataType == (byte)GEPDataType.gdIntegerCached))
                    {
                        Result = string.Format("({0} | {1})", leftExpr, rightExpr);
                    }

                    // 等于、大于、大于等于、小于、小于等于、不等于转换
                    else if (string.Equals(theNode.Token, "=") && CanRound(theNode.LeftParam, theNode.RightParam))
                    {
                        Result = string.Format("(Round({0}, 12) = Round({1}, 12))", leftExpr, rightExpr);
                    }
                    else if (string.Equals(theNode.Token, ">") && CanRound(theNode.LeftParam, theNode.RightParam))
                    {
                        Result = string.Format("(Round({0}, 12) > Round({1}, 12))", leftExpr, rightExpr);
                    }
                    else if (string.Equals(theNode.Token, ">=") && CanRound(theNode.LeftParam, theNode.RightParam))
                    {
                        Result = string.Format("(Round({0}, 12) >= Round({1}, 12))", leftExpr, rightExpr);
                    }
                    else if (string.Equals(theNode.Token, "<") && CanRound(theNode.LeftParam, theNode.RightParam))
                    {
                        Result = string.Format("(Round({0}, 12) < Round({1}, 12))", leftExpr, rightExpr);
                    }
                    else if (string.Equals(theNode.Token, "<=") && CanRound(theNode.LeftParam, theNode.RightParam))
                    {
                        Result = string.Format("(Round({0}, 12) <= Round({1}, 12))", leftExpr, rightExpr);
                    }
                    else if (string.Equals(theNode.Token, "<>") && CanRound(theNode.LeftParam, theNode.RightParam))
                    {
                        Result = string.Format("(Round({0}, 12) <> Round({1}, 12))", leftExpr, rightExpr);
                    }
                    else
                    {
                        // 默认转换，直接左右两边词法分析字符+符号+字符，进入计算
                        Result = string.Format("({0} {1} {2})", leftExpr, theNode.Token.ToUpper(), rightExpr);
                    }
                }
            }
            else if (ANode.NodeType == TGEPNodeType.ntFunction)
            {
                IGEPFunctionNode theNode = (IGEPFunctionNode)ANode;
                if (AIsExternalReturnTableFuncParam)
                {
                    throw new GQLTransferException(string.Format("函数{0}调用错误，参数不能是表达式", ANode.Parent.Token), 1);
                }

                // Unregistered functions become NAME(args) with the name in upper case. Each
                // argument is rendered as rtBit. For a table-typed function, the true flag stops
                // its arguments from being expressions.
                if (!TransFuncNode(ANode, out Result))
                {
                    // Functions known to the scripts center, or in the custom catalog, are
                    // database functions and are prefixed with "dbo.".
                    isScriptFunc = (FModelScriptsCenter != null && FModelScriptsCenter.FuncExists(theNode.Func.Name)) || (theNode.Func.Catalog == "GQL自定义函数");
                    if (theNode.ParamCount == 0)
                    {
                        Result = theNode.Func.Name.ToUpper() + "()";
                    }
                    else
                    {
                        // 如果AIsExternalReturnTableFuncParam为真时，下层不允许处理函数嵌套的情况
                        Result = theNode.Func.Name.ToUpper() + "(" + this.DoGetTransExpr(theNode.Params[0], GQLReturnType.rtBit, ANode.DataType == (byte)GEPDataType.gdTable);
                        for (int i = 1; i < theNode.ParamCount; i++)
                        {
                            Result = Result + ", " + this.DoGetTransExpr(theNode.Params[i], GQLReturnType.rtBit, ANode.DataType == (byte)GEPDataType.gdTable);
                        }
                        Result = Result + ")";
                    }
                    if (isScriptFunc)
                    {
                        Result = "dbo." + Result;
                    }
                }
            }
            else
            {
                throw new GQLTransferException();
            }

            // 如果计算的表达式是表达式，比如 isnull(是否外协，0)，或者if(是否外协,1,0)只要返回值是Boolean类型，那么统一用gdBoolean计算，最后统一返回值处理
            if ((!AIsExternalReturnTableFuncParam)
                && TransferUtils.IsBooleanDataType(ANode.DataType))
            {
                if (ANeedReturnType == GQLReturnType.rtBit && (!this.ReturnBit(ANode)))
                {
                    Result = string.Format("CAST(CASE WHEN {0} THEN 1 ELSE 0 END AS BIT)", Result);
                }
                else if (ANeedReturnType == GQLReturnType.rtBoolean && this.ReturnBit(ANode))
                {
                    Result = string.Format("{0} = 1", Result);
                }
            }

            return Result;
        }

        /// <summary>
        /// One-shot translation at macro level 0. The same map serves both the current and
        /// parameter sides, and the result table name is empty, so unprefixed fields stay
        /// unqualified unless a map alias applies.
        /// </summary>
        public static string Execute(
            string AExpr,
            GQLReturnType AReturnType,
            string ACurTableName,
            string AParamTableName,
            IGSPModel ABizModel,
            GQLModelScriptsCenter AModelScriptsCenter,
            IGSPTable ACurTable,
            IGSPTable AParamTable,
            GQLParamStackHash AParams,
            Hashtable ATempTables,
            GQLTableRelationMap ATableRelationMap,
            bool ATransRefMasterField,
            bool ATransParamRefMasterField,
            GQLObject.TGQLObject ASender,
            GQLObject.TGQLMapInfos AMapInfos,
            Boolean ASimplifyExpr,
            GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            GQLExprParser parser = new GQLExprParser(
                AExpr,
                AReturnType,
                ACurTableName,
                AParamTableName,
                ABizModel,
                AModelScriptsCenter,
                ACurTable,
                AParamTable,
                AParams,
                ATempTables,
                ATableRelationMap,
                ATransRefMasterField,
                ATransParamRefMasterField,
                0,
                ASender,
                AMapInfos,
                ASimplifyExpr,
                AOnAnalyzeVarCode);
            return parser.GetTransExpr(ATableRelationMap, "");
        }

        /// <summary>
        /// Can be called again. Each call resets both maps and both result names to the arguments
        /// before the tree is walked again.
        /// </summary>
        public string GetTransExpr(GQLTableRelationMap ATableMap, string AResultTableName)
        {
            FTableMap = ATableMap;
            FParamTableMap = ATableMap;
            FResultTableName = AResultTableName;
            FParamResultTableName = AResultTableName;
            string Result = DoGetTransExpr(FParser.Root, FReturnType);
            // A single-operand expression also exposes its translated text through SingleVarCode.
            if (!string.IsNullOrEmpty(SingleVarCode))
            {
                SingleVarCode = Result;
            }
            return Result;
        }
        /// <summary>
        /// Lets the parameter side use its own map and result name. GenerateCondMacroSQL uses this
        /// so a nested condition's '?' fields refer to the outer query.
        /// </summary>
        public string GetTransExpr(GQLTableRelationMap ATableMap, GQLTableRelationMap AParamTableMap, string AResultTableName, string AParamResultTableName)
        {
            FTableMap = ATableMap;
            FParamTableMap = AParamTableMap;
            FResultTableName = AResultTableName;
            FParamResultTableName = AParamResultTableName;
            string Result = DoGetTransExpr(FParser.Root, FReturnType);
            if (!string.IsNullOrEmpty(SingleVarCode))
            {
                SingleVarCode = Result;
            }
            return Result;

        }

        /// <summary>
        /// Parser callback forwarding to DoTransToken, which may rewrite the token in place.
        /// </summary>
        public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
        {
            this.DoTransToken(ANode, ref AToken, AInfo);
        }
        public void OnQueryConstValue(string AConstCode, ref string AValue, object AInfo)
        {
            this.DoQueryConstValue(AConstCode, ref AValue, AInfo);
        }
        /// <summary>
        /// The parser's data type is a byte, so the enum result is converted before it is returned.
        /// </summary>
        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo)
        {
            GEPDataType dataType;
            this.DoQueryVarDataType(ANode, out dataType, AInfo);
            ADataType = (byte)dataType;
        }
        /// <summary>
        /// True only when the whole expression is the literal True or False, in any letter case.
        /// </summary>
        public bool IsParserNodeConstValue()
        {
            return (FParser.Root.NodeType == TGEPNodeType.ntConst)
                && (string.Equals(FParser.Root.Token, "True", StringComparison.OrdinalIgnoreCase)
                || string.Equals(FParser.Root.Token, "False", StringComparison.OrdinalIgnoreCase));
        }
    }
}
