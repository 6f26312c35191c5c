/*
 * Translates MIN either as the aggregate or as a comparison of two values, depending on how many
 * parameters it has.
 */
using Braletor.GEP.Core;

using Braletor.BRITETIX.GQL.GQLException;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// case When t1 <= t2 then t1 else t2 end
    /// </summary>
    internal class GQLMinTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            if (ANode.ParamCount == 1)
            {
                return string.Format("MIN({0})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
            }
            // With two parameters each translated text appears twice in the CASE, so MIN(a, b)
            // gives CASE WHEN a <= b THEN a ELSE b END; a tie returns the first value.
            if (ANode.ParamCount == 2)
            {
                return string.Format("CASE WHEN {0} <= {1} THEN {0} ELSE {1} END", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
            }
            // No parameters, or three or more, raise a GQLTransferException with code 1.
            throw new GQLTransferException("MIN函数参数错误", 1);
        }
    }
}
