/*
 * Wraps the base expression parser and acts as its callback for variable types, constant values,
 * variable values and token output. While an expression is set, each distinct variable is
 * registered once in FVarInfos, and its node's Tag is replaced by that list index. The caller's
 * own type and constant callbacks are reached through a TGSPSetExprParam passed as the info
 * object. Evaluation and text generation then take a TGSPVerticeList indexed by the same numbers
 * to supply provider values or rewrite tokens. TransNullConst replaces null constants compared
 * with foreign-key or enum fields by string constants and returns the regenerated text.
 */
using System;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{    
    public class TGSPParser
        : BRITETIXCustomExprParser,
        IGEPQueryVarValueEvent,
        IGEPQueryConstValueEvent,
        IGEPTransTokenEvent,
        IGEPQueryVarDataTypeEvent
    {
        /// <summary>
        /// DataTypeUnknown is the result that leaves a variable unregistered. DataTypeNull together
        /// with NullEmptyString identifies the constant that TransNullConst replaces, and
        /// DataTypeString is the type of its replacement.
        /// </summary>
        private const byte DataTypeUnknown = 0;
        private const byte DataTypeString = 1;
        private const byte DataTypeNull = 10;
        private const int NullEmptyString = -1;

        /// <summary>
        /// Registry of distinct variables in first-seen order. After parsing, a variable node's Tag
        /// holds its index here, and the same index selects its entry in any TGSPVerticeList.
        /// </summary>
        private List<TGSPRefVarInfo> FVarInfos = new List<TGSPRefVarInfo>();

        public string Expression
        {
            // Regenerates the text with no vertex list, so OnTransToken writes every variable as
            // its FullCode.
            get { return Parser.GetExpression(this, null); }
        }

        public int VarCount
        {
            get
            {
                return (FVarInfos == null) ? 0 : FVarInfos.Count;
            }
        }

        public List<TGSPRefVarInfo> VarInfos
        {
            get
            {
                return FVarInfos;
            }
        }


        public TGSPParser(IGEPEngine AGEPEngine, string AExpression, IGEPQueryVarDataTypeEvent AOnQueryVarType,
             IGEPQueryConstValueEvent AOnQueryConstValue)
            : base(AGEPEngine, AExpression, AOnQueryVarType, AOnQueryConstValue)
        {
        }

        /// <summary>
        /// Forwards constant lookups to the caller's callback stored in the TGSPSetExprParam. When
        /// that callback is absent, AValue is left as the parser passed it.
        /// </summary>
        public virtual void OnQueryConstValue(String AConstCode, ref String AValue, Object AInfo)
        {
            BRITETIXDebug.Assert(AInfo != null, "");
            if (((TGSPSetExprParam)AInfo).OnQueryConstValue != null)
            {
                ((TGSPSetExprParam)AInfo).OnQueryConstValue.OnQueryConstValue(AConstCode, ref AValue, null);
            }
        }

        /// <summary>
        /// Chooses the text for one variable token. A row-reference macro prints its caption, and a
        /// caption with commas is wrapped when the node stands alone or is an operator operand: a
        /// caption a,b becomes (a + b). Other providers print their code, prefixed by the
        /// variable's RefPath and a dot when it has one. Without a provider, FullCode is used.
        /// </summary>
        private void OnTransToken_DoSetToken(IGEPNode ANode, ref String AToken, TGSPCustomProvider AProvider)
        {
            if (AProvider != null)
            {
                if (AProvider.ProviderType == TGSPProviderType.ptRowRefMacro)
                {
                    AToken = AProvider.ProviderCaption;
                    if ((ANode.Parent == null || ANode.Parent.NodeType == TGEPNodeType.ntBinaryOperator
                          || ANode.Parent.NodeType == TGEPNodeType.ntRightParamUnaryOperator)
                       && (AToken.IndexOf(',') != -1))
                    {
                        AToken = '(' + AToken.Replace(",", " +") + ')';
                    }
                }
                else if (String.IsNullOrEmpty(VarInfos[(int)ANode.Tag].RefPath))
                {
                    AToken = AProvider.Code;
                }
                else
                {
                    AToken = VarInfos[(int)ANode.Tag].RefPath + '.' + AProvider.Code;
                }
            }
            else
            {
                AToken = VarInfos[(int)ANode.Tag].FullCode;
            }
        }


        public virtual void OnTransToken(IGEPNode ANode, ref String AToken, Object AInfo)
        {
            // Only variable nodes are rewritten; other tokens keep the parser's text.
            if (ANode.NodeType != TGEPNodeType.ntVar)
            {
                return;
            }

            int NodeIndex = (int)ANode.Tag;
            BRITETIXDebug.Assert((NodeIndex >= 0) && (NodeIndex < VarCount), "");

            // AInfo is the TGSPVerticeList given to TransExpression. A null list, or a null entry
            // at the node's index, falls back to FullCode.
            if (AInfo == null)
            {
                OnTransToken_DoSetToken(ANode, ref AToken, null);
                return;
            }

            if (((TGSPVerticeList)AInfo)[NodeIndex] == null)
            {
                OnTransToken_DoSetToken(ANode, ref AToken, null);
                return;
            }
            OnTransToken_DoSetToken(ANode, ref AToken, ((TGSPProviderVertice)((TGSPVerticeList)AInfo)[NodeIndex]).Provider);
        }

        /// <summary>
        /// Resolves a variable's type during parsing. A code seen before reuses its index.
        /// Otherwise the caller's callback is asked and must leave a TGSPRefVarInfo in the node's
        /// Tag, which is then stored in FVarInfos and replaced by its index.
        /// </summary>
        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, Object AInfo)
        {
            ADataType = DataTypeUnknown;
            // Bracketed condition macro codes are normalised first: the macro code is upper-cased
            // and the format string translated. This lets differently cased spellings match the
            // exact comparison in the lookup.
            if (ANode.VarCode.IndexOf('[') >= 0)
            {
                ANode.VarCode = DoGetVarType_FormatConditionMacroCode(ANode.VarCode);
            }

            int VarIndex = DoGetVarType_GetVarIndex(ANode.VarCode, ANode);
            if (VarIndex != -1)
            {
                /* 表达式中已经出现的变量 */
                ADataType = FVarInfos[VarIndex].DataType;
                ANode.Tag = VarIndex;
                return;
            }

            BRITETIXDebug.Assert(AInfo != null, "");
            if (((TGSPSetExprParam)AInfo).OnQueryVarType != null)
            {
                ((TGSPSetExprParam)AInfo).OnQueryVarType.OnQueryVarDataType(ANode, out ADataType, null);
            }
            // An unknown type returns without registering the variable and without changing its
            // Tag.
            if (ADataType == DataTypeUnknown)
            {
                return;
            }

            // The TGSPRefVarInfo left in Tag by the caller's callback is read here, before Tag is
            // overwritten with the index below.
            TGSPRefVarInfo VarInfo = (TGSPRefVarInfo)ANode.Tag;
            // When a subclass enables TransFieldDataType, a field used outside a provider function
            // parameter has its type converted by TransProviderDataType. Provider function
            // parameters and non-field variables keep the type the callback reported.
            if (((VarInfo is TGSPRefFieldInfo) && TransFieldDataType()) && !BRITETIXTableSchemaUtils.IsProviderFuncParam(ANode))
            {
                VarInfo.DataType = BRITETIXHelper.TransProviderDataType(VarInfo.DataType);
                ADataType = VarInfo.DataType;
            }
            else
            {
                VarInfo.DataType = ADataType;
            }
            FVarInfos.Add(VarInfo);
            ANode.Tag = FVarInfos.Count - 1;
        }

        /// <summary>
        /// Returns the index of an already registered variable, or -1. Bracketed macro codes are
        /// compared exactly with FullCode, and other codes ignoring case. With TransFieldDataType
        /// enabled, a field entry matches only when its stored type being a provider type agrees
        /// with this node being a provider function parameter. One field can therefore hold two
        /// entries, one per usage.
        /// </summary>
        public int DoGetVarType_GetVarIndex(String AVarCode, IGEPVarNode ANode)
        {
            int result = -1;
            if (FVarInfos == null || FVarInfos.Count == 0)
                return result;
            int i;

            if (AVarCode.IndexOf('[') >= 0)
            {       
                for (i = 0; i < FVarInfos.Count; i++)
                {
                    TGSPRefVarInfo VarItem = FVarInfos[i];
                    if (AVarCode.Equals(VarItem.FullCode))
                    {
                        result = i; 
                        return result;
                    }
                }
            }
            else
            {                
                for (i = 0; i < FVarInfos.Count; i++)
                {
                    TGSPRefVarInfo VarItem = FVarInfos[i];
                    if (AVarCode.ToLower().Equals(VarItem.FullCode.ToLower()))
                    {
                        if (VarItem is TGSPRefFieldInfo && TransFieldDataType())
                        {
                            if (BRITETIXHelper.IsProviderDataType(VarItem.DataType))
                            {
                                if (BRITETIXTableSchemaUtils.IsProviderFuncParam(ANode))
                                {
                                    result = i; 
                                    return result;
                                }
                            }
                            else if (!BRITETIXTableSchemaUtils.IsProviderFuncParam(ANode))
                            {
                                result = i; 
                                return result;
                            }
                        }
                        else
                        {
                            result = i;  
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Splits a condition macro code into macro code, format string and stat type, upper-cases
        /// the macro code, translates the format string and joins them again. A code that cannot be
        /// split is returned unchanged.
        /// </summary>
        private String DoGetVarType_FormatConditionMacroCode(String AVarCode)
        {
            String AMacroCode; String AFormatString; TGSPStatType AStatType;
            if (BRITETIXCommon.ExtractConditionMacroCode(AVarCode, out AMacroCode, out AFormatString, out AStatType))
            {
                AFormatString = TGSPUpperCaseConditionMacroCode.Translate(Parser.Engine, AFormatString);
                return BRITETIXCommon.MergeConditionMacroCode(AMacroCode.ToUpper(), AFormatString, AStatType);
            }
            else
            {
                return AVarCode;
            }
        }

        /// <summary>
        /// Stores a provider in the form the node expects: the provider object itself for provider
        /// nodes, its IGEPListData view for list nodes, and its Value otherwise. A missing provider
        /// gives a null value.
        /// </summary>
        private void DoGetVarValue_DoSetProvider(IGEPNode ANode, TGSPCustomProvider AProvider)
        {
            if (AProvider == null)
            {
                ANode.AsVariant = null;
                return;
            }
            if (BRITETIXHelper.IsProviderNode(ANode))
            {
                ANode.AsPointer = AProvider;
                return;
            }
            else if (BRITETIXHelper.IsProviderListNode(ANode))
            {
                ANode.AsInterface = (IGEPListData)AProvider;
                return;
            }
            ANode.AsVariant = AProvider.Value;
        }
        
        /// <summary>
        /// AInfo is the vertex list passed to Evaluate. An entry that is null or not a
        /// TGSPProviderVertice gives the variable a null value.
        /// </summary>
        public virtual void OnQueryVarValue(IGEPVarNode ANode, Object AInfo)
        {
            BRITETIXDebug.Assert(AInfo != null, "");

            int NodeIndex = (int)ANode.Tag;
            BRITETIXDebug.Assert((NodeIndex >= 0) && (NodeIndex < VarCount), "");

            TGSPProviderVertice AVertice = (((TGSPVerticeList)AInfo)[NodeIndex]) as TGSPProviderVertice;
            if (AVertice == null)
            {
                DoGetVarValue_DoSetProvider(ANode, null);
            }
            else
            {
                DoGetVarValue_DoSetProvider(ANode, AVertice.Provider);
            }
        }

        protected override void DoSetExpression(String AValue, IGEPQueryVarDataTypeEvent AOnQueryVarType,
            IGEPQueryConstValueEvent AOnQueryConstValue)
        {
            // The caller's callbacks travel inside TGSPSetExprParam as the info object. This
            // parser registers itself as a callback only where the caller supplied one.
            TGSPSetExprParam ASetExprParam = new TGSPSetExprParam();
            ASetExprParam.OnQueryVarType = AOnQueryVarType;
            ASetExprParam.OnQueryConstValue = AOnQueryConstValue;
            Parser.SetExpression(AValue, (AOnQueryVarType != null) ? this : null,
                (AOnQueryConstValue != null) ? this : null, ASetExprParam, null, null);
            if (FVarInfos != null)
            {
                FVarInfos.Capacity = FVarInfos.Count;
            }
        }

        public IGEPData Evaluate(TGSPVerticeList ARefVertices = null)
        {
            // Installs this parser as the variable-value callback, with the vertex list as its
            // info, so OnQueryVarValue reads each variable's provider by its index during
            // evaluation.
            Parser.OnQueryVarValue = this;
            Parser.OnQueryVarValueInfo = ARefVertices;
            Parser.Evaluate(null, null, null);
            IGEPData data = Parser.Result;
            return data;
        }

        /// <summary>
        /// Same text generation as Expression, except that OnTransToken gets the vertex list and
        /// can print provider codes, paths or macro captions instead of FullCode.
        /// </summary>
        public string TransExpression(TGSPVerticeList ARefVertices)
        {
            string result = Parser.GetExpression(this, ARefVertices);
            return result;
        }

        /// <summary>
        /// Off in this class. TGSPConditionParser overrides it to turn on field type conversion in
        /// OnQueryVarDataType and the usage-sensitive matching in DoGetVarType_GetVarIndex.
        /// </summary>
        protected virtual bool TransFieldDataType()
        {
            bool result = false;
            return result;
        }


        /// <summary>
        /// Replaces whichever child of AParent is ANode with a new string constant from the
        /// engine's data type center.
        /// </summary>
        public void TransNullConst_DoReplaceNullNode(IGEPNode AParent, IGEPNode ANode, ref bool bSuccess)
        {
            if (AParent.LeftChild == ANode)
            {
                AParent.LeftChild = new TGEPConstNode(Parser.Engine.DataTypeCenter.CreateData(DataTypeString));
            }
            else
            {
                AParent.RightChild = new TGEPConstNode(Parser.Engine.DataTypeCenter.CreateData(DataTypeString));
            }
            bSuccess = true;
        }

        /// <summary>
        /// True only for a variable bound to a field or a parameter whose schema is a foreign-key
        /// or enum field. Other variable kinds and non-variable nodes return false.
        /// </summary>
        public bool TransNullConst_CanReplace(IGEPNode ANode)
        {
            bool result = false;
            if (ANode.NodeType != TGEPNodeType.ntVar)
            {
                return result;
            }

            TGSPFieldSchema AFieldSchema;
            int VarIndex = (int)ANode.Tag;
            if (VarInfos[VarIndex].RefVarType() == TGSPRefVarType.rvtField)
            {
                AFieldSchema = ((TGSPRefFieldInfo)VarInfos[VarIndex]).FieldSchema;
            }
            else if (VarInfos[VarIndex].RefVarType() == TGSPRefVarType.rvtParam)
            {
                AFieldSchema = ((TGSPRefParamInfo)VarInfos[VarIndex]).FieldSchema;
            }
            else
            {
                AFieldSchema = null;
            }

            if (AFieldSchema == null)
            {
                return result;
            }

            result = ((AFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey) || (AFieldSchema.FieldKind == TGSPFieldKind.fkEnum));
            return result;
        }

        /// <summary>
        /// Handles a null constant inside a Case call whose first parameter is replaceable. Only
        /// odd positions from 1 are checked, and the last two parameters are skipped: with six
        /// parameters, indices 1 and 3 are checked. The first matching position is replaced.
        /// </summary>
        public void TransNullConst_DoHandleCase(IGEPFunctionNode AFuncNode, IGEPNode AConstNode, ref bool bSuccess)
        {
            if (!TransNullConst_CanReplace(AFuncNode.Params[0]))
            {
                return;
            }

            for (int I = 1; I < AFuncNode.ParamCount - 2; I += 2)
            {
                if (AFuncNode.Params[I] == AConstNode)
                {
                    AFuncNode.SetParams(I, new TGEPConstNode(Parser.Engine.DataTypeCenter.CreateData(DataTypeString)));
                    bSuccess = true;
                    return;
                }
            }
        }

        public void TransNullConst_DoHandleConst(IGEPNode ANode, ref bool bSuccess)
        {
            // Acts only on the null constant, and only when its parent is an = or <> comparison
            // with a replaceable operand on the other side, or a Case call. A constant at the root
            // or under any other parent stays as it is.
            if (ANode.DataType != DataTypeNull || ANode.AsInteger != NullEmptyString
                    || ANode.Parent == null)
            {
                return;
            }

            string AOperator;
            IGEPNode AParent = ANode.Parent;
            if (AParent.NodeType == TGEPNodeType.ntBinaryOperator)
            {
                AOperator = ((IGEPBinaryOperatorNode)AParent).Operator.Name;
                if (AOperator != "=" && AOperator != "<>")
                {
                    return;
                }
                if (AParent.RightChild == ANode)
                {
                    if (!TransNullConst_CanReplace(AParent.LeftChild))
                    {
                        return;
                    }
                    TransNullConst_DoReplaceNullNode(AParent, ANode, ref bSuccess);
                }
                else
                {
                    if (!TransNullConst_CanReplace(AParent.RightChild))
                    {
                        return;
                    }
                    TransNullConst_DoReplaceNullNode(AParent, ANode, ref bSuccess);
                }
            }
            else if (AParent.NodeType == TGEPNodeType.ntFunction)
            {
                IGEPFunctionNode AFuncNode = (IGEPFunctionNode)AParent;
                if (!AFuncNode.Func.Name.ToLower().Equals("Case".ToLower()))
                {
                    return;
                }
                TransNullConst_DoHandleCase(AFuncNode, ANode, ref bSuccess);
            }
        }

        /// <summary>
        /// Condition macro variables carry their own null-constant conversion, and a true result
        /// from it counts as a change.
        /// </summary>
        public void TransNullConst_DoHandleVar(IGEPNode ANode, ref bool bSuccess)
        {
            TGSPRefVarInfo VarInfo = VarInfos[(int)ANode.Tag];
            if (VarInfo.RefVarType() != TGSPRefVarType.rvtConditionMacro)
            {
                return;
            }
            if (((TGSPRefConditionMacroInfo)VarInfo).TransNullConst())
            {
                bSuccess = true;
            }
        }

        /// <summary>
        /// Recursive walk over every operand and function parameter. bSuccess is only ever set to
        /// true, so it reports whether any replacement happened anywhere in the tree.
        /// </summary>
        public void TransNullConst_DoTransNullConst(IGEPNode ANode, ref bool bSuccess)
        {
            if (ANode == null)
            {
                return;
            }

            switch (ANode.NodeType)
            {
                case TGEPNodeType.ntConst:
                    TransNullConst_DoHandleConst(ANode, ref bSuccess);
                    break;
                case TGEPNodeType.ntVar:
                    TransNullConst_DoHandleVar(ANode, ref bSuccess);
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    TransNullConst_DoTransNullConst(ANode.LeftChild, ref bSuccess);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    TransNullConst_DoTransNullConst(ANode.RightChild, ref bSuccess);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    TransNullConst_DoTransNullConst(ANode.LeftChild, ref bSuccess);
                    TransNullConst_DoTransNullConst(ANode.RightChild, ref bSuccess);
                    break;
                case TGEPNodeType.ntFunction:
                    {
                        IGEPFunctionNode AFuncNode = (IGEPFunctionNode)ANode;
                        for (int I = 0; I < AFuncNode.ParamCount; I++)
                        {
                            TransNullConst_DoTransNullConst(AFuncNode.Params[I], ref bSuccess);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Replacements are made directly in this parser's tree. The regenerated text is returned
        /// only after at least one change, and an empty string otherwise.
        /// </summary>
        public string TransNullConst()
        {
            string result;
            Boolean bSuccess = false;
            TransNullConst_DoTransNullConst(Parser.Root, ref bSuccess);
            if (bSuccess)
            {
                result = Expression;
            }
            else
            {
                result = "";
            }
            return result;
        }

    }
}
