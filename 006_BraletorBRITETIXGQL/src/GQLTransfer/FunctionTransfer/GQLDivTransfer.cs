/*
 * Translates the integer-division operator to CONVERT(INT, left/right) over its two translated
 * operands.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// !!DIV(参数1，参数2)返回值为参数1与参数2的整除值
    /// select convert(int,1/2);
    /// </summary>
    internal class GQLDivTransfer : GQLFunctionTransfer
    {
        /// <summary>
        /// Only the binary-operator overload is overridden, so a function-style node reaches the
        /// base overload and throws.
        /// </summary>
        public override string DoExecute(IGEPBinaryOperatorNode ANode, GQLExprParser AParser)
        {
            return string.Format("CONVERT(INT, {0}/{1})", AParser.DoGetTransExpr(ANode.LeftParam, GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.RightParam, GQLReturnType.rtAny, false));
        }
    }
}
