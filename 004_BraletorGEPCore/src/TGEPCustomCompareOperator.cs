/*
 * Base for comparison operators. It fixes their catalog text, priority 10 and result type code 13,
 * so subclasses supply only the symbol, the matching and the comparison.
 */
namespace Braletor.GEP.Core
{
    // 自定义比较运算符基础类
    public abstract class TGEPCustomCompareOperator : TGEPCustomBinaryOperator
    {
        public override string Catalog
        {
            get { return "比较运算符"; }
        }
        public override byte Priority
        {
            get { return 10; }
        }

        public override byte ResultDataType
        {
            get { return 13; }
        }
    }
}
