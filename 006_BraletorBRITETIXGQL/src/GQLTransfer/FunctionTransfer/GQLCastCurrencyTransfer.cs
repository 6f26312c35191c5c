/*
 * Translates a currency cast to CAST(... AS MONEY); only the first parameter is used and any extra
 * parameters are ignored.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// CAST...AS MONEY
    /// </summary>
    internal class GQLCastCurrencyTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("CAST({0} AS MONEY)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
        }
    }
}
