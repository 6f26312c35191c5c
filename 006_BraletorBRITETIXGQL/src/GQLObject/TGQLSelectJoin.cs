/*
 * Represents one JOIN clause of a select block: a join type, an ON condition node, and a source
 * that is either a table name or a bracketed subquery held in a nested TGQLSelectStatement. The
 * TableName setter decides which source is used, and CheckSyntax requires exactly one of the two
 * to be present. Copying, clearing, syntax checking, reference collection, constant and parameter
 * substitution, and macro detection run the base step and then forward to the subquery and the
 * condition. GetGQLText prints the clause as join keyword, source, alias and ON condition.
 */
using System;
using System.Text;
using System.Collections;
using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>
	/// Join节点
	/// </summary>
    public class TGQLSelectJoin : TGQLObject
    {
		private string _tableName = string.Empty;
		private string _aliasName = string.Empty;
        /// <summary>
        /// Set to sjtInner in Initialize and again in Clear.
        /// </summary>
        private TGQLSelectJoinType _joinType;
        private TGQLExprStatement _condition;
        /// <summary>
        /// Subquery source. The TableName setter empties whichever of the two sources it does not
        /// set.
        /// </summary>
        private TGQLSelectStatement _select;

		/// <summary>
		/// 表名，赋值为括号包围的子查询时表名置空并解析为Select语句
		/// </summary>
        public string TableName
        {
            get { return _tableName; }
            set
            {
                string vBracketSub = value.Trim();
                // A bracketed value is treated as a subquery: the name is emptied and the text
                // inside the brackets goes to the nested select's AsString. Example: "(SELECT a
                // FROM T)" leaves TableName empty and hands "SELECT a FROM T" to the nested
                // select.
                if (GEPUtils.IsBracketPair(vBracketSub))
                {
                    _tableName = "";
                    _select.AsString = GEPUtils.ExcludeBracketPair(vBracketSub);
                    return;
                }
                // A plain name clears any subquery, so this setter never leaves both sources set
                // at once.
                _tableName = vBracketSub;
                _select.Clear();
            }
        }

		public string AliasName
		{
			get { return _aliasName; }
			set { _aliasName = value.Trim(); }
		}

		/// <summary>
		/// Join类型
		/// </summary>
        public TGQLSelectJoinType JoinType
        {
            get { return _joinType; }
            set { _joinType = value; }
        }

		/// <summary>
		/// 返回条件语句节点
		/// </summary>
        public TGQLExprStatement Condition
        {
            get { return _condition; }
        }

		/// <summary>
		/// 返回Select语句节点
		/// </summary>
        public TGQLSelectStatement Select
        {
            get { return _select; }
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="owner">父节点</param>
		/// <param name="mapInfos">映射信息</param>
		/// <param name="offset">在映射中的偏移位置</param>
		/// <param name="gqlText">节点对应的GQL文本</param>
        public TGQLSelectJoin(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") :
            base(owner, mapInfos, offset, gqlText)
        {
        }

		/// <summary>
		/// 复制序来源节点信息
		/// </summary>
		/// <param name="source">复制来源GQL语法节点</param>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Any other node type makes TGSJ null, and the next line then throws. Fields are
            // copied directly, so the setter's choice between name and subquery is not applied
            // here.
            TGQLSelectJoin TGSJ = source as TGQLSelectJoin;
            _tableName = TGSJ._tableName;
            _aliasName = TGSJ._aliasName;
            _joinType = TGSJ._joinType;
            _condition.Assign(TGSJ._condition);
            _select.Assign(TGSJ._select);
        }

		/// <summary>
		/// 节点检查
		/// </summary>
		/// <param name="curDir">当前脚本所在目录</param>
		/// <param name="modelScriptsInfo">脚本信息</param>
		/// <param name="mapInfos">映射信息</param>
        public override void CheckSyntax(string curDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            // Exactly one source must be present. No name with an empty subquery, or a name
            // together with a non-empty subquery, is reported as an illegal join quoting the
            // clause text.
            if (_tableName == "")
            {
                if (_select.Count == 0)
                    GQLParserUtils.GQLErrorFmt("非法Join子句[{0}]", new string[] { this.AsString }, GetOffset(mapInfos, ""));
                else
                    _select.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            }
            else
            {
                GQLParserUtils.CheckTableName(_tableName, GetOffset(mapInfos, "TableName"), true, true, true, true);
                if (_select.Count > 0)
                    GQLParserUtils.GQLErrorFmt("非法Join子句[{0}]", new string[] { this.AsString }, GetOffset(mapInfos, ""));
            }
            // The alias is checked only when set, while the condition is always checked, even when
            // empty.
            if (_aliasName != "")
                GQLParserUtils.CheckTableName(_aliasName, GetOffset(mapInfos, "AliasName"), true, false);
            _condition.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
        }

		/// <summary>
		/// 解析完成后调用，用于清除针对本次解析的临时数据
		/// </summary>
        public override void Clear()
        {
            base.Clear();
            // Goes through the setter, which may itself clear the subquery; the explicit clear
            // below empties it either way.
            this.TableName = "";
            this.AliasName = "";
            this.JoinType = TGQLSelectJoinType.sjtInner;
            _condition.Clear();
            _select.Clear();
        }

        /// <summary>
        /// Only the subquery and the condition are searched. The table name is not examined in this
        /// pass or in the other reference and substitution passes.
        /// </summary>
        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            _select.DoQueryRefCustomFuncs(funcNames);
            _condition.DoQueryRefCustomFuncs(funcNames);
        }

		/// <summary>
		/// 查询当前节点引用的全局变量
		/// </summary>
		/// <param name="varCodes">ArrayList型容器</param>
        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            _select.DoQueryRefVars(varCodes);
            _condition.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            _select.DoTransConsts(globalConstHash, localConstHash);
            _condition.DoTransConsts(globalConstHash, localConstHash);
        }

		/// <summary>
		/// 对节点中引用的参数进行转换
		/// </summary>
		/// <param name="paramHash">每个参数与对应实际值的容器</param>
        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            _select.DoTransParams(paramHash);
            _condition.DoTransParams(paramHash);
        }

		/// <summary>
		/// 得到当前GQL节点展开的带缩进的GQL文本，容器用于修改的值
		/// </summary>
		/// <param name="indentSpace">缩进空格符个数</param>
		/// <returns>格式化后的GQL文本</returns>
        public override string GetGQLText(int indentSpace)
        {
            StringBuilder vStrBuild = new StringBuilder();
            // Any join type without its own case is written as a plain JOIN.
            switch (_joinType)
            {
                case TGQLSelectJoinType.sjtInner:
                    vStrBuild = vStrBuild.Append(GEPUtils.Indent(indentSpace) + "INNER JOIN ");
                    break;
                case TGQLSelectJoinType.sjtLeft:
                    vStrBuild = vStrBuild.Append(GEPUtils.Indent(indentSpace) + "LEFT JOIN ");
                    break;
                case TGQLSelectJoinType.sjtRight:
                    vStrBuild = vStrBuild.Append(GEPUtils.Indent(indentSpace) + "RIGHT JOIN ");
                    break;
                case TGQLSelectJoinType.sjtFull:
                    vStrBuild = vStrBuild.Append(GEPUtils.Indent(indentSpace) + "FULL JOIN ");
                    break;
                case TGQLSelectJoinType.sjtCross:
                    vStrBuild = vStrBuild.Append(GEPUtils.Indent(indentSpace) + "CROSS JOIN ");
                    break;
                default:
                    vStrBuild = vStrBuild.Append(GEPUtils.Indent(indentSpace) + "JOIN ");
                    break;
            }
            // A table name takes precedence over the subquery. The subquery is printed in
            // parentheses, starting on a new line at indent + 2.
            if (_tableName != "")
                vStrBuild = vStrBuild.Append(_tableName);
            else if (_select.Count > 0)
                vStrBuild = vStrBuild.Append('(' + Environment.NewLine + _select.GetGQLText(indentSpace + 2) + ')');
            if (!string.IsNullOrEmpty(_aliasName))
                vStrBuild = vStrBuild.Append(" AS " + _aliasName);
            // The condition's raw Expression is written after ON whatever the join type. Example:
            // sjtLeft at indent 0 with table "Orders", alias "o" and condition "o.id = c.id" gives
            // "LEFT JOIN Orders AS o ON o.id = c.id".
            if (_condition.Expression != "")
                vStrBuild = vStrBuild.Append(" ON " + _condition.Expression);
            return vStrBuild.ToString();
        }

		/// <summary>
		/// 判断是否引用了宏
		/// </summary>
		/// <returns>true或False，引用即返回true</returns>
        internal override bool HasRefMacro()
        {
            // Only the subquery and the condition are tested; the table name is not looked at
            // here.
            return (_select.HasRefMacro() || _condition.HasRefMacro());
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            // The inner join type and the two child nodes created here are what Clear resets to.
            // The other members dereference the nodes without null checks.
            base.Initialize(mapInfos);
            _joinType = TGQLSelectJoinType.sjtInner;
            _condition = new TGQLExprStatement(this, mapInfos, 0, "");
            _select = new TGQLSelectStatement(this, mapInfos, 0, "");
        }

		/// <summary>
		/// 解析GQL文本
		/// </summary>
		/// <param name="gqlText">GQL文本</param>
		/// <param name="mapInfos">映射信息</param>
		/// <param name="offset">在映射中的偏移位置</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            // Adds no parsing of its own beyond the base call.
            base.ParseText(gqlText, mapInfos, offset);
        }
    }
}
