/*
 * Translates an hour difference to DATEDIFF(HOUR, first, second), which counts the hour boundaries
 * crossed from the first parameter to the second.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLHoursBetweenTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DATEDIFF(HOUR, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
