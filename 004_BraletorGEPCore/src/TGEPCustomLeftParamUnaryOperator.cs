/*
 * Base for unary operators whose operand stands on their left, as the percent operator does. It
 * fixes that function type and a priority value of 70, against 80 for right-operand unary
 * operators.
 */
namespace Braletor.GEP.Core
{
    // 自定义左目运算符基础类
    public abstract class TGEPCustomLeftParamUnaryOperator : TGEPCustomUnaryOperator
    {
        public override TGEPFuncType FuncType
        {
            get
            {
                TGEPFuncType result = TGEPFuncType.ftLeftParamUnaryOperator;
                return result;
            }
        }
        public override byte Priority
        {
            get
            {
                byte result = 70;
                return result;
            }
        }
    }
}
