namespace Braletor.GEP.Core
{
    // 自定义运算符基础类
    public abstract class TGEPCustomOperator : TGEPFunctionBase
    {
    }
}
