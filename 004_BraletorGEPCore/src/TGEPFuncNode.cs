/*
 * Tree node for a named function taking any number of arguments. The node keeps its argument nodes
 * in an ordered list and sets itself as the parent of each argument it adds or replaces. When
 * evaluated, it passes the live list and its count to the function's Execute. Assigning the
 * function creates the node's result data. GetExpression prints the call as the function token
 * followed by bracketed, comma-separated argument expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// 多目的函数的节点类
    /// </summary>
    public class TGEPFuncNode : TGEPCustomNode, IGEPFunctionNode
    {
        private IGEPFunction FFunction;
        private List<IGEPNode> FParams;
        public int ParamCount
        {
            get
            {
                return FParams.Count;
            }
        }

        public IGEPNode[] Params
        {
            get
            {
                // Returns a new array copy on each read, so changing that array leaves the node's
                // arguments unchanged. Use AddParam, SetParams or RemoveParams to change them.
                return FParams.ToArray();
            }
        }

        public IGEPFunction Func
        {
            get
            {
                return FFunction;
            }
            set
            {
                FFunction = value;
                if (FFunction != null)
                {
                    // Creates fresh result data of the function's result type. The constructor
                    // relies on this to give the node its FData.
                    FData = FFunction.DataTypeCenter.CreateData(FFunction.ResultDataType);
                }
            }
        }

        public override TGEPNodeType NodeType
        {
            get
            {
                return TGEPNodeType.ntFunction;
            }
        }

        public override string Token
        {
            get
            {
                return FFunction.Name;
            }
        }

        public void AddParam(IGEPNode AParam)
        {
            // The argument must be a TGEPCustomNode, because the as-cast result is dereferenced to
            // set its parent.
            FParams.Add(AParam);
            (AParam as TGEPCustomNode).Parent = this;
        }

        public void ClearParams()
        {
            FParams.Clear();
        }

        public TGEPFuncNode(IGEPFunction AFunction)
        {
            Func = AFunction;
            FParams = new List<IGEPNode>();
        }

        /// <summary>
        /// 计算多目的函数的当前节点的值，并返回
        /// </summary>
        public override void Evaluate()
        {
            try
            {
                // Passes the internal list, not a copy, so Execute sees the arguments in insertion
                // order.
                FFunction.Execute(FParams.Count, FParams, FData);
            }
            catch
            {
                FData.IsInvalid = true;
                throw;
            }
        }

        /// <summary>
        /// 获取当前运算函数节点的优先级
        /// </summary>
        /// <returns>当前运算函数节点的优先级</returns>
        public byte FuncPriority()
        {
            // Not an override: function nodes are not TGEPOperatorNode, and BracketChildNodeExpr
            // never brackets them because their NodeType is ntFunction.
            byte result = FFunction.Priority;
            return result;
        }

        public override string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo)
        {
            string result = Token;
            if (ATransToken != null)
            {
                ATransToken.OnTransToken(this, ref result, AInfo);
            }
            // With no arguments, only the token is printed, without parentheses. Arguments x and y
            // give Name(x, y).
            if (ParamCount > 0)
            {
                result = result + '(' + Params[0].GetExpression(ATransToken, AInfo);
                for (int I = 1; I <= ParamCount - 1; I++)
                {
                    result = result + ", " + Params[I].GetExpression(ATransToken, AInfo);
                }
                result = result + ')';
            }
            return result;
        }

        public void SetParams(int AIndex, IGEPNode ANode)
        {
            if ((AIndex < 0) || (AIndex >= ParamCount))
            {
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AIndex);
            }
            // Replacing an argument with the same instance returns early. Otherwise the new node
            // takes the slot and gets this node as parent.
            if (Params[AIndex] == ANode)
            {
                return;
            }
            FParams[AIndex] = ANode;
            (ANode as TGEPCustomNode).Parent = this;
        }

        /// <summary>
        /// 移除多目函数的参数
        /// </summary>
        /// <param name="AFromIndex">参数的起始下标</param>
        /// <param name="ACount">参数的个数</param>
        public void RemoveParams(int AFromIndex, int ACount)
        {
            if ((AFromIndex < 0) || (AFromIndex >= ParamCount))
            {
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AFromIndex);
            }
            if ((AFromIndex + ACount) > ParamCount)
            {
                GEPUtils.GEPErrorFmt("下标[{0}]越界", AFromIndex);
            }
            int I = AFromIndex + ACount;
            // Removes from the highest index down so lower indices do not shift during the loop.
            // Starting at 1 with count 2 on four arguments removes index 2, then 1, leaving the
            // original 0 and 3. A count of zero or less removes nothing.
            for (int J = I - 1; J >= AFromIndex; J--)
            {
                FParams.RemoveAt(J);
            }
        }
    }
}
