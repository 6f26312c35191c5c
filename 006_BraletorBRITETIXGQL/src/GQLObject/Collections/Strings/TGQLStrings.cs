/*
 * Keeps a list of trimmed string values as TGQLString items, with case-insensitive search and
 * removal by value. The string overloads of Add and Insert wrap the trimmed value in a new
 * TGQLString and go through DoInsert, which makes this list its owner. TGQLUsesFiles uses the list
 * for file names: its syntax check requires at least one entry and resolves each name through
 * SearchPaths before testing it on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections.Strings
{
    public class TGQLStrings : TGQLObjectList
    {
        public string this[int index]
        {
            get { return this.GetItem(index).Value; }
            // Values are stored trimmed, as Add and Insert also do.
            set { this.SetItem(index, value.Trim()); }
        }

        public TGQLStrings(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public TGQLString GetItem(int index)
        {
            return base[index] as TGQLString;
        }

        public void SetItem(int index, string value)
        {
            (base[index] as TGQLString).Value = value;
        }

        public void Add(TGQLString item)
        {
            this.Insert(this.Count, item);
        }

        public void AppendFrom(ArrayList source)
        {
            if (source.Count > 0)
            {
                // Each element is converted with ToString and trimmed before it is added as a new
                // item.
                for (int index = 0; index < source.Count; index++)
                    this.Add(source[index].ToString().Trim());
            }
        }

        public void AppendFrom(TGQLStrings source)
        {
            if (source.Count > 0)
            {
                // Copies the values, so new TGQLString items are created rather than the source's
                // items being shared.
                for (int index = 0; index < source.Count; index++)
                    this.Add(source[index]);            
            }
        }

        public bool Exists(string value)
        {
            return (this.IndexOf(value) != -1);
        }

        public void Add(string value)
        {
            this.Insert(this.Count, value.Trim());

        }

        public int IndexOf(string value)
        {
            // A null or empty value is never found, so Exists returns false for it even when an
            // empty item is present.
            if (!string.IsNullOrEmpty(value))
            {
                // Matching ignores case by lowering both sides, so "Orders.gql" finds
                // "orders.GQL".
                value = value.ToLower();
                for (int index = 0; index < this.Count; index++)
                {
                    if (GetItem(index).Value.ToLower().Equals(value))
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        public void Insert(int index, TGQLString item)
        {
            this.DoInsert(index, item);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            base.DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLString));

        }

        public void Insert(int index, string value)
        {
            // The new item is created without owner or map info; DoInsert then sets its Owner to
            // this list.
            this.Insert(index, new TGQLString(null, null, 0, value.Trim()));
        }

        public int Remove(string value)
        {
            // Returns the index the value had before removal, or -1; only the first match is
            // removed, and its Owner is cleared.
            int result = this.IndexOf(value);
            if (result != -1)
            {
                this.Remove(GetItem(result));
            }
            return result;
        }
    }

    public class TGQLUsesFiles : TGQLStrings
    {
        /// <summary>
        /// Directories passed to GQLParserUtils.GetFullPathFile, along with currentDir, when
        /// CheckSyntax resolves each file name; the list starts empty and can only be filled
        /// through the getter.
        /// </summary>
        private List<string> _searchPaths = new List<string>();

        public TGQLUsesFiles(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public List<string> SearchPaths
        {
            get
            {
                return _searchPaths;
            }
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            // The base check is not run, so the items themselves are not checked here; an empty
            // list is reported at the list's own offset.
            if (this.Count == 0)
                GQLParserUtils.GQLError("缺Uses文件", this.GetOffset(mapInfos , ""));

            for (int index = 0; index < Count; index++)
            {
                string fullPath = GQLParserUtils.GetFullPathFile(currentDir, this[index], SearchPaths);
                if (!System.IO.File.Exists(fullPath))
                {
                    // A missing file is reported at the offset of its own item, so the error
                    // points at that name.
                    GQLParserUtils.GQLErrorFmt("文件[{0}]不存在", new string[] { this[index] }, this.Items[index].GetOffset(mapInfos, ""));
                }
            }
        }
        protected override bool ItemNewLine()
        {
            return true;
        }
    }
}
