/*
 * Stores a list of nullable booleans as small int codes in the inherited FValues list, and
 * converts them to strings, bools, plain objects and bool arrays. Add is the one place where a
 * bool or null is turned into a code, and the AsString setter, the AsVariant setter and DoCopyFrom
 * all pass their items through it. The getters read codes back with Convert.ToInt32. Sorting and
 * ValueExisted compare the codes directly, so nulls order before false, and false orders before
 * true.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // Boolean list data class
    //---------------------------------------------------------------------------------
    public class TGEPBooleanListData : TGEPCustomListData
    {
        /// <summary>
        /// Items are stored as these ints rather than as bools; a null item is stored as null and
        /// reads as code 0 through Convert.ToInt32, apart from false (1) and true (2).
        /// </summary>
        private const int c_NullValue = 0;
        private const int c_FalseValue = 1;
        private const int c_TrueValue = 2;

        //---------------------------------------------------------
        // As Data property
        //---------------------------------------------------------
        //============================================
        // Get string item by index
        //============================================
        public override String GetStringValues(int AIndex)
        {
            String Result;

            // An index outside 0..Count-1 is reported through GEPErrorFmt. For example, with Count
            // 3 both -1 and 3 are reported.
            if (AIndex < 0 || AIndex >= Count)
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AIndex);

            if (GetNullValues(AIndex))
            {
                // A null item gives an empty string here, not NullString.
                Result = "";
            }
            else
            {
                // A non-null item is written by bool.ToString, so it gives "True" or "False".
                bool IntVal = GetBooleanValues(AIndex);                
                Result = IntVal.ToString();
            }

            return Result;
        }

        //============================================
        // Get bool item by index
        //============================================
        public override bool GetBooleanValues(int AIndex)
        {
            bool Result = false;

            if (AIndex < 0 || AIndex >= Count)
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AIndex);

            // Code 0 (a stored null) and code 1 both read as false, as does any other code through
            // the false default. Callers that must tell null from false check GetNullValues first,
            // as GetStringValues and AsVariant do.
            if (Convert.ToInt32(FValues[AIndex]) == c_NullValue)
                Result = false;
            else if (Convert.ToInt32(FValues[AIndex]) == c_FalseValue)
                Result = false;
            else if (Convert.ToInt32(FValues[AIndex]) == c_TrueValue)
                Result = true;

            return Result;
        }

        //============================================
        // Get value item by index
        //============================================
        public override Object GetValues(int AIndex)
        {
            // The bool is boxed, so a null item comes back as false and not as null.
            Object Result = GetBooleanValues(AIndex);
            return Result;
        }

        //============================================
        // Convert list data to string
        //============================================
        protected override String NullString
        {
            get
            {
                return "NullBoolean";
            }
        }

        //============================================
        // Convert list data to string
        //============================================
        public override String AsString
        {
            get
            {
                return ValuesToString();
            }

            set
            {
                // The setter replaces the whole list: the old items are cleared before any text is
                // parsed.
                this.Clear();

                String data = value.Trim();

                int Len = 0;
                // Parsing is zero-based, as in the other lists.
                int Index = 0;
                while (Index < data.Length)
                {
                    // Index is moved to Len + 1, so Len is used as the position to resume from,
                    // not as the length of the item.
                    String Item = GEPUtils.ReadListConstItem(data, Index, out Len, 1);
                    Index = Len + 1;
                    // An empty item, or any typed null constant, becomes a null entry. Anything
                    // else goes to Convert.ToBoolean, which accepts "true" or "false" in any
                    // letter case and throws FormatException for other text.
                    if (Item == "" || GEPListData.IsNullConstListItem(Item))
                    {
                        this.Add(null);
                    }
                    else
                    {
                        this.Add(Convert.ToBoolean(Item));
                    }
                }
            }
        }

        //============================================
        // Convert List to object
        //============================================
        public override Object AsVariant
        {
            get
            {
                // Null items are left at the array default of false, so the array cannot show
                // which items were null.
                bool[] Result = new bool[Count];
                for (int I = 0; I < Count; I++)
                {
                    if (!GetNullValues(I))
                    {
                        Result[I] = GetBooleanValues(I);
                    }
                }

                return Result;
            }
            set
            {
                // Any earlier contents are dropped, and a null value leaves the list empty.
                this.Clear();
                if (value != null)
                {
                    foreach (Object Item in (System.Collections.IEnumerable)value)
                    {
                        // Each element goes through Add, which unboxes it as bool. An element that
                        // is neither null nor a boxed bool throws InvalidCastException.
                        this.Add(Item);
                    }
                }
            }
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
                byte Result = TGEPBooleanListDataFactory.DataType;
                return Result;
            }
        }

        //============================================
        // Add item
        //============================================
        public override void Add(Object AValue)
        {
            if (AValue == null)
            {
                this.DoAdd(null);
                return;
            }

            // The unboxing cast accepts only a boxed bool; an int or a string argument throws
            // InvalidCastException.
            bool Val = (bool)AValue;
            if (Val)
                this.DoAdd(c_TrueValue);
            else
                this.DoAdd(c_FalseValue);
        }

        //============================================
        // Do copy from
        //============================================
        protected override void DoCopyFrom(IGEPListData ASource, int AIndex)
        {
            // Nulls are copied as nulls. Other items are read through the source's
            // GetBooleanValues, so a source of another list type is converted by that list's own
            // getter.
            if (ASource.GetNullValues(AIndex))
            {
                Add(null);
                return;
            }

            this.Add(ASource.GetBooleanValues(AIndex));
        }

        //============================================
        // Sort for user
        //============================================
        protected override TCompareResult DoSortCompare(Object AItem1, Object AItem2)
        {
            TCompareResult Result;
            // Items are compared as codes through Convert.ToInt32. For example, comparing true (2)
            // with null (0) gives crGreaterThan, and false (1) with true (2) gives crLessThan.
            if (Convert.ToInt32(AItem1) == Convert.ToInt32(AItem2))
                Result = TCompareResult.crEqual;
            else if (Convert.ToInt32(AItem1) < Convert.ToInt32(AItem2))
                Result = TCompareResult.crLessThan;
            else
                Result = TCompareResult.crGreaterThan;
            return Result;
        }

        //============================================
        //  Check if value exist
        //============================================
        public override bool ValueExisted(Object AValue)
        {
            bool Result = true;

            // Each branch scans for the code that matches AValue and returns true on the first
            // hit. A non-null AValue must be a boxed bool, or the cast throws.
            if (AValue == null)
            {
                for (int I = 0; I < Count; I++)
                {
                    if (Convert.ToInt32(FValues[I]) == c_NullValue)
                        return Result;
                }
            }
            else if (!(bool)AValue)
            {
                for (int I = 0; I < Count; I++)
                {
                    if (Convert.ToInt32(FValues[I]) == c_FalseValue)
                        return Result;
                }
            }
            else
            {
                for (int I = 0; I < Count; I++)
                {
                    if (Convert.ToInt32(FValues[I]) == c_TrueValue)
                        return Result;
                }
            }

            // This is reached only when no item matched, which includes every empty list.
            Result = false;
            return Result;
        }

    }
}
