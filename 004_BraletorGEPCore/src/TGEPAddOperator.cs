/*
 * Implements binary addition under the symbol + with priority 30, in three concrete forms that
 * differ by accepted operand type codes and result type code. Execute in TGEPCustomBinaryOperator
 * evaluates both operands and filters invalid and null input; only then does DoExecute here
 * compute the sum. The two simpler forms delegate matching to DoMatchParams. The form that reports
 * code 14 checks its operands by hand instead: the left must match 14 exactly, while the right
 * need only match 11 in some way.
 */
using Braletor.Common;

namespace Braletor.GEP.Core
{
    // 加运算
    public abstract class TGEPAddOperator : TGEPArithmeticBinaryOperator
    {
        public override string Name
        {
            get { return "+"; }
        }

        /// <summary>
        /// Same priority value as subtraction. Multiply, divide and mod use 50.
        /// </summary>
        public override byte Priority
        {
            get { return 30; }
        }
    }

    // 整数加运算
    public class TGEPAddIOperator : TGEPAddOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Integer sum: 2 + 3 gives 5.
            AResult.AsInteger = ALeftParam.AsInteger + ARightParam.AsInteger;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(10, 10, ALeftParam, ARightParam);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 10; }
        }
    }
    // 浮点数加运算
    public class TGEPAddFOperator : TGEPAddOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Float sum through the float view of both operands: 1.5 + 2.25 gives 3.75.
            AResult.AsFloat = ALeftParam.AsFloat + ARightParam.AsFloat;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(11, 11, ALeftParam, ARightParam);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 11; }
        }
    }

    // 双精浮点数加运算
    public class TGEPAddDOperator : TGEPAddOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // The result type code is 14, but the sum is written through the float view, the same
            // as in TGEPAddFOperator.
            AResult.AsFloat = ALeftParam.AsFloat + ARightParam.AsFloat;
        }

        /// <summary>
        /// Returns only dmtExact or dmtNone, never dmtAssign. A left side that matches 14 only by
        /// assignment is rejected. A right side that merely assigns to 11 still yields dmtExact.
        /// </summary>
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
            if (DataTypeCenter.MatchDataType(ALeftParam.DataType, 14) != TGEPDataMatchType.dmtExact)
                return result;
            if (DataTypeCenter.MatchDataType(ARightParam.DataType, 11) == TGEPDataMatchType.dmtNone)
                return result;
            result = TGEPDataMatchType.dmtExact;
            return result;
        }

        public override byte ResultDataType
        {
            get { return 14; }
        }
    }
}
