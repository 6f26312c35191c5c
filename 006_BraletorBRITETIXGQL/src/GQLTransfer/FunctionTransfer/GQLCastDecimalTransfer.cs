/*
 * Translates a decimal cast to CAST(... AS DECIMAL(18, scale)), with the precision fixed at 18.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLCastDecimalTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // With one parameter the scale is 0. Otherwise the second parameter's literal integer
            // value becomes the scale, so 2 gives DECIMAL(18, 2).
            if (ANode.ParamCount == 1)
            {
                return
                        string.Format("CAST({0} AS DECIMAL(18, 0))",
                                      AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
            }

            return
                    string.Format("CAST({0} AS DECIMAL(18, {1}))",
                                  AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                                  ANode.Params[1].AsInteger);
        }
    }
}
