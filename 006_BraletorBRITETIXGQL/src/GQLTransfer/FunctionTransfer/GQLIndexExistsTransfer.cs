/*
 * Tests whether an index name exists in sysindexes, matching the name alone across all tables;
 * single quotes in the name are doubled.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 判断指定名称的索引是否存在
    /// </summary>
    internal class GQLIndexExistsTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("EXISTS(SELECT top 1 name FROM sysindexes WHERE name = '{0}')", (ANode.Params[0].AsString ?? string.Empty).Replace("'", "''"));
        }
    }
}
