/*
 * Base class of the function translators. Execute picks the DoExecute overload that matches the
 * node's type, and each subclass overrides only the overload for the way its function appears in
 * the expression tree.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// GQL中的某个函数的翻译类
    /// </summary>
    public abstract class GQLFunctionTransfer
    {
        /// <summary>
        /// 执行翻译
        /// </summary>
        public string Execute(IGEPNode ANode, GQLExprParser AParser)
        {
            string result = string.Empty;
            // Node types other than these three give an empty string rather than an error.
            switch (ANode.NodeType)
            {
                case TGEPNodeType.ntRightParamUnaryOperator:
                    result = DoExecute(ANode as IGEPUnaryOperatorNode, AParser);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    result = DoExecute(ANode as IGEPBinaryOperatorNode, AParser);
                    break;
                case TGEPNodeType.ntFunction:
                    result = DoExecute(ANode as IGEPFunctionNode, AParser);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Each overload throws NotSupportedException unless a subclass overrides it, so a
        /// translator given a node kind it does not handle fails here.
        /// </summary>
        public virtual string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            throw new System.NotSupportedException();
        }

        public virtual string DoExecute(IGEPUnaryOperatorNode ANode, GQLExprParser AParser)
        {
            throw new System.NotSupportedException();
        }

        public virtual string DoExecute(IGEPBinaryOperatorNode ANode, GQLExprParser AParser)
        {
            throw new System.NotSupportedException();
        }
    }
}
