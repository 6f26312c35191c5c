/*
 * Holds the field definitions of a create table statement as TGQLFieldDef items on top of
 * TGQLObjectList. ParseText runs the base parse and then splits the text at the list delimiter
 * into TGQLFieldDef items. Constant and parameter translation, text output and syntax checks only
 * forward to the base list, which visits every item. TGQLCreateTableFieldDefs differs only in
 * putting each definition on its own line when the list is written out.
 */
using System;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs
{
    /// <summary>
    /// create table 语句中定义的表字段的集合
    /// </summary>
    public class TGQLFieldDefs : TGQLObjectList
    {
        /// <summary>
        /// Past the last item the base indexer returns null, so this returns null too; an item that
        /// is not a TGQLFieldDef also comes back as null.
        /// </summary>
        public TGQLFieldDef this[int index]
        {
            get
            {
                return base[index] as TGQLFieldDef;
            }
        }

        public TGQLFieldDefs(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

	    #region 成员

        public void Add(TGQLFieldDef item)
        {
            // Appends straight into the list, so unlike DoInsert the item's Owner is not set here.
            this.list.Insert(this.Count, item);
        }

        /// <summary>
        /// Linear, case-insensitive scan that returns the first match, or -1.
        /// </summary>
        public int IndexOf(string fieldName)
        {
            for (int index = 0; index < Count; index++)
            {
                if (this[index].FieldName.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
                    return index;
            }

            return -1;
        }

        /// <summary>
        /// 返回插入前的字段个数
        /// </summary>
        public int Insert(int index, TGQLFieldDef item)
        {
            // With three items this returns 3 whatever the index is; an index above Count makes
            // List.Insert throw.
            int result = this.list.Count;
            this.list.Insert(index, item);
            return result;
        }
        #endregion

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLFieldDef));
        }

        internal override void DoTransConsts(System.Collections.Hashtable globalConstHash, System.Collections.Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(System.Collections.Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
        }

        public override string GetGQLText(int offset)
        {
            return base.GetGQLText(offset);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }
    }

    /// <summary>
    /// 建立新表中的表的字段定义
    /// </summary>
    public class TGQLCreateTableFieldDefs : TGQLFieldDefs
    {
        public TGQLCreateTableFieldDefs(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        protected override bool ItemNewLine()
        {
            return true;
        }
    }
}
