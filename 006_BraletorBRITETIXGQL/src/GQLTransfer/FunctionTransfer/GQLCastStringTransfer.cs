/*
 * Translates a text cast to CAST(... AS VARCHAR(n)).
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 类型转换成文本型
    /// </summary>
    internal class GQLCastStringTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // With one parameter the length defaults to 255. Otherwise the second parameter's
            // literal integer is used, so 50 gives VARCHAR(50).
            if (ANode.ParamCount == 1)
            {
                return string.Format("CAST({0} AS VARCHAR(255))", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
            }

            return string.Format("CAST({0} AS VARCHAR({1}))", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                    ANode.Params[1].AsInteger);
        }
    }
}
