/*
 * Translates the substring test to CHARINDEX(first, second, 1) > 0, which holds when the first
 * parameter occurs inside the second.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 判断是否包含子字符串
    /// </summary>
    internal class GQLIsSubStrTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("(CHARINDEX({0}, {1}, 1) > 0)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
