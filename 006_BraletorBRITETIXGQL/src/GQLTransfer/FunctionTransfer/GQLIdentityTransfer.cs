/*
 * Translates the identity function to IDENTITY(INT, seed, increment). The seed comes from the
 * first parameter and the increment from the second, and the column type is always INT.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    ///<summary>主要用来规定一个流水号的起始值(identity)</summary>
    internal class GQLIdentityTransfer : GQLFunctionTransfer
    {
        /// <summary>
        /// identity 使用( IDENTITY (int, seed, increment )
        /// </summary>
        /// <remarks>
        /// http://technet.microsoft.com/zh-cn/library/ms174341(SQL.90).aspx
        /// </remarks>
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("IDENTITY(INT, {0}, {1})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
        }
    }
}
