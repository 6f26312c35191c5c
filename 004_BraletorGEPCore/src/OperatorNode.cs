/*
 * Tree nodes for operators: a shared base, a unary base tied to an IGEPUnaryOperator, left- and
 * right-operand unary nodes, and a binary node. The shared base prints child expressions with the
 * brackets needed to keep evaluation order. Setting an operator creates the node's result data
 * from that operator's DataTypeCenter and ResultDataType, so the operator must be set before the
 * node is evaluated or printed. Evaluate hands the child nodes and the result data to the
 * operator's Execute; on any exception the result is flagged invalid and the exception is
 * rethrown. GetExpression works top-down: each node translates its own token, then asks
 * BracketChildNodeExpr to render each child and parenthesise it when needed.
 */
using System;
using System.Linq;

namespace Braletor.GEP.Core
{
    #region 运算符节点的基类
    public abstract class TGEPOperatorNode : TGEPCustomNode
    {
        /// <summary>
        /// 获取当前运算函数节点的优先级
        /// </summary>
        /// <returns> 当前运算函数节点的优先级 </returns>
        public abstract byte FuncPriority();

        // Local Method
        protected string BracketChildNodeExpr(IGEPNode AChildNode, bool AIsRightChild, IGEPTransTokenEvent ATransToken, Object AInfo)
        {
            // The child is wrapped in parentheses when the parent binds tighter. It is also
            // wrapped when both share a priority, the child is on the right, and the child is
            // neither And nor Or. With parent and children all at priority P, a right child prints
            // as x op (a op b), while a left child prints bare, as a op b op x. Constants,
            // variables and function nodes never get brackets here, because only the three
            // operator node types are checked.
            string result = AChildNode.GetExpression(ATransToken, AInfo);
            // 只有运算符节点和单目运算符需要构造表达式
            // 对于左右子节点都是运算符的情况，需要根据运算符的优先级和是否有括号来构造表达式
            if (AChildNode.NodeType == TGEPNodeType.ntLeftParamUnaryOperator ||
                AChildNode.NodeType == TGEPNodeType.ntRightParamUnaryOperator ||
                AChildNode.NodeType == TGEPNodeType.ntBinaryOperator)
            {
                TGEPOperatorNode ChildNode = AChildNode as TGEPOperatorNode;
                // 如果是“与 AND”表达式，那么右子节点是“或 OR”子节点，就不需要添加括号。它是等优先级的，不会引起计算逻辑的混乱
                // 相反，是“或 OR”表达式，那么右子节点是“与 AND”子节点，则需要添加括号。它是不等优先级的，一旦在运算时不加括号，就可能引起计算逻辑的混乱
                if (FuncPriority() > ChildNode.FuncPriority() ||
                    FuncPriority() == ChildNode.FuncPriority() && AIsRightChild && !ChildNode.IsLogicalAndOp() && !ChildNode.IsLogicalOrOp())
                {
                    result = '(' + result + ')';
                }
            }
            return result;
        }

        /// <summary>
        /// 获取当前运算函数节点是否为逻辑与运算
        /// </summary>
        /// <returns> 如果当前运算函数节点是否为逻辑与运算，则返回true，否则返回false</returns>
        public virtual bool IsLogicalAndOp()
        {
            // Among the classes here, only the binary node overrides these two checks. Unary
            // children are therefore never exempted from bracketing at equal priority.
            bool result = false;
            return result;
        }

        /// <summary>
        /// 获取当前运算函数节点是否为逻辑或运算
        /// </summary>
        /// <returns> 如果当前运算函数节点是否为逻辑或运算，则返回true，否则返回false</returns>
        public virtual bool IsLogicalOrOp()
        {
            bool result = false;
            return result;
        }
    }
    #endregion

    #region 单目运算符的基类
    /// <summary>
    /// 单目运算符的基类
    /// </summary> 
    public abstract class TGEPUnaryOperatorNode : TGEPOperatorNode, IGEPUnaryOperatorNode
    {
        /// <summary>
        /// The operator that computes this node. The Operator setter also replaces FData.
        /// </summary>
        protected IGEPUnaryOperator FOperator;

        public IGEPUnaryOperator Func
        {
            get
            {
                return Operator;
            }
            set
            {
                // Alias of Operator, so assigning through either one rebuilds the result data.
                Operator = value;
            }
        }

        public IGEPUnaryOperator Operator
        {
            get
            {
                return FOperator;
            }
            set
            {
                // Each non-null assignment creates a fresh data object of the operator's result
                // type, discarding any value held before. Assigning null keeps the old FData.
                FOperator = value;
                if (FOperator != null)
                {
                    FData = FOperator.DataTypeCenter.CreateData(FOperator.ResultDataType);
                }
            }
        }

