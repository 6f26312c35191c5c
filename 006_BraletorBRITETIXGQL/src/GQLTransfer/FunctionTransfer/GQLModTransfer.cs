/*
 * Translates the modulo operator to "left%right" by joining the two translated operands around a %
 * character.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 和!!DIV 函数功能相近
    /// </summary>
    /// <remarks>SQLServer 中使用% 表示取余</remarks>
    internal class GQLModTransfer : GQLFunctionTransfer
    {
        /// <summary>
        /// Only the binary-operator overload is overridden, so function-style use reaches the base
        /// overload and throws NotSupportedException.
        /// </summary>
        public override string DoExecute(IGEPBinaryOperatorNode ANode, GQLExprParser AParser)
        {
            return AParser.DoGetTransExpr(ANode.LeftParam, GQLReturnType.rtAny, false) + '%' + AParser.DoGetTransExpr(ANode.RightParam, GQLReturnType.rtAny, false);
        }
    }
}
