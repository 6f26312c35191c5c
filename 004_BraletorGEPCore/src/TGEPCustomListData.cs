/*
 * Base class for typed list values: items are boxed objects in FValues, and a null entry stands
 * for a null item. Subclasses override Add, ValueExisted, DoCopyFrom, DoSortCompare and the typed
 * getters they support. Assign and CopyFrom pull items from another IGEPListData one index at a
 * time through DoCopyFrom, so the receiving subclass sets the conversion rules. Clear calls
 * FreeItemMem before emptying the list and marks the value null, while DoAdd marks it assigned,
 * non-null and valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    public abstract class TGEPCustomListData : TGEPCustomData, IGEPListData, IComparer
    {
        protected List<object> FValues;

        public abstract bool ValueExisted(object AValue);

        public abstract void Add(object AValue);

        public virtual bool GetNullValues(int AIndex)
        {
            if (AIndex < 0 || AIndex >= Count)
            {
                GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
                {
                    AIndex
                });
            }
            return FValues[AIndex] == null;
        }

        public virtual bool GetInvalidValues(int AIndex)
        {
            if (AIndex < 0 || AIndex >= Count)
            {
                GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
                {
                    AIndex
                });
            }
            return false;
        }

        /// <summary>
        /// Each typed getter here reports SMethodNotImpl through GEPError and returns its type's
        /// zero value. A subclass must override the getters its item type supports. Subclass
        /// DoCopyFrom methods call these getters on the source list, so copying between lists needs
        /// a source that overrides the matching getter.
        /// </summary>
        public virtual int GetIntegerValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return 0;
        }

        public virtual long GetInt64Values(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return 0L;
        }

        public virtual double GetFloatValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return 0.0;
        }

        public virtual string GetStringValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return string.Empty;
        }

        public virtual bool GetBooleanValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return false;
        }

        public virtual object GetPointerValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return null;
        }

        public virtual object GetInterfaceValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return null;
        }

        public virtual object GetValues(int AIndex)
        {
            GEPUtils.GEPError(SMethodNotImpl, 0);
            return null;
        }

        /// <summary>
        /// Joins item texts with ", ", using NullString for null items and GetStringValues for the
        /// rest. An integer list holding 1, null, 3 gives "1, NullInteger, 3"; an empty list gives
        /// an empty string.
        /// </summary>
        protected virtual string ValuesToString()
        {
            string[] array = new string[Count];
            if (Count > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (GetNullValues(i))
                    {
                        array[i] = NullString;
                    }
                    else
                    {
                        array[i] = GetStringValues(i);
                    }
                }
            }
            return string.Join(", ", array);
        }

        public bool Sorted
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool IsList
        {
            get
            {
                return true;
            }
        }

        protected virtual string NullString
        {
            get
            {
                return "Null";
            }
        }

        public int Count
        {
            get
            {
                return FValues.Count;
            }
        }

        public TGEPCustomListData()
        {
            this.FValues = new List<object>();
        }

        /// <summary>
        /// Runs the base Assign first and requires the source to be a list. It then empties this
        /// list and copies every source item through CopyFrom.
        /// </summary>
        public override void Assign(IGEPData ASource)
        {
            base.Assign(ASource);
            if (!(ASource is IGEPListData))
            {
                GEPUtils.GEPError(SInvalidListAssignParam, 0);
            }
            this.Clear();
            IGEPListData igepListData = (IGEPListData)ASource;
            this.CopyFrom(igepListData, 0, igepListData.Count);
        }

        public void Clear()
        {
            this.FreeItemMem();
            this.FValues.Clear();
            this.IsNull = true;
        }

        public override void ClearData()
        {
            this.Clear();
        }

        /// <summary>
        /// Copies up to ACount items starting at AFromIndex. A negative start is clamped to 0, and
        /// a start past the last item copies nothing. A negative ACount never equals the counter,
        /// so copying runs to the end. With 5 source items, start -2 and ACount 3 copy items 0, 1
        /// and 2, while start 1 and ACount -1 copy items 1 through 4.
        /// </summary>
        public void CopyFrom(IGEPListData ASource, int AFromIndex, int ACount)
        {
            if (ASource.Count == 0 || ACount == 0)
            {
                return;
            }
            if (AFromIndex < 0)
            {
                AFromIndex = 0;
            }
            if (AFromIndex > ASource.Count - 1)
            {
                return;
            }
            int num = 0;
            for (int i = AFromIndex; i < ASource.Count; i++)
            {
                this.DoCopyFrom(ASource, i);
                num++;
                if (num == ACount)
                {
                    break;
                }
            }
        }

        protected void DoAdd(object AValue)
        {
            this.FValues.Add(AValue);
            this.FIsAssigned = true;
            this.FIsNull = false;
            this.FIsInvalid = false;
        }

        protected virtual void DoCopyFrom(IGEPListData ASource, int AIndex)
        {
        }

        /// <summary>
        /// By default every pair compares equal, so Sort gives no meaningful order unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual TCompareResult DoSortCompare(object AItem1, object AItem2)
        {
            return TCompareResult.crEqual;
        }

        protected virtual void FreeItemMem()
        {
        }

        /// <summary>
        /// List.Sort is not stable. Descending order comes from an ascending sort followed by a
        /// reverse, so equal items also end up reversed relative to each other.
        /// </summary>
        public void Sort(bool AAscend)
        {
            this.FValues.Sort(this.Compare);
            if (!AAscend)
            {
                this.FValues.Reverse();
            }
        }

        public int Compare(object x, object y)
        {
            return (int)this.DoSortCompare(x, y);
        }
    }
}
