/*
 * Presents a dynamic view through an inner TGSPDynamicView that it creates and forwards its
 * members to. Its own inherited state is left to the parameterless base constructor and is not
 * read. The inner view's Wrapper points back to this object. An explicit Dispose releases the
 * inner view at once and stops finalization, while the finalizer hands the inner view to the
 * engine's dispose queue when one exists. Hashing and equality follow the inner view, so a wrapper
 * and the view it holds match in hash-based lookups.
 */
using Braletor.GEP.Core;
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class TGSPDynamicViewWrapper : TGSPDynamicView
    {
        /// <summary>
        /// The real view that the members below call into. It is null after disposal.
        /// </summary>
        private TGSPDynamicView _obj;

        internal TGSPDynamicView WrappedObj
        {
            get
            {
                return _obj;
            }
        }

        public TGSPDynamicViewWrapper(IGSPView AOwnerView, string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
        {
            // The inner view's constructor does the filtering and builds any triggers. Those
            // triggers refer to the inner view, not to this wrapper.
            _obj = new TGSPDynamicView(AOwnerView, AFilter, AOnFilterRecord);
            _obj.Wrapper = this;
        }

        /// <summary>
        /// Exceptions from cleanup are swallowed, since an exception escaping a finalizer ends the
        /// process.
        /// </summary>
        ~TGSPDynamicViewWrapper()
        {
            try
            {
                OnDispose(false);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnDispose(bool disposing = false)
        {
            if (_obj != null)
            {
                // From the finalizer, the inner view is queued for the engine to dispose when a
                // queue exists. From Dispose, or when there is no queue, it is disposed here.
                // Setting _obj to null makes a second call do nothing.
                if (!disposing && BRITETIXEngine.Instance().DisposeQueue != null)
                {
                    BRITETIXEngine.Instance().DisposeQueue.Queue(_obj);
                }
                else
                {
                    _obj.Dispose();
                }
                _obj = null;
            }
        }

        public override void Dispose()
        {
            OnDispose(true);
            // Keeps the finalizer from running for a wrapper that has already released its inner
            // view.
            GC.SuppressFinalize(this);
        }

        public override int GetHashCode()
        {
            // Returns the inner view's hash, keeping hashing consistent with the Equals rule
            // below.
            return _obj.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Only an object whose exact type is TGSPDynamicView is compared by reference with the
            // inner view. Any other object, including another wrapper, goes to the base Equals,
            // which unwraps it and calls back here. For example, two wrappers holding the same
            // view end in ReferenceEquals(_obj, thatView) and compare equal.
            if (obj != null && obj.GetType() == typeof(TGSPDynamicView))
            {
                return object.ReferenceEquals(_obj, obj);
            }
            return base.Equals(obj);
        }

        public override int Append(IGSPRecord ARecord)
        {
            return _obj.Append(ARecord);
        }

        public override void AttachObserver(IGSPViewObserver AObserver)
        {
            _obj.AttachObserver(AObserver);
        }

        public override void BuildFilterTriggers()
        {
            // Rebuilds the triggers on the inner view, where its DoFilter reads them.
            _obj.BuildFilterTriggers();
        }

        public override void Clear()
        {
            _obj.Clear();
        }

        public override TGSPRecordList CreateRecordList(string AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
        {
            return _obj.CreateRecordList(AFilter, AOnFilterRecord);
        }

        public override IGSPView CreateStaticView(string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
        {
            return _obj.CreateStaticView(AFilter, AOnFilterRecord);
        }

        public override void Delete(int AIndex)
        {
            _obj.Delete(AIndex);
        }

        public override void DetachObserver(IGSPViewObserver AObserver)
        {
            _obj.DetachObserver(AObserver);
        }

        public override TGSPContext Context
        {
            get
            {
                // Context comes from the inner view, because the wrapper's own inherited fields
                // are not filled by its constructor.
                return _obj.Context;
            }
        }

        public override string Filter
        {
            get
            {
                return _obj.Filter;
            }
            set
            {
                // The new filter is applied to the inner view. The wrapper keeps no filter of its
                // own.
                _obj.Filter = value;
            }
        }

        public override bool Filtered
        {
            get
            {
                return _obj.Filtered;
            }
            set
            {
                _obj.Filtered = value;
            }
        }

        internal override TGSPConditionParser FilterParser
        {
            get
            {
                return _obj.FilterParser;
            }
            set
            {
                _obj.FilterParser = value;
            }
        }

        public override IGSPFilterRecordEventList FilterRecordEventList
        {
            get
            {
                return _obj.FilterRecordEventList;
            }
        }

        public override TGSPViewFilterTriggers FilterTriggers
        {
            get
            {
                return _obj.FilterTriggers;
            }
        }

        public override IGSPRecord GetRecords(int AIndex)
        {
            return _obj.GetRecords(AIndex);
        }

        public override int IndexOf(IGSPRecord ARecord)
        {
            return _obj.IndexOf(ARecord);
        }

        public override int IndexOfObj(TGSPRecord ARecord)
        {
            return _obj.IndexOfObj(ARecord);
        }

        internal override bool InFilter
        {
            get
            {
                // Triggers check InFilter on the inner view they were built with, so this property
                // reads and writes that same flag.
                return _obj.InFilter;
            }
            set
            {
                _obj.InFilter = value;
            }
        }

        public override int Insert(int AIndex, IGSPRecord ARecord)
        {
            // Returns the index reported by the inner view for the inserted record.
            return _obj.Insert(AIndex, ARecord);
        }

        public override TGSPRecord Locate(string AKeyFields, object AKeyValues)
        {
            return _obj.Locate(AKeyFields, AKeyValues);
        }

        public override IGSPRecord Locate(string AKeyFields, ref object AKeyValues)
        {
            return _obj.Locate(AKeyFields, ref AKeyValues);
        }

        public override TGSPRecord LocateEx(string ACondition, int AFromIndex)
        {
            return _obj.LocateEx(ACondition, AFromIndex);
        }

        public override object Lookup(string AKeyFields, object AKeyValues, string AResultFields)
        {
            return _obj.Lookup(AKeyFields, AKeyValues, AResultFields);
        }

        public override object LookupEx(string ACondition, string AResultFields, int AFromIndex)
        {
            return _obj.LookupEx(ACondition, AResultFields, AFromIndex);
        }

        internal override TGSPModifyViewObjectList ModifyBuffer
        {
            get
            {
                // Pending changes are recorded in the inner view's buffer by its notifications and
                // triggers, so reads and writes go there.
                return _obj.ModifyBuffer;
            }
            set
            {
                _obj.ModifyBuffer = value;
            }
        }

        public override void Move(int AFromIndex, int AToIndex)
        {
            _obj.Move(AFromIndex, AToIndex);
        }

        internal override bool NeedRebuild
        {
            get
            {
                // The rebuild flag that triggers and notifications set lives in the inner view.
                return _obj.NeedRebuild;
            }
            set
            {
                _obj.NeedRebuild = value;
            }
        }

        public override TGSPRecord NewRecord()
        {
            return _obj.NewRecord();
        }

        public override IGSPViewObservers Observers
        {
            get
            {
                // This getter checks for a disposed inner view and returns null in that case.
                if (_obj == null)
                {
                    return null;
                }
                return _obj.Observers;
            }
        }

        public override TGSPRecord NewRecord(string AFieldNames, object AFieldValues)
        {
            return _obj.NewRecord(AFieldNames, AFieldValues);
        }

        public override bool ObserverExist(IGSPViewObserver AObserver)
        {
            return _obj.ObserverExist(AObserver);
        }

        public override void OnBeginUpdate()
        {
            _obj.OnBeginUpdate();
        }

        public override void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord)
        {
            _obj.OnDeleteRecord(AView, ARecord);
        }

        public override void OnEndUpdate()
        {
            _obj.OnEndUpdate();
        }

        public override void OnException(Exception AExceptObject)
        {
            _obj.OnException(AExceptObject);
        }

        internal override void OnFilter()
        {
            _obj.OnFilter();
        }

        public override void OnInsertRecord(IGSPView AView, int AIndex)
        {
            // Owner-view notifications are passed on so the inner view's triggers and rebuild flag
            // stay current.
            _obj.OnInsertRecord(AView, AIndex);
        }

        public override void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
            _obj.OnMoveRecord(AView, AFromIndex, AToIndex);
        }

        public override void OnUpdateField(IGSPView AView, IGSPField AField)
        {
            _obj.OnUpdateField(AView, AField);
        }

        public override void OnRebuild(IGSPView AView)
        {
            _obj.OnRebuild(AView);
        }

        public override bool OwnerViewIsTable()
        {
            return _obj.OwnerViewIsTable();
        }

        public override bool Readonly
        {
            get
            {
                return _obj.Readonly;
            }
        }

        public override int RecordCount
        {
            get
            {
                return _obj.RecordCount;
            }
        }

        public override void Refresh()
        {
            _obj.Refresh();
        }

        public override void Remove(IGSPRecord ARecord)
        {
            _obj.Remove(ARecord);
        }

        internal override TGSPRecordList Records
        {
            get
            {
                return _obj.Records;
            }
        }

        public override bool Seek(object AKeyValues, out int AIndex, TGSPSeekOption ASeekOption)
        {
            return _obj.Seek(AKeyValues, out AIndex, ASeekOption);
        }

        public override int Seek(object AKeyValues, TGSPSeekOption ASeekOption)
        {
            return _obj.Seek(AKeyValues, ASeekOption);
        }

        public override void Sort(string AFieldNames)
        {
            _obj.Sort(AFieldNames);
        }

        internal override int UpdateCount
        {
            get
            {
                return _obj.UpdateCount;
            }
        }

        public override TGSPRecord this[int AIndex]
        {
            get
            {
                // Indexing reads the inner view's record list.
                return _obj[AIndex];
            }
        }

        public override TGSPTable Table
        {
            get
            {
                return _obj.Table;
            }
        }

        public override void Sort(IComparer<IGSPRecord> ACompareFunc)
        {
            _obj.Sort(ACompareFunc);
        }

        public override TCompareResult SearchCompare(IGSPRecord ARecord, object AKeyValues)
        {
            return _obj.SearchCompare(ARecord, AKeyValues);
        }
    }
}
