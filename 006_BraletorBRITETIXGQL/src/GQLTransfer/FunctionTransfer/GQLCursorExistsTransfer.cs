/*
 * Tests whether a global cursor exists; the condition holds whenever CURSOR_STATUS is not -3.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 游标是否在游标集合中存在
    /// </summary>
    internal class GQLCursorExistsTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // The name is a literal string: null counts as empty and single quotes are doubled.
            return string.Format("CURSOR_STATUS('global', '{0}') <> -3", (ANode.Params[0].AsString ?? string.Empty).Replace("'", "''"));
        }
    }
}
