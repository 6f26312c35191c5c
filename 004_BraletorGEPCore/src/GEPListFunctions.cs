/*
 * Implements the list functions of the GEP expression engine and the To operator: sorting,
 * absolute value, a uniqueness test, item removal, de-duplication and building an integer range.
 * Most functions are an abstract base that fixes the Name, the parameter matching and the
 * DoExecute flow, plus small subclasses for integer, float, string, boolean and datetime lists
 * that supply the element type or a type-specific loop. Each DoExecute override first calls the
 * inherited DoExecute, then reads the parameter nodes' Data and either fills the result cast to
 * IGEPListData or sets its AsBoolean. MatchParam picks the variant that fits the argument types,
 * and GEPListFunctions.RegisterTypes registers a factory for each variant with
 * TGEPFunctionFactoryCenter.
 */
namespace Braletor.GEP.Core
{
    using System;
    using System.Collections.Generic;
    using Braletor.Common;

    // '列表排序
    public abstract class TGEPSortListFunc : TGEPListCustomFunc
    {
        /// <summary>
        /// Each subclass returns its list type here. It is the expected type of the first argument
        /// in MatchParam and also ResultDataType, so the sorted result has the same list type as
        /// its input.
        /// </summary>
        protected abstract byte ParamDataType();
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            IGEPListData LSource;
            IGEPListData LResult = (IGEPListData)AResult;
            // The first parameter's Data is cast straight to IGEPListData, so MatchParam must
            // already have ensured it is a list.
            LSource = (IGEPListData)AParams[0].Data;
            // The boolean second argument is passed unchanged to Sort as its direction flag.
            bool LIsAsc = AParams[1].AsBoolean;
            // The result is cleared and filled with a copy of the whole source before sorting, so
            // only the copy is reordered and the source node's list keeps its order.
            LResult.Clear();
            LResult.CopyFrom(LSource, 0, LSource.Count);
            LResult.Sort(LIsAsc);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Expects a list of this subclass's type followed by a boolean; how well each argument
            // fits is left to DoMatchParams.
            return DoMatchParams(new byte[2] { ParamDataType(), (byte)TGEPDataType.dtBoolean }, AParamCount, AParams);
        }

        public override string Name
        {
            // All five sorting subclasses share this name and differ only in the list type that
            // MatchParam accepts.
            get { return "SortList"; }
        }   

