/*
 * Builds a date from year, month and day parameters with nested DATEADD calls starting from SQL
 * day 0.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLEncodeDateTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Each part is added as its difference from the same part of day 0, so day 0's own
            // values cancel out; years are added first, then months, then days.
            return string.Format("DATEADD(DAY, {2}-DAY(0), DATEADD(MONTH, {1}-MONTH(0), DATEADD(YEAR, {0}-YEAR(0), 0)))", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false), AParser.DoGetTransExpr(ANode.Params[2], GQLReturnType.rtAny, false));
        }
    }
}
