/*
 * Declares a table of records whose parent is an IGSPDatabase, tied to an IGSPModel and a GEP
 * engine. It covers naming and schema information, indexed record access and record creation,
 * insertion, deletion, movement and sorting. It also covers key-based locate, lookup and seek,
 * views and record lists filtered by expression or callback, expression evaluation, SQL execution
 * and a pausable event mechanism. The table is disposable.
 */
using System;
using System.Collections.Generic;

using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPTable : IDisposable
    {
        #region 缺省属性

        IGEPEngine GEPEngine { get; }
        IGSPModel Model { get; }
        /// <summary>
        /// Mode has a setter; TGSPMode distinguishes design, load and runtime.
        /// </summary>
        TGSPMode Mode { get; set; }
        IGSPDatabase Database { get; }  // 它的Parent

        #endregion

        #region schema定义

        String NameSpace { get; set; }
        String Name { get; set; }
        String AliasName { get; set; }
        String FullName { get; set; }
        String FullAliasName { get; set; }
        String DisplayName { get; set; }
        String Catalog { get; set; }

        #endregion

        #region 自定义属性信息

        IGSPTableSchema TableSchema { get; }
        TGSPTableKind TableKind { get; }
        Int32 RecordCount { get; }
        /// <summary>
        /// Positional record access; GetRecords below takes the same kind of int index.
        /// </summary>
        IGSPRecord this[Int32 AIndex] { get; }

        #endregion

        #region 自定义属性信息

        //内部属性
        IGSPIndexFiles IndexFiles { get; }
        int PrimaryKeyNewVal { get; }
        // 提供一个内置的物理时间戳
        String Version { get; }
        #endregion

        #region 自定义属性信息

        //对象定义信息

        IGSPField OwnerField { get; }

        //事件
        BRITETIXQueryIDValueEvent OnQueryIDValueEvent { get; set; }

        /// <summary>
        /// Write-only: a handler can be assigned here but not read back, unlike OnQueryIDValueEvent
        /// above.
        /// </summary>
        IGSPQueryIDValueEvent OnQueryIDValue { set; }

        #region 公共或特殊方法

        //自身是否存在，即Database等是否Alone
        Boolean IsAlone();

        //表名是否为自身的名字
        Boolean IsSelfName(String AName);

        // 用法不明
        Object Tag { get; set; }
        #endregion

        #region 记录和序列访问方法

        //插入新记录
        IGSPRecord NewRecord();

        //插入新记录并赋值
        IGSPRecord NewRecord(String AFieldNames, Object AFieldValues);
        //插入新记录
        int Insert(Int32 AIndex, IGSPRecord ARecord);
        IGSPRecord GetRecords(int index);

        //添加新记录
        Int32 Append(IGSPRecord ARecord);
        /// <summary>
        /// The single-record Append returns an Int32, while this collection overload returns
        /// nothing.
        /// </summary>
        void Append(ICollection<IGSPRecord> ASource);

        // 删除记录
        void Delete(Int32 AIndex);
        /// <summary>
        /// Removes a record by reference, whereas Delete takes a position.
        /// </summary>
        void Remove(IGSPRecord ARecord);

        // 移动记录
        void Move(Int32 AFromIndex, Int32 AToIndex);

        //清空记录
        void Clear();

        // 记录定位
        IGSPRecord Locate(String AKeyFields, Object AKeyValues);

        // 说明不准确
        IGSPRecord LocateEx(String ACondition, Int32 AFromIndex = 0);

        // 按指定条件定位，并取出值
        Object Lookup(String AKeyFields, Object AKeyValues, String AResultFields);

        // 说明不准确
        Object LookupEx(String ACondition, String AResultFields, Int32 AFromIndex = 0);

        // 按指定的条件查询符合条件的记录 0 - 0.3ms 1 - 0.8ms
        Int32 Seek(Object AKeyValues, TGSPSeekOption ASeekOption = TGSPSeekOption.gsoMatch);

        // 按指定的条件查询符合条件的记录 0 - 0.3ms 1 - 0.8ms
        Boolean Seek(Object AKeyValue, out Int32 AIndex, TGSPSeekOption ASeekOption = TGSPSeekOption.gsoMatch);

        #endregion

        #region 序列排序方法

        /// <summary>
        /// Sorts either by field names given in one string or by an IComparer over records.
        /// </summary>
        void Sort(String AFieldNames);
        void Sort(IComparer<IGSPRecord> ACompareFunc);

        //主键值还原
        void Revert(ICollection<Int32> AIDs);
        #endregion

        #region 新增定位方法
        // 根据主键值定位记录
        IGSPRecord FindByID(Int32 APrimaryKeyID);
        #endregion

        #region 创建视图和序列
        /// <summary>
        /// CreateView, CreateStaticView and CreateRecordList share the same defaults, an empty
        /// filter and no filter callback, so each can be called with no arguments.
        /// </summary>
        IGSPView CreateView(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null);

        IGSPView CreateStaticView(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null);

        IGSPRecordList CreateRecordList(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null);
        #endregion

        #region 内部或专用方法

        //创建记录融和对象
        IGSPRecordProxy CreateRecordProxy();

        //创建公式的语法树
        IGSPRecordParser CreateRecordParser(String AExpr);

        // 综合方法
        void AppendFrom(IGSPTable ASource);
        void AppendFrom(ICollection<IGSPRecord> ASource);

        #endregion

        #region 用法不明
        // 用法不明

        IGEPData EvalExpr(String AExpr);

        IGSPExprEvaluator RegisterExpr(String AExpr);

        IGSPVarInfo AnalyzeVarCode(String AVarCode);

        bool KeyValueMacroCodeUsed(string ACode);

        #endregion

        #region aggregate table

        /// <summary>
        /// A single index file, alongside the IndexFiles collection above.
        /// </summary>
        IGSPIndexFile PrimaryIndexFile { get; }
        String[] GetRefTableNames();

        /// <summary>
        /// 执行一段SQL语句，比方说：select field1 from a where id = 1，a和field1是可选的
        /// </summary>
        /// <returns></returns>
        IGSPTable ExecuteSQL(String ASQLText, bool ASchemaOnly = false);

        #endregion




        // 非常规操作
        void BeginPauseEvents();
        /// <summary>
        /// Pairs with BeginPauseEvents; InPauseEvents returns a bool for the paused state.
        /// </summary>
        void EndPauseEvents();

        bool InPauseEvents();


        #endregion
    }
}
