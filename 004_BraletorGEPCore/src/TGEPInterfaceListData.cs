/*
 * Holds a list of arbitrary object references, stored in the inherited FValues list exactly as
 * given. Add passes values straight to DoAdd with no conversion. GetInterfaceValues and GetValues
 * hand the stored objects back, and DoCopyFrom pulls items from another list through that list's
 * GetInterfaceValues. Sorting puts nulls first and compares the other items with
 * GEPUtils.CompareValue. ValueExisted looks for a null entry, or for the very same object
 * reference.
 */
using System;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // Interface list data class
    //---------------------------------------------------------------------------------
    public class TGEPInterfaceListData : TGEPCustomListData
    {
        //---------------------------------------------------------
        // As Data property
        //---------------------------------------------------------
        //============================================
        // Get value item by index
        //============================================
        public override Object GetInterfaceValues(int AIndex)
        {
            Object Result;
            // An index outside 0..Count-1 is reported through GEPErrorFmt before FValues is read.
            if (AIndex < 0 || AIndex >= Count)
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AIndex);

            // Non-null items are returned as the stored objects.
            if (GetNullValues(AIndex))
                Result = null;
            else
                Result = FValues[AIndex];

            return Result;
        }

        //============================================
        // Get value item by index
        //============================================
        public override Object GetValues(int AIndex)
        {
            // GetValues gives the same stored object as GetInterfaceValues, with null for a null
            // item.
            Object Result = GetInterfaceValues(AIndex);
            return Result;
        }

        //---------------------------------------------------------
        // As Variant
        //---------------------------------------------------------
        // DataType property
        //---------------------------------------------------------
        public override byte DataType
        {
            get
            {
                byte Result = TGEPInterfaceListDataFactory.DataType;
                return Result;
            }
        }

        //============================================
        // Is interface ?
        //============================================
        public override bool IsInterface
        {
            get
            {
                // This list type reports IsInterface as true; the value is fixed and not taken
                // from its items.
                bool Result = true;
                return Result;
            }
        }

        //============================================
        // Add item
        //============================================
        public override void Add(Object AValue)
        {
            // There is no type check and no conversion: any object, including null, is stored as
            // it is.
            DoAdd(AValue);
        }

        //============================================
        // Do copy from
        //============================================
        protected override void DoCopyFrom(IGEPListData ASource, int AIndex)
        {
            // The source list's own null test decides. Otherwise, whatever its GetInterfaceValues
            // returns is stored.
            if (ASource.GetNullValues(AIndex))
            {
                Add(null);
                return;
            }

            this.Add(ASource.GetInterfaceValues(AIndex));
        }

        //============================================
        // Sort for user
        //============================================
        protected override TCompareResult DoSortCompare(Object AItem1, Object AItem2)
        {
            TCompareResult Result;

            // Null sorts before any object and two nulls are equal, so CompareValue is only ever
            // given two non-null items.
            if (AItem1 == null)
            {
                if (AItem2 == null)
                    Result = TCompareResult.crEqual;
                else
                    Result = TCompareResult.crLessThan;
            }
            else if (AItem2 == null)
            {
                Result = TCompareResult.crGreaterThan;
            }
            else
            {
                Result = GEPUtils.CompareValue(AItem1, AItem2);
            }

            return Result;
        }

        //============================================
        //  Check if value exist
        //============================================
        public override bool ValueExisted(Object AValue)
        {
            bool Result = true;

            int Item;

            // A null AValue matches an entry whose stored value is null. This reads FValues
            // directly and does not use GetNullValues.
            if (AValue == null)
            {
                for (int I = 0; I < Count; I++)
                {
                    if (FValues[I] == null)
                        return Result;
                }
            }
            else
            {
                // A non-null test value is matched by object reference.
                for (int I = 0; I < Count; I++)
                {
                    // Two distinct objects with equal content do not match.
                    if (!GetNullValues(I) && Object.ReferenceEquals(FValues[I], AValue))
                        return Result;
                }
            }


            // This is reached only when nothing matched, which includes every empty list.
            Result = false;
            return Result;
        }

    }
}
