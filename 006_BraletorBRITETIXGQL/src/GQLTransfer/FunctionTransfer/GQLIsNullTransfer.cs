/*
 * Translates the null test to "(x) IS NULL"; the parentheses keep a compound translated operand
 * grouped before the check.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// IsNull(参数1):检查参数1是否为空
    /// </summary>
    internal class GQLIsNullTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("({0}) IS NULL", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
