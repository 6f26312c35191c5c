/*
 * Translates integer-to-text conversion to CAST(... AS VARCHAR(255)) on the translated first
 * parameter, always with that fixed length.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLIntToStrTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("CAST({0} AS VARCHAR(255))", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
