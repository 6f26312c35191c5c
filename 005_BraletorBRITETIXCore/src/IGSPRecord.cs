/*
 * Declares the contract for a single record of an IGSPTable. It covers the owning table, the
 * record number and a settable ID, and typed get and set access to fields by name. The *Of methods
 * give read-only access to fields by index. It also covers per-field null, invalid and extended
 * status, expression evaluation, tree-level queries and master-detail navigation. The name-based
 * and index-based accessors are parallel routes to the same kinds of value, and only the
 * name-based side has setters.
 */
using System;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPRecord
    {
        IGSPTable Table { get; }
        Int32 RecNo { get; }
        int ID { get; set; }

        #region 字段访问
        // 字段类型定义
        Int32 FieldCount { get; }
        IGSPField this[Int32 AIndex] { get; }
        IGSPField this[String AName] { get; }

        Byte[] GetAsBlob(String AFieldName);
        void SetAsBlob(String AFieldName, Byte[] AValue);

        String GetAsString(String AFieldName);
        void SetAsString(String AFieldName, String AValue);

        Int32 GetAsInteger(String AFieldName);
        void SetAsInteger(String AFieldName, Int32 AValue);

        Int64 GetAsInt64(String AFieldName);
        void SetAsInt64(String AFieldName, Int64 AValue);

        Boolean GetAsBoolean(String AFieldName);
        void SetAsBoolean(String AFieldName, Boolean AValue);

        Double GetAsFloat(String AFieldName);
        void SetAsFloat(String AFieldName, Double AValue);

        Object GetValue(String AFieldName);
        void SetValue(String AFieldName, Object AValue);

        String GetExpression(String AFieldName);
        void SetExpression(String AFieldName, String AValue);

        /// <summary>
        /// Table-valued getter; unlike the scalar getters above, it has no matching setter.
        /// </summary>
        IGSPTable GetAsTable(String AFieldName);

        /// <summary>
        /// Null state comes as two pairs, IsNull and DataIsNull. Only SetDataIsNull returns a bool,
        /// and GetIsInvalid has no setter.
        /// </summary>
        Boolean GetIsNull(String AFieldName);
        void SetIsNull(String AFieldName, Boolean AValue);
        Boolean GetDataIsNull(String AFieldName);
        bool SetDataIsNull(string AFieldName, bool AValue);
        Boolean GetIsInvalid(String AFieldName);
        Boolean GetExtStatus(String AFieldName);
        void SetExtStatus(String AFieldName, Boolean AValue);
        #endregion

        object Tag { get; set; }

        // 方法
        void Delete();

        // 查询显示树图的层级，0表示根记录，1表示根记录直接下级记录，...
        Int32 Level(String AParentKeyFieldName = "");

        // 查询记录是否为树图的叶节点
        Boolean IsLeaf(String AParentKeyFieldName = "");

        // 查询记录是否为树图的根节点
        Boolean IsRoot(String AParentKeyFieldName = "");

        // 检查主从表模型中，与明细表记录无关的主表记录
        Boolean IsAlone();

        // 用法不明

        IGEPData EvalExpr(String AExpr);

        // 从表达式中分解出变量表达式部分，并把变量名替换为#0,#1,#2，生成含义参数字符串String，通过String作为参数再构造或取已分解好的语法树。
        String TransParam(String AExpr);

        // 把data.id、fieldname变量传给GEP，如果识别成功，返回GEP预编译变量实例，否则返回Nil
        IGSPExprEvaluator RegisterExpr(String AExpr);

        /// <summary>
        /// Resolves a variable code into an IGSPVarInfo, which carries the data type, field index,
        /// table schema and foreign-key chain for that code.
        /// </summary>
        IGSPVarInfo AnalyzeVarCode(String AVarCode);

        #region 记录引用

        void Assign(IGSPRecord ASource);

        /// <summary>
        /// The flag decides whether aggregate detail tables are taken into account.
        /// </summary>
        bool HasDetailRecord(bool AIncludeAggregateDetailTable);

        bool IsMasterRecord(IGSPRecord ADetailRecord, String ARefPath);

        /// <summary>
        /// Looks up the master record by reference path. The overload below takes a foreign-key
        /// field index typed as Byte, so it can only address indexes 0 to 255.
        /// </summary>
        IGSPRecord GetMasterRecord(String AMasterPath);

        IGSPRecord GetMasterRecord(Byte AForeignKeyFieldIndex);

        IGSPRecordList GetMasterRecords(String AMasterPath);

        /// <summary>
        /// ARefPath defaults to an empty string and ARecur to false, so a plain call needs only the
        /// detail table name.
        /// </summary>
        IGSPRecordList GetDetailRecords(String ADetailTableName, String ARefPath = "", Boolean ARecur = false);

        #endregion

        #region 字段访问(by index)
        // 字段类型定义

        String GetAsStringOf(Int32 AFieldIndex);

        Int32 GetAsIntegerOf(Int32 AFieldIndex);

        Int64 GetAsInt64Of(Int32 AFieldIndex);

        Boolean GetAsBooleanOf(Int32 AFieldIndex);

        Double GetAsFloatOf(Int32 AFieldIndex);

        Object GetValueOf(Int32 AFieldIndex);

        String GetExpressionOf(Int32 AFieldIndex);

        IGSPTable GetAsTableOf(Int32 AFieldIndex);

        Boolean GetIsNullOf(Int32 AFieldIndex);

        Boolean GetDataIsNullOf(Int32 AFieldIndex);

        Boolean GetIsInvalidOf(Int32 AFieldIndex);

        Boolean GetExtStatusOf(Int32 AFieldIndex);
        #endregion



        /// <summary>
        /// Three more field lookups alongside the two indexers.
        /// </summary>
        IGSPField FindField(string AFieldName);
        IGSPField GetFields(int index);

        IGSPField GetFieldByName(string p);
    }
}
