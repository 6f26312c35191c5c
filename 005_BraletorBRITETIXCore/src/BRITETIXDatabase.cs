/*
 * Holds a database inside a model: it owns a table collection plus schema metadata (constants,
 * extended properties, scripts, referenced database names) and moves between design, load and
 * runtime modes. Schema edits are allowed only in design mode, data clearing and copying only in
 * load mode, and events fire only in runtime mode. Each table, record and field event goes first
 * to this database's own handler containers and then to the model's, and a "before" veto from the
 * database's handlers skips the model's handlers. Helper classes guard extended-property edits,
 * reorder a database list, track a model's temporary tables and enumerate every table of every
 * database in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.Collections;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// A database owned by a TGSPModel; many getters and rules read through FModel, so a model must
    /// be supplied at construction.
    /// </summary>
    public class TGSPDatabase : IGSPDatabase
    {
        string FName = string.Empty;
        string FAliasName = string.Empty;
        string FDisplayName = string.Empty;
        string FExtData = string.Empty;
        string FRemark = string.Empty;
        /// <summary>
        /// Tag defaults to a boxed zero, not null.
        /// </summary>
        object FTag = 0;

        /// <summary>
        /// The owning model; supplies Context, Readonly and the model-level event containers, and
        /// its name hash must be kept in step with Name while FInModel is true.
        /// </summary>
        internal TGSPModel FModel;
        TGSPMode FMode;
        TGSPDatabaseExtPropDefs FExtPropDefs;
        TGSPScripts FScripts;
        internal TGSPTables FTables;
        internal TGSPDatabaseConstDefs FConstDefs;
        /// <summary>
        /// True once the database is part of its model; this blocks Mode changes, makes renames
        /// update the model's name hash, and is required for CommandEnable to return true.
        /// </summary>
        internal bool FInModel;
        /// <summary>
        /// Database names that this database refers to, matched against other databases by name or
        /// alias in CheckRefDatabase; emptied when the database returns to design mode.
        /// </summary>
        List<string> FRefDatabaseNames;
        /// <summary>
        /// Nesting depth of BeginPauseEvents calls; events are dispatched only while it is zero.
        /// </summary>
        int FPauseEventsCount;
        bool FLogCommand;
        TGSPTableEventContainer FTableEventContainer;
        TGSPRecordEventContainer FRecordEventContainer;
        TGSPFieldEventContainer FFieldEventContainer;

        public TGSPContext Context
        {
            get {
                TGSPContext Result = FModel.Context;
                return Result;
            }
        }

        public bool Readonly
        {
            get {
                bool Result = FModel.Readonly;
                return Result;
            }
        }

        public string Name {
            get {
                string Result = FName;
                return Result;
            }
            // A null or blank value becomes an empty name, which skips the reference-code check;
            // otherwise the name is trimmed before it is verified.
            set {
                string NewName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!string.IsNullOrEmpty(NewName)) {
                    try {
                        BRITETIXHelper.VerifyRefCode(NewName, "数据库名");
                    } catch (Exception E) {
                        // A validation failure is reported as a database error that carries the
                        // original exception.
                        BRITETIXException.BRITETIXDatabaseError(E.Message, this, -1, E);
                    }
                }

                // In design mode the model's name hash is emptied instead of being patched.
                if (FMode == TGSPMode.gmDesign) {
                    CheckSchemaCanModify();
                    FName = NewName;
                    if (FInModel) {
                        FModel.FDatabaseNameHash.Clear();
                    }
                } else {
                    // Outside design mode, a database that is not in a model can be renamed with
                    // no further checks.
                    if (IsAlone()) {
                        FName = NewName;
                    } else {
                        // Inside a model, the rename is refused if any table of another database,
                        // or a nested table of it, lists a "Database.Table" reference whose
                        // database part matches this database's current name or alias.
                        int I;
                        for (I = 0; I < FModel.DatabaseCount; I++) {
                            TGSPDatabase Database = Model[I];
                            if (Database != this) {
                                int J;
                                for (J = 0; J < Database.Tables.Count; J++) {
                                    TGSPTable Table = Database.Tables[J];
                                    if (SetName_FindSelfRef(Table.TableSchema.RefTableNames)) {
                                        BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("其它数据库有对本数据库[{0}]的引用，无法改名", Name), this,
                                            -1);
                                    }
                                    foreach (int K in Table.TableSchema.NestedTableFields) {
                                        if (SetName_FindSelfRef(((TGSPNestedTableFieldSchema)Table.TableSchema.FieldSchemas[K]).NestedTableSchema.RefTableNames)) {
                                            BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("其它数据库有对本数据库[{0}]的引用，无法改名", Name), this,
                                                -1);
                                        }
                                    }
                                }
                            }
                        }
                        // The old key is removed before the field changes and the new key is added
                        // after, so the hash stays keyed by the current name.
                        FModel.FDatabaseNameHash.Remove(FName);
                        FName = NewName;
                        FModel.FDatabaseNameHash.Add(FName, this);
                    }
                }
            }
        }

        public string AliasName {
            get {
                string Result = FAliasName;
                return Result;
            }
            set {
                // Unlike Name, the alias is accepted only in design mode, and that check runs
                // before any validation.
                CheckSchemaCanModify();
                string NewAliasName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!string.IsNullOrEmpty(NewAliasName)) {
                    try {
                        BRITETIXHelper.VerifyRefCodeEx(NewAliasName, "数据库别名");
                    } catch (Exception E) {
                        BRITETIXException.BRITETIXDatabaseError(E.Message, this, -1, E);
                    }
                }
                FAliasName = NewAliasName;
                if (FInModel) {
                    // The name hash is emptied whenever the alias changes while the database is in
                    // a model.
                    FModel.FDatabaseNameHash.Clear();
                }
            }
        }

        public string DisplayName {
            get {
                string Result = FDisplayName;
                return Result;
            }
            set {
                CheckSchemaCanModify();
                string NewDisplayName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                // The display name is only trimmed and length-checked, not verified as a reference
                // code.
                BRITETIXHelper.CheckStrLenOverflow(NewDisplayName);
                FDisplayName = NewDisplayName;
            }
        }

        public string ExtData {
            get {
                string Result = FExtData;
                return Result;
            }
            set {
                CheckSchemaCanModify();
                FExtData = value;
            }
        }

        public IGSPExtPropDefs ExtPropDefs {
            get { return FExtPropDefs; }
        }

        public TGSPScripts Scripts {
            get { return FScripts; }
        }

        public string Remark {
            get {
                string Result = FRemark;
                return Result;
            }
            set {
                CheckSchemaCanModify();
                FRemark = value;
            }
        }

        public IGSPConstDefs ConstDefs {
            get { return FConstDefs; }
        }

        /// <summary>
        /// Position of this database in its model's database list, found by search on each call.
        /// </summary>
        public int Index {
            get {
                int Result = Model.FDatabases.IndexOf(this);
                return Result;
            }
        }

        public bool EventEnabled {
            get {
                // True only when all three hold: runtime mode, no active pause, and events enabled
                // on the model.
                bool Result = Mode == TGSPMode.gmRuntime && FPauseEventsCount == 0 && FModel.EventEnabled;
                return Result;
            }
        }

        public IList<string> RefDatabaseNames {
            get { return FRefDatabaseNames; }
        }

        public TGSPProviderCenter ProviderCenter {
            get {
                TGSPProviderCenter Result = FModel.Context.ProviderCenter;
                return Result;
            }
        }

        public TGSPMode Mode {
            get { return FMode; }
            // The mode can be changed only before the database joins a model; DoSetMode performs
            // the actual transition steps.
            set {
                if (FInModel) {
                    BRITETIXException.BRITETIXDatabaseError("当前数据库已经添加到模型中，不允许改变状态", this, 2004, null);
                } else {
                    DoSetMode(value);
                }
            }
        }

        public TGSPModel Model {
            get { return FModel; }
            // Switching the model gives every table the new model's context; outside design mode
            // each record's nested-table value is updated too, e.g. 3 records with nested fields
            // at columns 2 and 5 update 6 nested contexts.
            set {
                FModel = value;
                int I;
                for (I = 0; I < FTables.Count; I++) {
                    TGSPTable Table = Tables[I];
                    Table.Context = value.Context;
                    if (Table.Mode != TGSPMode.gmDesign) {
                        foreach (int J in Table.TableSchema.NestedTableFields) {
                            int K;
                            for (K = 0; K < Table.RecordCount; K++) {
                                Table.Records[K][J].AsTable.Context = value.Context;
                            }
                        }
                    }
                }
            }
        }

        public TGSPTables Tables {
            get {
                TGSPTables Result = FTables;
                return Result;
            }
        }

        public bool LogCommand {
            get {
                bool Result = FLogCommand;
                return Result;
            }
            set { FLogCommand = value; }
        }

        public IGSPTableEventContainer TableEventContainer {
            get {
                IGSPTableEventContainer Result = FTableEventContainer;
                return Result;
            }
        }

        public IGSPRecordEventContainer RecordEventContainer {
            get {
                IGSPRecordEventContainer Result = FRecordEventContainer;
                return Result;
            }
        }

        public IGSPFieldEventContainer FieldEventContainer {
            get {
                IGSPFieldEventContainer Result = FFieldEventContainer;
                return Result;
            }
        }

        public object Tag {
            get { return FTag; }
            set { FTag = value; }
        }

        /// <summary>
        /// Starts in design mode. LogCommand is copied once from the model's command center, and
        /// AOwnerObject is passed to the table collection.
        /// </summary>
        public TGSPDatabase(TGSPModel AModel, bool AOwnerObject = true)
        {
            BRITETIXDebug.Assert(AModel != null);
            FMode = TGSPMode.gmDesign;
            FModel = AModel;
            FLogCommand = FModel.Context.CommandCenter.LogCommand;
            FTables = new TGSPTables(this, AOwnerObject);
            FExtPropDefs = new TGSPDatabaseExtPropDefs(this);
            FScripts = new TGSPScripts();
            FConstDefs = new TGSPDatabaseConstDefs(this);
            FRefDatabaseNames = new StringList(true);
            FTableEventContainer = new TGSPTableEventContainer();
            FRecordEventContainer = new TGSPRecordEventContainer();
            FFieldEventContainer = new TGSPFieldEventContainer();
        }

        /// <summary>
        /// Load mode only. All own tables are cleared first; then each table copies data from the
        /// source table with the same FullName, so own tables with no match stay empty and
        /// unmatched source tables are ignored.
        /// </summary>
        public void AssignData(TGSPDatabase ASource)
        {
            if (FMode != TGSPMode.gmLoad) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在装载期执行", this, 44, null);
            }
            ClearData();
            int I;
            for (I = 0; I < Tables.Count; I++) {
                int J = ASource.Tables.IndexOf(Tables[I].FullName);
                if (J != -1) {
                    Tables[I].AssignData(ASource.Tables[J]);
                }
            }
        }

        /// <summary>
        /// Must be matched by EndPauseEvents; calls nest, and events stay off until the count
        /// returns to zero.
        /// </summary>
        public void BeginPauseEvents() {
            FPauseEventsCount++;
        }

        internal void CheckSchemaCanModify()
        {
            if (FMode != TGSPMode.gmDesign) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在设计期执行", this, 45, null);
            }
        }

        /// <summary>
        /// True if any of this database's referenced names is the name or alias of ADatabase,
        /// compared case-insensitively; an empty entry also counts as a match because IsSelfName
        /// accepts empty names.
        /// </summary>
        public bool CheckRefDatabase(TGSPDatabase ADatabase)
        {
            bool Result;
            int I;
            for (I = 0; I < FRefDatabaseNames.Count; I++) {
                if (ADatabase.IsSelfName(RefDatabaseNames[I])) {
                    Result = true;
                    return Result;
                }
            }
            Result = false;
            return Result;
        }

        /// <summary>
        /// Load mode only; delegates to each table's ClearData.
        /// </summary>
        public void ClearData()
        {
            if (FMode != TGSPMode.gmLoad) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在装载期执行", this, 44, null);
            }
            int I;
            for (I = 0; I < Tables.Count; I++) {
                Tables[I].ClearData();
            }
        }

        /// <summary>
        /// Always false for a database outside a model; inside one, the model must allow commands
        /// and either command logging is on or the model is inside a transaction.
        /// </summary>
        public bool CommandEnable()
        {
            bool Result;
            if (FInModel) {
                Result = Model.CommandEnable() && (FLogCommand || Model.InTransaction());
            } else {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Every Do* dispatcher follows this pattern: it returns at once when events are disabled,
        /// runs this database's handlers and then the model's, and brackets each run with
        /// Model.BeginDoEvents/EndDoEvents in try/finally so the pair stays balanced even when a
        /// handler throws.
        /// </summary>
        public void DoAfterDeleteRecord(TGSPRecord ARecord)
        {
            if (!EventEnabled) {
                return;
            }
            if (FRecordEventContainer.AfterDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FRecordEventContainer.AfterDeleteEventList.DoEvent(ARecord);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FRecordEventContainer.AfterDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FRecordEventContainer.AfterDeleteEventList.DoEvent(ARecord);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// After-delete table notification, dispatched locally and then to the model.
        /// </summary>
        public void DoAfterDeleteTable(TGSPTable ATable)
        {
            if (!EventEnabled) {
                return;
            }
            if (FTableEventContainer.AfterDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FTableEventContainer.AfterDeleteEventList.DoEvent(ATable);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FTableEventContainer.AfterDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FTableEventContainer.AfterDeleteEventList.DoEvent(ATable);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// After-insert record notification; it has no result, so the model's handlers always run
        /// after the local ones.
        /// </summary>
        public void DoAfterInsertRecord(TGSPRecord ARecord)
        {
            if (!EventEnabled) {
                return;
            }
            if (FRecordEventContainer.AfterInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FRecordEventContainer.AfterInsertEventList.DoEvent(ARecord);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FRecordEventContainer.AfterInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FRecordEventContainer.AfterInsertEventList.DoEvent(ARecord);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// After-insert table notification, dispatched locally and then to the model.
        /// </summary>
        public void DoAfterInsertTable(TGSPTable ATable)
        {
            if (!EventEnabled) {
                return;
            }
            if (FTableEventContainer.AfterInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FTableEventContainer.AfterInsertEventList.DoEvent(ATable);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FTableEventContainer.AfterInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FTableEventContainer.AfterInsertEventList.DoEvent(ATable);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// Passes the table and the record's old and new positions to the move handlers.
        /// </summary>
        public void DoAfterMoveRecord(TGSPTable ATable, int AFromIndex, int AToIndex)
        {
            if (!EventEnabled) {
                return;
            }
            if (FRecordEventContainer.AfterMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FRecordEventContainer.AfterMoveEventList.DoEvent(ATable, AFromIndex, AToIndex);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FRecordEventContainer.AfterMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FRecordEventContainer.AfterMoveEventList.DoEvent(ATable, AFromIndex, AToIndex);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// Passes the database and the table's old and new positions to the move handlers.
        /// </summary>
        public void DoAfterMoveTable(TGSPDatabase ADatabase, int AFromIndex, int AToIndex)
        {
            if (!EventEnabled) {
                return;
            }
            if (FTableEventContainer.AfterMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FTableEventContainer.AfterMoveEventList.DoEvent(ADatabase, AFromIndex, AToIndex);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FTableEventContainer.AfterMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FTableEventContainer.AfterMoveEventList.DoEvent(ADatabase, AFromIndex, AToIndex);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// Passes the changed field and whether the value came from an expression.
        /// </summary>
        public void DoAfterUpdateField(TGSPField AField, bool AIsExpression)
        {
            if (!EventEnabled) {
                return;
            }
            if (FFieldEventContainer.AfterUpdateEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FFieldEventContainer.AfterUpdateEventList.DoEvent(AField, AIsExpression);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (Model.FieldEventContainer.AfterUpdateEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FFieldEventContainer.AfterUpdateEventList.DoEvent(AField, AIsExpression);
                } finally {
                    Model.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// Result starts true and is passed by ref to each handler; if this database's handlers set
        /// it false, the model's handlers are skipped and false is returned. With events disabled
        /// the delete is allowed (true).
        /// </summary>
        public bool DoBeforeDeleteRecord(TGSPRecord ARecord)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FRecordEventContainer.BeforeDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FRecordEventContainer.BeforeDeleteEventList.DoEvent(ARecord, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FRecordEventContainer.BeforeDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FRecordEventContainer.BeforeDeleteEventList.DoEvent(ARecord, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// Same veto chain as DoBeforeDeleteRecord, applied to deleting a table.
        /// </summary>
        public bool DoBeforeDeleteTable(TGSPTable ATable)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FTableEventContainer.BeforeDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FTableEventContainer.BeforeDeleteEventList.DoEvent(ATable, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FTableEventContainer.BeforeDeleteEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FTableEventContainer.BeforeDeleteEventList.DoEvent(ATable, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// AIndex is the target insert position handed to the handlers; a veto from the local
        /// handlers skips the model's handlers.
        /// </summary>
        public bool DoBeforeInsertRecord(int AIndex, TGSPRecord ARecord)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FRecordEventContainer.BeforeInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FRecordEventContainer.BeforeInsertEventList.DoEvent(AIndex, ARecord, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FRecordEventContainer.BeforeInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FRecordEventContainer.BeforeInsertEventList.DoEvent(AIndex, ARecord, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// Same veto chain for inserting a table at AIndex.
        /// </summary>
        public bool DoBeforeInsertTable(int AIndex, TGSPTable ATable)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FTableEventContainer.BeforeInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FTableEventContainer.BeforeInsertEventList.DoEvent(AIndex, ATable, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FTableEventContainer.BeforeInsertEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FTableEventContainer.BeforeInsertEventList.DoEvent(AIndex, ATable, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// Veto chain for moving a record within ATable from AFromIndex to AToIndex.
        /// </summary>
        public bool DoBeforeMoveRecord(TGSPTable ATable, int AFromIndex, int AToIndex)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FRecordEventContainer.BeforeMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FRecordEventContainer.BeforeMoveEventList.DoEvent(ATable, AFromIndex, AToIndex, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FRecordEventContainer.BeforeMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FRecordEventContainer.BeforeMoveEventList.DoEvent(ATable, AFromIndex, AToIndex, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// Veto chain for moving a table within ADatabase.
        /// </summary>
        public bool DoBeforeMoveTable(TGSPDatabase ADatabase, int AFromIndex, int AToIndex)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FTableEventContainer.BeforeMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FTableEventContainer.BeforeMoveEventList.DoEvent(ADatabase, AFromIndex, AToIndex, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FTableEventContainer.BeforeMoveEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FTableEventContainer.BeforeMoveEventList.DoEvent(ADatabase, AFromIndex, AToIndex, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// Handlers see the proposed value before it is stored; a false result from either level
        /// rejects the update.
        /// </summary>
        public bool DoBeforeUpdateField(TGSPField AField, object ANewValue, bool AIsExpression)
        {
            bool Result = true;
            if (!EventEnabled) {
                return Result;
            }
            if (FFieldEventContainer.BeforeUpdateEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    FFieldEventContainer.BeforeUpdateEventList.DoEvent(AField, ANewValue, AIsExpression, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            if (!Result) {
                return Result;
            }
            if (Model.FieldEventContainer.BeforeUpdateEventList.Count > 0) {
                Model.BeginDoEvents();
                try {
                    Model.FFieldEventContainer.BeforeUpdateEventList.DoEvent(AField, ANewValue, AIsExpression, ref Result);
                } finally {
                    Model.EndDoEvents();
                }
            }
            return Result;
        }

        /// <summary>
        /// Mode is set to load before the tables convert so that they see the new mode; if
        /// precompiling or table conversion throws, the mode reverts to design and the exception
        /// propagates. Only a database outside a model precompiles here.
        /// </summary>
        internal void DoDesignToLoad()
        {
            if (Mode != TGSPMode.gmDesign) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在设计期执行", this, 45, null);
            }
            FMode = TGSPMode.gmLoad;
            try {
                if (!FInModel) {
                    PreCompile();
                }
                FTables.DoDesignToLoad();
            } catch {
                FMode = TGSPMode.gmDesign;
                throw;
            }
        }

        /// <summary>
        /// Tables revert first, then the referenced database names are dropped, and the mode
        /// returns to design.
        /// </summary>
        internal void DoLoadToDesign()
        {
            if (FMode != TGSPMode.gmLoad) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在装载期执行", this, 44, null);
            }
            FTables.DoLoadToDesign();
            FRefDatabaseNames.Clear();
            FMode = TGSPMode.gmDesign;
        }

        /// <summary>
        /// Tables switch to runtime before the database's mode changes.
        /// </summary>
        internal void DoLoadToRuntime()
        {
            if (Mode != TGSPMode.gmLoad) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在装载期执行", this, 44, null);
            }
            FTables.DoLoadToRuntime();
            FMode = TGSPMode.gmRuntime;
        }

        /// <summary>
        /// Tables leave runtime first, then the database returns to load mode.
        /// </summary>
        internal void DoRuntimeToLoad()
        {
            if (FMode != TGSPMode.gmRuntime) {
                BRITETIXException.BRITETIXDatabaseError("当前操作只能在运行期执行", this, 46, null);
            }
            FTables.DoRuntimeToLoad();
            FMode = TGSPMode.gmLoad;
        }

        /// <summary>
        /// Moves stepwise through load mode, and the target may not rank above the model's own
        /// mode. Design to runtime runs design-to-load then load-to-runtime, falling back to design
        /// if the second step throws; runtime to design runs runtime-to-load then load-to-design
        /// with no rollback.
        /// </summary>
        internal void DoSetMode(TGSPMode AValue)
        {
            if (AValue == FMode) {
                return;
            }
            if (AValue > Model.Mode) {
                BRITETIXException.BRITETIXDatabaseError("数据库状态级别必须小于等于模型状态级别", this, 2005, null);
            }
            switch (FMode) {
                case TGSPMode.gmDesign:
                    DoDesignToLoad();
                    if (AValue == TGSPMode.gmRuntime) {
                        try {
                            DoLoadToRuntime();
                        } catch {
                            DoLoadToDesign();
                            throw;
                        }
                    }
                    break;
                case TGSPMode.gmLoad:
                    if (AValue == TGSPMode.gmRuntime) {
                        DoLoadToRuntime();
                    } else {
                        DoLoadToDesign();
                    }
                    break;
                case TGSPMode.gmRuntime:
                    DoRuntimeToLoad();
                    if (AValue == TGSPMode.gmDesign) {
                        DoLoadToDesign();
                    }
                    break;
            }
        }

        /// <summary>
        /// Asserts a matching BeginPauseEvents; re-enables events when the count reaches zero.
        /// </summary>
        public void EndPauseEvents()
        {
            BRITETIXDebug.Assert(FPauseEventsCount > 0);
            FPauseEventsCount--;
        }

        /// <summary>
        /// The expression is evaluated through the first table; returns null when the database has
        /// no tables.
        /// </summary>
        public IGEPData EvalExpr(string AExpr)
        {
            IGEPData Result;
            if (FTables.Count == 0) {
                Result = null;
            } else {
                Result = Tables[0].EvalExpr(AExpr);
            }
            return Result;
        }

        public TGSPTable FindTable(string AName)
        {
            TGSPTable Result = FTables.FindTable(AName);
            return Result;
        }

        /// <summary>
        /// Same lookup as FindTable, searching only this database's tables.
        /// </summary>
        public TGSPTable FindTableObj(string AName)
        {
            TGSPTable Result = FTables.FindTable(AName);
            return Result;
        }

        /// <summary>
        /// An empty database name searches this database; an unknown database name returns null
        /// rather than raising an error.
        /// </summary>
        public TGSPTable FindTableObj(string ADatabaseName, string ATableName)
        {
            TGSPTable Result;
            int I;
            TGSPDatabase Database;
            if (string.IsNullOrEmpty(ADatabaseName)) {
                Database = this;
            } else {
                I = Model.IndexOf(ADatabaseName);
                if (I == -1) {
                    Database = null;
                } else {
                    Database = Model[I];
                }
            }
            if (Database == null) {
                Result = null;
            } else {
                Result = Database.FindTableObj(ATableName);
            }
            return Result;
        }

        /// <summary>
        /// An empty name returns Sender itself. If a plain lookup fails and the name has no colon,
        /// it retries with Sender's namespace, e.g. NameSpace "fin" and name "Acct" tries "Acct"
        /// and then "fin:Acct".
        /// </summary>
        public TGSPTable FindTableObj(TGSPTable Sender, string AName)
        {
            TGSPTable Result;
            if (string.IsNullOrEmpty(AName)) {
                Result = Sender;
            } else {
                Result = FindTableObj(AName);
                if (Result == null && Sender != null && (AName.IndexOf(':') == -1) && (!string.IsNullOrEmpty(Sender.NameSpace))) {
                    Result = FindTableObj(string.Format("{0}:{1}", Sender.NameSpace, AName));
                }
            }
            return Result;
        }

        public bool InPauseEvents()
        {
            // Reports true not only during a pause but whenever events are disabled, including
            // outside runtime mode or when the model disables events.
            bool Result = !EventEnabled;
            return Result;
        }

        public bool IsAlone()
        {
            bool Result = !FInModel;
            return Result;
        }

        /// <summary>
        /// Compares case-insensitively with both the name and the alias; a null or empty AName
        /// always matches.
        /// </summary>
        public bool IsSelfName(string AName)
        {
            bool Result =
                string.IsNullOrEmpty(AName) ||
                (AName.ToLower().Equals(FName.ToLower())) ||
                (AName.ToLower().Equals(FAliasName.ToLower()));
            return Result;
        }

        /// <summary>
        /// Delegates Pack to every table in index order.
        /// </summary>
        public void Pack()
        {
            int I;
            for (I = 0; I < FTables.Count; I++) {
                TGSPTable DataTable = FTables[I];
                DataTable.Pack();
            }
        }

        /// <summary>
        /// Order matters: constants are compiled and the table name hash is built before each
        /// schema precompiles. Then all top-level schemas, each followed by its directly nested
        /// table schemas, are passed to the model to build master-table links.
        /// </summary>
        public void PreCompile()
        {
            FConstDefs.Compile();
            FTables.BuildTableNameHash();
            int I;
            for (I = 0; I < Tables.Count; I++) {
                Tables[I].TableSchema.PreCompile(false);
            }
            List<TGSPTableSchema> TableSchemas = new List<TGSPTableSchema>();
            for (I = 0; I < Tables.Count; I++) {
                TGSPTableSchema TableSchema = Tables[I].TableSchema;
                TableSchemas.Add(TableSchema);
                foreach (int J in TableSchema.NestedTableFields) {
                    TableSchemas.Add(((TGSPNestedTableFieldSchema)TableSchema.FieldSchemas[J]).NestedTableSchema);
                }
            }
            FModel.BuildMasterTables(TableSchemas);
        }

        /// <summary>
        /// Like FindTable, but a missing table is reported as database error 4016.
        /// </summary>
        public TGSPTable TableByName(string ATableName)
        {
            TGSPTable Result = FindTable(ATableName);
            if (Result == null) {
                BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("表[{0}]在当前数据库中不存在", ATableName), this, 4016);
            }
            return Result;
        }

        /// <summary>
        /// Each table adds its own entries to the shared AVerticeList, in table order.
        /// </summary>
        public void GetVerticeList(TGSPProviderVerticeObjectList AVerticeList)
        {
            int I;
            for (I = 0; I < FTables.Count; I++) {
                FTables[I].GetVerticeList(AVerticeList);
            }
        }

        /// <summary>
        /// Only entries containing a dot are checked; the text before the first dot is the database
        /// part, e.g. "Sales.Orders" is tested as "Sales". Entries without a dot never match.
        /// </summary>
        public bool SetName_FindSelfRef(IList<string> ATableNames)
        {
            bool Result;
            int I;
            for (I = 0; I < ATableNames.Count; I++) {
                int J = ATableNames[I].IndexOf('.');
                if (J != -1) {
                    string DatabaseName = ATableNames[I].Substring(0, J);
                    if (IsSelfName(DatabaseName)) {
                        Result = true;
                        return Result;
                    }
                }
            }
            Result = false;
            return Result;
        }

        IGSPModel IGSPDatabase.Model {
            get { return Model; }
        }

        IGSPTables IGSPDatabase.Tables {
            get { return Tables; }
        }

        IGSPScripts IGSPDatabase.Scripts {
            get { return Scripts; }
        }

        /// <summary>
        /// The source is cast to the concrete class, so another IGSPDatabase implementation causes
        /// an InvalidCastException.
        /// </summary>
        public void AssignData(IGSPDatabase ASource)
        {
            AssignData((TGSPDatabase)ASource);
        }

        IGSPTable IGSPDatabase.FindTable(string ATableName)
        {
            return FindTable(ATableName);
        }

        IGSPTable IGSPDatabase.TableByName(string ATableName)
        {
            return TableByName(ATableName);
        }
    }

    /// <summary>
    /// Extended-property definitions for a database; any change first requires the owning database
    /// to be in design mode.
    /// </summary>
    public class TGSPDatabaseExtPropDefs : BRITETIXExtPropDefs
    {
        TGSPDatabase FOwner;

        public TGSPDatabaseExtPropDefs(TGSPDatabase AOwner)
        {
            FOwner = AOwner;
        }

        public override void OnChanging()
        {
            FOwner.CheckSchemaCanModify();
        }
    }

    public class TGSPDatabaseObjectList : List<TGSPDatabase>
    {

        /// <summary>
        /// Appends every database from the given list, keeping their order.
        /// </summary>
        internal void AppendFrom(TGSPDatabaseObjectList FDatabases)
        {
            AddRange(FDatabases);
        }

        /// <summary>
        /// Removes the first occurrence only, with no mode or model bookkeeping.
        /// </summary>
        internal void Extract(TGSPDatabase ADatabase)
        {
            Remove(ADatabase);
        }

        /// <summary>
        /// Equal indices do nothing; NewIndex must lie in 0..Count-1 before the item is removed and
        /// reinserted, e.g. with 4 items, moving 0 to 3 removes the item and inserts it at 3, the
        /// end.
        /// </summary>
        internal void Move(int CurIndex, int NewIndex)
        {
            if (CurIndex != NewIndex) {
                if (NewIndex < 0 || NewIndex >= Count) {
                    throw new Exception(string.Format("List index out of bounds {0}", NewIndex));
                } else {
                    TGSPDatabase Database = this[CurIndex];
                    RemoveAt(CurIndex);
                    Insert(NewIndex, Database);
                }
            }
        }
    }

    /// <summary>
    /// Temporary tables registered with one model, stored as objects; Add and Remove assert that
    /// each entry is a TGSPTempTable whose Model is the owner.
    /// </summary>
    public class TGSPTempTables
    {
        private TGSPModel FOwner;
        private List<object> FList;

        public int Count {
            get {
                int Result = FList.Count;
                return Result;
            }
        }

        public object this[int AIndex] {
            get {
                object Result = FList[AIndex];
                return Result;
            }
        }

        public TGSPTempTables(TGSPModel AOwner)
        {
            FOwner = AOwner;
            FList = new List<object>();
        }

        public void Add(object ATempTable)
        {
            BRITETIXDebug.Assert(ATempTable is TGSPTempTable);
            BRITETIXDebug.Assert(((TGSPTempTable)ATempTable).Model == FOwner);
            FList.Add(ATempTable);
        }

        /// <summary>
        /// Each table is detached from the model before the list is emptied.
        /// </summary>
        public void Clear()
        {
            for (int I = FList.Count - 1; I >= 0; I--) {
                ((TGSPTempTable)FList[I]).Model = null;
            }
            FList.Clear();
        }

        public void Remove(object ATempTable)
        {
            BRITETIXDebug.Assert(ATempTable is TGSPTempTable);
            BRITETIXDebug.Assert(((TGSPTempTable)ATempTable).Model == FOwner);
            FList.Remove(ATempTable);
        }
    }

    /// <summary>
    /// Walks every table of every database in list order, as one flat sequence.
    /// </summary>
    public class TGSPModelTableEnumerator
    {
        TGSPDatabaseObjectList FDatabases;
        int FDatabaseIndex;
        int FTableIndex;

        /// <summary>
        /// Valid only after MoveNext has returned true.
        /// </summary>
        public TGSPTable Current {
            get {
                TGSPTable Result = FDatabases[FDatabaseIndex].FTables[FTableIndex];
                return Result;
            }
        }

        public TGSPModelTableEnumerator(TGSPDatabaseObjectList ADatabases)
        {
            BRITETIXDebug.Assert(ADatabases != null);
            FDatabases = ADatabases;
            FDatabaseIndex = -1;
            FTableIndex = -1;
        }

        /// <summary>
        /// Databases with no tables are skipped. With table counts 2, 0 and 1 the positions are
        /// (0,0), (0,1), (2,0), and then false; later calls keep returning false because the
        /// database index stays at Count.
        /// </summary>
        public bool MoveNext()
        {
            bool Result = true;
            if (FDatabaseIndex == -1) {
                FDatabaseIndex = 0;
            }
            while (FDatabaseIndex < FDatabases.Count) {
                FTableIndex++;
                if (FTableIndex < FDatabases[FDatabaseIndex].FTables.Count) {
                    return Result;
                } else {
                    FDatabaseIndex++;
                    FTableIndex = -1;
                }
            }
            Result = false;
            return Result;
        }
    }


}
