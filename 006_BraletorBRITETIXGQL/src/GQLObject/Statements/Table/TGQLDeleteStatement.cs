/*
 * Parses, checks, prints and copies a DELETE statement of the form "DELETE FROM table [WHERE
 * expression]". The table name goes to the base TableName with its offset recorded. Everything
 * after WHERE is parsed by the Where expression object. The syntax check, constant and parameter
 * substitution, and the queries for referenced custom functions and variables each run on the base
 * and then on Where. The macro query looks at Where alone.
 */
using System;
using System.Collections;


using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    public class TGQLDeleteStatement : TGQLTableStatement 
    {
        /// <summary>
        /// 返回GQL类型.
        /// </summary>
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtDelete;
            }
        }

        /// <summary>
        /// 获取操作属性.
        /// </summary>
        public TGQLExprStatement Where { get; private set; }

        public TGQLDeleteStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, String gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 获取GQL文本。
        /// </summary>
        /// <param name="indentSpace">指定缩进量</param>
        /// <returns>GQL文本</returns>
        public override string GetGQLText(int indentSpace = 0)
        {
            // WHERE is appended only when the expression text is non-empty, so a statement parsed
            // without WHERE prints as just "DELETE FROM table".
            String _result = GEPUtils.Indent(indentSpace) + string.Format("DELETE FROM {0}", TableName);

            if (!String.IsNullOrEmpty(Where.Expression))
                _result = _result + " WHERE " + Where.AsString;

            return _result;
        }

        /// <summary>
        /// 函数调用。
        /// </summary>
        /// <param name="funcNames">被调用的函数</param>
        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);

            Where.DoQueryRefCustomFuncs(funcNames);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            Where.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // Where starts from empty text, and it stays empty when no WHERE clause is parsed.
            Where = new TGQLExprStatement(this, mapInfos, 0, "");
        }

        internal override bool HasRefMacro()
        {
            return Where.HasRefMacro();
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            Where.DoTransParams(paramHash);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);

            Where.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);

            Where.DoQueryRefVars(varCodes);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            // Bracket and begin/end blocks come back as single tokens, and comments are skipped.
            IGrandTextParser tempParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);

            String firstWords = tempParser.ReadNext();
            // Errors here go through GEPUtils.GEPErrorFmt, positioned at offset plus the token
            // start, minus one.
            if (!String.Equals("Delete", firstWords, StringComparison.OrdinalIgnoreCase))
            {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new Object[] { gqlText }, offset - 1 + tempParser.TokenStartPos);
            }

            firstWords = tempParser.ReadNext();
            if (!String.Equals("From", firstWords, StringComparison.OrdinalIgnoreCase))
            {
                GEPUtils.GEPErrorFmt("非法语句{0}, 缺From子句", new Object[] { gqlText }, offset - 1 + tempParser.TokenStartPos);
            }

            // The third token is the table name. It is checked, and its offset is stored under
            // "TableName".
            TableName = tempParser.ReadNext();
            GQLParserUtils.CheckTableName(TableName, offset - 1 + tempParser.TokenStartPos, true, true);
            SetOffset(mapInfos, "TableName", offset - 1 + tempParser.TokenStartPos);
            
            firstWords = tempParser.ReadNext();
            // The WHERE clause is optional: an empty token after the table name ends parsing.
            if (!String.IsNullOrEmpty(firstWords))
            {
                if (!String.Equals("Where", firstWords, StringComparison.OrdinalIgnoreCase))
                {
                    GEPUtils.GEPErrorFmt("非法语句{0}, 当前位置应该是Where", new Object[] { gqlText }, offset - 1 + tempParser.TokenStartPos);
                }

                // The expression is the raw rest of gqlText from the parser's position after
                // WHERE. Example: for "DELETE FROM T WHERE a = 1", Where parses the text following
                // "WHERE", and the offset maps its errors back to the full statement.
                Where.ParseText(gqlText.Substring(tempParser.Position), mapInfos, offset - 1 + tempParser.Position);
            }
        }

        //清除属性值.
        public override void Clear()
        {
            // Where is cleared before the base, the reverse of the order Assign uses.
            Where.Clear();

            base.Clear();
        }

        //对象赋值.
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // source must be a TGQLDeleteStatement; its Where is copied into this statement's
            // existing Where.
            Where.Assign((source as TGQLDeleteStatement).Where);
        }
    }
}
