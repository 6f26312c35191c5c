/*
 * Parses, validates and regenerates a view declaration of the form "<leading token> VIEW name
 * [(columns)]". ParseText reads the tokens in order, records the name's script offset under the
 * key ViewName, and parses an optional bracketed column list into a TGQLStrings. It then calls the
 * virtual DoParseViewBody for whatever follows. LeadingToken and DoParseViewBody are the extension
 * points: here they require DECLARE and allow nothing after the columns, while a subclass can
 * change the keyword and accept a body. GetGQLText rebuilds the same shape from the stored name
 * and columns.
 */
using System;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.View
{
    /// <summary>
    /// gql视图声明
    /// </summary>
    public class TGQLDeclareViewStatement : TGQLStatement
    {
        private string _viewName = string.Empty;
        private TGQLStrings _columns;

        public string ViewName
        {
            get
            {
                return _viewName;
            }
            set
            {
                // The name is trimmed on store, so a name set with surrounding blanks is kept
                // without them.
                _viewName = value.Trim();
            }
        }

        public TGQLStrings Columns
        {
            get
            {
                return _columns;
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtDeclareView;
            }
        }

        public TGQLDeclareViewStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 赋值
        /// </summary>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            _viewName = (source as TGQLDeclareViewStatement)._viewName;
            // The source must be a TGQLDeclareViewStatement. Its columns are copied into this
            // object's own list, which is created in Initialize, instead of the list being shared.
            _columns.Assign((source as TGQLDeclareViewStatement)._columns);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // The name is checked again at the offset that ParseText saved under the key ViewName.
            // This also covers a name that was set through the property after parsing.
            GQLParserUtils.CheckSimpleName(_viewName, "视图名", GetOffset(mapInfos, "ViewName"));
            for(int i = 0; i < _columns.Count; i++)
            {
                GQLParserUtils.CheckSimpleName(Columns[i], "列名", _columns.Items[i].GetOffset(mapInfos)); 
            }
        }

        public override void Clear()
        {
            base.Clear();
            ViewName = "";
            // The column list only exists once Initialize has run, so Clear tolerates it still
            // being null.
            if (_columns != null)
            {
                _columns.Clear();
            }
        }

        protected virtual void DoParseViewBody(IGrandTextParser iTextParser, TGQLMapInfos mapInfos, int offset)
        {
            // The plain declaration has no body, so any token left after the name or column list
            // is an error. An empty PeekNext result means the end of the text was reached.
            if (iTextParser.PeekNext() != "")
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}], 列定义后面不允许再有内容", new string[] { iTextParser.Text }, offset - 1 + iTextParser.Position);
            }
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // With tpoBracketBlock, a parenthesised column list comes back as a single token with
            // its brackets included.
            IGrandTextParser iTextParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
            // The expected first word comes from LeadingToken, so subclasses reuse this parser.
            // Both keyword checks ignore letter case.
            if (!iTextParser.ReadNext().ToLower().Equals(LeadingToken().ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, offset - 1 + iTextParser.TokenStartPos);
            }
            
            if (!iTextParser.ReadNext().ToLower().Equals("View".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, offset - 1 + iTextParser.TokenStartPos);
            }
            
            ViewName = iTextParser.ReadNext();
            GQLParserUtils.CheckSimpleName(ViewName, "视图名", offset - 1 + iTextParser.TokenStartPos);
            SetOffset(mapInfos, "ViewName", offset - 1 + iTextParser.TokenStartPos);
            
            // The position is saved so that a token which is not a column list can be pushed back
            // for DoParseViewBody. For example, the AS of a CREATE VIEW without columns is pushed
            // back this way.
            int tmpPos = iTextParser.Position;
            string str = iTextParser.ReadNext();
            if (iTextParser.TokenKind == TGTPTokenKind.tkBracketBlock)
            {
                // The outer brackets are stripped, and the extra +1 moves the offset past the
                // opening bracket. If the token "(a, b)" starts at script position 20, the list
                // text "a, b" is parsed from position 21.
                _columns.ParseText(str.Substring(1, str.Length - 2), mapInfos, offset - 1 + iTextParser.TokenStartPos + 1);
            }
            else
            {
                iTextParser.Position = tmpPos;
            }
            
            DoParseViewBody(iTextParser, mapInfos, offset);
            
        }

        public override string GetGQLText(int indentSpace)
        {
            string str = String.Empty;
            str = GEPUtils.Indent(indentSpace) + LeadingToken() + " VIEW " + ViewName;
            // The column list is written only when it has entries, so a view without columns is
            // output without empty brackets.
            if (_columns.Count > 0)
            {
                str = str + " (" + _columns.AsString + ')';
            }
            return str;
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            _columns = new TGQLStrings(this, mapInfos);
        }

        public virtual string LeadingToken()
        {
            return "DECLARE";
        }
    }
}
