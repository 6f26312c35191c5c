/*
 * Translates COALESCE by joining the translations of all parameters in order with ", ".
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLCoalesceTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // The first parameter is read unconditionally, so at least one is required; parameters
            // A, B and C give COALESCE(A, B, C).
            string para = AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false);

            for (int i = 1; i <= ANode.ParamCount - 1; i++)
            {
                para = para + ", " + AParser.DoGetTransExpr(ANode.Params[i], GQLReturnType.rtBit, false);
            }

            return string.Format("COALESCE({0})", para);
        }
    }
}
