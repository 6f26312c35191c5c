/*
 * Implements binary * with priority 50 in two forms. One matches and produces type code 10 through
 * the integer view. The other matches and produces code 11 through the float view. Evaluation and
 * null handling come from Execute in TGEPCustomBinaryOperator, so DoExecute here only multiplies.
 */
namespace Braletor.GEP.Core
{
    // 乘运算
    public abstract class TGEPMultiplyOperator : TGEPArithmeticBinaryOperator
    {
        public override string Name
        {
            get { return "*"; }
        }

        public override byte Priority
        {
            get { return 50; }
        }
    }
    // 整数乘运算
    public class TGEPMultiplyIOperator : TGEPMultiplyOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Integer product: 6 * 7 gives 42.
            AResult.AsInteger = ALeftParam.AsInteger * ARightParam.AsInteger;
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

    // 浮点数乘运算
    public class TGEPMultiplyFOperator : TGEPMultiplyOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Float product: 1.5 * 4 gives 6.0.
            AResult.AsFloat = ALeftParam.AsFloat * ARightParam.AsFloat;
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
}
