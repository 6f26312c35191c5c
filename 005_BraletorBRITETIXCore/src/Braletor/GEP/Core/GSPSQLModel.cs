/*
 * Models pieces of a SQL-like script: select field lists, positions of select keywords and if/then
 * blocks, along with shared message templates, keyword tables and an indentation helper. Each
 * field entry pairs a name with an optional expression, and the constructor splits a trailing
 * ":[...]" property list off the name into a semicolon-separated key/value collection.
 * TSQLFieldInfos keeps fields in insertion order; its Compile validates each name, reports
 * case-insensitive duplicates and notes whether a "*" match-all entry occurs, collecting that
 * entry's excluded names. The Get... methods rebuild text from the fields as select lists,
 * assignments, or parallel name and value lists, and none of them runs the Compile checks.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;

namespace Braletor.GEP.Core
{
    #region Select语句前后多个字段解析类
    /// <summary>
    /// One field entry: a trimmed name, an optional expression, and any property definitions parsed
    /// from a ":[...]" suffix on the name.
    /// </summary>
    public class TSQLFieldInfo
    {
        public String FieldName 
        {
            get { return FFieldName; }
            // Unlike the constructor, this setter stores the text as given after trimming, so it
            // neither splits a ":[...]" suffix nor changes FieldPropDefs; null or empty becomes
            // "".
            set { FFieldName = String.IsNullOrEmpty(value) ? "" : value.Trim(); }
        }
        public String Expr 
        {
            get { return FExpr; }
            set { FExpr = String.IsNullOrEmpty(value) ? "" : value.Trim(); }
        }
        public BRITETIXKeyValueItems FieldPropDefs { get { return FFieldPropDefs; } }
        private BRITETIXKeyValueItems FFieldPropDefs;

        private String FFieldName = String.Empty, FExpr = String.Empty;
        public TSQLFieldInfo(String AFieldName, String AExpr)
        {
            FFieldName = AFieldName.Trim();
            FExpr = AExpr.Trim();
            //后处理字段属性
            FFieldPropDefs = new BRITETIXKeyValueItems(null, ';');
            // Splits at the first colon. For "Amount : [a=1;b=2]", Pos is 7, ExtProps becomes
            // "[a=1;b=2]", the inner "a=1;b=2" goes to FFieldPropDefs, and the name becomes
            // "Amount". A name such as ":[x=1]" has Pos 0 and leaves an empty field name with
            // properties only.
            Int32 Pos = FFieldName.IndexOf(':');
            if (Pos >= 0)
            {
                String ExtProps = FFieldName.Substring(Pos + 1).Trim();
                // The text after the colon must start with '[' and end with ']'; a length of at
                // least 2 means "[]" is the shortest accepted form.
                if ((ExtProps.Length < 2) || (ExtProps[0] != '[') || (ExtProps[ExtProps.Length - 1] != ']')) 
                    BRITETIXException.BRITETIXError("字段属性必须用[]括起来");
                ExtProps = ExtProps.Substring(1, ExtProps.Length - 2).Trim();
                FFieldPropDefs.AsString = ExtProps;
                if (Pos > 0)
                    FFieldName = FFieldName.Substring(0, Pos).Trim();
                else
                    FFieldName = String.Empty;
            }
        }

        public void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            // Empty names and names starting with '*' skip reference-code validation, since
            // TSQLFieldInfos treats '*' entries as match-all patterns and checks them separately.
            if (!String.IsNullOrEmpty(FFieldName) && (FieldName[0] != '*')) 
                BRITETIXHelper.VerifyRefCodeEx(FFieldName, String.Format("字段名{0}非法，", FFieldName));
        }
        private String FullFieldName()
        {
            // Reassembles the name with its properties in the same ":[...]" form the constructor
            // accepts, or returns the bare name when no properties were parsed.
            String Result = (FFieldPropDefs.Count == 0) ? FFieldName : String.Format("{0}:[{1}]", FFieldName, FFieldPropDefs.AsString);
            return Result;
        }
        internal string GetSelectField()
        {
            // With no expression the field is emitted by name alone; with Expr "Price*Qty" and
            // name "Total" the result is "Price*Qty As Total".
            String Result = String.IsNullOrEmpty(FExpr) ? FullFieldName() : String.Format("{0} As {1}", FExpr, FullFieldName());
            return Result;
        }
        internal string GetSQLField()
        {
            // Builds an assignment from the bare name, leaving out any property suffix; an empty
            // Expr still produces "Total = ".
            String Result = String.Format("{0} = {1}", FFieldName, FExpr);
            return Result;
        }
    }

    /// <summary>
    /// Ordered collection of field entries, with validation and the text builders used for select,
    /// assignment and insert-style output.
    /// </summary>
    public class TSQLFieldInfos
    {
        public Int32 Count { get { Int32 Result = FList.Count; return Result; } }
        public TSQLFieldInfo this[Int32 AIndex] { get { return FList[AIndex]; } }
        public Boolean MatchAllField { get { return FMatchAllField; } }
        public List<String> ExcludeFieldNames { get { return FExcludeFieldNames; } }
        public TSQLFieldInfos()
        {
            FList = new List<TSQLFieldInfo>();
        }
        public void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            // The match-all flag and exclusion list are reset on every call, so a repeated Compile
            // reflects only the current entries.
            FMatchAllField = false;
            if (Count == 0) { BRITETIXException.BRITETIXError("缺字段"); return; }
            if (FExcludeFieldNames != null) FExcludeFieldNames = null;
            FExcludeFieldNames = new List<string>();
            for (Int32 I = 0; I < Count; I++)
            {
                TSQLFieldInfo AInfo = this[I];
                AInfo.Compile(AModel, AVarList);
                if (!String.IsNullOrEmpty(AInfo.FieldName))
                {
                    if (AInfo.FieldName[0] != '*')
                    {
                        // 检查字段1, 根据SQLHelper对数据库调用规定字段名不允许重复
                        for (Int32 J = I - 1; J >= 0; J--)
                        {
                            if (AInfo.FieldName.ToLower().Equals(this[J].FieldName.ToLower()))
                                BRITETIXException.BRITETIXErrorFmt(String.Format("字段名{0}重复", AInfo.FieldName));
                        }
                    }
                    else
                    {
                        // A '*' entry turns on match-all mode; ExtractMatchAllFieldNames parses
                        // the pattern and adds its excluded names to FExcludeFieldNames, and a
                        // false result marks the pattern invalid. Several '*' entries all add to
                        // the same list.
                        FMatchAllField = true;
                        if (!String.IsNullOrEmpty(AInfo.Expr)) 
                            BRITETIXException.BRITETIXErrorFmt(String.Format("字段名{0}非法，不允许带表达式", AInfo.FieldName));
                        if (!BRITETIXHelper.ExtractMatchAllFieldNames(AInfo.FieldName, FExcludeFieldNames)) 
                            BRITETIXException.BRITETIXErrorFmt(String.Format("字段名{0}非法，", AInfo.FieldName));
                    }
                }
            }
        }
        /// <summary>
        /// Linear, case-insensitive lookup that returns the first matching entry, or null when
        /// nothing matches.
        /// </summary>
        public TSQLFieldInfo Find(String AFieldName)
        {
            for (Int32 I = 0; I < Count; I++)
            {
                if (this[I].FieldName.ToLower().Equals(AFieldName.ToLower())) return this[I];
            }
            return null;
        }

        /// <summary>
        /// Goes through the TSQLFieldInfo constructor, so a ":[...]" suffix on AFieldName is parsed
        /// here too.
        /// </summary>
        public void Add(String AFieldName, String AFieldExpr = "")
        {
            FList.Add(new TSQLFieldInfo(AFieldName, AFieldExpr));
        }
        public void Add(TSQLFieldInfo AFieldInfo)
        {
            FList.Add(AFieldInfo);
        }
        /// <summary>
        /// Puts each select field on its own line at the given indent, separated by ", \r\n"; for
        /// example, indent 2 with fields "a" and "x As b" gives "  a, \r\n  x As b". An empty list
        /// yields only the indentation.
        /// </summary>
        internal string GetSelectFields(Int32 AIndent)
        {
            String Result;
            if (Count == 0)
            {
                Result = GSPSQLParser.Indent(AIndent);
            }
            else
            {
                Result = GSPSQLParser.Indent(AIndent) + this[0].GetSelectField();
                for (int I = 1; I < Count; I++)
                {
                    Result = Result + ", \r\n" + GSPSQLParser.Indent(AIndent) + this[I].GetSelectField();
                }
            }
            return Result;
        }

        /// <summary>
        /// Same layout as GetSelectFields but with "name = expr" items, e.g. "  a = 1, \r\n  b =
        /// 2".
        /// </summary>
        internal string GetSQLFields(Int32 AIndent)
        {
            String Result;
            if (Count == 0)
            {
                Result = GSPSQLParser.Indent(AIndent);
            }
            else
            {
                Result = GSPSQLParser.Indent(AIndent) + this[0].GetSQLField();
                for (int I = 1; I < Count; I++)
                {
                    Result = Result + ", \r\n" + GSPSQLParser.Indent(AIndent) + this[I].GetSQLField();
                }
            }
            return Result;
        }
        /// <summary>
        /// Joins bare names with ", " and no property suffixes. GetFieldValues joins the
        /// expressions in the same order, so the Nth name lines up with the Nth value, and an empty
        /// Expr leaves a blank slot between commas.
        /// </summary>
        internal string GetFieldNames()
        {
            String Result;
            if (Count == 0)
            {
                Result = "";
            }
            else
            {
                Result = this[0].FieldName;
                for (int I = 1; I < Count; I++)
                {
                    Result = Result + ", " + this[I].FieldName;
                }
            }
            return Result;
        }
        internal string GetFieldValues()
        {
            String Result;
            if (Count == 0)
            {
                Result = "";
            }
            else
            {
                Result = this[0].Expr;
                for (int I = 1; I < Count; I++)
                {
                    Result = Result + ", " + this[I].Expr;
                }
            }
            return Result;
        }
        private List<TSQLFieldInfo> FList;
        private Boolean FMatchAllField;
        private List<String> FExcludeFieldNames;
    }
    #endregion

    #region Select语句解析类
    /// <summary>
    /// Records one keyword found in a select statement: an integer kind and the position where it
    /// starts. The stk constants in GSPSQLParser number the entries of CSelectToken.
    /// </summary>
    public class TSQLSelectTokenInfo
    {
        public Int32 Kind { get { return FKind; } }
        public Int32 StartPos { get { return FStartPos; } }
        public TSQLSelectTokenInfo(Int32 AKind, Int32 AStartPos)
        {
            FKind = AKind; FStartPos = AStartPos;
        }
        private Int32 FKind, FStartPos;
    }

    /// <summary>
    /// Append-only list of select keyword records, kept in the order they are added.
    /// </summary>
    public class TSQLSelectTokenInfos
    {
        public Int32 Count { get { Int32 Result = FList.Count; return Result; } }
        public TSQLSelectTokenInfo this[Int32 AIndex] { get { return FList[AIndex]; } }
        public TSQLSelectTokenInfos()
        {
            FList = new List<TSQLSelectTokenInfo>();
        }
        public void Add(Int32 ATokenKind, Int32 ATokenPos)
        {
            FList.Add(new TSQLSelectTokenInfo(ATokenKind, ATokenPos));
        }
        private List<TSQLSelectTokenInfo> FList;
    }
    #endregion

    #region If语句解析类
    /// <summary>
    /// One if/then block: an optional condition parsed into an expression, plus the statements it
    /// runs. A null or empty condition leaves FConditionInfo null, so the block is compiled and
    /// written without an "if" header.
    /// </summary>
    public class TSQLIfThenInfo
    {
        public TSQLExprInfo ConditionInfo { get { return FConditionInfo; } }
        public TSQLInfos ExecuteInfos { get { return FExecuteInfos; } }
        public TSQLIfThenInfo(String ACondition, TSQLInfos AExecuteInfos)
        {
            FExecuteInfos = AExecuteInfos;
            if (!String.IsNullOrEmpty(ACondition)) FConditionInfo = TSQLParser.ParseExpression(ACondition);
        }
        /// <summary>
        /// Compiles the condition before the statements, using the same model and variable list for
        /// both.
        /// </summary>
        internal void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            if (FConditionInfo != null) FConditionInfo.Compile(AModel, AVarList);
            FExecuteInfos.Compile(AModel, AVarList);
        }

        /// <summary>
        /// Statements are rendered two spaces deeper than AIndent and wrapped in parentheses at
        /// AIndent only when there is more than one. The condition is rendered at indent 0 and
        /// placed on an "if ... then" line at AIndent, ahead of the body.
        /// </summary>
        internal string GetSQLText(int AIndent)
        {
            String Result = FExecuteInfos.GetSQLText(AIndent + 2);
            if (FExecuteInfos.Count > 1) 
                Result = GSPSQLParser.Indent(AIndent) + "(\r\n" + Result + "\r\n" +GSPSQLParser.Indent(AIndent) + ")";
            if (FConditionInfo != null)
            {
                String SCond = FConditionInfo.GetSQLText(0);
                Result = GSPSQLParser.Indent(AIndent) + "if " + SCond + " then\r\n" + Result;
            }
            return Result;
        }
        private TSQLExprInfo FConditionInfo;
        private TSQLInfos FExecuteInfos;
    }
    #endregion

    #region SQL语句解析类
    /// <summary>
    /// Holds message templates whose {0}/{1} placeholders are filled with String.Format, the
    /// statement and select keyword tables, and an indentation helper.
    /// </summary>
    public class GSPSQLParser
    {
        public const String SIntoClauseNotAllow = "不允许有Into子句";
        public const String SVariableNotDefined = "变量{0}没有定义";
        public const String SNeedTableVariable = "变量{0}必须是表类型";
        /// <summary>
        /// Entry 0 is an empty string, so real statement keywords start at index 1.
        /// </summary>
        public static string[] CSQLToken = new String[] {
            "", "Select", "Insert", "Delete", "Update", "For", "Break", "Continue", "IF", "Declare", "@ =","Create Table","Create View","Remove Table","Remove Database"
        };
        public static string[] CSelectToken = new String[] {
            "All", "Select", "Distinct", "Top", "From", "Into", "Name", "Where", "Group", "Order", "By", "Having", "Union"
        };
        /// <summary>
        /// Each constant is the index of its keyword in CSelectToken, from stkAll = 0 for "All" up
        /// to stkUnion = 12 for "Union"; changing either list means changing the other.
        /// </summary>
        public const Int32
            stkAll = 0, stkSelect = 1, stkDistinct = 2, stkTop = 3, stkFrom = 4, stkInto = 5,
            stkName = 6, stkWhere = 7, stkGroup = 8, stkOrder = 9, stkBy = 10, stkHaving = 11, stkUnion = 12;
        /// <summary>
        /// {0} receives a character position and {1} the token text.
        /// </summary>
        public const String SInvalidToken = "第{0}个字符处标识符{1}非法";
        public const String SInvalidTokenValue = "第{0}个字符处标识符{1}对应值非法";
        public const String SDuplicateToken = "第{0}个字符处标识符{1}已存在";
        public const String SBracketNotMatch = "第{0}个字符处()不匹配";
        public const String SInvalidSelectSQL = "非法Select语句: {0}";
        public const String SHavingTokenNotAllow = "Having只能与Group By配套出现";
        public const String SMissingFields = "缺字段";
        public const String SMissingFieldName = "缺字段名";
        public const String SInvalidTopValue = "非法Top值{0}";
        public const String SInvalidTableName = "表名{0}非法，";
        public const String SInvalidFieldName = "字段名{0}非法，";
        public const String SExprNotAllow = "不允许带表达式";
        public const String SDuplicateFieldName = "字段名{0}重复";
        public const String SGroupByFieldNotExist = "Group By字段{0}不存在";
        public const String SOrderByFieldNotExist = "Order By字段{0}不存在";
        public const String SIntoNameConflict = "Name子句和Into子句不能同时存在";
        public const String SNeedBracketIn = "In后面的语句必须用括号封起来";
        public const String SNeedBracketDo = "Do后面的语句必须用括号封起来";
        public const String SNeedBracketThen = "Then后面的语句必须用括号封起来";
        public const String SNeedBracketElse = "Else后面的语句必须用括号封起来";
        public const String SMissingElseToken = "缺Else子句";
        public const String SMissingEqualToken = "缺赋值等于号";
        public const String SMissingDataTypeDeclare = "缺变量声明";
        public const String SMissingSelectToken = "缺Select子句";
        public const String SMissingSetToken = "缺Set子句";
        public const String SMissingInToken = "缺In子句";
        public const String SMissingThenToken = "缺Then子句";
        public const String SMissingInStatement = "In子句后缺内容";
        public const String SInvalidInStatement = "In子句非法";
        public const String SMissingDoToken = "缺Do子句";
        public const String SMissingFromToken = "缺From子句";
        public const String SMissingWhereToken = "缺Where子句";
        public const String SMissingTableName = "缺表名";
        public const String SInvalidSetToken = "Set子句{0}非法，缺等号";
        public const String SInvalidDeleteSQL = "非法Delete语句";
        public const String SInvalidInsertSQL = "非法Insert语句";
        public const String SFieldAndValueCountNotMatch = "字段名和值个数不匹配";
        public const String SMissingBracketPair = "{0}缺少左右括号";
        public const String SFieldNameList = "字段名列表";
        public const String SFieldValueList = "字段值列表";
        public const String SInvalidVarCode = "非法变量定义[{0}]，变量必须以@打头，后面跟字母/数字或下划线";
        public const String SInvalidForStatement = "For语句非法";
        public const String SInvalidIFStatement = "IF语句非法";
        public const String SExtPropNeedBracketPair = "字段属性必须用[]括起来";
        public const String SInvalidCreateTableSQL = "Create Table语句非法";
        public const String SNotSameDatabaseName = "CreateTable语句组数据库名必须相同";
        public const String SDatabaseNotExisted = "数据库{0}不存在";
        public const String STableNotExisted = "表{0}不存在";
        public const String SVariableDataTypeNotMatch = "变量{0}赋值类型不匹配";
        public const String SInvalidAssignVarExpr = "变量{0}赋值表达式非法";
        public const String SNeedRecordDataType = "变量{0}必须是记录类型";
        public const String SInvalidForInExpr = "For语句的In表达式[{0}]不支持";
        public const String SInvalidBreakStatement = "Break语句后面不能有内容";
        public const String SInvalidContinueStatement = "Continue语句后面不能有内容";
        public const String SInvalidGetTableSQL = "非法Get语句: {0}";
        /// <summary>
        /// Returns AIndentCount spaces, an empty string for 0; the String constructor throws
        /// ArgumentOutOfRangeException for a negative count.
        /// </summary>
        public static String Indent(Int32 AIndentCount)
        {
            String Result = new String(' ', AIndentCount);
            return Result;
        }
    }
    #endregion
}
