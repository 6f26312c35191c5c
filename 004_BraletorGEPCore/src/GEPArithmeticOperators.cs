/*
 * Holds the shared catalog and divide-by-zero message strings. It registers every concrete
 * arithmetic operator class with TGEPFunctionFactoryCenter, wrapping each class in its own generic
 * TGEPFunctionFactory. The abstract bases are not registered. The divide and mod operators pass
 * SDivideByZero to GEPUtils.GEPError.
 */
namespace Braletor.GEP.Core
{
    public class GEPArithmeticOperators
    {
        /// <summary>
        /// The operator classes return an identical literal from their Catalog properties rather
        /// than reading this constant.
        /// </summary>
        public const string SArithmeticOperatorCatalog = "算术运算符";
        /// <summary>
        /// Passed to GEPUtils.GEPError by the integer and float divide operators and by mod when
        /// the divisor tests as zero.
        /// </summary>
        public const string SDivideByZero = "除0错";

        /// <summary>
        /// Registers seventeen factories, one per concrete class. Several classes share a symbol:
        /// unary + and binary + both use +. They differ in FuncType and in what MatchParam accepts.
        /// </summary>
        public static void RegisterTypes()
        {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPPlusIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPPlusFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMinusIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMinusFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAddDOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAddIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAddFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubtractD2Operator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubtractD1Operator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubtractIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSubtractFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMultiplyIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMultiplyFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDivideIOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDivideFOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPModOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPPercentOperator>());
        }
    }
}
