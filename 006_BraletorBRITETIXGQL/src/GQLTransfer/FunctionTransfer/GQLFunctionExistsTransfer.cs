/*
 * Tests whether a database object exists with OBJECT_ID(N...) IS NOT NULL, quoting the name
 * through TransferUtils.QuotedStr.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 函数是否存在
    /// </summary>
    internal class GQLFunctionExistsTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("OBJECT_ID (N{0}) IS NOT NULL", TransferUtils.QuotedStr(ANode.Params[0].AsString, '\''));
        }
    }
}
