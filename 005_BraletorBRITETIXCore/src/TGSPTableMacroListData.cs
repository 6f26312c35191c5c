/*
 * Presents the values a table macro stands for as an IGEPListData list. Values come from one of
 * two sources. The first is a cached list of fields, filled by walking the macro's records when
 * the macro is static, or by collecting its graph references when sorting is on. The second, used
 * otherwise, is the macro's vertex in the provider graph, whose referenced providers are read
 * live. Every getter prefers the cache when it is non-empty and falls back to the vertex. Clear,
 * CopyFrom, Add and Sort only raise an assertion and change nothing.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;
    using System;

    public class TGSPTableMacroListData : IGEPListData
    {
        private TGSPTableMacro FOwner;
        private TGSPFieldObjectList FRefFields;
        private bool FSorted;
        /// <summary>
        /// Found on first use and then kept; a null lookup is retried on the next call.
        /// </summary>
        private TGSPProviderVertice FVertice;

        public TGSPTableMacroListData(TGSPTableMacro AOwner)
        {
            BRITETIXDebug.Assert(AOwner != null, "");
            this.FOwner = AOwner;
            this.FRefFields = new TGSPFieldObjectList();
        }

        public virtual void Clear()
        {
            BRITETIXDebug.Assert(false, "方法未实现");
        }

        public virtual void CopyFrom(IGEPListData ASource, int AFromIndex, int ACount)
        {
            BRITETIXDebug.Assert(false, "方法未实现");
        }

        /// <summary>
        /// Callback for ForEachRecord: adds the visited record's field at the owner's value field
        /// index, and never stops the walk.
        /// </summary>
        private void DoAddField(IGSPRecord ARecord, object AInfo, ref bool AStopVisit)
        {
            this.FRefFields.Add((ARecord as TGSPRecord).FieldObjs(this.FOwner.ValueFieldSchema.Index));
        }

        public virtual void Add(object AValue)
        {
            BRITETIXDebug.Assert(false, "方法未实现");
        }

        /// <summary>
        /// Static macros fill the cache by walking their records. Other macros take the vertex's
        /// referenced providers as fields. With no vertex, the cache stays empty.
        /// </summary>
        private void BuildRefFields()
        {
            this.FRefFields.Clear();
            if (this.FOwner.IsStatic)
            {
                this.FOwner.ForEachRecord(new MatchRecord(this.DoAddField));
            }
            else
            {
                TGSPProviderVertice vertice = this.GetVertice();
                if (vertice != null)
                {
                    for (int i = 0; i < vertice.RefVerticeCount; i++)
                    {
                        this.FRefFields.Add((TGSPField) vertice.RefVertices[i].Provider);
                    }
                }
            }
        }

        /// <summary>
        /// Sorted lists use a binary search, which the assertion requires to run on a non-empty
        /// cache. Unsorted lists with a cache compare each field in turn. An empty cache scans the
        /// vertex, skipping null providers. For example, with an unsorted cache of 3, 5, 8, a
        /// search for 5 returns true at index 1, while 4 checks all three and returns false.
        /// </summary>
        public bool ValueExisted(object AValue)
        {
            bool flag = false;
            if (this.FSorted)
            {
                BRITETIXDebug.Assert((this.FRefFields != null) && (this.FRefFields.Count > 0), "");
                int num;
                // Only whether a match exists matters; the found position is discarded.
                return BRITETIXHelper.BinSearch<TGSPField>(this.FRefFields, new SearchCompare<TGSPField>(this.SearchCompare), AValue, out num, TGSPSeekOption.gsoFirst);
            }
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                flag = true;
                for (int i = 0; i < this.FRefFields.Count; i++)
                {
                    if (this.FRefFields[i].Compare(AValue) == 0)
                    {
                        return flag;
                    }
                }
                return false;
            }
            flag = true;
            TGSPProviderVertice vertice = this.GetVertice();
            if (vertice != null)
            {
                for (int j = 0; j < vertice.RefVerticeCount; j++)
                {
                    if ((vertice.RefVertices[j].Provider != null) && (((TGSPField) vertice.RefVertices[j].Provider).Compare(AValue) == 0))
                    {
                        return flag;
                    }
                }
            }
            return false;
        }

        private TGSPProviderVertice GetVertice()
        {
            if (this.FVertice == null)
            {
                this.FVertice = this.FOwner.Table.Context.ProviderCenter.FindVertice(this.FOwner);
            }
            return this.FVertice;
        }

        /// <summary>
        /// The cache is rebuilt only when it is in use. A non-static unsorted list reads the vertex
        /// live and needs nothing here.
        /// </summary>
        public void Refresh()
        {
            if (this.FSorted || this.FOwner.IsStatic)
            {
                this.BuildRefFields();
            }
            if (this.FSorted)
            {
                this.FRefFields.Sort();
            }
        }

        public TCompareResult SearchCompare(TGSPField AItem, object AKeyValue)
        {
            return (TCompareResult)AItem.Compare(AKeyValue);
        }

        private TCompareResult SortCompare(object AItem1, object AItem2)
        {
            return (TCompareResult)((TGSPField) AItem1).Compare((TGSPField) AItem2);
        }

        public virtual void Sort(bool AAscend)
        {
            BRITETIXDebug.Assert(false, "方法未实现");
        }

        /// <summary>
        /// Uses the cache size when the cache is non-empty, otherwise the vertex's reference count,
        /// or 0 with no vertex. A static macro with no records therefore falls through to the
        /// vertex.
        /// </summary>
        public int Count
        {
            get
            {
                if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
                {
                    return this.FRefFields.Count;
                }
                TGSPProviderVertice vertice = this.GetVertice();
                if (vertice == null)
                {
                    return 0;
                }
                return vertice.RefVerticeCount;
            }
        }

        /// <summary>
        /// AIndex must be below Count, and the source is chosen by the same cache-or-vertex test
        /// Count uses; the other getters follow the same rule.
        /// </summary>
        public bool GetNullValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].IsNull;
            }
            return this.GetVertice().RefVertices[AIndex].Provider.IsNull;
        }

        public bool GetInvalidValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].IsInvalid;
            }
            return this.GetVertice().RefVertices[AIndex].Provider.IsInvalid;
        }

        public int GetIntegerValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].AsInteger;
            }
            return this.GetVertice().RefVertices[AIndex].Provider.AsInteger;
        }

        public long GetInt64Values(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                // Widened from AsInteger, so the values never exceed the int range.
                return (long) this.FRefFields[AIndex].AsInteger;
            }
            return (long) this.GetVertice().RefVertices[AIndex].Provider.AsInteger;
        }

        public double GetFloatValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].AsFloat;
            }
            return this.GetVertice().RefVertices[AIndex].Provider.AsFloat;
        }

        public string GetStringValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].AsString;
            }
            return this.GetVertice().RefVertices[AIndex].Provider.AsString;
        }

        public bool GetBooleanValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].AsBoolean;
            }
            return this.GetVertice().RefVertices[AIndex].Provider.AsBoolean;
        }

        public object GetPointerValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                // Returns the field or provider object itself, not its value.
                return this.FRefFields[AIndex];
            }
            return this.GetVertice().RefVertices[AIndex].Provider;
        }

        public object GetInterfaceValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex];
            }
            return this.GetVertice().RefVertices[AIndex].Provider;
        }

        public object GetValues(int AIndex)
        {
            if ((this.FRefFields != null) && (this.FRefFields.Count > 0))
            {
                return this.FRefFields[AIndex].Value;
            }
            // Like the cached branch, this returns the provider field's Value.
            return ((TGSPField) this.GetVertice().RefVertices[AIndex].Provider).Value;
        }

        public bool Sorted
        {
            get { return this.FSorted; }
            set
            {
                // Turning sorting on builds and sorts the cache. Turning it off drops the cache
                // only for non-static macros, whose reads then go back to the live vertex; a
                // static macro keeps its record cache.
                if (this.FSorted != value)
                {
                    this.FSorted = value;
                    if (this.FSorted)
                    {
                        this.BuildRefFields();
                        this.FRefFields.Sort();
                    }
                    else if (!this.FOwner.IsStatic)
                    {
                        this.FRefFields.Clear();
                    }
                }
            }
        }
    }
}
