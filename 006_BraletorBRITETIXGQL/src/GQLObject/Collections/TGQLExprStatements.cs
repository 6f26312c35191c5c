/*
 * Holds a comma-separated list of expression statements, whose text may also arrive wrapped in a
 * single pair of brackets.
 */
using System;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Statements;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// 表达式列表的集合
    /// </summary>
    public class TGQLExprStatements : TGQLObjectList
    {
        public new TGQLExprStatement this[int index]
        {
            get
            {
                return base[index] as TGQLExprStatement;
            }
        }

        public TGQLExprStatements(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public void Add(TGQLExprStatement item)
        {
            this.Insert(this.Count, item);
        }

        public void Insert(int index, TGQLExprStatement item)
        {
            // Inserts straight into the list, so unlike DoInsert the statement's Owner is not set.
            this.list.Insert(index, item);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // When GEPUtils.IsBracketPair accepts the text, the result of
            // GEPUtils.ExcludeBracketPair is split instead, and the offset is advanced by the
            // index of the first '('; with "  (a, b)" at offset 5, the split gets offset 7.
            if (GEPUtils.IsBracketPair(gqlText))
            {
                base.DoParseDelimitedText(GEPUtils.ExcludeBracketPair(gqlText), mapInfos, offset + gqlText.IndexOf('('), typeof(TGQLExprStatement));
            }
            else
            {
                base.DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLExprStatement));
            }
        }
    }
}
