/*
 * Base for one-operand operators. Execute evaluates the operand and marks the result invalid if
 * the operand is invalid. It marks the result null when CheckAnsiNulls is on and the operand is
 * null. Otherwise it hands off to the subclass's DoExecute, which then sees only valid input.
 */
namespace Braletor.GEP.Core
{
    // 自定义单目运算基础类
    public abstract class TGEPCustomUnaryOperator : TGEPCustomOperator, IGEPUnaryOperator
    {
        public abstract TGEPDataMatchType MatchParam(IGEPNode AParam);

        protected virtual void DoExecute(IGEPNode AParam, IGEPData AResult)
        {

        }

        public virtual void Execute(IGEPNode AParam, IGEPData AResult)
        {
            AParam.Evaluate();
            if (AParam.IsInvalid)
            {
                AResult.IsInvalid = true;
            }
            else if (CheckAnsiNulls && AParam.IsNull)
            {
                AResult.IsNull = true;
            }
            else
                DoExecute(AParam, AResult);
        }
    }
}