        public override byte ResultDataType
        {
            get { return ParamDataType(); }
        }
    }

    /// <summary>
    /// Integer variant of SortList; the four classes below differ only in the list type they
    /// return.
    /// </summary>
    public class TGEPSortListIFunc : TGEPSortListFunc
    {
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtIntegerList;
        }   
    }

    public class TGEPSortListFFunc : TGEPSortListFunc
    {
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtFloatList;
        }   
    }

    public class TGEPSortListSFunc : TGEPSortListFunc
    {
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtStringList;
        }   
    }

    public class TGEPSortListBFunc : TGEPSortListFunc
    {
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtBooleanList;
        }   
    }

    public class TGEPSortListDFunc : TGEPSortListFunc
    {
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtDateTimeList;
        }   
    }

    // '列表绝对值
    public abstract class TGEPAbsListFunc : TGEPListCustomFunc
    {
        /// <summary>
        /// Supplies both the accepted argument type and ResultDataType, so the absolute values come
        /// back as the same list type.
        /// </summary>
        protected abstract byte ParamDataType();
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Exactly one argument is accepted and any other count reports no match. Otherwise the
            // result is whatever DataTypeCenter reports for the argument's type against the list
            // type.
            if (AParamCount != 1) return TGEPDataMatchType.dmtNone;
            return DataTypeCenter.MatchDataType(AParams[0].DataType, ParamDataType());
        }   

        public override string Name
        {
            get { return "AbsList"; }
        }   

        public override byte ResultDataType
        {
            get { return ParamDataType(); }
        }
    }

    public class TGEPAbsListIFunc : TGEPAbsListFunc
    {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            int i = 0;
            IGEPListData LResult = (IGEPListData)AResult;
            // The result is cleared first because values are appended one by one below.
            LResult.Clear();
            IGEPListData LListData = (IGEPListData)AParams[0].Data;
            for (i = 0; i < LListData.Count; i++)
            {

                // Null entries stay null at the same index, so positions line up with the source,
                // e.g. [-3, null, 4] gives [3, null, 4].
                if (LListData.GetNullValues(i))
                {
                    LResult.Add(null);
                }
                else
                {
                    // Math.Abs on an int throws OverflowException for int.MinValue, since its
                    // positive value does not fit in an int.
                    LResult.Add(Math.Abs(LListData.GetIntegerValues(i)));
                }
            }
        }
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtIntegerList;
        }
    }

    public class TGEPAbsListFFunc : TGEPAbsListFunc
    {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            int i = 0;
            IGEPListData LResult = (IGEPListData)AResult;
            LResult.Clear();
            IGEPListData LListData = (IGEPListData)AParams[0].Data;
            for (i = 0; i < LListData.Count; i++)
            {
                // Same index-preserving loop as the integer variant, but values are read with
                // GetFloatValues and kept as doubles.
                if (LListData.GetNullValues(i))
                {
                    LResult.Add(null);
                }
                else
                {
                    LResult.Add(Math.Abs(LListData.GetFloatValues(i)));
                }
            }
        }

        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtFloatList;
        }
    }

    // '常量列表表达式
    // ' A To B
    public class TGEPToOperator : TGEPListCustomOperator
    {
        /// <summary>
        /// Fills the result with every integer from the left operand up to the right operand, both
        /// ends included, e.g. 3 To 6 gives [3, 4, 5, 6].
        /// </summary>
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            IGEPListData LResultData = (IGEPListData)AResult;
            // The result is cleared first so a reused result object never keeps values from an
            // earlier evaluation.
            LResultData.Clear();
            int i;
            int v1;
            int v2;
            v1 = ALeftParam.AsInteger;
            v2 = ARightParam.AsInteger;
            // When the left operand is greater, e.g. 5 To 2, nothing is added and the cleared
            // result stays an empty list; the range never counts down.
            if (v1 <= v2)
            {
                for (i = v1; i <= v2; i++)
                {
                    LResultData.Add(i);
                }
            }
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Both operands must be integers, read below through AsInteger.
            return DoMatchParams((byte)TGEPDataType.dtInteger, (byte)TGEPDataType.dtInteger, ALeftParam, ARightParam);
        }   

        public override string Name
        {
            get { return "To"; }
        }   

        public override byte Priority
        {
            get
            {
                // The binding priority of To among operators comes from the shared constant
                // GEPConsts.fpTo.
                return (byte)GEPConsts.fpTo;
            }
        }   

        public override byte ResultDataType
        {
            get { return (byte)TGEPDataType.dtIntegerList; }
        }
    }

    // '判断列表是不是互异
    public abstract class TGEPIsUniqueListFunc : TGEPListCustomFunc
    {
        /// <summary>
        /// Called only for lists of two or more entries; returns true when no two non-null values
        /// match under the subclass's own comparison.
        /// </summary>
        protected abstract bool DoCheckUnique(IGEPListData AList);
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            IGEPListData LList = (IGEPListData)AParams[0].Data;
            // Count includes null entries. Lists of 0 or 1 entries are reported unique without
            // calling the subclass.
            if (LList.Count < 2)
            {
                AResult.AsBoolean = true;
                return;
            }
            AResult.AsBoolean = DoCheckUnique(LList);
        }   

        public override string Name
        {
            get { return "IsUnique"; }
        }   

        public override byte ResultDataType
        {
            get { return (byte)TGEPDataType.dtBoolean; }
        }
    }

    public class TGEPIsUniqueListIFunc : TGEPIsUniqueListFunc
    {
        protected override bool DoCheckUnique(IGEPListData AList)
        {
            bool LResult = true;
            int i, LCount;
            // Non-null values are packed to the front of an array sized for the whole list, with
            // LCount counting how many were kept, so nulls never count as duplicates of each
            // other.
            int[] LInts = new int[AList.Count];
            LCount = 0;
            for (i = 0; i < AList.Count; i++)
            {
                if (!AList.GetNullValues(i))
                {
                    LInts[LCount] = AList.GetIntegerValues(i);
                    LCount++;
                }
            }

            // With fewer than two non-null values no repeat is possible, e.g. [5, null, null] is
            // unique.
            if (LCount < 2) return LResult;
            // The array is trimmed to the kept values and sorted so equal values sit next to each
            // other, and one pass over neighbours then finds any repeat, e.g. [4, 1, 4] sorts to
            // [1, 4, 4] and returns false.
            Array.Resize(ref LInts, LCount);
            GrandSortUtils.QuickSort(ref LInts, int.MaxValue, int.MaxValue);
            for (i = 1; i < LInts.Length; i++)
            {
                if (LInts[i] == LInts[i - 1])
                {
                    LResult = false;
                    return LResult;
                }
            }

            return LResult;
        }   

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            return DoMatchParams(new byte[1] { (byte)TGEPDataType.dtIntegerList }, AParamCount, AParams);
        }
    }

    public class TGEPIsUniqueListFFunc : TGEPIsUniqueListFunc
    {
        protected override bool DoCheckUnique(IGEPListData AList)
        {
            bool LResult = true;
            int i, LCount;
            // Same pack, sort and neighbour scan as the integer variant, but with doubles.
            double[] LFloats = new double[AList.Count];
            LCount = 0;
            for (i = 0; i < AList.Count; i++)
            {
                if (!AList.GetNullValues(i))
                {
                    LFloats[LCount] = AList.GetFloatValues(i);
                    LCount++;
                }
            }

            if (LCount < 2) return LResult;
            Array.Resize(ref LFloats, LCount);
            GrandSortUtils.QuickSort(ref LFloats, int.MaxValue, int.MaxValue);
            for (i = 1; i <= LFloats.GetUpperBound(0); i++)
            {
                // Neighbours are compared with GrandSysUtils.SameValue rather than ==.
                if (GrandSysUtils.SameValue(LFloats[i], LFloats[i - 1]))
                {
                    LResult = false;
                    return LResult;
                }
            }

            return LResult;
        }   

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            return DoMatchParams(new byte[1] { (byte)TGEPDataType.dtFloatList }, AParamCount, AParams);
        }
    }

    public class TGEPIsUniqueListSFunc : TGEPIsUniqueListFunc
    {
        protected override bool DoCheckUnique(IGEPListData AList)
        {
            bool LResult;
            int i;
            string LValue;
            // Uses a hashtable of strings already seen instead of sorting. The first string that
            // is already present makes the method return false at once, and reaching the end
            // returns true.
            BraletorHashtable LHashTable = new BraletorHashtable();
            LResult = false;
            for (i = 0; i < AList.Count; i++)
            {
                if (!AList.GetNullValues(i))
                {
                    LValue = AList.GetStringValues(i);
                    // A null lookup result means the string has not been seen yet.
                    if (LHashTable[LValue] == null)
                    {
                        LHashTable.Add(LValue, "true");
                    }
                    else
                    {
                        return LResult;
                    }
                }
            }

            LResult = true;
            return LResult;
        }   

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            return DoMatchParams(new byte[1] { (byte)TGEPDataType.dtStringList }, AParamCount, AParams);
        }
    }

    public class TGEPIsUniqueListBFunc : TGEPIsUniqueListFunc
    {
        protected override bool DoCheckUnique(IGEPListData AList)
        {
            bool LResult = true;
            int i, LCount;
            // Booleans have only two values, so LList needs at most two stored entries.
            bool[] LList = new bool[AList.Count];
            LCount = 0;
            for (i = 0; i < AList.Count; i++)
            {
                if (!AList.GetNullValues(i))
                {
                    LList[LCount] = AList.GetBooleanValues(i);
                    LCount++;
                    // A third non-null entry must repeat true or false, so the method returns
                    // false as soon as LCount passes 2, e.g. [true, false, true].
                    if (LCount > 2) return false;
                }
            }

            // Fewer than two non-null values are unique. Exactly two are unique only when one is
            // true and the other false.
            if (LCount != 2) return LResult;
            LResult = LList[0] != LList[1];
            return LResult;
        }   

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            return DoMatchParams(new byte[1] { (byte)TGEPDataType.dtBooleanList }, AParamCount, AParams);
        }
    }

    public class TGEPIsUniqueListDFunc : TGEPIsUniqueListFunc
    {
        protected override bool DoCheckUnique(IGEPListData AList)
        {
            bool LResult = true;
            int i, LCount;
            // The datetime variant reads values with GetFloatValues and uses the same sort and
            // SameValue neighbour scan as the float variant.
            double[] LFloats = new double[AList.Count];
            LCount = 0;
            for (i = 0; i < AList.Count; i++)
            {
                if (!AList.GetNullValues(i))
                {
                    LFloats[LCount] = AList.GetFloatValues(i);
                    LCount++;
                }
            }

            if (LCount < 2) return LResult;
            Array.Resize(ref LFloats, LCount);
            GrandSortUtils.QuickSort(ref LFloats, int.MaxValue, int.MaxValue);
            for (i = 1; i <= LFloats.GetUpperBound(0); i++)
            {
                if (GrandSysUtils.SameValue(LFloats[i], LFloats[i - 1]))
                {
                    LResult = false;
                    return LResult;
                }
            }

            return LResult;
        }   

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            return DoMatchParams(new byte[1] { (byte)TGEPDataType.dtDateTimeList }, AParamCount, AParams);
        }
    }

    // '删除列表项
    public abstract class TGEPRemoveListItemFunc : TGEPListCustomFunc
    {
        /// <summary>
        /// Writes into AResultData the source items that ARemoveData does not cover. ARemoveData
        /// may be a single value or a whole list, and subclasses tell the two apart with IsList.
        /// </summary>
        protected abstract void DoRemoveListItem(IGEPListData AResultData, IGEPListData ASourceList, IGEPData ARemoveData);
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            // The second parameter's data is passed as plain IGEPData, not cast, because it may be
            // either a scalar or a list.
            DoRemoveListItem((IGEPListData)AResult, (IGEPListData)AParams[0].Data, AParams[1].Data);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Exactly two arguments are required, and any other count reports no match.
            if (AParamCount != 2) return TGEPDataMatchType.dmtNone;
            byte[] LDataType = NeedDataTypes();
            // The first argument must match the list type at index 0 of NeedDataTypes, or the
            // method returns no match.
            TGEPDataMatchType LResult = DataTypeCenter.MatchDataType(AParams[0].DataType, LDataType[0]);
            if (LResult != TGEPDataMatchType.dmtNone)
            {
                // The second argument is tried first as the same list type and, only if that
                // fails, as the element type at index 1. The value returned is the second
                // argument's match, because LResult is overwritten.
                LResult = DataTypeCenter.MatchDataType(AParams[1].DataType, LDataType[0]);
                if (LResult == TGEPDataMatchType.dmtNone)
                {
                    LResult = DataTypeCenter.MatchDataType(AParams[1].DataType, LDataType[1]);
                }
            }

            return LResult;
        }   

        public override string Name
        {
            get { return "RemoveListItem"; }
        }

        /// <summary>
        /// Returns a two-entry array with the list type at index 0 and its element type at index 1,
        /// the layout MatchParam reads.
        /// </summary>
        protected abstract byte[] NeedDataTypes();
    }
    public class TGEPRemoveListItemBFunc : TGEPRemoveListItemFunc
    {
        protected override void DoRemoveListItem(IGEPListData AResultData, IGEPListData ASourceList, IGEPData ARemoveData)
        {
            int i;
            IGEPListData LRemoveData;
            bool LIsBoolean;
            bool LSrc;
            // A list removal value drops every source item that ValueExisted finds in it. A scalar
            // drops every item equal to it, e.g. [true, false, true] minus true gives [false].
            if (ARemoveData.IsList)
            {
                LRemoveData = (IGEPListData)ARemoveData;
                for (i = 0; i < ASourceList.Count; i++)
                {
                    LSrc = ASourceList.GetBooleanValues(i);
                    if (!LRemoveData.ValueExisted(LSrc))
                    {
                        AResultData.Add(LSrc);
                    }
                }
            }
            else
            {
                LIsBoolean = ARemoveData.AsBoolean;
                for (i = 0; i < ASourceList.Count; i++)
                {
                    LSrc = ASourceList.GetBooleanValues(i);
                    if (LSrc != LIsBoolean)
                    {
                        AResultData.Add(LSrc);
                    }
                }
            }
        }

        protected override byte[] NeedDataTypes()
        {
            byte[] LResult;
            // CopyDataType returns a new array each call, so a caller that changes the returned
            // types does not affect later calls.
            LResult = GEPListFunctions.CopyDataType(new byte[2] { (byte)TGEPDataType.dtBooleanList, (byte)TGEPDataType.dtBoolean });
            return LResult;
        }

        public override byte ResultDataType
        {
            get { return (byte)TGEPDataType.dtBooleanList; }
        }
    }
    public class TGEPRemoveListItemIFunc : TGEPRemoveListItemFunc
    {
        protected override void DoRemoveListItem(IGEPListData AResultData, IGEPListData ASourceList, IGEPData ARemoveData)
        {
            int i;
            IGEPListData LRemoveData;
            int v1, v2;
            BraletorHashtable LHashTable = new BraletorHashtable();
            // Removal values go into a hashtable first, so each source item needs only one lookup.
            // The guarded Add stores each repeated removal value once.
            if (ARemoveData.IsList)
            {
                LRemoveData = (IGEPListData)ARemoveData;
                for (i = 0; i < LRemoveData.Count; i++)
                {
                    v1 = LRemoveData.GetIntegerValues(i);
                    if (LHashTable[v1] == null)
                    {
                        LHashTable.Add(v1, "true");
                    }
                }

                // Source order and duplicates among kept items are preserved, e.g. [1, 2, 3, 2]
                // minus [2] gives [1, 3].
                for (i = 0; i < ASourceList.Count; i++)
                {
                    v1 = ASourceList.GetIntegerValues(i);
                    if (LHashTable[v1] == null)
                    {
                        AResultData.Add(v1);
                    }
                }
            }
            else
            {
                // A scalar removal value is compared directly with each item, e.g. [1, 2, 3, 2]
                // minus 2 also gives [1, 3].
                v2 = ARemoveData.AsInteger;
                for (i = 0; i < ASourceList.Count; i++)
                {
                    v1 = ASourceList.GetIntegerValues(i);
                    if (v1 != v2)
                    {
                        AResultData.Add(v1);
                    }
                }
            }
        }   

        protected override byte[] NeedDataTypes()
        {
            byte[] LResult;
            LResult = GEPListFunctions.CopyDataType(new byte[2] { (byte)TGEPDataType.dtIntegerList, (byte)TGEPDataType.dtInteger });
            return LResult;
        }
        public override byte ResultDataType
        {
            get { return (byte)TGEPDataType.dtIntegerList; }
        }
    }
    public class TGEPRemoveListItemFFunc : TGEPRemoveListItemFunc
    {
        protected override void DoRemoveListItem(IGEPListData AResultData, IGEPListData ASourceList, IGEPData ARemoveData)
        {
            int i;
            IGEPListData LRemoveData;
            double v1, v2;
            BraletorHashtable LHashTable = new BraletorHashtable();
            if (ARemoveData.IsList)
            {
                LRemoveData = (IGEPListData)ARemoveData;
                for (i = 0; i < LRemoveData.Count; i++)
                {
                    // Float keys are stored as their Convert.ToString text, so in the list case an
                    // item is removed when its string form matches. The source loop below must
                    // build its key the same way.
                    string key = Convert.ToString(LRemoveData.GetFloatValues(i));
                    if (LHashTable[key] == null)
                    {
                        LHashTable.Add(key, "true");
                    }
                }

                for (i = 0; i < ASourceList.Count; i++)
                {
                    v1 = ASourceList.GetFloatValues(i);
                    if (LHashTable[Convert.ToString(v1)] == null)
                    {
                        AResultData.Add(v1);
                    }
                }
            }
            else
            {
                // A scalar removal value is compared with GrandSysUtils.SameValue instead of by
                // string form.
                v2 = ARemoveData.AsFloat;
                for (i = 0; i < ASourceList.Count; i++)
                {
                    v1 = ASourceList.GetFloatValues(i);
                    if (!GrandSysUtils.SameValue(v1, v2))
                    {
                        AResultData.Add(v1);
                    }
                }
            }
        }   

        protected override byte[] NeedDataTypes()
        {
            byte[] LResult;
            LResult = GEPListFunctions.CopyDataType(new byte[2] { (byte)TGEPDataType.dtFloatList, (byte)TGEPDataType.dtFloat });
            return LResult;
        }

        public override byte ResultDataType
        {
            get
            {
                return (byte)TGEPDataType.dtFloatList;
            }
        }
    }
    /// <summary>
    /// Reuses the float variant's DoRemoveListItem unchanged and only swaps in the datetime list
    /// and element types for matching and for the result.
    /// </summary>
    public class TGEPRemoveListItemDFunc : TGEPRemoveListItemFFunc
    {
        protected override byte[] NeedDataTypes()
        {
            byte[] LResult;
            LResult = GEPListFunctions.CopyDataType(new byte[2] { (byte)TGEPDataType.dtDateTimeList, (byte)TGEPDataType.dtDateTime });
            return LResult;
        }

        public override byte ResultDataType
        {
            get { return (byte)TGEPDataType.dtDateTimeList; }
        }
    }

    public class TGEPRemoveListItemSFunc : TGEPRemoveListItemFunc
    {
        protected override void DoRemoveListItem(IGEPListData AResultData, IGEPListData ASourceList, IGEPData ARemoveData)
        {
            int i;
            IGEPListData LRemoveData;
            string v1, v2;
            BraletorHashtable LHashTable = new BraletorHashtable();
            // Same hashtable approach as the integer variant, with the strings themselves as keys.
            if (ARemoveData.IsList)
            {
                LRemoveData = (IGEPListData)ARemoveData;
                for (i = 0; i < LRemoveData.Count; i++)
                {
                    v1 = LRemoveData.GetStringValues(i);
                    if (LHashTable[v1] == null)
                    {
                        LHashTable.Add(v1, "true");
                    }
                }

                for (i = 0; i < ASourceList.Count; i++)
                {
                    v1 = ASourceList.GetStringValues(i);
                    if (LHashTable[v1] == null)
                    {
                        AResultData.Add(v1);
                    }
                }
            }
            else
            {
                v2 = ARemoveData.AsString;
                for (i = 0; i < ASourceList.Count; i++)
                {
                    v1 = ASourceList.GetStringValues(i);
                    // C# string != compares by content, ordinally, so the comparison is
                    // case-sensitive.
                    if (v1 != v2)
                    {
                        AResultData.Add(v1);
                    }
                }
            }
        }   

        protected override byte[] NeedDataTypes()
        {
            byte[] LResult;
            LResult = GEPListFunctions.CopyDataType(new byte[2] { (byte)TGEPDataType.dtStringList, (byte)TGEPDataType.dtString });
            return LResult;
        }

        public override byte ResultDataType
        {
            get
            {
                return (byte)TGEPDataType.dtStringList;
            }
        }
    }

    // '去除重复项
    public abstract class TGEPDistinctListFunc : TGEPListCustomFunc
    {
        /// <summary>
        /// Supplies both the accepted list type and ResultDataType.
        /// </summary>
        protected abstract byte ParamDataType();
        /// <summary>
        /// Only clears the target. Every override calls it first, so the result starts empty before
        /// distinct values are appended.
        /// </summary>
        protected virtual void DoDistinct(IGEPListData ASourceList, IGEPListData ATargetList, bool AIgnoreNull)
        {
            ATargetList.Clear();
        }
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            bool LIngoreNull;
            // With a second argument, its boolean decides whether nulls are dropped. With a single
            // argument, nulls are dropped by default.
            if (AParamCount == 2)
            {
                LIngoreNull = AParams[1].Data.AsBoolean;
            }
            else
            {
                LIngoreNull = true;
            }

            DoDistinct((IGEPListData)AParams[0].Data, (IGEPListData)AResult, LIngoreNull);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // One argument needs just the list, two need the list and a boolean, and any other
            // count reports no match.
            if (AParamCount == 1)
                return DoMatchParams(new byte[1] { ParamDataType() }, AParamCount, AParams);
            else if (AParamCount == 2)
                return DoMatchParams(new byte[2] { ParamDataType(), (byte)TGEPDataType.dtBoolean }, AParamCount, AParams);
            else
                return TGEPDataMatchType.dmtNone;
        }   

        public override string Name
        {
            get { return "Distinct"; }
        }   

        public override byte ResultDataType
        {
            get { return ParamDataType(); }
        }
    }

    public class TGEPDistinctListBFunc : TGEPDistinctListFunc
    {
        /// <summary>
        /// Keeps the first occurrence of true, false and null in source order, e.g. [true, null,
        /// false, true] with nulls kept gives [true, null, false].
        /// </summary>
        protected override void DoDistinct(IGEPListData ASourceList, IGEPListData ATargetList, bool AIgnoreNull)
        {
            base.DoDistinct(ASourceList, ATargetList, AIgnoreNull);
            bool LTrueExisted = false;
            bool LFalseExisted = false;
            // LNullExisted starts equal to AIgnoreNull, so ignored nulls count as already seen,
            // and the early exits below then only wait for true and false.
            bool LNullExisted = AIgnoreNull;
            bool LValue;
            int i;
            for (i = 0; i < ASourceList.Count; i++)
            {
                LValue = ASourceList.GetNullValues(i);
                if (AIgnoreNull && LValue)
                    continue;
                if (LValue)
                {
                    if (LNullExisted)
                        continue;
                    LNullExisted = true;
                    ATargetList.Add(null);
                    // Once true, false and null have all been emitted, no new value can appear, so
                    // the loop stops without reading the rest of the list.
                    if (LFalseExisted && LTrueExisted)
                        return;
                    continue;
                }

                LValue = ASourceList.GetBooleanValues(i);
                if (LValue)
                {
                    if (!LTrueExisted)
                    {
                        LTrueExisted = true;
                        ATargetList.Add(true);
                        if (LFalseExisted && LNullExisted)
                            return;
                    }
                    continue;
                }
                if (!LFalseExisted)
                {
                    LFalseExisted = true;
                    ATargetList.Add(false);
                    if (LTrueExisted && LNullExisted)
                        return;
                }
            }
        }
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtBooleanList;
        }
    }

    public class TGEPDistinctListFFunc : TGEPDistinctListFunc
    {
        protected override void DoDistinct(IGEPListData ASourceList, IGEPListData ATargetList, bool AIgnoreNull)
        {
            base.DoDistinct(ASourceList, ATargetList, AIgnoreNull);
            // A hashtable keyed by the Convert.ToString text of each value records what has been
            // emitted, so values with the same string form count as one and the first occurrence
            // keeps its place. Example: [1.5, null, 1.5, 2] with nulls kept gives [1.5, null, 2].
            BraletorHashtable LExisted = new BraletorHashtable();
            bool LValue;
            bool LFound;
            int i;
            double v1;
            const string LNullChecker = "";
            for (i = 0; i < ASourceList.Count; i++)
            {
                LValue = ASourceList.GetNullValues(i);
                if (AIgnoreNull && LValue)
                    continue;
                if (LValue)
                {
                    // v1 is not read on the null path; this assignment only gives it a value.
                    v1 = 0;
                    // Nulls are tracked under the constant LNullChecker key, so at most one null
                    // is emitted.
                    LFound = LExisted[LNullChecker] != null;
                }
                else
                {
                    v1 = ASourceList.GetFloatValues(i);
                    LFound = LExisted[Convert.ToString(v1)] != null;
                }

                if (!LFound)
                {
                    if (LValue)
                    {
                        LExisted.Add(LNullChecker, "true");
                        ATargetList.Add(null);
                    }
                    else
                    {
                        LExisted.Add(Convert.ToString(v1), "true");
                        ATargetList.Add(v1);
                    }
                }
            }
        }
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtFloatList;
        }
    }

    /// <summary>
    /// Reuses the float variant's DoDistinct and changes only the accepted and returned list type.
    /// </summary>
    public class TGEPDistinctListDFunc : TGEPDistinctListFFunc
    {
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtDateTimeList;
        }
    }
    public class TGEPDistinctListIFunc : TGEPDistinctListFunc
    {
        protected override void DoDistinct(IGEPListData ASourceList, IGEPListData ATargetList, bool AIgnoreNull)
        {
            base.DoDistinct(ASourceList, ATargetList, AIgnoreNull);
            // Same scheme as the float variant, with keys taken from int.ToString, e.g. [3, 3,
            // null, 1] with nulls ignored gives [3, 1].
            BraletorHashtable LExisted = new BraletorHashtable();
            bool LValue;
            bool LFound;
            int i;
            int v1;
            const string LNullChecker = "";
            for (i = 0; i < ASourceList.Count; i++)
            {
                LValue = ASourceList.GetNullValues(i);
                if (AIgnoreNull && LValue)
                    continue;
                if (LValue)
                {
                    v1 = 0;
                    LFound = LExisted[LNullChecker] != null;
                }
                else
                {
                    v1 = ASourceList.GetIntegerValues(i);
                    LFound = LExisted[v1.ToString()] != null;
                }

                if (!LFound)
                {
                    if (LValue)
                    {
                        LExisted.Add(LNullChecker, "true");
                        ATargetList.Add(null);
                    }
                    else
                    {
                        LExisted.Add(v1.ToString(), "true");
                        ATargetList.Add(v1);
                    }
                }
            }
        }
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtIntegerList;
        }
    }

    public class TGEPDistinctListSFunc : TGEPDistinctListFunc
    {
        protected override void DoDistinct(IGEPListData ASourceList, IGEPListData ATargetList, bool AIgnoreNull)
        {
            base.DoDistinct(ASourceList, ATargetList, AIgnoreNull);
            BraletorHashtable LExisted = new BraletorHashtable();
            bool LValue;
            bool LFound;
            int i;
            string v1;
            const string LNullChecker = "";
            for (i = 0; i < ASourceList.Count; i++)
            {
                LValue = ASourceList.GetNullValues(i);
                if (AIgnoreNull && LValue)
                    continue;
                // A kept null entry is emitted once, as the empty string rather than as a null
                // entry.
                if (LValue)
                {
                    v1 = "";
                    LFound = LExisted[LNullChecker] != null;
                }
                else
                {
                    v1 = ASourceList.GetStringValues(i);
                    LFound = LExisted[v1] != null;
                }

                if (!LFound)
                {
                    if (LValue)
                    {
                        LExisted.Add(LNullChecker, "true");
                        ATargetList.Add("");
                    }
                    else
                    {
                        LExisted.Add(v1, "true");
                        ATargetList.Add(v1);
                    }
                }
            }
        }
        protected override byte ParamDataType()
        {
            return (byte)TGEPDataType.dtStringList;
        }
    }

    public class GEPListFunctions
    {
        /// <summary>
        /// Shared text constants; SInvalidListIndex is a format string with one {0} placeholder.
        /// </summary>
        public const string SListOperatorCatalog = "列表运算符";
        public const string SListFuncCatalog = "列表函数";
        public const string SInvalidListIndex = "列表下标值[{0}]非法";

        /// <summary>
        /// Copies element by element from the lower to the upper bound, so the result is a new
        /// array with the same bytes as ASource.
        /// </summary>
        public static byte[] CopyDataType(byte[] ASource)
        {
            byte[] LResult = new byte[ASource.Length];
            for (int i = ASource.GetLowerBound(0); i <= ASource.GetUpperBound(0); i++)
            {
                LResult[i] = ASource[i];
            }

            return LResult;
        }

        /// <summary>
        /// Registers one factory per class with TGEPFunctionFactoryCenter. Several classes share a
        /// Name, such as the five SortList variants, and differ only in the argument types their
        /// MatchParam accepts.
        /// </summary>
        public static void RegisterTypes()
        {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPListIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPListFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPListSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPListBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPListDFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubListIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubListFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubListSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubListBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubListDFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSortListIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSortListFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSortListSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSortListBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSortListDFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDistinctListIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDistinctListFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDistinctListSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDistinctListBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDistinctListDFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetListItemIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetListItemFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetListItemSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetListItemBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetListItemDFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAbsListIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAbsListFFunc>());

            // The To operator is registered through the same generic factory as the list
            // functions.
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPToOperator>());

            // The five IsUnique variants, each accepting one list type.
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsUniqueListIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsUniqueListFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsUniqueListSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsUniqueListBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsUniqueListDFunc>());

            // RemoveListItemD is registered separately even though it derives from
            // RemoveListItemF, so both the float and the datetime types are available.
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRemoveListItemIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRemoveListItemFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRemoveListItemSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRemoveListItemBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRemoveListItemDFunc>());
        }
    }
}
