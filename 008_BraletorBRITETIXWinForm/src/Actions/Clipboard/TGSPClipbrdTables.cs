/*
 * Ordered list of clipboard table entries, with XML load and save, insert, move, delete and lookup
 * helpers. Compile compiles each table against the model, then walks outward from the first table
 * level by level. For each table it visits, it records which not-yet-visited tables it references
 * by foreign key as masters, and which reference it as details. Tag marks progress: 0 means not
 * yet processed, 1 means processed.
 */
using System;
using System.Collections;
using Braletor.Common.Xml;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    public class TGSPClipbrdTables
    {
        private ArrayList list;
        
        public TGSPClipbrdTable this[int index] 
        {
            get {
				// Only Insert adds to the list, and it adds TGSPClipbrdTable instances.
				TGSPClipbrdTable value = list[index] as TGSPClipbrdTable;
				return value; 
			}
        }
        
        public int Count { get { return list.Count; }}

        public TGSPClipbrdTables()
        {
            list = new ArrayList();
        }

        public void Compile(IGSPModel model)
        {
            // Links and tags are reset first, so running Compile again starts from scratch.
            int i;
            for (i = 0; i < Count; i++)
            {
                this[i].MasterTables.Clear();
                this[i].DetailTables.Clear();
                this[i].Compile(model);
                this[i].Tag = 0;
            }
            ArrayList a = new ArrayList();
            ArrayList b = new ArrayList();
            try
            {
                // The walk starts from the first table; with no tables, this[0] throws
                // ArgumentOutOfRangeException. Tables not reachable through foreign keys from the
                // first one stay unlinked.
                b.Add(this[0]);
                // b holds the next level; its contents are copied into a and b is cleared, so new
                // neighbours found while scanning a form the following level.
                while (b.Count != 0)
                {
                    a.Clear();
                    for (int j = 0; j <= b.Count - 1; j++)
                    {
                        a.Add(b[j]);
                    }
                    b.Clear();
                    for (int j = 0; j <= a.Count - 1; j++)
                    {
                        TGSPClipbrdTable currentTable = a[j] as TGSPClipbrdTable;
                        // A table can be queued more than once in a level, and the Tag check makes
                        // the second visit a no-op.
                        if (currentTable.Tag != 1)
                        {
                            for (int k = 0; k < Count; k++)
                            {
                                if (this[k].Tag != 1)
                                {
                                    // Only unprocessed tables are considered, so each link is
                                    // recorded from the side visited first. Example: with Order
                                    // first, Order holding a key to Customer and OrderLine holding
                                    // a key to Order, Order gets Customer as master and OrderLine
                                    // as detail. Customer and OrderLine then find Order already
                                    // tagged and add nothing back.
                                    if (currentTable.TableSchema.FindForeignKey(this[k].TableSchema.FullName) != null)
                                    {
                                        currentTable.MasterTables.Add(this[k]);
                                        b.Add(this[k]);
                                    }
                                    else
                                    {
                                        if (this[k].TableSchema.FindForeignKey(currentTable.TableSchema.FullName) != null)
                                        {
                                            currentTable.DetailTables.Add(this[k]);
                                            b.Add(this[k]);
                                        }
                                    }
                                }
                            }
                            // The table is tagged only after the scan of all candidates.
                            currentTable.Tag = 1;
                        }
                    }
                }
            }
            finally
            {
                // The temporary lists are emptied even if a lookup throws.
                a.Clear();
                b.Clear();
            }
        }

        /// <summary>
        /// Existing entries are discarded; one entry is appended per child node, whatever its name,
        /// and oldVersion is passed to each entry.
        /// </summary>
        public void LoadFromXML(IXMLNode node, string oldVersion)
        {
            Clear();
            for (int i = 0; i < node.Childs.Count; i++)
            {
                Insert(-1).LoadFromXML(node.Childs[i], oldVersion);
            }
        }

        public void SaveToXML(IXMLNode node)
        {
            for (int i = 0; i < Count; i++)
            {
                // Each entry is written as a child named "o:ClipbrdTable".
                this[i].SaveToXML(node.AddChild("o:ClipbrdTable"));
            }
        }

        public void Delete(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// The item is removed before inserting, so toIndex refers to the shortened list. Example:
        /// [A,B,C] with Move(0,2) becomes [B,C,A], and Move(2,0) becomes [C,A,B].
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            TGSPClipbrdTable tmp = this[fromIndex];
            Delete(fromIndex);
            list.Insert(toIndex, tmp);
        }

        public void Remove(TGSPClipbrdTable clipbrdTable)
        {
            int index = IndexOf(clipbrdTable);
            if (index != -1)
            {
                Delete(index);
            }
        }

        public void Clear()
        {
            list.Clear();
        }

        public TGSPClipbrdTable Insert(int index)
        {
            // The new table is created with this collection as its owner. An index of -1 appends;
            // any other value goes straight to ArrayList.Insert, which throws outside 0..Count.
            TGSPClipbrdTable result = new TGSPClipbrdTable(this);
            int indexTmp;
            if (index == -1)
            {
                indexTmp = Count;
            }
            else
            {
                indexTmp = index;
            }
            list.Insert(indexTmp, result);
            return result;
        }

        public int IndexOf(TGSPClipbrdTable clipbrdTable)
        {
            int result = list.IndexOf(clipbrdTable);
            return result;
        }

        public TGSPClipbrdTable Find(string databaseName, string tableName)
        {
            for (int i = 0; i < Count; i++)
            {
                // Both names are compared ignoring case; the first match wins, and null is
                // returned when nothing matches.
                bool bEqualDatabaseName = String.Compare(this[i].DatabaseName, databaseName, true) == 0;
                bool bEqualTableName = String.Compare(this[i].TableName, tableName, true) == 0;
                if (bEqualDatabaseName && bEqualTableName)
                {
                    return this[i];
                }
            }
            return null;
        }

        public TGSPClipbrdTable Find(IGSPTableSchema tableSchema)
        {
            for (int i = 0; i < Count; i++)
            {
                // Matching is by schema reference, not by name.
                if ((list[i] as TGSPClipbrdTable).TableSchema == tableSchema)
                {
                    return list[i] as TGSPClipbrdTable;
                }
            }
            return null;
        }

        private string _databaseName = string.Empty;

        private string _tableName = string.Empty;

        private string _filterByMasterFieldNames = string.Empty;

        private string _filterMasterFieldNames = string.Empty;

        private string _fIgnoreDetailRecordWhenOverride = string.Empty;
        private string FFilter = string.Empty;
    }
}
