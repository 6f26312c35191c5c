/*
 * Implements = for type codes 10, 11, 12, 13 and 14, plus a form that only tests nulls. The
 * abstract base holds the null policy, and each subclass supplies the value test in DoCompare.
 * String equality ignores case. The codes 11 and 14 forms compare floats by passing their
 * difference to IsZero. The form keyed on type code 1 matches whenever either side has that code.
 */
using System;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    // 等于运算
    public abstract class TGEPEqualOperator : TGEPCustomCompareOperator
    {
        protected abstract void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult);

        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // With CheckAnsiNulls on, Execute has already returned a null result if either side
            // was null. So on this path DoCompare sees only non-null operands.
            if (CheckAnsiNulls)
                DoCompare(ALeftParam, ARightParam, AResult);
            else
            {
                // With CheckAnsiNulls off, null is treated as a comparable value. Null against
                // null is true, and null against a non-null value is false.
                if (ALeftParam.IsNull)
                {
                    // A left null against a right operand of code 11, 17 or 10 whose float value
                    // tests as zero goes to DoCompare. For TGEPEqualIOperator with a non-null
                    // right 0, DoCompare's own null checks then give false.
                    if ((ARightParam.DataType == 11) || (ARightParam.DataType == 17) || (ARightParam.DataType == 10))
                    {
                        if (GrandSysUtils.IsZero(ARightParam.AsFloat))
                            DoCompare(ALeftParam, ARightParam, AResult);
                        else
                            AResult.AsBoolean = ARightParam.IsNull;
                    }
                    else
                        AResult.AsBoolean = ARightParam.IsNull;
                }
                else
                    if (ARightParam.IsNull)
                        AResult.AsBoolean = false;
                    else
                        DoCompare(ALeftParam, ARightParam, AResult);
            }
        }

        public override string Name
        {
            get { return "="; }
        }
    }

    // 整数等于运算
    public class TGEPEqualIOperator : TGEPEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Null-aware: both null is true, exactly one null is false, and otherwise the integer
            // values are compared.
            AResult.AsBoolean = ((ALeftParam.IsNull && ARightParam.IsNull) || ((!ALeftParam.IsNull) && (!ARightParam.IsNull) && (ALeftParam.AsInteger == ARightParam.AsInteger)));
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(10, 10, ALeftParam, ARightParam);
            return result;
        }
    }

    // 浮点数等于运算
    public class TGEPEqualFOperator : TGEPEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Values are equal when GrandSysUtils.IsZero accepts their difference, not by exact
            // ==.
            AResult.AsBoolean = ((ALeftParam.IsNull && ARightParam.IsNull) || (!ALeftParam.IsNull && !ARightParam.IsNull && GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat)));
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(11, 11, ALeftParam, ARightParam);
            return result;
        }
    }

    // 字符串等于
    public class TGEPEqualSOperator : TGEPEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // String.Compare with ignoreCase true, so "ABC" = "abc" gives true.
            AResult.AsBoolean = ((ALeftParam.IsNull && ARightParam.IsNull) || (!ALeftParam.IsNull && !ARightParam.IsNull && String.Compare(ALeftParam.AsString, ARightParam.AsString, true) == 0));
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(12, 12, ALeftParam, ARightParam);
            return result;
        }
    }

    // 布尔运算
    public class TGEPEqualBOperator : TGEPEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Compares only the boolean views, with no null checks of its own, unlike the other
            // DoCompare methods here.
            AResult.AsBoolean = ALeftParam.AsBoolean == ARightParam.AsBoolean;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(13, 13, ALeftParam, ARightParam);
            return result;
        }
    }

    // 双精浮点数等于运算
    public class TGEPEqualDOperator : TGEPEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Same test as the float form, but selected for operands matching type code 14.
            AResult.AsBoolean = ((ALeftParam.IsNull && ARightParam.IsNull) || (!ALeftParam.IsNull && !ARightParam.IsNull && GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat)));
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(14, 14, ALeftParam, ARightParam);
            return result;
        }
    }

    // 空值是否相等运算
    public class TGEPEqualNOperator : TGEPEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // When the left side is null, the result is whether the right side is null too.
            if (ALeftParam.IsNull)
                AResult.AsBoolean = ARightParam.IsNull;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result;
            // Exact whenever either side has type code 1, whatever the other side's type. All
            // other pairs are rejected.
            if (ALeftParam.DataType == 1 || ARightParam.DataType == 1)
                result = TGEPDataMatchType.dmtExact;
            else
                result = TGEPDataMatchType.dmtNone;
            return result;
        }
    }
}
