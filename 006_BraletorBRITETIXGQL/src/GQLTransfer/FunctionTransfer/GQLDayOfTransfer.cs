/*
 * Translates the day-of-month extraction to SQL DAY on the translated first parameter.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 获取日期数据的天数
    /// </summary>
    internal class GQLDayOfTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DAY({0})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
