/*
 * Translates the length function to SQL LEN on the translated first parameter; LEN does not count
 * trailing spaces.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    ///<summary>
    /// 实现字符串的长度计算：LENGTH(A) 字符串A的长度
    /// </summary>
    internal class GQLLengthTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("LEN({0})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
