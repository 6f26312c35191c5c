/*
 * Keeps a table entry's ordered list of field entries, each created with this list as its owner. A
 * new list holds a single "*" entry. LoadFromXML only inserts, so the caller clears the list first
 * to load a saved field set. Compile passes the table schema to each entry and sets HasWildcard,
 * which stays false until Compile has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;
using Braletor.Common.Xml;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    public class TGSPClipbrdFields
    {
        /// <summary>
        /// Names skipped when a wildcard expands to every schema field. The wildcard expansion in
        /// BRITETIXClipbrdRule compares these against upper-cased schema names.
        /// </summary>
        private IList<string> _excludeFieldNames;
        private TGSPClipbrdTable _owner;
        private ArrayList list = null;
        private bool _hasWildcard;
        /// <summary>
        /// 当Filter字段为通配符时，Filter字段内的字段将排除
        /// </summary>
        public IList<string> ExcludeFieldNames
        {
            get { return _excludeFieldNames; }
        }

        public TGSPClipbrdField this[int index]
        {
            get { TGSPClipbrdField result = list[index] as TGSPClipbrdField; return result; }
        }

        public int Count
        {
            get { int result = list.Count; return result; }
        }

        public bool HasWildcard
        {
            get { return _hasWildcard; }
        }

        public TGSPClipbrdFields(TGSPClipbrdTable owner)
        {
            _owner = owner;
            list = new ArrayList();
            _excludeFieldNames = new List<string>();
            Insert(0).FieldName = "*";

        }

        public void Compile(IGSPTableSchema tableSchema)
        {
            _hasWildcard = false;
            for (int i = 0; i < Count; i++)
            {
                this[i].Compile(tableSchema);
                if (this[i].IsWildcard)
                    _hasWildcard = true;
            }
        }
        /// <summary>
        /// Inserts one field per child node at positions 0, 1, 2 and so on, so on an emptied list
        /// the file order is kept; entries already present end up behind the loaded ones.
        /// </summary>
        public void LoadFromXML(IXMLNode node, string oldVersion)
        {
            for (int i = 0; i < node.Childs.Count; i++)
                Insert(i).LoadFromXML(node.Childs[i], oldVersion);
        }

        public void SaveToXML(IXMLNode node)
        {
            for (int i = 0; i < Count; i++)
                this[i].SaveToXML(node.AddChild("o:Field"));
        }

        public void Delete(int index)
        {
            list.RemoveAt(index);
        }

        public void Remove(TGSPClipbrdField field)
        {
            int i = list.IndexOf(field);
            if (i != -1)
                list.RemoveAt(i);
        }

        /// <summary>
        /// The insert index applies to the list after removal. Example: [a, b, c] with Move(0, 2)
        /// removes a to give [b, c], then inserts at 2 to give [b, c, a].
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            TGSPClipbrdField field = this[fromIndex];
            Delete(fromIndex);
            list.Insert(toIndex, field);
        }
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// An index of -1 appends; any other index goes straight to ArrayList.Insert, which throws
        /// ArgumentOutOfRangeException outside 0 to Count.
        /// </summary>
        public TGSPClipbrdField Insert(int index)
        {

            TGSPClipbrdField result = new TGSPClipbrdField(this);
            int insertIndex;
            if (index == -1)
                insertIndex = Count;
            else
                insertIndex = index;

            list.Insert(insertIndex, result);
            return result;
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, case-sensitive, or null.
        /// </summary>
        public TGSPClipbrdField Find(string fieldName)
        {
            for (int i = 0; i < Count; i++)
                if (string.Compare(this[i].FieldName, fieldName) == 0)
                    return this[i];
            return null;
        }
    }
}
