/*
 * Base and leaf nodes of the expression tree. TGEPCustomNode holds a node's value in an IGEPData
 * object and forwards each typed accessor to it. It also keeps a parent link and gives subclasses
 * DoSetChildNode to attach children. By default a node has no children and its Evaluate does
 * nothing. TGEPConstNode keeps the data it was built with and renders it back as literal text.
 * TGEPVarNode holds a trimmed variable name; on Evaluate it resets its data and asks the owning
 * parser's OnQueryVarValue handler to fill it. Both leaves build expression text from Token and
 * pass it through an optional IGEPTransTokenEvent that may rewrite it.
 */
using Braletor.Common;


/////////////////////////////////////////////////////////////////////////
//
// 树节点的数据结构
//
/////////////////////////////////////////////////////////////////////////

namespace Braletor.GEP.Core
{
    public abstract class TGEPCustomNode : IGEPNode
    {
        #region 字段
        private object FParent; // 为避免CIRCULAR CLASS的问题，改为Object，使用时强制转型为TGEPCustomNode类的实例
        /// <summary>
        /// Value slot for the node. Subclasses create it or receive it, and every As... accessor
        /// below reads and writes through it.
        /// </summary>
        protected IGEPData FData;

        #endregion

        #region 属性
        public abstract TGEPNodeType NodeType { get; }

        public abstract string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo);

        public byte DataType
        {
            get
            {
                // Only this accessor tolerates a missing data object, answering 0. The typed
                // accessors dereference FData directly, so they need it set first.
                return FData == null ? (byte)0 : FData.DataType;
            }
        }

        public string AsString
        {
            get
            {
                return FData.AsString;
            }
            set
            {
                FData.AsString = value;
            }
        }

        public double AsFloat
        {
            get
            {
                return FData.AsFloat;
            }
            set
            {
                FData.AsFloat = value;
            }
        }

        public int AsInteger
        {
            get
            {
                return FData.AsInteger;
            }
            set
            {
                FData.AsInteger = value;
            }
        }

        public bool AsBoolean
        {
            get
            {
                return FData.AsBoolean;
            }
            set
            {
                FData.AsBoolean = value;
            }
        }

        public object AsPointer
        {
            get
            {
                return FData.AsPointer;
            }
            set
            {
                FData.AsPointer = value;
            }
        }

        public virtual object AsInterface
        {
            get
            {
                return FData.AsInterface;
            }
            set
            {
                FData.AsInterface = value;
            }
        }

        public object AsVariant
        {
            get
            {
                return FData.AsVariant;
            }
            set
            {
                FData.AsVariant = value;
            }
        }

        public bool IsNull
        {
            get
            {
                return FData.IsNull;
            }
            set
            {
                FData.IsNull = value;
            }
        }

        public bool IsInvalid
        {
            get
            {
                return FData.IsInvalid;
            }
            set
            {
                FData.IsInvalid = value;
            }
        }

        public IGEPNode Parent
        {
            get
            {
                // Cast back on each read. The setter and DoSetChildNode only ever store IGEPNode
                // instances here.
                return (IGEPNode)(FParent);
            }
            set
            {
                FParent = value;
            }
        }

        public IGEPData Data
        {
            get
            {
                return FData;
            }
            set
            {
                FData = value;
            }
        }

        public virtual IGEPNode LeftChild
        {
            get
            {
                return null;
            }
            set
            {
                // Leaf nodes report an error through GEPUtils.GEPError instead of storing a child.
                // Operator nodes override these properties to hold real children.
                GEPUtils.GEPError("当前节点的左子节点不允许赋值", 0);
            }
        }

        public virtual IGEPNode RightChild
        {
            get
            {
                return null;
            }
            set
            {
                GEPUtils.GEPError("当前节点的右子节点不允许赋值", 0);
            }
        }

        public virtual string Token
        {
            get
            {
                return string.Empty;
            }
        }

        public object Tag { get; set; }

        public long AsInt64
        {
            get
            {
                return FData.AsInt64;
            }
            set
            {
                FData.AsInt64 = value;
            }
        }
        #endregion
        #region 方法
        protected void DoSetChildNode(ref IGEPNode AChildNode, IGEPNode AValue)
        {
            // Stores AValue in the subclass's child field, passed by ref, and points the new
            // child's parent at this node. Assigning the same instance again returns early. AValue
            // must be a non-null TGEPCustomNode, because the as-cast result is dereferenced
            // directly.
            if (AChildNode == AValue)
            {
                return;
            }

            AChildNode = AValue;
            (AChildNode as TGEPCustomNode).FParent = this;
        }
        #endregion

        /// <summary>
        /// Nodes with fixed data need no work, so the base does nothing. Operator, function and
        /// variable nodes override it to fill FData.
        /// </summary>
        public virtual void Evaluate()
        {
        }
    }
}



namespace Braletor.GEP.Core
{
    public class TGEPConstNode : TGEPCustomNode
    {
        public TGEPConstNode(IGEPData AData)
        {
            // The supplied data object becomes this node's value as it is. Token reads it
            // directly, so it must not be null.
            FData = AData;
        }

