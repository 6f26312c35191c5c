/*
 * Translates a boolean cast to CAST(... AS BIT), translating the single parameter with return type
 * rtBit first.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLCastBooleanTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("CAST({0} AS BIT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
        }
    }
}
