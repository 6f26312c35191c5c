/*
 * Translates a contains-text test to CHARINDEX, which searches from position 1 for the second
 * parameter inside the first.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// SQLServer不是内置函数
    /// 判断参数1中是否包含参数2
    /// </summary>
    internal class GQLContainTextTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Parameter 2 comes first because CHARINDEX takes the sought text first; a position
            // above 0 means it was found.
            return string.Format("(CHARINDEX({1}, {0}, 1) > 0)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
