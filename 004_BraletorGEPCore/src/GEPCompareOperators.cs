/*
 * Implements the comparison operators >, >=, <, <=, In, Is and Like, plus a not-equal variant for
 * operands with no data type. Each operator has an abstract base that fixes its Name, and one
 * concrete subclass per operand type. Each concrete class answers MatchParam by passing the left
 * and right data types it expects to DoMatchParams. It then computes a boolean into AResult in
 * DoExecute, after first running the inherited DoExecute. The >= and <= bases build their result
 * from a strict test and an equality test supplied by subclasses, under their own null rules.
 * RegisterTypes hands a factory for every class here, and for the equal and not-equal families, to
 * TGEPFunctionFactoryCenter.
 */
using System;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// Not-equal variant for operands that have no data type; its MatchParam checks dtNone directly
    /// instead of calling DoMatchParams.
    /// </summary>
    public class TGEPNotEqualNOperator : TGEPNotEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
        }

        /// <summary>
        /// Returns dmtExact when either side is dtNone and dmtNone otherwise, so a dtNone node
        /// paired with an integer node matches, while two integer nodes do not match this class.
        /// </summary>
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            if (ALeftParam.DataType == (byte)TGEPDataType.dtNone || ARightParam.DataType == (byte)TGEPDataType.dtNone)
            {
                return TGEPDataMatchType.dmtExact;
            }
            else
            {
                return TGEPDataMatchType.dmtNone;
            }
        }
    }

    /// <summary>
    /// Base for the strict greater-than family; it only supplies the operator Name, and each
    /// subclass writes its own DoExecute and MatchParam.
    /// </summary>
    public abstract class TGEPGreaterThanOperator : TGEPCustomCompareOperator
    {
        protected TGEPGreaterThanOperator()
        {

        }

        public override string Name
        {
            get
            {
                return ">";
            }
        }
    }

    public class TGEPGreaterThanIOperator : TGEPGreaterThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Every DoExecute in this file calls the inherited DoExecute first and only then
            // overwrites AResult.AsBoolean with its comparison.
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Plain int comparison of the AsInteger values: 7 > 3 gives true and 3 > 3 gives
            // false.
            AResult.AsBoolean = ALeftParam.AsInteger > ARightParam.AsInteger;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Declares integer on both sides; DoMatchParams decides how well the actual nodes fit
            // that pair of types.
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtInteger, (byte)TGEPDataType.dtInteger, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPGreaterThanFOperator : TGEPGreaterThanOperator
    {

        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Float greater-than calls GrandStrUtils.CompareValue with an explicit 0d third
            // argument. The other float and date comparisons call GrandSysUtils.CompareValue with
            // two arguments. A positive result means the left value is the larger.
            AResult.AsBoolean = GrandStrUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat, 0d) > 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtFloat, (byte)TGEPDataType.dtFloat, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPGreaterThanDOperator : TGEPGreaterThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Date-times are compared as their AsFloat doubles, the same number that AsVariant
            // turns into a DateTime with DateTime.FromOADate. A stored 2.5 is therefore greater
            // than 2.25.
            AResult.AsBoolean = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) > 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Both operands must be declared dtDateTime, even though the comparison reads them
            // through AsFloat.
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtDateTime, (byte)TGEPDataType.dtDateTime, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPGreaterThanSOperator : TGEPGreaterThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // string.Compare without options uses the current culture and is case-sensitive, and
            // it orders a null string before any non-null string. A positive result means the left
            // string sorts after the right.
            AResult.AsBoolean = string.Compare(ALeftParam.AsString, ARightParam.AsString) > 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtString, (byte)TGEPDataType.dtString, ALeftParam, ARightParam);
            return result;
        }
    }



    /// <summary>
    /// Base for &gt;= that combines two subclass hooks: a strict greater-than test and an equality
    /// test. Only the order and the null rules live here.
    /// </summary>
    public abstract class TGEPGreaterEqualOperator : TGEPCustomCompareOperator
    {
        protected TGEPGreaterEqualOperator()
        {

        }

        protected abstract bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam);

        protected abstract bool DoExecuteGreaterThan(IGEPNode ALeftParam, IGEPNode ARightParam);

        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // The strict test comes first and returns true without looking at nulls. Otherwise
            // null >= null is true, a single null on either side gives false, and only two
            // non-null operands reach the equality hook. Example: 5 >= 5 fails the strict test,
            // neither side is null, so DoExecuteEqual decides and returns true.
            if (DoExecuteGreaterThan(ALeftParam, ARightParam))
            {
                AResult.AsBoolean = true;
            }
            else if (ALeftParam.IsNull)
            {
                // Left null: the result is true only when the right side is null as well.
                AResult.AsBoolean = ARightParam.IsNull;
            }
            else if (ARightParam.IsNull)
            {
                // Right null with a non-null left that was not strictly greater gives false.
                AResult.AsBoolean = false;
            }
            else
            {
                AResult.AsBoolean = DoExecuteEqual(ALeftParam, ARightParam);
            }
        }

        public override string Name
        {
            get
            {
                return ">=";
            }
        }
    }

    public class TGEPGreaterEqualIOperator : TGEPGreaterEqualOperator
    {

        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Integer equality and the strict test below both read AsInteger, so the two hooks
            // agree on the same pair of values.
            bool result = ALeftParam.AsInteger == ARightParam.AsInteger;
            return result;
        }

        protected override bool DoExecuteGreaterThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            bool result = ALeftParam.AsInteger > ARightParam.AsInteger;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtInteger, (byte)TGEPDataType.dtInteger, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPGreaterEqualFOperator : TGEPGreaterEqualOperator
    {
        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Float equality is an IsZero test on the difference rather than ==, while the strict
            // test uses CompareValue. For 1.5 and 1.5 the difference is 0, so IsZero holds.
            bool result = GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat);
            return result;
        }

        protected override bool DoExecuteGreaterThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // A positive CompareValue means the left float is larger, which makes >= true before
            // any null or equality check.
            bool result = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) > 0;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtFloat, (byte)TGEPDataType.dtFloat, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPGreaterEqualDOperator : TGEPGreaterEqualOperator
    {

        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Date-time equality reuses the float difference test on the AsFloat doubles.
            bool result = GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat);
            return result;
        }

        protected override bool DoExecuteGreaterThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Date-time strict test on the AsFloat doubles: 2.5 against 2.25 gives a positive
            // result.
            bool result = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) > 0;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtDateTime, (byte)TGEPDataType.dtDateTime, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPGreaterEqualSOperator : TGEPGreaterEqualOperator
    {
        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Equality uses string ==, which is ordinal and treats two null strings as equal. The
            // strict test below uses culture-sensitive string.Compare.
            bool result = ALeftParam.AsString == ARightParam.AsString;
            return result;
        }

        protected override bool DoExecuteGreaterThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            bool result = string.Compare(ALeftParam.AsString, ARightParam.AsString) > 0;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtString, (byte)TGEPDataType.dtString, ALeftParam, ARightParam);
            return result;
        }
    }

    /// <summary>
    /// Base for the strict less-than family; it only supplies the Name, and each subclass writes
    /// DoExecute and MatchParam.
    /// </summary>
    public abstract class TGEPLessThanOperator : TGEPCustomCompareOperator
    {
        protected TGEPLessThanOperator()
        {

        }

        public override string Name
        {
            get
            {
                return "<";
            }
        }
    }

    public class TGEPLessThanIOperator : TGEPLessThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Mirror of the integer greater-than: 2 < 3 gives true and 3 < 3 gives false.
            AResult.AsBoolean = ALeftParam.AsInteger < ARightParam.AsInteger;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtInteger, (byte)TGEPDataType.dtInteger, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPLessThanFOperator : TGEPLessThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // A negative CompareValue result means the left float is the smaller.
            AResult.AsBoolean = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) < 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtFloat, (byte)TGEPDataType.dtFloat, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPLessThanDOperator : TGEPLessThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Date-times compare as their AsFloat doubles, so 2.25 < 2.5 is true.
            AResult.AsBoolean = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) < 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtDateTime, (byte)TGEPDataType.dtDateTime, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPLessThanSOperator : TGEPLessThanOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Culture-sensitive, case-sensitive ordering as in the greater-than string class; a
            // negative result means the left string sorts first.
            AResult.AsBoolean = string.Compare(ALeftParam.AsString, ARightParam.AsString) < 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtString, (byte)TGEPDataType.dtString, ALeftParam, ARightParam);
            return result;
        }
    }

    /// <summary>
    /// Base for &lt;= with the same shape as the &gt;= base, using a strict less-than hook in place
    /// of greater-than.
    /// </summary>
    public abstract class TGEPLessEqualOperator : TGEPCustomCompareOperator
    {
        protected TGEPLessEqualOperator()
        {

        }

        protected abstract bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam);

        protected abstract bool DoExecuteLessThan(IGEPNode ALeftParam, IGEPNode ARightParam);

        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Strict less-than wins first. After that, null <= null is true, a single null gives
            // false, and two non-null operands fall to DoExecuteEqual. Example: 3 <= 4 is true at
            // the first test, while 4 <= 4 reaches the equality hook.
            if (DoExecuteLessThan(ALeftParam, ARightParam))
            {
                AResult.AsBoolean = true;
            }
            else if (ALeftParam.IsNull)
            {
                AResult.AsBoolean = ARightParam.IsNull;
            }
            else if (ARightParam.IsNull)
            {
                AResult.AsBoolean = false;
            }
            else
            {
                AResult.AsBoolean = DoExecuteEqual(ALeftParam, ARightParam);
            }
        }

        public override string Name
        {
            get
            {
                return "<=";
            }
        }
    }

    public class TGEPLessEqualIOperator : TGEPLessEqualOperator
    {
        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Integer equality on AsInteger, consistent with the strict test below.
            bool result = ALeftParam.AsInteger == ARightParam.AsInteger;
            return result;
        }

        protected override bool DoExecuteLessThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            bool result = ALeftParam.AsInteger < ARightParam.AsInteger;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtInteger, (byte)TGEPDataType.dtInteger, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPLessEqualFOperator : TGEPLessEqualOperator
    {
        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Float equality as an IsZero test on the difference, as in the >= float class.
            bool result = GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat);
            return result;
        }

        protected override bool DoExecuteLessThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            bool result = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) < 0;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtFloat, (byte)TGEPDataType.dtFloat, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPLessEqualDOperator : TGEPLessEqualOperator
    {
        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Date-time equality on the AsFloat doubles, the same difference test as for floats.
            bool result = GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat);
            return result;
        }

        protected override bool DoExecuteLessThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            bool result = GrandSysUtils.CompareValue(ALeftParam.AsFloat, ARightParam.AsFloat) < 0;
            return result;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtDateTime, (byte)TGEPDataType.dtDateTime, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPLessEqualSOperator : TGEPLessEqualOperator
    {
        protected override bool DoExecuteEqual(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Ordinal == equality next to culture-sensitive string.Compare for the strict test, as
            // in the >= string class.
            bool result = ALeftParam.AsString == ARightParam.AsString;
            return result;
        }

        protected override bool DoExecuteLessThan(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            return string.Compare(ALeftParam.AsString, ARightParam.AsString) < 0;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtString, (byte)TGEPDataType.dtString, ALeftParam, ARightParam);
            return result;
        }
    }

    /// <summary>
    /// Membership test that looks up the left operand in the list carried by the right operand's
    /// Data. Subclasses only choose the scalar type and its matching list type.
    /// </summary>
    public abstract class TGEPInOperator : TGEPCustomCompareOperator
    {
        protected TGEPInOperator()
        {

        }

        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Left null: the result is whether the list holds a null entry, so null In a list
            // without a null is false.
            if (ALeftParam.IsNull)
            {
                // Casting Data to IGEPListData throws InvalidCastException if the right node does
                // not carry a list. Each subclass's MatchParam asks for a list type on the right.
                AResult.AsBoolean = (((IGEPListData)(ARightParam.Data)).ValueExisted(((Object)(null))));
            }
            else if (ARightParam.IsNull)
            {
                // Reached only with a non-null left value: with no list on the right, membership
                // is false.
                AResult.AsBoolean = false;
            }
            else
            {
                IGEPListData temp = ((IGEPListData)(ARightParam.Data));
                // Sorted is switched on for the list returned by Data before the lookup. The left
                // value is then searched for in its AsVariant form.
                temp.Sorted = true;
                AResult.AsBoolean = (temp.ValueExisted(ALeftParam.AsVariant));
            }
        }

        public override string Name
        {
            get
            {
                return "In";
            }
        }

        /// <summary>
        /// Reports false for In; the null cases are settled by the branches in DoExecute.
        /// </summary>
        protected override bool CheckAnsiNulls
        {
            get
            {
                return false;
            }
        }
    }

    public class TGEPInBOperator : TGEPInOperator
    {
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Left must be boolean and right a boolean list; each of the other In classes pairs
            // its scalar type with the list of that type in the same way.
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtBoolean, (byte)TGEPDataType.dtBooleanList, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPInDOperator : TGEPInOperator
    {
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtDateTime, (byte)TGEPDataType.dtDateTimeList, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPInFOperator : TGEPInOperator
    {
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtFloat, (byte)TGEPDataType.dtFloatList, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPInIOperator : TGEPInOperator
    {
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtInteger, (byte)TGEPDataType.dtIntegerList, ALeftParam, ARightParam);
            return result;
        }
    }

    public class TGEPInSOperator : TGEPInOperator
    {
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtString, (byte)TGEPDataType.dtStringList, ALeftParam, ARightParam);
            return result;
        }
    }

    /// <summary>
    /// Null test in which the right operand only selects between is-null and is-not-null; its value
    /// is never read.
    /// </summary>
    public class TGEPIsOperator : TGEPCustomCompareOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // A right operand of type dtNone means is-null. Any other right operand means
            // is-not-null, and MatchParam admits only a NOT node there.
            if (ARightParam.DataType == (byte)TGEPDataType.dtNone)
            {
                // is null
                AResult.AsBoolean = ALeftParam.IsNull;
            }
            else
            {
                // is not null
                AResult.AsBoolean = (ALeftParam.IsNull == false);
            }
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Exact match when the right node is dtNone, or when its token is NOT in any letter
            // case and that node's right child is dtNone; anything else gives dmtNone. Example: a
            // right node with token Not and a dtNone right child gives dmtExact.
            if (ARightParam.DataType == (byte)TGEPDataType.dtNone || (ARightParam.Token.ToLower().Equals("NOT".ToLower()) && ARightParam.RightChild.DataType == (byte)TGEPDataType.dtNone))
            {
                return TGEPDataMatchType.dmtExact;
            }
            else
            {
                return TGEPDataMatchType.dmtNone;
            }
        }

        public override string Name
        {
            get
            {
                return "Is";
            }
        }

        /// <summary>
        /// Reports false, as for In; DoExecute reads IsNull directly.
        /// </summary>
        protected override bool CheckAnsiNulls
        {
            get
            {
                return false;
            }
        }
    }

    public class TGEPLikeOperator : TGEPCustomCompareOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // The right operand's string goes to TGEPMask.Matches first and the left operand's
            // string second.
            AResult.AsBoolean = TGEPMask.Matches(ARightParam.AsString, ALeftParam.AsString);
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Like accepts only string operands on both sides.
            TGEPDataMatchType result = DoMatchParams((byte)TGEPDataType.dtString, (byte)TGEPDataType.dtString, ALeftParam, ARightParam);
            return result;
        }

        public override string Name
        {
            get
            {
                return "Like";
            }
        }
    }

    public class EGEPMaskException : Exception
    {
    }

    public class GEPCompareOperators
    {
        public const int conMaxCards = 30;

        public const string SCompareOperatorCatalog = "比较运算符";
        /// <summary>
        /// Registers one generic factory per operator class, grouped by operator and covering the
        /// equal and not-equal families as well as the classes in this file. Equal and not-equal
        /// each get boolean and no-type variants. &gt;, &gt;=, &lt; and &lt;= get only date-time,
        /// string, integer and float. In gets a boolean variant but no no-type one.
        /// </summary>
        public static void RegisterTypes()
        {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEqualDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEqualBOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEqualSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEqualIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEqualFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEqualNOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotEqualDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotEqualBOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotEqualSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotEqualIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotEqualFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotEqualNOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterThanDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterThanSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterThanIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterThanFOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterEqualDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterEqualSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterEqualIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGreaterEqualFOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessThanDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessThanSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessThanIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessThanFOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessEqualDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessEqualSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessEqualIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLessEqualFOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPInDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPInBOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPInSOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPInIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPInFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLikeOperator>());
        }
    }
}
