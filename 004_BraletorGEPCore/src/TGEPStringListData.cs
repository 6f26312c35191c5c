/*
 * Holds a list of strings in the inherited FValues list. Null marks a missing item, and Add folds
 * empty strings into null. The AsString getter writes the items as single-quoted, comma-separated
 * text, and its setter parses such text back: null constants become null items and unquoted items
 * are rejected. AsVariant gives a string array. Sorting and ValueExisted compare the stored
 * strings, and ValueExisted treats null and empty as equal.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Braletor.Common;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // String list data class
    //---------------------------------------------------------------------------------
    public class TGEPStringListData : TGEPCustomListData
    {
        //---------------------------------------------------------
        // As Data property
        //---------------------------------------------------------
        //============================================
        // Get string item by index
        //============================================
        public override String GetStringValues(int AIndex)
        {
            String Result;

            // An index outside 0..Count-1 is reported through GEPErrorFmt.
            if (AIndex < 0 || AIndex >= Count)
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AIndex);

            // The as-cast gives the stored string, or null for a null item, so callers get null
            // and not an empty string.
            Result = FValues[AIndex] as String;
            return Result;
        }

        //============================================
        // Get value item by index
        //============================================
        public override Object GetValues(int AIndex)
        {
            Object Result = GetStringValues(AIndex);
            return Result;
        }

        //============================================
        // Convert list data to string
        //============================================
        public override String AsString
        {
            get
            {
                /*
                在写这种反复改变字符串操作时，用StringBuilder类比String类速度要快很多
                */
                StringBuilder Result = new StringBuilder();
                // Items are quoted with QuotedStr and joined with ", ". For example, items a and b
                // give 'a', 'b', and an empty list gives an empty string.
                if (Count > 0)
                {
                    Result.Append(GrandStrUtils.QuotedStr(GetStringValues(0), '\''));
                    for (int I = 1; I < Count; I++)
                    {
                        Result.Append(", ");
                        Result.Append(GrandStrUtils.QuotedStr(GetStringValues(I), '\''));
                    }
                }

                return Result.ToString();
            }
            set
            {
                // The old items are cleared before parsing, so the setter always replaces the
                // whole list.
                this.Clear();

                String data = value.Trim();

                int Len = 0;
                int Index = 0;
                // Parsing here is zero-based: ReadListConstItem is started at 0.
                while (Index < data.Length)
                {
                    String Item = GEPUtils.ReadListConstItem(data, Index, out Len, 0);
                    // Index is moved to Len + 1, so Len is used as the position to resume from,
                    // not as the length of the item.
                    Index = Len + 1;
                    // Null constants are recognised before the quote check, so an unquoted null
                    // constant is accepted as a null item.
                    if (GEPListData.IsNullConstListItem(Item))
                    {
                        this.Add(null);
                    }
                    else
                    {
                        int ItemLen = Item.Length;
                        // Any other item must be at least two characters long and start and end
                        // with a single quote. For example, 'x' passes, while x or 'x is reported
                        // along with the whole input text.
                        if (ItemLen < 2 || Item[0] != '\'' || Item[ItemLen - 1] != '\'')
                            GEPUtils.GEPErrorFmt("非法字符串列表[%s]", value);

                        // The dequoted text goes through Add, so if it is empty the item is stored
                        // as null.
                        this.Add(GrandStrUtils.DequotedStr(Item, '\''));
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
                // Null items stay null in the array; they are not turned into empty strings.
                String[] Result = new string[Count];
                for (int I = 0; I < Count; I++)
                {
                    Result[I] = GetStringValues(I);
                }

                return Result;
            }
            set
            {
                Clear();
                if (value != null)
                {
                    foreach (Object Item in (System.Collections.IEnumerable)value)
                    {
                        // Each element goes through Add, which stores its ToString text, so a
                        // number is kept as its text form.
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
                byte Result = TGEPStringListDataFactory.DataType;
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

            // Any object is stored as its ToString text, and an empty result is stored as null, so
            // the list never holds an empty string.
            String Val = AValue.ToString();
            if (string.IsNullOrEmpty(Val))
            {
                DoAdd(null);
                return;
            }

            DoAdd(Val);
        }

        //============================================
        // Do copy from
        //============================================
        protected override void DoCopyFrom(IGEPListData ASource, int AIndex)
        {
            // There is no separate null check. A null or empty source value becomes null through
            // Add; for example, a null boolean item reads as "" and is stored as null.
            this.Add(ASource.GetStringValues(AIndex));
        }

        //============================================
        // Sort for user
        //============================================
        protected override TCompareResult DoSortCompare(Object AItem1, Object AItem2)
        {
            TCompareResult Result;

            // The as-casts rely on items being strings or null, which Add ensures.
            String Val1 = AItem1 as String;
            String Val2 = AItem2 as String;
            // Ordinal ordering comes from String.Compare with the current culture; null items
            // sort before any string.
            int CompRes = String.Compare(Val1, Val2);
            if (CompRes == 0)
                Result = TCompareResult.crEqual;
            else if (CompRes < 0)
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

            String SourceValue;
            String TestValue;
            // A null test value is compared as "", and each stored null is also read as "", so
            // null and empty match each other. String.Equals makes the comparison case-sensitive.
            if (AValue == null)
                TestValue = "";
            else
                TestValue = AValue.ToString();
            for (int I = 0; I < Count; I++)
            {
                SourceValue = FValues[I] as String;
                if ((SourceValue ?? "").Equals(TestValue))
                    return Result;
            }

            // This is reached only when no item matched, which includes every empty list.
            Result = false;
            return Result;
        }
    }
}
