/*
 * Defines unary + and - prefix operators, each as an abstract base plus two concrete classes per
 * symbol. The base fixes the catalog text and the symbol. Each subclass picks the operand type
 * code it accepts, the result type code and the arithmetic. The inherited Execute in
 * TGEPCustomUnaryOperator evaluates the operand and settles invalid and null cases before calling
 * DoExecute here. So these methods only copy or negate the value, through the integer or the float
 * view.
 */
using Braletor.Common;

namespace Braletor.GEP.Core
{
    // 加运算
    public abstract class TGEPPlusOperator : TGEPCustomRightParamUnaryOperator
    {
        /// <summary>
        /// Same text as GEPArithmeticOperators.SArithmeticOperatorCatalog, repeated here as a
        /// literal rather than read from that constant.
        /// </summary>
        public override string Catalog
        {
            get { return "算术运算符"; }
        }
        public override string Name
        {
            get { return "+"; }
        }
    }

    // 整数加运算
    public class TGEPPlusIOperator : TGEPPlusOperator
    {
        protected override void DoExecute(IGEPNode AParam, IGEPData AResult)
        {
            base.DoExecute(AParam, AResult);
            // Identity: an operand of 7 gives 7, and only the integer view of the result is
            // written.
            AResult.AsInteger = AParam.AsInteger;
        }

        /// <summary>
        /// Acceptance is whatever DataTypeCenter reports for the operand's type against code 10.
        /// The float variant differs only by asking for code 11.
        /// </summary>
        public override TGEPDataMatchType MatchParam(IGEPNode AParam)
        {
            TGEPDataMatchType result = DataTypeCenter.MatchDataType(AParam.DataType, 10);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 10; }
        }
    }

    // 浮点数加运算
    public class TGEPPlusFOperator : TGEPPlusOperator
    {
        protected override void DoExecute(IGEPNode AParam, IGEPData AResult)
        {
            base.DoExecute(AParam, AResult);
            AResult.AsFloat = AParam.AsFloat;
        }
        public override TGEPDataMatchType MatchParam(IGEPNode AParam)
        {
            TGEPDataMatchType result = DataTypeCenter.MatchDataType(AParam.DataType, 11);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 11; }
        }
    }

    // 减运算
    public abstract class TGEPMinusOperator : TGEPCustomRightParamUnaryOperator
    {
        public override string Catalog
        {
            get { return "算术运算符"; }
        }

        public override string Name
        {
            get { return "-"; }
        }
    }

    // 整数减运算
    public class TGEPMinusIOperator : TGEPMinusOperator
    {
        protected override void DoExecute(IGEPNode AParam, IGEPData AResult)
        {
            base.DoExecute(AParam, AResult);
            // Integer negation: an operand of 5 gives -5.
            AResult.AsInteger = -AParam.AsInteger;
        }
        public override TGEPDataMatchType MatchParam(IGEPNode AParam)
        {
            TGEPDataMatchType result = DataTypeCenter.MatchDataType(AParam.DataType, 10);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 10; }
        }
    }
    // 浮点数减运算
    public class TGEPMinusFOperator : TGEPMinusOperator
    {
        protected override void DoExecute(IGEPNode AParam, IGEPData AResult)
        {
            base.DoExecute(AParam, AResult);
            // Float negation: an operand of 2.5 gives -2.5.
            AResult.AsFloat = -AParam.AsFloat;
        }
        public override TGEPDataMatchType MatchParam(IGEPNode AParam)
        {
            TGEPDataMatchType result = DataTypeCenter.MatchDataType(AParam.DataType, 11);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 11; }
        }
    }
}
