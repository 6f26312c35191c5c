/*
 * Describes the columns of a GQL select and renders them as SQL select-list text. A
 * GQLSelectFieldInfos collection holds the model, tables, parameters, table map and other context.
 * Each GQLSelectFieldInfo it creates through Add hands that context to a GQLExprParser for its
 * expression. The parser supplies a column's data type when none was given, and Translate uses it
 * to set the translated expression in TransExpr. GetSelectFieldsSQL and
 * GetSelectFieldsSQLWithoutAs build comma-separated column text that wraps once a line grows past
 * 120 characters.
 */
using Braletor.BRITETIX.Core;
using System;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using System.Collections;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	/// <summary>
	/// One select column; when it is built, it reads its parsing context from the owning
	/// collection.
	/// </summary>
	public class GQLSelectFieldInfo
    {
        private GQLSelectFieldInfos _owner;
        /// <summary>
        /// Zero means no type was set; the DataType getter then falls back to the parser's result
        /// type.
        /// </summary>
        private GEPDataType _dataType;
        /// <summary>
        /// 字段表达式
        /// </summary>
        public string Expr
        {
            get;
            set;
        }

        /// <summary>
        /// 转换过后的字段表达式
        /// </summary>
        public string TransExpr
        {
            get;
            set;
        }

        /// <summary>
        /// 字段表达式的表名
        /// </summary>
        public string TableName
        {
            get;
            set;
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }

		/// <summary>
		/// Wildcard columns get no parser, so their DataType is only what was passed in.
		/// </summary>
		public bool IsWildCard
		{
			get; set;
		}
		
		public GEPDataType DataType
		{
			get
			{
				if (_dataType == 0 && Parser != null)
				{
					return Parser.ResultDataType;
				}
				return _dataType;
			}
			set
			{
				_dataType = value;
			}
		}

        /// <summary>
        /// Set only in the constructor, and only for a non-wildcard column with a non-empty
        /// expression; otherwise it stays null.
        /// </summary>
        public GQLExprParser Parser { get; private set; }

		public GQLSelectFieldInfo(GQLSelectFieldInfos owner, string tableName, string fieldName, string expr, GEPDataType dataType, bool isWildCard)
        {
            this._owner = owner;
			// Names and expression are trimmed, while null or empty values are kept as they are.
			Expr = string.IsNullOrEmpty(expr) ? expr : expr.Trim();
			TableName = string.IsNullOrEmpty(tableName) ? tableName : tableName.Trim();
			FieldName = string.IsNullOrEmpty(fieldName) ? fieldName : fieldName.Trim();
            this.DataType = dataType;
            IsWildCard = isWildCard;
            if (!this.IsWildCard && !string.IsNullOrEmpty(expr))
            {
                // The current and parameter tables are looked up in the model by name first. The
                // owner's table objects are used only when the model has no such table.
                IGSPTable curTable = this._owner.BizModel.FindTable("", this._owner.CurTableName);
                if (curTable == null)
                {
                    curTable = this._owner.CurTable;
                }
                IGSPTable parmTable = this._owner.BizModel.FindTable("", this._owner.ParamTableName);
                if (parmTable == null)
                {
                    parmTable = this._owner.ParamTable;
                }

                // The parser is built with return type rtBit and the owner's full context. If no
                // data type was given (zero), the parser's result type is stored at once.
                this.Parser = new GQLExprParser(expr, GQLReturnType.rtBit, this._owner.CurTableName, this._owner.ParamTableName, this._owner.BizModel, this._owner.ModelScriptsCenter, curTable, parmTable, this._owner.Params,
                        this._owner.TempTables, this._owner.TableMap, false, false, this._owner.CondMacroLevel, this._owner.Sender, this._owner.MapInfos, this._owner.SimplifyExpr, this._owner.OnAnalyzeVarCode);
                if (_dataType == 0)
                {
                    _dataType = this.Parser.ResultDataType;
                }
            }
		}

		/// <summary>
		/// Rebuilds TransExpr on each call; with no parser and no null literal it stays empty.
		/// </summary>
		public void Translate(GQLTableRelationMap tableMap, string resultTableName)
		{
			this.TransExpr = "";
			// The null literals are matched ignoring case and turned into typed SQL casts without
			// going to the parser; for example "nullboolean" gives "CAST(NULL AS BIT)".
			if (string.Equals(this.Expr, "NullBoolean", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(this.Expr, "CastBoolean(Null)", StringComparison.OrdinalIgnoreCase))
			{
				TransExpr = "CAST(NULL AS BIT)";
				return;
			}
			if (string.Equals(Expr, "NullString", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(Expr, "CastString(Null)", StringComparison.OrdinalIgnoreCase))
			{
				TransExpr = "CAST(NULL AS VARCHAR(255))";
				return;
			}
			if (Parser != null)
			{
				TransExpr = Parser.GetTransExpr(tableMap, resultTableName);
				// A constant result is wrapped, so a translated text X becomes "CAST(X AS BIT)".
				if (Parser.IsParserNodeConstValue())
				{
					TransExpr = string.Format("CAST({0} AS BIT)", TransExpr);
				}
			}
		}
    }

	/// <summary>
	/// 查询字段引用
	/// </summary>
	public class GQLSelectFieldInfos
    {
        private List<GQLSelectFieldInfo> _list;

		/// <summary>
		/// These properties are the context handed to each field's parser when the field is added.
		/// Changing them affects only fields added afterwards.
		/// </summary>
		public IGSPModel BizModel { get; set; }
		internal GQLModelScriptsCenter ModelScriptsCenter { get; set; }
		public string CurTableName { get; set; }
		public string ParamTableName { get; set; }

		public IGSPTable CurTable { get; set; }
		public IGSPTable ParamTable { get; set; }

		public GQLParamStackHash Params { get; set; }

		public Hashtable TempTables { get; set; }

		public int CondMacroLevel { get; set; }

		internal GQLTableRelationMap TableMap { get; set; }

		internal bool SimplifyExpr { get; set; }

		internal GQLAnalyzeVarCodeEvent OnAnalyzeVarCode { get; set; }

		internal TGQLObject Sender { get; set; }
		internal TGQLMapInfos MapInfos { get; set; }

		public int Count
		{
			get
			{
				if (_list == null)
					return 0;
				return _list.Count;
			}
		}

		/// <summary>
		/// Out-of-range indexes return null instead of throwing.
		/// </summary>
		public GQLSelectFieldInfo this[int index]
		{
			get
			{
				if (_list == null || index < 0 || index >= _list.Count)
					return null;
				return _list[index];
			}
		}

		public GQLSelectFieldInfos(IGSPModel bizModel, GQLModelScriptsCenter modelScriptsCenter, string curTableName,
            string paramTableName, IGSPTable curTable, IGSPTable paramTable, GQLParamStackHash aparams, Hashtable tempTables,
            GQLTableRelationMap tableMap, int condMacroLevel, TGQLObject sender, TGQLMapInfos mapInfos,
            bool simplifyExpr, GQLAnalyzeVarCodeEvent onAnalyzeVarCode)
        {
            Sender = sender;
			MapInfos = mapInfos;
			this._list = new List<GQLSelectFieldInfo>();
            this.BizModel = bizModel;
            this.ModelScriptsCenter = modelScriptsCenter;
            this.CurTableName = curTableName;
            this.ParamTableName = paramTableName;
            this.CurTable = curTable;
            this.ParamTable = paramTable;
            this.Params = aparams;
            this.TempTables = tempTables;
            this.CondMacroLevel = condMacroLevel;
            this.TableMap = tableMap;
            this.SimplifyExpr = simplifyExpr;
            this.OnAnalyzeVarCode = onAnalyzeVarCode;
        }

		public void Add(string tableName, string fieldName, string expr, GEPDataType dataType, bool isWildCard = false)
		{
			this._list.Add(new GQLSelectFieldInfo(this, tableName, fieldName, expr, dataType, isWildCard));
		}

		/// <summary>
		/// The copy shares the same context objects and re-adds each field by name, expression and
		/// resolved data type, so every expression is parsed again.
		/// </summary>
		public GQLSelectFieldInfos Clone()
		{
			var selectFieldInfos = new GQLSelectFieldInfos(this.BizModel, this.ModelScriptsCenter, this.CurTableName,
                this.ParamTableName, this.CurTable, this.ParamTable, this.Params, this.TempTables, this.TableMap,
                this.CondMacroLevel, Sender, this.MapInfos, this.SimplifyExpr, this.OnAnalyzeVarCode);
			for (int i = 0; i < Count; i++)
			{
				selectFieldInfos.Add(this[i].TableName, this[i].FieldName, this[i].Expr, this[i].DataType);
			}
			return selectFieldInfos;
		}

        /// <summary>
        /// Indexes outside 0..Count-1 are ignored.
        /// </summary>
        public void Delete(int index)
        {
            if (index < 0 || index > this.Count - 1)
            {
                return;
            }

            this._list.RemoveAt(index);
        }

        /// <summary>
        /// 获取select的sql语句
        /// </summary>
        public string GetSelectFieldsSQL(int indentCount)
        {
            if (this.Count == 0)
                return string.Empty;

            string sql = string.Empty;
            // lineLen tracks the current line's width and starts at indentCount + 7. Each
            // non-final column adds its text length plus 2 for the separator. Past 120 a newline
            // and indentCount of indentation follow, and the count restarts at indentCount. With
            // indentCount 2 and 30-character columns it runs 41, 73, 105, 137, so the break comes
            // after the fourth column.
            int lineLen = indentCount + 7;
            string temp;

            for (int i = 0; i < this.Count - 1; i++)
            {
                if (string.IsNullOrEmpty(this[i].Expr))
                {
                    temp = TransferUtils.Bracket(this[i].FieldName);
                }
                else
                {
					temp = string.Format("({0}) As {1}", this[i].Expr, TransferUtils.Bracket(this[i].FieldName));
                }
                if (string.IsNullOrEmpty(sql))
                    sql = temp + ", ";
                else
                    sql += temp + ", ";

                lineLen += 2 + temp.Length;

                if (lineLen > 120)
                {
                    sql += Environment.NewLine + GEPUtils.Indent(indentCount);
                    lineLen = indentCount;
                }
            }

            // The last column is written on its own, so the text ends without a separator or a
            // break.
            if (string.IsNullOrEmpty(this[this.Count - 1].Expr))
			{
				temp = TransferUtils.Bracket(this[this.Count - 1].FieldName);
			}
			else
			{
				temp = string.Format("({0}) As {1}", this[this.Count - 1].Expr, TransferUtils.Bracket(this[this.Count - 1].FieldName));
			}
            sql += temp;

            return sql;
        }

        /// <summary>
        /// 获取select的字段语句
        /// </summary>
        public string GetSelectFieldsSQLWithoutAs(int indentCount)
        {
            if (this.Count == 0)
                return string.Empty;

            string sql = string.Empty;
            int lineLen = indentCount + 7;
            string temp;
            
            for (int i = 0; i < this.Count - 1; i++)
            {
                temp = TransferUtils.Bracket(this[i].FieldName);
                sql = sql + temp + ", ";

                lineLen += 2 + temp.Length;

                if (lineLen > 120)
                {
                    sql += Environment.NewLine + GEPUtils.Indent(indentCount);
                    lineLen = indentCount;
                }
            }

            sql += TransferUtils.Bracket(this[this.Count - 1].FieldName);
            return sql;
        }

        /// <summary>
        /// Returns the first FieldName match ignoring case, or -1.
        /// </summary>
        public int IndexOf(string fieldName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (string.Equals(this[i].FieldName, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A plain holder for a sub-select column; it carries a TGSPDataType rather than the
    /// GEPDataType used by GQLSelectFieldInfo.
    /// </summary>
    public class GQLSubSelectField
    {
        /// <summary>
        /// 字段表达式的表名
        /// </summary>
        public string TableName
        {
            get;
            set;
        }

        /// <summary>
        /// 字段表达式
        /// </summary>
        public string Expr
        {
            get;
            set;
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public TGSPDataType DataType
        {
            get;
            set;
        }

        public IGSPFieldSchema FieldSchema { get; set; }
    }
}
