/*
 * Keeps a graph of provider vertices (fields, view filter triggers, constraint rules and
 * expression evaluators) and recomputes the providers that depend on changed ones. Changes are
 * queued into the graph's refresh buffer through NotifyUpdateField. Graph edits call DoRefresh at
 * once when no update batch is open; otherwise the work waits until the outermost EndUpdate.
 * DoRefresh widens the pending set through the calc-field schema graph, topologically sorts the
 * buffer and refreshes each provider. It then notifies tables, buffered evaluators and table
 * observers, in that order. The Begin/End counters (update, refresh-buffer lock, remove-provider
 * lock) are plain integers, so every Begin must be matched by exactly one End.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Graph;
using System.Collections;
using Braletor.Common;
using Braletor.GEP.Core;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    public class TGSPProviderCenter : IGSPProviderCenter
    {
        /// <summary>
        /// Context consulted for load and clear-update modes, the command center, and the rule and
        /// evaluator buffers that DoRefresh fills and drains.
        /// </summary>
        private TGSPContext FContext;
        private TGSPProviderGraph FGraph; // 记录所有提供者节点的关系图
        /// <summary>
        /// Nesting depth of BeginUpdate; graph edits refresh immediately only while it is zero.
        /// </summary>
        private int FUpdateCount;         // 当其值大于零时不自动刷新

        /// <summary>
        /// Raised by DoClearCalcFieldHandledStatus around its loop and exposed through
        /// LockOnRemoveProvider; this class never branches on it itself.
        /// </summary>
        private int FLockOnRemoveProviderCount;

        /// <summary>
        /// Raised by DoBuildAffectCalcFields for the length of its expansion, so any
        /// NotifyUpdateField during that walk queues nothing.
        /// </summary>
        private int FLockRefreshBufferCount;      // 当其值大于零时不再向刷新缓冲区加入节点
        /// <summary>
        /// Reset at the start of each DoRefresh and incremented only when
        /// DoRefresh_DoRefreshProvider actually refreshes a provider.
        /// </summary>
        private int FRefreshProviderCount;        // 记录当前DoRefresh刷新的提供者数目
        private TGSPRemoveProviderEvent FOnRemoveProvider;     // 移除提供者节点时的事件
        /// <summary>
        /// DoRefresh swaps this list for an empty one before refreshing, so fields recorded during
        /// that pass are kept for the next pass.
        /// </summary>
        private TGSPFieldObjectList FAfterUpdateFields;    // 记录同TGSPTable.AfterUpdate事件的记录内容变化相关的字段节点
        /// <summary>
        /// Read and then cleared by DoRefresh_DoHandleCalcFieldsGraph, so its entries feed only one
        /// refresh pass.
        /// </summary>
        private TGSPFieldObjectList FAffectCalcFields;     // 记录同当前事务里哪些“含CALC或GBEEXPR（^ABC^ = DEF）表达式的字段”
        internal TGSPCalcFieldSchemaGraph FCalcFieldSchemaGraph;   // 记录含CALC或GBEEXPR表达式的字段架构之间相互引用的图
        /// <summary>
        /// Reentrancy guard set for the body of DoRefresh and cleared in its finally block, before
        /// any notification is sent.
        /// </summary>
        private bool FInDoRefresh;

        public int UpdateCount
        {
            get { return FUpdateCount; }
        }

        public TGSPRemoveProviderEvent OnRemoveProvider
        {
            get
            {
                return FOnRemoveProvider;
            }
            set
            {
                FOnRemoveProvider = value;
            }
        }
        public TGSPFieldObjectList AfterUpdateFields
        {
            get { return FAfterUpdateFields; }
        }
        public TGSPProviderGraph Graph
        {
            get { return FGraph; }
        }

        public TGSPCalcFieldSchemaGraph CalcFieldSchemaGraph
        {
            get { return FCalcFieldSchemaGraph; }
        }

        public TGSPFieldObjectList AffectCalcFields
        {
            get { return FAffectCalcFields; }
        }

        public int RefreshProviderCount
        {
            get { return FRefreshProviderCount; }
        }

        public int LockRefreshBufferCount
        {
            get { return FLockRefreshBufferCount; }
        }

        private Object RefreshLock = new object();

        /// <summary>
        /// The graph is built with a back-reference to this center; all counters start at zero, so
        /// the first graph edit refreshes at once.
        /// </summary>
        public TGSPProviderCenter(TGSPContext AContext)
        {
            FContext = AContext;
            FGraph = new TGSPProviderGraph(this);
            FUpdateCount = 0;
            FLockOnRemoveProviderCount = 0;
            FLockRefreshBufferCount = 0;
            FRefreshProviderCount = 0;
            FAfterUpdateFields = new TGSPFieldObjectList();
            FAffectCalcFields = new TGSPFieldObjectList();
            FCalcFieldSchemaGraph = new TGSPCalcFieldSchemaGraph();
        }

        /// <summary>
        /// Outside an update batch the new vertex is refreshed immediately; inside one it waits for
        /// EndUpdate.
        /// </summary>
        public void AddProvider(TGSPCustomProvider AProvider)
        {
            FGraph.AddVertice(AProvider);
            if (FUpdateCount == 0)
                DoRefresh();
        }

        /// <summary>
        /// Adds an edge between the two providers' vertices and, when no batch is open, flushes
        /// whatever is pending in the refresh buffer.
        /// </summary>
        public void AddRelation(TGSPCustomProvider AFromProvider, TGSPCustomProvider AToProvider)
        {
            FGraph.AddEdge(AFromProvider, AToProvider);
            if (FUpdateCount == 0)
                DoRefresh();
        }

        /// <summary>
        /// Creates a vertex for either provider that is missing and places the from-vertex in the
        /// to-vertex's reference list at ARefIndex; no refresh is triggered.
        /// </summary>
        public void InsertFieldRef(TGSPCustomProvider AFromProvider, TGSPCustomProvider AToProvider, int ARefIndex)
        {
            TGSPProviderVertice LFromVertice = FGraph.Find(AFromProvider);
            if (LFromVertice == null)
                LFromVertice = FGraph.AddVertice(AFromProvider);
            TGSPProviderVertice LToVertice = FGraph.Find(AToProvider);
            if (LToVertice == null)
                LToVertice = FGraph.AddVertice(AToProvider);
            LToVertice.InsertRef(LFromVertice, ARefIndex);
        }

        /// <summary>
        /// Expects AProvider to have a vertex and ARefIndex to be a valid slot, because neither
        /// lookup is checked. After the reference is dropped, either vertex left with no links is
        /// removed straight from the hashtable, without running DoRefresh.
        /// </summary>
        public void DeleteFieldRef(TGSPCustomProvider AProvider, int ARefIndex)
        {
            TGSPProviderVertice LVertice = FGraph.Find(AProvider);
            TGSPProviderVertice LRefVertice = LVertice.RefVertices[ARefIndex] as TGSPProviderVertice;
            TGSPCustomProvider LRefProvider = LRefVertice.Provider;
            TGSPCustomProvider LProvider = LVertice.Provider;
            LVertice.DeleteRefVertice(ARefIndex);
            if (LRefVertice.IsAlone())
                FGraph.HashTable.Remove(LRefVertice);
            if (LVertice.IsAlone())
                FGraph.HashTable.Remove(LVertice);
        }

        public Boolean IsAlone(TGSPCustomProvider AProvider)
        {
            Boolean LResult = FGraph.IsAlone(AProvider);
            return LResult;
        }

        /// <summary>
        /// Delegates the removal to the graph; unlike RemoveVertice, this never triggers a refresh.
        /// </summary>
        public void BatchRemoveProviders(TGSPProviderVerticeObjectList AVerticeList)
        {
            FGraph.BatchRemoveVertices(AVerticeList);
        }

        /// <summary>
        /// Opens or nests an update batch; close it with EndUpdate to refresh or with CancelUpdate
        /// to discard.
        /// </summary>
        public void BeginUpdate()
        {
            FUpdateCount++;
        }

        /// <summary>
        /// When the outermost batch is cancelled, pending buffer entries and after-update fields
        /// are thrown away instead of being refreshed; FAffectCalcFields is left as it is.
        /// </summary>
        public void CancelUpdate()
        {
            FUpdateCount--;
            if (FUpdateCount == 0)
            {
                ClearUpdateInfo();
            }
        }

        /// <summary>
        /// Clears the refresh buffer and the after-update field list only; the affect-calc list and
        /// the calc-field schema graph are left untouched.
        /// </summary>
        private void ClearUpdateInfo()
        {
            FGraph.RefreshBuffer.Clear();
            FAfterUpdateFields.Clear();
        }

        /// <summary>
        /// Removes the vertex only when the graph judges that it needs removal; no refresh follows.
        /// </summary>
        public void CheckVertice(TGSPProviderVertice AVertice)
        {
            if (FGraph.DoCheckNeedRemove(AVertice))
                FGraph.RemoveVertice(AVertice);
        }

        /// <summary>
        /// Empties the graph and the pending update lists in one step, without refreshing.
        /// </summary>
        public void Clear()
        {
            FGraph.Clear();
            ClearUpdateInfo();
        }

        /// <summary>
        /// The looked-up vertex is passed on as found, even when the provider has none.
        /// </summary>
        public void ClearRefVertices(TGSPCustomProvider AProvider)
        {
            TGSPProviderVertice LVertice = FGraph.Find(AProvider);
            FGraph.ClearRefVertices(LVertice);
            if (FUpdateCount == 0)
                DoRefresh();
        }

        /// <summary>
        /// 移除字段表达式或说是含CALC的表达式们的相关关系
        /// </summary>
        public void ClearFieldRelations()
        {
            // Runs in two passes. The first drops field-to-field references from field vertices
            // whose schema has a parser and whose kind is not fkExpr. The second removes field
            // vertices that those deletions left without links.
            TGSPCustomVertice LVertice;
            TGSPProviderVerticeObjectList LDeletedList;
            foreach (object LObj in FGraph.HashTable.Values)
            {
                LVertice = LObj as TGSPCustomVertice;
                TGSPCustomProvider LProvider = (LVertice as TGSPProviderVertice).Provider;
                if (LProvider != null && LProvider.ProviderType == TGSPProviderType.ptField &&
                    ((TGSPField)LProvider).TFieldSchema.Parser != null &&
                    ((TGSPField)LProvider).FieldKind != TGSPFieldKind.fkExpr)
                {
                    // Walks the references backwards so that deleting slot j does not shift the
                    // slots still to be visited.
                    for (int j = LVertice.RefVerticeCount - 1; j >= 0; j--)
                    {
                        TGSPCustomVertice LRefVertice = LVertice.RefVertices[j];
                        if (LRefVertice != null)
                        {
                            TGSPCustomProvider LRefProvider = (LRefVertice as TGSPProviderVertice).Provider;
                            if (LRefProvider != null)
                            {
                                if (LRefProvider.ProviderType == TGSPProviderType.ptField)
                                {
                                    LVertice.DeleteRefVertice(j);
                                }
                            }
                        }
                    }
                }
            }

            // Field vertices are gathered into a separate list first, because removing from the
            // hashtable while enumerating its Values would break the enumeration.
            LDeletedList = new TGSPProviderVerticeObjectList();
            foreach (TGSPCustomVertice LAloneVertice in FGraph.HashTable.Values)
            {
                TGSPProviderVertice LTmpProvider = LAloneVertice as TGSPProviderVertice;
                TGSPCustomProvider LProvider = LTmpProvider.Provider;
                if (LProvider != null)
                {
                    if (LProvider.ProviderType == TGSPProviderType.ptField)
                        LDeletedList.Add(LAloneVertice);
                }
            }
            // Only vertices that are isolated at this point are removed; field vertices that still
            // have links stay in the graph.
            for (int i = LDeletedList.Count - 1; i >= 0; i--)
            {
                if (LDeletedList[i].IsAlone())
                    FGraph.HashTable.Remove(LDeletedList[i]);
            }
        }

        /// <summary>
        /// Returns true only when the provider was really refreshed, and counts it in
        /// FRefreshProviderCount. Fields are skipped when the context ignores calc refresh, when
        /// they have no owner record or RecNo is -1, or when they have no parser or no parser
        /// variables. Constraint rules are skipped while a command mode is active and are put into
        /// RuleBuffer during clear-update. Evaluators are buffered for a later notification but are
        /// still refreshed here.
        /// </summary>
        private Boolean DoRefresh_DoRefreshProvider(TGSPCustomProvider AProvider)
        {
            System.IO.Stream LMemento = null;
            Boolean LResult = false;
            if (AProvider == null)
                return LResult;
            TGSPContext LContext = FContext;
            if (LContext.IgnoreRefreshCalcField && AProvider.ProviderType == TGSPProviderType.ptField)
                return LResult;
            if (AProvider.ProviderType == TGSPProviderType.ptField)
            {
                TGSPField LField = (TGSPField)AProvider;
                if (LField.Owner == null || LField.Owner.RecNo == -1)
                    return LResult;

                TGSPParser LParser = LField.Parser;
                if (LParser == null || LParser.VarCount == 0)
                    return LResult;
            }
            else if (AProvider.ProviderType == TGSPProviderType.ptViewFilterTrigger)
            {
                TGSPTable LTable = ((TGSPViewFilterTrigger)AProvider).View.Table;
                // A view filter trigger first notifies the lock observer of its view's table
                // before its value is refreshed.
                LTable.Context.NotifyLockObserver(LTable);
            }
            else if (AProvider.ProviderType == TGSPProviderType.ptConstraintRule)
            {
                if (LContext.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone)
                    return LResult;
                if (LContext.InClearUpdate())
                {
                    LContext.RuleBuffer.Add(AProvider);
                    return LResult;
                }
            }
            else if (AProvider.ProviderType == TGSPProviderType.ptExprEvaluator)
            {
                // 记录Evaluator，刷新结束后统一通知其值已变化
                LContext.EvaluatorBuffer.Add(AProvider);
            }
            if (AProvider.ProviderType != TGSPProviderType.ptField)
                AProvider.RefreshValue();
            else
            {
                TGSPField LField = (TGSPField)AProvider;
                LMemento = null;
                try
                {

                    // A memento is taken only when the database and the table schema both allow
                    // commands and the calc or null-expr schema allows its result to be applied.
                    // It is created before RefreshValue and handed to AddCommand afterwards.
                    if (LField.Table.Database != null && LField.Table.Database.CommandEnable() &&
                        LField.Table.TableSchema.CommandEnable)
                    {
                        if (LField.FieldKind == TGSPFieldKind.fkCalc && ((TGSPCalcFieldSchema)LField.FieldSchema).CalcResultApplyUpdateEnabled ||
                            LField.FieldKind == TGSPFieldKind.fkNullExprData && ((TGSPNullExprDataFieldSchema)LField.FieldSchema).CalcResultApplyUpdateEnabled)
                        {
                            LMemento = LField.CreateMemento();
                        }
                    }
                    AProvider.RefreshValue();
                    if (LMemento != null)
                    {
                        LField.AddCommand(LMemento);
                        LMemento.Dispose();
                        // Nulled after disposal so the finally block does not dispose it again; if
                        // RefreshValue or AddCommand throws, the finally block disposes it
                        // instead.
                        LMemento = null;
                    }
                }
                finally
                {
                    if (LMemento != null)
                        LMemento.Dispose();
                }
            }
            FRefreshProviderCount++;
            LResult = true;
            return LResult;
        }

        /// <summary>
        /// Builds the entry set for the calc-field expansion. It takes the FAffectCalcFields
        /// entries that still belong to a live record, plus fields reachable from the refresh
        /// buffer by a tsdRefBy topological sort whose schema appears in the calc-field schema
        /// graph. The refresh buffer is only read here; DoRefresh sorts and clears it later.
        /// </summary>
        private TGSPFieldObjectList DoRefresh_DoBuildEntryAffectCalcFields()
        {
            // 从缓冲区入口Buffer中引用到计算字段架构的字段都做为入口AffectCalcFields的入入口
            TGSPFieldObjectList LEntry = new TGSPFieldObjectList();
            for (int i = 0; i < FAffectCalcFields.Count; i++ )
            {
                TGSPField LField = FAffectCalcFields[i];
                if (LField.Owner != null && LField.Owner.RecNo != -1)
                    LEntry.Add(LField);
            }
            TGSPVerticeObjectList LOrderedNodes = new TGSPVerticeObjectList();
            FGraph.TopoSort(FGraph.RefreshBuffer.List, LOrderedNodes, TGSPTopoSortDirection.tsdRefBy);
            for (int i = 0; i < LOrderedNodes.Count; i++)
            {
                TGSPCustomProvider LProvider = (LOrderedNodes[i] as TGSPProviderVertice).Provider;
                if (LProvider != null && LProvider.ProviderType == TGSPProviderType.ptField)
                {
                    TGSPField LField = (TGSPField)LProvider;
                    if (LField.Owner != null && LField.Owner.RecNo != -1)
                    {
                        TGSPCustomVertice LSchemaVertice = FCalcFieldSchemaGraph.Find(LField.FieldSchema);
                        if (LSchemaVertice != null)
                            LEntry.Add(LField);
                    }
                }
            }
            return LEntry;
        }

        /// <summary>
        /// Returns the fields marked during the expansion so that DoRefresh can clear their handled
        /// status in its finally block. It also queues vertices of live FAffectCalcFields entries
        /// into the refresh buffer.
        /// </summary>
        private TGSPFieldObjectList DoRefresh_DoHandleCalcFieldsGraph()
        {
            int i;
            // 如果入口有含CALC或GBE.Expr的计算字段，构建它们对应的计算字段架构图CFSG，进而构建单条记录（表a）中
            // 哪些字段（都需要执行DoBuildAffectCalcFields里的入队列EntryList操作）需要计算响应更新范围——AffectCalcFields
            // 注意，调用DoBuildAffectCalcFields时，会改变AffectCalcFields的内容
            TGSPFieldObjectList LEntry = DoRefresh_DoBuildEntryAffectCalcFields();
            TGSPFieldObjectList AffectFields = TGSPProviderCenter.DoBuildAffectCalcFields(this, LEntry);
            // This loop runs after the expansion, so it queues the list as that call left it;
            // clearing it afterwards keeps those fields from being queued again on the next pass.
            for (i = 0; i < FAffectCalcFields.Count; i++)
            {
                TGSPField LField = FAffectCalcFields[i];
                if (LField.Owner != null && LField.Owner.RecNo != -1)
                {
                    TGSPProviderVertice LVertice = FindVertice(LField);
                    if (LVertice != null)
                    {
                        FGraph.RefreshBuffer.Add(LVertice);
                    }
                }
            }
            FAffectCalcFields.Clear();
            return AffectFields;
        }

        /// <summary>
        /// Example: refresh fields [A, B] and after-update fields [B, C, C] give [C, A, B].
        /// After-update fields come first, only if they have an owner and are not already present,
        /// and each appears once; the refresh fields are appended unfiltered. The hashtable values
        /// are never read, only its keys.
        /// </summary>
        private TGSPFieldObjectList DoRefresh_DoBuildAfterUpdateFields(TGSPFieldObjectList ARefreshValueFields, TGSPFieldObjectList AAfterUpdateFields)
        {
            // 合并刷新记录内容字段集合ARefreshValueFields和更新记录内容字段集合AAfterUpdateFields
            TGSPFieldObjectList LResult;
            LResult = new TGSPFieldObjectList();
            BraletorHashtable LHash = new BraletorHashtable();
            for (int i = 0; i < ARefreshValueFields.Count; i++ )
                LHash.Add(ARefreshValueFields[i], i);
            for (int i = 0; i < AAfterUpdateFields.Count; i++)
            {
                TGSPField LField = AAfterUpdateFields[i];
                if (LField.Owner != null && !LHash.ContainsKey(LField))
                {
                    LHash.Add(LField, i);
                    LResult.Add(LField);
                }
            }
            LResult.AppendFrom(ARefreshValueFields);
            return LResult;
        }

        /// <summary>
        /// Used on the failure path of DoRefresh so fkExpr fields do not keep the fdsExprModified
        /// flag after a refresh that threw.
        /// </summary>
        private void DoRefresh_ClearExprModifiedFlag(TGSPFieldObjectList AFields)
        {
            for (int i = 0; i < AFields.Count; i++)
            {
                TGSPField LField = AFields[i];
                if (LField.Owner != null && LField.FieldKind == TGSPFieldKind.fkExpr &&
                    BRITETIXHelper.DataStatusContains(LField.DataStatus, TGSPFieldDataStatus.fdsExprModified))
                    LField.ExcludeDataStatus(TGSPFieldDataStatus.fdsExprModified);
            }
        }

        /// <summary>
        /// Only fields with a live record are reported. An fkExpr field whose modified flag
        /// DoRefresh cleared in this pass gets an extra DoAfterUpdateField call with true, just
        /// before the usual call with false.
        /// </summary>
        private void DoRefresh_DoNotifyFieldUpdate(TGSPFieldObjectList AFields, Dictionary<IGSPField, int> AExprModifiedFields)
        {
            int i;
            for (i = 0; i < AFields.Count; i++)
            {
                TGSPField LField = AFields[i];
                if (LField.Owner != null && LField.Owner.RecNo != -1)
                {
                    if (LField.FieldKind == TGSPFieldKind.fkExpr && AExprModifiedFields != null && AExprModifiedFields.ContainsKey(LField))
                    {
                        LField.Owner.Table.DoAfterUpdateField(LField, true);
                    }
                    LField.Owner.Table.DoAfterUpdateField(LField, false);
                }
            }
        }

        /// <summary>
        /// For each live field whose table has observers, the context's lock observer is notified
        /// for the table before the observers receive the field update.
        /// </summary>
        public void DoRefresh_DoNotifyObserverFieldUpdate(TGSPFieldObjectList AFields)
        {
            int i;
            for (i = 0; i < AFields.Count; i++)
            {
                TGSPField LField = AFields[i];
                if (LField.Owner != null && LField.Owner.RecNo != -1)
                {
                    if (LField.Owner.Table.Observers != null)
                    {
                        LField.Owner.Table.Context.NotifyLockObserver(LField.Owner.Table);
                        LField.Owner.Table.Observers.NotifyUpdateField(LField.Owner.Table as TGSPTable, LField);
                    }
                }
            }
        }

        /// <summary>
        /// Each buffered entry is cast to TGSPExprProvider before being told its value was
        /// refreshed.
        /// </summary>
        public void DoRefresh_DoNotifyEvaluatorRefreshValue(TGSPProviderObjectList AEvaluators)
        {
            for (int i = 0; i < AEvaluators.Count; i++)
                ((TGSPExprProvider)AEvaluators[i]).NotifyRefreshValue();
        }

        private void DoRefresh()
        {
            TGSPFieldObjectList LRefreshValueFields, LAffectCalcFields, LAfterUpdateFields;
            TGSPVerticeObjectList LOrderedNodes;
            TGSPCustomProvider LVerticeProvider;
            TGSPField LField;

            Dictionary<IGSPField, int> LExprModifiedFields;
            TGSPProviderObjectList LEvaluators;
            int i;
            TGSPContext LContext = FContext;
            // Reset before the early return too, so RefreshProviderCount always describes the
            // latest call.
            FRefreshProviderCount = 0;
            // Nothing is queued, nothing was updated and no calc fields are pending, so there is
            // nothing to do.
            if (FGraph.RefreshBuffer.Count == 0 && FAfterUpdateFields.Count == 0 && FAffectCalcFields.Count == 0)
                return;
            TGSPFieldObjectList LAffectFields;
            // While loading to runtime the calc-field expansion is skipped; below, refreshed
            // fields are also not collected for notification.
            if (LContext.InLoadToRuntime)
                LAffectFields = null;
            else
                LAffectFields = DoRefresh_DoHandleCalcFieldsGraph();
            // Reentry is reported through BRITETIXError after the calc-field handling has already
            // run but before the guard is set.
            if (FInDoRefresh)
            {
                BRITETIXException.BRITETIXError("图DoRefresh重入", -1);
            }
            FInDoRefresh = true;
            LAffectCalcFields = null;
            LExprModifiedFields = null;
            LEvaluators = null;
            LRefreshValueFields = new TGSPFieldObjectList();
            // The pending after-update list is taken over and replaced by an empty one, so
            // notifications sent later in this call record into a fresh list.
            LAfterUpdateFields = FAfterUpdateFields;
            FAfterUpdateFields = new TGSPFieldObjectList();
            try
            {
                try
                {
                    if (FGraph.RefreshBuffer.Count > 0)
                    {
                        LOrderedNodes = new TGSPVerticeObjectList();
                        try
                        {
                            // Circular-reference errors from the sort are rethrown with readable
                            // text: table name, record ID and field name for a field, or the
                            // identity for a provider, keeping the key and Data. The finally block
                            // always empties the refresh buffer, even when the sort fails.
                            FGraph.TopoSort(FGraph.RefreshBuffer.List, LOrderedNodes, TGSPTopoSortDirection.tsdRefBy);
                        }
                        catch (EGSPGraphCircularRefError ex)
                        {
                            if (ex.CircularRefKey is IGSPField)
                            {
                                TGSPField LTmpField = (TGSPField)ex.CircularRefKey;
                                throw new EGSPGraphCircularRefError(string.Format("表[{0}]的ID={1}的记录的字段[{2}]循环引用",
                                                                                  LTmpField.Owner.Table.FullName,
                                                                                  LTmpField.Owner.ID, LTmpField.FieldName),
                                                                    ex.CircularRefKey, ex.Data);
                            }
                            else if (ex.CircularRefKey is TGSPProvider)
                            {
                                throw new EGSPGraphCircularRefError(string.Format("[{0}]循环引用", ((TGSPProvider)ex.CircularRefKey).Identity), ex.CircularRefKey, ex.Data);
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            FGraph.RefreshBuffer.Clear();
                        }

                        // The sorted list is visited from its last entry to its first. A field is
                        // collected for notification only when it was really refreshed and the
                        // context is not loading to runtime.
                        for (i = LOrderedNodes.Count - 1; i >= 0; i--)
                        {
                            LVerticeProvider = (LOrderedNodes[i] as TGSPProviderVertice).Provider;
                            //如果在ClearUpdate那么规则就不能刷新
                            if (DoRefresh_DoRefreshProvider(LVerticeProvider) && !LContext.InLoadToRuntime && LVerticeProvider.ProviderType == TGSPProviderType.ptField)
                                LRefreshValueFields.Add((TGSPField)LVerticeProvider);
                        }
                    }
                    // Rules deferred into RuleBuffer during clear-update are refreshed here only
                    // once clear-update is over.
                    if (!LContext.InClearUpdate())
                    {
                        LContext.RefreshRuleBuffer();
                    }
                }
                catch
                {
                    // Any failure in the refresh stage clears fdsExprModified on the taken-over
                    // after-update fields before the exception propagates; the merged list below
                    // is never built.
                    DoRefresh_ClearExprModifiedFlag(LAfterUpdateFields);
                    throw;
                }
                // Each fkExpr field in the merged list that still carries fdsExprModified has the
                // flag cleared and is recorded, so DoRefresh_DoNotifyFieldUpdate can send it the
                // extra notification.
                LAffectCalcFields = DoRefresh_DoBuildAfterUpdateFields(LRefreshValueFields, LAfterUpdateFields);
                for (i = 0; i < LAffectCalcFields.Count; i++)
                {
                    LField = LAffectCalcFields[i];
                    if (LField.FieldKind == TGSPFieldKind.fkExpr && BRITETIXHelper.DataStatusContains(LField.DataStatus, TGSPFieldDataStatus.fdsExprModified))
                    {
                        LField.ExcludeDataStatus(TGSPFieldDataStatus.fdsExprModified);
                        if (LExprModifiedFields == null)
                            LExprModifiedFields = new Dictionary<IGSPField, int>();
                        LExprModifiedFields.Add(LField, 0);
                    }
                }
            }
            finally
            {
                // Runs even on failure: the guard is cleared and the handled status set during the
                // calc-field expansion is undone.
                FInDoRefresh = false;
                if (LAffectFields != null && LAffectFields.Count != 0)
                {
                    DoClearCalcFieldHandledStatus(this, LAffectFields);
                }
            }
            // The evaluator buffer is swapped for an empty list before notifying, so evaluators
            // buffered by handlers wait for a later refresh.
            if (LContext.EvaluatorBuffer.Count > 0)
            {
                LEvaluators = LContext.EvaluatorBuffer;
                LContext.EvaluatorBuffer = new TGSPProviderObjectList();
            }
            // Notifications run after the guard is cleared, in this order: table after-update
            // events, then evaluators, then observers; a handler may therefore start a new
            // refresh.
            if (LAffectCalcFields != null)
            {
                DoRefresh_DoNotifyFieldUpdate(LAffectCalcFields, LExprModifiedFields);

            }
            if (LEvaluators != null)
            {
                DoRefresh_DoNotifyEvaluatorRefreshValue(LEvaluators);

            }

            if (LAffectCalcFields != null)
            {
                DoRefresh_DoNotifyObserverFieldUpdate(LAffectCalcFields);
            }
        }

        /// <summary>
        /// Only the call that brings the count to zero refreshes. If that refresh throws, the count
        /// goes back to one, so the caller is still inside a batch and can retry with EndUpdate or
        /// drop the work with CancelUpdate.
        /// </summary>
        public void EndUpdate()
        {
            FUpdateCount--;
            if (FUpdateCount == 0)
            {
                try
                {
                    DoRefresh();
                }
                catch
                {
                    FUpdateCount++;
                    throw;
                }
            }
        }

        public TGSPProviderVertice FindVertice(TGSPCustomProvider AProvider)
        {
            TGSPProviderVertice LResult = FGraph.Find(AProvider);
            return LResult;
        }

        public Boolean HasRelation(TGSPCustomProvider AProvider)
        {
            Boolean LResult = FGraph.HasEdge(AProvider);
            return LResult;
        }

        public void Merge(TGSPCustomVertice[] ASourceNodes)
        {
            // Merges the given vertices into this center's graph; no refresh is triggered.
            FGraph.Merge(ASourceNodes);
        }

        public void Merge(TGSPProviderCenter ASource)
        {
            // Merges another center's graph into this one, reading its private graph field
            // directly; no refresh is triggered.
            FGraph.Merge(ASource.FGraph);
        }

        /// <summary>
        /// Returns true only when the provider has a vertex and the buffer is not locked. The
        /// vertex is just queued; it is refreshed by the next DoRefresh, for example at the
        /// outermost EndUpdate.
        /// </summary>
        public Boolean NotifyUpdateField(TGSPCustomProvider AField)
        {
            Boolean LResult = false;
            if (FLockRefreshBufferCount > 0)
                return LResult;
            TGSPProviderVertice LVertice = FGraph.Find(AField);
            if (LVertice != null)
            {
                FGraph.RefreshBuffer.Add(LVertice);
                LResult = true;
            }
            return LResult;
        }

        public Boolean ProviderExist(TGSPCustomProvider AProvider)
        {
            Boolean LResult = FGraph.Find(AProvider) != null;
            return LResult;
        }

        /// <summary>
        /// Depth-first walk that adds each referenced provider to the result before visiting that
        /// provider's own references. The hashtable stops cycles and duplicates: if A references B
        /// and B references C and A, starting at A gives [B, C]. For calc and null-expr fields,
        /// InsertRefFieldRelation and RemoveRefFieldRelation bracket the reading of that field's
        /// references.
        /// </summary>
        public void RecurGetRefProviders_DoRecurGetRefProviders(TGSPCustomProvider AProvider,
            BraletorHashtable oProviderHash, TGSPProviderObjectList result)
        {
            TGSPCustomProvider LRefProvider;
            TGSPField LField;
            if (AProvider.ProviderType == TGSPProviderType.ptField)
            {
                LField = (TGSPField)AProvider;
                if (LField.FieldKind == TGSPFieldKind.fkCalc || LField.FieldKind == TGSPFieldKind.fkNullExprData)
                    LField.InsertRefFieldRelation();
            }
            else
                LField = null;
            TGSPProviderVertice LVertice = FGraph.Find(AProvider);
            if (LVertice != null)
            {
                for (int i = 0; i < LVertice.RefVerticeCount; i++)
                {
                    if (LVertice.RefVertices[i] != null)
                    {
                        LRefProvider = LVertice.RefVertices[i].Provider;
                        if (LRefProvider != null && !oProviderHash.ContainsKey(LRefProvider))
                        {
                            oProviderHash.Add(LRefProvider, 0);
                            result.Add(LRefProvider);
                            RecurGetRefProviders_DoRecurGetRefProviders(LRefProvider, oProviderHash, result);
                        }
                    }
                }
            }
            if (LField != null)
                LField.RemoveRefFieldRelation();
        }

        /// <summary>
        /// The start provider is put into the hashtable before the walk, so it never appears in its
        /// own result even when a cycle leads back to it.
        /// </summary>
        private TGSPProviderObjectList RecurGetRefProviders(TGSPCustomProvider AProvider)
        {
            TGSPProviderObjectList LResult = new TGSPProviderObjectList();
            BraletorHashtable LHash = new BraletorHashtable();
            LHash.Add(AProvider, 0);
            RecurGetRefProviders_DoRecurGetRefProviders(AProvider, LHash, LResult);
            return LResult;
        }

        public Boolean RelationExist(TGSPCustomProvider AFromProvider, TGSPCustomProvider AToProvider)
        {
            Boolean LResult = FGraph.EdgeExist(AFromProvider, AToProvider);
            return LResult;
        }

        /// <summary>
        /// Outside an update batch the removal is followed at once by a refresh of the pending
        /// buffer.
        /// </summary>
        public void RemoveVertice(TGSPCustomVertice AVertice)
        {
            FGraph.RemoveVertice(AVertice);
            if (FUpdateCount == 0)
                DoRefresh();
        }

        /// <summary>
        /// Does nothing when the provider has no vertex; otherwise it behaves like RemoveVertice.
        /// </summary>
        public void SafeDeleteProvider(TGSPCustomProvider AProvider)
        {
            TGSPCustomVertice LVertice = FindVertice(AProvider);
            if (LVertice != null)
            {
                FGraph.RemoveVertice(LVertice);
                if (FUpdateCount == 0)
                    DoRefresh();
            }
        }

        /// <summary>
        /// Removes the edge between the two providers' vertices and refreshes at once when no batch
        /// is open.
        /// </summary>
        public void RemoveRelation(TGSPCustomProvider AFromProvider, TGSPCustomProvider AToProvider)
        {
            FGraph.RemoveEdge(AFromProvider, AToProvider);
            if (FUpdateCount == 0)
                DoRefresh();
        }

        public IDictionary HashTable
        {
            get { return this.FGraph.HashTable; }
        }

        /// <summary>
        /// Providers come out in the hashtable's enumeration order, one per vertex.
        /// </summary>
        public IGSPProvider[] GetProviders()
        {
            IGSPProvider[] LResult = new IGSPProvider[FGraph.HashTable.Count];
            int i = 0;
            foreach (TGSPCustomVertice LObj in FGraph.HashTable.Values)
            {
                LResult[i] = (LObj as TGSPProviderVertice).Provider;
                i++;
            }
            return LResult;
        }

        /// <summary>
        /// A field starts the entry set on its own. Any other provider is sorted from its vertex
        /// along tsdRefBy, and each field found whose schema is in the calc-field schema graph
        /// becomes an entry.
        /// </summary>
        private TGSPFieldObjectList GetRefByProviders_DoBuildEntryAffectCalcFields(TGSPCustomProvider AProvider)
        {
            // 从缓冲区入口Buffer中引用到计算字段架构的字段都做为入口AffectCalcFields的入入口
            TGSPFieldObjectList LEntry = new TGSPFieldObjectList();
            if (AProvider.ProviderType == TGSPProviderType.ptField)
                LEntry.Add(AProvider as TGSPField);
            else
            {
                TGSPVerticeObjectList FLBuffer = new TGSPVerticeObjectList();
                FLBuffer.Add(FGraph.Find(AProvider));
                TGSPVerticeObjectList LOrderedNodes = new TGSPVerticeObjectList();
                FGraph.TopoSort(FLBuffer, LOrderedNodes, TGSPTopoSortDirection.tsdRefBy);
                for (int i = 0; i < LOrderedNodes.Count; i++)
                {
                    TGSPCustomProvider LProvider = (LOrderedNodes[i] as TGSPProviderVertice).Provider;
                    if (LProvider != null && LProvider.ProviderType == TGSPProviderType.ptField)
                    {
                        TGSPField LField = (TGSPField)LProvider;
                        TGSPCustomVertice LSchemaVertice = FCalcFieldSchemaGraph.Find(LField.FieldSchema);
                        if (LSchemaVertice != null)
                            LEntry.Add(LField);
                    }
                }
            }
            return LEntry;
        }

        /// <summary>
        /// Returns null when the provider has no vertex. Calc-field relations are expanded before
        /// the answer is read and undone afterwards, so the graph's temporary links and handled
        /// flags do not outlast the call. The direct answer is the vertex's Edges list.
        /// </summary>
        public IGSPProvider[] GetRefByProviders(TGSPCustomProvider AProvider, Boolean ARecur)
        {
            TGSPProviderVertice LVertice = FGraph.Find(AProvider);
            if (LVertice == null)
                return null;
            TGSPFieldObjectList LEntry = GetRefByProviders_DoBuildEntryAffectCalcFields(AProvider);
            TGSPFieldObjectList LAffectFields = TGSPProviderCenter.DoBuildAffectCalcFields(this, LEntry);
            IGSPProvider[] LResult;
            if (ARecur == false)
            {
                LResult = new IGSPProvider[LVertice.EdgeCount];
                for (int i = 0; i < LVertice.EdgeCount; i++)
                    LResult[i] = (LVertice.Edges[i] as TGSPProviderVertice).Provider;
            }
            else
            {
                TGSPProviderObjectList FLBuffer = new TGSPProviderObjectList();
                // The recursive answer is the tsdRefBy sort from the provider with its last sorted
                // entry left out.
                FGraph.TopoSort(AProvider, FLBuffer, TGSPTopoSortDirection.tsdRefBy);
                LResult = new IGSPProvider[FLBuffer.Count - 1];
                for (int i = 0; i <= FLBuffer.Count - 2; i++)
                    LResult[i] = FLBuffer[i];
            }
            LEntry.Clear();
            if (LAffectFields != null)
            {
                DoClearCalcFieldHandledStatus(this, LAffectFields);
                LAffectFields.Clear();
            }
            return LResult;
        }

        /// <summary>
        /// The direct answer copies the vertex's reference slots in order, keeping empty slots as
        /// null, and returns null when there is no vertex. Calc and null-expr fields get their
        /// ref-field relation inserted only for this read. The recursive answer comes from
        /// RecurGetRefProviders.
        /// </summary>
        public IGSPProvider[] GetRefProviders(TGSPCustomProvider AProvider, Boolean ARecur)
        {
            IGSPProvider[] LResult;
            if (ARecur == false)
            {
                TGSPField LField = null;
                if (AProvider.ProviderType == TGSPProviderType.ptField)
                {
                    LField = (TGSPField)AProvider;
                    if (LField.FieldKind == TGSPFieldKind.fkCalc || LField.FieldKind == TGSPFieldKind.fkNullExprData)
                        LField.InsertRefFieldRelation();
                }
                TGSPProviderVertice LVertice = FGraph.Find(AProvider);
                if (LVertice == null)
                {
                    LResult = null;
                }
                else
                {
                    LResult = new IGSPProvider[LVertice.RefVerticeCount];
                    for (int i = 0; i < LVertice.RefVerticeCount; i++)
                    {
                        if (LVertice.RefVertices[i] == null)
                            LResult[i] = null;
                        else
                            LResult[i] = (LVertice.RefVertices[i] as TGSPProviderVertice).Provider;
                    }
                }
                if (LField != null)
                    LField.RemoveRefFieldRelation();
            }
            else
            {
                TGSPProviderObjectList LProviderList = RecurGetRefProviders(AProvider);
                LResult = new IGSPProvider[LProviderList.Count];
                for (int i = 0; i < LProviderList.Count; i++)
                    LResult[i] = LProviderList[i];
            }
            return LResult;
        }

        /// <summary>
        /// Returns the graph's own reference list, not a copy, or null when the provider has no
        /// vertex.
        /// </summary>
        public TGSPVerticeList GetRefVerticeList(TGSPCustomProvider AProvider)
        {
            TGSPProviderVertice LVertice = FGraph.Find(AProvider);
            if (LVertice == null)
                return null;
            return LVertice.RefVertices;
        }

        /// <summary>
        /// Counts the vertex's Edges, the same list GetRefByProviders uses for its direct answer; a
        /// provider without a vertex counts as 0.
        /// </summary>
        public int GetRelationCount(IGSPProvider AProvider)
        {
            int LResult;
            TGSPCustomProvider LProvider = AProvider as TGSPCustomProvider;
            TGSPProviderVertice LVertice = FGraph.Find(LProvider);
            if (LVertice == null)
                LResult = 0;
            else
                LResult = LVertice.EdgeCount;
            return LResult;
        }

        /// <summary>
        /// Returns null rather than an empty array when the provider has no vertex.
        /// </summary>
        public IGSPProvider[] GetRelations(IGSPProvider AProvider)
        {
            IGSPProvider[] LResult;
            TGSPCustomProvider LProvider = AProvider as TGSPCustomProvider;
            TGSPProviderVertice LVertice = FGraph.Find(LProvider);
            if (LVertice == null)
                LResult = null;
            else
            {
                LResult = new IGSPProvider[LVertice.EdgeCount];
                for (int i = 0; i < LResult.Length; i++)
                    LResult[i] = (LVertice.Edges[i] as TGSPProviderVertice).Provider;
            }
            return LResult;
        }

        /// <summary>
        /// Returns the graph's own Edges list, or null when the provider has no vertex.
        /// </summary>
        public TGSPVerticeList GetRefByVerticeList(TGSPCustomProvider AProvider)
        {
            TGSPVerticeList LResult;
            TGSPProviderVertice LVertice = FGraph.Find(AProvider);
            if (LVertice == null)
                LResult = null;
            else
                LResult = LVertice.Edges;
            return LResult;
        }

        public void BeginLockOnRemoveProvider()
        {
            FLockOnRemoveProviderCount++;
        }

        /// <summary>
        /// While the count is above zero NotifyUpdateField queues nothing; pair each call with
        /// EndLockRefreshBuffer.
        /// </summary>
        public void BeginLockRefreshBuffer()
        {
            FLockRefreshBufferCount++;
        }

        /// <summary>
        /// Enters clear-update mode and calls EndUpdate once per open level, so the last call
        /// refreshes with rules deferred. The returned count is meant for ResetUpdateCount, which
        /// reopens the levels and leaves clear-update mode. Example: with 3 levels, if the third
        /// EndUpdate throws it restores itself to 1, and the catch adds the 2 finished levels back,
        /// giving 3 again.
        /// </summary>
        public int ClearUpdateCount()
        {
            FContext.BeginClearUpdate();
            int LResult;
            int i, LOldUpdateCount;
            LOldUpdateCount = 0;
            try
            {
                for (i = FUpdateCount - 1; i >= 0; i--)
                {
                    EndUpdate();
                    LOldUpdateCount++;
                }
                LResult = LOldUpdateCount;
            }
            catch
            {
                for (i = 0; i < LOldUpdateCount; i++)
                    BeginUpdate();
                FContext.EndClearUpdate();
                throw;
            }
            return LResult;
        }

        public void EndLockOnRemoveProvider()
        {
            FLockOnRemoveProviderCount--;
        }

        public void EndLockRefreshBuffer()
        {
            FLockRefreshBufferCount--;
        }

        /// <summary>
        /// Reopens AUpdateCount batch levels and then leaves the clear-update mode entered by
        /// ClearUpdateCount.
        /// </summary>
        public void ResetUpdateCount(int AUpdateCount)
        {
            for (int i = 0; i < AUpdateCount; i++)
                BeginUpdate();
            FContext.EndClearUpdate();
        }

        public int LockOnRemoveProvider
        {
            get { return FLockOnRemoveProviderCount; }
            // The setter overwrites the counter directly, bypassing the Begin/End pairing.
            set { FLockOnRemoveProviderCount = value; }
        }

        /// <summary>
        /// Undoes what DoBuildAffectCalcFields applied to each field: clears fdsCalcFieldHandled
        /// and removes the ref-field relation, with the remove-provider lock raised for the
        /// duration. A null list is ignored.
        /// </summary>
        private static void DoClearCalcFieldHandledStatus(TGSPProviderCenter AProviderCenter, TGSPFieldObjectList AFields)
        {
            if (AFields == null)
                return;
            AProviderCenter.BeginLockOnRemoveProvider();
            try
            {
                for (int i = 0; i < AFields.Count; i++)
                {
                    AFields[i].ExcludeDataStatus(TGSPFieldDataStatus.fdsCalcFieldHandled);
                    AFields[i].RemoveRefFieldRelation();
                }
            }
            finally
            {
                AProviderCenter.EndLockOnRemoveProvider();
            }
        }

        /// <summary>
        /// Expands in rounds. Each round collects the calc fields that refer to the current
        /// entries, adds them to the result and inserts their ref-field relations. It then sorts
        /// the entry vertices along tsdRefBy and uses the sorted fields not yet marked
        /// fdsCalcFieldHandled as the next entries. The loop ends when a round yields no such
        /// fields, leaving AEntry empty.
        /// </summary>
        private static TGSPFieldObjectList DoBuildAffectCalcFields(TGSPProviderCenter AProviderCenter, TGSPFieldObjectList AEntry)
        {
            // Notes：如果同一条记录内有多个受影响的计算字段，可能要计算多次
            TGSPFieldObjectList LResult = new TGSPFieldObjectList();
            int i;
            TGSPProviderVertice LTmpVertice;
            TGSPCustomProvider LTmpProvider;
            TGSPField LProvider;
            TGSPFieldObjectList LArrayBackup;

            TGSPVerticeObjectList FLBuffer = new TGSPVerticeObjectList();
            TGSPVerticeObjectList LOrderedNodes = new TGSPVerticeObjectList();
            LArrayBackup = new TGSPFieldObjectList();
            // The refresh buffer stays locked for the whole expansion, so the relation changes
            // made here queue nothing for refresh.
            AProviderCenter.BeginLockRefreshBuffer();
            try
            {
                while (AEntry.Count > 0)
                {
                    TGSPGetCalcFieldsHandler.GetRefByCalcFields(AProviderCenter.FCalcFieldSchemaGraph, AEntry, LArrayBackup);
                    for (i = 0; i < LArrayBackup.Count; i++)
                    {
                        LResult.Add(LArrayBackup[i]);
                        LArrayBackup[i].InsertRefFieldRelation();
                    }
                    LArrayBackup.Clear();

                    FLBuffer.Clear();
                    for (i = 0; i < AEntry.Count; i++)
                    {
                        LTmpVertice = AProviderCenter.FindVertice(AEntry[i]);
                        if (LTmpVertice != null)
                            FLBuffer.Add(LTmpVertice);
                    }
                    LOrderedNodes.Clear();
                    AProviderCenter.Graph.TopoSort(FLBuffer, LOrderedNodes, TGSPTopoSortDirection.tsdRefBy);

                    AEntry.Clear();

                    for (i = 0; i < LOrderedNodes.Count; i++)
                    {
                        LTmpVertice = LOrderedNodes[i] as TGSPProviderVertice;
                        LTmpProvider = LTmpVertice.Provider;
                        if (LTmpProvider != null && LTmpProvider.ProviderType == TGSPProviderType.ptField)
                        {
                            LProvider = (TGSPField)LTmpProvider;
                            if (!BRITETIXHelper.DataStatusContains(LProvider.DataStatus, TGSPFieldDataStatus.fdsCalcFieldHandled))
                                AEntry.Add(LProvider);
                        }
                    }
                }
            }
            catch
            {
                // On failure the fields already collected have their handled status and relations
                // undone before the exception propagates, so no partial expansion is left in the
                // graph.
                DoClearCalcFieldHandledStatus(AProviderCenter, LResult);
                LResult = null;
                throw;
            }
            finally
            {
                AProviderCenter.EndLockRefreshBuffer();
            }
            return LResult;
        }
    }
}
