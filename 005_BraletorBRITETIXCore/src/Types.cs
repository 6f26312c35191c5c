using System;

using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Handlers report back through the ref AIgnore flag.
    /// </summary>
    public delegate void MatchRecord(IGSPRecord ARecord, object AInfo, ref bool AIgnore);

    /// <summary>
    /// Generic over the searched item, with the key values passed as one object.
    /// </summary>
    public delegate TCompareResult SearchCompare<T>(T ARecord, object AKeyValues);

    /// 基本数据类型
    public enum TGSPBaseDataType
    {
        /// <summary>
        /// bdtUnknown is 0, so an unset value reads as unknown. bdtInt64 is last, at 7.
        /// </summary>
        bdtUnknown,
        bdtInteger,
        bdtFloat,
        bdtString,
        bdtBoolean,
        bdtDatetime,
        bdtTable,
        bdtInt64 // GSP支持64位整型
    }

    /// <summary>
    /// 定义GSP的表类型
    /// </summary>
    public enum TGSPTableKind
    {
        /// <summary>
        /// 普通表
        /// </summary>
        tkNormalTable,
        /// <summary>
        /// 属性表
        /// </summary>
        tkPropTable,
        /// <summary>
        /// 嵌套表
        /// </summary>
        tkNestedTable,
        /// <summary>
        /// 临时表
        /// </summary>
        tkTempTable
    }

    /// <summary>
    /// 主从表数据联系方式
    /// </summary>
    public enum TGSPMasterDetailRelationship
    {
        // 一对多
        mdrOneToMany,
        // 一对一
        mdrOneToOne
    }

    /// <summary>
    /// TGSPRefPathType
    /// </summary>
    public enum TGSPRefPathType
    {
        /// <summary>
        /// rptUnknown is 0. The six kinds from rptSelf (1) to rptPropTableMaster (6) each have a
        /// Nest twin six places later, for example rptSelf 1 and rptSelfNest 7. rptOtherTable is
        /// 13.
        /// </summary>
        rptUnknown,
        rptSelf,
        rptSelfParent,
        rptAggregateMaster,
        rptNotAggregateMaster,
        rptPropTable,
        rptPropTableMaster,
        rptSelfNest,
        rptSelfParentNest,
        rptAggregateMasterNest,
        rptNotAggregateMasterNest,
        rptPropTableNest,
        rptPropTableMasterNest,
        rptOtherTable
    }

    /// <summary>
    /// TGSPRefVarType
    /// </summary>
    public enum TGSPRefVarType
    {
        /// <summary>
        /// rvtUnknown is 0, so it is the value an unset member reads as.
        /// </summary>
        rvtUnknown,
        rvtModel,
        rvtDatabase,
        rvtTable,
        rvtRecord,
        rvtField,
        rvtParam,
        rvtConditionMacro,
        rvtTableCustomMacro,
        rvtRecordCustomMacro,
        rvtKeyValueMacro,
        rvtRowRefMacro,
        rvtVariable
    }

    /// <summary>
    /// macro provider enum types, for debug provider refcount
    /// </summary>
    public enum TGSPProviderType
    {
        /// <summary>
        /// ptUnknown is 0. The blank lines only group members and do not change their values.
        /// </summary>
        ptUnknown,
        ptField,
        ptCustomMacro,
        ptRowRefMacro,
        ptConditionMacro,
        ptKeyValueMacro,

        ptExprEvaluator,
        ptViewFilterTrigger,

        ptConstraintRule
    }

    public delegate void TGSPRemoveProviderEvent(IGSPProvider AProvider);

    public enum TGSPSeekOption
    {
        /// <summary>
        /// gsoMatch is the default for the Seek overloads on IGSPTable and IGSPView.
        /// </summary>
        gsoFirst,
        gsoLast,
        gsoMatch
    }

    public enum TGSPSeekFlag
    {
        /// <summary>
        /// These five members line up with the first five of TGSPCompareType, 0 through 4.
        /// </summary>
        sfEqual,
        sfGreaterThan,
        sfGreaterEqual,
        sfLessThan,
        sfLessEqual
    }

    public enum TGSPCompareType
    {
        ctEqual,
        ctGreaterThan,
        ctGreaterEqual,
        ctLessThan,
        ctLessEqual,
        /// <summary>
        /// ctRange (5) and ctIn (6) have no counterpart in TGSPSeekFlag.
        /// </summary>
        ctRange,
        ctIn
    }

    public enum TGSPCompareResult
    {
        /// <summary>
        /// The values follow the IComparer sign convention, so a result casts directly to a
        /// comparer's int.
        /// </summary>
        gcrLessThan = -1,
        gcrEqual = 0,
        gcrGreaterThan = 1
    }

    public enum TGSPMode
    {
        /// <summary>
        /// gmDesign is 0, so it is the mode of an unset value.
        /// </summary>
        gmDesign,
        gmLoad,
        gmRuntime
    }

    public enum TGSPDoCommandMode
    {
        /// <summary>
        /// dcmNone is 0, so it is the default.
        /// </summary>
        dcmNone,
        dcmUndo,
        dcmRedo
    }

    /// <summary>
    /// MacroManager
    /// </summary>
    public enum TGSPCustomMacroType
    {
        cmtTableCustomMacro,
        cmtRecordCustomMacro
    }

    /// <summary>
    /// Rule
    /// </summary>
    public enum TGSPRuleType
    {
        grtSimpleConstraint,
        grtRecordConstraint,
        grtTableConstraint
    }

    /// <summary>
    /// 逻辑操作符
    /// </summary>
    public enum TGSPLogicalOperatorType
    {
        /// <summary>
        /// lotUnknown is 0, so it is the default.
        /// </summary>
        lotUnknown,
        lotNot,
        lotAnd,
        lotOr,
        lotXor,
        lotEqual,
        lotNotEqual,
        lotGreaterThan,
        lotLessThan,
        lotGreaterEqual,
        lotLessEqual,
        lotIn,
        lotLike
    }

    /// <summary>
    /// 逻辑操作元素类型
    /// </summary>
    public enum TGSPLogicalExprItemType
    {
        itOperator,
        itData
    }

    /// <summary>
    /// 视图修改方式
    /// </summary>
    public enum TGSPModifyViewKind
    {
        /// <summary>
        /// 插入记录
        /// </summary>
        mvkInsertRecord,
        /// <summary>
        /// 删除记录
        /// </summary>
        mvkDeleteRecord,
        /// <summary>
        /// 修改字段
        /// </summary>
        mvkUpdateField,
        /// <summary>
        /// 修复记录
        /// </summary>
        mvkExtractRecord
    }

    /// <summary>
    /// 字段类型定义
    /// </summary>
    public enum TGSPFieldKind
    {
        /// <summary>
        /// 表的主键
        /// </summary>
        fkPrimaryKey,
        /// <summary>
        /// 外键（整数）
        /// </summary>
        fkForeignKey,
        /// <summary>
        /// 实值存储型数据
        /// </summary>
        fkNormalData,
        /// <summary>
        /// 字典类型数据
        /// </summary>
        fkEnum,
        /// <summary>
        /// 表达式字段
        /// </summary>
        fkExpr,
        /// <summary>
        /// 运行时动态计算字段
        /// </summary>
        fkCalc,
        /// <summary>
        /// 空表达式
        /// </summary>
        fkNullExprData,
        /// <summary>
        /// 嵌套表字段
        /// </summary>
        fkNestedTable
    }

    /// <summary>
    /// 数据类型定义
    /// </summary>
    public enum TGSPDataType
    {
        /// <summary>
        /// Ordinals follow declaration order: dtString is 0, dtDouble 7 and dtInt64 13. Adding a
        /// member anywhere but the end shifts every later value.
        /// </summary>
        dtString,
        dtBoolean,
        dtLongInt,
        dtShortInt,
        dtByte,
        dtSmallInt,
        dtWord,
        dtDouble,
        dtDecimal,
        dtDateTime,
        dtText,
        dtBlob,
        dtTable,
        dtInt64 // GSP支持64位整型
    }

    /// <summary>
    /// 查询方式定义
    /// </summary>
    public enum TGSPLookupKind
    {
        /// <summary>
        /// 无查询方式
        /// </summary>
        lkNone,
        /// <summary>
        /// 以表方式查询
        /// </summary>
        lkTable,
        /// <summary>
        /// 以字典方式查询
        /// </summary>
        lkList,
        /// <summary>
        /// 以SQL语句方式查询
        /// </summary>
        lkSQL
    }

    /// <summary>
    /// 字段数据属性定义
    /// </summary>
    [Flags]
    public enum TGSPFieldDataStatus
    {
        /// <summary>
        /// 无特殊状态
        /// </summary>
        fdsNone = 0,
        /// <summary>
        /// 字段值为空
        /// </summary>
        fdsNull = 1,
        /// <summary>
        /// 字段值无效（原因可能是表达式值为空或数据解析出错）
        /// </summary>
        fdsInvalid = 2,
        /// <summary>
        /// 字段表达式被“手工改变”
        /// </summary>
        fdsExprModified = 4,
        /// <summary>
        /// 字段数值为空
        /// </summary>
        fdsDataIsNull = 8,
        /// <summary>
        /// 忽略规则检查
        /// </summary>
        fdsIgnoreConstraint = 16,
        /// <summary>
        /// 字段状态定义
        /// </summary>
        fdsExtStatus = 32,

        // for internal use only, 供新GEP运用类使用
        fdsCalcFieldHandled = 64,

        // for internal use only, 供Refresh使用
        fdsInRefresh = 128
    }

    public enum TGSPRecordState
    {
        /// <summary>
        /// rsDeleted is 0, so a default-valued state reads as deleted.
        /// </summary>
        rsDeleted,
        rsMatched
    }

    public enum TGSPSelectTablePrimaryKeyHandleType
    {
        /// <summary>
        /// htIgnore is 0, so it is the default.
        /// </summary>
        htIgnore,
        htNeed,
        htAdd
    }

    /// <summary>
    /// 统计方式定义
    /// </summary>
    public enum TGSPStatType
    {
        /// <summary>
        /// 无操作
        /// </summary>
        stNone,
        /// <summary>
        /// 求和
        /// </summary>
        stSum,
        /// <summary>
        /// 求平均值
        /// </summary>
        stAverage,
        /// <summary>
        /// 最大值
        /// </summary>
        stMax,
        /// <summary>
        /// 最小值
        /// </summary>
        stMin,
        /// <summary>
        /// 计数
        /// </summary>
        stCount,
        /// <summary>
        /// 存在
        /// </summary>
        stExist,
        /// <summary>
        /// Unique
        /// </summary>
        stUnique // for 管理会计
    }

    /// <summary>
    /// appendrecords method's optimaltype
    /// </summary>
    public enum TGSPAppendRecordsOptimalType
    {
        /// <summary>
        /// otIgnoreOldRecord is 0, so it is the default.
        /// </summary>
        otIgnoreOldRecord,
        otIgnoreNewRecord
    }

    /// <summary>
    /// ReferenceTree
    /// </summary>
    public enum TGSPTreeColor
    {
        /// <summary>
        /// tcBlack is 0, so it is the default color.
        /// </summary>
        tcBlack,
        tcRed
    }

    /// <summary>
    /// The four key kinds take 0 to 3, normal data takes 4 to 12, and expression data takes 13 to
    /// 21.
    /// </summary>
    public enum TGSPDataKind // Normal Data
    {
        // Primary Key Member
        dkPrimaryKey,
        // Foreign Key Member
        dkForeignKey,
        // Dict Key Member
        dkEnum,
        // Nested Table
        dkNestedTable,

        /// <summary>
        /// This type order differs from TGSPDataType, and there is no Decimal, DateTime, Text or
        /// Blob kind.
        /// </summary>
        dkNormalData_String,
        dkNormalData_Boolean,
        dkNormalData_Byte,
        dkNormalData_Word,
        dkNormalData_ShortInt,
        dkNormalData_SmallInt,
        dkNormalData_LongInt,
        dkNormalData_Double,
        dkNormalData_Int64, // GSP支持64位整型

        /// <summary>
        /// Both data blocks list types in the same order, so each expression kind equals its normal
        /// kind plus 9, for example dkNormalData_Double 11 and dkExprData_Double 20.
        /// </summary>
        dkExprData_String,
        dkExprData_Boolean,
        dkExprData_Byte,
        dkExprData_Word,
        dkExprData_ShortInt,
        dkExprData_SmallInt,
        dkExprData_LongInt,
        dkExprData_Double,
        dkExprData_Int64 // GSP支持64位整型
    }

    /// <summary>
    /// SO类库序列方案规约工具产生的文件序列化类型
    /// </summary>
    public enum TPersistentStyle
    {
        /// <summary>
        /// psFromDFM is 0, so it is the default.
        /// </summary>
        psFromDFM,
        psFromFile
    }
}
