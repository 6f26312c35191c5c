/*
 * Implements binary - with priority 30 in four forms, chosen by what MatchParam accepts. Two use
 * DoMatchParams with code 10 or code 11 on both sides. The other two check by hand and require a
 * left operand that matches code 14 exactly. Every form computes through the integer or float
 * view, after Execute in TGEPCustomBinaryOperator has filtered invalid and null operands.
 */
namespace Braletor.GEP.Core
{
    // 减运算
    public abstract class TGEPSubtractOperator : TGEPArithmeticBinaryOperator
    {
        public override string Name
        {
            get { return "-"; }
        }

        public override byte Priority
        {
            get { return 30; }
        }
    }
    // 整数减运算
    public class TGEPSubtractIOperator : TGEPSubtractOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Integer difference: 5 - 8 gives -3.
            AResult.AsInteger = ALeftParam.AsInteger - ARightParam.AsInteger;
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

    // 浮点数减运算
    public class TGEPSubtractFOperator : TGEPSubtractOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Float difference: 2.5 - 0.75 gives 1.75.
            AResult.AsFloat = ALeftParam.AsFloat - ARightParam.AsFloat;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            // Accepts any pair that DoMatchParams does not reject for code 11 on both sides. Its
            // exact or assign answer passes through unchanged.
            TGEPDataMatchType restult = DoMatchParams(11, 11, ALeftParam, ARightParam);
            return restult;
        }

        public override byte ResultDataType
        {
            get { return 11; }
        }
    }
    // 双精度浮点数减运算
    public class TGEPSubtractD1Operator : TGEPSubtractOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            AResult.AsFloat = ALeftParam.AsFloat - ARightParam.AsFloat;
        }

        /// <summary>
        /// Returns only dmtExact or dmtNone. The left side must match code 14 exactly, while the
        /// right side may match code 11 in any way and still yields dmtExact.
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

        /// <summary>
        /// Reports result code 14 while the value is written through the float view.
        /// </summary>
        public override byte ResultDataType
        {
            get { return 14; }
        }
    }

    // 细精度浮点数减运算
    public class TGEPSubtractD2Operator : TGEPSubtractOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            AResult.AsFloat = ALeftParam.AsFloat - ARightParam.AsFloat;
        }

        /// <summary>
        /// Both sides must match code 14 exactly. An assign-only match on either side gives
        /// dmtNone.
        /// </summary>
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
            if (DataTypeCenter.MatchDataType(ALeftParam.DataType, 14) != TGEPDataMatchType.dmtExact)
                return result;
            if (DataTypeCenter.MatchDataType(ARightParam.DataType, 14) != TGEPDataMatchType.dmtExact)
                return result;
            result = TGEPDataMatchType.dmtExact;
            return result;
        }

        /// <summary>
        /// Result type code is 11 here. TGEPSubtractD1Operator, whose right-side check is looser,
        /// reports 14.
        /// </summary>
        public override byte ResultDataType
        {
            get { return 11; }
        }
    }
}
