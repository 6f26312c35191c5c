/*
 * Translates the hour extraction to DATEPART(HH, ...) on the translated first parameter, giving a
 * value from 0 to 23.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLHourOfTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("DATEPART(HH, {0})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
