/*
 * Base for every two-operand operator, supplying the evaluation order and the parameter-matching
 * helper that subclasses use. Execute evaluates the left operand, then the right. It stops with an
 * invalid result as soon as either is invalid. It optionally yields null when either operand is
 * null. Only then does it call the subclass's DoExecute.
 */
namespace Braletor.GEP.Core
{
    // 自定义二目运算符基础类
    public abstract class TGEPCustomBinaryOperator : TGEPCustomOperator, IGEPBinaryOperator
    {
        public abstract TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam);

        /// <summary>
        /// Empty hook. Subclasses call base first, then write AResult themselves.
        /// </summary>
        protected virtual void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {

        }

        /// <summary>
        /// Any dmtNone on either side gives dmtNone, and two dmtExact give dmtExact. Every other
        /// mix gives dmtAssign: for example, left exact with right assign gives dmtAssign.
        /// </summary>
        protected TGEPDataMatchType DoMatchParams(byte ANeedLeftParamDataType, byte ANeedRightParamDataType, IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
            TGEPDataMatchType leftMatchType = DataTypeCenter.MatchDataType(ALeftParam.DataType, ANeedLeftParamDataType);
            if (leftMatchType == TGEPDataMatchType.dmtNone)
                return result;
            TGEPDataMatchType rightMatchType = DataTypeCenter.MatchDataType(ARightParam.DataType, ANeedRightParamDataType);
            if (rightMatchType == TGEPDataMatchType.dmtNone)
                return result;
            if (leftMatchType == TGEPDataMatchType.dmtExact && rightMatchType == TGEPDataMatchType.dmtExact)
                result = TGEPDataMatchType.dmtExact;
            else
                result = TGEPDataMatchType.dmtAssign;
            return result;
        }

        public virtual void Execute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            // The right operand is never evaluated when the left one comes out invalid.
            ALeftParam.Evaluate();
            if (ALeftParam.IsInvalid)
            {
                AResult.IsInvalid = true;
                return;
            }
            ARightParam.Evaluate();
            if (ARightParam.IsInvalid)
            {
                AResult.IsInvalid = true;
                return;
            }
            // When CheckAnsiNulls is false, null operands pass through to DoExecute. There the
            // comparison operators give null their own meaning.
            if (CheckAnsiNulls)
                if (ALeftParam.IsNull || ARightParam.IsNull)
                {
                    AResult.IsNull = true;
                    return;
                }
            DoExecute(ALeftParam, ARightParam, AResult);
        }

        public override TGEPFuncType FuncType
        {
            get
            {
                TGEPFuncType result = TGEPFuncType.ftBinaryOperator;
                return result;
            }
        }
    }
}
