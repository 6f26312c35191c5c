/*
 * Translates a float cast to CAST(... AS FLOAT), reading only the first parameter and ignoring any
 * others.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// CAST...AS FLOAT
    /// </summary>
    internal class GQLCastFloatTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return
                    string.Format("CAST({0} AS FLOAT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
        }
    }
}
