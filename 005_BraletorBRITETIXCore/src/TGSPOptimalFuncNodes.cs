using Braletor.GEP.Core;
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Collects the nodes of a parsed expression whose condition branches only read plain stored
    /// fields, so those branches can be evaluated cheaply, and gathers the fields those conditions
    /// use.
    /// </summary>
    public class TGSPOptimalFuncNodes
    {
        /* Public methods */
        public TGSPRefInfos AnalyzeParser(TGSPParser AParser) {
            TGSPRefInfos result = new TGSPRefInfos();
            DoHandleParserNode(AParser, result, AParser.Root);
            return result;
        }
        public void Clear() {
            FNodes.Clear();
        }

        /* Public properties */
        public int Count {
            get {
                return FNodes.Count;
            }
        }
        public TGSPOptimalFuncNode this[int AIndex] {
            get {
                return FNodes[AIndex];
            }
        }
        /* Private methods */
        private void DoHandleCASEFunc(TGSPParser AParser, TGSPRefInfos ARefFieldInfos, IGEPNode ANode) {
            // For CASE, parameter 0 is the tested value and the pairs start at index 1, so the
            // tested value must itself be simple or no branch is recorded.
            IGEPFunctionNode node = (IGEPFunctionNode)ANode;
            if (!IsSimpleCondition(AParser, node.Params[0])) {
                return;
            }
            int i = 1;
            TGSPOptimalFuncNode optimalNode = null;
            // Steps over condition/result pairs; with five parameters the loop visits only i = 1,
            // since i must stay at or below ParamCount - 3.
            for (; i <= node.ParamCount - 3; i += 2) {
                //需要判断是否为Else，case(x, 1, 2, 111111) else 111111，用常数的方式判断是Else
                if (i == node.ParamCount - 3 && IsConstNode(node.Params[i + 1]) && IsConstNode(node.Params[i + 2])) {
                    return;
                }
                //只有符合的才比较，因为case和where可以混用
                if (IsSimpleCondition(AParser, node.Params[i])) {
                    // The node is added once, on its first simple branch, and its tested value's
                    // fields are collected only then.
                    if (optimalNode == null) {
                        optimalNode = new TGSPOptimalFuncNode(ANode);
                        FNodes.Add(optimalNode);
                        DoAddOptimalField(AParser, ARefFieldInfos, node.Params[0]);
                    }
                    optimalNode.AddCondIndex(i);
                    DoAddOptimalField(AParser, ARefFieldInfos, node.Params[i]);
                }
            }
        }
        /// <summary>
        /// A constant right operand leaves nothing worth skipping, so the node is not recorded.
        /// </summary>
        private void DoHandleAndOrOperator(TGSPParser AParser, TGSPRefInfos ARefFieldInfos, IGEPNode ANode) {
            if (IsConstNode(ANode.RightChild)) {
                return;
            }
            if (IsSimpleCondition(AParser, ANode.LeftChild)) {
                FNodes.Add(new TGSPOptimalFuncNode(ANode));
                DoAddOptimalField(AParser, ARefFieldInfos, ANode.LeftChild);
            }
        }
        private void DoHandleIIFFunc(TGSPParser AParser, TGSPRefInfos ARefFieldInfos, IGEPNode ANode) {
            IGEPFunctionNode node = (IGEPFunctionNode)ANode;
            int i = 0;
            TGSPOptimalFuncNode optimalNode = null;
            // IIF has no tested value, so its condition/result pairs start at index 0.
            for (; i <= node.ParamCount - 3; i += 2) {
                if (i == node.ParamCount - 3 && IsConstNode(node.Params[i + 1]) && IsConstNode(node.Params[i + 2])) {
                    return;
                }
                if (IsSimpleCondition(AParser, node.Params[i])) {
                    if (optimalNode == null) {
                        optimalNode = new TGSPOptimalFuncNode(ANode);
                        FNodes.Add(optimalNode);
                    }
                    optimalNode.AddCondIndex(i);
                    DoAddOptimalField(AParser, ARefFieldInfos, node.Params[i]);
                }
            }
        }
        /// <summary>
        /// Appends every identifier in the subtree as a referenced variable; the same variable may
        /// be added more than once.
        /// </summary>
        public void DoAddOptimalField_DoCheck(TGSPParser AParser, TGSPRefInfos ARefFieldInfos, IGEPNode ANode) {
            switch (ANode.NodeType) {
                case TGEPNodeType.ntConst:
#if false // GEP has no NULL node type
                case TGEPNodeType.geNULL:
#endif
                default:
                    break;
                case TGEPNodeType.ntVar:
                    // Tag holds the identifier's index into the parser's VarInfos.
                    ARefFieldInfos.Add(AParser.VarInfos[(Int32)ANode.Tag]);
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    DoAddOptimalField_DoCheck(AParser, ARefFieldInfos, ANode.LeftChild);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    DoAddOptimalField_DoCheck(AParser, ARefFieldInfos, ANode.RightChild);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    DoAddOptimalField_DoCheck(AParser, ARefFieldInfos, ANode.LeftChild);
                    DoAddOptimalField_DoCheck(AParser, ARefFieldInfos, ANode.RightChild);
                    break;
                case TGEPNodeType.ntFunction:
                    IGEPFunctionNode funcNode = (IGEPFunctionNode)ANode;
                    for (int i = 0; i < funcNode.ParamCount; i++) {
                        DoAddOptimalField_DoCheck(AParser, ARefFieldInfos, funcNode.Params[i]);
                    }
                    break;
            }
        }
        private void DoAddOptimalField(TGSPParser AParser, TGSPRefInfos ARefFieldInfos, IGEPNode ANode) {
            BRITETIXDebug.Assert(ANode != null);
            DoAddOptimalField_DoCheck(AParser, ARefFieldInfos, ANode);
        }
        private void DoHandleParserNode(TGSPParser AParser, TGSPRefInfos ARefFieldInfos, IGEPNode ANode) {
            if (ANode == null) {
                return;
            }
            switch (ANode.NodeType) {
                case TGEPNodeType.ntConst:
                case TGEPNodeType.ntVar:
#if false // GEP has no NULL node type
                case TGEPNodeType.geNULL:
#endif
                default:
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    DoHandleParserNode(AParser, ARefFieldInfos, ANode.LeftChild);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    DoHandleParserNode(AParser, ARefFieldInfos, ANode.RightChild);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    // And/Or nodes are recorded first, then both sides are still walked so nested
                    // IIF, CASE or And/Or nodes are also found.
                    if (((TGEPOperatorNode)ANode).IsLogicalAndOp() || ((TGEPOperatorNode)ANode).IsLogicalOrOp()) {
                        DoHandleAndOrOperator(AParser, ARefFieldInfos, ANode);
                    }
                    DoHandleParserNode(AParser, ARefFieldInfos, ANode.LeftChild);
                    DoHandleParserNode(AParser, ARefFieldInfos, ANode.RightChild);
                    break;
                case TGEPNodeType.ntFunction:
                    IGEPFunctionNode funcNode = (IGEPFunctionNode)ANode;
                    // Function names are matched without regard to case.
                    if (((IGEPCustomFunction)funcNode.Func).Name.ToLower().Equals(("IIF").ToLower())) {
                        DoHandleIIFFunc(AParser, ARefFieldInfos, ANode);
                    } else if (((IGEPCustomFunction)funcNode.Func).Name.ToLower().Equals(("CASE").ToLower())) {
                        DoHandleCASEFunc(AParser, ARefFieldInfos, ANode);
                    }
                    for (int i = 0; i < funcNode.ParamCount; i++) {
                        DoHandleParserNode(AParser, ARefFieldInfos, funcNode.Params[i]);
                    }
                    break;
            }
        }
        /// <summary>
        /// Compares by reference, so only the exact node instance from the analysed tree matches;
        /// returns null when none does.
        /// </summary>
        public TGSPOptimalFuncNode Find(IGEPNode ANode) {
              for (int i = 0; i < FNodes.Count; i++)
            {
                if (FNodes[i].Node == ANode)
                {
                    return FNodes[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Clears result when any identifier is not a field or is a calculated, expression,
        /// null-expression or nested-table field; once result is false the remaining operands are
        /// skipped.
        /// </summary>
        public void IsSimpleCondition_DoCheck(TGSPParser AParser, IGEPNode ANode, ref bool result) {
            switch (ANode.NodeType) {
                case TGEPNodeType.ntConst:
#if false // GEP has no NULL node type
                case TGEPNodeType.geNULL:
#endif
                default:
                    break;
                case TGEPNodeType.ntVar:
                    TGSPRefVarInfo varInfo = AParser.VarInfos[(Int32)ANode.Tag];
                    if (varInfo.RefVarType() != TGSPRefVarType.rvtField ||
                        ((TGSPRefFieldInfo)varInfo).FieldSchema.FieldKind == TGSPFieldKind.fkCalc ||
                        ((TGSPRefFieldInfo)varInfo).FieldSchema.FieldKind == TGSPFieldKind.fkExpr ||
                        ((TGSPRefFieldInfo)varInfo).FieldSchema.FieldKind == TGSPFieldKind.fkNullExprData ||
                        ((TGSPRefFieldInfo)varInfo).FieldSchema.FieldKind == TGSPFieldKind.fkNestedTable){
                            result = false;
                    }
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    IsSimpleCondition_DoCheck(AParser, ANode.LeftChild, ref result);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    IsSimpleCondition_DoCheck(AParser, ANode.RightChild, ref result);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    IsSimpleCondition_DoCheck(AParser, ANode.LeftChild, ref result);
                    if (result) {
                        IsSimpleCondition_DoCheck(AParser, ANode.RightChild, ref result);
                    }
                    break;
                case TGEPNodeType.ntFunction:
                    IGEPFunctionNode funcNode = (IGEPFunctionNode)ANode;
                    for (int i = 0; i < funcNode.ParamCount; i++) {
                        IsSimpleCondition_DoCheck(AParser, funcNode.Params[i], ref result);
                        if (!result) {
                            break;
                        }
                    }
                    break;
            }
        }
        private bool IsSimpleCondition(TGSPParser AParser, IGEPNode ANode) {
            BRITETIXDebug.Assert(ANode != null);
            bool result = true;
            IsSimpleCondition_DoCheck(AParser, ANode, ref result);
            return result;
        }
        /// <summary>
        /// Any identifier makes the subtree non-constant; functions with only constant arguments
        /// still count as constant.
        /// </summary>
        public void IsConstNode_DoCheck(IGEPNode ANode, ref bool result) {
            switch (ANode.NodeType) {
                case TGEPNodeType.ntConst:
#if false // GEP has no NULL node type
                case TGEPNodeType.geNULL:
#endif
                default:
                    break;
                case TGEPNodeType.ntVar:
                    result = false;
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    IsConstNode_DoCheck(ANode.LeftChild, ref result);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    IsConstNode_DoCheck(ANode.RightChild, ref result);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    IsConstNode_DoCheck(ANode.LeftChild, ref result);
                    if (result) {
                        IsConstNode_DoCheck(ANode.RightChild, ref result);
                    }
                    break;
                case TGEPNodeType.ntFunction:
                    IGEPFunctionNode funcNode = (IGEPFunctionNode)ANode;
                    for (int i = 0; i < funcNode.ParamCount; i++) {
                        IsConstNode_DoCheck(funcNode.Params[i], ref result);
                        if (!result) {
                            break;
                        }
                    }
                    break;
            }
        }
        private bool IsConstNode(IGEPNode ANode) {
            BRITETIXDebug.Assert(ANode != null);
            bool result = true;
            IsConstNode_DoCheck(ANode, ref result);
            return result;
        }

        private List<TGSPOptimalFuncNode> FNodes;
        public TGSPOptimalFuncNodes() {
            FNodes = new List<TGSPOptimalFuncNode>();
        }
    }
}
