/*
 * Parses expression text into an operator tree, binds each operator and function to an overload
 * that fits its operands' data types, evaluates the tree and rewrites it into a simpler form.
 * SetExpression calls ParseExpr, which reads tokens with ParseExpr_ReadToken and turns each into a
 * node with TokenToNode, based on the kind of node read before it. ParseExpr_InsertTreeNode then
 * places each node by priority, and brackets are parsed recursively. MatchFunc binds from the
 * leaves up, either right after parsing or later in Evaluate. Simplify first removes NOT operators
 * and then folds constant subtrees, and every step works on FRoot and the engine's function and
 * data type centers.
 */
using Braletor.Common;
using System;
using System.Collections.Generic;
namespace Braletor.GEP.Core
{
    /// <summary>
    /// Subclasses must supply the FuncMatched flag and may override the four delimiter methods.
    /// With the defaults, comment detection fires only on a '\0' character and
    /// IndexOfIgnoreCodeDelimiterPrefix returns -1, so no ignore-code section is recognised. One
    /// instance holds one tree at a time: SetExpression replaces FRoot, and Evaluate,
    /// GetExpression, VisitNode and Simplify all work on whatever tree FRoot holds at that moment.
    /// </summary>
    public abstract class TGEPCustomParser
    {
        /// <summary>
        /// Records whether MatchFunc has bound the current tree. SetExpression sets it only when a
        /// data type callback was passed, and Evaluate reads it to decide whether matching must run
        /// first. SetExpression without a callback leaves the flag as it was.
        /// </summary>
        protected abstract bool FuncMatched { get; set; }
        private IGEPQueryVarValueEvent _OnQueryVarValue;
        private object _OnQueryVarValueInfo;
        /// <summary>
        /// Supplies the FunctionCenter that tokenizing, parsing and matching look names up in, the
        /// DataTypeCenter that creates data objects for constants and variables, and the AnsiNulls
        /// switch and SimplifyOps table that Simplify reads. It is set once, in the constructor.
        /// </summary>
        private IGEPEngine FEngine;
        /// <summary>
        /// Root of the current tree, or null after an empty or blank expression.
        /// ParseExpr_InsertTreeNode recognises the root of the tree it is building by a null
        /// Parent.
        /// </summary>
        private IGEPNode FRoot;
        public IGEPNode Root
        {
            get
            {
                return FRoot;
            }
            // Assigning the instance already held does nothing. Otherwise the new root's Parent is
            // cleared, because Simplify can promote a former child, such as the surviving branch
            // of an AND or an IIF value, to root. The cast requires the node to derive from
            // TGEPCustomNode.
            set
            {
                if (FRoot != value)
                {
                    FRoot = value;
                    ((TGEPCustomNode)FRoot).Parent = null;
                }
            }
        }
        public IGEPQueryVarValueEvent OnQueryVarValue
        {
            get
            {
                return _OnQueryVarValue;
            }
            set
            {
                _OnQueryVarValue = value;
            }
        }
        public object OnQueryVarValueInfo
        {
            get
            {
                return _OnQueryVarValueInfo;
            }
            set
            {
                _OnQueryVarValueInfo = value;
            }
        }
        private int CalcCommentLength(string AExpr, int AStartPos, int AOffset)
        {
            int ALength;
            int MatchCount = 1;
            int I = AStartPos + 1;
            int MaxI = AExpr.Length;
            while (I < MaxI)
            {
                if (AExpr[I] == CommentDelimiterPrefix())
                {
                    MatchCount = MatchCount + 1;
                }
                else if (AExpr[I] == CommentDelimiterPostfix())
                {
                    MatchCount = MatchCount - 1;
                }
                I = I + 1;
                if (MatchCount == 0)
                {
                    break;
                }
            }
            ALength = I - AStartPos - 2;
            if (MatchCount != 0)
            {
                GEPUtils.GEPError("注释分隔符不匹配", AOffset - 1 + AStartPos);
            }
            return ALength;
        }
        /// <summary>
        /// APos points at an ignore-code prefix. The subclass maps that character to an index, and
        /// that index selects the prefix and postfix pair to balance, nesting allowed. Quoted
        /// strings inside are skipped whole through CalcQuoteStrLength, so a postfix character
        /// inside quotes does not close the section. The result is the content length: with &lt;
        /// and &gt; as a pair, "&lt;a&lt;b&gt;c&gt;" at 0 ends the loop with APos on the final
        /// '&gt;' at 6, giving 6 - 0 - 1 = 5.
        /// </summary>
        private int CalcIgnoreContentLength(string AExpr, int APos, int AOffset)
        {
            int ALength;
            int Index = IndexOfIgnoreCodeDelimiterPrefix(AExpr[APos]);
            int MatchCount;
            int I;
            int MaxI;
            char C0 = IgnoreCodeDelimiterPostfix(Index);
            char C1 = IgnoreCodeDelimiterPrefix(Index);
            MatchCount = 1;
            I = APos;
            APos = APos + 1;
            MaxI = AExpr.Length;
            while (APos < MaxI)
            {
                if (AExpr[APos] == '\'')
                {
                    APos = APos + GEPUtils.CalcQuoteStrLength(AExpr, APos, AOffset) + 2;

                }
                else
                {
                    if (AExpr[APos] == C1)
                    {
                        MatchCount = MatchCount + 1;
                        APos = APos + 1;
                    }
                    else
                    {
                        if (AExpr[APos] == C0)
                        {
                            MatchCount = MatchCount - 1;
                            if (MatchCount == 0)
                            {
                                break;
                            }
                            APos = APos + 1;

                        }
                        else
                        {
                            APos = APos + 1;
                        }
                    }
                }
            }
            // Running off the end without balance reports the prefix and its expected postfix,
            // tied to the opening delimiter's full-text position.
            if (APos >= MaxI)
            {
                GEPUtils.GEPErrorFmt("忽略解析内容的前缀{0}没有匹配的后缀{1}", new object[] { IgnoreCodeDelimiterPrefix(Index), C0, AOffset - 1 + I });
            }
            ALength = APos - I - 1;
            return ALength;
        }
        /// <summary>
        /// Lets subclasses validate the delimiter pairs they define. ParseExpr_ReadToken skips
        /// blanks before looking at a token's first character, so a blank delimiter would never be
        /// seen there. A blank prefix or postfix is therefore reported, with position 0.
        /// </summary>
        protected void CheckDelimiterChar(char APrefix, char APostfix)
        {
            if (GEPParser.IsBlankChar(APrefix))
            {
                GEPUtils.GEPError("分隔符前缀不能是空白字符", 0);
            }
            if (GEPParser.IsBlankChar(APostfix))
            {
                GEPUtils.GEPError("分隔符后缀不能是空白字符", 0);
            }
        }
        /// <summary>
        /// The default '\0' means there is no comment syntax. ParseExpr_ReadToken and ParseExpr
        /// compare characters against this value, so only a literal '\0' in the text would start a
        /// comment.
        /// </summary>
        protected virtual char CommentDelimiterPrefix()
        {
            char Result = '\0';
            return Result;
        }
        /// <summary>
        /// The engine is fixed for the parser's lifetime; no other member assigns FEngine.
        /// </summary>
        public TGEPCustomParser(IGEPEngine AEngine)
        {
            FEngine = AEngine;
        }
        protected virtual char CommentDelimiterPostfix()
        {
            char Result = '\0';
            return Result;
        }
        /// <summary>
        /// Prepends a short Chinese category label to the messages of divide-by-zero, range and
        /// numeric overflow errors and leaves all other messages unchanged. The comparison is on
        /// the exact type, so an exception derived from one of these types keeps its plain message.
        /// For example, an OverflowException with message M comes back as the overflow label
        /// followed by M.
        /// </summary>
        private string TransExceptionMessage(Type AExceptionClass, string AErrorMessage)
        {
            string Result;
            if (AExceptionClass == typeof(DivideByZeroException))
            {
                Result = "除0错误" + AErrorMessage;
            }
            else if (AExceptionClass == typeof(ArgumentOutOfRangeException) || AExceptionClass == typeof(IndexOutOfRangeException))
            {
                Result = "范围溢出" + AErrorMessage;
            }
            else if (AExceptionClass == typeof(OverflowException))
            {
                Result = "数值溢出" + AErrorMessage;
            }
            else
            {
                Result = AErrorMessage;
            }
            return Result;
        }
        /// <summary>
        /// Binds the tree if needed, then evaluates it from the root, whose Data is what Result
        /// returns. Passing a data type callback forces a rematch, which re-queries every
        /// variable's type and gives each a fresh data object. With no callback, matching runs only
        /// while FuncMatched is false, and it then runs with a null callback, so any variable node
        /// reaches the undefined-variable report. An empty tree is not evaluated.
        /// </summary>
        public void Evaluate(IGEPQueryVarDataTypeEvent AQueryVarDataType = null, object AInfo = null, IGEPNodeMapInfos AMapInfos = null)
        {
            if (FRoot == null)
            {
                return;
            }
            if (AQueryVarDataType != null || !FuncMatched)
            {
                MatchFunc(FRoot, AQueryVarDataType, AInfo, AMapInfos);
                FuncMatched = true;
            }
            // IsInvalid is cleared before each run and set when evaluation throws, so it reflects
            // only the latest run.
            try
            {
                FRoot.IsInvalid = false;
                FRoot.Evaluate();
            }
            catch (Exception ex)
            {
                FRoot.IsInvalid = true;
                Type eType = ex.GetType();
                string AMessage = ex.Message;
                Type ExceptionClass = eType;
                // The exception thrown is a new instance of the same type, built through its
                // constructor that takes one string, and it carries the translated message.
                // Callers therefore catch the same exception types they would get without the
                // translation.
                throw (Exception)Activator.CreateInstance(ExceptionClass, new object[] { TransExceptionMessage(eType, AMessage) });
            }
        }
        /// <summary>
        /// Rebuilds text from the tree through the root's GetExpression, and ATransToken can
        /// rewrite tokens along the way. An empty tree gives an empty string.
        /// </summary>
        public string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo = null)
        {
            string Result;
            if (FRoot != null)
            {
                Result = FRoot.GetExpression(ATransToken, AInfo);
            }
            else
            {
                Result = "";
            }
            return Result;
        }
        /// <summary>
        /// Positions come from the map filled while parsing. Without a map, every mismatch found
        /// during matching is reported at position 0.
        /// </summary>
        private int GetOffset(IGEPNodeMapInfos AMapInfos, IGEPNode ANode)
        {
            int Result;
            if (AMapInfos == null)
            {
                Result = 0;
            }
            else
            {
                Result = AMapInfos.Offset(ANode);
            }
            return Result;
        }
        protected IGEPEngine GetEngine()
        {
            IGEPEngine Result = FEngine;
            return Result;
        }
        /// <summary>
        /// Null for an empty tree; otherwise the root's Data, which holds the value after
        /// evaluation, as Simplify_DoTransConstNode also relies on.
        /// </summary>
        protected IGEPData GetResult()
        {
            IGEPData Result;
            if (FRoot == null)
            {
                Result = null;
            }
            else
            {
                Result = FRoot.Data;
            }
            return Result;
        }
        /// <summary>
        /// Returns 0 for an empty tree, the same value MatchFunc_DoHandleVarNode treats as an
        /// undefined type.
        /// </summary>
        protected byte GetResultDataType()
        {
            byte Result;
            if (FRoot == null)
            {
                Result = 0;
            }
            else
            {
                Result = FRoot.Data.DataType;
            }
            return Result;
        }
        protected IGEPNode GetRoot()
        {
            IGEPNode Result = FRoot;
            return Result;
        }
        /// <summary>
        /// Closing character of pair AIndex. It is only consulted with an index that
        /// IndexOfIgnoreCodeDelimiterPrefix returned.
        /// </summary>
        protected virtual char IgnoreCodeDelimiterPostfix(int AIndex)
        {
            char Result = '\0';
            return Result;
        }
        protected virtual char IgnoreCodeDelimiterPrefix(int AIndex)
        {
            char Result = '\0';
            return Result;
        }
        /// <summary>
        /// Returns the index of the ignore-code pair that AChar opens, or -1 when AChar opens none.
        /// ParseExpr_ReadToken and ParseExpr_DoReadParam call this on every character they scan, so
        /// an override must return -1 for ordinary characters and should be cheap.
        /// </summary>
        protected virtual int IndexOfIgnoreCodeDelimiterPrefix(char AChar)
        {
            int Result = -1;
            return Result;
        }
        /// <summary>
        /// Asks the callback for the variable's data type code, where 0 means the caller does not
        /// know the variable; that case is reported at the variable's recorded position. On
        /// success, a new data object of that type replaces the node's Data. Operator and function
        /// matching higher in the tree then sees the variable's type.
        /// </summary>
        private void MatchFunc_DoHandleVarNode(TGEPVarNode ANode, IGEPQueryVarDataTypeEvent AQueryVarDataType, object AInfo, IGEPNodeMapInfos AMapInfos)
        {
            byte ADataType;
            if (AQueryVarDataType == null)
            {
                GEPUtils.GEPErrorFmt("变量[{0}]没有定义", new string[]
                                                              {
                                                                  ANode.VarCode
                                                              }, GetOffset(AMapInfos, ANode));
            }
            ADataType = 0;
            AQueryVarDataType.OnQueryVarDataType(ANode, out ADataType, AInfo);
            if (ADataType == 0)
            {
                GEPUtils.GEPErrorFmt("变量[{0}]没有定义", new string[]
                                                              {
                                                                  ANode.VarCode
                                                              }, GetOffset(AMapInfos, ANode));
            }
            ANode.Data = FEngine.DataTypeCenter.CreateData(ADataType);
        }
        /// <summary>
        /// The operand is matched first so that it carries a data type. FindUnaryOperator is then
        /// asked for the overload of the same name that takes its operand on the left (true) and
        /// fits that operand. Func is swapped only when a different overload comes back, and when
        /// none is found a parameter mismatch is reported at the node's position.
        /// </summary>
        private void MatchFunc_DoMatchLeftParamUnaryOperator(TGEPLeftParamUnaryOperatorNode ANode, IGEPQueryVarDataTypeEvent AQueryVarDataType, object AInfo, IGEPNodeMapInfos AMapInfos)
        {
            MatchFunc(ANode.LeftChild, AQueryVarDataType, AInfo, AMapInfos);
            IGEPUnaryOperator AMatchFunc = FEngine.FunctionCenter.FindUnaryOperator(ANode.Func.Name, true, ANode.LeftChild);
            if (AMatchFunc == null)
            {
                GEPUtils.GEPErrorFmt("函数[{0}]参数不匹配", new string[]
                                                                {
                                                                    ANode.Func.Name
                                                                }, GetOffset(AMapInfos, ANode));
            }
            if (AMatchFunc != ANode.Func)
            {
                ANode.Func = AMatchFunc;
            }
        }
        /// <summary>
        /// Works like the left-parameter case, except the operand is the right child and
        /// FindUnaryOperator gets false for its side.
        /// </summary>
        private void MatchFunc_DoMatchRightParamUnaryOperator(TGEPRightParamUnaryOperatorNode ANode, IGEPQueryVarDataTypeEvent AQueryVarDataType, object AInfo, IGEPNodeMapInfos AMapInfos)
        {
            MatchFunc(ANode.RightChild, AQueryVarDataType, AInfo, AMapInfos);
            IGEPUnaryOperator AMatchFunc = FEngine.FunctionCenter.FindUnaryOperator(ANode.Func.Name, false, ANode.RightChild);
            if (AMatchFunc == null)
            {
                GEPUtils.GEPErrorFmt("函数[{0}]参数不匹配", new string[]
                                                                {
                                                                    ANode.Func.Name
                                                                }, GetOffset(AMapInfos, ANode));
            }
            if (AMatchFunc != ANode.Func)
            {
                ANode.Func = AMatchFunc;
            }
        }
        /// <summary>
        /// Both operands are matched before the overload lookup. In a + b * c, the * node has
        /// therefore already been bound when + looks up the overload that fits its operands.
        /// </summary>
        private void MatchFunc_DoMatchBinaryOperator(TGEPBinaryOperatorNode ANode, IGEPQueryVarDataTypeEvent AQueryVarDataType, object AInfo, IGEPNodeMapInfos AMapInfos)
        {
            MatchFunc(ANode.LeftChild, AQueryVarDataType, AInfo, AMapInfos);
            MatchFunc(ANode.RightChild, AQueryVarDataType, AInfo, AMapInfos);
            IGEPBinaryOperator AMatchFunc = FEngine.FunctionCenter.FindBinaryOperator(ANode.Func.Name, ANode.LeftChild, ANode.RightChild);
            if (AMatchFunc == null)
            {
                GEPUtils.GEPErrorFmt("函数[{0}]参数不匹配", new string[]
                                                                {
                                                                    ANode.Func.Name
                                                                }, GetOffset(AMapInfos, ANode));
            }
            if (AMatchFunc != ANode.Func)
            {
                ANode.Func = AMatchFunc;
            }
        }
        /// <summary>
        /// Parameters are matched in order before the function itself. Rebinding happens only when
        /// the function center holds an ftFunction of that name. A function supplied by the
        /// AQueryFunction callback during parsing, and not registered in the center, keeps its Func
        /// untouched and is not checked against its parameters here.
        /// </summary>
        private void MatchFunc_DoMatchFunction(TGEPFuncNode ANode, IGEPQueryVarDataTypeEvent AQueryVarDataType, object AInfo, IGEPNodeMapInfos AMapInfos)
        {
            IGEPFunction AMatchFunc;
            for (int i = 0; i < ANode.ParamCount; i++)
            {
                MatchFunc(ANode.Params[i], AQueryVarDataType, AInfo, AMapInfos);
            }
            if (FEngine.FunctionCenter.Find(ANode.Func.Name, new[]
                                                               {
                                                                   TGEPFuncType.ftFunction
                                                               }, 0) != null)
            {
                AMatchFunc = FEngine.FunctionCenter.FindFunction(ANode.Func.Name, ANode.ParamCount, ANode.Params);
                if (AMatchFunc == null)
                {
                    GEPUtils.GEPErrorFmt("函数[{0}]参数不匹配", new string[]
                                                                    {
                                                                        ANode.Func.Name
                                                                    }, GetOffset(AMapInfos, ANode));
                }
                if (AMatchFunc != ANode.Func)
                {
                    ANode.Func = AMatchFunc;
                }
            }
        }
        /// <summary>
        /// Dispatches on node type. Constants need no binding and fall through the default case.
        /// Each handler recurses into its children before binding its own node, so binding proceeds
        /// from the leaves up.
        /// </summary>
        private void MatchFunc(IGEPNode ANode, IGEPQueryVarDataTypeEvent AQueryVarDataType, object AInfo, IGEPNodeMapInfos AMapInfos)
        {
            TGEPNodeType nodeType = ANode.NodeType;
            switch (nodeType)
            {
                case TGEPNodeType.ntVar:
                    MatchFunc_DoHandleVarNode((TGEPVarNode)ANode, AQueryVarDataType, AInfo, AMapInfos);
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    MatchFunc_DoMatchLeftParamUnaryOperator((TGEPLeftParamUnaryOperatorNode)ANode, AQueryVarDataType, AInfo, AMapInfos);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    MatchFunc_DoMatchRightParamUnaryOperator((TGEPRightParamUnaryOperatorNode)ANode, AQueryVarDataType, AInfo, AMapInfos);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    MatchFunc_DoMatchBinaryOperator((TGEPBinaryOperatorNode)ANode, AQueryVarDataType, AInfo, AMapInfos);
                    break;
                case TGEPNodeType.ntFunction:
                    MatchFunc_DoMatchFunction((TGEPFuncNode)ANode, AQueryVarDataType, AInfo, AMapInfos);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// True for operator nodes other than the current bracket root. A bracketed subexpression
        /// such as (a + b) has an operator at its root but must behave as a single operand, so
        /// InsertTreeNode neither descends into it nor compares its priority. Only the most recent
        /// bracket root is passed in.
        /// </summary>
        public bool ParseExpr_NodeIsValidOperator(IGEPNode ANode, IGEPNode oBracketRootNode)
        {
            if ((ANode.NodeType == TGEPNodeType.ntLeftParamUnaryOperator || ANode.NodeType == TGEPNodeType.ntRightParamUnaryOperator || ANode.NodeType == TGEPNodeType.ntBinaryOperator))
                return !(ANode == oBracketRootNode);
            return false;
        }

        /// <summary>
        /// A plain cast. Every caller in this class uses it only after
        /// ParseExpr_NodeIsValidOperator has confirmed an operator node.
        /// </summary>
        public TGEPOperatorNode ParseExpr_OperatorNodeOf(IGEPNode ANode)
        {
            TGEPOperatorNode result = (TGEPOperatorNode)ANode;
            return result;
        }


        /// <summary>
        /// Builds the tree one node at a time by operator priority, where a higher FuncPriority
        /// binds tighter. The first node becomes the root. Operands, function nodes and bracket
        /// roots hang as the right child of the node inserted just before them. An operator walks
        /// down the right spine past lower-priority operators. It then either becomes the right
        /// child of the node it stops at, or takes that node's place and adopts it as a child.
        /// </summary>
        public void ParseExpr_InsertTreeNode(IGEPNode AInsertNode, ref IGEPNode ARootNode, TGEPLastNodeType eLastNodeType, IGEPNode oLastInsertNode, IGEPNode oBracketRootNode)
        {
            if (ARootNode == null)
            {
                ARootNode = AInsertNode;
                return;
            }

            // 如果是新操作符
            if (ParseExpr_NodeIsValidOperator(AInsertNode, oBracketRootNode))
            {
                // 新操作符优先级比当前右子结点优先级高
                IGEPNode oCurNode = ARootNode;
                byte ACurPriority, ANewPriority;
                bool bIsLogicalOp;
                TGEPOperatorNode oInsertNode = ParseExpr_OperatorNodeOf(AInsertNode);
                ANewPriority = oInsertNode.FuncPriority();
                bIsLogicalOp = oInsertNode.IsLogicalAndOp() || oInsertNode.IsLogicalOrOp();      // || 与 && 优先级不够高，但是因为都符合结合律，所以结构上是先 || 再 &&
                // Most operators stop descending at an operator of equal priority and then take
                // its place, so a - b - c builds (a - b) - c. Logical AND and OR and operators of
                // priority 80 descend past equal priorities instead, so three of them chain to the
                // right: x and y and z becomes x and (y and z).
                if (!(bIsLogicalOp || ANewPriority == 80))
                {
                    // 向右下钻
                    while (oCurNode.RightChild != null && ParseExpr_NodeIsValidOperator(oCurNode, oBracketRootNode) && ParseExpr_OperatorNodeOf(oCurNode).FuncPriority() < ANewPriority)
                    {
                        oCurNode = oCurNode.RightChild;
                    }
                }
                else
                {
                    // 向右下钻
                    while (oCurNode.RightChild != null && ParseExpr_NodeIsValidOperator(oCurNode, oBracketRootNode) && ParseExpr_OperatorNodeOf(oCurNode).FuncPriority() <= ANewPriority)
                    {
                        oCurNode = oCurNode.RightChild;
                    }
                }

                // 修改tree
                if (ParseExpr_NodeIsValidOperator(oCurNode, oBracketRootNode))
                    ACurPriority = ParseExpr_OperatorNodeOf(oCurNode).FuncPriority();
                else
                    ACurPriority = 255;
                // For a + b * c with * above +, the tree after a + b is + with right child b. The
                // walk moves from + to b and stops because b has no right child. Since b is not an
                // operator, * takes b's place under + with b as its left child, and c later
                // becomes the right child of *. For a * b + c, the walk stops at the root *, and +
                // becomes the new root above it.
                if (ACurPriority < ANewPriority || (bIsLogicalOp || ANewPriority == 80) && ACurPriority <= ANewPriority)
                {
                    oCurNode.RightChild = AInsertNode;
                }
                else
                {
                    if (oCurNode.Parent == null)
                    {
                        ARootNode = AInsertNode;
                    }
                    else
                    {
                        oCurNode.Parent.RightChild = AInsertNode;
                    }
                    // A prefix operator keeps its single operand on the right. Every other
                    // operator takes the displaced subtree as its left operand, which is the part
                    // written before it.
                    if (AInsertNode.NodeType != TGEPNodeType.ntRightParamUnaryOperator)
                    {
                        AInsertNode.LeftChild = oCurNode;
                    }
                    else
                    {
                        AInsertNode.RightChild = oCurNode;
                    }
                }
            }
            else
            {
                // A non-operator follows the last node inserted. After a + it fills the right
                // side, and after a prefix operator it becomes that operator's operand.
                oLastInsertNode.RightChild = AInsertNode;
            }
        }

        /// <summary>
        /// Returns the next token, trimmed, with AStartPos at its first non-blank character and
        /// AEndPos one past its end. An empty string means the text is used up. Literals, comments
        /// and '(' are cut by their own rules. Everything else runs until a fixed delimiter, the
        /// comment prefix or a registered function name, and eLastNodeType decides whether a
        /// leading sign belongs to a number.
        /// </summary>
        public string ParseExpr_ReadToken(string AExpr, int AFromIndex, out int AStartPos, out int AEndPos, int AOffset, TGEPLastNodeType eLastNodeType)
        {
            string result;
            int I, J;
            int ExprLength = AExpr.Length;
            AStartPos = AFromIndex;
            // 读找到第1个非空白字符
            while (AStartPos < ExprLength && GEPParser.IsBlankChar(AExpr[AStartPos]))
            {
                AStartPos = AStartPos + 1;
            }
            AEndPos = AStartPos;
            if (AStartPos < ExprLength)
            {
                // 对特殊符号 '、[、(、)、"、注释 单独处理
                if (AExpr[AStartPos] == '\'')
                {
                    AEndPos = AEndPos + GEPUtils.CalcQuoteStrLength(AExpr, AEndPos, AOffset) + 2;
                }
                else if (AExpr[AStartPos] == '[')
                {
                    AEndPos = AEndPos + GEPParser.CalcListConstLength(AExpr, AEndPos, AOffset) + 2;
                }
                else if (AExpr[AStartPos] == '\"')
                {
                    AEndPos = AEndPos + GEPUtils.CalcDatetimeConstLength(AExpr, AEndPos, AOffset) + 2;
                }
                else if (AExpr[AStartPos] == CommentDelimiterPrefix())
                {
                    AEndPos = AEndPos + CalcCommentLength(AExpr, AEndPos, AOffset) + 2;
                }
                else if (AExpr[AStartPos] == '(')
                {
                    AEndPos = AEndPos + 1;
                }
                else if (AExpr[AStartPos] == ')')
                {
                    GEPUtils.GEPError("括号不匹配", AOffset - 1 + AStartPos);
                }
                else
                {
                    bool bFlagFunc = false;
                    // bFlagFunc ends the scan once a registered function name has been taken, so a
                    // name is never glued to the text that follows it.
                    while (AEndPos < ExprLength && !bFlagFunc && !GEPParser.CFixDelimiters.Contains(AExpr[AEndPos]) && AExpr[AEndPos] != CommentDelimiterPrefix())
                    {
                        I = AEndPos;
                        J = I;
                        // An ignore-code section is taken into the current token whole, delimiters
                        // included.
                        if (IndexOfIgnoreCodeDelimiterPrefix(AExpr[AEndPos]) != -1)
                        {
                            AEndPos = AEndPos + CalcIgnoreContentLength(AExpr, AEndPos, AOffset) + 2;
                            continue;
                        }
                        // Keeps the sign of a number's exponent. In 1e+5, when the scan reaches
                        // the '+', the token so far is 1e, the character before is 'e' and the
                        // text before the 'e' is numeric. The '+' therefore joins the token
                        // instead of ending it.
                        if (AEndPos < ExprLength && "+-".Contains(AExpr[AEndPos].ToString()) && AEndPos - AStartPos >= 2 && "eE".Contains(AExpr[AEndPos - 1].ToString()) && GrandStrUtils.IsNumeric(AExpr.Substring(AStartPos, AEndPos - AStartPos - 1)))
                        {
                            AEndPos = AEndPos + 1;
                            continue;
                        }
                        // The sign case is the negation of this test: a '+' or '-' at the very
                        // start of a token, where an operand is expected, followed by a digit or
                        // '.'. Such a sign is taken as part of the number, so after x * the text
                        // -2 reads as the single token -2. Any other character goes through the
                        // function-name search below.
                        if (
                            AEndPos >= ExprLength || AEndPos != AStartPos || AExpr[AEndPos] != '+' && AExpr[AEndPos] != '-' || eLastNodeType != TGEPLastNodeType.lntNone && eLastNodeType != TGEPLastNodeType.lntRightParamUnaryOperator && eLastNodeType != TGEPLastNodeType.lntBinaryOperator || !char.IsNumber(AExpr[AEndPos + 1]) && AExpr[AEndPos + 1] != '.')
                        {
                            while (J < ExprLength && !GEPParser.CFixBoundaryChars.Contains(AExpr[J]))
                            {
                                string funcName = AExpr.Substring(I, J - I + 1).Trim();
                                if (FEngine.FunctionCenter.Exists(funcName))
                                {
                                    bFlagFunc = true;
                                    if (I != AStartPos)
                                    {
                                        break;
                                    }
                                    AEndPos = J + 1;
                                }
                                else if (bFlagFunc)
                                {
                                    // 碰见非函数名就停止函数名查找尝试
                                    break;
                                }
                                J += 1;
                            }
                            if (!bFlagFunc)
                            {
                                AEndPos = AEndPos + 1;
                            }
                            continue;
                        }
                        // A sign that starts a number is consumed here, and its digits follow in
                        // later passes.
                        AEndPos = AEndPos + 1;
                    }
                }
            }

            // AEndPos is clamped to the text length so the Substring below stays in range whatever
            // the literal helpers returned.
            if (AEndPos > AExpr.Length)
                AEndPos = AExpr.Length;
            result = AExpr.Substring(AStartPos, AEndPos - AStartPos).Trim();
            return result;
        }
        /// <summary>
        /// Returns the next non-blank character, or '\0' at the end. ParseExpr uses it to tell
        /// whether a word is followed by '(' and so names a function or a prefix operator applied
        /// to a bracket.
        /// </summary>
        public char ParseExpr_PreviewNextChar(string AExpr, int AStartPos)
        {
            char result;
            int ExprLength = AExpr.Length;
            while (AStartPos < ExprLength && GEPParser.IsBlankChar(AExpr[AStartPos]))
            {
                AStartPos = AStartPos + 1;
            }
            if (AStartPos >= ExprLength)
            {
                result = '\0';
                return result;
            }
            result = AExpr[AStartPos];
            return result;
        }
        /// <summary>
        /// Reads one function argument from the bracket content. It scans to the next comma at
        /// bracket depth zero, stepping over quoted strings, lists, datetimes, nested brackets and
        /// ignore-code sections so their commas do not split the argument. It returns the argument
        /// without the comma and leaves AEndPos on the comma or at the end. For 1,f(2,3),x starting
        /// at 2, the result is f(2,3) with AEndPos 8.
        /// </summary>
        public string ParseExpr_DoReadParam(string AParams, int AFromIndex, out int AEndPos, int AOffset)
        {
            string result;
            AEndPos = AFromIndex;
            while (AEndPos < AParams.Length)
            {
                if (AParams[AEndPos] == '\'')
                {
                    AEndPos = AEndPos + GEPUtils.CalcQuoteStrLength(AParams, AEndPos, AOffset) + 2;
                }
                else
                {
                    if (AParams[AEndPos] == '[')
                    {
                        AEndPos = AEndPos + GEPParser.CalcListConstLength(AParams, AEndPos, AOffset) + 2;
                    }
                    else
                    {
                        if (AParams[AEndPos] == '\"')
                        {
                            AEndPos = AEndPos + GEPUtils.CalcDatetimeConstLength(AParams, AEndPos, AOffset) + 2;
                        }
                        else
                        {
                            if (AParams[AEndPos] == '(')
                            {
                                // CalcBracketContentLength receives the position after '(' and
                                // returns the content length, so + 2 lands just past the matching
                                // ')'.
                                AEndPos = AEndPos + GEPParser.CalcBracketContentLength(AParams, AEndPos + 1, AOffset) + 2;
                            }
                            else
                            {
                                if (IndexOfIgnoreCodeDelimiterPrefix(AParams[AEndPos]) != -1)
                                {
                                    AEndPos = AEndPos + CalcIgnoreContentLength(AParams, AEndPos, AOffset) + 2;
                                }
                                else
                                {
                                    if (AParams[AEndPos] == ',')
                                    {
                                        break;
                                    }
                                    AEndPos = AEndPos + 1;
                                }
                            }
                        }
                    }
                }
            }
            result = AParams.Substring(AFromIndex, AEndPos - AFromIndex);
            return result;
        }
        /// <summary>
        /// Records what kind of node was read last, so that TokenToNode and ParseExpr_ReadToken
        /// know whether an operand or an operator comes next. lntBracket has no node type of its
        /// own; ParseExpr sets it directly.
        /// </summary>
        public TGEPLastNodeType ParseExpr_GetLastNodeType(IGEPNode ANode)
        {
            TGEPLastNodeType Result;
            TGEPNodeType nodeType = ANode.NodeType;
            switch (nodeType)
            {
                case TGEPNodeType.ntConst:
                    Result = TGEPLastNodeType.lntConst;
                    break;
                case TGEPNodeType.ntVar:
                    Result = TGEPLastNodeType.lntVar;
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    Result = TGEPLastNodeType.lntLeftParamUnaryOperator;
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    Result = TGEPLastNodeType.lntRightParamUnaryOperator;
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    Result = TGEPLastNodeType.lntBinaryOperator;
                    break;
                case TGEPNodeType.ntFunction:
                    Result = TGEPLastNodeType.lntFunction;
                    break;
                default:
                    Result = TGEPLastNodeType.lntNone;
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Recursive descent over one expression or subexpression. AOffset maps positions in this
        /// substring back to the full text for error messages and map infos: local index I lies at
        /// AOffset - 1 + I of the full text, so the whole text is parsed with AOffset 1.
        /// </summary>
        protected virtual IGEPNode ParseExpr(string AExpr, IGEPQueryConstValueEvent AQueryConstValue, IGEPQueryFunctionEvent AQueryFunction, int AOffset, IGEPNodeMapInfos AMapInfos, object AInfo)
        {
            IGEPNode result = null;

            // Null, empty and blank text give no tree. SetExpression then stores null in FRoot,
            // and the public methods treat that as an empty expression.
            if (string.IsNullOrEmpty(AExpr))
                return result;

            if (AExpr.Trim().Length == 0)
                return result;
            // AType is the kind of the last node read and oNode is that node. Together they tell
            // the tokenizer and TokenToNode what may come next, and tell InsertTreeNode where an
            // operand is attached. oBracketRootNode is the root of the latest bracketed
            // subexpression.
            TGEPLastNodeType AType = TGEPLastNodeType.lntNone;
            IGEPNode oNode, oBracketRootNode;
            int AStartPos;
            int APos = 0;
            oNode = null;
            oBracketRootNode = null;
            // 读首个单词
            string AWord = ParseExpr_ReadToken(AExpr, APos, out AStartPos, out APos, AOffset, AType);
            while (!string.IsNullOrEmpty(AWord))
            {
                // A bracket either holds the arguments of the function just read or encloses a
                // subexpression. After '(' is read, APos is one past it, so AStartPos becomes the
                // start of the content and APos ends just past the matching ')'. ABracketContent
                // excludes both brackets.
                if (AWord == "(")
                {
                    AStartPos = APos;
                    APos = AStartPos + GEPParser.CalcBracketContentLength(AExpr, AStartPos, AOffset) + 1;
                    string ABracketContent = AExpr.Substring(AStartPos, APos - AStartPos - 1);
                    if (AType == TGEPLastNodeType.lntFunction)
                    {
                        if (ABracketContent.Trim() != "")
                        {
                            // Arguments are split at top-level commas and each is parsed
                            // recursively, with the offset of its own first character so errors
                            // inside it point into the full text. MaxP is the content length
                            // without trailing blanks, and the loop stops when ABegin reaches it,
                            // so a trailing comma adds no argument: f(1, 2, ) has two. The
                            // function node stays the last node, so an operator may follow the
                            // call.
                            int ABegin = 0;
                            int AEnd;
                            int MaxP = ABracketContent.TrimEnd(new char[0]).Length;
                            while (ABegin < MaxP)
                            {

                                string AParam = ParseExpr_DoReadParam(ABracketContent, ABegin, out AEnd, AOffset + AStartPos);
                                IGEPNode tmpNode = ParseExpr(AParam, AQueryConstValue, AQueryFunction, AOffset + AStartPos + ABegin, AMapInfos, AInfo);
                                ((TGEPFuncNode)oNode).AddParam(tmpNode);
                                ABegin = AEnd + 1;
                            }
                        }
                    }
                    else
                    {
                        // A bracket directly after a variable means the name was written like a
                        // call. It is reported as an illegal function name at the position just
                        // after the '('.
                        if (AType == TGEPLastNodeType.lntVar)
                        {
                            GEPUtils.GEPErrorFmt("非法函数名: {0}", new string[]
                                                                         {
                                                                             ((IGEPVarNode)oNode).VarCode
                                                                         }, AOffset - 1 + AStartPos);
                        }
                        // The subexpression is parsed on its own and inserted as a single operand.
                        // Remembering its root in oBracketRootNode keeps later operators from
                        // breaking it apart, so (a + b) * c puts * at the root with the + subtree
                        // as its left child.
                        oBracketRootNode = ParseExpr(ABracketContent, AQueryConstValue, AQueryFunction, AOffset + AStartPos, AMapInfos, AInfo);
                        ParseExpr_InsertTreeNode(oBracketRootNode, ref result, AType, oNode, oBracketRootNode);
                        oNode = oBracketRootNode;
                        AType = TGEPLastNodeType.lntBracket;
                    }
                }
                else
                {
                    // Comment tokens are dropped without changing AType or oNode, so a comment
                    // between two tokens has no effect on the tree.
                    if (AWord[0] != CommentDelimiterPrefix())
                    {
                        // The token's absolute position is AOffset - 1 + AStartPos. TokenToNode
                        // uses it for errors, and AMapInfos stores it so that MatchFunc can later
                        // report a mismatch at the same place.
                        IGEPNode oCurNode = TokenToNode(AWord, AType, ParseExpr_PreviewNextChar(AExpr, APos) == '(', AQueryConstValue, AQueryFunction, AOffset - 1 + AStartPos, AInfo);
                        if (AMapInfos != null)
                        {
                            AMapInfos.Add(oCurNode, AOffset - 1 + AStartPos);
                        }
                        // 将节点插入到节点树中
                        ParseExpr_InsertTreeNode(oCurNode, ref result, AType, oNode, oBracketRootNode);
                        oNode = oCurNode;
                        AType = ParseExpr_GetLastNodeType(oCurNode);
                    }
                }

                // 读下一个单词
                AWord = ParseExpr_ReadToken(AExpr, APos, out AStartPos, out APos, AOffset, AType);
            }
            // An expression may not end with a prefix or binary operator. A trailing postfix
            // operator is accepted because it already has its operand.
            if (AType == TGEPLastNodeType.lntRightParamUnaryOperator || AType == TGEPLastNodeType.lntBinaryOperator)
            {
                GEPUtils.GEPError("非法表达式，缺少操作数", AOffset - 1 + AStartPos);
            }
            return result;
        }
        /// <summary>
        /// Parses with AOffset 1, so reported positions are 0-based indexes into AValue. Binding
        /// happens immediately only when a data type callback is passed; otherwise it is left to
        /// Evaluate. AMapInfos, if given, receives a position for each token node and is used again
        /// when matching reports errors.
        /// </summary>
        public void SetExpression(string AValue, IGEPQueryVarDataTypeEvent AQueryVarDataType = null, IGEPQueryConstValueEvent AQueryConstValue = null, object AInfo = null, IGEPNodeMapInfos AMapInfos = null, IGEPQueryFunctionEvent AQueryFunction = null)
        {
            FRoot = ParseExpr(AValue, AQueryConstValue, AQueryFunction, 1, AMapInfos, AInfo);
            if (FRoot != null && AQueryVarDataType != null)
            {
                MatchFunc(FRoot, AQueryVarDataType, AInfo, AMapInfos);
                FuncMatched = true;
            }
        }
        /// <summary>
        /// Classifies a list item by trying null, string, datetime, boolean, integer, Int64 and
        /// float, in that order, and returns the code of the first branch that accepts it, or 0
        /// when none does. The order settles overlaps: text accepted by both the integer and the
        /// Int64 test gets 10, not 17. CreateListData uses the result to decide the list's element
        /// code.
        /// </summary>
        public byte TokenToNode_GetConstDataType(string AItem)
        {
            byte AType;
            if (GEPUtils.IsNullConst(AItem))
            {
                AType = 1;
            }
            else if (GEPUtils.IsStringConst(AItem))
            {
                AType = 12;
            }
            else if (GEPUtils.IsDatetimeConst(AItem))
            {
                AType = 14;
            }
            else if (GEPUtils.IsBooleanConst(AItem))
            {
                AType = 13;
            }
            else if (GEPUtils.IsIntegerConst(AItem))
            {
                AType = 10;
            }
            else if (GEPUtils.IsInt64Const(AItem))
            {
                AType = 17;
            }
            else if (GEPUtils.IsFloatConst(AItem))
            {
                AType = 11;
            }
            else
            {
                AType = 0;
            }
            return AType;
        }
        /// <summary>
        /// Builds a list constant from the text between the square brackets; AWord is the whole
        /// literal and is used only in messages. Items are split with ReadListConstItem, and an
        /// empty item is reported. The element code comes from the non-null items: the first item's
        /// code 10 to 14 becomes 20 to 24. A float item turns 20 into 21, and 21 accepts both
        /// integers and floats. Every other list requires all items to share the first item's code.
        /// </summary>
        public IGEPData TokenToNode_CreateListData(string AItems, string AWord, int AOffset)
        {
            IGEPData result;
            List<string> AList;
            string ATmpItem, AItem;
            int I;
            // v counts the leading blanks plus one. Items are read from the trimmed text, so v
            // shifts item positions when errors are reported.
            int v = GEPUtils.LeftSpace(AItems) + 1;
            ATmpItem = AItems.Trim();
            // An empty list such as [] or [ ] has no items to infer a type from and gets data of
            // code 2.
            if (ATmpItem == "")
            {
                result = FEngine.DataTypeCenter.CreateData(2);
                return result;
            }
            else
            {
                AList = new List<string>();
                int APos = 0;
                while (APos < ATmpItem.Length)
                {
                    int AEnd;
                    AItem = GEPUtils.ReadListConstItem(ATmpItem, APos, out AEnd, AOffset + v - 1 + APos);
                    if (AItem.Trim() == "")
                        GEPUtils.GEPError("列表项不能为空", AOffset + v - 1 + APos);
                    AList.Add(AItem);
                    APos = AEnd + 1;
                }

                byte ADataType = 0;
                // Example: [1, 2.5, null, 3] gives 20 after 1 and 21 after 2.5, skips the null,
                // and accepts 3, so the list is created with code 21. A first item whose code
                // falls outside 10 to 14, such as an Int64, is reported as an illegal list
                // constant.
                for (I = 0; I < AList.Count; I++)
                {
                    if (!GEPUtils.IsNullConst(AList[I]))
                    {
                        byte AItemDataType = TokenToNode_GetConstDataType(AList[I]);
                        switch (ADataType)
                        {
                            case 0:
                                switch (AItemDataType)
                                {
                                    case 10:
                                        ADataType = 20;
                                        break;
                                    case 11:
                                        ADataType = 21;
                                        break;
                                    case 12:
                                        ADataType = 22;
                                        break;
                                    case 13:
                                        ADataType = 23;
                                        break;
                                    case 14:
                                        ADataType = 24;
                                        break;
                                    default:
                                        GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                                    {
                                                                                        AWord
                                                                                    }, AOffset + v);
                                        break;
                                }
                                break;
                            case 20:
                                if (AItemDataType != 11 && AItemDataType != 10)
                                {
                                    GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                                {
                                                                                    AWord
                                                                                }, AOffset + v);
                                }
                                else
                                {
                                    if (AItemDataType == 11)
                                    {
                                        ADataType = 21;
                                    }
                                }
                                break;
                            case 21:
                                if (AItemDataType != 10 && AItemDataType != 11)
                                {
                                    GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                                {
                                                                                    AWord
                                                                                }, AOffset + v);
                                }
                                break;
                            case 22:
                                if (AItemDataType != 12)
                                {
                                    GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                                {
                                                                                    AWord
                                                                                }, AOffset + v);
                                }
                                break;
                            case 23:
                                if (AItemDataType != 13)
                                {
                                    GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                                {
                                                                                    AWord
                                                                                }, AOffset + v);
                                }
                                break;
                            case 24:
                                if (AItemDataType != 14)
                                {
                                    GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                                {
                                                                                    AWord
                                                                                }, AOffset + v);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                // A list whose items are all null leaves the code at 0 and is reported as well.
                if (ADataType == 0)
                {
                    GEPUtils.GEPErrorFmt("非法列表常量{0}", new string[]
                                                                {
                                                                    AWord
                                                                }, AOffset + v);
                }
                // The items are not converted here; the raw text between the brackets is assigned
                // through AsString.
                result = FEngine.DataTypeCenter.CreateData(ADataType);
                result.AsString = AItems;
                return result;
            }
        }
        /// <summary>
        /// Tries each literal form in a fixed order and returns a typed data object, or null when
        /// the word is not a constant; callers take null as the cue to try other readings. Each
        /// IsXxx helper also reports whether the literal is a typed null. In that case the data
        /// object is created with IsNull set instead of receiving a value.
        /// </summary>
        public IGEPData TokenToNode_CreateConstData(string AItem, int AOffset)
        {
            IGEPData result;
            bool AIsNull;
            int AInt;
            long lInt;
            double ADouble;
            bool ABoolean;
            DateTime ADateTime;
            string AString;
            if (GEPUtils.IsStringConst(AItem, FEngine, out AString, out AIsNull))
            {
                result = FEngine.DataTypeCenter.CreateData(12);
                if (AIsNull)
                {
                    result.IsNull = true;
                }
                else
                {
                    result.AsString = AString;
                }
            }
            else if (GEPUtils.IsListConst(AItem, out AIsNull))
            {
                // The list builder receives the text without the enclosing brackets, plus the
                // whole literal for messages.
                result = TokenToNode_CreateListData(AItem.Substring(1, AItem.Length - 2), AItem, AOffset);
            }
            else if (GEPUtils.IsDatetimeConst(AItem, out ADateTime, out AIsNull))
            {
                result = FEngine.DataTypeCenter.CreateData(14);
                if (AIsNull)
                {
                    result.IsNull = true;
                }
                else
                {
                    // Datetimes are stored as the double returned by ToOADate, with days as the
                    // whole part and the time of day as the fraction.
                    result.AsFloat = ADateTime.ToOADate();
                }
            }
            else if (GEPUtils.IsBooleanConst(AItem, out ABoolean, out AIsNull))
            {
                result = FEngine.DataTypeCenter.CreateData(13);
                if (AIsNull)
                {
                    result.IsNull = true;
                }
                else
                {
                    result.AsBoolean = ABoolean;
                }
            }
            else if (GEPUtils.IsNullConst(AItem))
            {
                result = FEngine.DataTypeCenter.CreateData(1);
            }
            else if (GEPUtils.IsIntegerConst(AItem, out AInt, out AIsNull))
            {
                result = FEngine.DataTypeCenter.CreateData(10);
                if (AIsNull)
                {
                    result.IsNull = true;
                }
                else
                {
                    result.AsInteger = AInt;
                }
            }
            else if (GEPUtils.IsInt64Const(AItem, out lInt, out AIsNull))
            {
                result = FEngine.DataTypeCenter.CreateData(17);
                if (AIsNull)
                {
                    result.IsNull = true;
                }
                else
                {
                    result.AsInt64 = lInt;
                }
            }
            else
            {
                if (GEPUtils.IsFloatConst(AItem, out ADouble, out AIsNull))
                {
                    result = FEngine.DataTypeCenter.CreateData(11);
                    if (AIsNull)
                    {
                        result.IsNull = true;
                    }
                    else
                    {
                        result.AsFloat = ADouble;
                    }
                }
                else
                    result = null;
            }
            return result;
        }
        /// <summary>
        /// Any exception raised while reading the literal is passed to GEPError with its message
        /// and the token's position. Null data means the word is not a constant, and the method
        /// then returns null.
        /// </summary>
        public IGEPNode TokenToNode_CreateConstNode(string AWord, int AOffset)
        {
            IGEPNode result;
            IGEPData ANode = null;
            try
            {
                ANode = TokenToNode_CreateConstData(AWord, AOffset);
            }
            catch (Exception ex)
            {
                GEPUtils.GEPError(ex.Message, AOffset);
            }
            if (ANode == null)
            {
                result = null;
            }
            else
            {
                result = new TGEPConstNode(ANode);
            }
            return result;
        }
        /// <summary>
        /// Looks the word up among the allowed function kinds only, so a name registered both as a
        /// prefix and as a binary operator resolves to the kind that fits its position. The
        /// AQueryFunction callback is asked only when plain functions are allowed and nothing is
        /// registered under the word. The node class follows the found function's FuncType, and a
        /// kind outside the four handled gives null.
        /// </summary>
        public IGEPNode TokenToNode_CreateFuncNode(string AWord, TGEPFuncType[] AFuncType, IGEPQueryFunctionEvent AQueryFunction, object AInfo)
        {
            IGEPNode result;
            IGEPCustomFunction AFunc = FEngine.FunctionCenter.Find(AWord, AFuncType, 0);
            if (AFunc == null && Array.IndexOf(AFuncType, TGEPFuncType.ftFunction) != -1 && AQueryFunction != null)
            {
                AQueryFunction.OnQueryFunction(AWord, AInfo, out AFunc);
            }
            if (AFunc == null)
            {
                result = null;
            }
            else
            {
                switch (AFunc.FuncType)
                {
                    case TGEPFuncType.ftLeftParamUnaryOperator:
                        result = new TGEPLeftParamUnaryOperatorNode((IGEPUnaryOperator)AFunc);
                        break;
                    case TGEPFuncType.ftRightParamUnaryOperator:
                        result = new TGEPRightParamUnaryOperatorNode((IGEPUnaryOperator)AFunc);
                        break;
                    case TGEPFuncType.ftBinaryOperator:
                        result = new TGEPBinaryOperatorNode((IGEPBinaryOperator)AFunc);
                        break;
                    case TGEPFuncType.ftFunction:
                        result = new TGEPFuncNode((IGEPFunction)AFunc);
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Used when a name appears without a following bracket. A function registered with zero
        /// parameters becomes a call node with no arguments, so such a name is read as a call
        /// before it can be taken as a variable.
        /// </summary>
        public IGEPNode TokenToNode_CreateNoParamFuncNode(string AWord)
        {
            IGEPNode result;
            IGEPCustomFunction oFunc = FEngine.FunctionCenter.FindFunction(AWord, 0, null);

            if (oFunc == null) result = null;
            else result = new TGEPFuncNode((IGEPFunction)oFunc);
            return result;
        }

        /// <summary>
        /// The callback may substitute constant text for the name through AVal. A changed value is
        /// parsed as a constant at the name's position, and an unchanged one becomes a variable
        /// node bound to this parser. If the substitute is not a constant, null comes back and
        /// TokenToNode reports an illegal identifier.
        /// </summary>
        public IGEPNode TokenToNode_CreateVarNode(string AWord, IGEPQueryConstValueEvent AQueryConstValue, object AInfo, int AOffset)
        {
            IGEPNode result;
            string AVal = AWord;
            if (AQueryConstValue != null)
            {
                AQueryConstValue.OnQueryConstValue(AWord, ref AVal, AInfo);
            }
            if (AVal != AWord)
            {
                result = TokenToNode_CreateConstNode(AVal, AOffset);
            }
            else
            {
                result = new TGEPVarNode(AWord, this);
            }
            return result;
        }
        /// <summary>
        /// Chooses what a word may be from the kind of the last node. Where an operand is expected
        /// (at the start, or after a prefix or binary operator), a word before '(' must be a
        /// function or a prefix operator. Otherwise the word is tried as a constant, then a prefix
        /// operator, a zero-parameter function and finally a variable. After an operand, a bracket
        /// or a postfix operator, only binary and postfix operators are accepted. A word that fits
        /// nothing is reported as an illegal identifier.
        /// </summary>
        private IGEPNode TokenToNode(string AWord, TGEPLastNodeType ALastNodeType, bool ANextCharIsBracket, IGEPQueryConstValueEvent AQueryConstValue, IGEPQueryFunctionEvent AQueryFunction, int AOffset, object AInfo)
        {
            IGEPNode Result;
            TGEPLastNodeType ALastType = ALastNodeType;
            switch (ALastType)
            {
                case TGEPLastNodeType.lntNone:
                    if (ANextCharIsBracket)
                    {
                        Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                                   {
                                                                       TGEPFuncType.ftFunction,
                                                                       TGEPFuncType.ftRightParamUnaryOperator
                                                                   }, AQueryFunction, AInfo);
                    }
                    else
                    {
                        Result = TokenToNode_CreateConstNode(AWord, AOffset);
                        if (Result == null)
                        {
                            Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                                       {
                                                                           TGEPFuncType.ftRightParamUnaryOperator
                                                                       }, AQueryFunction, AInfo);
                        }
                        if (Result == null)
                        {
                            Result = TokenToNode_CreateNoParamFuncNode(AWord);
                        }
                        // The variable reading comes last, so a name that matches a constant form,
                        // a prefix operator or a zero-parameter function is never turned into a
                        // variable.
                        if (Result == null)
                        {
                            Result = TokenToNode_CreateVarNode(AWord, AQueryConstValue, AInfo, AOffset);
                        }
                    }
                    break;
                case TGEPLastNodeType.lntBracket:
                    Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                               {
                                                                   TGEPFuncType.ftBinaryOperator,
                                                                   TGEPFuncType.ftLeftParamUnaryOperator
                                                               }, AQueryFunction, AInfo);
                    break;
                case TGEPLastNodeType.lntConst:
                    Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                               {
                                                                   TGEPFuncType.ftBinaryOperator,
                                                                   TGEPFuncType.ftLeftParamUnaryOperator
                                                               }, AQueryFunction, AInfo);

                    break;
                case TGEPLastNodeType.lntVar:
                    Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                               {
                                                                   TGEPFuncType.ftBinaryOperator,
                                                                   TGEPFuncType.ftLeftParamUnaryOperator
                                                               }, AQueryFunction, AInfo);
                    break;
                case TGEPLastNodeType.lntLeftParamUnaryOperator:
                    Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                               {
                                                                   TGEPFuncType.ftBinaryOperator,
                                                                   TGEPFuncType.ftLeftParamUnaryOperator
                                                               }, AQueryFunction, AInfo);
                    break;
                case TGEPLastNodeType.lntRightParamUnaryOperator:
                case TGEPLastNodeType.lntBinaryOperator:
                    if (ANextCharIsBracket)
                    {
                        Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                                   {
                                                                       TGEPFuncType.ftFunction,
                                                                       TGEPFuncType.ftRightParamUnaryOperator
                                                                   }, AQueryFunction, AInfo);
                    }
                    else
                    {
                        Result = TokenToNode_CreateConstNode(AWord, AOffset);
                        if (Result == null)
                        {
                            Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                                       {
                                                                           TGEPFuncType.ftRightParamUnaryOperator
                                                                       }, AQueryFunction, AInfo);
                        }
                        if (Result == null)
                        {
                            Result = TokenToNode_CreateNoParamFuncNode(AWord);
                        }
                        if (Result == null)
                        {
                            Result = TokenToNode_CreateVarNode(AWord, AQueryConstValue, AInfo, AOffset);
                        }
                    }
                    break;
                // lntFunction has no case of its own and lands here, so after a call such as f(x)
                // an operator is expected.
                default:
                    Result = TokenToNode_CreateFuncNode(AWord, new[]
                                                               {
                                                                   TGEPFuncType.ftBinaryOperator,
                                                                   TGEPFuncType.ftLeftParamUnaryOperator
                                                               }, AQueryFunction, AInfo);
                    break;
            }
            if (Result == null)
            {
                GEPUtils.GEPErrorFmt("非法标识符[{0}]", new object[] { AWord }, AOffset);
            }
            return Result;
        }
        /// <summary>
        /// Calls the visitor on each node in the chosen order, skipping null children. Function
        /// nodes visit their parameters in index order instead of left and right children. In
        /// in-order traversal a function is visited before its parameters, as in pre-order.
        /// </summary>
        public void VisitNode_DoVisitNode(IGEPNode ANode, IGEPVisitNodeEvent AVisitor, TGEPTraverseOrder ATraverseOrder, object AInfo)
        {
            if (ANode == null)
            {
                return;
            }
            int I;
            IGEPFunctionNode oNode, oNode1, oNode2;
            switch (ATraverseOrder)
            {
                case TGEPTraverseOrder.toPreOrder:
                    AVisitor.OnVisitNode(ANode, AInfo);
                    if (ANode.NodeType == TGEPNodeType.ntFunction)
                    {
                        oNode = (IGEPFunctionNode)ANode;
                        for (I = 0; I < oNode.ParamCount; I++)
                        {
                            VisitNode_DoVisitNode(oNode.Params[I], AVisitor, ATraverseOrder, AInfo);
                        }
                    }
                    else
                    {
                        VisitNode_DoVisitNode(ANode.LeftChild, AVisitor, ATraverseOrder, AInfo);
                        VisitNode_DoVisitNode(ANode.RightChild, AVisitor, ATraverseOrder, AInfo);
                    }
                    break;
                case TGEPTraverseOrder.toInOrder:
                    if (ANode.NodeType == TGEPNodeType.ntFunction)
                    {
                        AVisitor.OnVisitNode(ANode, AInfo);
                        oNode1 = (IGEPFunctionNode)ANode;
                        for (I = 0; I < oNode1.ParamCount; I++)
                        {
                            VisitNode_DoVisitNode(oNode1.Params[I], AVisitor, ATraverseOrder, AInfo);
                        }
                    }
                    else
                    {
                        VisitNode_DoVisitNode(ANode.LeftChild, AVisitor, ATraverseOrder, AInfo);
                        AVisitor.OnVisitNode(ANode, AInfo);
                        VisitNode_DoVisitNode(ANode.RightChild, AVisitor, ATraverseOrder, AInfo);
                    }
                    break;
                case TGEPTraverseOrder.toPostOrder:
                    if (ANode.NodeType == TGEPNodeType.ntFunction)
                    {
                        oNode2 = (IGEPFunctionNode)ANode;
                        for (I = 0; I < oNode2.ParamCount; I++)
                        {
                            VisitNode_DoVisitNode(oNode2.Params[I], AVisitor, ATraverseOrder, AInfo);
                        }
                        AVisitor.OnVisitNode(ANode, AInfo);
                    }
                    else
                    {
                        VisitNode_DoVisitNode(ANode.LeftChild, AVisitor, ATraverseOrder, AInfo);
                        VisitNode_DoVisitNode(ANode.RightChild, AVisitor, ATraverseOrder, AInfo);
                        AVisitor.OnVisitNode(ANode, AInfo);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Walks the current tree; an empty tree calls the visitor zero times.
        /// </summary>
        public void VisitNode(TGEPTraverseOrder ATraverseOrder, IGEPVisitNodeEvent AVisitor, object AInfo = null)
        {
            VisitNode_DoVisitNode(FRoot, AVisitor, ATraverseOrder, AInfo);
        }
        /// <summary>
        /// Folds a subtree by evaluating it now and wrapping its resulting Data in a new constant
        /// node that takes the subtree's place.
        /// </summary>
        public IGEPNode Simplify_DoTransConstNode(IGEPNode ANode)
        {
            ANode.Evaluate();
            IGEPNode Result = new TGEPConstNode(ANode.Data);
            return Result;
        }
        /// <summary>
        /// Shortens an AND that has a constant side. Without ANSI nulls only truth counts: a true
        /// side yields the other subtree and a false side yields a constant. With ANSI nulls, a
        /// null side gives a null constant, except that null AND false gives false; a non-null
        /// constant side behaves as without ANSI nulls.
        /// </summary>
        public IGEPNode Simplify_DoTransAndNode(IGEPNode ANode, bool AAnsiNulls)
        {
            IGEPNode Result = ANode;
            if (!AAnsiNulls)
            {
                if (ANode.LeftChild.NodeType == TGEPNodeType.ntConst)
                {
                    if (ANode.LeftChild.AsBoolean)
                    {
                        Result = ANode.RightChild;
                    }
                    else
                    {
                        Result = new TGEPConstNode(ANode.LeftChild.Data);
                        ANode.LeftChild.Data.AsBoolean = false;
                    }
                }
                else
                {
                    if (ANode.RightChild.NodeType == TGEPNodeType.ntConst)
                    {
                        if (ANode.RightChild.AsBoolean)
                        {
                            Result = ANode.LeftChild;
                        }
                        else
                        {
                            Result = new TGEPConstNode(ANode.RightChild.Data);
                            ANode.RightChild.Data.AsBoolean = false;
                        }
                    }
                }
            }
            else
            {
                if (ANode.LeftChild.NodeType == TGEPNodeType.ntConst)
                {
                    if (ANode.LeftChild.IsNull)
                    {
                        if (ANode.RightChild.NodeType == TGEPNodeType.ntConst)
                        {
                            if (!ANode.RightChild.IsNull && !ANode.RightChild.AsBoolean)
                            {
                                Result = new TGEPConstNode(ANode.RightChild.Data);
                            }
                            else
                            {
                                Result = new TGEPConstNode(ANode.LeftChild.Data);
                            }
                        }
                        else
                        {
                            Result = new TGEPConstNode(ANode.LeftChild.Data);
                        }
                    }
                    else
                    {
                        if (ANode.LeftChild.AsBoolean)
                        {
                            Result = ANode.RightChild;
                        }
                        else
                        {
                            Result = new TGEPConstNode(ANode.LeftChild.Data);
                        }
                    }
                }
                else
                {
                    if (ANode.RightChild.NodeType == TGEPNodeType.ntConst)
                    {
                        if (ANode.RightChild.IsNull)
                        {
                            Result = new TGEPConstNode(ANode.RightChild.Data);
                        }
                        else
                        {
                            if (ANode.RightChild.AsBoolean)
                            {
                                Result = ANode.LeftChild;
                            }
                            else
                            {
                                Result = new TGEPConstNode(ANode.RightChild.Data);
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Mirror of the AND rule: a false constant side yields the other subtree, and a true one
        /// yields a constant. With ANSI nulls, a null constant gives way to the other side when
        /// that side is not constant. When both sides are constant, null OR true gives true, while
        /// null OR false and null OR null give null.
        /// </summary>
        public IGEPNode Simplify_DoTransOrNode(IGEPNode ANode, bool AAnsiNulls)
        {
            IGEPNode Result = ANode;
            if (!AAnsiNulls)
            {
                if (ANode.LeftChild.NodeType == TGEPNodeType.ntConst)
                {
                    if (!ANode.LeftChild.AsBoolean)
                    {
                        Result = ANode.RightChild;
                    }
                    else
                    {
                        Result = new TGEPConstNode(ANode.LeftChild.Data);
                        ANode.LeftChild.AsBoolean = true;
                    }
                }
                else
                {
                    if (ANode.RightChild.NodeType == TGEPNodeType.ntConst)
                    {
                        if (!ANode.RightChild.AsBoolean)
                        {
                            Result = ANode.LeftChild;
                        }
                        else
                        {
                            Result = new TGEPConstNode(ANode.RightChild.Data);
                            ANode.RightChild.Data.AsBoolean = true;
                        }
                    }
                }
            }
            else
            {
                if (ANode.LeftChild.NodeType == TGEPNodeType.ntConst)
                {
                    if (ANode.LeftChild.IsNull)
                    {
                        if (ANode.RightChild.NodeType != TGEPNodeType.ntConst)
                        {
                            Result = ANode.RightChild;
                        }
                        else
                        {
                            if (!ANode.RightChild.IsNull && ANode.RightChild.AsBoolean)
                            {
                                Result = new TGEPConstNode(ANode.RightChild.Data);
                            }
                            else
                            {
                                Result = new TGEPConstNode(ANode.LeftChild.Data);
                            }
                        }
                    }
                    else
                    {
                        if (!ANode.LeftChild.AsBoolean)
                        {
                            Result = ANode.RightChild;
                        }
                        else
                        {
                            Result = new TGEPConstNode(ANode.LeftChild.Data);
                        }
                    }
                }
                else
                {
                    if (ANode.RightChild.NodeType == TGEPNodeType.ntConst)
                    {
                        if (ANode.RightChild.IsNull)
                        {
                            Result = ANode.LeftChild;
                        }
                        else
                        {
                            if (!ANode.RightChild.AsBoolean)
                            {
                                Result = ANode.LeftChild;
                            }
                            else
                            {
                                Result = new TGEPConstNode(ANode.RightChild.Data);
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Folds IS once its left operand is constant. A right operand of data type 1, the code
        /// CreateConstData gives the null literal, makes it a test for null; any other right
        /// operand makes it a test for not null. Simplify_DoTransNode leaves this right operand
        /// unsimplified, and only its data type is read here.
        /// </summary>
        public IGEPNode Simplify_DoTransIsNode(IGEPNode ANode)
        {
            IGEPNode Result;
            if (ANode.LeftChild.NodeType != TGEPNodeType.ntConst)
            {
                Result = ANode;
            }
            else
            {
                Result = new TGEPConstNode(FEngine.DataTypeCenter.CreateData(13));
                if (ANode.RightChild.DataType == 1)
                {
                    Result.AsBoolean = ANode.LeftChild.IsNull;
                }
                else
                {
                    Result.AsBoolean = !ANode.LeftChild.IsNull;
                }
            }
            return Result;
        }
        /// <summary>
        /// Params are condition/value pairs followed by a final else value. A constant true
        /// condition ends the list: the condition is removed and everything after its value is
        /// dropped, so that value becomes the else part. A constant false condition is removed
        /// together with its value, and a non-constant one moves the scan to the next pair. [x, v0,
        /// true, v1, e] becomes [x, v0, v1], and [false, v0, e] becomes [e], whose single parameter
        /// replaces the call.
        /// </summary>
        public IGEPNode Simplify_DoTransIIFNode(IGEPNode ANode)
        {
            IGEPNode Result;
            TGEPFuncNode AFunc = (TGEPFuncNode)ANode;
            int I = 0;
            while (I <= AFunc.ParamCount - 3)
            {
                if (AFunc.Params[I].NodeType == TGEPNodeType.ntConst)
                {
                    if (AFunc.Params[I].AsBoolean)
                    {
                        AFunc.RemoveParams(I, 1);
                        // After the first removal the value sits at I, so everything from I + 1 to
                        // the end goes and the value is left last.
                        AFunc.RemoveParams(I + 1, AFunc.ParamCount - I - 1);
                    }
                    else
                    {
                        AFunc.RemoveParams(I, 2);
                    }
                }
                else
                {
                    I = I + 2;
                }
            }
            if (AFunc.ParamCount == 1)
            {
                Result = AFunc.Params[0];
            }
            else
            {
                Result = AFunc;
            }
            return Result;
        }
        /// <summary>
        /// Folds the NullOr comparisons to constant true when their first argument is a constant
        /// null. Every other case keeps the call.
        /// </summary>
        public IGEPNode Simplify_DoTransNullOrNode(IGEPNode ANode)
        {
            IGEPNode Result;
            TGEPFuncNode AFunc = (TGEPFuncNode)ANode;
            if (AFunc.Params[0].NodeType != TGEPNodeType.ntConst)
            {
                Result = ANode;
            }
            else
            {
                if (AFunc.Params[0].IsNull)
                {
                    Result = new TGEPConstNode(FEngine.DataTypeCenter.CreateData(13));
                    Result.AsBoolean = true;
                }
                else
                {
                    Result = ANode;
                }
            }
            return Result;
        }
        /// <summary>
        /// Params are a selector, then match/result pairs, then an else result. Once the selector
        /// is constant, constant matches are compared with IsEqual under the ANSI null rule. A hit
        /// keeps only its result as the new else, a miss drops the pair, and a non-constant match
        /// is kept. Example: [2, 1, a, 2, b, c] drops the 1 pair, the 2 pair then hits and leaves
        /// [2, b], so b replaces the call.
        /// </summary>
        public IGEPNode Simplify_DoTransCaseNode(IGEPNode ANode, bool AAnsiNulls)
        {
            IGEPNode Result;
            TGEPFuncNode AFunc = (TGEPFuncNode)ANode;
            if (AFunc.Params[0].NodeType != TGEPNodeType.ntConst)
            {
                Result = ANode;
                return Result;
            }
            else
            {
                IGEPData AConst = AFunc.Params[0].Data;
                int I = 1;
                while (I <= AFunc.ParamCount - 3)
                {
                    if (AFunc.Params[I].NodeType == TGEPNodeType.ntConst)
                    {
                        if (AFunc.Params[I].Data.IsEqual(AConst, AAnsiNulls))
                        {
                            AFunc.RemoveParams(I, 1);
                            AFunc.RemoveParams(I + 1, AFunc.ParamCount - I - 1);
                        }
                        else
                        {
                            AFunc.RemoveParams(I, 2);
                        }
                    }
                    else
                    {
                        I = I + 2;
                    }
                }
                if (AFunc.ParamCount == 2)
                {
                    Result = AFunc.Params[1];
                }
                else
                {
                    Result = AFunc;
                }
                return Result;
            }
        }
        /// <summary>
        /// Folds constants bottom-up and applies the shortcut rules, returning the replacement for
        /// ANode, which may be ANode itself. A function's parameters are simplified first, and the
        /// call is evaluated when all of them end up constant and the function is not abstract;
        /// otherwise IIF, CASE and NullOr calls get their own rules. Operators are treated the same
        /// way through their children, and boolean AND, OR and IS nodes that cannot be folded get
        /// the shortcut rules.
        /// </summary>
        public IGEPNode Simplify_DoTransNode(IGEPNode ANode, bool AAnsiNulls, TGEPSimplifyOps oSimplifyOps)
        {
            IGEPNode Result = ANode;
            if (ANode.NodeType == TGEPNodeType.ntFunction)
            {
                int I;
                bool AFlagConst;
                // Now and Today are never folded, and their parameters are left as they are. Any
                // other call without parameters counts as all-constant and is evaluated during
                // simplification.
                if (ANode.Token.ToLower().Equals("Now".ToLower()) || ANode.Token.ToLower().Equals("Today".ToLower()))
                {
                    AFlagConst = false;
                }
                else
                {

                    AFlagConst = true;
                    IGEPFunctionNode AFunc = (IGEPFunctionNode)ANode;
                    for (I = 0; I < AFunc.ParamCount; I++)
                    {
                        AFunc.SetParams(I, Simplify_DoTransNode(AFunc.Params[I], AAnsiNulls, oSimplifyOps));
                        if (AFunc.Params[I].NodeType != TGEPNodeType.ntConst)
                        {
                            AFlagConst = false;
                        }
                    }
                }
                if (AFlagConst)
                {
                    // A function flagged IsAbstract is left as a call even when all its arguments
                    // are constant.
                    if (!((IGEPFunctionNode)ANode).Func.IsAbstract)
                    {
                        Result = Simplify_DoTransConstNode(ANode);
                    }
                }
                else
                {
                    if (ANode.Token.ToLower().Equals("IIF".ToLower()))
                    {
                        Result = Simplify_DoTransIIFNode(ANode);
                    }
                    else
                    {
                        if (ANode.Token.ToLower().Equals("CASE".ToLower()))
                        {
                            Result = Simplify_DoTransCaseNode(ANode, AAnsiNulls);
                        }
                        else
                        {
                            string[] APatten = new[]
                                                   {
                                                       "NullOrEqual","NullOrNotEqual",
                                                        "NullOrGreaterThan","NullOrLessThan",
                                                        "NullOrGreaterEqual","NullOrLessEqual",
                                                        "NullIsSubStr",
                                                        "NullOrInclude","NullOrNotInclude",
                                                        "NullOrInList","NullOrNotInList"
                                                   };
                            // Array.IndexOf compares exactly, so unlike the IIF and CASE checks,
                            // these names must match in case.
                            if (Array.IndexOf(APatten, ANode.Token) != -1)
                            {
                                Result = Simplify_DoTransNullOrNode(ANode);
                            }
                        }
                    }
                }
            }
            else
            {
                if (ANode.NodeType == TGEPNodeType.ntLeftParamUnaryOperator || ANode.NodeType == TGEPNodeType.ntRightParamUnaryOperator || ANode.NodeType == TGEPNodeType.ntBinaryOperator)
                {
                    if (ANode.LeftChild != null)
                    {
                        ANode.LeftChild = Simplify_DoTransNode(ANode.LeftChild, AAnsiNulls, oSimplifyOps);
                    }
                    // The right operand of IS is not simplified, so its form reaches
                    // Simplify_DoTransIsNode as written.
                    if (!ANode.Token.ToLower().Equals("Is".ToLower()))
                    {
                        if (ANode.RightChild != null)
                        {
                            ANode.RightChild = Simplify_DoTransNode(ANode.RightChild, AAnsiNulls, oSimplifyOps);
                        }
                    }
                    // A missing child counts as constant, so a unary operator applied to a
                    // constant folds as well.
                    if ((ANode.LeftChild == null || ANode.LeftChild.NodeType == TGEPNodeType.ntConst) && (ANode.RightChild == null || ANode.RightChild.NodeType == TGEPNodeType.ntConst))
                    {
                        if ((ANode.NodeType == TGEPNodeType.ntBinaryOperator && !((IGEPBinaryOperatorNode)ANode).Operator.IsAbstract) || (ANode.NodeType != TGEPNodeType.ntBinaryOperator && !((IGEPUnaryOperatorNode)ANode).Operator.IsAbstract))
                        {
                            Result = Simplify_DoTransConstNode(ANode);
                        }
                    }
                    else
                    {
                        // The AND, OR and IS rules apply only when the node's DataType is 13, the
                        // code CreateConstData gives boolean constants.
                        if (ANode.DataType == 13)
                        {
                            if (ANode.Token.ToLower().Equals("AND".ToLower()))
                            {
                                Result = Simplify_DoTransAndNode(ANode, AAnsiNulls);
                            }
                            else
                            {
                                if (ANode.Token.ToLower().Equals("OR".ToLower()))
                                {
                                    Result = Simplify_DoTransOrNode(ANode, AAnsiNulls);
                                }
                                else
                                {
                                    if (ANode.Token.ToLower().Equals("IS".ToLower()))
                                    {
                                        Result = Simplify_DoTransIsNode(ANode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Wraps each operand of a binary node in its own new NOT node. Together with swapping AND
        /// and OR, this applies De Morgan's rule: NOT (a AND b) becomes (NOT a) OR (NOT b).
        /// </summary>
        public void Simplify_DoInsertNotOp(IGEPBinaryOperatorNode ANode, TGEPSimplifyOps oSimplifyOps)
        {
            IGEPUnaryOperatorNode NewNode = new TGEPRightParamUnaryOperatorNode(oSimplifyOps.NotOp);
            NewNode.RightChild = ANode.LeftChild;
            ANode.LeftChild = NewNode;
            NewNode = new TGEPRightParamUnaryOperatorNode(oSimplifyOps.NotOp);
            NewNode.RightChild = ANode.RightChild;
            ANode.RightChild = NewNode;
        }
        /// <summary>
        /// Returns the comparison that negates AOp among the operators in oSimplifyOps, compared by
        /// identity. Each equal variant swaps with the not-equal variant of the same suffix,
        /// greater-than swaps with less-or-equal, and less-than with greater-or-equal. Equality
        /// pairs exist for six suffixes and ordering pairs for three. Any other operator comes back
        /// unchanged with ASuccess false, which keeps the NOT in place.
        /// </summary>
        public IGEPBinaryOperator Simplify_DoTransCompareOp(IGEPBinaryOperator AOp, out bool ASuccess, TGEPSimplifyOps oSimplifyOps)
        {
            ASuccess = true;
            IGEPBinaryOperator Result;
            if (AOp == oSimplifyOps.EqualIOp)
            {
                Result = oSimplifyOps.NotEqualIOp;
            }
            else
            {
                if (AOp == oSimplifyOps.EqualFOp)
                {
                    Result = oSimplifyOps.NotEqualFOp;
                }
                else
                {
                    if (AOp == oSimplifyOps.EqualBOp)
                    {
                        Result = oSimplifyOps.NotEqualBOp;
                    }
                    else
                    {
                        if (AOp == oSimplifyOps.EqualSOp)
                        {
                            Result = oSimplifyOps.NotEqualSOp;
                        }
                        else
                        {
                            if (AOp == oSimplifyOps.EqualDOp)
                            {
                                Result = oSimplifyOps.NotEqualDOp;
                            }
                            else
                            {
                                if (AOp == oSimplifyOps.EqualNOp)
                                {
                                    Result = oSimplifyOps.NotEqualNOp;
                                }
                                else
                                {
                                    if (AOp == oSimplifyOps.NotEqualIOp)
                                    {
                                        Result = oSimplifyOps.EqualIOp;
                                    }
                                    else
                                    {
                                        if (AOp == oSimplifyOps.NotEqualFOp)
                                        {
                                            Result = oSimplifyOps.EqualFOp;
                                        }
                                        else
                                        {
                                            if (AOp == oSimplifyOps.NotEqualBOp)
                                            {
                                                Result = oSimplifyOps.EqualBOp;
                                            }
                                            else
                                            {
                                                if (AOp == oSimplifyOps.NotEqualSOp)
                                                {
                                                    Result = oSimplifyOps.EqualSOp;
                                                }
                                                else
                                                {
                                                    if (AOp == oSimplifyOps.NotEqualDOp)
                                                    {
                                                        Result = oSimplifyOps.EqualDOp;
                                                    }
                                                    else
                                                    {
                                                        if (AOp == oSimplifyOps.NotEqualNOp)
                                                        {
                                                            Result = oSimplifyOps.EqualNOp;
                                                        }
                                                        else
                                                        {
                                                            if (AOp == oSimplifyOps.GreaterThanIOp)
                                                            {
                                                                Result = oSimplifyOps.LessEqualIOp;
                                                            }
                                                            else
                                                            {
                                                                if (AOp == oSimplifyOps.GreaterThanFOp)
                                                                {
                                                                    Result = oSimplifyOps.LessEqualFOp;
                                                                }
                                                                else
                                                                {
                                                                    if (AOp == oSimplifyOps.GreaterThanDOp)
                                                                    {
                                                                        Result = oSimplifyOps.LessEqualDOp;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (AOp == oSimplifyOps.LessThanIOp)
                                                                        {
                                                                            Result = oSimplifyOps.GreaterEqualIOp;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (AOp == oSimplifyOps.LessThanFOp)
                                                                            {
                                                                                Result = oSimplifyOps.GreaterEqualFOp;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (AOp == oSimplifyOps.LessThanDOp)
                                                                                {
                                                                                    Result = oSimplifyOps.GreaterEqualDOp;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (AOp == oSimplifyOps.GreaterEqualIOp)
                                                                                    {
                                                                                        Result = oSimplifyOps.LessThanIOp;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (AOp == oSimplifyOps.GreaterEqualFOp)
                                                                                        {
                                                                                            Result = oSimplifyOps.LessThanFOp;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (AOp == oSimplifyOps.GreaterEqualDOp)
                                                                                            {
                                                                                                Result = oSimplifyOps.LessThanDOp;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (AOp == oSimplifyOps.LessEqualIOp)
                                                                                                {
                                                                                                    Result = oSimplifyOps.GreaterThanIOp;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (AOp == oSimplifyOps.LessEqualFOp)
                                                                                                    {
                                                                                                        Result = oSimplifyOps.GreaterThanFOp;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        if (AOp == oSimplifyOps.LessEqualDOp)
                                                                                                        {
                                                                                                            Result = oSimplifyOps.GreaterThanDOp;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            Result = AOp;
                                                                                                            ASuccess = false;
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Tries to absorb a NOT whose operand is ANode. It returns true when the NOT can be
        /// dropped, with ATransNode as what replaces NOT ANode: the operand of a nested NOT, or
        /// ANode itself, changed in place, for IS, AND, OR and comparisons. A false result means
        /// the NOT is still needed, and ATransNode stays ANode.
        /// </summary>
        public bool Simplify_DoApplyNotOp(IGEPNode ANode, out IGEPNode ATransNode, TGEPSimplifyOps oSimplifyOps)
        {
            bool Result = false;
            ATransNode = ANode;
            if (ANode.NodeType == TGEPNodeType.ntRightParamUnaryOperator)
            {
                if (((IGEPUnaryOperatorNode)ANode).Operator == oSimplifyOps.NotOp)
                {
                    ATransNode = ANode.RightChild;
                    Result = true;
                }
            }
            else
            {
                if (ANode.NodeType == TGEPNodeType.ntBinaryOperator)
                {
                    IGEPBinaryOperatorNode AOperateNode = (IGEPBinaryOperatorNode)ANode;
                    if (AOperateNode.Operator == oSimplifyOps.IsOp)
                    {
                        // For IS, the negation moves onto the right operand. An operand whose data
                        // type is not 1 is replaced by its own right child, while one of data type
                        // 1 gets a new NOT wrapped around it.
                        if (AOperateNode.RightChild.DataType != 1)
                        {
                            AOperateNode.RightChild = AOperateNode.RightChild.RightChild;
                        }
                        else
                        {
                            IGEPUnaryOperatorNode NewNode = new TGEPRightParamUnaryOperatorNode(oSimplifyOps.NotOp);
                            NewNode.RightChild = AOperateNode.RightChild;
                            AOperateNode.RightChild = NewNode;
                        }
                        Result = true;
                    }
                    else
                    {
                        if (AOperateNode.Operator == oSimplifyOps.AndOp)
                        {
                            AOperateNode.Operator = oSimplifyOps.OrOp;
                            Simplify_DoInsertNotOp(AOperateNode, oSimplifyOps);
                            Result = true;
                            return Result;
                        }
                        else
                        {
                            if (AOperateNode.Operator == oSimplifyOps.OrOp)
                            {
                                AOperateNode.Operator = oSimplifyOps.AndOp;
                                Simplify_DoInsertNotOp(AOperateNode, oSimplifyOps);
                                Result = true;
                                return Result;
                            }
                            else
                            {
                                // Only operators with these names go through
                                // Simplify_DoTransCompareOp. A variant that method does not list
                                // leaves Result false through ASuccess.
                                string[] Patten = new[] { "=", "<>", ">", "<", ">=", "<=" };
                                if (Array.IndexOf(Patten, AOperateNode.Operator.Name) != -1)
                                {
                                    AOperateNode.Operator = Simplify_DoTransCompareOp(AOperateNode.Operator, out Result, oSimplifyOps);
                                }
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Walks the tree and removes NOT operators wherever Simplify_DoApplyNotOp can absorb them,
        /// returning the node that replaces ANode. NOT (a = b) becomes a &lt;&gt; b in place of the
        /// NOT. NOT (a OR b) becomes (NOT a) AND (NOT b), whose children are processed next so that
        /// each inner NOT can be absorbed in turn. Constants and variables come back unchanged.
        /// </summary>
        public IGEPNode Simplify_DoSimplifyNotOp(IGEPNode ANode, TGEPSimplifyOps oSimplifyOps)
        {
            IGEPNode Result = ANode;
            int I;
            IGEPNode ATransNode;
            if (ANode.NodeType == TGEPNodeType.ntFunction)
            {
                IGEPFunctionNode AFunc = (IGEPFunctionNode)ANode;
                for (I = 0; I < AFunc.ParamCount; I++)
                {
                    AFunc.SetParams(I, Simplify_DoSimplifyNotOp(AFunc.Params[I], oSimplifyOps));
                }
            }
            else
            {
                if (ANode.NodeType == TGEPNodeType.ntBinaryOperator)
                {
                    ANode.LeftChild = Simplify_DoSimplifyNotOp(ANode.LeftChild, oSimplifyOps);
                    ANode.RightChild = Simplify_DoSimplifyNotOp(ANode.RightChild, oSimplifyOps);
                }
                else
                {
                    if (ANode.NodeType == TGEPNodeType.ntLeftParamUnaryOperator)
                    {
                        ANode.LeftChild = Simplify_DoSimplifyNotOp(ANode.LeftChild, oSimplifyOps);
                    }
                    else
                    {
                        if (ANode.NodeType == TGEPNodeType.ntRightParamUnaryOperator)
                        {
                            if (((IGEPUnaryOperatorNode)ANode).Operator != oSimplifyOps.NotOp)
                            {
                                ANode.RightChild = Simplify_DoSimplifyNotOp(ANode.RightChild, oSimplifyOps);
                            }
                            else
                            {
                                if (Simplify_DoApplyNotOp(ANode.RightChild, out ATransNode, oSimplifyOps))
                                {
                                    // The NOT is gone; the exposed subtree may itself be a NOT that
                                    // is removed in turn, so its simplified form is the result.
                                    Result = Simplify_DoSimplifyNotOp(ATransNode, oSimplifyOps);
                                }
                                else
                                {
                                    // The NOT stays; its operand is not a NOT, so any changes are
                                    // made in place on that subtree.
                                    Simplify_DoSimplifyNotOp(ATransNode, oSimplifyOps);
                                }
                            }
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// NOT removal runs before folding, so the folding pass sees flipped comparisons and De
        /// Morgan forms when it tries the constant AND, OR and IS shortcuts. Each result goes
        /// through the Root setter, which clears the new root's Parent. The ANSI null rule comes
        /// from the engine.
        /// </summary>
        public void Simplify()
        {
            if (FRoot == null)
            {
                return;
            }
            // The cast requires the engine's function center to be a TGEPFunctionCenter, whose
            // SimplifyOps supplies the operator instances that NOT removal compares by identity.
            TGEPSimplifyOps oSimplifyOps = ((TGEPFunctionCenter)FEngine.FunctionCenter).SimplifyOps;
            Root = Simplify_DoSimplifyNotOp(FRoot, oSimplifyOps);
            Root = Simplify_DoTransNode(Root, FEngine.AnsiNulls, oSimplifyOps);
        }
        public IGEPEngine Engine
        {
            get
            {
                return GetEngine();
            }
        }
        /// <summary>
        /// The root's Data after evaluation, or null for an empty tree.
        /// </summary>
        public IGEPData Result
        {
            get
            {
                return GetResult();
            }
        }
        /// <summary>
        /// The data type of the root's Data, or 0 for an empty tree.
        /// </summary>
        public byte ResultDataType
        {
            get
            {
                return GetResultDataType();
            }
        }
    }
}
