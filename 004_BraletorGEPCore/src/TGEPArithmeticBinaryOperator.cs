/*
 * Base for binary arithmetic operators that fixes their shared catalog text.
 */
namespace Braletor.GEP.Core
{
    // 算术运算符基础类
    public abstract class TGEPArithmeticBinaryOperator : TGEPCustomBinaryOperator
    {
        public override string Catalog
        {
            get { return "算术运算符"; }
        }
    }
}
