/*
 * Implements binary division with priority 50. The integer form is renamed div, and the float form
 * keeps /. Both test the divisor first. When it is zero, they report SDivideByZero through
 * GEPUtils.GEPError with code 0 and return without writing AResult. Otherwise they divide through
 * the integer or float view.
 */
using Braletor.Common;

namespace Braletor.GEP.Core
{
    // 除运算
    public abstract class TGEPDivideOperator : TGEPArithmeticBinaryOperator
    {
        public override string Name
        {
            get { return "/"; }
        }

        public override byte Priority
        {
            get { return 50; }
        }
    }
    // 整数除运算
    public class TGEPDivideIOperator : TGEPDivideOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Checked before dividing, because integral division by zero throws
            // DivideByZeroException in C#.
            if (ARightParam.AsInteger == 0)
            {
                GEPUtils.GEPError(GEPArithmeticOperators.SDivideByZero, 0);
                return;
            }
            // C# integer division truncates toward zero: 7 div 2 gives 3, and -7 div 2 gives -3.
            AResult.AsInteger = ALeftParam.AsInteger / ARightParam.AsInteger;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(10, 10, ALeftParam, ARightParam);
            return result;
        }

        /// <summary>
        /// Overrides the inherited / symbol, so this integer form is written as div.
        /// </summary>
        public override string Name
        {
            get { return "div"; }
        }

        public override byte ResultDataType
        {
            get { return 10; }
        }
    }
    // 浮点数除运算
    public class TGEPDivideFOperator : TGEPDivideOperator
    {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Zero is tested with GrandSysUtils.IsZero rather than with == 0.
            if (GrandSysUtils.IsZero(ARightParam.AsFloat))
            {
                GEPUtils.GEPError(GEPArithmeticOperators.SDivideByZero, 0);
                return;
            }
            AResult.AsFloat = ALeftParam.AsFloat / ARightParam.AsFloat;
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
