/*
 * Holds the per-model editing state for runtime changes: nested update transactions, deferred
 * field-constraint checks, deferred rule refreshes and observer locking.
 * BeginUpdate/EndUpdate/CancelUpdate keep a depth counter and drive the command center and
 * provider center together. BeginIgnoreFieldConstraint/EndIgnoreFieldConstraint collect fields
 * whose unique and required checks are postponed, then validate them when the outermost level
 * closes. BeginClearUpdate/EndClearUpdate postpone refreshing the rule buffer until the outermost
 * level ends. Each Begin call needs a matching End call, and most of them assert that the model is
 * in runtime mode.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections.Generic;

    public class TGSPContext : IGSPModelModeSwitchOptimize
    {
        /// <summary>
        /// The model this context serves; only its Mode and GEPEngine are read here.
        /// </summary>
        private TGSPModel FModel;
        private TGSPSchemaRefGraph FSchemaRefGraph;
        /// <summary>
        /// Internal, so code in the same assembly can reach the command center directly as well as
        /// through CommandCenter.
        /// </summary>
        internal TGSPCommandCenter FCommandCenter;
        private TGSPModifyBuffer FModifyBuffer;
        private TGSPProviderCenter FProviderCenter;
        private List<TGSPAffectCondMacroInfo> FAffectCondMacroInfos;
        private bool FIgnoreCheckConstraint;
        private bool FIgnoreRefreshCalcField;
        private bool FInLoadToRuntime;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; InUpdate is true while it is above zero.
        /// </summary>
        private int FUpdateCount;
        /// <summary>
        /// Nesting depth of BeginClearUpdate calls; the rule buffer is refreshed only when it falls
        /// back to zero.
        /// </summary>
        private int FClearUpdateCount;
        /// <summary>
        /// Rules queued for a later RefreshValue call; RefreshRuleBuffer replaces this list with a
        /// new one each time it runs.
        /// </summary>
        private TGSPProviderObjectList FRuleBuffer;
        private TGSPProviderObjectList FEvaluatorBuffer;
        private TGSPProviderObjectList FAssocProviders;
        private TGSPLockObserverStack FLockObserverStack;
        /// <summary>
        /// Nesting depth of BeginIgnoreFieldConstraint calls; the collected fields are validated
        /// only when it drops to zero.
        /// </summary>
        private int FIgnoreFieldConstraintCount;
        /// <summary>
        /// Fields marked fdsIgnoreConstraint during the current ignore scope. The flag on each
        /// field keeps the list free of duplicates.
        /// </summary>
        private TGSPFieldObjectList FIgnoreConstraintFields;
        private TGSPVariableRegister FVariableRegister;

        /// <summary>
        /// Must be called inside an ignore scope. A field that already carries fdsIgnoreConstraint
        /// is skipped, so adding the same field twice stores it once.
        /// </summary>
        public void AddIgnoreConstraintField(TGSPField AField)
        {
            BRITETIXDebug.Assert(this.FIgnoreFieldConstraintCount > 0, "");
            if (!AField.IsDataStatus(TGSPFieldDataStatus.fdsIgnoreConstraint))
            {
                AField.IncludeDataStatus(TGSPFieldDataStatus.fdsIgnoreConstraint);
                this.FIgnoreConstraintFields.Add(AField);
            }
        }

        /// <summary>
        /// Only counts nesting; the work is deferred to EndClearUpdate.
        /// </summary>
        public void BeginClearUpdate()
        {
            this.FClearUpdateCount++;
        }

        public void BeginIgnoreFieldConstraint()
        {
            BRITETIXDebug.Assert(this.FModel.Mode == TGSPMode.gmRuntime, "");
            this.FIgnoreFieldConstraintCount++;
        }

        public void BeginLockObservers()
        {
            this.FLockObserverStack.BeginLockObservers();
        }

        /// <summary>
        /// Opens a command-center transaction and a provider-center update on every call, nested
        /// ones included, so each call needs exactly one matching EndUpdate or CancelUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            BRITETIXDebug.Assert(this.FModel.Mode == TGSPMode.gmRuntime, "");
            this.FUpdateCount++;
            this.FCommandCenter.BeginTransaction();
            this.FProviderCenter.BeginUpdate();
        }

        /// <summary>
        /// Abandons the ignore scope without checking anything: clears the flag on fields that
        /// still have an owner and empties the whole list. It does this even when outer levels
        /// remain, and it does not check that the counter is above zero.
        /// </summary>
        public void CancelIgnoreFieldConstraint()
        {
            BRITETIXDebug.Assert(this.FModel.Mode == TGSPMode.gmRuntime, "");
            for (int i = 0; i < this.FIgnoreConstraintFields.Count; i++)
            {
                // Fields whose Owner is null are skipped and their flag is left set.
                if (this.FIgnoreConstraintFields[i].Owner != null)
                {
                    this.FIgnoreConstraintFields[i].ExcludeDataStatus(TGSPFieldDataStatus.fdsIgnoreConstraint);
                }
            }
            this.FIgnoreConstraintFields.Clear();
            this.FIgnoreFieldConstraintCount--;
        }

        /// <summary>
        /// Undoes in reverse order from BeginUpdate: the provider center is cancelled first, then
        /// the command transaction is rolled back.
        /// </summary>
        public void CancelUpdate()
        {
            BRITETIXDebug.Assert(this.FModel.Mode == TGSPMode.gmRuntime, "");
            BRITETIXDebug.Assert(this.FUpdateCount > 0, "");
            this.FUpdateCount--;
            this.FProviderCenter.CancelUpdate();
            this.FCommandCenter.Rollback();
        }

        /// <summary>
        /// FClearUpdateCount and FIgnoreFieldConstraintCount keep their default of zero. The
        /// provider center receives this context, so it must be created after the other members it
        /// might reach through it.
        /// </summary>
        public TGSPContext(TGSPModel AModel, bool ALogCommand)
        {
            BRITETIXDebug.Assert(AModel != null, "");
            this.FModel = AModel;
            this.FVariableRegister = new TGSPVariableRegister(AModel.GEPEngine);
            this.FSchemaRefGraph = new TGSPSchemaRefGraph();
            this.FCommandCenter = new TGSPCommandCenter(AModel, ALogCommand);
            this.FModifyBuffer = new TGSPModifyBuffer();
            this.FProviderCenter = new TGSPProviderCenter(this);
            this.FAssocProviders = new TGSPProviderObjectList();
            this.FAffectCondMacroInfos = new List<TGSPAffectCondMacroInfo>();
            this.FIgnoreCheckConstraint = false;
            this.FIgnoreRefreshCalcField = false;
            this.FInLoadToRuntime = false;
            this.FUpdateCount = 0;
            this.FLockObserverStack = new TGSPLockObserverStack();
            this.FIgnoreConstraintFields = new TGSPFieldObjectList();
            this.FRuleBuffer = new TGSPProviderObjectList();
            this.FEvaluatorBuffer = new TGSPProviderObjectList();
        }

        /// <summary>
        /// Raises an error only for a null value. The message is chosen in this order: the schema's
        /// RequiredErrMsg, then DisplayName plus a fixed suffix, then ConstraintErrMsg, then a
        /// generic text naming the table, the record number and the field.
        /// </summary>
        private void EndIgnoreFieldConstraint_DoCheckRequired(TGSPField AField)
        {
            if (AField.IsNull)
            {
                if (!string.IsNullOrEmpty(AField.FieldSchema.RequiredErrMsg))
                {
                    BRITETIXException.BRITETIXFieldError(AField.FieldSchema.RequiredErrMsg, AField, 0x1b59, null);
                }
                else if (!string.IsNullOrEmpty(AField.FieldSchema.DisplayName))
                {
                    BRITETIXException.BRITETIXFieldError(AField.FieldSchema.DisplayName + "不能为空", AField, 0x1b59, null);
                }
                else if (!string.IsNullOrEmpty(AField.FieldSchema.ConstraintErrMsg))
                {
                    BRITETIXException.BRITETIXFieldError(AField.FieldSchema.ConstraintErrMsg, AField, 0x1b59, null);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError(string.Format("表[{0}]第[{1}]条记录的字段[{2}]不能为空", AField.Table.Name, AField.Owner.RecNo, AField.FieldName),
                        AField, 0x1b59, null);
                }
            }
        }

        /// <summary>
        /// Null values are never treated as duplicates. If the schema's index has no index file on
        /// the owner table, the check is skipped. Otherwise the node found for the value must hold
        /// exactly one record. With RecordCount 2, the error text is IsUniqueErrMsg, then
        /// DisplayName plus a suffix, and as a last resort the owner record raises a set-value
        /// exception that names the table's full name and the field.
        /// </summary>
        private void EndIgnoreFieldConstraint_DoCheckUnique(TGSPField AField)
        {
            if (!AField.IsNull)
            {
                TGSPIndexFile indexFile = BRITETIXModelUtils.FindIndexFile(AField.Owner.Table, AField.FieldSchema.Index);
                if (indexFile != null)
                {
                    BRITETIXDebug.Assert(indexFile != null, "");
                    // The field's own value sits in this index, so the lookup is expected to find
                    // a node.
                    TGSPIndexRecordNode node = indexFile.VarFind(AField.Value);
                    BRITETIXDebug.Assert(node != null, "");
                    if (node.RecordCount > 1)
                    {
                        if (!string.IsNullOrEmpty(AField.FieldSchema.IsUniqueErrMsg))
                        {
                            BRITETIXException.BRITETIXFieldError(AField.FieldSchema.IsUniqueErrMsg, AField, 0x1774, null);
                        }
                        else if (!string.IsNullOrEmpty(AField.FieldSchema.DisplayName))
                        {
                            BRITETIXException.BRITETIXFieldError(AField.FieldSchema.DisplayName + "值不能重复", AField, 0x1774, null);
                        }
                        else
                        {
                            AField.Owner.RaiseSetValException(AField.TFieldSchema,
                                string.Format("表[{0}]字段[{1}]值不唯一", AField.Table.FullName, AField.FieldName), 0x1774, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the outermost EndClearUpdate refreshes the rules. With three nested Begin calls,
        /// the first two End calls only lower the counter and the third one refreshes.
        /// </summary>
        public void EndClearUpdate()
        {
            BRITETIXDebug.Assert(this.FClearUpdateCount > 0, "");
            this.FClearUpdateCount--;
            if (this.FClearUpdateCount == 0)
            {
                this.RefreshRuleBuffer();
            }
        }

        /// <summary>
        /// If the depth is already zero or below, a pairing error is reported through BRITETIXError
        /// before the counter is decremented.
        /// </summary>
        public void EndIgnoreFieldConstraint()
        {
            BRITETIXDebug.Assert(this.FModel.Mode == TGSPMode.gmRuntime, "");
            if (this.FIgnoreFieldConstraintCount <= 0)
            {
                BRITETIXException.BRITETIXError("BeginIgnoreFieldConstraint和EndIgnoreFieldConstraint没有成对调用", 0x20);
            }
            this.FIgnoreFieldConstraintCount--;
            // Nested scopes only lower the counter; the checks run once the outermost scope
            // closes.
            if (this.FIgnoreFieldConstraintCount <= 0)
            {
                try
                {
                    // Walks the list from the end, checking uniqueness before the required rule,
                    // then clearing each field's flag.
                    int i = this.FIgnoreConstraintFields.Count - 1;
                    while (i >= 0)
                    {
                        TGSPField field = this.FIgnoreConstraintFields[i];
                        // A RecNo of -1 excludes the record from checking, and so does a missing
                        // owner. The flag is still cleared on such fields when they have an owner.
                        if ((field.Owner != null) && (field.Owner.RecNo != -1))
                        {
                            if (field.FieldSchema.IsUnique)
                            {
                                this.EndIgnoreFieldConstraint_DoCheckUnique(field);
                            }
                            if (field.FieldSchema.Required)
                            {
                                this.EndIgnoreFieldConstraint_DoCheckRequired(field);
                            }
                        }
                        if (field.Owner != null)
                        {
                            field.ExcludeDataStatus(TGSPFieldDataStatus.fdsIgnoreConstraint);
                        }
                        i--;
                    }
                    this.FIgnoreConstraintFields.Clear();
                }
                catch
                {
                    // On a failed check the depth is restored, so InIgnoreFieldConstraint stays
                    // true. The list is not cleared, although fields already processed have lost
                    // their flag.
                    this.FIgnoreFieldConstraintCount++;
                    throw;
                }
            }
        }

        public void EndLockObservers()
        {
            this.FLockObserverStack.EndLockObservers();
        }

        /// <summary>
        /// The counter is lowered before the provider center finishes. If that step throws, the
        /// counter is put back and the command transaction stays open, so the caller can still call
        /// CancelUpdate.
        /// </summary>
        public void EndUpdate()
        {
            BRITETIXDebug.Assert(this.FModel.Mode == TGSPMode.gmRuntime, "");
            BRITETIXDebug.Assert(this.FUpdateCount > 0, "");
            this.FUpdateCount--;
            try
            {
                this.FProviderCenter.EndUpdate();
            }
            catch
            {
                this.FUpdateCount++;
                throw;
            }
            this.FCommandCenter.EndTransaction();
        }

        public bool InClearUpdate()
        {
            return this.FClearUpdateCount > 0;
        }

        public void NotifyLockObserver(TGSPTable ATable)
        {
            this.FLockObserverStack.Notify(ATable);
        }

        /// <summary>
        /// Swaps in an empty buffer before walking the old one, so any rule added to RuleBuffer
        /// during RefreshValue lands in the new list rather than in the list being iterated.
        /// </summary>
        public void RefreshRuleBuffer()
        {
            TGSPProviderObjectList list = this.FRuleBuffer;
            this.FRuleBuffer = new TGSPProviderObjectList();
            for (int i = 0; i < list.Count; i++)
            {
                TGSPCustomProvider provider = list[i];
                if (provider is TGSPRecordRule)
                {
                    // A record rule whose OwnerRecord is null, or a table rule whose OwnerTable is
                    // null, is dropped without a refresh.
                    if ((provider as TGSPRecordRule).OwnerRecord != null)
                    {
                        provider.RefreshValue();
                    }
                }
                else if (provider is TGSPTableRule)
                {
                    if ((provider as TGSPTableRule).OwnerTable != null)
                    {
                        provider.RefreshValue();
                    }
                }
                else
                {
                    // Only record rules and table rules are expected in this buffer.
                    BRITETIXDebug.Assert(false, "");
                }
            }
        }

        public TGSPCommandCenter CommandCenter
        {
            get { return this.FCommandCenter; }
        }

        public List<TGSPAffectCondMacroInfo> AffectCondMacroInfos
        {
            get { return this.FAffectCondMacroInfos; }
        }

        public TGSPProviderObjectList AssocProviders
        {
            get { return this.FAssocProviders; }
        }

        public bool IgnoreCheckConstraint
        {
            get { return this.FIgnoreCheckConstraint; }
            set { this.FIgnoreCheckConstraint = value; }
        }

        public bool IgnoreRefreshCalcField
        {
            get { return this.FIgnoreRefreshCalcField; }
            set { this.FIgnoreRefreshCalcField = value; }
        }

        public bool InIgnoreFieldConstraint
        {
            get { return (this.FIgnoreFieldConstraintCount > 0); }
        }

        public bool InLoadToRuntime
        {
            get { return this.FInLoadToRuntime; }
            set { this.FInLoadToRuntime = value; }
        }

        /// <summary>
        /// True while the lock-observer stack has at least one entry, that is, while some
        /// BeginLockObservers has no matching EndLockObservers yet.
        /// </summary>
        public bool InLockObserversState
        {
            get { return (this.FLockObserverStack.Count > 0); }
        }

        public bool InUpdate
        {
            get { return (this.FUpdateCount > 0); }
        }

        public TGSPModifyBuffer ModifyBuffer
        {
            get { return this.FModifyBuffer; }
        }

        public TGSPProviderCenter ProviderCenter
        {
            get { return this.FProviderCenter; }
        }

        public TGSPSchemaRefGraph SchemaRefGraph
        {
            get { return this.FSchemaRefGraph; }
        }

        public TGSPProviderObjectList RuleBuffer
        {
            get
            {
                return FRuleBuffer;
            }
            set
            {
                FRuleBuffer = value;
            }
        }

        public TGSPProviderObjectList EvaluatorBuffer
        {
            get
            {
                return FEvaluatorBuffer;
            }
            set
            {
                FEvaluatorBuffer = value;
            }
        }

        public int UpdateCount
        {
            get { return this.FUpdateCount; }
        }

        public TGSPVariableRegister VariableRegister
        {
            get { return this.FVariableRegister; }
        }
    }
}
