/*
 * Translates the average function to SQL AVG over the parser's translation of its first parameter.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    public class GQLAverageTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("AVG({0})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
