/*
 * Declares a view over an IGSPTable. It covers a filter string with an on/off switch and filter
 * callbacks, positional record access, record editing, and locate, lookup and seek. It also covers
 * sorting, derived static views and record lists, and observers that receive insert, delete, move,
 * update and rebuild callbacks. Observers can be managed through the Observers collection or
 * through the view's own Attach, Detach and Exists methods.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPView : IDisposable
    {
        //属性
        IGSPTable Table { get; }
        int RecordCount { get; }
        IGSPRecord this[int AIndex] { get; }
        string Filter { get; set; }
        /// <summary>
        /// Filter holds the condition text, and Filtered is a separate settable switch.
        /// </summary>
        Boolean Filtered { get; set; }
        IGSPFilterRecordEventList FilterRecordEventList { get; }
        IGSPViewObservers Observers { get; }

        //插入新记录
        IGSPRecord NewRecord();
        /// <summary>
        /// Same overload pair as the table's NewRecord: field names in one string and values in an
        /// object.
        /// </summary>
        IGSPRecord NewRecord(string AFieldNames, object AFieldValues);

        //插入新记录
        int Insert(int AIndex, IGSPRecord ARecord);

        //添加新记录
        int Append(IGSPRecord ARecord);

        // 删除记录
        void Delete(int AIndex);
        void Remove(IGSPRecord ARecord);

        // 移动记录
        void Move(int AFromIndex, int AToIndex);

        //清空记录
        void Clear();

        int IndexOf(IGSPRecord ARecord);
        IGSPRecord Locate(string AKeyFields, object AKeyValues);

        // 按指定的条件查询符合条件的记录
        IGSPRecord LocateEx(string ACondition, Int32 AFromIndex = 0);

        // 按指定条件定位，并取出值
        Object Lookup(string AKeyFields, object AKeyValues, string AResultFields);
        Object LookupEx(string ACondition, string AResultFields, Int32 AFromIndex = 0);

        // 按指定的条件查询符合条件的记录 0 - 0.3ms 1 - 0.8ms
        Int32 Seek(Object AKeyValues, TGSPSeekOption ASeekOption = TGSPSeekOption.gsoMatch);
        // 按指定的条件查询符合条件的记录 0 - 0.3ms 1 - 0.8ms
        Boolean Seek(Object AKeyValue, out Int32 AIndex, TGSPSeekOption ASeekOption = TGSPSeekOption.gsoMatch);

        void Sort(String AFieldNames);
        void Sort(IComparer<IGSPRecord> ACompareFunc);

        IGSPView CreateStaticView(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null);
        IGSPRecordList CreateRecordList(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null);
        void Refresh();

        void AttachObserver(IGSPViewObserver AObserver);
        void DetachObserver(IGSPViewObserver AObserver);
        bool ObserverExist(IGSPViewObserver AObserver);

        IGSPRecord GetRecords(int index);
    }
}