        public virtual IGEPNode Param 
        {
            get
            {
                // The base returns null. Each concrete subclass returns the child it keeps as its
                // operand.
                return null;
            }
        }

        public override string Token
        {
            get
            {
                // Reads FOperator.Name, so the operator must be set before Token or GetExpression
                // is used.
                return FOperator.Name;
            }
        }


        public TGEPUnaryOperatorNode(IGEPUnaryOperator AOperator)
        {
            Func = AOperator;
        }
    }
    #endregion

    #region 左操作数的单目运算符的类
    /// <summary>
    /// 左操作数的单目运算符的类
    /// </summary>
    public class TGEPLeftParamUnaryOperatorNode : TGEPUnaryOperatorNode
    {
        /// <summary>
        /// Operand placed left of the operator. It is set through LeftChild so that its parent link
        /// is kept.
        /// </summary>
        private IGEPNode FLeftChild;

        public override IGEPNode LeftChild
        {
            get
            {
                return FLeftChild;
            }
            set
            {
                DoSetChildNode(ref FLeftChild, value);
            }
        }

        public override IGEPNode Param
        {
            get
            {
                return FLeftChild;
            }
        }

        public override TGEPNodeType NodeType
        {
            get
            {
                return TGEPNodeType.ntLeftParamUnaryOperator;
            }
        }

        public TGEPLeftParamUnaryOperatorNode(IGEPUnaryOperator AOperator)
            : base(AOperator)
        {
        }

        /// <summary>
        /// 计算左操作数的单目运算符当前节点
        /// </summary>
        public override void Evaluate()
        {
            try
            {
                // Execute receives the operand node itself, not its value, and writes the result
                // into FData.
                FOperator.Execute(FLeftChild, FData);
            }
            catch
            {
                // Marks the result invalid so readers of this node can tell the value is unusable,
                // then rethrows with the original stack.
                FData.IsInvalid = true;
                throw;
            }
        }

        /// <summary>
        /// 获取运算函数节点的优先级
        /// </summary>
        /// <returns>当前运算函数节点的优先级</returns>
        public override byte FuncPriority()
        {
            // Fixed priority 70 for every left-operand unary node. BracketChildNodeExpr compares
            // it with the priorities of other operator nodes.
            const byte result = 70;
            return result;
        }

