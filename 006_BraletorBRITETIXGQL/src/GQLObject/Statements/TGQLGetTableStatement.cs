/*
 * Parses, checks and writes back a GET statement that reads a table or a parenthesised sub-select.
 * The statement can also carry DISTINCT, TOP, INTO, AS, extension properties, a display name, key
 * and update options, ORDER BY, master-filter lists and WHERE. ParseText first has BuildTokenList
 * scan the text for clause keywords in the contexts where they are allowed, recording each
 * keyword's start and the position just past it. ParseText_GetTokenValue then cuts each clause's
 * text up to the next recorded keyword, and the switch stores it in a string field or hands it to
 * a child object's own ParseText. The child objects created in Initialize hold the parsed clauses
 * and are walked by the macro, custom-function, variable, parameter and constant passes,
 * CheckSyntax, Clear and Assign, while GetGQLText writes the clauses back in a fixed order. The
 * passes other than Clear use these child objects directly, so they rely on Initialize having
 * created them.
 */
using System;
using System.Collections;
using System.Text;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// GetTable语句对象
    /// </summary>
    public class TGQLGetTableStatement : TGQLStatement
    {
        #region 字段

        /// <summary>
        /// Initialize and Clear set this to true; ParseText sets it false only when the
        /// CommandEnable keyword is directly preceded by a recorded NOT token, and GetGQLText
        /// writes "NOT CommandEnable" only when it is false.
        /// </summary>
        private bool _commandEnable;//是否进行查询
        /// <summary>
        /// 是否进行查询
        /// </summary>
        public bool CommandEnable
        {
            get { return _commandEnable; }
            set { _commandEnable = value; }
        }

        /// <summary>
        /// Filled from the DISPLAYNAME clause; a second DISPLAYNAME clause is reported as a
        /// duplicate because ParseText_FillStringTokenValue then finds this field non-empty.
        /// </summary>
        private string _displayName = "";
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        /// <summary>
        /// Set by the ISPROPTABLE keyword, which takes no value and has no negated form, so only
        /// Clear or Assign turn it back off.
        /// </summary>
        private bool _isPropTable = false;
        /// <summary>
        /// 是否属性表
        /// </summary>
        public bool IsPropTable
        {
            get { return _isPropTable; }
            set { _isPropTable = value; }
        }

        /// <summary>
        /// Holds the FROM source as text: a table name, a '$' macro name (also accepted in
        /// parentheses), or a "Name(...)" form whose leading name the custom-function pass
        /// collects. It is empty when FROM names a sub-select, and it is the fallback value of
        /// ResultTableName.
        /// </summary>
        private string _fromTableName = "";

        /// <summary>
        /// Filled only when the FROM value is in parentheses and does not start with '$';
        /// GetGQLText writes it only when the table name is empty and the sub-select has content.
        /// </summary>
        private TGQLSelectStatement _fromSelect;//From子查询
        /// <summary>
        /// From子查询
        /// </summary>
        public TGQLSelectStatement FromSelect
        {
            get { return _fromSelect; }
        }
        /// <summary>
        /// 表的扩展属性
        /// </summary>
        public TGQLKeyValueItems TablePropDefs { get; set; }

        /// <summary>
        /// 字段集合
        /// </summary>
        public TGQLGetTableFields Fields { get; set; }

        /// <summary>
        /// Empty means no INTO clause was given; the ResultTableName getter then returns the FROM
        /// table name instead.
        /// </summary>
        private string _resultTableName = "";
        /// <summary>
        /// 结果集名
        /// </summary>
        public string ResultTableName
        {
            get
            {
                // Example: "FROM Orders" with no INTO gives "Orders", "FROM Orders INTO Result"
                // gives "Result", and a sub-select with no INTO gives an empty string.
                if (string.IsNullOrEmpty(_resultTableName))
                    return _fromTableName;
                else
                    return _resultTableName;
            }
            set { _resultTableName = value; }
        }

        /// <summary>
        /// 主键最小值
        /// </summary>
        private int _primaryKeyMinVal;
        /// <summary>
        /// 是否在远程数据集应用更新时忽略本数据集
        /// </summary>
        private bool _applyUpdateEnable;
        /// <summary>
        /// Raw TOP text: an integer, a minus sign with the token after it, or a variable code,
        /// which CheckSyntax validates whenever the text is not an integer.
        /// </summary>
        private string _top = "";
        /// <summary>
        /// 转换前查询前N行数据
        /// </summary>
        public string Top
        {
            get { return _top; }
            set { _top = value; }
        }
        /// <summary>
        /// Set by the INTERSECTION keyword; GetGQLText writes it back as "Intersection".
        /// </summary>
        private bool _intersectionFilter;
        /// <summary>
        /// 是否启用交集过滤
        /// </summary>
        public bool IntersectionFilter
        {
            get { return _intersectionFilter; }
            set { _intersectionFilter = value; }
        }

        /// <summary>
        /// Filled from FILTER BY MASTER; ParseText tells it apart from FILTER MASTER by whether the
        /// token before MASTER is BY.
        /// </summary>
        private TGQLStrings _filterByMasterFields;
        /// <summary>
        /// 被指定的主数据集的字段过滤子数据集
        /// </summary>
        public TGQLStrings FilterByMasterFields
        {
            get { return _filterByMasterFields; }
            set { _filterByMasterFields = value; }
        }

        /// <summary>
        /// Filled from FILTER MASTER without BY; CheckSyntax checks each entry as a field name at
        /// the offset stored on that entry.
        /// </summary>
        private TGQLStrings _filterMasterFields;
        /// <summary>
        /// 根据主数据集的字段过滤本数据集
        /// </summary>
        public TGQLStrings FilterMasterFields
        {
            get { return _filterMasterFields; }
            set { _filterMasterFields = value; }
        }

        /// <summary>
        /// Filled from the WHERE clause; GetGQLText writes it only when its Expression is
        /// non-empty.
        /// </summary>
        private TGQLExprStatement _where;
        /// <summary>
        /// 数据筛选条件
        /// </summary>
        public TGQLExprStatement Where
        {
            get { return _where; }
            set { _where = value; }
        }

        private TGQLOrderBys _orderBy;
        /// <summary>
        /// 排序依据
        /// </summary>
        public TGQLOrderBys OrderBy
        {
            get { return _orderBy; }
            set { _orderBy = value; }
        }

        /// <summary>
        /// Created together with the statement and never reassigned in this class; only a getter is
        /// exposed.
        /// </summary>
        private GetTableSelectInfo _selectInfo = new GetTableSelectInfo();
        /// <summary>
        /// Select信息类
        /// </summary>
        public GetTableSelectInfo SelectInfo
        {
            get { return _selectInfo; }
        }
        /// <summary>
        /// Set by DISTINCT; a second DISTINCT in one statement is reported at the position of that
        /// second keyword.
        /// </summary>
        private bool _distinct = false;
        /// <summary>
        /// 查询数据是否去重过
        /// </summary>
        public bool Distinct
        {
            get { return _distinct; }
            set { _distinct = value; }
        }
        /// <summary>
        /// 是否应用到数据集更新
        /// </summary>
        public bool ApplyUpdateEnable
        {
            get
            {
                return _applyUpdateEnable;
            }
            set
            {
                _applyUpdateEnable = value;
            }
        }

        /// <summary>
        /// 查询的主表
        /// </summary>
        public string FromTableName
        {
            get { return _fromTableName; }
            set { _fromTableName = value; }
        }
        /// <summary>
        /// 主键最小值
        /// </summary>
        public int PrimaryKeyMinVal
        {
            get { return _primaryKeyMinVal; }
            set { _primaryKeyMinVal = value; }
        }

        /// <summary>
        /// 别名
        /// </summary>
        public string AliasName;
        #endregion

        #region 方法
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">元素</param>
        /// <param name="mapInfos"></param>
        /// <param name="offset"></param>
        /// <param name="gqlText"></param>
        public TGQLGetTableStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 否存在引用GQL宏的情况
        /// </summary>
        /// <returns></returns>
        internal override bool HasRefMacro()
        {
            bool result = true;
            // Because && binds tighter than ||, the last operand is true only for a non-empty FROM
            // name whose first character is '$', e.g. "$Orders"; a sub-select source counts only
            // through _fromSelect.
            result = _where.HasRefMacro() ||
                     Fields.HasRefMacro() ||
                     _fromSelect.HasRefMacro() ||
                     _orderBy.HasRefMacro() ||
                     !String.IsNullOrEmpty(_fromTableName) && (FromTableName[0] == '$');
            return result;
        }

        /// <summary>
        /// 查询引用的自定义函数
        /// </summary>
        /// <param name="funcNames"></param>
        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            // Collects the names of custom functions from the base part and every child clause
            // into the shared table, then from the FROM name when it has the form of a call.
            base.DoQueryRefCustomFuncs(funcNames);
            Fields.DoQueryRefCustomFuncs(funcNames);
            _fromSelect.DoQueryRefCustomFuncs(funcNames);
            _orderBy.DoQueryRefCustomFuncs(funcNames);
            _where.DoQueryRefCustomFuncs(funcNames);
            // Names starting with '@' or '$' are skipped. Example: in "GetData (1, 2)" the '(' is
            // at index 8, so "GetData" is added with value 8; "(x)" has '(' at index 0 and adds
            // nothing.
            if (!String.IsNullOrEmpty(_fromTableName) && (FromTableName[0] != '@') && (FromTableName[0] != '$'))
            {
                int offset = _fromTableName.IndexOf('(');
                if (offset > 0)
                {
                    // The text before the parenthesis is taken as the name; a name is only looked
                    // up when something comes before the parenthesis.
                    var text = _fromTableName.Substring(0, offset).Trim();
                    // A name already in the table keeps the offset that was recorded first.
                    if (!funcNames.ContainsKey(text))
                        funcNames.Add(text, offset);
                }
            }
        }

        /// <summary>
        /// 转换引用的参数
        /// </summary>
        /// <param name="paramHash"></param>
        internal override void DoTransParams(Hashtable paramHash)
        {
            // Each child clause rewrites its own parameter references from the shared table; the
            // FROM name is rewritten in place, so later passes and GetGQLText see the substituted
            // text.
            base.DoTransParams(paramHash);
            Fields.DoTransParams(paramHash);
            _fromSelect.DoTransParams(paramHash);
            _where.DoTransParams(paramHash);
            _orderBy.DoTransParams(paramHash);
            if (_fromTableName != "")
                _fromTableName = TGQLVarCodeAnalyzer.TransParams(_fromTableName, paramHash);
        }

        /// <summary>
        /// 查询引用的变量
        /// </summary>
        /// <param name="varCodes"></param>
        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            // Appends the variable references found in every clause and in the FROM name to the
            // shared list; this method adds no duplicate check of its own.
            base.DoQueryRefVars(varCodes);
            Fields.DoQueryRefVars(varCodes);
            _fromSelect.DoQueryRefVars(varCodes);
            _where.DoQueryRefVars(varCodes);
            _orderBy.DoQueryRefVars(varCodes);
            if (!String.IsNullOrEmpty(_fromTableName))
                TGQLVarCodeAnalyzer.AnalyzeRefVar(_fromTableName, varCodes);
        }


        /// <summary>
        /// 转换引用的常量
        /// </summary>
        /// <param name="globalConstHash"></param>
        /// <param name="localConstHash"></param>
        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            Fields.DoTransConsts(globalConstHash, localConstHash);
            _fromSelect.DoTransConsts(globalConstHash, localConstHash);
            _where.DoTransConsts(globalConstHash, localConstHash);
            _orderBy.DoTransConsts(globalConstHash, localConstHash);
            if (!String.IsNullOrEmpty(_fromTableName))
            {
                // The FROM name goes through the local constant table first and the global table
                // second, and each pass replaces the stored text.
                _fromTableName = TGQLVarCodeAnalyzer.TransConsts(_fromTableName, localConstHash);
                _fromTableName = TGQLVarCodeAnalyzer.TransConsts(_fromTableName, globalConstHash);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="mapInfos"></param>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            // Every child clause object is created with this statement as its owner. The three
            // scalar defaults set here are the values Clear restores and GetGQLText leaves out of
            // the text.
            base.Initialize(mapInfos);
            TablePropDefs = new TGQLKeyValueItems(this, mapInfos);
            Fields = new TGQLGetTableFields(this, mapInfos);
            _fromSelect = new TGQLSelectStatement(this, mapInfos);
            _orderBy = new TGQLOrderBys(this, mapInfos);
            _where = new TGQLExprStatement(this, mapInfos);
            _filterByMasterFields = new TGQLStrings(this, mapInfos);
            _filterMasterFields = new TGQLStrings(this, mapInfos);
            _primaryKeyMinVal = 1;
            _commandEnable = true;
            _applyUpdateEnable = true;
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="gqlText"></param>
        /// <param name="mapInfos"></param>
        /// <param name="offset"></param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            // The base class parses first; the token list then drives the clause-by-clause fill.
            // Every valuePos passed on is already in the coordinates of the enclosing text, built
            // from offset, so reported errors point into that text.
            base.ParseText(gqlText, mapInfos, offset);

            TGQLTokens gqlTokens = BuildTokenList(gqlText, offset);

            // Every recorded token is visited, including BY, FILTER and NOT; those without a value
            // range get an empty value and no position from ParseText_GetTokenValue, and the
            // default branch ignores the ones without a case.
            for (int i = 0; i < gqlTokens.Count; i++)
            {
                int valuePos;
                string tokenValue = ParseText_GetTokenValue(gqlText, gqlTokens, i, offset, out valuePos);

                switch (gqlTokens[i].TokenName)
                {
                    case "GET":
                        {
                            // The field list runs from after GET, or after DISTINCT and TOP n when
                            // present, up to the next recorded keyword, and Fields parses it.
                            ParseText_FillObjectTokenValue("GET", mapInfos, tokenValue, valuePos, Fields);
                            break;
                        }
                    case "DISTINCT":
                        {
                            if (Distinct)
                                GQLParserUtils.GQLError("Distinct标识符已存在", offset - 1 + gqlTokens[i].TokenPos);
                            Distinct = true;
                            break;
                        }
                    case "TOP":
                        {
                            // The TOP text is stored once, and its position is recorded in
                            // mapInfos for later error reporting.
                            ParseText_FillStringTokenValue("TOP", tokenValue, valuePos, ref _top);
                            SetOffset(mapInfos, "TOP", valuePos);
                            break;
                        }
                    case "FROM":
                        {
                            // FROM has three forms: a bare table name; a parenthesised '$' macro
                            // name, stored like a table name; or other parenthesised text, parsed
                            // as a sub-select whose offset is moved one past the opening bracket.
                            // Example: "FROM ($T)" stores "$T", while "FROM (GET a FROM b)" fills
                            // _fromSelect.
                            if (!tokenValue.IsBracketPair())
                            {
                                GQLParserUtils.CheckTableName(tokenValue, valuePos, true, true, true, true);
                                ParseText_FillStringTokenValue("From", tokenValue, valuePos, ref _fromTableName);
                                SetOffset(mapInfos, "FromTableName", valuePos);
                            }
                            else
                            {
                                var subSql = tokenValue.ExcludeBracketPair().Trim();
                                // subSql is trimmed before the '$' test, so blanks inside the
                                // parentheses before the macro name do not stop it from being
                                // taken as a table name.
                                if (subSql != "" && subSql[0] == '$')
                                {
                                    GQLParserUtils.CheckTableName(subSql, valuePos, true, true, true, true);
                                    ParseText_FillStringTokenValue("From", subSql, valuePos, ref _fromTableName);
                                    SetOffset(mapInfos, "FromTableName", valuePos);
                                }
                                else
                                {
                                    ParseText_FillObjectTokenValue("From", mapInfos, tokenValue.ExcludeBracketPair(), valuePos + 1, _fromSelect);
                                }
                            }
                            break;
                        }
                    case "AS":
                        {
                            // The alias must be a simple name; it goes into the public AliasName
                            // field, which can be passed by ref because it is a field and not a
                            // property.
                            GQLParserUtils.CheckSimpleName(tokenValue, "表别名", valuePos);
                            ParseText_FillStringTokenValue("AS", tokenValue, valuePos, ref AliasName);
                            SetOffset(mapInfos, "AliasName", valuePos);
                            break;
                        }
                    case ":":
                        {
                            // The value must be wrapped in square brackets; the inner text goes to
                            // TablePropDefs at one position past the '['.
                            if (!tokenValue.IsSquareBracketPair())
                                GQLParserUtils.GQLError("扩展属性必须用[]括起来", valuePos);
                            ParseText_FillObjectTokenValue("扩展属性", mapInfos, tokenValue.ExcludeSquareBracketPair(), valuePos + 1, TablePropDefs);
                            break;
                        }
                    case "INTO":
                        {
                            // The INTO name is checked with fewer flags than FROM, is stored once
                            // and has its position recorded for CheckSyntax.
                            GQLParserUtils.CheckTableName(tokenValue, valuePos, true, false);
                            ParseText_FillStringTokenValue("Into", tokenValue, valuePos, ref _resultTableName);
                            SetOffset(mapInfos, "ResultTableName", valuePos);
                            break;
                        }
                    case "WHERE":
                        {
                            ParseText_FillObjectTokenValue("Where", mapInfos, tokenValue, valuePos, _where);
                            break;
                        }
                    case "DISPLAYNAME":
                        {
                            ParseText_FillStringTokenValue("DisplayName", tokenValue, valuePos, ref _displayName);
                            break;
                        }
                    case "PRIMARYKEYMINVAL":
                        {
                            // Checked in two steps, the integer form first and then a lower bound
                            // of 0, so 0 is allowed although the default is 1.
                            if (!TGrandTextParser.IsInteger(tokenValue))
                                GQLParserUtils.GQLErrorFmt("非法PrimaryKeyMinVal值[{0}]", new string[] { tokenValue }, valuePos);
                            _primaryKeyMinVal = Convert.ToInt32(tokenValue);
                            if (PrimaryKeyMinVal < 0)
                                GQLParserUtils.GQLErrorFmt("非法PrimaryKeyMinVal值[{0}]，必须>=0", new string[] { tokenValue }, valuePos);
                            break;
                        }
                    case "COMMANDENABLE":
                        {
                            // BuildTokenList records COMMANDENABLE only when at least two tokens
                            // come before it, so i - 1 is always a valid index here.
                            _commandEnable = (gqlTokens[i - 1].TokenName != "NOT");
                            break;
                        }
                    case "APPLYUPDATEENABLE":
                        {
                            _applyUpdateEnable = (gqlTokens[i - 1].TokenName != "NOT");
                            break;
                        }
                    case "INTERSECTION":
                        {
                            // Keywords without a value only set their flag; giving one of them
                            // twice is not reported.
                            _intersectionFilter = true;
                            break;
                        }
                    case "ISPROPTABLE":
                        {
                            _isPropTable = true;
                            break;
                        }
                    case "ORDER":
                        {
                            // ParseText_GetTokenValue starts the ORDER BY value after the BY token
                            // that follows ORDER.
                            ParseText_FillObjectTokenValue("Order By", mapInfos, tokenValue, valuePos, _orderBy);
                            break;
                        }
                    case "MASTER":
                        {
                            // Example: "FILTER BY MASTER a, b" is recorded as FILTER, BY, MASTER,
                            // so the token before MASTER is BY, while "FILTER MASTER a" is
                            // recorded as FILTER, MASTER.
                            if ((i > 0) && (gqlTokens[i - 1].TokenName == "BY"))
                                ParseText_FillObjectTokenValue("Filter By Master", mapInfos, tokenValue, valuePos, _filterByMasterFields);
                            else
                                ParseText_FillObjectTokenValue("Filter Master", mapInfos, tokenValue, valuePos, _filterMasterFields);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 获取标记符的值
        /// </summary>
        /// <param name="gqlText"></param>
        /// <param name="tokens"></param>
        /// <param name="index"></param>
        /// <param name="offset"></param>
        /// <param name="valuePos"></param>
        /// <returns></returns>
        public string ParseText_GetTokenValue(string gqlText, TGQLTokens tokens, int index, int offset, out int valuePos)
        {
            // Cuts the raw range [startPos, endPos) of gqlText for the token at index and returns
            // it trimmed; valuePos receives the position of the value in the enclosing text, or 0
            // when the token has no value range.
            string result = string.Empty;
            valuePos = 0;

            int startPos, endPos;
            if (tokens[index].TokenName == "GET")
            {
                startPos = tokens[index].ValuePos;

                endPos = int.MaxValue;  // 以防startPos之后的字符串没有别的标识符,那就是取到结尾
                // Tokens whose TokenPos is not past startPos are skipped: DISTINCT and TOP come
                // after GET but before its moved value start. Example: in "GET TOP 10 a, b FROM t"
                // the fields start after "10", TOP is skipped, and the value ends at FROM.
                for (int i = index + 1; i < tokens.Count; i++)
                {
                    if (tokens[i].TokenPos > startPos)
                    {
                        endPos = tokens[i].TokenPos;
                        break;
                    }
                }
            }
            else if (tokens[index].TokenName == "TOP")
            {
                // TOP takes one token, or two when the first is a minus sign, read from TOP's
                // value start; e.g. "GET TOP -5 a" gives " -5", trimmed to "-5".
                startPos = tokens[index].ValuePos;
                endPos = startPos;

                if (ParseText_ReadToken(gqlText, ref endPos) == "-") //将endPos指向下一个token结尾处
                    ParseText_ReadToken(gqlText, ref endPos);

            }
            else if (InStringArray(tokens[index].TokenName, new string[] { "FROM", "INTO", "AS", "WHERE", "MASTER", ":", "DISPLAYNAME", "PRIMARYKEYMINVAL" }))
            {
                // Keywords that take a value end where the next recorded keyword starts, or at the
                // end of the text when they are the last one.
                startPos = tokens[index].ValuePos;
                if (index + 1 == tokens.Count)
                    endPos = int.MaxValue;
                else
                    endPos = tokens[index + 1].TokenPos;
            }
            else if (InStringArray(tokens[index].TokenName, new string[] { "ORDER", "GROUP" }))
            {
                // ORDER is always recorded together with its BY token, so the range starts at BY's
                // value position and ends one character before the keyword after BY, or at the end
                // of the text.
                startPos = tokens[index + 1].ValuePos;
                if (index + 2 == tokens.Count)
                    endPos = int.MaxValue;
                else
                    endPos = tokens[index + 2].TokenPos - 1;
            }
            else
            {
                // Other tokens, such as BY, FILTER, NOT and the flag keywords, have no value
                // range.
                startPos = -1;
                endPos = -1;
            }

            if (startPos == -1)
            {
                result = "";
                valuePos = 0;
            }
            else
            {
                if (endPos == int.MaxValue)
                {
                    result = gqlText.Substring(startPos);
                }
                else
                {
                    result = gqlText.Substring(startPos, endPos - startPos);
                }
                // offset - 1 + startPos converts the start of the range into the enclosing text's
                // coordinates, e.g. offset 1 and startPos 10 give 10, before the
                // GEPUtils.LeftSpace result for the untrimmed range is added.
                valuePos = offset - 1 + startPos + GEPUtils.LeftSpace(result);
                result = result.Trim();
                // A keyword that takes a value but is followed only by blanks is reported at the
                // keyword's own position, e.g. "GET a FROM" with nothing after FROM.
                if (result == "")
                {
                    GQLParserUtils.GQLErrorFmt("{0}值不能为空", new string[] { tokens[index].TokenName }, offset - 1 + tokens[index].TokenPos);
                }
            }

            return result;
        }

        /// <summary>
        /// 在文本的startPos处读取Token，并且将startPos指向下一个token结尾处
        /// </summary>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public string ParseText_ReadToken(string text, ref int position)
        {
            string result;
            // A new parser with the same options as BuildTokenList is built on every call, so
            // tokens are split the same way in both places; position is moved to the end of the
            // token that was read.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(text, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            parser.Position = position;
            result = parser.ReadNext();
            position = parser.Position;

            return result;
        }

        /// <summary>
        /// 填充String类型TokenValue
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="value"></param>
        /// <param name="offset"></param>
        /// <param name="aVar"></param>
        public void ParseText_FillStringTokenValue(string tokenName, string value, int offset, ref string aVar)
        {
            // A non-empty target means the clause was already given, and it is reported as a
            // duplicate at the new value's offset; the assignment below then runs.
            if (!String.IsNullOrEmpty(aVar))
                GQLParserUtils.GQLErrorFmt("{0}子句已存在", new string[] { tokenName }, offset);
            aVar = value;
        }

        /// <summary>
        /// 填充object类型TokenValue
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="mapInfos"></param>
        /// <param name="value"></param>
        /// <param name="offset"></param>
        /// <param name="aVar"></param>
        public void ParseText_FillObjectTokenValue(string tokenName, TGQLMapInfos mapInfos, string value, int offset, TGQLObject aVar)
        {
            // A child object counts as already filled when its AsString is non-empty; the child
            // then parses the value itself at the given offset.
            if (aVar.AsString != "")
                GQLParserUtils.GQLErrorFmt("{0}子句已存在", new string[] { tokenName }, offset);
            aVar.ParseText(value, mapInfos, offset);
        }

        /// <summary>
        /// 检查语法
        /// </summary>
        /// <param name="currentDir"></param>
        /// <param name="modelScriptsInfo"></param>
        /// <param name="mapInfos"></param>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            // After the base check the clauses are checked in this order: TOP, the FROM name and
            // the sub-select, the result name, the alias, the fields, ORDER BY, both master-filter
            // lists, and WHERE last.
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            if (!String.IsNullOrEmpty(_top) && !TGrandTextParser.IsInteger(_top))
                GQLParserUtils.CheckVarCode(_top, GetOffset(mapInfos, "Top"));

            if (!String.IsNullOrEmpty(_fromTableName))
                GQLParserUtils.CheckTableName(_fromTableName, GetOffset(mapInfos, "FromTableName"), true, true, true, true);
            _fromSelect.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // This goes through the ResultTableName getter, so when there is no INTO clause the
            // FROM table name is checked again here with the result-name flags.
            GQLParserUtils.CheckTableName(ResultTableName, GetOffset(mapInfos, "ResultTableName"), true, false);

            if (!String.IsNullOrEmpty(AliasName))
                GQLParserUtils.CheckTableName(AliasName, GetOffset(mapInfos, "AliasName"), true, false);

            Fields.CheckSyntax(currentDir,modelScriptsInfo,mapInfos);
            _orderBy.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            for (int i = 0; i < _filterMasterFields.Count; i++)
            {
                // Each filter entry is checked as a field name of this statement at the offset
                // stored on its own item.
                GQLParserUtils.CheckFieldName(this, FilterMasterFields[i], _filterMasterFields.Items[i].GetOffset(mapInfos, ""));
            }
            for (int i = 0; i < _filterByMasterFields.Count; i++)
            {
                GQLParserUtils.CheckFieldName(this, FilterByMasterFields[i], _filterByMasterFields.Items[i].GetOffset(mapInfos, ""));
            }
            _where.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        /// 获取语句的GQLText
        /// </summary>
        /// <param name="indentSpace"></param>
        /// <returns></returns>
        public override string GetGQLText(int indentSpace)
        {
            StringBuilder result = new StringBuilder();
            // Clauses are written in a fixed order, each on its own indented line except the
            // extension properties. Most are written only when they differ from their empty or
            // default value, and WHERE comes last.
            result = result.Append(GEPUtils.Indent(indentSpace) + "GET");

            if (Distinct)
                result = result.Append(" DISTINCT");

            if (!String.IsNullOrEmpty(_top))
                result = (result).Append(" TOP " + _top);

            string fieldsText = ' ' + Fields.AsString;

            if ((fieldsText.IndexOf(Environment.NewLine) != 0) || (fieldsText.IndexOf(":[") > 0))
                fieldsText = Environment.NewLine + Fields.GetGQLText(indentSpace + 2);

            result = result.Append(fieldsText);

            if (!String.IsNullOrEmpty(_fromTableName))
            {
                // A '$' name is wrapped in parentheses, the form ParseText unwraps back into the
                // table name; a sub-select is written only when there is no table name and it has
                // content.
                if (_fromTableName[0] == '$')
                    result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FROM (" + _fromTableName + ')');
                else
                    result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FROM " + _fromTableName);
            }
            else if (_fromSelect.Count > 0)
            {
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FROM (\r\n" + _fromSelect.GetGQLText(indentSpace + 2) + ')');
            }

            // INTO is left out when it equals the FROM name; after parsing again, ResultTableName
            // still returns the same name through its fallback.
            if ((!String.IsNullOrEmpty(_resultTableName)) && !String.Equals(_resultTableName, _fromTableName))
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "INTO " + _resultTableName);

            if (!String.IsNullOrEmpty(AliasName))
            {
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "AS " + AliasName);
            }

            // Extension properties are written inside ":[...]" right after the text before them,
            // with no line break.
            if (TablePropDefs.Count > 0)
                result = result.Append(":[" + TablePropDefs.AsString + ']');

            if (!String.IsNullOrEmpty(_displayName))
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "DisplayName " + _displayName);

            // PrimaryKeyMinVal 1 and both enable flags set to true are the Initialize defaults, so
            // they are not written.
            if (_primaryKeyMinVal != 1)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "PrimaryKeyMinVal " + _primaryKeyMinVal.ToString());

            if (!_commandEnable)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "NOT CommandEnable");

            // NOT ApplyUpdateEnable is written only when a FROM table name exists and does not
            // start with '#'.
            if (!_applyUpdateEnable && !string.IsNullOrEmpty(_fromTableName) && _fromTableName[0] != '#')
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "NOT ApplyUpdateEnable");

            if (_orderBy.Count > 0)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "ORDER BY " + _orderBy.AsString);

            if (_filterByMasterFields.Count > 0)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FILTER BY MASTER " + _filterByMasterFields.AsString);

            if (_filterMasterFields.Count > 0)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FILTER MASTER " + _filterMasterFields.AsString);

            if (_intersectionFilter)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "Intersection");

            if (IsPropTable)
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "IsPropTable");

            // WHERE is written only when the object exists and its Expression is non-empty.
            if ((null != _where) && (!string.IsNullOrEmpty(_where.Expression)))
                result = result.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "WHERE " + _where.AsString);

            return GQLParserUtils.ForceOneLine(result.ToString(), indentSpace, 100);
        }

        /// <summary>
        /// 清除内存
        /// </summary>
        public override void Clear()
        {
            // Empties each clause; the child objects are kept and cleared, not replaced, so the
            // references held by this statement stay valid.
            base.Clear();

            if (!String.IsNullOrEmpty(FromTableName))
                FromTableName = "";
            // FromTableName has already been cleared, so the ResultTableName getter can no longer
            // fall back to it; _resultTableName ends up empty either way.
            if (!String.IsNullOrEmpty(ResultTableName))
                ResultTableName = "";
            if (_fromSelect != null)
                _fromSelect.Clear();
            if (TablePropDefs != null)
                TablePropDefs.Clear();
            if (Fields != null)
                Fields.Clear();
            if (_orderBy != null)
                _orderBy.Clear();
            if (_where != null)
                _where.Clear();
            if (_filterByMasterFields != null)
            {
                _filterByMasterFields.Clear();
            }
            if (_filterMasterFields != null)
            {
                _filterMasterFields.Clear();
            }
            if (!String.IsNullOrEmpty(DisplayName))
                DisplayName = "";
            if (!String.IsNullOrEmpty(AliasName))
                AliasName = "";
            // These reset to the same defaults Initialize sets, together with Distinct and Top.
            Distinct = false;
            Top = "";
            PrimaryKeyMinVal = 1;
            CommandEnable = true;
            ApplyUpdateEnable = true;
            IntersectionFilter = false;
            IsPropTable = false;
        }

        /// <summary>
        /// 给自身赋值
        /// </summary>
        /// <param name="source"></param>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLGetTableStatement; for any other type the as-cast yields null
            // and the next line throws a NullReferenceException.
            TGQLGetTableStatement src1 = source as TGQLGetTableStatement;
            _fromTableName = src1.FromTableName;
            // Child clauses are copied through their own Assign, so this instance keeps its own
            // child objects; scalar fields are assigned directly.
            _fromSelect.Assign(src1._fromSelect);
            TablePropDefs.Assign(src1.TablePropDefs);
            _resultTableName = src1._resultTableName;
            Fields.Assign(src1.Fields);
            _orderBy.Assign(src1._orderBy);
            _where.Assign(src1._where);
            _filterByMasterFields.Assign(src1._filterByMasterFields);
            _filterMasterFields.Assign(src1._filterMasterFields);
            _displayName = src1._displayName;
            AliasName = src1.AliasName;
            _primaryKeyMinVal = src1._primaryKeyMinVal;
            _commandEnable = src1._commandEnable;
            _applyUpdateEnable = src1._applyUpdateEnable;
            _intersectionFilter = src1._intersectionFilter;
            IsPropTable = src1.IsPropTable;
            _distinct = src1._distinct;
            _top = src1._top;
        }

        /// <summary>
        /// 获取GQLType
        /// </summary>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtGetTable; }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 生成TGQLTokens
        /// </summary>
        /// <param name="gqlText"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private TGQLTokens BuildTokenList(string gqlText, int offset)
        {
            // Scans the statement once and records only clause keywords, each with its start and
            // the position just past it. After FROM, INTO, WHERE, AS, ':', DISPLAYNAME,
            // PRIMARYKEYMINVAL, ORDER BY, FILTER MASTER and the TOP count, the next token is
            // consumed without being examined, so a value spelled like a keyword, e.g. a table
            // named Top, is not taken for one.
            TGQLTokens result = null;
            string sql = gqlText.TrimRightSemicolon();
            string s;
            string nextToken;
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(sql, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            nextToken = parser.ReadNext().ToUpper();

            // The statement must begin with GET in any letter case, because every token is
            // upper-cased before it is compared.
            if (nextToken != "GET")
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[] { sql }, offset - 1 + parser.TokenStartPos);

            result = new TGQLTokens();
            try
            {
                while (nextToken != "")
                {
                    // Tokens not in GQLParserUtils.GGetIdents are passed over; listed ones are
                    // still ignored when the context checks below do not allow them.
                    if (GQLParserUtils.GGetIdents.ContainsKey(nextToken))
                    {
                        if (nextToken == "GET")
                        {
                            // GET is accepted only as the first recorded token.
                            if (result.Count != 0)
                                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，Get标识符只能在语句最前面", new string[] { sql }, offset - 1 + parser.TokenStartPos);
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                        }
                        else if (nextToken == "DISTINCT")
                        {
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                            // result[0] is the GET token: its value start is moved past DISTINCT,
                            // and past the TOP count below, so the field list does not contain
                            // them.
                            result[0].ValuePos = parser.Position;

                        }
                        else if (nextToken == "TOP")
                        {
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                            // The count, with a minus sign read as its own token, is consumed here
                            // so it is never examined as a keyword.
                            s = parser.ReadNext();
                            if (s == "-")
                                s = parser.ReadNext();
                            result[0].ValuePos = parser.Position;
                        }
                        else if (nextToken == "ORDER")
                        {
                            // ORDER counts only when the next token is BY; the token after BY is
                            // then consumed without being examined.
                            string s2 = parser.PeekNext().ToUpper();
                            if (s2 == "BY")
                            {
                                result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                parser.ReadNext();
                                result.Add("BY", parser.TokenStartPos, parser.Position);
                                parser.ReadNext();
                            }
                        }
                        else if (nextToken == "INTERSECTION")
                        {
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                        }
                        else if (nextToken == "FILTER")
                        {
                            // FILTER MASTER records FILTER and MASTER; FILTER BY MASTER records
                            // FILTER, BY and MASTER.
                            string s2 = parser.PeekNext().ToUpper();
                            if (s2 == "MASTER")
                            {
                                result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                parser.ReadNext();
                                result.Add("MASTER", parser.TokenStartPos, parser.Position);
                                parser.ReadNext();
                            }
                            else if (s2 == "BY")
                            {
                                result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                parser.ReadNext();
                                result.Add("BY", parser.TokenStartPos, parser.Position);
                                s2 = parser.ReadNext().ToUpper();
                                if (s2 == "MASTER")
                                {
                                    result.Add("MASTER", parser.TokenStartPos, parser.Position);
                                    parser.ReadNext();
                                }
                                else
                                {
                                    // For FILTER BY not followed by MASTER, the two tokens just
                                    // added are removed; the word read after BY has already been
                                    // consumed.
                                    result.Delete(result.Count - 1);
                                    result.Delete(result.Count - 1);
                                }
                            }
                        }
                        else if (nextToken == "FROM")
                        {
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                            parser.ReadNext();
                        }
                        else if (nextToken == "INTO")
                        {
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                            parser.ReadNext();
                        }
                        else if (nextToken == ":")
                        {
                            // ':' counts only directly after FROM or INTO, and the count check
                            // means GET plus that keyword are already recorded.
                            if (result.Count >= 2)
                            {
                                if (InStringArray(result[result.Count - 1].TokenName, new string[] { "FROM", "INTO" }))
                                {
                                    result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                    parser.ReadNext();
                                }
                            }

                        }
                        else if (nextToken == "AS")
                        {
                            if (result.Count >= 2)
                            {
                                // AS counts only directly after FROM, INTO or ':'.
                                if (InStringArray(result[result.Count - 1].TokenName, new string[] { "FROM", "INTO", ":" }))
                                {
                                    result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                    parser.ReadNext();
                                }
                            }
                        }
                        else if (nextToken == "WHERE")
                        {
                            result.Add(nextToken, parser.TokenStartPos, parser.Position);
                            parser.ReadNext();
                        }
                        else if (InStringArray(nextToken, new string[] { "DISPLAYNAME", "PRIMARYKEYMINVAL" }))
                        {
                            if (result.Count >= 2)
                            {
                                // These keywords count only after a table-level clause or option;
                                // the same words in the field list, where only GET is recorded, or
                                // after WHERE are ignored.
                                bool flag = InStringArray(result[result.Count - 1].TokenName, new string[] { "FROM", "INTO", "AS", ":", "DISPLAYNAME", "PRIMARYKEYMINVAL", "COMMANDENABLE", "APPLYUPDATEENABLE", "ISPROPTABLE", "INTERSECTION" });
                                if (flag)
                                {
                                    result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                    parser.ReadNext();
                                }
                            }
                        }
                        else if (nextToken == "NOT")
                        {
                            if (result.Count >= 2)
                            {
                                // NOT is recorded only in the option area and only when the next
                                // word is COMMANDENABLE or APPLYUPDATEENABLE; it does not consume
                                // that word, which is then recorded on the next pass with NOT as
                                // its allowed predecessor.
                                bool flag = InStringArray(result[result.Count - 1].TokenName, new string[] { "FROM", "INTO", "AS", ":", "DISPLAYNAME", "PRIMARYKEYMINVAL", "INTERSECTION", "ISPROPTABLE", "COMMANDENABLE", "APPLYUPDATEENABLE" });
                                if (flag)
                                {
                                    string nextWord = parser.PeekNext().ToUpper();
                                    if (nextWord == "COMMANDENABLE" || nextWord == "APPLYUPDATEENABLE")
                                    {
                                        result.Add(nextToken, parser.TokenStartPos, parser.Position);
                                    }
                                }

                            }
                        }
                        else if (InStringArray(nextToken, new string[] { "COMMANDENABLE", "APPLYUPDATEENABLE", "ISPROPTABLE" }))
                        {
                            if (result.Count >= 2)
                            {
                                // These flags count only after a table-level clause, another
                                // option or NOT.
                                bool flag = InStringArray(result[result.Count - 1].TokenName, new string[] { "FROM", "INTO", "AS", ":", "DISPLAYNAME", "PRIMARYKEYMINVAL", "NOT", "INTERSECTION", "COMMANDENABLE", "APPLYUPDATEENABLE", "ISPROPTABLE" });
                                if (flag)
                                {
                                    result.Add(nextToken, parser.TokenStartPos, parser.Position);

                                }
                            }
                        }

                    }

                    // The scan ends when the parser returns an empty token.
                    nextToken = parser.ReadNext().ToUpper();
                }
            }
            catch (Exception e)
            {
                // Any exception raised while scanning is thrown again as an EGQLException with the
                // same message and 1 as its second argument.
                result = null;
                throw new EGQLException(e.Message, 1);
            }
            return result;
        }
        #endregion

        #region 工具类方法

        /// <summary>
        /// 如果属于数组的一个,则返回true 否则返回false
        /// </summary>
        /// <param name="item"></param>
        /// <param name="aArray"></param>
        /// <returns></returns>
        public static bool InStringArray(string item, string[] aArray)
        {
            // Membership test built on IndexOfStringArray, so it ignores letter case; an empty
            // array gives false.
            return !(IndexOfStringArray(item, aArray) == -1);
        }

        /// <summary>
        /// 如果属于数组的一个则返回它在这个数组中的下标 否则返回-1
        /// </summary>
        /// <param name="item"></param>
        /// <param name="aArray"></param>
        /// <returns></returns>
        public static int IndexOfStringArray(string item, string[] aArray)
        {
            // Walks the array from its lower to its upper bound using string.Compare with
            // ignoreCase, so "from" matches "FROM"; returns the first matching index, or -1 when
            // none matches.
            int result = aArray.GetLowerBound(0);
            for (; result <= aArray.GetUpperBound(0); result++)
            {
                if (string.Compare(item, aArray[result], true) == 0)
                    return result;
            }
            result = -1;
            return result;
        } 
        #endregion
    }
}
