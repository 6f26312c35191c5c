/*
 * Extends the view declaration with an AS clause whose body is a nested SELECT statement. The
 * inherited ParseText handles the leading keyword, the view name and the optional column list, and
 * then calls DoParseViewBody. Here DoParseViewBody requires AS and hands the rest of the text to
 * the owned TGQLSelectStatement. Assign, Clear, CheckSyntax, the reference queries, constant and
 * parameter substitution and text output all run the base behaviour first and then forward to the
 * select. The select object is created in Initialize and reused from then on.
 */
using System;
using System.Collections;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.View
{
    /// <summary>
    /// gql创建视图
    /// </summary>
    public class TGQLCreateViewStatement : TGQLDeclareViewStatement
    {
        /// <summary>
        /// This is the view's body. It is created once in Initialize, and Assign and Clear then
        /// work on this same instance instead of replacing it.
        /// </summary>
        private TGQLSelectStatement _select;

        public TGQLSelectStatement Select
        {
            get
            {
                return _select;
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateView;
            }
        }

        public TGQLCreateViewStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The source must be a TGQLCreateViewStatement. Its select is copied into this
            // object's existing select instead of being shared.
            _select.Assign((source as TGQLCreateViewStatement)._select);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            _select.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Clear()
        {
            base.Clear();
            _select.Clear();
        }

        protected override void DoParseViewBody(IGrandTextParser textParser, TGQLMapInfos mapInfos, int offset)
        {
            if (!textParser.ReadNext().ToLower().Equals("AS".ToLower()))
            {
                // The expression offset - 1 + TokenStartPos turns a token's position inside this
                // statement's text into a position in the whole script. The same formula is used
                // for every error position in the view classes.
                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，缺AS子句", new string[] { textParser.Text }, offset - 1 + textParser.TokenStartPos);
            }
            // Everything from the parser's current position, just past AS, to the end of the text
            // is the select text. Its offset is shifted by the same amount, so the select reports
            // its errors in script positions.
            _select.ParseText(textParser.Text.Substring(textParser.Position), mapInfos, offset - 1 + textParser.Position);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            _select.DoQueryRefCustomFuncs(funcNames);
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            _select.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            _select.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            _select.DoTransParams(paramHash);
        }

        public override string GetGQLText(int indentSpace)
        {
            // The output is the base header, then AS and a line break, then the select at the same
            // indent. This mirrors what DoParseViewBody accepts.
            return base.GetGQLText(indentSpace) + " AS \r\n" + _select.GetGQLText(indentSpace);
        }

        internal override bool HasRefMacro()
        {
            // Only the select is consulted. The view name and column list are not checked for
            // macro references.
            return _select.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            _select = new TGQLSelectStatement(this, mapInfos);
        }

        public override string LeadingToken()
        {
            // Replaces the base DECLARE keyword, so the shared base parser expects CREATE VIEW and
            // GetGQLText writes it.
            return "CREATE";
        }
    }
}
