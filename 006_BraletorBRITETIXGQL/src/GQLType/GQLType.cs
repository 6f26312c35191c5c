namespace Braletor.BRITETIX.GQL.GQLType
{
    /// <summary>
    /// GQL语句类型: one value per statement class (StatementFactory), found by TGQLParser.QueryGQLType.
    /// </summary>
    public enum TGQLType
    {
        gtBase, gtLineComment, gtRangeComment, gtSelect, gtGetTable, gtInsert, gtUpdate, gtDelete,
        gtCreateTable, gtDropTable, gtRenameTable, gtCreateField, gtAlterField, gtDropField, gtRenameField,
        gtCreateIndex, gtDropIndex, gtCreateView, gtDropView, gtDeclareView, gtCreateProcedure, gtDropProcedure,
        gtDeclareProcedure, gtExecuteProcedure, gtCreateFunction, gtDropFunction, gtDeclareFunction,
        gtCreateDatabase, gtDropDatabase, gtUse, gtUses, gtInclude, gtDeclareVar, gtDeclareParameter, gtAssignVar,
        gtDeclareCursor, gtOpenCursor, gtFetchCursor, gtCloseCursor, gtDeallocateCursor, gtIf, gtWhile, gtFor,
        gtBreak, gtContinue, gtExit, gtRaise, gtTryExcept, gtBeginTrans, gtCommit, gtRollback, gtExecuteSQL,
        gtExpression, gtDefineConst, gtDeclareMacro, gtDeclareSubModel, gtCreateInsertRule, gtCreateModifyRule,
        gtCreateDeleteRule, gtCreateConstraintRule
    }

    /// <summary>
    /// GQL数据类型; the order follows GQLParserUtils.conDataTypes, which is indexed by the value.
    /// </summary>
    public enum TGQLDataType
    {
        gdtInteger, gdtInt64, gdtString, gdtChar, gdtFloat, gdtDecimal, gdtBoolean, gdtDatetime, gdtCurrency,
        gdtText, gdtBlob, gdtTimeStamp, gdtTable, gdtSymbol,
        gdtIntegerList, gdtInt64List, gdtStringList, gdtCharList, gdtFloatList, gdtDecimalList, gdtBooleanList,
        gdtDatetimeList, gdtCurrencyList
    }

    /// <summary>
    /// 统计类型; the order follows GQLHelper.CStatName, which is indexed by the value.
    /// </summary>
    public enum TGQLStatType
    {
        stNone, stSum, stAverage, stMax, stMin, stCount, stExist, stDistinct, stFirst, stDistinctSum,
        stDistinctCount, stDistinctAverage,
        gstNone = stNone
    }

    public enum TGQLSelectJoinType
    {
        sjtDefault, sjtInner, sjtLeft, sjtRight, sjtFull, sjtCross
    }
}

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
    using Braletor.BRITETIX.Core;

    /// <summary>表达式要求的返回类型: any value, a SQL bit value, or a boolean condition.</summary>
    public enum GQLReturnType
    {
        rtAny, rtBit, rtBoolean
    }

    public enum GQLProviderType
    {
        ptSQLServer, ptOracle, ptSybase, ptSQLite, ptMySQL, ptDb2
    }

    /// <summary>Where the provider writes the TOP clause of a select.</summary>
    public enum GQLTopTokenPos
    {
        ttpHead, ttpTail, ttpWhere
    }

    /// <summary>How the provider creates a temporary table from a select: SELECT ... INTO, or CREATE TABLE ... AS.</summary>
    public enum TGQLTempTableCreateType
    {
        ttctCreateDirect, ttctCreateAs
    }

    /// <summary>Called for a variable code that the table's model does not know; the callee fills AVarInfo.</summary>
    public delegate void GQLAnalyzeVarCodeEvent(IGSPModel AModel, string ATableFullName, string AVarCode, GQLVarInfo AVarInfo);

    public interface IGQLTransfer
    {
    }
}

namespace Braletor.BRITETIX.GQL.GEPCustomData
{
    /// <summary>GEP data type code of the GQL cursor data (a code no other data type uses).</summary>
    public enum TGEPGQLDataType : byte
    {
        dtCursor = 0x50
    }
}

namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;

    /// <summary>
    /// GEP data type codes under the names GQL uses; the values are 004's GEPConsts.edt* codes
    /// (and 005's BRITETIXConst provider codes for the cached kinds).
    /// </summary>
    public enum GEPDataType : byte
    {
        Unknown = GEPConsts.edtUnknown, UnKnown = Unknown, gdUnknown = Unknown, gdtUndefined = Unknown, Any = Unknown,
        gdNull = GEPConsts.edtNull,
        gdEmptyList = GEPConsts.edtNullList,
        gdInteger = GEPConsts.edtInteger, dtInteger = gdInteger, Integer = gdInteger, Byte = gdInteger, Short = gdInteger, Long = gdInteger,
        dtFloat = GEPConsts.edtFloat, Decimal = dtFloat,
        gdString = GEPConsts.edtString, dtString = gdString, String_4 = gdString, String_8 = gdString,
        dtBoolean = GEPConsts.edtBoolean, Boolean = dtBoolean, TreeNodeState = dtBoolean,
        dtDatetime = GEPConsts.edtDatetime, DateTime = dtDatetime, Date = dtDatetime, Time = dtDatetime,
        gdInt64 = GEPConsts.edtInt64, dtInt64 = gdInt64,
        gdIntegerList = GEPConsts.edtIntegerList, dtIntegerList = gdIntegerList,
        gdFloatList = GEPConsts.edtFloatList, dtFloatList = gdFloatList,
        gdStringList = GEPConsts.edtStringList, dtStringList = gdStringList,
        gdBooleanList = GEPConsts.edtBooleanList, dtBooleanList = gdBooleanList,
        dtDatetimeList = GEPConsts.edtDatetimeList,
        gdInt64List = GEPConsts.edtInt64List, dtInt64List = gdInt64List,
        gdIntegerCached = BRITETIXConst.edtIntegerProvider,
        gdStringCached = BRITETIXConst.edtStringProvider,
        gdInt64Cached = BRITETIXConst.edtInt64Provider,
        gdTable = 0x34
    }

    /// <summary>
    /// A field schema standing in for another; users copy from InnerObject. No class of the
    /// model engine derives from it yet, so select fields carry the schemas themselves.
    /// </summary>
    public abstract class BRITETIXFieldSchemaWrapper
    {
        public abstract IGSPFieldSchema InnerObject { get; }
    }
}