        public override string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo)
        {
            string result = Token;
            if (ATransToken != null)
            {
                ATransToken.OnTransToken(this, ref result, AInfo);
            }
            // The space test uses the last character of the untranslated operator name. When that
            // character is one of GEPParser.CVarChars, operand and operator are separated by a
            // space; otherwise they are joined directly. The operand is passed as a left child, so
            // it is bracketed only when its priority is below 70.
            if (GEPParser.CVarChars.Contains(FOperator.Name[FOperator.Name.Length - 1]))
            {
                result = BracketChildNodeExpr(FLeftChild, false, ATransToken, AInfo) + ' ' + result;
            }
            else
            {
                result = BracketChildNodeExpr(FLeftChild, false, ATransToken, AInfo) + result;
            }
            return result;
        }
    }
    #endregion

    #region 右操作数的单目运算符的类
    /// <summary>
    /// 右操作数的单目运算符的类
    /// </summary>
    public class TGEPRightParamUnaryOperatorNode : TGEPUnaryOperatorNode
    {
        /// <summary>
        /// Operand placed right of the operator. It is set through RightChild so that its parent
        /// link is kept.
        /// </summary>
        private IGEPNode FRightChild;

        public override IGEPNode RightChild
        {
            get
            {
                return FRightChild;
            }
            set
            {
                DoSetChildNode(ref FRightChild, value);
            }
        }

        public override IGEPNode Param
        {
            get
            {
                return FRightChild;
            }
        }

        public override TGEPNodeType NodeType
        {
            get
            {
                return TGEPNodeType.ntRightParamUnaryOperator;
            }
        }

        public TGEPRightParamUnaryOperatorNode(IGEPUnaryOperator AOperator)
            : base(AOperator)
        {
        }

        /// <summary>
        /// 右操作数的单目运算符当前节点的计算
        /// </summary>
        public override void Evaluate()
        {
            try
            {
                // Same contract as the left form: the operand node and FData go to Execute, and a
                // failure flags FData invalid before the exception is rethrown.
                FOperator.Execute(FRightChild, FData);
            }
            catch
            {
                FData.IsInvalid = true;
                throw;
            }
        }

        /// <summary>
        /// 获取运算函数节点的优先级
        /// </summary>
        /// <returns> 当前运算函数节点的优先级</returns>
        public override byte FuncPriority()
        {
            // Priority 80 binds tighter than the left-operand form's 70. A left-operand unary node
            // used as this node's operand is therefore printed in brackets.
            const byte result = 80;
            return result;
        }

        public override string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo)
        {
            string result = Token;
            if (ATransToken != null)
            {
                ATransToken.OnTransToken(this, ref result, AInfo);
            }
            // Operator text comes first, then the operand as a right child. An operand of equal
            // priority 80 is therefore bracketed as well.
            if (GEPParser.CVarChars.Contains(FOperator.Name[FOperator.Name.Length - 1]))
            {
                result = result + ' ' + BracketChildNodeExpr(FRightChild, true, ATransToken, AInfo);
            }
            else
            {
                result = result + BracketChildNodeExpr(FRightChild, true, ATransToken, AInfo);
            }
            return result;
        }
    }
    #endregion

    #region 双目运算符的类
    /// <summary>
    /// 双目运算符的类
    /// </summary>
    public class TGEPBinaryOperatorNode : TGEPOperatorNode, IGEPBinaryOperatorNode
    {
        /// <summary>
        /// Binary operator. Both Func and Operator write it and rebuild FData.
        /// </summary>
        private IGEPBinaryOperator FOperator;
        private IGEPNode FLeftChild;
        private IGEPNode FRightChild;

        public IGEPBinaryOperator Func
        {
            get
            {
                return FOperator;
            }
            set
            {
                FOperator = value;
                // Func and Operator have identical setters: each creates new result data of the
                // operator's result type when a non-null operator is assigned.
                if (FOperator != null)
                {
                    FData = FOperator.DataTypeCenter.CreateData(FOperator.ResultDataType);
                }
            }
        }

        public override IGEPNode LeftChild
        {
            get
            {
                return FLeftChild;
            }
            set
            {
                DoSetChildNode(ref FLeftChild, value);
            }
        }

        public override IGEPNode RightChild
        {
            get
            {
                return FRightChild;
            }
            set
            {
                DoSetChildNode(ref FRightChild, value);
            }
        }
        public IGEPBinaryOperator Operator
        {
            get
            {
                return FOperator;
            }
            set
            {
                FOperator = value;
                if (FOperator != null)
                {
                    FData = FOperator.DataTypeCenter.CreateData(FOperator.ResultDataType);
                }
            }
        }

        public IGEPNode LeftParam
        {
            get
            {
                return FLeftChild;
            }
        }

        public IGEPNode RightParam
        {
            get
            {
                return FRightChild;
            }
        }

        public override TGEPNodeType NodeType
        {
            get
            {
                return TGEPNodeType.ntBinaryOperator;
            }
        }

        public override string Token
        {
            get
            {
                return FOperator.Name;
            }
        }
        public TGEPBinaryOperatorNode(IGEPBinaryOperator AOperator)
        {
            Func = AOperator;
        }

        /// <summary>
        /// 计算双目运算符当前节点的值
        /// </summary>
        public override void Evaluate()
        {
            try
            {
                // Both child nodes go to Execute without being evaluated by this node. Any failure
                // leaves FData flagged invalid and the exception is rethrown.
                FOperator.Execute(FLeftChild, FRightChild, FData);
            }
            catch
            {
                FData.IsInvalid = true;
                throw;
            }
        }

        /// <summary>
        /// 获取运算函数节点的优先级
        /// </summary>
        /// <returns> 当前运算函数节点的优先级</returns>
        public override byte FuncPriority()
        {
            // Unlike the unary nodes, priority comes from the operator, so different binary
            // operators can be ranked against each other in BracketChildNodeExpr.
            byte result = FOperator.Priority;
            return result;
        }

        public override string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo)
        {
            string result = Token;
            if (ATransToken != null)
            {
                ATransToken.OnTransToken(this, ref result, AInfo);
            }
            // The operator is always spaced from both operands, as in a + b. The left child is
            // bracketed only for lower priority; the right child is bracketed for equal priority
            // as well.
            result = String.Format("{0} {1} {2}", BracketChildNodeExpr(FLeftChild, false, ATransToken, AInfo), result, BracketChildNodeExpr(FRightChild, true, ATransToken, AInfo));
            return result;
        }

        public override bool IsLogicalAndOp()
        {
            // True only for a boolean-result operator named exactly And. The string comparison is
            // case-sensitive, so a differently cased name does not count.
            bool result = (FOperator.ResultDataType == TGEPDataType.dtBoolean) && (FOperator.Name == "And");
            return result;
        }

        public override bool IsLogicalOrOp()
        {
            bool result = (FOperator.ResultDataType == TGEPDataType.dtBoolean) && (FOperator.Name == "Or");
            return result;
        }
    }
    #endregion

}
