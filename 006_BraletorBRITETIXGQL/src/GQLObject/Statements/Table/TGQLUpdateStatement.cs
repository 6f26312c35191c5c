/*
 * Parses, checks and rebuilds an UPDATE statement made of a table name, a SET field list and an
 * optional WHERE condition. The field list is held by a TGQLUpdateFields child and the condition
 * by a TGQLExprStatement child, both created in Initialize. ParseText cuts the text after SET at
 * the first accepted WHERE keyword and gives each piece to its child with its script position.
 * When there is no WHERE, the condition's Expression is left empty, and GetGQLText uses that to
 * omit the clause. Most passes visit the condition before the fields; CheckSyntax checks the
 * fields first.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using System;
using System.Collections;
using System.Text;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
	/// <summary>
	/// 	Update语句解析器
	/// TGQLUpdateStatement = class(TGQLTableStatement)
    /// </summary>
	public class TGQLUpdateStatement : TGQLTableStatement
	{
		public override Braletor.BRITETIX.GQL.GQLType.TGQLType GQLType
		{
			get
			{
				return Braletor.BRITETIX.GQL.GQLType.TGQLType.gtUpdate;
			}
		}


		private TGQLUpdateFields _fields;
		/// <summary>
		/// FFields - Update子句中字段的集合
		/// </summary>
        public TGQLUpdateFields Fields
        {
            get
            {
                return _fields;
            }
        }


		private TGQLExprStatement _where;
		/// <summary>
		/// FWhere - 条件表达式
		/// </summary>
        public TGQLExprStatement Where
        {
            get
            {
                return _where;
            }
        }


		public TGQLUpdateStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
			: base(owner, mapInfos, offset, gqlText)
		{

        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            TGQLUpdateStatement UpdateSource = (TGQLUpdateStatement)source;
            _fields.Assign(UpdateSource._fields);
            _where.Assign(UpdateSource._where);
        }

        /// <summary>
        /// Records the Update keyword, then Set when it follows the table name, then the first
        /// Where token after it, each with start and end positions. It works on the text with any
        /// trailing semicolon removed. Unlike ParseText, this scan takes the first Where without
        /// asking GEPUtils.IsValidToken. On any exception the list is dropped and the exception
        /// rethrown.
        /// </summary>
        private TGQLTokens BuildTokenList(string gqlText, int offset)
        {
            TGQLTokens localTokenItems;
            string workText = GEPUtils.TrimRightSemicolon(gqlText);
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(workText, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);
            string token = textParser.ReadNext();
            if (!token.ToLower().Equals("Update".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { workText }, offset - 1 + textParser.TokenStartPos);
            }
            localTokenItems = new TGQLTokens();
            try
            {
                localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);
                textParser.ReadNext();
                token = textParser.ReadNext();
                if (token.ToLower().Equals("Set".ToLower()))
                {
                    localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);

                    token = textParser.ReadNext();
                    while (token != "" && !token.ToLower().Equals("Where".ToLower()))
                    {
                        token = textParser.ReadNext();
                    }

                    if (token.ToLower().Equals("Where".ToLower()))
                    {
                        localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);
                    }
                }
            }
            catch (System.Exception ex)
            {
                localTokenItems = null;
                throw ex;
            }

            return localTokenItems;
        }

        public override void Clear()
        {
            base.Clear();

            // The null checks let Clear run whether or not Initialize has created the children
            // yet.
            if (_fields != null)
            {
                _fields.Clear();
            }

            if (_where != null)
            {
                _where.Clear();
            }
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);
            
            string token = textParser.ReadNext();
            
            if (!token.ToLower().Equals("Update".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }

            TableName = textParser.ReadNext();
            GQLParserUtils.CheckTableName(TableName, offset - 1 + textParser.TokenStartPos);
            SetOffset(mapInfos, "TableName", offset - 1 + textParser.TokenStartPos);

            token = textParser.ReadNext();
            if (!token.ToLower().Equals("Set".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}], 缺Set子句", new[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }

            // pos marks the point just after the SET token, and the field text is cut from here.
            int pos = textParser.Position;

            token = textParser.ReadNext();
            // Bracket blocks are single tokens, so a WHERE inside parentheses, as in a subquery,
            // is never seen. A top-level Where is taken only when GEPUtils.IsValidToken accepts
            // that span of gqlText; otherwise scanning continues. An empty token means the text
            // has ended.
            while (!string.IsNullOrEmpty(token) && 
                (!token.ToLower().Equals("Where".ToLower()) || !GEPUtils.IsValidToken(gqlText, textParser.TokenStartPos, textParser.TokenEndPos + 1)))
            {
                token = textParser.ReadNext();
            }

            // 不包含where子句
            string fields;
            // Example: for UPDATE T SET a = 1 WHERE b = 2, the fields get ' a = 1 ' between SET
            // and WHERE, and the condition gets ' b = 2' after WHERE. Without a WHERE, the fields
            // take the rest of the text and the condition is emptied.
            if (token == "")    
            {
                fields = gqlText.Substring(pos);
                _where.Expression = "";
            }
            else
            {
                fields = gqlText.Substring(pos, textParser.TokenStartPos - pos);
                _where.ParseText(gqlText.Substring(textParser.Position), mapInfos, offset - 1 + textParser.Position);
            }

            // Fields are parsed after the condition, with pos shifted by offset - 1 to give their
            // script position.
            _fields.ParseText(fields, mapInfos, offset - 1 + pos);
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);

            _where.DoQueryRefVars(varCodes);
            _fields.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);

            _where.DoTransConsts(globalConstHash, localConstHash);
            _fields.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            _where.DoTransParams(paramHash);
            _fields.DoTransParams(paramHash);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            _fields.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            _where.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);

            _where.DoQueryRefCustomFuncs(funcNames);
            _fields.DoQueryRefCustomFuncs(funcNames);
        }

        internal override bool HasRefMacro()
        {
            return _where.HasRefMacro() || _fields.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);

            _fields = new TGQLUpdateFields(this, mapInfos);
            _where = new TGQLExprStatement(this, mapInfos);
        }

        #region gsp环境中update语句格式化缩进方式调整
        public override string GetGQLText(int indentSpace)
        {
            StringBuilder gqlText = new StringBuilder();
            
            string text;
            if (_fields.Count == 0)
            {
                text = "";
            }
            else
            {
                text = _fields.GetGQLText(indentSpace + 4);
            }
            
            // The field list is rendered at indent + 4, then its first indentSpace + 4 characters
            // are cut so the first field sits right after SET. With indentSpace 0, '    a = 1'
            // becomes SET a = 1. A text no longer than that indent leaves nothing after SET.
            gqlText = gqlText.Append(GEPUtils.Indent(indentSpace) + "UPDATE " + TableName + Environment.NewLine + GEPUtils.Indent(indentSpace) + "SET " + (text.Length > indentSpace + 4 ? text.Substring(indentSpace + 4) : ""));

            // WHERE is written only when ParseText or a caller has left a non-empty expression.
            if (_where.Expression != "")
            {
                gqlText = gqlText.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "WHERE " + _where.AsString);
            }

            return GQLParserUtils.ForceOneLine(gqlText.ToString(), indentSpace);
        }

        #endregion
    }
}
