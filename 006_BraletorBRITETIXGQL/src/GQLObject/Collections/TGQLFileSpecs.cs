/*
 * Holds the table, view and temporary-table specifications as TGQLFileSpec items, writes one per
 * line, and finds them by name ignoring case.
 */
using System;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// 表、视图、临时表的集合
    /// </summary>
    public class TGQLFileSpecs : TGQLObjectList
    {
        public TGQLFileSpecs(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public void Add(TGQLFileSpec item)
        {
            // Appends through DoInsert, which sets the item's Owner to this list.
            this.DoInsert(this.Items.Count, item);
        }

        public void Insert(int index, TGQLFileSpec item)
        {
            this.DoInsert(index, item);
        }

        TGQLFileSpec GetItem(int index)
        {
            // Returns null for an index at or past the end instead of throwing; a negative index
            // still reaches the list and throws.
            if (this.list != null && index < this.list.Count)
                return this.list[index] as TGQLFileSpec;

            return null;
        }

        public int IndexOf(string name)
        {
            for (int index = 0; index < Count; index++)
            {
                // Compares each item's Name ignoring case; string.Equals treats two nulls as
                // equal, so a null name finds the first unnamed item.
                if (string.Equals(Items[index].Name, name, StringComparison.OrdinalIgnoreCase))
                    return index;
            }
            return -1;
        }

        protected override bool ItemNewLine()
        {
            return true;
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLFileSpec));
        }

        /// <summary>
        /// Hides the base indexer and goes through GetItem, so items that are not TGQLFileSpec come
        /// back as null.
        /// </summary>
        public new TGQLFileSpec this[int index]
        {
            get
            {
                return GetItem(index);
            }
        }
    }
}
