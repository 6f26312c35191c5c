/*
 * Builds a view whose record list is computed from an owner table or view and held in its own
 * list, together with a hash that maps each record to its position. The constructor parses and
 * sets the filter, then runs DoFilter if a rebuild is flagged. DoFilter chooses one of four paths:
 * copy all records, match each record, take the table's optimal list, or intersect that list with
 * the owner view. It then rebuilds the position hash. Insert writes to both the underlying table
 * and FRecords, and Insert and Move renumber the affected hash entries before notifying observers.
 */
using System;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 静态视图类，视图记录集不随主表记录集的变化而动态变化。
    /// 具体使用请参考相关案例。
    /// </summary>
    public class TGSPStaticView : TGSPView
    {
        public TGSPStaticView(IGSPView AOwnerView, string AFilter, BRITETIXFilterRecordEvent AOnFilterRecord)
            : base(AOwnerView, AFilter, AOnFilterRecord)
        {
            // A parser is built here only when the filter is non-blank after trimming; the stored
            // FFilter is the trimmed text.
            if (!String.IsNullOrEmpty(AFilter.Trim()))
                FFilterParser = DoCreateFilterParser(AFilter, FTable);
            FFilter = AFilter.Trim();
            
            // A missing parser counts as simple. For a non-simple parser, the provider center's
            // update count is cleared during the first filtering and restored in finally, even if
            // filtering throws.
            FIsSimpleParser = (FFilterParser == null || BRITETIXModelUtils.IsSimpleParser(FFilterParser));
            int oldCount = 0;
            if (!FIsSimpleParser)
                oldCount = Context.ProviderCenter.ClearUpdateCount();
            try
            {
                DoSetFilter(AFilter);
                // Filtering runs here only if FNeedRebuild is set once DoSetFilter returns, and
                // the flag is cleared afterwards.
                if (FNeedRebuild)
                {
                    DoFilter();
                    FNeedRebuild = false;
                }
            }
            finally
            {
                if (!FIsSimpleParser)
                    Context.ProviderCenter.ResetUpdateCount(oldCount);
            }
        }

        protected TGSPStaticView()
        {
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A TGSPStaticViewWrapper compares equal to the view it wraps by recursing on its
        /// WrappedObj, while GetHashCode stays the base one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TGSPStaticViewWrapper)
                return Equals(((TGSPStaticViewWrapper)obj).WrappedObj);
            else
                return base.Equals(obj);
        }
        protected override TGSPConditionParser DoCreateFilterParser(string AExpression, TGSPTable ATable)
        {
            return BRITETIXModelUtils.CreateFilterParser(ATable, AExpression, true, true);
        }

        /// <summary>
        /// Copies every owner record in owner order, straight into FRecords without going through
        /// DoAddRecord: from FTable when the owner is the table, otherwise by index from the owner
        /// view.
        /// </summary>
        private void DoFilter_Filter_All()
        {
            if (OwnerViewIsTable())
                for (int i = 0; i < FTable.RecordCount; i++)
                    FRecords.Add(FTable[i]);
            else
            {
                TGSPView lView = GetImplObject(FOwnerView);
                for (int i = 0; i < lView.RecordCount; i++)
                    FRecords.Add(lView[i]);
            }
        }

        private TGSPView GetImplObject(IGSPView iBRITETIXView)
        {
            return iBRITETIXView as TGSPView;
        }

        /// <summary>
        /// The record is added when there is no parser or when the parser matches it. An exception
        /// thrown by Match is treated as a match, so the record is kept.
        /// </summary>
        private void DoFilter_Filter_Normal_DoFilterRecord(TGSPRecord ARecord, TGSPRefProviders oRefProviders)
        {
            bool lFiltered;
            if (FFilterParser != null)
            {
                try
                {
                    lFiltered = ARecord.Match(FFilterParser, oRefProviders);
                }
                catch
                {
                    lFiltered = true;
                }
                if (!lFiltered)
                    return;
            }
            DoAddRecord(ARecord);
        }

        private void DoFilter_Filter_Normal()
        {
            // One TGSPRefProviders instance is shared by every record in a pass and disposed when
            // the pass ends.
            using (TGSPRefProviders lRefProviders = new TGSPRefProviders())
            {
                if (OwnerViewIsTable())
                {
                    for (int i = 0; i < FTable.RecordCount; i++)
                    {
                        TGSPRecord record = FTable[i] as TGSPRecord;
                        DoFilter_Filter_Normal_DoFilterRecord(record, lRefProviders);
                    }
                }
                else
                {
                    foreach (TGSPRecord record in GetImplObject(FOwnerView).Records)
                        DoFilter_Filter_Normal_DoFilterRecord(record, lRefProviders);
                }
            }
        }

        /// <summary>
        /// The table builds the list of matching records from the optimal parser, and the records
        /// are added in the order that list returns them.
        /// </summary>
        private void DoFilter_Filter_TableOptimal(TGSPConditionParser AParser)
        {
            TGSPRecordList lTableRecordList = FTable.CreateRecordObjectList(AParser, false, true);

            for (int i = 0; i < lTableRecordList.Count; i++)
                DoAddRecord(lTableRecordList[i]);
        }

        /// <summary>
        /// The table's matching records go into a hash, then the owner view is walked in its own
        /// order and a record is kept only if it is in that hash. Example: view [C, A, B] with the
        /// parser matching A and C gives [C, A].
        /// </summary>
        private void DoFilter_Filter_ViewOptimal(TGSPConditionParser AParser)
        {
            TGSPView lViewObject = GetImplObject(FOwnerView);
            TGSPRecordList lJoinRecordList = FTable.CreateRecordObjectList(AParser, false, false);
            BraletorHashtable lJoinRecordsHash = new BraletorHashtable();
            for (int i = 0; i < lJoinRecordList.Count; i++)
                lJoinRecordsHash.Add(lJoinRecordList[i], i);

            foreach (TGSPRecord record in lViewObject.Records)
                if (lJoinRecordsHash.ContainsKey(record))
                    DoAddRecord(record);
        }

        /// <summary>
        /// 执行过滤条件，此方法会清空视图对象的所有记录，然后重新筛选所有符合条件的记录。
        /// </summary>
        protected override void DoFilter()
        {
            FRecords.Clear();
            // All records are copied when no filter is in effect, or when neither a parser nor any
            // filter-record event exists. Otherwise an optimal parser picks the table or view fast
            // path, and without one each record is tested in turn.
            if (!FFiltered || (FFilterParser == null && FFilterRecordEventList.Count == 0))
                DoFilter_Filter_All();
            else
            {
                TGSPConditionParser lTableExpressionParser = FFilterParser == null ? null : FFilterParser.OptimalParser;
                if (lTableExpressionParser == null)
                    DoFilter_Filter_Normal();
                else if (OwnerViewIsTable())
                    DoFilter_Filter_TableOptimal(lTableExpressionParser);
                else
                    DoFilter_Filter_ViewOptimal(lTableExpressionParser);
            }
            FSortFieldSchemas = null;
            
            FRecordsHash = null;
            // The hash is rebuilt from scratch after every filter so that a record maps to its
            // index in FRecords; Insert and Move then keep it in step.
            FRecordsHash = new BraletorHashtable();
            for (int i = 0; i < FRecords.Count; i++)
                FRecordsHash.Add(FRecords[i], i);
            
            NotifyRebuild();
        }

        /// <summary>
        /// 设置视图对象的过滤条件，具体使用方法请参考相关示例。
        /// </summary>
        protected override void DoSetFilter(string AValue)
        {
            CreateFilterParser(AValue);
            OnFilter();
        }

        /// <summary>
        /// 在指定位置插入一条纪录，返回实际插入位置，如果AIndex为-1或视图对象的RecordCount，则追加一条纪录。
        /// </summary>
        public override int Insert(int AIndex, IGSPRecord ARecord)
        {
            CheckReadonly();
            // Valid indexes run from -1 to RecordCount inclusive, and both ends mean append.
            if (AIndex < -1 || AIndex > RecordCount)
                BRITETIXException.BRITETIXViewError("下标访问越界", this, 50);
            // For a middle position, the record is inserted into the table at the RecNo of the
            // view record now at AIndex.
            if (AIndex == -1 || AIndex == RecordCount)
                FTable.Insert(-1, ARecord);
            else
                FTable.Insert(this[AIndex].RecNo, ARecord);
            int result, i;
            TGSPRecord lRecord = ModelIntf2Obj.ImplObjOf(ARecord);
            if (AIndex == -1 || AIndex == RecordCount)
            {
                FRecords.Add(lRecord);
                // After an append, IndexOf returns the last position: appending to three records
                // gives 3.
                result = FRecords.IndexOf(lRecord);
            }
            else
            {
                result = AIndex;
                FRecords.Insert(AIndex, lRecord);
            }

            FRecordsHash.Add(lRecord, result);
            // Each record after the inserted one shifts up by one, so its hash index is rewritten.
            // Inserting X at 1 in [A, B, C] gives [A, X, B, C], with B at 2 and C at 3.
            for (i = result + 1; i < FRecords.Count; i++)
                FRecordsHash[FRecords[i]] = i;
            
            NotifyInsertRecord(result);
            return result;
        }

        protected virtual void NotifyInsertRecord(int result)
        {
            if (FObservers != null)
                FObservers.NotifyInsertRecord(this, result);
        }

        /// <summary>
        /// 将位于AFromIndex的纪录移动到AToIndex。
        /// </summary>
        public override void Move(int AFromIndex, int AToIndex)
        {
            base.Move(AFromIndex, AToIndex);
            // Hash entries for every record between the two positions are renumbered so
            // FRecordsHash agrees with FRecords after the move.
            FRecords.Move(AFromIndex, AToIndex);
            // Moving from 3 to 1 in [A, B, C, D] gives [A, D, B, C], so positions 1 to 3 are
            // renumbered.
            for (int i = Math.Min(AFromIndex, AToIndex); i <= Math.Max(AFromIndex, AToIndex); i++)
                FRecordsHash[FRecords[i]] = i;
            NotifyMoveRecord(AFromIndex, AToIndex);
        }

        /// <summary>
        /// Observers receive the wrapper when one is set, otherwise the view itself, whereas
        /// NotifyInsertRecord always passes this.
        /// </summary>
        protected void NotifyMoveRecord(int AFromIndex, int AToIndex)
        {
            if (FObservers != null)
                if (Wrapper != null)
                    FObservers.NotifyMoveRecord(Wrapper, AFromIndex, AToIndex);
                else
                    FObservers.NotifyMoveRecord(this, AFromIndex, AToIndex);
        }
    }
}
