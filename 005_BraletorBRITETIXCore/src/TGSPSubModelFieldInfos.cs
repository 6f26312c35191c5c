/*
 * Holds the field entries of a sub-model table and writes them to XML in a compact form. An entry
 * named "*" becomes an AllFields flag on the parent node. Entries whose settings can be merged
 * share one child element whose FieldName attribute lists their names separated by semicolons.
 * Loading reverses this by creating one entry per listed name, loading the shared child into each
 * and then setting that entry's own name. The stream form is simpler: a count, then each entry's
 * own data.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using Braletor.Common;
    using Braletor.Common.IO;
    using Braletor.Common.Xml;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.Graph;

    public class TGSPSubModelFieldInfos : List<TGSPSubModelFieldInfo>
    {
        private TGSPSubModelTableInfos owner;

        public TGSPSubModelFieldInfos(TGSPSubModelTableInfos owner)
        {
            this.owner = owner;
        }

        public void LoadFromXML(IXMLNode node)
        {
            TGSPSubModelFieldInfo item;
            IList<string> strList;
            int num2;
            Clear();
            // An AllFields flag on the node restores the "*" entry, ahead of all explicit fields.
            if (node.Attributes["AllFields"].AsBoolean)
            {
                Add("*");
            }
            foreach (IXMLNode node2 in node.Childs)
            {
                // A merged child yields one entry per semicolon-separated name; the name is set
                // after LoadFromXML so it replaces whatever name that load read from the shared
                // node.
                strList = BRITETIXHelper.ExtractDelimitedStrings(node2.Attributes["FieldName"].AsString, ';');
                for (num2 = 0; num2 < strList.Count; num2++)
                {
                    item = Add("");
                    item.LoadFromXML(node2);
                    item.FieldName = strList[num2];
                }
            }
        }

        public void SaveToXML(IXMLNode node)
        {
            // Maps each entry already written to the node it went into; the outer loop skips any
            // entry found here, so each entry is written at most once.
            BraletorHashtable hashtable = new BraletorHashtable();
            try
            {
                for (int i = 0; i < Count; i++)
                {
                    if (!hashtable.ContainsKey(this[i]))
                    {
                        hashtable.Add(this[i], node);
                        if (this[i].FieldName == "*")
                        {
                            node.Attributes["AllFields"].AsBoolean = true;
                            // Later "*" entries are marked as handled, so none of them produces a
                            // child element or sets the flag again.
                            for (int j = i + 1; j < Count; j++)
                            {
                                if (this[j].FieldName == "*")
                                {
                                    hashtable.Add(this[j], node);
                                }
                            }
                        }
                        else
                        {
                            string str = this[i].FieldName;
                            IXMLNode node2 = node.AddChild("o:FieldInfo");
                            this[i].SaveToXML(node2);
                            for (int k = i + 1; k < Count; k++)
                            {
                                // Each later entry not yet handled and accepted by
                                // CanMergeFieldName joins this node and adds its name; for
                                // example, entries A and B that merge give FieldName "A;B".
                                if ((hashtable[this[k]] == null) && this[i].CanMergeFieldName(this[k]))
                                {
                                    hashtable.Add(this[k], node2);
                                    str = str + ';' + this[k].FieldName;
                                }
                            }
                            // The attribute is rewritten only when at least one entry was merged;
                            // otherwise the node keeps what the entry's own SaveToXML wrote.
                            if (str.IndexOf(';') >= 0)
                            {
                                node2.Attributes["FieldName"].AsString = str;
                            }
                        }
                    }
                }
            }
            finally
            {
                hashtable.Clear();
            }
        }

        private TGSPSubModelFieldInfo Add(string fieldName)
        {
            TGSPSubModelFieldInfo local = this.Insert(-1, fieldName);
            return local;
        }

        /// <summary>
        /// An index of -1 appends; any other value goes to List.Insert, which throws for an index
        /// outside 0..Count.
        /// </summary>
        public TGSPSubModelFieldInfo Insert(int index, string fieldName)
        {
            TGSPSubModelFieldInfo item = new TGSPSubModelFieldInfo(this.owner);
            item.FieldName = fieldName;
            if (index != -1)
            {
                base.Insert(index, item);
            }
            else
            {
                base.Add(item);
            }
            return item;
        }

        public void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteIntToStream(stream, base.Count);
            for (int i = 0; i < base.Count; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        public TGSPSubModelFieldInfo Find(string fieldName)
        {
            TGSPSubModelFieldInfo info = null;
            int index = this.IndexOf(fieldName);
            if (index != -1)
            {
                info = this[index];
            }
            return info;
        }

        public int IndexOf(string fieldName)
        {
            int num = -1;
            for (int i = 0; i < base.Count; i++)
            {
                // A culture-sensitive, case-sensitive comparison; the loop returns the first
                // match.
                if (string.Compare(this[i].FieldName, fieldName) == 0)
                {
                    return i;
                }
            }
            return num;
        }

        public void LoadFromStream(Stream stream)
        {
            base.Clear();
            int num = BRITETIXHelper.ReadIntFromStream(stream);
            for (int i = 0; i < num; i++)
            {
                // Each entry is created with an empty name and then reads its own data from the
                // stream, in the order SaveToStream wrote them.
                Add("").LoadFromStream(stream);
            }
        }
    }
}