        public override string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo)
        {
            // Starts from the literal text in Token. When a translator is given, it can replace
            // that text through the ref parameter, and it receives the caller's AInfo.
            string result = Token;
            if (ATransToken != null)
            {
                ATransToken.OnTransToken(this, ref result, AInfo);
            }
            return result;
        }

        public override TGEPNodeType NodeType
        {
            get
            {
                return TGEPNodeType.ntConst;
            }
        }

        public override string Token
        {
            get
            {
                string result = null;
                // A data object of type dtNone prints as Null whatever its null flag says.
                if (FData.DataType == TGEPDataType.dtNone)
                {
                    result = "Null";
                }
                else if (FData.IsNull)
                {
                    // The list test comes before the type switch, so a null list prints []
                    // regardless of its DataType.
                    if (FData is IGEPListData)
                    {
                        result = "[]";
                    }
                    else
                    {
                        switch (FData.DataType)
                        {
                            case TGEPDataType.dtInteger:
                                result = "NullInteger";
                                break;
                            case TGEPDataType.dtFloat:
                                result = "NullFloat";
                                break;
                            case TGEPDataType.dtString:
                                // When AnsiNulls is off, a null string is written as the empty
                                // literal '' instead of NullString.
                                if (FData.AnsiNulls)
                                {
                                    result = "NullString";
                                }
                                else
                                {
                                    result = "''";
                                }
                                break;
                            case TGEPDataType.dtBoolean:
                                result = "NullBoolean";
                                break;
                            case TGEPDataType.dtDateTime:
                                result = "NullDatetime";
                                break;
                            case TGEPDataType.dtPointer:
                            case TGEPDataType.dtInterface:
                            // The default label sits before the dtInt64 case, but C# matches case
                            // labels by value, not by position, so dtInt64 still yields NullInt64.
                            default:
                                result = "Null";
                                break;
                            case TGEPDataType.dtInt64:
                                result = "NullInt64";
                                break;
                        }
                    }
                }
                else
                {
                    // Non-null values start from their AsString text; an integer, for instance, is
                    // emitted as that bare text. The list test comes after the string and datetime
                    // tests, so a list whose DataType is dtString or dtDateTime is quoted rather
                    // than bracketed.
                    result = FData.AsString;
                    if (FData.DataType == TGEPDataType.dtString)
                    {
                        result = GrandStrUtils.QuotedStr(result, '\'');
                    }
                    else if (FData.DataType == TGEPDataType.dtDateTime)
                    {
                        result = '\"' + result + '\"';
                    }
                    else if (FData is IGEPListData)
                    {
                        result = '[' + result + ']';
                    }
                }
                return result;
            }
        }
    }
    /// <summary>
    /// 变量节点
    /// </summary>
    public class TGEPVarNode : TGEPCustomNode, IGEPVarNode
    {
        /// <summary>
        /// Parser that owns this variable. Evaluate reads its OnQueryVarValue handler and
        /// OnQueryVarValueInfo.
        /// </summary>
        private TGEPCustomParser FParser;    // 所属的解析器


        public string VarCode
        {
            get { return FVarCode; }
            // The setter stores the name as given, unlike the constructor, which trims it. Spaces
            // set here therefore remain in Token.
            set { FVarCode = value; }
        }

        /// <summary>
        /// 节点类型
        /// </summary>
        public override TGEPNodeType NodeType
        {
            get
            {
                return TGEPNodeType.ntVar;
            }
        }

        public override string Token
        {
            get
            {
                return FVarCode;
            }
        }

        // Local Fields
        private string FVarCode = string.Empty;       // 变量名

        public TGEPVarNode(string AVarCode, TGEPCustomParser AParser)
        {
            // FData is not created here. It must be assigned through Data before Evaluate, or
            // Evaluate reports the variable as undefined.
            FVarCode = AVarCode.Trim();
            FParser = AParser;
        }

        public override void Evaluate()
        {
            if (FData == null)
            {
                GEPUtils.GEPErrorFmt("变量[{0}]没有定义", FVarCode);
            }
                
            // Resetting IsAssigned before the query means a value left from an earlier evaluation
            // cannot pass the check below. The handler has to mark the data assigned again.
            FData.ClearData();
            FData.IsNull = false;
            FData.IsInvalid = false;
            FData.IsAssigned = false;

            // Evaluate
            if (FParser.OnQueryVarValue != null)
            {
                // The handler receives this node, so it can read VarCode and write into Data. With
                // no handler, IsAssigned stays false and the not-assigned error follows.
                FParser.OnQueryVarValue.OnQueryVarValue(this, FParser.OnQueryVarValueInfo);
            }

            if (!FData.IsAssigned)
            {
                GEPUtils.GEPErrorFmt("变量[{0}]没有赋值", FVarCode);
            }
                
        }

        public override string GetExpression(IGEPTransTokenEvent ATransToken, object AInfo)
        {
            string result = Token;
            if (ATransToken != null)
            {
                ATransToken.OnTransToken(this, ref result, AInfo);
            }
            return result;
        }
    }
}
