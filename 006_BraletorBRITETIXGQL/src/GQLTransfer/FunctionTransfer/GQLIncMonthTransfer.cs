/*
 * Translates adding months to DATEADD(MONTH, amount, date). The first parameter is the date and
 * the second the amount, swapped in the output.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLIncMonthTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DATEADD(MONTH, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
