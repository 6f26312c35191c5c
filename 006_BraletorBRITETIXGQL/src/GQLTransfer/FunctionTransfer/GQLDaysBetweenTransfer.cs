/*
 * Translates a day difference to DATEDIFF(DAY, first, second), which is positive when the second
 * parameter is the later date.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLDaysBetweenTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DATEDIFF(DAY, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
