/*
 * Base for delimiter-separated GQL collections: it owns the child objects in list, builds them
 * from text and writes them back out. DoParseDelimitedText tokenizes the text, cuts it at each
 * token equal to the delimiter, and creates one item of the requested type for each non-blank
 * piece; subclasses call it from ParseText after base.ParseText. The reference queries, constant
 * and parameter translation and syntax checks run the base behaviour first and then visit every
 * item in order. Subclasses choose the delimiter and whether items go on separate lines through
 * Delimiter and ItemNewLine, which GetDelimitedStrings reads when writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// <para>TGQLObjectList</para>
    /// <para>对于每种GQL中用','分隔的集合类，主要支持：</para>
    /// <para>1.DoParseDelimitedText</para>
    /// <para>2.CheckSyntax</para>
    /// </summary>
    public class TGQLObjectList : TGQLObject
    {
        /// <summary>
        /// Child items in source order; DoInsert, Remove and Extract keep each item's Owner in step
        /// with membership, while the indexer setter and Add store items without touching Owner.
        /// </summary>
        protected List<TGQLObject> list = new List<TGQLObject>();

        public TGQLObjectList(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            // Each item is visited in list order after the base handling.
            foreach (TGQLObject item in this.list)
                item.DoQueryRefVars(varCodes);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            foreach (TGQLObject item in this.list)
                item.DoQueryRefCustomFuncs(funcNames);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            foreach (TGQLObject item in this.list)
                item.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            foreach (TGQLObject item in this.list)
                item.DoTransParams(paramHash);
        }

        /// <summary>
        /// Subclasses may change the separator; GetDelimitedStrings treats char.MinValue as no
        /// separator at all.
        /// </summary>
        protected virtual char Delimiter()
        { return ','; }

        protected virtual bool ItemNewLine()
        { return false; }

        internal virtual void DoInsert(int index, TGQLObject item)
        {
            // An index of -1 appends; any other index must lie between 0 and Count, or List.Insert
            // throws.
            if (index == -1)
                this.list.Add(item);
            else
                this.list.Insert(index, item);
            // Owner is set only after the item is already in the list.
            item.Owner = this;
        }

        protected virtual bool DoClear()
        {
            // Reports whether anything was removed, so it returns false for a list that is already
            // empty; removed items keep their Owner.
            if (this.list.Count == 0)
                return false;

            this.list.Clear();
            return true;
        }

        internal override bool HasRefMacro()
        {
            // Returns true as soon as any item reports a macro reference; the base implementation
            // is not consulted.
            foreach (TGQLObject item in this.list)
            {
                if (item.HasRefMacro())
                    return true;
            }
            return false;
        }

        protected void DoParseDelimitedText(string gqlText, TGQLMapInfos mapInfos, int offset, Type typeTGQLObject)
        {
            // Null or empty text adds nothing; existing items are kept either way, since nothing
            // here clears them.
            if (string.IsNullOrEmpty(gqlText))
                return;

            // The type check only raises Debug.Fail, which does not stop release builds.
            if (!typeTGQLObject.IsSubclassOf(typeof(TGQLObject)))
                System.Diagnostics.Debug.Fail("Assert error");

            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);

            string token = parser.ReadNext();
            string gqlSubText;

            int beginPos = 0;
            while (parser.TokenKind != TGTPTokenKind.tkEof)
            {
                if (token != null)
                {
                    if (token == this.Delimiter().ToString())
                    {
                        // Each piece runs from the end of the previous delimiter up to this one
                        // and is trimmed at the end only; blank pieces are skipped, so "a,,b"
                        // gives two items.
                        gqlSubText = gqlText.Substring(beginPos, parser.TokenStartPos - beginPos).TrimEnd();
                        if (!string.IsNullOrEmpty(gqlSubText.Trim()))
                        {
                            // The item's offset is offset - 1 + beginPos; with offset 10 and
                            // beginPos 3, the item gets 12.
                            this.list.Add(GQLParserUtils.CreateGQLObjectInstance(typeTGQLObject, this, mapInfos, offset - 1 + beginPos, gqlSubText));
                        }
                        // The next piece starts at the parser position after the delimiter token.
                        beginPos = parser.Position;
                    }
                }

                token = parser.ReadNext();
            }

            // The text after the last delimiter forms the final item; unlike the earlier pieces,
            // it is not end-trimmed.
            gqlSubText = gqlText.Substring(beginPos, parser.Position - beginPos);
            if (!string.IsNullOrEmpty(gqlSubText.Trim()))
            {
                TGQLObject item = GQLParserUtils.CreateGQLObjectInstance(typeTGQLObject, this, mapInfos, offset - 1 + beginPos, gqlSubText);
                this.list.Add(item);
            }
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // The default output joins items with Delimiter(); subclasses that need their own
            // layout override this.
            return this.GetDelimitedStrings(this.Delimiter(), indentSpace);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // Each item is checked after the list's own check, in list order.
            foreach (TGQLObject glqObj in this.list)
                glqObj.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // source must be a TGQLObjectList; any other type gives null here, and the loop then
            // throws.
            TGQLObjectList glqObj = source as TGQLObjectList;

            for (int index = 0; index < glqObj.Count; index++)
            {
                // Each source item is cloned and appended with this list as owner; items already
                // here are kept, so the copies are added after them.
                TGQLObject item = glqObj.list[index].Clone();
                this.DoInsert(-1, item);
            }
        }

        public virtual void Delete(int index)
        {
            // An index outside the list is ignored; the removed item's Owner stays set, unlike
            // with Remove and Extract.
            if (index < this.list.Count && index > -1)
            {
                this.list.RemoveAt(index);
            }
        }

        public int Remove(TGQLObject item)
        {
            // Returns the index the item had, or -1 when it was not in the list.
            int index = this.list.IndexOf(item);
            if (index != -1)
            {
                this.list.Remove(item);
                item.Owner = null;
            }

            return index;
        }

        public int IndexOf(TGQLObject item)
        {
            return this.list.IndexOf(item);
        }

        public override void Clear()
        {
            this.DoClear();
        }
       
        public string GetDelimitedStrings(char delimiter, int indentSpace=0)
        {           
            // An empty list gives an empty string, with no indentation.
            if (list.Count == 0)
                return "";

            StringBuilder sb = new StringBuilder();
            // Only the first item, and with ItemNewLine the items on new lines, get indentSpace;
            // items joined on the same line are written with an indent of 1.
            sb.Append(list[0].GetGQLText(indentSpace));
            if (delimiter != char.MinValue)
            {
                if (this.ItemNewLine())
                {
                    for (int i = 1; i < list.Count; i++)
                    {
                        // With ',' and ItemNewLine, items A and B give "A," then a new line, then
                        // B written with indentSpace.
                        sb = sb.Append(delimiter + Environment.NewLine + list[i].GetGQLText(indentSpace));
                    }
                }
                else
                {
                    for (int i = 1; i < list.Count; i++)
                    {
                        // Without ItemNewLine, items A and B give "A," followed directly by B's
                        // text written with an indent of 1.
                        sb = sb.Append(delimiter +  list[i].GetGQLText(1));
                    }
                }
            }
            else
            {
                if (this.ItemNewLine())
                {
                    for (int i = 1; i < list.Count; i++)
                    {
                        // With char.MinValue no separator is written, so items are either split
                        // only by new lines or run together.
                        sb = sb.Append(Environment.NewLine +list[i].GetGQLText(indentSpace));
                    }
                }
                else
                {
                    for (int i = 1; i < list.Count; i++)
                    {
                        sb = sb.Append(list[i].GetGQLText(1));
                    }
                }
            }

            return sb.ToString();
        }




        /// <summary>
        /// Works like Remove but is virtual, so subclasses can change how an item is taken out; the
        /// caller gets the item's former index, or -1.
        /// </summary>
        public virtual int Extract(TGQLObject item)
        {
            int index = this.IndexOf(item);
            if (index != -1)
            {
                this.list.RemoveAt(index);
                item.Owner = null;
            }

            return index;
        }

        #region 属性

        public IList<TGQLObject> Items
        {
            // Returns the live list, not a copy: changes made through it bypass DoInsert and Owner
            // handling.
            get { return this.list; }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public TGQLObject this[int index]
        {
            get
            {
                // An index at or past Count gives null; a negative index still reaches the list
                // and throws.
                if (index < this.list.Count)
                    return this.list[index];

                return null;
            }

            set
            {
                // Writing at or past Count appends the value at the end, whatever index was given,
                // without setting its Owner.
                if (index < this.list.Count)
                {
                    this.list[index] = value;
                }
                else
                {
                    this.list.Add(value);
                }
            }
        }

        public void Add(TGQLObject value)
        {
            // Appends without setting Owner, unlike DoInsert.
            list.Add(value);
        }

        public virtual TGQLObject this[string objName]
        {
            get
            {
                // The default name lookup finds nothing and the setter ignores the value;
                // collections with named items declare their own indexer.
                return null;
            }

            set
            {
            }
        }
        #endregion
    }
}
