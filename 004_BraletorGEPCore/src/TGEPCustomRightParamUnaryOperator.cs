/*
 * Base for unary operators taking their operand on the right, such as the prefix + and -. It fixes
 * that function type and a priority value of 80.
 */
namespace Braletor.GEP.Core
{
    // 自定义右目运算符基础类
    public abstract class TGEPCustomRightParamUnaryOperator : TGEPCustomUnaryOperator
    {
        public override TGEPFuncType FuncType
        {
            get { return TGEPFuncType.ftRightParamUnaryOperator; }
        }
        public override byte Priority
        {
            get { return 80; }
        }
    }
}
