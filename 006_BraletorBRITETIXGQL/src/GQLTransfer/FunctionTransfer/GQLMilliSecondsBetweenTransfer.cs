/*
 * Translates a millisecond difference to DATEDIFF(MILLISECOND, first, second), which is positive
 * when the second parameter is later.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLMilliSecondsBetweenTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DATEDIFF(MILLISECOND, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
