/*
 * Translates rounding to SQL Round(value, digits), passing both translated parameters through in
 * order.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLFRoundTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("Round({0}, {1})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
