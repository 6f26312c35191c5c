/*
 * Translates adding hours to DATEADD(HOUR, amount, date). The first parameter is the date and the
 * second the amount, swapped in the output.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLIncHourTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DATEADD(HOUR, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
