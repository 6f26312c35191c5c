using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Marks which parser variables a formula actually reads, skipping IIF and CASE branches and
    /// AND and OR right operands that evaluation would not reach.
    /// </summary>
    public class TGSPOptimalFuncHandler : IGEPQueryVarValueEvent
    {
        private TGSPRecord FRecord = null;
        private TGSPTable FTable = null;
        private TGSPParser FParser = null;
        private TGSPOptimalFuncNodes FOptimalNodes = null;

        /// <summary>
        /// A null or invalid condition counts as false, so its branch is treated as not taken.
        /// </summary>
        private bool DoEvalCondition(IGEPNode ANode)
        {
            // The handler is set before every evaluation so variable lookups come back to this
            // record or table.
            FParser.Parser.OnQueryVarValue = this;
            ANode.Evaluate();
            if (ANode.IsInvalid || ANode.IsNull)
                return false;

            return ANode.AsBoolean;
        }

        private IGEPData DoEvalNode(IGEPNode ANode)
        {
            FParser.Parser.OnQueryVarValue = this;
            ANode.Evaluate();
            IGEPData LData = ANode.Data;

            return LData;
        }

        private void DoHandleANDOperator(TGSPOptimalFuncNode AOptimalNode, ref List<bool> AResult)
        {
            // The left operand is always read, so its variables are marked before it is evaluated.
            DoHandleNode(AOptimalNode.Node.LeftChild, ref AResult);

            // When the left side is false the right side is never reached, so its variables stay
            // unmarked.
            if (!DoEvalCondition(AOptimalNode.Node.LeftChild))
            {
                return;
            }

            DoHandleNode(AOptimalNode.Node.RightChild, ref AResult);
        }

        /// <summary>
        /// CASE parameters are laid out as subject, then value and result pairs, then a default.
        /// With 6 parameters the pairs are 1-2 and 3-4, and 5 is the default.
        /// </summary>
        private void DoHandleCASEFunc(TGSPOptimalFuncNode AOptimalNode, ref List<bool> AResult)
        {
            int LIndex = 0;
            IGEPData LData1;
            IGEPData LData2;
            IGEPFunctionNode LNode = (IGEPFunctionNode)AOptimalNode.Node;

            DoHandleNode(LNode.Params[0], ref AResult);
            LData1 = DoEvalNode(LNode.Params[0]);
            for (LIndex = 1; LIndex <= LNode.ParamCount - 3; LIndex += 2)
            {
                DoHandleNode(LNode.Params[LIndex], ref AResult);

                // A value the optimal node does not list cannot be decided here, so its result is
                // marked as possibly read and the scan goes on.
                if (!AOptimalNode.Exists(LIndex))
                {
                    DoHandleNode(LNode.Params[LIndex + 1], ref AResult);
                    continue;
                }

                LData2 = DoEvalNode(LNode.Params[LIndex]);
                if (IsSameValue(LData1, LData2))
                {
                    DoHandleNode(LNode.Params[LIndex + 1], ref AResult);
                    // The first matching value ends the scan, so later pairs and the default stay
                    // unmarked.
                    return;
                }
            }

            // After the loop LIndex points at the default parameter, which is reached only when no
            // value matched.
            DoHandleNode(LNode.Params[LIndex], ref AResult);
        }

        /// <summary>
        /// IIF parameters come as condition and result pairs followed by a final else value. With 5
        /// parameters the pairs are 0-1 and 2-3, and 4 is the else value.
        /// </summary>
        private void DoHandleIIFFunc(TGSPOptimalFuncNode AOptimalNode, ref List<bool> AResult)
        {
            int LIndex;
            IGEPFunctionNode LNode = (IGEPFunctionNode)AOptimalNode.Node;

            for (LIndex = 0; LIndex <= LNode.ParamCount - 3; LIndex += 2)
            {
                DoHandleNode(LNode.Params[LIndex], ref AResult);

                if (!AOptimalNode.Exists(LIndex))
                {
                    DoHandleNode(LNode.Params[LIndex + 1], ref AResult);
                    continue;
                }
                
                if (DoEvalCondition(LNode.Params[LIndex]))
                {
                    DoHandleNode(LNode.Params[LIndex + 1], ref AResult);
                    return;
                }
            }

            // LIndex ends on the else parameter, marked only when no decidable condition was true.
            DoHandleNode(LNode.Params[LIndex], ref AResult);
        }

        private void DoHandleNode(IGEPNode ANode, ref List<bool> AResult)
        {
            int i;
            IGEPFunctionNode LFuncNode;
            TGEPOperatorNode LOperatorNode;
            TGSPOptimalFuncNode LOptimalNode;

            switch (ANode.NodeType)
            {
                case TGEPNodeType.ntFunction:
                    LFuncNode = (IGEPFunctionNode)ANode;
                    // Only function and operator nodes listed in the optimal node set are pruned;
                    // all others have every child visited.
                    LOptimalNode = FOptimalNodes.Find(ANode);
                    if (LOptimalNode != null)
                    {
                        string LFuncName = ((IGEPCustomFunction)LFuncNode.Func).Name;
                        if (LFuncName.ToLower().Equals("IIF".ToLower()))
                        {
                            DoHandleIIFFunc(LOptimalNode, ref AResult);
                        }
                        else if (LFuncName.ToLower().Equals("CASE".ToLower()))
                        {
                            DoHandleCASEFunc(LOptimalNode, ref AResult);
                        }
                        else
                        {
                            // Listed function nodes are expected to be only IIF or CASE.
                            BRITETIXDebug.Assert(false, "");
                        }
                    }
                    else
                    {
                        for (i = 0; i < LFuncNode.ParamCount; i++)
                        {
                            DoHandleNode(LFuncNode.Params[i], ref AResult);
                        }
                    }
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    LOptimalNode = FOptimalNodes.Find(ANode);
                    if (LOptimalNode != null)
                    {
                        LOperatorNode = (TGEPOperatorNode)ANode;
                        if (LOperatorNode.IsLogicalAndOp())
                        {
                            DoHandleANDOperator(LOptimalNode, ref AResult);
                        }
                        else if (LOperatorNode.IsLogicalOrOp())
                        {
                            DoHandleOROperator(LOptimalNode, ref AResult);
                        }
                        else
                        {
                            BRITETIXDebug.Assert(false, "");
                        }
                    }
                    else
                    {
                        DoHandleNode(ANode.LeftChild, ref AResult);
                        DoHandleNode(ANode.RightChild, ref AResult);
                    }
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    DoHandleNode(ANode.LeftChild, ref AResult);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    DoHandleNode(ANode.RightChild, ref AResult);
                    break;
                case TGEPNodeType.ntVar:
                    // The variable node's Tag holds its index into the parser's variable list and
                    // into AResult.
                    AResult[(int)ANode.Tag] = true;
                    break;
                default:
                    //Do Nothing.
                    break;
            }
        }

        private void DoHandleOROperator(TGSPOptimalFuncNode AOptimalNode, ref List<bool> AResult)
        {
            DoHandleNode(AOptimalNode.Node.LeftChild, ref AResult);

            // A true left side is enough for OR, so the right side is never reached and is left
            // unmarked.
            if (DoEvalCondition(AOptimalNode.Node.LeftChild))
            {
                return;
            }

            DoHandleNode(AOptimalNode.Node.RightChild, ref AResult);
        }

        #region IGEPQueryVarValueEvent Members

        public void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
        {
            // Only field references are expected here; the record is resolved from the instance
            // record when set, otherwise from the table.
            TGSPRefVarInfo LRefVarInfo = FParser.VarInfos[(int)((IGEPNode)ANode).Tag];
            BRITETIXDebug.Assert(LRefVarInfo.RefVarType() == TGSPRefVarType.rvtField, "");

            TGSPRecord LRecord;
            if (FRecord != null)
            {
                LRecord = FRecord.GetMasterRecordObj(LRefVarInfo);
            }
            else if (FTable != null)
            {
                LRecord = FTable.GetMasterRecordObj(LRefVarInfo);
            }
            else
            {
                // caller error.
                BRITETIXDebug.Assert(false, "");
                LRecord = null;
            }

            BRITETIXModelUtils.DoRefField(ANode, (TGSPRefFieldInfo)LRefVarInfo, LRecord);
        }

        #endregion

        #region Class Method

        public static List<bool> Execute(TGSPRecord ARecord, TGSPParser AParser, TGSPOptimalFuncNodes AOptimalFuncNodes)
        {
            List<bool> LResult = new List<bool>();

            BRITETIXDebug.Assert(ARecord != null, "");
            BRITETIXDebug.Assert(AParser != null, "");

            // An empty list is returned when there is nothing to prune, unlike the list of
            // VarCount entries otherwise; callers must tell these two cases apart.
            if (AOptimalFuncNodes == null)
            {
                return LResult;
            }

            if (AOptimalFuncNodes.Count == 0)
            {
                return LResult;
            }

            //initial LResult for all var with false
            for (int i = 0; i < AParser.VarCount; i++)
            {
                LResult.Add(false);
            }

            TGSPOptimalFuncHandler LHandler = new TGSPOptimalFuncHandler();
            LHandler.FRecord = ARecord;
            LHandler.FParser = AParser;
            LHandler.FOptimalNodes = AOptimalFuncNodes;
            LHandler.DoHandleNode(LHandler.FParser.Root, ref LResult);

            return LResult;
        }

        public static List<bool> Execute(TGSPTable ATable, TGSPParser AParser, TGSPOptimalFuncNodes AOptimalFuncNodes)
        {
            List<bool> LResult = new List<bool>();

            BRITETIXDebug.Assert(ATable != null, "");
            BRITETIXDebug.Assert(AParser != null, "");

            if (AOptimalFuncNodes == null)
            {
                return LResult;
            }

            if (AOptimalFuncNodes.Count == 0)
            {
                return LResult;
            }

            //initial LResult for all var with false
            for (int i = 0; i < AParser.VarCount; i++)
            {
                LResult.Add(false);
            }

            TGSPOptimalFuncHandler LHandler = new TGSPOptimalFuncHandler();
            LHandler.FTable = ATable;
            LHandler.FParser = AParser;
            LHandler.FOptimalNodes = AOptimalFuncNodes;
            LHandler.DoHandleNode(LHandler.FParser.Root, ref LResult);

            return LResult;
        }
        #endregion

        private bool IsSameValue(IGEPData AData1, IGEPData AData2)
        {
            bool LResult;

            // Two nulls match; a null against a non-null never does.
            if (AData1.IsNull)
            {
                LResult = AData2.IsNull;
            }
            else if (AData2.IsNull)
            {
                LResult = false;
            }
            else
            {
                switch (AData1.DataType)
                {
                    case GEPConsts.edtBlob:
                        // A non-null BLOB never matches, since AData2 is known to be non-null at
                        // this point.
                        LResult = AData2.IsNull;
                        break;
                    case TGEPDataType.dtInteger:
#if false // no GEP data type has this code
                    case (int)TGEPDataType.gdRowIndex:
#endif
                        LResult = AData1.AsInteger == AData2.AsInteger;
                        break;
                    case TGEPDataType.dtFloat:
#if false // no GEP data type has these codes
                    case (int)TGEPDataType.gdCurrency:
                    case (int)TGEPDataType.gdRowRect:
                    case (int)TGEPDataType.gdRowPoint:
#endif
                        // Float-like types are compared with SameValue rather than ==, so values
                        // that differ by tiny rounding still match.
                        LResult = GrandSysUtils.SameValue(AData1.AsFloat, AData2.AsFloat);
                        break;
                    case TGEPDataType.dtBoolean:
#if false // no GEP data type has this code
                    case (int)TGEPDataType.gdColIndex:
#endif
                        LResult = AData1.AsBoolean == AData2.AsBoolean;
                        break;
                    case TGEPDataType.dtString:
#if false // no GEP data type has this code
                    case (int)TGEPDataType.gdCollection:
#endif
                        LResult = AData1.AsString == AData2.AsString;
                        break;
                    default:
                        BRITETIXDebug.Assert(false, "");
                        LResult = false;
                        break;
                }
            }

            return LResult;
        }
    }
}
