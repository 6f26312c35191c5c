/*
 * An assignment item of the form "name = expression". ParseText reads the first token as the field
 * name, requires the next token to be "=", and parses the rest of the text as the expression. It
 * reports errors for a missing "=" or an empty expression. GetGQLText writes the same form back.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Fields
{
    using Braletor.Common.Text;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.GQL.Utils;
    using System;

    public class TGQLUpdateField : TGQLField
    {
        public TGQLUpdateField(TGQLObject owner, string fieldName, string expr = "") : base(owner, fieldName, expr)
        {
        }

        public TGQLUpdateField(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText)
        {
        }

        protected override void DoCheckFieldName(string fieldName, int offset)
        {
            // Passes false, so update targets are checked as ordinary names and not as wildcards.
            GQLParserUtils.CheckFieldName(this, fieldName, offset, false);
        }

        public override string GetGQLText(int indentSpace)
        {
            return (GEPUtils.Indent(indentSpace) + string.Format("{0} = {1}", this.FieldName, base.ExprStatement.Expression));
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, (TGTPOption) 0x13);
            string text2 = parser.ReadNext();
            // The name is validated before it is stored, and its offset is saved under "FieldName"
            // for later checks.
            this.DoCheckFieldName(text2, offset - 1 + parser.TokenStartPos);
            base.SetOffset(mapInfos, "FieldName", offset - 1 + parser.TokenStartPos);
            base.FieldName = text2;
            text2 = parser.ReadNext();
            if (text2 != "=")
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，缺等于号=", new string[] { gqlText }, offset - 1 + parser.TokenStartPos);
            }
            // The parser position just after "=" marks where the expression starts. The same
            // position is passed as its offset, so expression errors map back into the item text.
            string str2 = gqlText.Substring(parser.Position);
            if (str2.Trim() == "")
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，缺赋值表达式", new string[] { gqlText }, (offset - 1) + parser.Position);
            }
            base.ExprStatement.ParseText(str2, mapInfos, ((offset - 1) + parser.Position));
        }
    }
}
