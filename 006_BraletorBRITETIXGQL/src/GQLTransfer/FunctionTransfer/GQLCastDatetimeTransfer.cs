/*
 * Translates a date-time cast to CAST(... AS DATETIME); only the first parameter is read and any
 * further ones are ignored.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// CAST...AS DateTime
    /// </summary>
    internal class GQLCastDatetimeTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("CAST({0} AS DATETIME)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
        }
    }
}
