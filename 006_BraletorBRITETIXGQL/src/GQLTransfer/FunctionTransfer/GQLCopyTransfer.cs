/*
 * Translates the copy function to SUBSTRING(text, start, length), passing the three translated
 * parameters through in the same order.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// !!提取tstring 字符串的子字符串，从 start开始。len为子字符串的长度。返回值为提取的子字符串。
    /// </summary>
    /// <remarks>
    /// SQL应该是substring（tstring,start,len）
    /// http://www.w3school.com.cn/sql/func_substring.asp
    /// </remarks>
    internal class GQLCopyTransfer : GQLFunctionTransfer
    {
        /// <summary>
        /// 根据节点信息获取函数翻译后的字符串
        /// </summary>
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // All three parameters are required. Start and length are copied as translated
            // expressions, so they follow SQL SUBSTRING rules, where the first character is
            // position 1.
            return string.Format("SUBSTRING({0}, {1}, {2})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false), AParser.DoGetTransExpr(ANode.Params[2], GQLReturnType.rtAny, false));
        }
    }
}
