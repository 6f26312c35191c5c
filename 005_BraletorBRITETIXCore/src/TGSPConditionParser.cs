/*
 * Derives index-usable search information from a parsed condition. BuildOptimalInfo first asks
 * TGSPLogicalExprOptimal for a rewritten expression. When one comes back, a second parser of the
 * same runtime type is built from it and the information is built there; otherwise it is built on
 * this parser. The tree is split into OR branches, and each branch into AND terms. Each comparison
 * between a field variable and a constant or '?' variable becomes a TGSPConditionOptimalInfo, and
 * opposite bounds on one field are merged into a range. Unusable terms are kept as not-optimal
 * nodes, and the container is discarded when any OR branch yields no usable comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPConditionParser
        : TGSPParser
    {
        /// <summary>
        /// Set only by DoBuildOptimalInfoContainer. It is left null when any OR branch yields no
        /// usable comparison.
        /// </summary>
        protected TGSPConditionOptimalInfoContainer FOptimalInfoContainer;
        /// <summary>
        /// Parser over the rewritten expression from TGSPLogicalExprOptimal.Optimize. It is kept
        /// only when its own container was built, and is reset to null otherwise.
        /// </summary>
        protected TGSPConditionParser FOptimalParser;

        public TGSPConditionParser OptimalParser
        {
            // Returns the parser whose container is usable: this one when it built a container
            // itself, else the rewritten-expression parser, else null. Callers should read
            // OptimalInfoContainer from the returned parser, not from this one.
            get { return (FOptimalInfoContainer != null) ? this : ((FOptimalParser != null) ? FOptimalParser : null); }
        }

        /// <summary>
        /// Null until BuildOptimalInfo succeeds on this parser's own tree. When the information was
        /// built on the rewritten-expression parser instead, this stays null.
        /// </summary>
        public TGSPConditionOptimalInfoContainer OptimalInfoContainer
        {
            get
            {
                return FOptimalInfoContainer;
            }
        }


        public TGSPConditionParser(IGEPEngine AGEPEngine, string AExpression, IGEPQueryVarDataTypeEvent AOnQueryVarType,
            IGEPQueryConstValueEvent AOnQueryConstValue)
            : base(AGEPEngine, AExpression, AOnQueryVarType, AOnQueryConstValue)
        {
        }

        /// <summary>
        /// Meant to run at most once per parser, as the asserts check. Both callbacks are handed to
        /// the second parser's constructor so that its variables resolve the same way as this
        /// one's.
        /// </summary>
        public void BuildOptimalInfo(IGEPQueryVarDataTypeEvent AOnQueryVarType, IGEPQueryConstValueEvent AOnQueryConstValue)
        {
            BRITETIXDebug.Assert(FOptimalParser == null, "");
            BRITETIXDebug.Assert(FOptimalInfoContainer == null, "");

            // An empty result means no rewrite was produced, so the original tree is analysed
            // directly.
            string AOptimalExpression = TGSPLogicalExprOptimal.Optimize(this);
            if (String.IsNullOrEmpty(AOptimalExpression))
            {
                DoBuildOptimalInfoContainer();
            }
            else
            {
                // Activator.CreateInstance with this.GetType() keeps the subclass type, so a
                // derived parser's overrides such as TransFieldDataType also apply to the
                // rewritten tree. The derived type therefore needs a public constructor with this
                // same four-argument signature.
                FOptimalParser = (TGSPConditionParser)Activator.CreateInstance(this.GetType(),
                    new Object[] { Parser.Engine, AOptimalExpression, AOnQueryVarType, AOnQueryConstValue });
                FOptimalParser.DoBuildOptimalInfoContainer();
                if (FOptimalParser.FOptimalInfoContainer == null)
                {
                    FOptimalParser = null;
                }
            }
        }

        private void DoBuildOptimalInfoContainer()
        {
            // Created up front and reset to null at the end if nothing was collected, so a
            // non-null container always holds at least one entry.
            FOptimalInfoContainer = new TGSPConditionOptimalInfoContainer();

            TGSPLogicalOperatorType AOperatorType;

            // Iterative walk over the OR chain. Each OR node pushes its right child before its
            // left, so branches are handled left to right, and any other node is one branch. For
            // (a OR (b AND c)) OR d the branches are a, then b AND c, then d.
            Stack AStack = new Stack();
            AStack.Push(Root);
            while (AStack.Count > 0)
            {
                IGEPNode ANode = (IGEPNode)AStack.Pop();
                AOperatorType = TGSPLogicalExprOptimal.LogicalOperatorType(ANode);
                if (AOperatorType == TGSPLogicalOperatorType.lotOr)
                {
                    AStack.Push(ANode.RightChild);
                    AStack.Push(ANode.LeftChild);
                    continue;
                }

                TGSPConditionOptimalInfos AOptimalInfos = DoBuildOptimalInfos(ANode);
                if (AOptimalInfos != null)
                {
                    FOptimalInfoContainer.Add(AOptimalInfos);
                }
                else
                {
                    // One branch without a usable comparison makes everything collected so far
                    // worthless. All entries are dropped and the walk stops, which leaves the
                    // container null below.
                    FOptimalInfoContainer.Clear();
                    break;
                }
            }
            if (FOptimalInfoContainer.Count == 0)
            {
                FOptimalInfoContainer = null;
            }
        }


        /// <summary>
        /// Treats literal constants, and variables whose code starts with '?', as the constant side
        /// of a comparison; the latter are later recorded by their TGSPRefParamInfo index. A unary
        /// + or - counts when its operand does, checked recursively. Such a node is evaluated here,
        /// before the builders below read its Data.
        /// </summary>
        public bool DoBuildOptimalInfos_IsConstNode(IGEPNode ANode)
        {
            bool result = (ANode.NodeType == TGEPNodeType.ntConst)
                || ((ANode.NodeType == TGEPNodeType.ntVar) && (((IGEPVarNode)ANode).VarCode[0] == '?'));
            if (result)
            {
                return result;
            }

            if (ANode.NodeType == TGEPNodeType.ntRightParamUnaryOperator)
            {
                IGEPUnaryOperator AOperator = ((IGEPUnaryOperatorNode)ANode).Operator;
                if ((AOperator.Name == "-") || (AOperator.Name == "+"))
                {
                    result = DoBuildOptimalInfos_IsConstNode(ANode.RightChild);
                    if (result)
                    {
                        ANode.Evaluate();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Merges a second bound into an entry that already holds the opposite one, turning it into
        /// ctRange. For x &lt; 10 followed by x &gt;= 3, the entry keeps ToValue 10 with ToEqual
        /// false and gains FromValue 3 with FromEqual true, that is 3 &lt;= x &lt; 10.
        /// </summary>
        public void DoBuildOptimalInfos_DoCombineOptimalInfo(TGSPConditionOptimalInfo AOptimalInfo,
            TGSPLogicalOperatorType AOperatorType, IGEPNode AVarNode, IGEPNode AConstNode)
        {
            // -1 marks a literal bound, while a '?' bound stores its parameter index. This one
            // variable fills whichever side, From or To, the operator sets.
            int FromParamIndex;
            if (AConstNode.NodeType == TGEPNodeType.ntVar)
            {
                FromParamIndex = ((TGSPRefParamInfo)VarInfos[(int)AConstNode.Tag]).Index;
            }
            else
            {
                FromParamIndex = -1;
            }

            TGSPLogicalOperatorType AFieldOperatorType = AOperatorType;
            switch (AFieldOperatorType)
            {
                case TGSPLogicalOperatorType.lotGreaterThan:
                    BRITETIXDebug.Assert(AOptimalInfo.FromValue == null, "");
                    AOptimalInfo.FromValue = AConstNode.Data;
                    AOptimalInfo.FromEqual = false;
                    AOptimalInfo.FromParamIndex = FromParamIndex;
                    break;
                case TGSPLogicalOperatorType.lotGreaterEqual:
                    BRITETIXDebug.Assert(AOptimalInfo.FromValue == null, "");
                    AOptimalInfo.FromValue = AConstNode.Data;
                    AOptimalInfo.FromEqual = true;
                    AOptimalInfo.FromParamIndex = FromParamIndex;
                    break;
                case TGSPLogicalOperatorType.lotLessThan:
                    BRITETIXDebug.Assert(AOptimalInfo.ToValue == null, "");
                    AOptimalInfo.ToValue = AConstNode.Data;
                    AOptimalInfo.ToEqual = false;
                    AOptimalInfo.ToParamIndex = FromParamIndex;
                    break;
                case TGSPLogicalOperatorType.lotLessEqual:
                    BRITETIXDebug.Assert(AOptimalInfo.ToValue == null, "");
                    AOptimalInfo.ToValue = AConstNode.Data;
                    AOptimalInfo.ToEqual = true;
                    AOptimalInfo.ToParamIndex = FromParamIndex;
                    break;
                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
            AOptimalInfo.CompareType = TGSPCompareType.ctRange;
        }

        /// <summary>
        /// Appends a new single-condition entry for the field in AVarNode, with the operator
        /// already normalised so the field reads first. Equal, in and the greater-than variants
        /// fill the From side; the less-than variants fill the To side. Any other operator leaves
        /// only RefInfo and FieldSchema set.
        /// </summary>
        public void DoBuildOptimalInfos_DoAddOptimalInfo(TGSPLogicalOperatorType AOperatorType, IGEPNode AVarNode,
            IGEPNode AConstNode, TGSPConditionOptimalInfos result)
        {
            TGSPConditionOptimalInfo AOptimalInfo = new TGSPConditionOptimalInfo();
            int ParamIndex;
            if (AConstNode.NodeType == TGEPNodeType.ntVar)
            {
                ParamIndex = ((TGSPRefParamInfo)VarInfos[(int)AConstNode.Tag]).Index;
            }
            else
            {
                ParamIndex = -1;
            }

            // A variable node's Tag is its index into VarInfos. The caller has already checked
            // that this entry is a TGSPRefFieldInfo, which the cast relies on.
            AOptimalInfo.RefInfo = VarInfos[(int)AVarNode.Tag];
            AOptimalInfo.FieldSchema = ((TGSPRefFieldInfo)AOptimalInfo.RefInfo).FieldSchema;
            TGSPLogicalOperatorType AFieldOperatorType = AOperatorType;
            switch (AFieldOperatorType)
            {
                case TGSPLogicalOperatorType.lotEqual:
                    AOptimalInfo.FromValue = AConstNode.Data;
                    AOptimalInfo.FromEqual = true;
                    AOptimalInfo.FromParamIndex = ParamIndex;
                    AOptimalInfo.CompareType = TGSPCompareType.ctEqual;
                    break;
                case TGSPLogicalOperatorType.lotIn:
                    AOptimalInfo.FromValue = AConstNode.Data;
                    AOptimalInfo.FromEqual = true;
                    AOptimalInfo.FromParamIndex = ParamIndex;
                    AOptimalInfo.CompareType = TGSPCompareType.ctIn;
                    break;
                case TGSPLogicalOperatorType.lotGreaterThan:
                    AOptimalInfo.FromValue = AConstNode.Data;
                    AOptimalInfo.FromEqual = false;
                    AOptimalInfo.FromParamIndex = ParamIndex;
                    AOptimalInfo.CompareType = TGSPCompareType.ctGreaterThan;
                    break;
                case TGSPLogicalOperatorType.lotLessThan:
                    AOptimalInfo.ToValue = AConstNode.Data;
                    AOptimalInfo.ToEqual = false;
                    AOptimalInfo.ToParamIndex = ParamIndex;
                    AOptimalInfo.CompareType = TGSPCompareType.ctLessThan;
                    break;
                case TGSPLogicalOperatorType.lotGreaterEqual:
                    AOptimalInfo.FromValue = AConstNode.Data;
                    AOptimalInfo.FromEqual = true;
                    AOptimalInfo.FromParamIndex = ParamIndex;
                    AOptimalInfo.CompareType = TGSPCompareType.ctGreaterEqual;
                    break;
                case TGSPLogicalOperatorType.lotLessEqual:
                    AOptimalInfo.ToValue = AConstNode.Data;
                    AOptimalInfo.ToEqual = true;
                    AOptimalInfo.ToParamIndex = ParamIndex;
                    AOptimalInfo.CompareType = TGSPCompareType.ctLessEqual;
                    break;
            }
            result.AddOptimalInfo(AOptimalInfo);
        }

        /// <summary>
        /// Classifies one comparison. It finds the constant side and checks that the other side is
        /// a field variable. It then adds a new entry, merges a bound into the field's existing
        /// entry, or records the node as not optimal.
        /// </summary>
        public void DoBuildOptimalInfos_DoHandleCompareNode(IGEPNode ANode, TGSPLogicalOperatorType AOperatorType, TGSPConditionOptimalInfos result)
        {
            IGEPNode AConstNode, AVarNode;
            // With the constant on the left, the operator is mirrored so it reads field-first: 5 <
            // x is handled as x > 5. Equal and in keep their type. When both sides count as
            // constant, the left one is taken.
            if (DoBuildOptimalInfos_IsConstNode(ANode.LeftChild))
            {
                AConstNode = ANode.LeftChild;
                AVarNode = ANode.RightChild;
                switch (AOperatorType)
                {
                    case TGSPLogicalOperatorType.lotGreaterThan:
                        AOperatorType = TGSPLogicalOperatorType.lotLessThan;
                        break;
                    case TGSPLogicalOperatorType.lotLessThan:
                        AOperatorType = TGSPLogicalOperatorType.lotGreaterThan;
                        break;
                    case TGSPLogicalOperatorType.lotGreaterEqual:
                        AOperatorType = TGSPLogicalOperatorType.lotLessEqual;
                        break;
                    case TGSPLogicalOperatorType.lotLessEqual:
                        AOperatorType = TGSPLogicalOperatorType.lotGreaterEqual;
                        break;
                }
            }
            else if (DoBuildOptimalInfos_IsConstNode(ANode.RightChild))
            {
                AConstNode = ANode.RightChild;
                AVarNode = ANode.LeftChild;
            }
            else
            {
                AConstNode = null;
                AVarNode = null;
            }

            // The other side must be a plain variable bound to a table field. Other variable kinds
            // and composite expressions go to the not-optimal list.
            if ((AConstNode != null) && (AVarNode != null) && (AVarNode.NodeType == TGEPNodeType.ntVar) &&
                (VarInfos[(int)AVarNode.Tag] is TGSPRefFieldInfo))
            {
                TGSPRefFieldInfo AFieldInfo = (TGSPRefFieldInfo)VarInfos[(int)AVarNode.Tag];
                // An existing entry for this field decides whether a bound is merged or added as a
                // new entry. The index-field check below applies only when no entry is found.
                TGSPConditionOptimalInfo AOptimalInfo = result.FindOptimalInfo(AFieldInfo);
                if (AOptimalInfo != null)
                {
                    TGSPLogicalOperatorType AFieldOperatorType = AOperatorType;
                    switch (AFieldOperatorType)
                    {
                        case TGSPLogicalOperatorType.lotEqual:
                        case TGSPLogicalOperatorType.lotIn:
                            {
                                DoBuildOptimalInfos_DoAddOptimalInfo(AOperatorType, AVarNode, AConstNode, result);
                                break;                            
                            }
                        case TGSPLogicalOperatorType.lotGreaterThan:
                        case TGSPLogicalOperatorType.lotGreaterEqual:
                            {
                                // A lower bound merges only into an entry that is so far a pure
                                // upper bound. If the entry is an equality, an in test, another
                                // lower bound or already a range, a separate entry is added
                                // instead.
                                if ((AOptimalInfo.CompareType == TGSPCompareType.ctLessThan)
                                        || (AOptimalInfo.CompareType == TGSPCompareType.ctLessEqual))
                                {
                                    DoBuildOptimalInfos_DoCombineOptimalInfo(AOptimalInfo, AOperatorType, AVarNode, AConstNode);
                                }
                                else
                                {
                                    DoBuildOptimalInfos_DoAddOptimalInfo(AOperatorType, AVarNode, AConstNode, result);
                                }                                
                                break;
                            }
                        case TGSPLogicalOperatorType.lotLessThan:
                        case TGSPLogicalOperatorType.lotLessEqual:
                            {
                                if ((AOptimalInfo.CompareType == TGSPCompareType.ctGreaterThan)
                                        || (AOptimalInfo.CompareType == TGSPCompareType.ctGreaterEqual))
                                {
                                    DoBuildOptimalInfos_DoCombineOptimalInfo(AOptimalInfo, AOperatorType, AVarNode, AConstNode);
                                }
                                else
                                {
                                    DoBuildOptimalInfos_DoAddOptimalInfo(AOperatorType, AVarNode, AConstNode, result);
                                }                                
                                break;
                            }
                        default:
                            {
                                BRITETIXDebug.Assert(false, "");
                                break;
                            }
                    }
                    
                }
                else
                {
                    // A field's first comparison is usable only when its schema marks it as an
                    // index field; otherwise the whole term is kept as not optimal.
                    if (AFieldInfo.FieldSchema.IsIndexField)
                    {
                        DoBuildOptimalInfos_DoAddOptimalInfo(AOperatorType, AVarNode, AConstNode, result);
                    }
                    else
                    {
                        result.AddNotOptimalNode(ANode);
                    }
                }
            }
            else
            {
                result.AddNotOptimalNode(ANode);
            }
        }

        /// <summary>
        /// Collects the entries for one OR branch by splitting it on AND, left term first, using
        /// the same stack pattern as the OR walk. Comparison operators go through
        /// DoHandleCompareNode; anything else, such as a nested OR or a function call, becomes a
        /// not-optimal node. Returns null when no term gave an entry, which makes the caller drop
        /// the whole container.
        /// </summary>
        private TGSPConditionOptimalInfos DoBuildOptimalInfos(IGEPNode ARootNode)
        {
            TGSPConditionOptimalInfos result = new TGSPConditionOptimalInfos();

            TGSPLogicalOperatorType AOperatorType;

            Stack AStack = new Stack();
            AStack.Push(ARootNode);
            while (AStack.Count > 0)
            {
                IGEPNode ANode = (IGEPNode)AStack.Pop();
                AOperatorType = TGSPLogicalExprOptimal.LogicalOperatorType(ANode);
                if (AOperatorType == TGSPLogicalOperatorType.lotAnd)
                {
                    AStack.Push(ANode.RightChild);
                    AStack.Push(ANode.LeftChild);
                    continue;
                }

                switch (AOperatorType)
                {
                    case TGSPLogicalOperatorType.lotGreaterThan:
                    case TGSPLogicalOperatorType.lotLessThan:
                    case TGSPLogicalOperatorType.lotGreaterEqual:
                    case TGSPLogicalOperatorType.lotLessEqual:
                    case TGSPLogicalOperatorType.lotEqual:
                    case TGSPLogicalOperatorType.lotIn:
                        {
                            DoBuildOptimalInfos_DoHandleCompareNode(ANode, AOperatorType, result);
                            break;
                        }
                    default:
                        {
                            result.AddNotOptimalNode(ANode);
                            break;
                        }
                }
            }

            if (result.OptimalInfoCount == 0)
            {
                result = null;
            }
            return result;
        }


        /// <summary>
        /// Turns on field type conversion in the base parser. Field variables get their type passed
        /// through BRITETIXHelper.TransProviderDataType, and variable lookup tells
        /// provider-function parameters apart from other uses of the same field.
        /// </summary>
        protected override bool TransFieldDataType()
        {
            bool result = true;
            return result;
        }

    }
}
