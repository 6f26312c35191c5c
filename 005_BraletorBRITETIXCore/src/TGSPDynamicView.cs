/*
 * Keeps a filtered list of records from an owner view and keeps it current as records change. When
 * the filter expression has variables, BuildFilterTriggers attaches one trigger to each table
 * record, and each trigger caches whether its record matches. DoFilter then rebuilds the list from
 * those cached flags. A filter without variables is evaluated once for all records, and with no
 * filter the owner view's records are copied. Notifications that arrive during an update only set
 * FNeedRebuild or buffer the change in FModifyBuffer, so the list is rebuilt afterwards.
 */
using Braletor.Common;
using System;
using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPDynamicView : TGSPView
    {
        /// <summary>
        /// Maps each table record to its trigger. It is null when the current filter has no parser
        /// or no variables.
        /// </summary>
        private TGSPViewFilterTriggers FFilterTriggers;

        /// <summary>
        /// Set while triggers are being built. A trigger whose value flips then only updates its
        /// flag, instead of marking a rebuild or queuing an extraction.
        /// </summary>
        private bool FInFilter;

        public virtual TGSPViewFilterTriggers FilterTriggers
        {
            get
            {
                return FFilterTriggers;
            }
        }

        internal virtual bool InFilter
        {
            get
            {
                return FInFilter;
            }
            set
            {
                FInFilter = value;
            }
        }

        public virtual void BuildFilterTriggers()
        {
            // The old triggers belong to the previous parser, so they are released before any new
            // ones are made.
            if (FFilterTriggers != null)
            {
                FFilterTriggers.Dispose();
                FFilterTriggers = null;
            }
            if (FFilterParser != null && FFilterParser.VarCount > 0)
            {
                // A trigger is created for every record of FTable, not only for the owner view's
                // records. DoFilter later looks up each table record here.
                FFilterTriggers = new TGSPViewFilterTriggers();
                FInFilter = true;
                try
                {
                    Context.BeginLockObservers();
                    // Marks the list stale. DoSetFilter skips DoFilter when triggers exist, so
                    // this flag is what leads to the rebuild.
                    FNeedRebuild = true;
                    // The trigger constructor asserts that the context update count is above zero,
                    // so this call must come before any trigger is created.
                    Context.BeginUpdate();
                    for (var I = 0; I < FTable.RecordCount; I++)
                    {
                        var ARecord = FTable[I];
                        var trigger = new TGSPViewFilterTrigger(this, ARecord);
                        FFilterTriggers.Add(ARecord, trigger);
                    }
                }
                finally
                {
                    Context.EndUpdate();
                    Context.EndLockObservers();
                    // Reset in finally so that a failing trigger does not leave later value
                    // changes suppressed.
                    FInFilter = false;
                }
            }
        }

        public TGSPDynamicView(IGSPView AOwnerView, string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
            : base(AOwnerView, AFilter, AOnFilterRecord)
        {
            // The provider center's update count is cleared while the filter is set up, and the
            // returned value is passed back in finally. For example, a count of 2 is cleared, the
            // filter is built, and 2 is restored even if building fails.
            var updateCount = Context.ProviderCenter.ClearUpdateCount();
            try
            {
                Filter = AFilter;
                if (FNeedRebuild)
                {
                    // Building triggers only sets FNeedRebuild, so the first list is filled here.
                    DoFilter();
                    FNeedRebuild = false;
                }
            }
            finally
            {
                Context.ProviderCenter.ResetUpdateCount(updateCount);
            }
        }

        /// <summary>
        /// Used by the wrapper subclass, which forwards its members to a separate view built with
        /// the full constructor.
        /// </summary>
        protected TGSPDynamicView() { }

        public override void Dispose()
        {
            if (FFilterTriggers != null)
            {
                FFilterTriggers.Dispose();
                FFilterTriggers = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Kept as the base hash so that a wrapper, which returns this value from its own
        /// GetHashCode, hashes the same as the view it holds.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A wrapper is compared through the view it wraps, so the comparison is made against
            // that inner view.
            if (obj is TGSPDynamicViewWrapper)
            {
                return this.Equals((obj as TGSPDynamicViewWrapper).WrappedObj);
            }
            return base.Equals(obj);
        }

        protected override TGSPConditionParser DoCreateFilterParser(string AExpression, TGSPTable ATable)
        {
            var RESULT = BRITETIXModelUtils.CreateFilterParser(ATable, AExpression, false, false);
            return RESULT;
        }

        protected override void DoSetFilter(string AValue)
        {
            // The triggers read the new parser, so it is created first.
            CreateFilterParser(AValue);
            BuildFilterTriggers();
            // No triggers means the filter is empty or has no variables, so the list can be filled
            // now. With triggers, the rebuild is left to FNeedRebuild.
            if (FFilterTriggers == null)
            {
                OnBeginUpdate();
                try
                {
                    DoFilter();
                }
                finally
                {
                    OnEndUpdate();
                }
            }
        }

        protected override void DoFilter()
        {
            // Cached sort field schemas are dropped because the list is refilled in the order of
            // its source.
            FSortFieldSchemas = null;
            FRecords.Clear();
            if (!FFiltered || FFilterParser == null)
            {
                for (var I = 0; I < FOwnerView.RecordCount; I++)
                {
                    DoAddRecord(ModelIntf2Obj.ImplObjOf(FOwnerView[I]));
                }
            }
            else
            {
                TGSPViewFilterTrigger trigger;
                // A filter with no variables gives the same result for every record, so it is
                // evaluated once. A true result keeps every owner-view record, while false, null
                // or invalid leaves the list empty.
                if (FFilterParser != null && FFilterParser.VarCount == 0)
                {
                    FFilterParser.Evaluate(null);
                    var resultData = FFilterParser.ResultData;
                    if (!(resultData.IsInvalid || resultData.IsNull || resultData.AsBoolean == false))
                    {
                        for (var I = 0; I < FOwnerView.RecordCount; I++)
                        {
                            DoAddRecord(ModelIntf2Obj.ImplObjOf(FOwnerView[I]));
                        }
                    }
                }
                else
                {
                    // This path walks FTable rather than FOwnerView and keeps records whose
                    // trigger flag is true. It relies on BuildFilterTriggers having made a trigger
                    // for each table record.
                    for (var I = 0; I < FTable.RecordCount; I++)
                    {
                        var tableRecord = FTable[I];
                        trigger = FFilterTriggers[tableRecord] as TGSPViewFilterTrigger;
                        BRITETIXDebug.Assert(trigger != null, "");
                        if (trigger.FValue)
                        {
                            DoAddRecord(tableRecord);
                        }
                    }
                }
            }
            // The hash maps each record to its position. For example, the list [a, b, c] gives
            // a→0, b→1 and c→2. It is rebuilt whole after every refill.
            FRecordsHash = new BraletorHashtable();
            for (var I = 0; I < FRecords.Count; I++)
            {
                FRecordsHash.Add(FRecords[I], I);
            }
            NotifyRebuild();
        }

        protected override void DoFreeFilterParser()
        {
            // The triggers read the parser, so they are released before the base frees it.
            if (FFilterTriggers != null)
            {
                FFilterTriggers.Dispose();
                FFilterTriggers = null;
            }
            base.DoFreeFilterParser();
        }

        public override int Insert(int AIndex, IGSPRecord ARecord)
        {
            CheckReadonly();
            // Accepted positions run from -1 to RecordCount. Both -1 and RecordCount append to the
            // table.
            if (AIndex < -1 || AIndex > RecordCount)
            {
                BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
            }
            OnBeginUpdate();
            TGSPRecord AObj;
            try
            {
                if (AIndex == -1 || AIndex == RecordCount)
                {
                    FTable.Insert(-1, ARecord);
                }
                else
                {
                    // Any other position inserts into the table at the table position of the view
                    // record now at AIndex. For example, if view index 2 shows table record number
                    // 7, the table insert is at 7.
                    FTable.Insert(this[AIndex].RecNo, ARecord);
                }
                AObj = ModelIntf2Obj.ImplObjOf(ARecord);
                // Queues the insert, so the view applies it when the update ends rather than at
                // once.
                FModifyBuffer.Add(AObj, TGSPModifyViewKind.mvkInsertRecord);
            }
            finally
            {
                OnEndUpdate();
            }
            // The position is looked up after OnEndUpdate, so it reflects the view as it stands
            // then.
            var RESULT = IndexOf(AObj);
            return RESULT;
        }

        public override void Move(int AFromIndex, int AToIndex)
        {
            CheckReadonly();
            if (AFromIndex == AToIndex)
            {
                return;
            }
            if (AFromIndex < 0 || AFromIndex >= RecordCount)
            {
                BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
            }
            if (AToIndex < 0 || AToIndex >= RecordCount)
            {
                BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
            }
            // View indices are turned into table record numbers and the move is done in the table.
            // For example, moving view index 0 (record number 2) to view index 3 (record number 9)
            // calls FTable.Move(2, 9).
            var fromRec = this[AFromIndex].RecNo;
            var toRec = this[AToIndex].RecNo;
            FTable.Move(fromRec, toRec);
        }

        public override void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord)
        {
            base.OnDeleteRecord(AView, ARecord);
            // The deleted record's trigger is dropped so that the map holds only records still
            // present.
            if (FFilterTriggers != null)
            {
                var ARecWrapper = ModelIntf2Obj.ImplObjOf(ARecord);
                if (FFilterTriggers.ContainsKey(ARecWrapper))
                {
                    FFilterTriggers.Remove(ARecWrapper);
                }
            }
        }

        public override void OnInsertRecord(IGSPView AView, int AIndex)
        {
            // Expected only inside an update. The list is marked stale here rather than changed.
            BRITETIXDebug.Assert(FUpdateCount > 0, "");
            FNeedRebuild = true;
            var record = ModelIntf2Obj.ImplObjOf(AView[AIndex]);
            // A trigger is added only when triggers are in use and this record has none, so a
            // repeated notice keeps the existing trigger.
            if (FFilterTriggers != null && !FFilterTriggers.ContainsKey(record))
            {
                // The trigger constructor asserts an open context update, so BeginUpdate comes
                // first.
                Context.BeginUpdate();
                try
                {
                    var trigger = new TGSPViewFilterTrigger(this, record);
                    FFilterTriggers.Add(record, trigger);
                }
                catch
                {
                    BRITETIXDebug.Assert(false, "");
                }
                finally
                {
                    // EndUpdate runs even if the trigger constructor throws, so the update count
                    // is restored.
                    Context.EndUpdate();
                }
            }
        }

        public override void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
            BRITETIXDebug.Assert(FUpdateCount > 0, "");
            FNeedRebuild = true;
        }

        public override void OnRebuild(IGSPView AView)
        {
            BRITETIXDebug.Assert(FUpdateCount > 0, "");
            FNeedRebuild = true;
        }

        public override void OnUpdateField(IGSPView AView, IGSPField AField)
        {
            // Outside an update, the change goes straight to the base handler. Inside one, it is
            // buffered as an update-field entry.
            if (FUpdateCount == 0)
            {
                base.OnUpdateField(AView, AField);
            }
            else
            {
                FModifyBuffer.Add(ModelIntf2Obj.ImplObjOf(AField), TGSPModifyViewKind.mvkUpdateField);
            }
        }
    }
}
