/*
 * A select-list field that remembers whether an AS clause was written, so GetGQLText can reproduce
 * "expr AS name" or just the expression. ParseText splits at AS. Without AS, a foreign-key
 * reference becomes the expression with the referenced field as its name, and any other text is
 * taken as a name. Text that VerifyVarCode accepts and that is not a wildcard is then moved into
 * the expression, leaving no name. DoCheckFieldName accepts an empty name and separates "*" and
 * table-qualified wildcards from ordinary names before checking them.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Fields
{
    using Braletor.Common.Text;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.GQL.Utils;
    using System;

    public class TGQLSelectField : TGQLField
    {
        public TGQLSelectField(TGQLObject owner, string fieldName, string expr = "") : base(owner, fieldName, expr)
        {
        }

        public TGQLSelectField(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            // HasAs is copied before base.Assign, and the source must be a TGQLSelectField.
            this.HasAs = (source as TGQLSelectField).HasAs;
            base.Assign(source);
        }

        /// <summary>
        /// An empty name passes, because expression-only fields have none. For "*" the whole text
        /// is checked as a wildcard. When the first token ends with '.' and the next token is "*",
        /// the part before the dot is checked as a table name and the rest as a wildcard. Anything
        /// else is checked as an ordinary name with the wildcard flag false.
        /// </summary>
        protected override void DoCheckFieldName(string fieldName, int offset)
        {
            string tableName;
            string wildCardStr;
            string str = fieldName.Trim();
            if (str == "")
            {
                return;
            }
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(str, (TGTPOption) 0x13);
            string str2 = parser.ReadNext();
            if (str2 == "*")
            {
                wildCardStr = str;
                tableName = "";
            }
            else if (!string.IsNullOrEmpty(str2) && (str2[str2.Length - 1] == '.'))
            {
                if (parser.PeekNext() == "*")
                {
                    // The wildcard text is taken from the parser position onward. The table part
                    // drops the trailing dot of the first token.
                    wildCardStr = str.Substring(parser.Position - 1).Trim();
                    tableName = str2.Substring(0, str2.Length - 1).Trim();
                }
                else
                {
                    wildCardStr = "";
                    tableName = "";
                }
            }
            else
            {
                wildCardStr = "";
                tableName = "";
            }
            if (string.IsNullOrEmpty(wildCardStr))
            {
                GQLParserUtils.CheckFieldName(this, str, offset, false);
            }
            else
            {
                if (!string.IsNullOrEmpty(tableName))
                {
                    GQLParserUtils.CheckTableName(tableName, offset, true, false);
                }
                GQLParserUtils.CheckFieldName(this, wildCardStr, offset, true);
            }
        }

        public override string GetGQLText(int indentSpace)
        {
            // Output cases in order: name alone when there is no expression, then expression alone
            // when there is no name, then expression alone when no AS was written, else "expr AS
            // name".
            if (string.IsNullOrEmpty(this.Expression))
            {
                return (GEPUtils.Indent(indentSpace) + this.FieldName);
            }
            if (string.IsNullOrEmpty(this.FieldName))
            {
                return (GEPUtils.Indent(indentSpace) + this.Expression);
            }
            if (!this.HasAs)
            {
                // Without AS, the name was derived from the reference inside the expression, so
                // writing the expression alone reproduces the original text.
                return (GEPUtils.Indent(indentSpace) + this.Expression);
            }
            return (GEPUtils.Indent(indentSpace) + string.Format("{0} AS {1}", this.Expression, this.FieldName));
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, (TGTPOption) 0x13);
            string text2 = parser.ReadNext();
            // Scans for an "As" token, ignoring case, until tokens run out.
            while (!string.IsNullOrEmpty(text2) && !text2.ToLower().Equals("As".ToLower()))
            {
                text2 = parser.ReadNext();
            }
            string str2 = null;
            if (string.IsNullOrEmpty(text2))
            {
                text2 = gqlText.Trim();
                GQLParserUtils.ParseRefForeignKeyFieldExpr(text2, out str2);
                if (str2 != "")
                {
                    // No AS and a reference found: the whole text stays as the expression, and the
                    // referenced field becomes the name.
                    this.RefForeignKeyFieldName = str2;
                }
                else
                {
                    this.RefForeignKeyFieldName = "";
                    // Not a reference: the whole text becomes the name, with no expression.
                    str2 = text2;
                    text2 = "";
                }
            }
            else
            {
                // HasAs is only ever set to true here. Parsing text without AS does not reset it.
                this.HasAs = true;
                // TokenStartPos is 0-based, so the expression is the text before "As".
                text2 = gqlText.Substring(0, parser.TokenStartPos);
                string refForeignKeyFieldName = string.Empty;
                GQLParserUtils.ParseRefForeignKeyFieldExpr(text2, out refForeignKeyFieldName);
                // With AS, RefForeignKeyFieldName is only overwritten when the expression contains
                // a reference.
                if (!string.IsNullOrEmpty(refForeignKeyFieldName))
                {
                    this.RefForeignKeyFieldName = refForeignKeyFieldName;
                }
                // Moves to the token after AS. Everything from its position to the end is the
                // name, and that position is stored as the name's offset.
                parser.ReadNext();
                str2 = gqlText.Substring(parser.TokenStartPos - 1).Trim();
                base.SetOffset(mapInfos, "FieldName", offset - 1 + parser.TokenStartPos);
            }
            // A nameless text that VerifyVarCode accepts, and that is not a wildcard, is treated
            // as an expression with no name.
            if (string.IsNullOrEmpty(text2) && (!string.IsNullOrEmpty(GQLParserUtils.VerifyVarCode(str2, "")) && !GQLParserUtils.IsWildCardFieldName(str2)))
            {
                text2 = str2;
                str2 = "";
            }
            // The name is checked at the stored "FieldName" offset before it is assigned. The
            // expression is parsed at the item's own offset.
            this.DoCheckFieldName(str2, base.GetOffset(mapInfos, "FieldName"));
            this._fieldName = str2;
            this._exprStatement.ParseText(text2, mapInfos, offset);
        }

        /// <summary>
        /// Read by GetGQLText to choose between writing "expr AS name" and the expression alone.
        /// </summary>
        public bool HasAs { get; private set; }
    }
}
