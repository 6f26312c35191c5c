/*
 * Translates adding days to DATEADD(DAY, amount, date). The date is the first parameter and the
 * amount the second, so their order is swapped in the output.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLIncDayTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false);
            return string.Format("DATEADD(DAY, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
