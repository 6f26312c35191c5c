/*
 * Implements <> for type codes 10, 11, 12, 13 and 14. The abstract base handles nulls, and each
 * DoCompare holds only the plain value test. These DoCompare methods carry no null checks. That is
 * because every case with a null operand is settled before they run: Execute returns a null result
 * under CheckAnsiNulls, and the base answers directly otherwise.
 */
using System;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    // 不等于运算
    public abstract class TGEPNotEqualOperator : TGEPCustomCompareOperator
    {
        protected abstract void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult);

        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // With CheckAnsiNulls on, both operands are non-null here, since Execute stops on a
            // null.
            if (CheckAnsiNulls)
                DoCompare(ALeftParam, ARightParam, AResult);
            else
                if (ALeftParam.IsNull)
                    AResult.AsBoolean = !ARightParam.IsNull;
                else
                    if (ARightParam.IsNull)
                        AResult.AsBoolean = true;
                    else
                        DoCompare(ALeftParam, ARightParam, AResult);
        }

        public override string Name
        {
            get { return "<>"; }
        }
    }

    // 整数不等于运算
    public class TGEPNotEqualIOperator : TGEPNotEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Integer inequality: 3 <> 4 gives true, and 4 <> 4 gives false.
            AResult.AsBoolean = !(ALeftParam.AsInteger == ARightParam.AsInteger);
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(10, 10, ALeftParam, ARightParam);
            return result;
        }
    }

    // 浮点数不等于运算
    public class TGEPNotEqualFOperator : TGEPNotEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Unequal when IsZero rejects the difference, mirroring the float equality test.
            AResult.AsBoolean = !(GrandSysUtils.IsZero((ALeftParam.AsFloat - ARightParam.AsFloat)));
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(11, 11, ALeftParam, ARightParam);
            return result;
        }
    }

    // 字符串不等于
    public class TGEPNotEqualSOperator : TGEPNotEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Case-insensitive comparison, so "abc" <> "ABC" gives false.
            AResult.AsBoolean = (String.Compare(ALeftParam.AsString, ARightParam.AsString, true) != 0);
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(12, 12, ALeftParam, ARightParam);
            return result;
        }
    }

    // 布尔不等于
    public class TGEPNotEqualBOperator : TGEPNotEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Compares only the boolean views: true <> false gives true.
            AResult.AsBoolean = !(ALeftParam.AsBoolean == ARightParam.AsBoolean);
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(13, 13, ALeftParam, ARightParam);
            return result;
        }
    }

    // 双精浮点数不等于运算
    public class TGEPNotEqualDOperator : TGEPNotEqualOperator
    {
        protected override void DoCompare(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // Same test as the float form, but selected for operands matching type code 14.
            AResult.AsBoolean = !(GrandSysUtils.IsZero(ALeftParam.AsFloat - ARightParam.AsFloat));
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(14, 14, ALeftParam, ARightParam);
            return result;
        }
    }
}
