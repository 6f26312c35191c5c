/*
 * Implements the integer remainder operator mod with priority 50, matching code 10 on both sides
 * and producing code 10. The divisor is tested for zero through its float view with IsZero. A zero
 * divisor is reported with SDivideByZero through GEPUtils.GEPError, and AResult is left unwritten.
 */
using Braletor.Common;

namespace Braletor.GEP.Core
{
    // 取余运算
    public class TGEPModOperator : TGEPArithmeticBinaryOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            if (GrandSysUtils.IsZero(ARightParam.AsFloat))
            {
                GEPUtils.GEPError(GEPArithmeticOperators.SDivideByZero, 0);
                return;
            }
            // The C# remainder takes the sign of the dividend: 7 mod 3 gives 1, and -7 mod 3 gives
            // -1.
            AResult.AsInteger = ALeftParam.AsInteger % ARightParam.AsInteger;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(10, 10, ALeftParam, ARightParam);
            return result;
        }

        public override string Name
        {
            get { return "mod"; }
        }

        public override byte Priority
        {
            get { return 50; }
        }

        public override byte ResultDataType
        {
            get { return 10; }
        }
    }
}
