/*
 * Keeps a filtered, sortable list of records taken from an owner view, and forwards its changes to
 * its own observers. The constructor subscribes the view to its owner. While an update is open
 * (FUpdateCount above zero), deletes, inserts and field edits reported by the owner are stored in
 * FModifyBuffer. When the count drops back to zero, OnEndUpdate either re-runs DoFilter (if
 * NeedRebuild is set) or removes the deleted records and renumbers them, and then replays the
 * stored changes. Sort(string) sets FSortFieldSchemas, which Seek needs for its binary search.
 * Subclasses supply filter setting, filtering, parser creation and Insert.
 */
using Braletor.Common;
using System;
using System.Collections;
using System.Collections.Generic;

using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public abstract class TGSPView : IGSPView, IGSPViewObserver, IDisposable
    {
        /// <summary>
        /// Held weakly so that this view does not keep its wrapper alive. Wrapper reads as null
        /// once the target has been collected.
        /// </summary>
        private WeakReference _wrapper;
        protected TGSPModel FModel;
        protected TGSPTable FTable;
        protected IGSPView FOwnerView;
        protected TGSPRecordList FRecords;
        //在IndexOfObj调用频繁。如果每次都用二分查找法，则效率不高。所以放到HashTable里面。
        protected BraletorHashtable FRecordsHash;
        protected TGSPViewObserverList FObservers;
        protected string FFilter = string.Empty;
        protected bool FFiltered = false;
        /// <summary>
        /// When true, the OnEndUpdate that brings the count to zero runs a full DoFilter instead of
        /// the incremental delete handling.
        /// </summary>
        protected bool FNeedRebuild = false;
        /// <summary>
        /// True when there is no parser or the parser counts as simple. OnFilter reads it to decide
        /// whether to clear the context's provider update count.
        /// </summary>
        protected bool FIsSimpleParser;
        protected TGSPConditionParser FFilterParser;
        protected TGSPFilterRecordEventList FFilterRecordEventList;
        /// <summary>
        /// Null means the records are in no known key order, and Seek then reports an error. In
        /// SearchCompare an int value of 1 compares record Tag and 2 compares Level(""). Any other
        /// value is used as a field schema, and a value whose string form is "F" reverses that
        /// key's result.
        /// </summary>
        protected SortDic FSortFieldSchemas = null;
        /// <summary>
        /// Nesting depth of begin/end update calls. Buffered changes are only handled when it
        /// returns to zero.
        /// </summary>
        protected int FUpdateCount = 0;
        /// <summary>
        /// Records and fields affected during an open update, each stored with its
        /// TGSPModifyViewKind, to be applied and replayed in OnEndUpdate.
        /// </summary>
        protected TGSPModifyViewObjectList FModifyBuffer;
        public virtual TGSPContext Context
        {
            get
            {
                TGSPContext result = this.FTable.Context;
                return result;
            }
        }
        internal IGSPView Wrapper
        {
            get
            {
                // A dead or missing weak reference gives null, so the Notify methods fall back to
                // reporting this view itself.
                if (this._wrapper == null || !this._wrapper.IsAlive)
                {
                    return null;
                }
                return this._wrapper.Target as IGSPView;
            }
            set
            {
                // Assigning the target already held is a no-op, so no new WeakReference is made.
                // Assigning null clears the reference.
                if (this._wrapper != null && this._wrapper.IsAlive && object.ReferenceEquals(this._wrapper.Target, value))
                {
                    return;
                }
                if (value != null)
                {
                    this._wrapper = new WeakReference(value);
                    return;
                }
                this._wrapper = null;
            }
        }
        protected abstract void DoSetFilter(string AValue);
        protected abstract void DoFilter();
        protected abstract TGSPConditionParser DoCreateFilterParser(string AExpression, TGSPTable ATable);
        public abstract int Insert(int AIndex, IGSPRecord ARecord);
        public virtual bool Readonly
        {
            get
            {
                return this.FTable.Readonly;
            }
        }
        public virtual int RecordCount
        {
            get
            {
                return this.FRecords.Count;
            }
        }
        public virtual TGSPRecord this[int AIndex]
        {
            get
            {
                // Both ends are checked against RecordCount before FRecords is read. For example,
                // with 3 records, indices 0 to 2 pass and 3 or -1 are reported as errors.
                if (AIndex < 0 || AIndex >= this.RecordCount)
                {
                    BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
                }
                return this.FRecords[AIndex];
            }
        }
        public virtual TGSPTable Table
        {
            get
            {
                return this.FTable;
            }
        }
        public virtual string Filter
        {
            get
            {
                return this.FFilter;
            }
            set
            {
                // Setting is left entirely to the subclass. The getter returns FFilter, which
                // CreateFilterParser stores trimmed.
                this.DoSetFilter(value);
            }
        }
        public virtual bool Filtered
        {
            get
            {
                return this.FFiltered;
            }
            set
            {
                // Only a real change re-runs filtering. Assigning the current value does nothing.
                if (this.FFiltered != value)
                {
                    this.FFiltered = value;
                    this.OnFilter();
                }
            }
        }
        public virtual IGSPFilterRecordEventList FilterRecordEventList
        {
            get
            {
                return this.FFilterRecordEventList;
            }
        }
        public virtual IGSPViewObservers Observers
        {
            get
            {
                // Created on first access and given the current FUpdateCount, the same way
                // AttachObserver creates it.
                if (this.FObservers == null)
                {
                    this.FObservers = new TGSPViewObserverList(this.FUpdateCount);
                }
                return this.FObservers;
            }
        }
        internal virtual TGSPRecordList Records
        {
            get
            {
                return this.FRecords;
            }
        }
        internal virtual int UpdateCount
        {
            get
            {
                int result = this.FUpdateCount;
                return result;
            }
        }
        internal virtual TGSPConditionParser FilterParser
        {
            get
            {
                return this.FFilterParser;
            }
            set
            {
                this.FFilterParser = value;
            }
        }
        internal virtual TGSPModifyViewObjectList ModifyBuffer
        {
            get
            {
                return this.FModifyBuffer;
            }
            set
            {
                this.FModifyBuffer = value;
            }
        }
        internal virtual bool NeedRebuild
        {
            get
            {
                return this.FNeedRebuild;
            }
            set
            {
                this.FNeedRebuild = value;
            }
        }
        /// <summary>
        /// Subscribes to the owner so that its changes arrive through the On* callbacks here. The
        /// table and model are taken from the owner's table. Filtering starts switched on, and the
        /// optional filter callback becomes the first entry in the filter callback list.
        /// </summary>
        public TGSPView(IGSPView AOwnerView, string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
        {
            this.FOwnerView = AOwnerView;
            this.FTable = ModelIntf2Obj.ImplObjOf(AOwnerView.Table);
            this.FModel = this.FTable.ContextModel;
            this.FOwnerView.AttachObserver(this);
            this.FRecords = new TGSPRecordList();
            this.FRecordsHash = new BraletorHashtable();
            this.FModifyBuffer = new TGSPModifyViewObjectList();
            this.FFiltered = true;
            this.FFilterRecordEventList = new TGSPFilterRecordEventList(this);
            if (AOnFilterRecord != null)
            {
                this.FFilterRecordEventList.Attach(AOnFilterRecord, "", false);
            }
        }
        /// <summary>
        /// Leaves the table, lists, hash and buffer null. Members that use them need a subclass to
        /// assign them first.
        /// </summary>
        protected TGSPView()
        {
        }

        /// <summary>
        /// object.Equals returns true for the same reference or two nulls, and otherwise calls the
        /// virtual Equals. The overloads taking IGSPView on either side make comparisons against
        /// interface references use this rule too.
        /// </summary>
        public static bool operator ==(TGSPView a, TGSPView b)
        {
            return object.Equals(a, b);
        }
        public static bool operator !=(TGSPView a, TGSPView b)
        {
            return !object.Equals(a, b);
        }
        public static bool operator ==(TGSPView a, IGSPView b)
        {
            return object.Equals(a, b);
        }
        public static bool operator !=(TGSPView a, IGSPView b)
        {
            return !object.Equals(a, b);
        }
        public static bool operator ==(IGSPView a, TGSPView b)
        {
            return object.Equals(a, b);
        }
        public static bool operator !=(IGSPView a, TGSPView b)
        {
            return !object.Equals(a, b);
        }
        /// <summary>
        /// A blank or whitespace-only expression gives a null parser, meaning no condition. For
        /// example, "  Age&gt;3 " is stored as "Age&gt;3". The new parser is built before the old
        /// one is freed, so if DoCreateFilterParser throws, the old parser and FFilter remain.
        /// AFilter must not be null, because Trim is called on it.
        /// </summary>
        protected void CreateFilterParser(string AFilter)
        {
            TGSPConditionParser parser;
            string text = AFilter.Trim();
            if (string.IsNullOrEmpty(text))
            {
                parser = null;
            }
            else
            {
                parser = this.DoCreateFilterParser(text, this.FTable);
            }
            if (this.FFilterParser != null)
            {
                this.DoFreeFilterParser();
            }
            this.FFilterParser = parser;
            this.FFilter = text;
            // Computed after the parser is swapped in, so it always describes the current parser.
            this.FIsSimpleParser = (null == this.FFilterParser || BRITETIXModelUtils.IsSimpleParser(this.FFilterParser));
        }
        public virtual int Append(IGSPRecord ARecord)
        {
            // Passes -1 as the index and leaves its meaning to the subclass Insert.
            int result = this.Insert(-1, ARecord);
            return result;
        }
        public virtual void AttachObserver(IGSPViewObserver AObserver)
        {
            // Created lazily with the current nesting depth, matching the Observers getter.
            if (this.FObservers == null)
            {
                this.FObservers = new TGSPViewObserverList(this.FUpdateCount);
            }
            this.FObservers.Attach(AObserver);
        }
        public virtual void OnBeginUpdate()
        {
            // Each begin is forwarded at once, so observers nest in step with this view.
            // OnEndUpdate always sends the matching end.
            this.FUpdateCount++;
            if (this.FObservers != null)
            {
                this.FObservers.NotifyBeginUpdate();
            }
        }
        /// <summary>
        /// Called first by every changing method. It stops runtime changes to a read-only table,
        /// and changes made from model event handlers while an undo or redo command mode is active.
        /// </summary>
        protected void CheckReadonly()
        {
            if (this.FTable.Mode == TGSPMode.gmRuntime && this.Readonly)
            {
                BRITETIXException.BRITETIXViewError("当前操作不允许在只读模式下执行", this, 62);
            }
            if (this.FTable.Database != null && this.FTable.Model.InDoEvents() && this.FTable.Model.DoCommandMode != TGSPDoCommandMode.dcmNone)
            {
                BRITETIXException.BRITETIXViewError("当前操作不允许在Undo Redo下的触发器中执行", this, 78);
            }
        }
        public virtual void Clear()
        {
            // Removes this view's records from the model as one batch, rather than only emptying
            // this view's list.
            this.FModel.BatchRemoveRecord(this.FRecords);
        }
        /// <summary>
        /// Builds a static view over this one with the extra filter and callback, then copies its
        /// records in order into a new list. The result is a separate snapshot list.
        /// </summary>
        public virtual TGSPRecordList CreateRecordList(string AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
        {
            IGSPView iBRITETIXView = this.CreateStaticView(AFilter, AOnFilterRecord);
            TGSPRecordList tBRITETIXRecordList = BRITETIXClasses.CreateRecordList();
            for (int i = 0; i < iBRITETIXView.RecordCount; i++)
            {
                tBRITETIXRecordList.Add(iBRITETIXView[i]);
            }
            return tBRITETIXRecordList;

        }
        public virtual IGSPView CreateStaticView(string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
        {
            IGSPView result = new TGSPStaticViewWrapper(this, AFilter, AOnFilterRecord);
            return result;
        }
        /// <summary>
        /// The read-only check comes before the bounds check. Deletion goes through the record's
        /// own Delete rather than removing it from FRecords directly.
        /// </summary>
        public virtual void Delete(int AIndex)
        {
            this.CheckReadonly();
            if (AIndex < 0 || AIndex >= this.RecordCount)
            {
                BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
            }
            this[AIndex].Delete();
        }
        public virtual void DetachObserver(IGSPViewObserver AObserver)
        {
            // A null observer or a missing list is ignored. When the last observer leaves, the
            // list is dropped, so the Notify methods skip work through their null checks until
            // AttachObserver makes a new one.
            if (AObserver != null && this.FObservers != null)
            {
                this.FObservers.Detach(AObserver);
                if (this.FObservers.Count == 0)
                {
                    this.FObservers = null;
                }
            }
        }
        /// <summary>
        /// Runs every filter callback in order, and the first one that clears acceptable stops the
        /// loop, so the record is not added. Only FRecords is appended to; FRecordsHash is left
        /// untouched here.
        /// </summary>
        protected void DoAddRecord(TGSPRecord ARecord)
        {
            BRITETIXDebug.Assert(ARecord != null, "");
            bool acceptable = true;
            for (int i = 0; i < this.FFilterRecordEventList.Count; i++)
            {
                this.FFilterRecordEventList[i](ARecord, ref acceptable);
                if (!acceptable)
                {
                    return;
                }
            }
            this.FRecords.Add(ARecord);
        }
        protected virtual void DoFreeFilterParser()
        {
            // The base version only drops the reference. Dispose calls Dispose on the parser
            // separately.
            this.FFilterParser = null;
        }
        /// <summary>
        /// Applies the buffered deletes and extractions before replay, so that IndexOfObj sees
        /// final positions. The buffer entries stay in place for OnEndUpdate_DoHandleModifyBuffer
        /// to report.
        /// </summary>
        private void OnEndUpdate_DoHandleDeleteRecords()
        {
            if (this.FModifyBuffer.Count == 0)
            {
                return;
            }
            // Each deleted or extracted object is added once, however often it appears, so the
            // removal pass below can check membership directly.
            BraletorHashtable hashtable = new BraletorHashtable();
            for (int i = 0; i < this.FModifyBuffer.Count; i++)
            {
                if (this.FModifyBuffer.Kinds[i] == TGSPModifyViewKind.mvkDeleteRecord || this.FModifyBuffer.Kinds[i] == TGSPModifyViewKind.mvkExtractRecord)
                {
                    if (hashtable[this.FModifyBuffer[i]] == null)
                    {
                        hashtable.Add(this.FModifyBuffer[i], this.FModifyBuffer[i]);
                    }
                }
            }
            // Walks backwards so that RemoveAt never shifts an entry that has not been visited
            // yet.
            for (int i = this.FRecords.Count - 1; i >= 0; i--)
            {
                TGSPRecord record = this.FRecords[i];
                if (hashtable.ContainsKey(record))
                {
                    this.FRecordsHash.Remove(record);
                    this.FRecords.RemoveAt(i);
                }
            }
            // Every remaining position is rewritten because removals shift later records. For
            // example, with [A, B, C] and B deleted, the list becomes [A, C] and C's stored index
            // changes from 2 to 1.
            for (int i = 0; i < this.FRecords.Count; i++)
            {
                this.FRecordsHash[this.FRecords[i]] = i;
            }
        }
        /// <summary>
        /// Replays buffered changes to observers in their recorded order. With no observers the
        /// buffer is simply emptied. ARebuild set to true (the DoFilter path) stops extractions
        /// from causing a NotifyRebuild here. Otherwise the first extraction sends exactly one
        /// NotifyRebuild for the whole flush.
        /// </summary>
        private void OnEndUpdate_DoHandleModifyBuffer(bool ARebuild)
        {
            if (this.FModifyBuffer.Count == 0)
            {
                return;
            }
            if (this.FObservers == null)
            {
                this.FModifyBuffer.Clear();
                return;
            }
            TGSPModifyViewObjectList buffer = this.FModifyBuffer;
            // The buffer is swapped out before replay. Changes reported while observers handle
            // these notifications then go into the fresh list instead of the one being read.
            this.FModifyBuffer = new TGSPModifyViewObjectList();
            for (int i = 0; i < buffer.Count; i++)
            {
                switch (buffer.Kinds[i])
                {
                    case TGSPModifyViewKind.mvkInsertRecord:
                        {
                            // An insert is reported only if the record is still in this view after
                            // filtering, and at its final index.
                            int index = this.IndexOfObj((TGSPRecord)buffer[i]);
                            if (index != -1)
                            {
                                this.NotifyInsertRecord(index);
                            }
                            break;
                        }
                    case TGSPModifyViewKind.mvkDeleteRecord:
                        // The record has already been removed from FRecords by the delete
                        // handling, so only the record itself is passed.
                        this.NotifyDeleteRecord((TGSPRecord)buffer[i]);
                        break;
                    case TGSPModifyViewKind.mvkUpdateField:
                        {
                            TGSPField field = (TGSPField)buffer[i];
                            // A field edit is reported only when its owning record belongs to this
                            // view.
                            if (field.Owner != null && this.IndexOfObj(field.Owner) != -1)
                            {
                                this.NotifyUpdateField(field);
                            }
                            break;
                        }
                    case TGSPModifyViewKind.mvkExtractRecord:
                        if (!ARebuild)
                        {
                            ARebuild = true;
                            this.NotifyRebuild();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// The three Notify helpers report the live wrapper as the sender when there is one, and
        /// this view otherwise.
        /// </summary>
        protected void NotifyDeleteRecord(TGSPRecord record)
        {
            if (this.FObservers != null)
            {
                if (this.Wrapper != null)
                {
                    this.FObservers.NotifyDeleteRecord(this.Wrapper, record);
                    return;
                }
                this.FObservers.NotifyDeleteRecord(this, record);
            }
        }
        protected void NotifyInsertRecord(int index)
        {
            if (this.FObservers != null)
            {
                if (this.Wrapper != null)
                {
                    this.FObservers.NotifyInsertRecord(this.Wrapper, index);
                    return;
                }
                this.FObservers.NotifyInsertRecord(this, index);
            }
        }
        protected void NotifyUpdateField(TGSPField field)
        {
            if (this.FObservers != null)
            {
                if (this.Wrapper != null)
                {
                    this.FObservers.NotifyUpdateField(this.Wrapper, field);
                    return;
                }
                this.FObservers.NotifyUpdateField(this, field);
            }
        }
        public virtual void OnEndUpdate()
        {
            // Must pair with an earlier OnBeginUpdate. Work happens only when the outermost
            // bracket closes. Filtering or delete handling runs before the replay, so indexes used
            // in notifications are final. NotifyEndUpdate is sent at every level, matching each
            // NotifyBeginUpdate.
            BRITETIXDebug.Assert(this.FUpdateCount > 0, "");
            this.FUpdateCount--;
            if (this.FUpdateCount == 0)
            {
                if (this.FNeedRebuild)
                {
                    this.DoFilter();
                    // Cleared only after DoFilter returns, so if DoFilter throws, the flag stays
                    // set.
                    this.FNeedRebuild = false;
                    this.OnEndUpdate_DoHandleModifyBuffer(true);
                }
                else
                {
                    this.OnEndUpdate_DoHandleDeleteRecords();
                    this.OnEndUpdate_DoHandleModifyBuffer(false);
                }
            }
            if (this.FObservers != null)
            {
                this.FObservers.NotifyEndUpdate();
            }
        }
        internal virtual void OnFilter()
        {
            // The provider update count is cleared only when filtering is on, the context is
            // inside an update and the parser is not simple. The saved count is restored in the
            // finally block even if DoFilter throws.
            bool flag = this.FFiltered && this.Context.UpdateCount > 0 && !this.FIsSimpleParser;
            int count = 0;
            if (flag)
            {
                count = this.Context.ProviderCenter.ClearUpdateCount();
            }
            // The begin/end bracket makes OnEndUpdate flush any buffered changes once DoFilter has
            // rebuilt the list.
            this.OnBeginUpdate();
            try
            {
                this.DoFilter();
            }
            finally
            {
                this.OnEndUpdate();
                if (flag)
                {
                    this.Context.ProviderCenter.ResetUpdateCount(count);
                }
            }
        }
        /// <summary>
        /// One hash lookup instead of a search. A record not in the view gives -1.
        /// </summary>
        public virtual int IndexOfObj(TGSPRecord ARecord)
        {
            int result = -1;
            object obj = this.FRecordsHash[ARecord];
            if (obj == null)
            {
                result = -1;
            }
            else
            {
                result = (int)obj;
            }
            return result;
        }
        public virtual int IndexOf(IGSPRecord ARecord)
        {
            // Converts the interface to its implementation object first, because FRecordsHash is
            // keyed by TGSPRecord.
            int result = this.IndexOfObj(ModelIntf2Obj.ImplObjOf(ARecord));
            return result;
        }
        public virtual TGSPRecord Locate(string AKeyFields, object AKeyValues)
        {
            // Searches only the records of this view, not the whole table.
            return BRITETIXModelUtils.DoLocate(this.FTable, this.FRecords, false, AKeyFields, AKeyValues);
  
        }
        public virtual TGSPRecord LocateEx(string ACondition, int AFromIndex)
        {
            return BRITETIXModelUtils.DoLocateEx(this.FTable, this.FRecords, ACondition, AFromIndex);
        }
        /// <summary>
        /// Gives null when no record matches. Otherwise the matching record returns the values of
        /// AResultFields.
        /// </summary>
        public virtual object Lookup(string AKeyFields, object AKeyValues, string AResultFields)
        {
            object result;
            TGSPRecord tBRITETIXRecord = BRITETIXModelUtils.DoLocate(this.FTable, this.FRecords, false, AKeyFields, AKeyValues);
            if (tBRITETIXRecord == null)
            {
                result = null;
            }
            else
            {
                result = tBRITETIXRecord.Lookup(AResultFields);
            }
            return result;
        }
        public virtual object LookupEx(string ACondition, string AResultFields, int AFromIndex)
        {
            object result;
            TGSPRecord tBRITETIXRecord = BRITETIXModelUtils.DoLocateEx(this.FTable, this.FRecords, ACondition, AFromIndex);
            if (tBRITETIXRecord == null)
            {
                result = null;
            }
            else
            {
                result = tBRITETIXRecord.Lookup(AResultFields);
            }
            return result;
        }
        public virtual void Move(int AFromIndex, int AToIndex)
        {
            this.CheckReadonly();
            // The read-only check runs even when the two indices are equal, which then does
            // nothing else.
            if (AFromIndex != AToIndex)
            {
                if (AFromIndex < 0 || AFromIndex >= this.RecordCount)
                {
                    BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
                }
                if (AToIndex < 0 || AToIndex >= this.RecordCount)
                {
                    BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
                }
                // View positions are converted to record numbers, because the move is done by the
                // table. The sort key list is then cleared, since the manual order no longer
                // follows it and Seek needs a new Sort.
                int recNo = this[AFromIndex].RecNo;
                int recNo2 = this[AToIndex].RecNo;
                (this.FTable as TGSPTable).Move(recNo, recNo2);
                this.FSortFieldSchemas = null;
            }
        }
        public virtual TGSPRecord NewRecord()
        {
            // The read-only check comes first. The record is created by the table.
            this.CheckReadonly();
            TGSPRecord tBRITETIXRecord = this.FTable.NewRecord();
            return tBRITETIXRecord;
        }
        public virtual TGSPRecord NewRecord(string AFieldNames, object AFieldValues)
        {
            this.CheckReadonly();
            TGSPRecord tBRITETIXRecord = this.FTable.NewRecord(AFieldNames, AFieldValues);
            return tBRITETIXRecord;
        }
        public virtual bool ObserverExist(IGSPViewObserver AObserver)
        {
            // A null observer is reported as an error. Otherwise the result is false whenever the
            // observer list does not exist.
            if (AObserver == null)
            {
                BRITETIXException.BRITETIXViewError("对象为null", this, 52);
            }
            bool result = this.FObservers != null && this.FObservers.IndexOf(AObserver) != -1;
            return result;
        }

        public virtual void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord)
        {
            // Must arrive inside an update. Only records held by this view are buffered, and
            // removing them waits until OnEndUpdate.
            BRITETIXDebug.Assert(this.FUpdateCount > 0, "");
            TGSPRecord tBRITETIXRecord = ModelIntf2Obj.ImplObjOf(ARecord);
            if (this.FRecordsHash.ContainsKey(tBRITETIXRecord))
            {
                this.FModifyBuffer.Add(tBRITETIXRecord, TGSPModifyViewKind.mvkDeleteRecord);
            }
        }
        public virtual void OnException(Exception AExceptObject)
        {
            // Any exception reported by the owner fails the debug assertion.
            BRITETIXDebug.Assert(false, "");
        }
        /// <summary>
        /// The owner's inserts, moves and rebuilds are ignored here, and subclasses may override
        /// these handlers.
        /// </summary>
        public virtual void OnInsertRecord(IGSPView AView, int AIndex)
        {
        }
        public virtual void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
        }
        public virtual void OnRebuild(IGSPView AView)
        {
        }
        public virtual void OnUpdateField(IGSPView AView, IGSPField AField)
        {
            // Unlike deletes, field edits are not buffered and are passed on immediately, but only
            // for records in this view. Editing a sort field clears FSortFieldSchemas, because the
            // sorted order may no longer hold.
            if (this.FRecordsHash.ContainsKey(ModelIntf2Obj.ImplObjOf(AField.Owner)))
            {
                if (this.FSortFieldSchemas != null && this.FSortFieldSchemas.ContainsValue(AField.FieldSchema))
                {
                    this.FSortFieldSchemas = null;
                }
                if (this.FObservers != null)
                {
                    this.FObservers.NotifyUpdateField(this.Wrapper ?? this, AField);
                }
            }
        }
        public virtual bool OwnerViewIsTable()
        {
            // True when the owner view is the table object itself rather than another view.
            bool result = this.FTable == this.GetImplObject(this.FOwnerView);
            return result;
        }

        private TGSPTable GetImplObject(IGSPView FOwnerView)
        {
            return FOwnerView as TGSPTable;
        }

        public virtual void Refresh()
        {
            // Re-runs filtering through OnFilter, with its update bracket and handling of the
            // provider update count.
            this.OnFilter();
        }
        public virtual void Remove(IGSPRecord ARecord)
        {
            this.CheckReadonly();
            TGSPRecord tBRITETIXRecord = ModelIntf2Obj.ImplObjOf(ARecord);
            // The record must be in this view. Deletion then goes through the record itself, as in
            // Delete.
            if (!this.FRecordsHash.ContainsKey(tBRITETIXRecord))
            {
                BRITETIXException.BRITETIXViewError("记录在View中不存在", this, 10004);
            }
            tBRITETIXRecord.Delete();
        }
        public virtual TCompareResult SearchCompare(IGSPRecord ARecord, object AKeyValues)
        {
            // num is the key's position in AKeyValues. A value that is not a list is compared with
            // every key. The first key that differs decides the result. For example, with keys
            // (Name, Age) and values ["Li", 30], an equal Name moves on to Age, and a record Age
            // of 25 returns crLessThan. crEqual is returned only if all keys match.
            TCompareResult result = TCompareResult.crEqual;
            int num = 0;
            foreach (KeyValuePair<string, object> current in this.FSortFieldSchemas)
            {
                object valueFromObjectArray;
                if (AKeyValues is IList)
                {
                    valueFromObjectArray = BRITETIXHelper.GetValueFromObjectArray(AKeyValues, num);
                }
                else
                {
                    valueFromObjectArray = AKeyValues;
                }
                if (current.Value is int)
                {
                    if ((int)current.Value == 1)
                    {
                        result = (TCompareResult)GrandSysUtils.CompareValue((double)((int)((TGSPRecord)ARecord).Tag), (int)valueFromObjectArray);
                    }
                    else
                    {
                        if ((int)current.Value == 2)
                        {
                            result = (TCompareResult)GrandSysUtils.CompareValue((double)((TGSPRecord)ARecord).Level(""),(int)valueFromObjectArray);
                        }
                    }
                }
                else
                {
                    result = (TCompareResult)(ARecord as TGSPRecord).CompareFieldVal(current.Value as TGSPFieldSchema, valueFromObjectArray);
                }
                if (result != TCompareResult.crEqual)
                {
                    if (current.Value.ToString() == "F")
                    {
                        switch (result)
                        {
                            case TCompareResult.crLessThan:
                                result = TCompareResult.crGreaterThan;
                                break;
                            case TCompareResult.crGreaterThan:
                                result = TCompareResult.crLessThan;
                                break;
                        }
                    }
                    TCompareResult result2 = result;
                    return result2;
                }
                num++;
            }
            return result;
        }
        public virtual bool Seek(object AKeyValues, out int AIndex, TGSPSeekOption ASeekOption)
        {
            // Binary search needs the records to be in FSortFieldSchemas order. Sort(string) sets
            // that order, and Move, Sort(comparer) and sort-field edits clear it.
            if (this.FSortFieldSchemas == null)
            {
                BRITETIXException.BRITETIXViewError("视图没有排序", this, 10002);
            }
            // One key accepts a plain value or a list of length one. Several keys need a list
            // whose length equals the key count. For example, 2 keys with 3 values is reported as
            // an error.
            if (this.FSortFieldSchemas.Count == 1)
            {
                if (AKeyValues is IList && BRITETIXCommon.VarArrayLength(AKeyValues) != 1)
                {
                    BRITETIXException.BRITETIXViewError("字段名和字段值个数不匹配", this, 23);
                }
            }
            else
            {
                if (!(AKeyValues is IList) || BRITETIXCommon.VarArrayLength(AKeyValues) != this.FSortFieldSchemas.Count)
                {
                    BRITETIXException.BRITETIXViewError("字段名和字段值个数不匹配", this, 23);
                }
            }
            BRITETIXModelUtils.CheckKeyValues(this.FTable, this.FSortFieldSchemas, AKeyValues);
            // SearchCompare is the comparison, so key direction and the Tag and Level markers
            // apply during the search. AIndex is set through the out parameter.
            bool result = BRITETIXHelper.BinSearch<IGSPRecord>(this.FRecords, new SearchCompare<IGSPRecord>(this.SearchCompare), AKeyValues, out AIndex, ASeekOption);
            return result;
        }
        public virtual int Seek(object AKeyValues, TGSPSeekOption ASeekOption)
        {
            int result = -1;
            if (!this.Seek(AKeyValues, out result, ASeekOption))
            {
                // Any miss is turned into -1, so the position from the out parameter is discarded.
                result = -1;
            }
            return result;
        }
        protected void DoSort(IComparer<IGSPRecord> ACompareFunc)
        {
            // Wrapped in an update bracket so observers see begin and end around the reorder.
            // After sorting, every hash index is rewritten to match the new positions, and a
            // single NotifyRebuild follows.
            this.OnBeginUpdate();
            try
            {
                if (ACompareFunc != null)
                {
                    TGSPRecordsSorter.Execute(this.FRecords, ACompareFunc);
                }
                else
                {
                    TGSPRecordsSorter.Execute(this.FRecords, this.FSortFieldSchemas);
                }
                for (int i = 0; i < this.FRecords.Count; i++)
                {
                    this.FRecordsHash[this.FRecords[i]] = i;
                }
                this.NotifyRebuild();
            }
            finally
            {
                this.OnEndUpdate();
            }
        }
        protected void NotifyRebuild()
        {
            if (this.FObservers != null)
            {
                if (this.Wrapper != null)
                {
                    this.FObservers.NotifyRebuild(this.Wrapper);
                    return;
                }
                this.FObservers.NotifyRebuild(this);
            }
        }
        public virtual void Sort(string AFieldNames)
        {
            // The key list is stored even when there are 0 or 1 records, so Seek works on such
            // views too. Actual sorting runs only for two or more records.
            BRITETIXModelUtils.ParserSortFieldNames(AFieldNames, this.FTable, ref this.FSortFieldSchemas);
            if (this.FRecords.Count > 1)
            {
                this.DoSort(null);
            }
        }
        public virtual void Sort(IComparer<IGSPRecord> ACompareFunc)
        {
            // A null comparer, or fewer than two records, leaves everything unchanged, including
            // the key list. After sorting with a comparer, FSortFieldSchemas is cleared in
            // finally, because an order of unknown keys cannot be searched.
            if (ACompareFunc != null && this.FRecords.Count > 1)
            {
                try
                {
                    this.DoSort(ACompareFunc);
                }
                finally
                {
                    this.FSortFieldSchemas = null;
                }
            }
        }

        /// <summary>
        /// The explicit interface members forward to the typed public members, so calls through
        /// IGSPView share the same checks.
        /// </summary>
        IGSPTable IGSPView.Table
        {
            get
            {
                return this.Table;
            }
        }
        IGSPRecord IGSPView.this[int AIndex]
        {
            get
            {
                return this[AIndex];
            }
        }
        IGSPRecord IGSPView.NewRecord()
        {
            return this.NewRecord();
        }
        IGSPRecord IGSPView.NewRecord(string AFieldNames, object AFieldValues)
        {
            return this.NewRecord(AFieldNames, AFieldValues);
        }
        IGSPRecord IGSPView.Locate(string AKeyFields, object AKeyValues)
        {
            return this.Locate(AKeyFields, AKeyValues);
        }
        IGSPRecord IGSPView.LocateEx(string ACondition, int AFromIndex)
        {
            return this.LocateEx(ACondition, AFromIndex);
        }
        public virtual IGSPRecord GetRecords(int AIndex)
        {
            // Same as the indexer, including the bounds check.
            return this[AIndex];
        }
        IGSPRecordList IGSPView.CreateRecordList(string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
        {
            return this.CreateRecordList(AFilter, AOnFilterRecord);
        }
        public virtual IGSPRecord Locate(string AKeyFields, ref object AKeyValues)
        {
            // The value passed by ref is handed on unchanged and is never written back.
            return this.Locate(AKeyFields, AKeyValues);
        }

        public virtual void Dispose()
        {
            // Clears the rebuild flag, detaches from the owner (as a table or as a view), then
            // disposes the filter parser and drops it.
            FNeedRebuild = false;
            if (OwnerViewIsTable())
            {
                (this.FOwnerView as TGSPTable).DetachObserver(this);
            }
            else
            {
                (this.FOwnerView as TGSPView).DetachObserver(this);
            }
            if (FFilterParser != null)
            {
                this.FFilterParser.Dispose();
                this.FFilterParser = null;
            }
        }
    }
}
