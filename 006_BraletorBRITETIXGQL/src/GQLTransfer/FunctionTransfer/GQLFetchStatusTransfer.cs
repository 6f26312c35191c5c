/*
 * Ignores all parameters and returns the SQL Server @@FETCH_STATUS variable.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLFetchStatusTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return "@@FETCH_STATUS";
        }
    }
}
