/*
 * Postfix percent operator. After the inherited unary Execute handles invalid and null operands,
 * it divides the operand's float value by 100. For example, 25% yields 0.25. It accepts whatever
 * DataTypeCenter matches to type code 11 and produces code 11.
 */
namespace Braletor.GEP.Core
{
    // 百分数运算
    public class TGEPPercentOperator : TGEPCustomLeftParamUnaryOperator
    {
        public override string Catalog
        {
            get { return "算术运算符"; }
        }
        protected override void DoExecute(IGEPNode AParam, IGEPData AResult)
        {
            base.DoExecute(AParam, AResult);
            // Dividing by the literal 100 keeps this a floating division: 5% gives 0.05, not 0.
            AResult.AsFloat = AParam.AsFloat / 100;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode AParam)
        {
            TGEPDataMatchType result = DataTypeCenter.MatchDataType(AParam.DataType, 11);
            return result;
        }

        public override string Name
        {
            get { return "%"; }
        }

        public override byte ResultDataType
        {
            get { return 11; }
        }
    }
}
