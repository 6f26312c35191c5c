/*
 * Presents a static view through an inner TGSPStaticView that it creates and forwards its members
 * to. The inner view's Wrapper points back to this object. An explicit Dispose releases the inner
 * view at once and suppresses finalization, while the finalizer queues the inner view on the
 * engine's dispose queue when there is one. Hashing and exact-type equality follow the inner view,
 * so a wrapper and the view it holds match in hash-based lookups.
 */
using Braletor.Common;
using Braletor.GEP.Core;
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class TGSPStaticViewWrapper : TGSPStaticView
    {
        /// <summary>
        /// The real view behind every forwarded member. It is null once disposed.
        /// </summary>
        private TGSPStaticView _obj;

        internal TGSPStaticView WrappedObj
        {
            get
            {
                return _obj;
            }
        }

        public TGSPStaticViewWrapper(IGSPView AOwnerView, string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
        {
            // Filtering for the new view happens in the inner view's constructor.
            _obj = new TGSPStaticView(AOwnerView, AFilter, AOnFilterRecord);
            _obj.Wrapper = this;
        }

        /// <summary>
        /// Exceptions from cleanup are swallowed here, since one escaping a finalizer ends the
        /// process.
        /// </summary>
        ~TGSPStaticViewWrapper()
        {
            try
            {
                OnDispose(false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Private and non-virtual, so subclasses cannot change how the inner view is released.
        /// </summary>
        private void OnDispose(bool disposing = false)
        {
            if (_obj != null)
            {
                // Called with false from the finalizer, it queues the inner view on the engine
                // when a queue exists. Called with true from Dispose, or when there is no queue,
                // it disposes the inner view directly. Clearing _obj turns repeat calls into
                // no-ops.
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
            // Keeps the finalizer from running after an explicit dispose.
            GC.SuppressFinalize(this);
        }

        public override int GetHashCode()
        {
            // Matches the inner view's hash. Like the other members, it reads _obj directly, so it
            // must not be called after disposal.
            return _obj.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Only an object of exact type TGSPStaticView is compared by reference with the inner
            // view. Anything else, including another wrapper, is left to the base Equals.
            if (obj != null && obj.GetType() == typeof(TGSPStaticView))
            {
                return object.ReferenceEquals(obj, _obj);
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
                // Context and similar properties read the inner view, since the wrapper holds no
                // state of its own besides _obj.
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
                // The filter is applied to the inner view.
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

        public override int Insert(int AIndex, IGSPRecord ARecord)
        {
            // Returns the index reported by the inner view.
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
                // Pending changes live in the inner view's buffer, so reads and writes are both
                // forwarded.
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
                // The rebuild flag is kept on the inner view that the notifications act on.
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
            // Notifications from the owner view are passed on, so the inner view reacts to
            // inserts, moves, field updates and rebuilds.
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
