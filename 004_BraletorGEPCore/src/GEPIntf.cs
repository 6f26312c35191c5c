/*
 * Contracts of the expression engine. Data values are typed by a byte code, and factories are
 * registered with a data type center by that code. Functions and operators are registered with a
 * function center and found by name, and the engine exposes both centers and creates parsers. The
 * delegates at the end are callback shapes for supplying token text, constant values, variable
 * types and values, and functions.
 */
using System.Collections.Generic;
using System.IO;

namespace Braletor.GEP.Core
{
    // 数据
    public interface IGEPData
    {
        /// <summary>
        /// DataType is a byte code of the same kind that IGEPDataTypeCenter.CreateData takes and
        /// that IGEPDataFactory.SupportDataType returns.
        /// </summary>
        byte DataType { get; }
        string AsString { get; set; }
        double AsFloat { get; set; }
        int AsInteger { get; set; }
        long AsInt64 { get; set; }
        bool AsBoolean { get; set; }
        object AsPointer { get; set; }
        object AsInterface { get; set; }
        object AsVariant { get; set; }
        bool IsNull { get; set; }
        bool IsInvalid { get; set; }
        bool IsAssigned { get; set; }
        bool AnsiNulls { get; set; }
        bool IsInterface { get; }
        bool IsList { get; }
        void Assign(IGEPData ASource);
        void ClearData();
        /// <summary>
        /// The AnsiNulls setting is passed per comparison here. It sits beside the AnsiNulls
        /// property that this interface, both centers and the engine also carry.
        /// </summary>
        bool IsEqual(IGEPData ASource, bool AAnsiNulls);
        void LoadFromStream(Stream AStream);
        void SaveToStream(Stream AStream);
    }

    // 数据生成工厂
    public interface IGEPDataFactory
    {
        IGEPData CreateData();
        TGEPDataMatchType MatchDataType(byte AAssignTo);
        /// <summary>
        /// Each factory reports one data type code here, and Unregister on the center takes only
        /// such a code.
        /// </summary>
        byte SupportDataType();
    }

    // 数据类型中心
    public interface IGEPDataTypeCenter
    {
        bool AnsiNulls { get; set; }
        bool Exists(byte ADataType);
        IGEPData CreateData(byte ADataType);
        TGEPDataMatchType MatchDataType(byte ASourceDataType, byte ATargetDataType);
        void Register(IGEPDataFactory AFactory);
        void Unregister(byte ADataType);
    }

    public interface IGEPDataTypeList
    {
        int Add(byte AItem);
        void Delete(int AIndex);
        void Exchange(int AIndex1, int AIndex2);
        void Move(int AFromIndex, int AToIndex);
        void Remove(byte AItem);
        int Count { get; }
    }

    // 函数
    public interface IGEPCustomFunction
    {
        IGEPDataTypeCenter DataTypeCenter { get; set; }
        string Name { get; }
        string Catalog { get; }
        string Description { get; }
        TGEPFuncType FuncType { get; }
        byte Priority { get; }
        byte ResultDataType { get; }
        bool IsAbstract { get; }
    }

    public interface IGEPFunction : IGEPCustomFunction
    {
        /// <summary>
        /// The parameter count is passed beside the list. Execute returns nothing; it writes its
        /// value into the IGEPData that the caller supplies as AResult.
        /// </summary>
        TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams);
        void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult);
        string ParamProposal();
    }

    public interface IGEPBinaryOperator : IGEPCustomFunction
    {
        TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam);
        void Execute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult);
    }

    public interface IGEPBinaryOperatorNode : IGEPNode
    {
        IGEPBinaryOperator Operator { get; set; }
        IGEPNode LeftParam { get; }
        IGEPNode RightParam { get; }
    }

    public interface IGEPCustomFunctionFactory
    {
        IGEPCustomFunction Create();
    }

    /// <summary>
    /// Handler shape for IGEPFunctionCenter.FindExtend: a handler returns, as a list, the functions
    /// it knows under a given name.
    /// </summary>
    public delegate List<IGEPCustomFunction> FindFunctionByNameExtend(string AFuncName);

    // 函数中心
    public interface IGEPFunctionCenter
    {
        bool AnsiNulls { get; set; }
        event FindFunctionByNameExtend FindExtend;
        /// <summary>
        /// The first two Find overloads filter by one or several TGEPFuncType values and,
        /// optionally, by result data type. The third overload looks up by function name and class
        /// name.
        /// </summary>
        IGEPCustomFunction Find(string AFuncName, TGEPFuncType ATypeSet, byte AResultDataType = 0);
        IGEPCustomFunction Find(string AFuncName, TGEPFuncType[] ATypeSet, byte AResultDataType = 0);
        IGEPCustomFunction Find(string AFuncName, string AClassName);
        IGEPUnaryOperator FindUnaryOperator(string AFuncName, bool AIsLeftParam, IGEPNode AParam);
        IGEPBinaryOperator FindBinaryOperator(string AFuncName, IGEPNode ALeftParam, IGEPNode ARightParam);
        IGEPFunction FindFunction(string AFuncName, int AParamCount, ICollection<IGEPNode> AParams);
        bool Exists(string AFuncName);
        bool ExistsStartWith(string AFuncName);
        IGEPFunction[] GetFunctions();
        void Register(IGEPCustomFunction AFunc);
        void UnRegister(IGEPCustomFunction AFunc);
        IGEPFunctionList Functions { get; }
    }

    // 求值引擎
    public interface IGEPEngine
    {
        IGEPDataTypeCenter DataTypeCenter { get; }
        IGEPFunctionCenter FunctionCenter { get; }
        bool AnsiNulls { get; set; }
        IGEPParser CreateParser();
        /// <summary>
        /// Parameter types come as one string and the result type as an int, unlike the byte codes
        /// used elsewhere.
        /// </summary>
        IGEPCustomFunction CreateCustomFunction(string AFuncName, string ACatalog, string AParamDataTypes,
            int AResultDataType, bool AUnlimitedParamCount, string AParamProposal);
    }

    public delegate void GEPVisitNodeEvent(IGEPNode ANode, object AInfo);
    /// <summary>
    /// AToken is passed by ref, so a handler can replace the token text, much as
    /// TGTPTransTokenEventArgs.Token does for the text layer.
    /// </summary>
    public delegate void GEPTransTokenEvent(IGEPNode ANode, ref string AToken, object AInfo);
    public delegate void GEPQueryConstValueEvent(string AConstCode, ref string AValue, object AInfo);
    /// <summary>
    /// ADataType is an out parameter, so every handler must assign it on each normal return.
    /// GEPQueryFunctionEvent below has the same rule for AFunc.
    /// </summary>
    public delegate void GEPQueryVarDataTypeEvent(IGEPVarNode ANode, out byte ADataType, object AInfo);
    public delegate void GEPQueryVarValueEvent(IGEPVarNode ANode, object AInfo);
    public delegate void GEPQueryFunctionEvent(string AFuncName, object AInfo, out IGEPCustomFunction AFunc);
}
