/*
 * Declares the parser contract and the callback interfaces, enums and record it uses.
 * SetExpression takes the expression text with optional callbacks for variable data types,
 * constant values and functions, plus an info object and a node map. GetExpression, Evaluate and
 * VisitNode take the same kind of info object, and VisitNode walks the tree in a chosen
 * TGEPTraverseOrder. Each callback interface declares one method, and handlers return results
 * through ref or out parameters.
 */
using System;

namespace Braletor.GEP.Core
{
    public interface IGEPParser
    {
        /// <summary>
        /// Delimiters are registered as prefix and postfix character pairs, while unregistering an
        /// ignore-code pair needs only its prefix.
        /// </summary>
        void RegisterIgnoreCodeDelimiter(char APrefix, char APostfix);

        void UnregisterIgnoreCodeDelimiter(char APrefix);

        void RegisterCommentDelimiter(char APrefix, char APostfix);

        /// <summary>
        /// Takes no argument, unlike UnregisterIgnoreCodeDelimiter, so the caller names no prefix.
        /// </summary>
        void UnregisterCommentDelimiter();

        /// <summary>
        /// Every parameter after the text defaults to null, so a caller can pass only the
        /// expression.
        /// </summary>
        void SetExpression(String AValue, IGEPQueryVarDataTypeEvent AQueryVarDataType = null, 
            IGEPQueryConstValueEvent AQueryConstValue = null, object AInfo = null, IGEPNodeMapInfos AMapInfos = null,
            IGEPQueryFunctionEvent AQueryFunction = null);

        string GetExpression(IGEPTransTokenEvent ATransToken = null, object AInfo = null);

        void Evaluate(IGEPQueryVarDataTypeEvent AQueryVarDataType = null, object AInfo = null,
            IGEPNodeMapInfos AMapInfos = null);

        void VisitNode(TGEPTraverseOrder ATraverseOrder, IGEPVisitNodeEvent AVisitor, object AInfo = null);

        void Simplify();

        IGEPEngine Engine { get; }

        IGEPNode Root { get; set; }

        IGEPData Result { get; }

        byte ResultDataType { get; }

        /// <summary>
        /// The variable value callback and its info object are held as properties, not passed per
        /// call like the other callbacks.
        /// </summary>
        IGEPQueryVarValueEvent OnQueryVarValue { get; set; }

        object OnQueryVarValueInfo { get; set; }
    }

    public interface IGEPQueryConstValueEvent
    {
        /// <summary>
        /// AValue is ref, so the handler can replace the value text for the given constant code.
        /// </summary>
        void OnQueryConstValue(string AConstCode, ref string AValue, object AInfo);
    }

    public interface IGEPQueryFunctionEvent
    {
        /// <summary>
        /// AFunc is out, so every handler must assign it, possibly with null.
        /// </summary>
        void OnQueryFunction(string AFuncName, object AInfo, out IGEPCustomFunction AFunc);
    }

    public interface IGEPQueryVarDataTypeEvent
    {
        /// <summary>
        /// ADataType is out, so every handler must assign a data type byte.
        /// </summary>
        void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo);
    }

    public interface IGEPQueryVarValueEvent
    {
        void OnQueryVarValue(IGEPVarNode ANode, object AInfo);
    }

    public interface IGEPTransTokenEvent
    {
        /// <summary>
        /// AToken is ref, so the handler may replace the token text for the node.
        /// </summary>
        void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo);
    }

    public interface IGEPUnaryOperator : IGEPCustomFunction
    {
        TGEPDataMatchType MatchParam(IGEPNode AParam);

        void Execute(IGEPNode AParam, IGEPData AResult);
    }

    public interface IGEPUnaryOperatorNode : IGEPNode
    {
        IGEPUnaryOperator Operator { get; set; }

        IGEPNode Param { get; }
    }
    
    public interface IGEPVarNode : IGEPNode
    {
        String VarCode { get; set; }
    }
    
    public interface IGEPVisitNodeEvent
    {
        void OnVisitNode(IGEPNode ANode, object AInfo);
    }

    /// <summary>
    /// The values -1, 0 and 1 follow the usual sign convention of comparison results.
    /// </summary>
    public enum TCompareResult : int
    {
        crLessThan = -1,
        crEqual = 0,
        crGreaterThan = 1
    }

    public enum TGEPDataMatchType : int
    {
        dmtNone = 0,
        dmtExact = 1,
        dmtAssign = 2
    }

    /// <summary>
    /// Values are distinct powers of two, so kinds can be combined, for example 1 | 4 = 5 for
    /// left-param unary plus binary.
    /// </summary>
    [FlagsAttribute]
    public enum TGEPFuncType : int
    {
        ftNone = 0,
        ftLeftParamUnaryOperator = 1, 
        ftRightParamUnaryOperator = 2, 
        ftBinaryOperator = 4, 
        ftFunction = 8
    }

    public enum TGEPLastNodeType : int
    {
        lntNone = 0,
        lntBracket = 1,
        lntConst = 2,
        lntVar = 3,
        lntLeftParamUnaryOperator = 4,
        lntRightParamUnaryOperator = 5,
        lntBinaryOperator = 6,
        lntFunction = 7        
    }

    public enum TGEPMaskStates : int
    {
        msLiteral = 0, 
        msAny = 1, 
        msSet = 2, 
        msMBCSLiteral = 3
    }

    /// <summary>
    /// Despite its T prefix this is an interface, with the same members as IGEPNodeList.
    /// </summary>
    public interface TGEPNodeList
    {
        int Add(IGEPNode AItem);

        void Clear();

        void Delete(int AIndex);

        void Exchange(int AIndex1, int AIndex2);

        int IndexOf(IGEPNode AItem);

        void Insert(int AIndex, IGEPNode AItem);

        void Move(int AFromIndex, int AToIndex);

        void Remove(IGEPNode AItem);

        int Count { get; }

        IGEPNode this[int AIndex] { get; }
    }
    
    public enum TGEPNodeType : int
    {
        ntConst = 0, 
        ntVar = 1, 
        ntLeftParamUnaryOperator = 2, 
        ntRightParamUnaryOperator = 3, 
        ntBinaryOperator = 4, 
        ntFunction = 5
    }

    public enum TGEPTraverseOrder : int
    {
        toPreOrder = 0,
        toInOrder = 1,
        toPostOrder = 2
    }

    /// <summary>
    /// Pairs a string with an int. As a struct, it is copied by value on assignment.
    /// </summary>
    public struct TStackRec
    {
        public String sP;
        public int sI;
    }

}
