/*
 * Keeps a set of property names in a hashtable whose values are unused placeholders, and trims
 * each name on every add, remove and lookup. AsString joins the names with semicolons, and its
 * setter parses such a string back. The same string, written as one memo, is how the set is stored
 * in a stream.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    public class TGSPSubModelFieldPropNames
    {
        private Hashtable oHash = new Braletor.Common.BraletorHashtable();

        public void Add(string propName)
        {
            // Adding a name that is already present does nothing, so after trimming the set holds
            // no duplicates.
            if (oHash[propName.Trim()] == null)
            {
                oHash.Add(propName.Trim(), 0);
            }
        }

        public void Remove(string propName)
        {
            oHash.Remove(propName.Trim());
        }

        public void Clear()
        {
            oHash.Clear();
        }

        public bool Existed(string propName)
        {
            // The name is trimmed here too, so " a" and "a" find the same entry; a null name
            // throws on Trim.
            bool flag = oHash[propName.Trim()] != null;
            return flag;
        }

        public void Assign(TGSPSubModelFieldPropNames source)
        {
            oHash.Clear();
            foreach (object obj2 in source.oHash.Keys)
            {
                oHash.Add(obj2.ToString(), 0);
            }
        }

        public IList<string> PropNames
        {
            get
            {
                List<string> names = new List<string>();
                // An empty set returns null rather than an empty list, which is why AsString
                // checks for null first.
                if (oHash.Count == 0)
                {
                    names = null;
                }
                else
                {
                    foreach (object obj2 in oHash.Keys)
                    {
                        names.Add(obj2.ToString());
                    }
                }
                return names;
            }
        }

        public string AsString
        {
            get
            {
                string str;
                IList<string> propNames = PropNames;
                if (propNames == null)
                {
                    str = "";
                    return str;
                }
                str = propNames[0];
                for (int i = 1; i < propNames.Count; i++)
                {
                    str = str + ';' + propNames[i];
                }
                return str;
            }
            set
            {
                // Replaces the whole set; empty pieces from the split are skipped and the rest are
                // trimmed by Add.
                Clear();
                IList<string> list = BRITETIXHelper.ExtractDelimitedStrings(value, ';');
                for (int i = 0; i < list.Count; i++)
                {
                    if (!string.IsNullOrEmpty(list[i]))
                    {
                        Add(list[i]);
                    }
                }
            }
        }

        public void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteMemoToStream(stream, AsString);
        }

        public void LoadFromStream(Stream stream)
        {
            AsString = BRITETIXHelper.ReadMemoFromStream(stream);
        }
    }
}
