/*
 * Represents one SELECT block of a GQL query as a node tree. Simple clause parts (table, alias,
 * TOP, INTO, DISTINCT, UNION ALL) are kept as trimmed strings and flags. Fields, batch variable
 * assignments, a nested FROM query, joins, GROUP BY, ORDER BY, WHERE and HAVING are child nodes
 * created in Initialize. Most passes over the tree (clearing, copying, syntax checking, collecting
 * referenced variables and custom functions, substituting constants and parameters, and macro
 * detection) run the base step first and then forward to the child nodes, handling the table name
 * by hand where it takes part. GetGQLText rebuilds the SELECT text from these parts in SQL clause
 * order.
 */
using System;
using System.Collections;
using System.Text;

using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>
	/// SELECT查询语法块类
	/// </summary>
    public class TGQLSelectBlock : TGQLObject
    {
        /// <summary>
        /// Stored trimmed by the TableName setter. A leading '$' makes HasRefMacro report a macro
        /// and makes GetGQLText wrap the name in parentheses after FROM.
        /// </summary>
        private string _tableName = string.Empty;
        private string _aliasName = string.Empty;
        /// <summary>
        /// Kept as text so it can hold either a number or something else. CheckSyntax validates it
        /// as a variable code only when it does not parse as an Int32.
        /// </summary>
        private string _top = string.Empty;
        private string _into = string.Empty;
        /// <summary>
        /// Copied by Assign and reset by Clear, but not written by GetGQLText.
        /// </summary>
        private bool _unionAll; //是否进行联合查询ALL
        private bool _distinct; //是否进行Distinct查询

        /// <summary>
        /// Selected field list. CheckSyntax requires it to be non-empty unless batch assignments
        /// exist, and reports an error if it has fields while they do.
        /// </summary>
        private TGQLSelectFields _fields;

        /// <summary>
        /// Batch variable assignments. When any exist, GetGQLText prints them in place of the field
        /// list.
        /// </summary>
        protected TGQLAssignVarStatements _batchAssignVars;
        /// <summary>
        /// Nested query used as the FROM source. When it holds statements, GetGQLText prints it
        /// instead of the table name.
        /// </summary>
        private TGQLSelectStatement _fromSelect; //从嵌套查询中获取数据
        private TGQLSelectJoins _joins;  //连接语句
        private TGQLExprStatements _groupBy;  //分组语句
        private TGQLOrderBys _orderBy; //排序
        private TGQLExprStatement _having;
        private TGQLExprStatement _where;   //条件语句

        /// <summary>
        /// SELECT语句节点
        /// </summary>
        public TGQLSelectStatement Select
        {
            // Null when the owner is missing or is not a TGQLSelectStatement; Index turns that
            // case into -1.
            get { return Owner as TGQLSelectStatement; }
        }

		/// <summary>
		/// 获取或设置是否联合查询ALL
		/// </summary>
        public bool UnionAll
        {
            get { return _unionAll; }
            set { _unionAll = value; }
        }

		/// <summary>
		/// 获取或设置是否Distinct查询
		/// </summary>
        public bool Distinct
        {
            get { return _distinct; }
            set { _distinct = value; }
        }

		/// <summary>
		/// 表名
		/// </summary>
        public string TableName
        {
            get { return _tableName; }
            set
            {
                // Trim throws on a null value, so clearing is done by assigning an empty string,
                // as Clear does.
                _tableName = value.Trim();
            }
        }

		/// <summary>
		/// 别名
		/// </summary>
		public string AliasName
		{
			get { return _aliasName; }
			set { _aliasName = value.Trim(); }
		}

		/// <summary>
		/// Top限制
		/// </summary>
        public string Top
        {
            get { return _top; }
            set { _top = value.Trim(); }
        }

		/// <summary>
		/// Select字段语法节点容器
		/// </summary>
        public TGQLSelectFields Fields
        {
            get { return _fields; }
        }

		/// <summary>
		/// Into
		/// </summary>
        public string Into
        {
            get { return _into; }
            set { _into = value.Trim(); }
        }

        /// <summary>
        /// 返回对FROM子句进行补充的子句
        /// </summary>
        public TGQLSelectStatement FromSelect
        {
            get { return _fromSelect; }
        }

        /// <summary>
        /// 返回语法节点容器
        /// </summary>
        public TGQLSelectJoins Joins
        {
            get { return _joins; }
        }

        /// <summary>
        /// 返回分组语法节点容器
        /// </summary>
        public TGQLExprStatements GroupBy
        {
            get { return _groupBy; }
        }

        /// <summary>
        /// 返回排序语法节点容器
        /// </summary>
        public TGQLOrderBys OrderBy
        {
            get { return _orderBy; }
        }

        /// <summary>
        /// Having语句节点
        /// </summary>
        public TGQLExprStatement Having
        {
            get { return _having; }
        }

        /// <summary>
        /// Where语句节点
        /// </summary>
        public TGQLExprStatement Where
        {
            get { return _where; }
            set { _where = value; }
        }

        public TGQLAssignVarStatements BatchAssignVars
        {
            get { return _batchAssignVars; }
        }

		/// <summary>
		/// 当前节点在复合语句集合中的位置序号
		/// </summary>
        public int Index
        {
            get
            {
                // -1 marks a block without a select-statement owner; otherwise the position comes
                // from the owner's IndexOf.
                if (this.Select == null)
                    return -1;
                else
                    return this.Select.IndexOf(this);
            }
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="owner">父节点</param>
		/// <param name="mapInfos">映射信息</param>
		/// <param name="offset">在映射中的偏移位置</param>
		/// <param name="gqlText">节点对应的GQL文本</param>
        public TGQLSelectBlock(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") :
            base(owner, mapInfos, offset, gqlText)
        {
        }

		/// <summary>
		/// 解析完成后调用，用于清除针对本次解析的临时数据
		/// </summary>
        public override void Clear()
        {
            // Scalar parts are reset through their setters and every child node is cleared, so
            // nothing from the previous parse is left in the block.
            base.Clear();
            this.UnionAll = false;
            this.Distinct = false;
            this.TableName = "";
            this.AliasName = "";
            this.Top = "";
            this.Into = "";
            _groupBy.Clear();
            _orderBy.Clear();
            _joins.Clear();
            _fields.Clear();
            _fromSelect.Clear();
            _where.Clear();
            _having.Clear();
            _batchAssignVars.Clear();
        }


		/// <summary>
		/// 查询当前节点引用的全局变量
		/// </summary>
		/// <param name="varCodes">ArrayList型容器</param>
        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            // Variable codes are collected from each child node first. The table name is a plain
            // string, so it has to be analysed separately through TGQLVarCodeAnalyzer.
            base.DoQueryRefVars(varCodes);
            _fromSelect.DoQueryRefVars(varCodes);
            _joins.DoQueryRefVars(varCodes);
            _where.DoQueryRefVars(varCodes);
            _having.DoQueryRefVars(varCodes);
            _batchAssignVars.DoQueryRefVars(varCodes);
            _fields.DoQueryRefVars(varCodes);
            _groupBy.DoQueryRefVars(varCodes);
            _orderBy.DoQueryRefVars(varCodes);
            // An empty table name is skipped, so a block without a table adds no variable codes
            // here.
            if (this._tableName != "")
            {
                TGQLVarCodeAnalyzer.AnalyzeRefVar(this._tableName, varCodes);
            }
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            // Child nodes translate their own constants; the table name string is handled
            // afterwards below.
            base.DoTransConsts(globalConstHash, localConstHash);
            _fromSelect.DoTransConsts(globalConstHash, localConstHash);
            _joins.DoTransConsts(globalConstHash, localConstHash);
            _where.DoTransConsts(globalConstHash, localConstHash);
            _having.DoTransConsts(globalConstHash, localConstHash);
            _batchAssignVars.DoTransConsts(globalConstHash, localConstHash);
            _fields.DoTransConsts(globalConstHash, localConstHash);
            _groupBy.DoTransConsts(globalConstHash, localConstHash);
            _orderBy.DoTransConsts(globalConstHash, localConstHash);
            if (this._tableName != "")
            {
                // Local constants are substituted first, and the global pass then runs on the name
                // the local pass produced.
                this._tableName = TGQLVarCodeAnalyzer.TransConsts(this._tableName, localConstHash);
                this._tableName = TGQLVarCodeAnalyzer.TransConsts(this._tableName, globalConstHash);
            }
        }

		/// <summary>
		/// 对节点中引用的参数进行转换
		/// </summary>
		/// <param name="paramHash">每个参数与对应实际值的容器</param>
        internal override void DoTransParams(Hashtable paramHash)
        {
            // Batch assignments are passed parameters here, like the constant and variable
            // passes.
            base.DoTransParams(paramHash);
            _fromSelect.DoTransParams(paramHash);
            _joins.DoTransParams(paramHash);
            _where.DoTransParams(paramHash);
            _having.DoTransParams(paramHash);
            _batchAssignVars.DoTransParams(paramHash);
            _fields.DoTransParams(paramHash);
            _groupBy.DoTransParams(paramHash);
            _orderBy.DoTransParams(paramHash);
            if (this._tableName != "")
            {
                // Parameters in the table name are replaced only after all child nodes have been
                // processed.
                this._tableName = TGQLVarCodeAnalyzer.TransParams(this._tableName, paramHash);
            }
        }

		/// <summary>
		/// 判断是否引用了宏
		/// </summary>
		/// <returns>true或False，引用即返回true</returns>
        internal override bool HasRefMacro()
        {
            // Stops at the first child that reports a macro. The table name counts only when it is
            // non-empty and starts with '$'; the empty check guards the [0] index. Example:
            // TableName "$tbl" with no macros elsewhere returns true.
            return (_where.HasRefMacro() || _fields.HasRefMacro() || _batchAssignVars.HasRefMacro() || _having.HasRefMacro() || _fromSelect.HasRefMacro() || _joins.HasRefMacro()
                || _groupBy.HasRefMacro() || _orderBy.HasRefMacro() || (_tableName != "" && TableName[0] == '$'));
        }

        /// <summary>
        /// Creates each child node empty with offset 0. The other members dereference these fields
        /// without null checks, so they rely on Initialize having run.
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            _groupBy = new TGQLExprStatements(this, mapInfos, 0, "");
            _orderBy = new TGQLOrderBys(this, mapInfos, 0, "");
            _joins = new TGQLSelectJoins(this, mapInfos, 0, "");
            _fields = new TGQLSelectFields(this, mapInfos, 0, "");
            _fromSelect = new TGQLSelectStatement(this, mapInfos, 0, "");
            _where = new TGQLExprStatement(this, mapInfos, 0, "");
            _having = new TGQLExprStatement(this, mapInfos, 0, "");
            _batchAssignVars = new TGQLAssignVarStatements(this, mapInfos, 0, "");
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

		/// <summary>
		/// 得到当前GQL节点展开的带缩进的GQL文本，容器用于修改的值
		/// </summary>
		/// <param name="indentSpace">缩进空格符个数</param>
		/// <returns>格式化后的GQL文本</returns>
        public override string GetGQLText(int indentSpace)
        {
            // Builds the text in this order: SELECT with DISTINCT and TOP, then fields or batch
            // assignments, INTO, FROM, alias, joins, WHERE, GROUP BY, HAVING and ORDER BY. Example
            // at indent 0 with Distinct set, Top "10", fields whose AsString is "a, b", table "T"
            // and alias "x": the result is "SELECT DISTINCT TOP 10 a, b", a line break, then "FROM
            // T AS x", before ForceOneLine is applied.
            StringBuilder vStrBuild = new StringBuilder();
            StringBuilder vTmpBuild = new StringBuilder();
            vStrBuild.Append(GEPUtils.Indent(indentSpace) + "SELECT");
            if (_distinct)
                vStrBuild = vStrBuild.Append(" DISTINCT");
            if (!string.IsNullOrEmpty(_top))
                vStrBuild = vStrBuild.Append(" TOP " + _top);
            // Batch assignments replace the field list. The first goes on a new line and each
            // later one follows a comma and line break, all at indent + 2.
            if (_batchAssignVars.Count > 0)
            {
                vTmpBuild.Append(Environment.NewLine + BatchAssignVars[0].GetGQLText(indentSpace + 2));
                for (int i = 1; i < _batchAssignVars.Count; i++)
                    vTmpBuild = vTmpBuild.Append(",\r\n" + BatchAssignVars[i].GetGQLText(indentSpace + 2));
            }
            else
            {
                // The field list is first tried inline after SELECT. If its single-string form
                // already contains a line break, that text is discarded and the multi-line form at
                // indent + 2 is used instead.
                vTmpBuild.Append(" " + _fields.AsString);
                if (vTmpBuild.ToString().IndexOf(Environment.NewLine) > -1)
                {
                    vTmpBuild = vTmpBuild.Remove(0, vTmpBuild.Length);
                    vTmpBuild = vTmpBuild.Append(Environment.NewLine + _fields.GetGQLText(indentSpace + 2));
                }
            }
            vStrBuild = vStrBuild.Append(vTmpBuild);
            if (_into != "")
                vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "INTO " + _into);
            // A nested FROM query takes precedence over the table name and is printed in
            // parentheses, starting on its own line at indent + 2.
            if (_fromSelect.Count > 0)
            {
                vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FROM (" +
                    Environment.NewLine + _fromSelect.GetGQLText(indentSpace + 2) + ')');
            }
            else if (!string.IsNullOrEmpty(TableName))
            {
                // A name starting with '$' is wrapped in parentheses, so "$src" gives "FROM
                // ($src)".
                if (_tableName[0] == '$')
                    vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FROM (" + _tableName + ')');
                else
                    vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "FROM " + _tableName);
            }
            // The alias is appended to whatever was written last, so it follows the FROM source
            // when there is one.
            if (!string.IsNullOrEmpty(_aliasName))
                vStrBuild = vStrBuild.Append(" AS " + _aliasName);
            if (_joins.Count > 0)
                vStrBuild = vStrBuild.Append(Environment.NewLine + _joins.GetGQLText(indentSpace));
            // WHERE and HAVING are printed only when their Expression text is non-empty, but it is
            // their AsString form that gets written.
            if (_where.Expression != "")
                vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "WHERE " + _where.AsString);
            if (_groupBy.Count > 0)
                vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "GROUP BY " + _groupBy.AsString);
            // HAVING is printed before ORDER BY, following standard SQL clause order.
            if (_having.Expression != "")
                vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "HAVING " + _having.AsString);
            if (_orderBy.Count > 0)
                vStrBuild = vStrBuild.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "ORDER BY " + _orderBy.AsString);
            // The assembled text is passed through GQLParserUtils.ForceOneLine with the block's
            // indent before it is returned.
            return GQLParserUtils.ForceOneLine(vStrBuild.ToString(), indentSpace, 0);
        }

		/// <summary>
		/// 复制序来源节点信息
		/// </summary>
		/// <param name="source">复制来源GQL语法节点</param>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // A source that is not a TGQLSelectBlock makes vSource null, and the next line then
            // throws.
            TGQLSelectBlock vSource = source as TGQLSelectBlock;
            _unionAll = vSource._unionAll;
            _distinct = vSource._distinct;
            // Strings are copied straight into the fields, bypassing the trimming setters.
            _tableName = vSource._tableName;
            _aliasName = vSource._aliasName;
            _top = vSource._top;
            _into = vSource._into;
            // Child nodes copy their content through their own Assign, so this block keeps its own
            // child instances.
            _fields.Assign(vSource._fields);
            _batchAssignVars.Assign(vSource._batchAssignVars);
            _fromSelect.Assign(vSource._fromSelect);
            _joins.Assign(vSource._joins);
            _groupBy.Assign(vSource._groupBy);
            _orderBy.Assign(vSource._orderBy);
            _having.Assign(vSource._having);
            _where.Assign(vSource._where);
        }

		/// <summary>
		/// 节点检查
		/// </summary>
		/// <param name="curDir">当前脚本所在目录</param>
		/// <param name="modelScriptsInfo">脚本信息</param>
		/// <param name="mapInfos">映射信息</param>
        public override void CheckSyntax(string curDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            // Each clause string is checked only when non-empty, using the offset GetOffset
            // returns for its property name.
            base.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            if (!string.IsNullOrEmpty(this._tableName))
                GQLParserUtils.CheckTableName(this._tableName, this.GetOffset(mapInfos, "TableName"), true, true, true, true);
            if (!string.IsNullOrEmpty(_aliasName))
                GQLParserUtils.CheckTableName(_aliasName, this.GetOffset(mapInfos, "AliasName"), true, false);
            // TOP passes without a check when it parses as an Int32. Other text, such as a
            // non-numeric name or "3000000000" (beyond Int32 range), is checked as a variable
            // code.
            if (!string.IsNullOrEmpty(_top) && !IsInteger(_top))
                GQLParserUtils.CheckVarCode(_top, this.GetOffset(mapInfos, "Top"));
            if (!string.IsNullOrEmpty(_into))
                GQLParserUtils.CheckTableName(_into, this.GetOffset(mapInfos, "Into"), true, true, false, false);
            if (_fromSelect.Count > 0)
                _fromSelect.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            // Batch assignments and a field list exclude each other. With assignments present, any
            // field is an error; without them, an empty field list is an error.
            if (_batchAssignVars.Count > 0)
            {
                if (_fields.Count > 0)
                    GQLParserUtils.GQLError("批量赋值的Select语句不允许定义字段", this.GetOffset(mapInfos, ""));
                _batchAssignVars.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            }
            else
            {
                if (this._fields.Count == 0)
                    GQLParserUtils.GQLError("Select语句缺字段定义", this.GetOffset(mapInfos, ""));
                _fields.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            }
            // These clauses are checked in every case, including when they are empty.
            _groupBy.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            _orderBy.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            _joins.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            _where.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
            _having.CheckSyntax(curDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        /// Int32.TryParse with default number styles accepts a leading sign and surrounding white
        /// space, so " -5 " counts as an integer.
        /// </summary>
        private bool IsInteger(string FTop)
        {
            Int32 aValue;
            return Int32.TryParse(FTop, out aValue);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            // Unlike the variable, constant and parameter passes, this pass does not examine the
            // table name.
            base.DoQueryRefCustomFuncs(funcNames);
            _fromSelect.DoQueryRefCustomFuncs(funcNames);
            _joins.DoQueryRefCustomFuncs(funcNames);
            _where.DoQueryRefCustomFuncs(funcNames);
            _having.DoQueryRefCustomFuncs(funcNames);
            _batchAssignVars.DoQueryRefCustomFuncs(funcNames);
            _fields.DoQueryRefCustomFuncs(funcNames);
            _groupBy.DoQueryRefCustomFuncs(funcNames);
            _orderBy.DoQueryRefCustomFuncs(funcNames);
        }
    }
}
