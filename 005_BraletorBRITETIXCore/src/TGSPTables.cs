/*
 * Keeps the ordered tables of one database with a case-insensitive name lookup, and sends every
 * add, remove and move down a path chosen by the database's mode. Add and remove first turn
 * interface references into implementation objects and check membership. The load and runtime
 * paths then rebuild the name lookup and, for a database inside a model outside design, the
 * model's calculated-field schema graph. Runtime paths run in a command-center transaction, ask
 * the database's before-events per table, record a command when enabled, fire after-events, and
 * roll back on an exception.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// The tables of one database. Like the databases of a model, adding and removing follow the
    /// database's mode: in design only the list changes; in load an added table is precompiled and
    /// brought to load; in runtime it is also brought to runtime and checked, with events, a command
    /// and a rollback on failure. A table created or added through an owning collection takes it
    /// as its Tables; a non-owning one (the database of a temp table) leaves the table alone.
    /// </summary>
    public class TGSPTables : IGSPTables
    {
        /// <summary>
        /// The owning database; every mode, readonly, model and context query of this collection is
        /// read from it.
        /// </summary>
        internal TGSPDatabase FDatabase;
        /// <summary>
        /// Order here is the table index used by the indexer, IndexOf, Move and the before-insert
        /// index.
        /// </summary>
        internal List<TGSPTable> FList = new List<TGSPTable>();
        /// <summary>
        /// When true, AddTables sets each incoming table's Tables to this collection; when false,
        /// the tables keep theirs.
        /// </summary>
        private bool FOwnerObject;
        /// <summary>
        /// Case-insensitive keys taken from FullName and FullAliasName. It stays null until the
        /// first BuildTableNameHash and is not rebuilt by design-mode add or remove, so FindTable
        /// treats a hit as possibly stale.
        /// </summary>
        private Dictionary<string, TGSPTable> FTableNameHash;
        /// <summary>
        /// Starts as boxed zero, not null; the collection itself never reads it.
        /// </summary>
        private object FTag = 0;

        public TGSPTables(TGSPDatabase ADatabase, bool AOwnerObject = true)
        {
            // Every property below reads through FDatabase, so a database is required.
            BRITETIXDebug.Assert(ADatabase != null, "");
            FDatabase = ADatabase;
            FOwnerObject = AOwnerObject;
        }

        public TGSPDatabase Database
        {
            get { return FDatabase; }
        }

        public TGSPModel Model
        {
            get { return FDatabase.Model; }
        }

        public bool Readonly
        {
            get { return FDatabase.Readonly; }
        }

        public TGSPMode Mode
        {
            get { return FDatabase.Mode; }
        }

        public TGSPContext Context
        {
            get { return FDatabase.Context; }
        }

        public int Count
        {
            get { return FList.Count; }
        }

        public TGSPTable this[int AIndex]
        {
            get
            {
                // The valid range is 0 to Count-1; with three tables, index 3 or -1 reports the
                // out-of-range error.
                if (AIndex < 0 || AIndex >= FList.Count)
                {
                    BRITETIXException.BRITETIXTablesError("下标访问越界", this, 50);
                }
                return FList[AIndex];
            }
        }

        public object Tag
        {
            get { return FTag; }
            set { FTag = value; }
        }

        /// <summary>
        /// Enforced only in runtime: in design and load, a read-only database still accepts
        /// changes.
        /// </summary>
        private void CheckReadonly()
        {
            if (Mode == TGSPMode.gmRuntime && Readonly)
            {
                BRITETIXException.BRITETIXTablesError("当前操作不允许在只读模式下执行", this, 62);
            }
        }

        /// <summary>
        /// Creates a table of the kind through its registered class; it is not added yet.
        /// </summary>
        public TGSPTable New(TGSPTableKind ATableKind)
        {
            CheckReadonly();
            // UnityContainer picks the registered class for the kind and is given this collection
            // and the model's GEPEngine. A kind with no standalone class yields null and an error.
            TGSPTable result = UnityContainer.GetTGSPTable(ATableKind, this, Model.GEPEngine);
            if (result == null)
            {
                BRITETIXException.BRITETIXTablesErrorFmt(string.Format("类型为[{0}]的表不能单独建立", ATableKind), this, 4004);
            }
            return result;
        }

        #region 名称
        /// <summary>
        /// Rebuilds the lookup of names, aliases and full names. A table without a name, or a name
        /// or alias taken by another table, is an error.
        /// </summary>
        public void BuildTableNameHash()
        {
            // The new dictionary replaces FTableNameHash only after every table has passed, so an
            // error part way through leaves the previous lookup in place.
            Dictionary<string, TGSPTable> hash = new Dictionary<string, TGSPTable>(StringComparer.OrdinalIgnoreCase);
            foreach (TGSPTable table in FList)
            {
                if (string.IsNullOrEmpty(table.Name))
                {
                    BRITETIXException.BRITETIXTablesError("表名称不能为空", this, 4010);
                }
                // Only the full name and the full alias are keys; any other spelling IsSelfName
                // accepts is found by FindTable's scan instead.
                BuildTableNameHash_Add(hash, table, table.FullName);
                if (!string.IsNullOrEmpty(table.AliasName))
                {
                    BuildTableNameHash_Add(hash, table, table.FullAliasName);
                }
            }
            FTableNameHash = hash;
        }

        private void BuildTableNameHash_Add(Dictionary<string, TGSPTable> AHash, TGSPTable ATable, string AName)
        {
            TGSPTable other;
            // A key already held by the same table is accepted, as when its full alias equals its
            // full name; a key held by another table is an error. Example: one table whose
            // FullName is X and another whose FullAliasName is x clash, because the comparer
            // ignores case.
            if (AHash.TryGetValue(AName, out other) && other != ATable)
            {
                BRITETIXException.BRITETIXTablesErrorFmt(string.Format("表名[{0}]已存在", AName), this, -1);
            }
            AHash[AName] = ATable;
        }

        /// <summary>
        /// Finds a table by name, alias or full name, optionally qualified by this database's name;
        /// the comparison ignores case. Null when there is no such table.
        /// </summary>
        public TGSPTable FindTable(string AName)
        {
            if (string.IsNullOrEmpty(AName))
                return null;
            TGSPTable result;
            // A hash hit is used only if the table is still in FList and IsSelfName confirms the
            // name, because the lookup can be out of date.
            if (FTableNameHash != null && FTableNameHash.TryGetValue(AName, out result) && FList.Contains(result)
                && result.IsSelfName(AName))
            {
                return result;
            }
            // The fallback scan runs in list order, so among several matches the lowest index
            // wins; it also covers names that are not keys of the hash.
            foreach (TGSPTable table in FList)
            {
                if (table.IsSelfName(AName))
                    return table;
            }
            return null;
        }

        public TGSPTable Find(string AName)
        {
            return FindTable(AName);
        }

        public int IndexOf(string AName)
        {
            TGSPTable table = FindTable(AName);
            // Returns -1 when the name is unknown, as List.IndexOf gives for a missing item.
            return table == null ? -1 : FList.IndexOf(table);
        }

        public int IndexOf(IGSPTable ATable)
        {
            // The interface is mapped to its implementation first; a table of another collection
            // gives -1.
            return FList.IndexOf(ModelIntf2Obj.ImplObjOf(ATable));
        }
        #endregion

        #region 模式切换
        internal void DoDesignToLoad()
        {
            // done counts the tables already switched; the one that throws is at index done and is
            // not switched back.
            int done = 0;
            try
            {
                for (; done < FList.Count; done++)
                    FList[done].DoDesignToLoad();
            }
            catch
            {
                // Reverse order undoes the switch. Example: with four tables where the third
                // throws, done is 2, so tables 1 and 0 return to design and the exception then
                // propagates.
                for (int i = done - 1; i >= 0; i--)
                    FList[i].DoLoadToDesign();
                throw;
            }
        }

        /// <summary>
        /// No rollback here: every table is switched, and the first exception stops the loop.
        /// </summary>
        internal void DoLoadToDesign()
        {
            foreach (TGSPTable table in FList)
                table.DoLoadToDesign();
        }

        internal void DoLoadToRuntime()
        {
            // Same partial rollback as DoDesignToLoad, returning switched tables from runtime to
            // load.
            int done = 0;
            try
            {
                for (; done < FList.Count; done++)
                    FList[done].DoLoadToRuntime();
            }
            catch
            {
                for (int i = done - 1; i >= 0; i--)
                    FList[i].DoRuntimeToLoad();
                throw;
            }
        }

        internal void DoRuntimeToLoad()
        {
            foreach (TGSPTable table in FList)
                table.DoRuntimeToLoad();
        }
        #endregion

        #region Add
        public void Add(IGSPTable ATable)
        {
            AddTables(new IGSPTable[] { ATable });
        }

        public void Add(IGSPTable[] ATables)
        {
            AddTables(ATables);
        }

        private void DoInsertTable(TGSPTable ATable)
        {
            // Appends at the end; only InDatabase changes here, and the table's mode is left to
            // the caller.
            FList.Add(ATable);
            ATable.InDatabase = true;
        }

        /// <summary>
        /// Takes a table out of the list; outside a database a table can not stay in runtime.
        /// </summary>
        private void DoRemoveTable(TGSPTable ATable)
        {
            FList.Remove(ATable);
            ATable.InDatabase = false;
            // Example: a runtime table becomes load here, while a load table stays load and is not
            // returned to design.
            if (ATable.Mode == TGSPMode.gmRuntime)
                ATable.DoSetMode(TGSPMode.gmLoad);
        }

        private void RebuildCalcFieldSchemaGraph()
        {
            // Runs only for a database inside a model whose mode is not design; the graph is
            // rebuilt for the whole model into the provider center's CalcFieldSchemaGraph.
            if (FDatabase.FInModel && Model.Mode != TGSPMode.gmDesign)
                Model.BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
        }

        /// <summary>
        /// Precompiles the added design tables and brings every added table to load.
        /// </summary>
        private void AddTables_DoToLoad(List<TGSPTable> ATables)
        {
            // The name lookup is built first, so a duplicate or empty name fails the batch before
            // any table is precompiled.
            BuildTableNameHash();
            foreach (TGSPTable table in ATables)
            {
                // Tables not in design are neither precompiled nor switched; only design tables go
                // through both passes.
                if (table.Mode == TGSPMode.gmDesign)
                {
                    table.TableSchema.PreCompile(false);
                    table.PreCompile();
                }
            }
            // This is a second loop because every design table is precompiled before any is
            // switched, so a precompile failure leaves the whole batch in design.
            foreach (TGSPTable table in ATables)
            {
                if (table.Mode == TGSPMode.gmDesign)
                    table.DoSetMode(TGSPMode.gmLoad);
            }
            // Custom macro definitions are compiled for the batch only after every table has
            // reached load.
            BRITETIXModelUtils.DoCompileCustomMacroDefs(ATables);
        }

        private void AddTables_DoRestore(List<TGSPTable> ATables)
        {
            // DoRemoveTable drops runtime tables to load but does not return load tables to
            // design, so restored tables keep the mode they reached.
            foreach (TGSPTable table in ATables)
                DoRemoveTable(table);
            // Rebuilt only if a lookup exists; otherwise FindTable keeps scanning.
            if (FTableNameHash != null)
                BuildTableNameHash();
            RebuildCalcFieldSchemaGraph();
        }

        private void AddTables_DoAddInLoadMode(List<TGSPTable> ATables)
        {
            // Tables are inserted before the hash and the graph are built, since both read the
            // full list.
            foreach (TGSPTable table in ATables)
                DoInsertTable(table);
            try
            {
                AddTables_DoToLoad(ATables);
                RebuildCalcFieldSchemaGraph();
            }
            catch
            {
                AddTables_DoRestore(ATables);
                throw;
            }
        }

        private void AddTables_DoAddInRuntimeMode(List<TGSPTable> ATables)
        {
            // Holds the tables that passed their before-insert event; only these are switched,
            // checked, recorded and announced.
            List<TGSPTable> added = new List<TGSPTable>();
            Context.CommandCenter.BeginTransaction();
            try
            {
                // A before-insert veto skips only that table.
                foreach (TGSPTable table in ATables)
                {
                    // The index offered is the position the table would take. Example: with two
                    // tables present, adding X and Y asks X with 2 and, if X is accepted, Y with
                    // 3; if X is vetoed, Y is asked with 2.
                    if (FDatabase.DoBeforeInsertTable(FList.Count, table))
                    {
                        added.Add(table);
                        DoInsertTable(table);
                    }
                }
                if (added.Count == 0)
                {
                    // When every table is vetoed, the transaction is closed normally and nothing
                    // else happens.
                    Context.CommandCenter.EndTransaction();
                    return;
                }
                try
                {
                    AddTables_DoToLoad(added);
                    foreach (TGSPTable table in added)
                        table.DoSetMode(TGSPMode.gmRuntime);
                    RebuildCalcFieldSchemaGraph();
                    // IgnoreCheckConstraint skips the validity check of the added tables; master
                    // records and parsers are still set up.
                    if (!Context.IgnoreCheckConstraint)
                    {
                        foreach (TGSPTable table in added)
                            table.CheckValidaty();
                    }
                    foreach (TGSPTable table in added)
                        table.SetMasterRecord();
                    // Parsers and calculated-field references are built inside one context update.
                    // On failure the update is cancelled and the tables' providers are removed
                    // before the outer handler takes the tables out.
                    Context.BeginUpdate();
                    try
                    {
                        foreach (TGSPTable table in added)
                            table.BuildParsers();
                        foreach (TGSPTable table in added)
                            table.BuildRefByCalcFields();
                        Context.EndUpdate();
                    }
                    catch
                    {
                        Context.CancelUpdate();
                        RemoveProviders(added);
                        throw;
                    }
                }
                catch
                {
                    // Takes the added tables out of the list again and rebuilds the lookup and
                    // graph; the outer catch then rolls back the transaction.
                    AddTables_DoRestore(added);
                    throw;
                }
                // The command is created only after setup succeeded and before the after-insert
                // events run, and it holds only the accepted tables.
                if (FDatabase.CommandEnable())
                {
                    TGSPAddTableCommand command = new TGSPAddTableCommand(Model);
                    command.DatabaseName = FDatabase.Name;
                    command.SetTables(added.ConvertAll(t => (IGSPTable)t));
                    Context.CommandCenter.AddCommand(command);
                }
                foreach (TGSPTable table in added)
                    table.BuildDynamicViewFilterTriggers();
                foreach (TGSPTable table in added)
                    FDatabase.DoAfterInsertTable(table);
                Context.CommandCenter.EndTransaction();
            }
            catch
            {
                Context.CommandCenter.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Null entries are skipped; a table already in a database is an error.
        /// </summary>
        protected virtual void AddTables(ICollection<IGSPTable> ATables)
        {
            // Collects implementation objects and checks IsAlone, the list and the batch itself,
            // so adding the same table twice in one call is also an error.
            List<TGSPTable> tables = new List<TGSPTable>();
            foreach (IGSPTable item in ATables)
            {
                TGSPTable table = ModelIntf2Obj.ImplObjOf(item);
                if (table == null)
                    continue;
                if (!table.IsAlone() || FList.Contains(table) || tables.Contains(table))
                {
                    BRITETIXException.BRITETIXTablesErrorFmt(string.Format("表[{0}]已经添加到某个数据库中", table.FullName), this, 4024);
                }
                tables.Add(table);
            }
            // An empty batch returns before CheckReadonly, so adding nothing to a read-only
            // runtime database is not an error.
            if (tables.Count == 0)
                return;
            CheckReadonly();
            // Tables is set before the mode path runs and is not reset if that path fails.
            if (FOwnerObject)
            {
                foreach (TGSPTable table in tables)
                {
                    if (table.Tables != this)
                        table.Tables = this;
                }
            }
            switch (Mode)
            {
                case TGSPMode.gmDesign:
                    foreach (TGSPTable table in tables)
                    {
                        DoInsertTable(table);
                        // In design, every added table is forced to design whatever mode it had.
                        if (table.Mode != TGSPMode.gmDesign)
                            table.DoSetMode(TGSPMode.gmDesign);
                    }
                    break;
                case TGSPMode.gmLoad:
                    AddTables_DoAddInLoadMode(tables);
                    break;
                case TGSPMode.gmRuntime:
                    AddTables_DoAddInRuntimeMode(tables);
                    break;
            }
        }
        #endregion

        #region Remove
        public void Delete(int AIndex)
        {
            RemoveTables(new TGSPTable[] { this[AIndex] });
        }

        public void Remove(string AName)
        {
            TGSPTable table = FindTable(AName);
            if (table == null)
            {
                BRITETIXException.BRITETIXTablesErrorFmt(string.Format("表[{0}]在当前数据库中不存在", AName), this, 4016);
            }
            RemoveTables(new TGSPTable[] { table });
        }

        public void Remove(IGSPTable ATable)
        {
            // A null table is ignored; null entries inside the array overloads are skipped later
            // by RemoveTables.
            if (ATable == null)
                return;
            RemoveTables(new IGSPTable[] { ATable });
        }

        public void Remove(ICollection<string> ANames)
        {
            if (ANames == null)
                return;
            List<IGSPTable> tables = new List<IGSPTable>();
            // All names are resolved before RemoveTables, so one unknown name stops the whole call
            // with nothing removed.
            foreach (string name in ANames)
            {
                TGSPTable table = FindTable(name);
                if (table == null)
                {
                    BRITETIXException.BRITETIXTablesErrorFmt(string.Format("表[{0}]在当前数据库中不存在", name), this, 4016);
                }
                tables.Add(table);
            }
            RemoveTables(tables);
        }

        public void Remove(IGSPTable[] ATables)
        {
            if (ATables == null)
                return;
            RemoveTables(ATables);
        }

        /// <summary>
        /// Removes all tables; in runtime every table must pass its before-delete event.
        /// </summary>
        public void Clear()
        {
            // Passes a copy of the list, since removal changes FList while the batch is being
            // built and processed.
            RemoveTables(FList.ToArray());
        }

        /// <summary>
        /// A table that a table outside the batch still refers to can not be removed: an
        /// unqualified reference names a table of its own database, a qualified one any database.
        /// </summary>
        private void RemoveTables_CheckRefs(List<TGSPTable> ATables)
        {
            // Outside a model no check is made; Model is read only after this test.
            if (!FDatabase.FInModel)
                return;
            for (int i = 0; i < Model.DatabaseCount; i++)
            {
                TGSPDatabase database = Model[i];
                for (int j = 0; j < database.Tables.Count; j++)
                {
                    TGSPTable other = database.Tables[j];
                    // Tables in the batch are not counted as referrers, so tables that refer only
                    // to each other can be removed together.
                    if (ATables.Contains(other))
                        continue;
                    foreach (string refName in other.TableSchema.RefTableNames)
                    {
                        // Example: a table of another database that refers to Orders is skipped,
                        // since an unqualified name there means its own database. One that refers
                        // to a name containing a dot is matched against the batch.
                        if (database != FDatabase && refName.IndexOf('.') == -1)
                            continue;
                        foreach (TGSPTable table in ATables)
                        {
                            if (table.IsSelfName(refName))
                            {
                                BRITETIXException.BRITETIXTablesErrorFmt(string.Format("表[{0}]被[{1}]引用",
                                    table.FullName, other.FullName), this, 4017);
                            }
                        }
                    }
                }
            }
        }

        private void RemoveProviders(List<TGSPTable> ATables)
        {
            TGSPProviderVerticeObjectList list = new TGSPProviderVerticeObjectList();
            // Gathers the providers of every table into one vertex list, which CheckRemoveVertices
            // checks before anything is cleared.
            foreach (TGSPTable table in ATables)
                table.GetVerticeList(list);
            BRITETIXModelUtils.CheckRemoveVertices(list);
            Context.ProviderCenter.BeginLockOnRemoveProvider();
            try
            {
                // Associations are cleared for every provider before the batch removal, and the
                // lock is released in finally even when that fails.
                for (int i = 0; i < list.Count; i++)
                    list[i].Provider.ClearAssocInfos();
                Context.ProviderCenter.BatchRemoveProviders(list);
            }
            finally
            {
                Context.ProviderCenter.EndLockOnRemoveProvider();
            }
        }

        private void RemoveTables_DoRemoveInRuntimeMode(List<TGSPTable> ATables)
        {
            List<TGSPTable> removed = new List<TGSPTable>();
            Context.CommandCenter.BeginTransaction();
            try
            {
                foreach (TGSPTable table in ATables)
                {
                    // A vetoed table stays in the database. It then counts as an outside table in
                    // the reference check below, so it may block the removal of an accepted table
                    // it refers to.
                    if (FDatabase.DoBeforeDeleteTable(table))
                        removed.Add(table);
                }
                if (removed.Count == 0)
                {
                    Context.CommandCenter.EndTransaction();
                    return;
                }
                RemoveTables_CheckRefs(removed);
                // The snapshot is taken while the tables still hold their data.
                TGSPRemoveTableCommand command = null;
                if (FDatabase.CommandEnable())
                {
                    command = new TGSPRemoveTableCommand(Model);
                    command.DatabaseName = FDatabase.Name;
                    command.SetTables(removed.ConvertAll(t => (IGSPTable)t));
                }
                // Providers go first, then the tables leave the list, then the lookup and graph
                // are rebuilt without them.
                RemoveProviders(removed);
                foreach (TGSPTable table in removed)
                    DoRemoveTable(table);
                BuildTableNameHash();
                RebuildCalcFieldSchemaGraph();
                // The command is added only after the removal succeeded, and before the
                // after-delete events.
                if (command != null)
                    Context.CommandCenter.AddCommand(command);
                foreach (TGSPTable table in removed)
                    FDatabase.DoAfterDeleteTable(table);
                Context.CommandCenter.EndTransaction();
            }
            catch
            {
                Context.CommandCenter.Rollback();
                throw;
            }
        }

        protected virtual void RemoveTables(ICollection<IGSPTable> ATables)
        {
            List<TGSPTable> tables = new List<TGSPTable>();
            foreach (IGSPTable item in ATables)
            {
                TGSPTable table = ModelIntf2Obj.ImplObjOf(item);
                // Duplicates and null entries are skipped silently here, whereas AddTables treats
                // a repeated table as an error.
                if (table == null || tables.Contains(table))
                    continue;
                if (!FList.Contains(table))
                {
                    BRITETIXException.BRITETIXTablesErrorFmt(string.Format("表[{0}]不属于当前数据库", table.FullName), this, 4015);
                }
                tables.Add(table);
            }
            if (tables.Count == 0)
                return;
            CheckReadonly();
            switch (Mode)
            {
                case TGSPMode.gmDesign:
                    // Design removes without a reference check and leaves the name lookup as it
                    // was; FindTable's membership test discards the stale entries.
                    foreach (TGSPTable table in tables)
                        DoRemoveTable(table);
                    break;
                case TGSPMode.gmLoad:
                    // Load checks references and rebuilds the lookup and graph, but fires no
                    // events and records no command.
                    RemoveTables_CheckRefs(tables);
                    foreach (TGSPTable table in tables)
                        DoRemoveTable(table);
                    BuildTableNameHash();
                    RebuildCalcFieldSchemaGraph();
                    break;
                case TGSPMode.gmRuntime:
                    RemoveTables_DoRemoveInRuntimeMode(tables);
                    break;
            }
        }
        #endregion

        #region Move
        /// <summary>
        /// The table at AFromIndex ends at AToIndex. Only runtime fires events and records a
        /// command.
        /// </summary>
        public void Move(int AFromIndex, int AToIndex)
        {
            // The read-only check comes before the index check, so a read-only runtime database
            // reports the read-only error even for a bad index.
            CheckReadonly();
            if (AFromIndex < 0 || AFromIndex >= Count || AToIndex < 0 || AToIndex >= Count)
            {
                BRITETIXException.BRITETIXTablesError("下标访问越界", this, 50);
            }
            if (AFromIndex == AToIndex)
                return;
            if (Mode != TGSPMode.gmRuntime)
            {
                Move_DoMove(AFromIndex, AToIndex);
                return;
            }
            Context.CommandCenter.BeginTransaction();
            try
            {
                // A veto leaves the order unchanged, yet the transaction is still ended normally.
                if (FDatabase.DoBeforeMoveTable(FDatabase, AFromIndex, AToIndex))
                {
                    Move_DoMove(AFromIndex, AToIndex);
                    if (FDatabase.CommandEnable())
                    {
                        TGSPMoveTableCommand command = new TGSPMoveTableCommand(Model);
                        command.DatabaseName = FDatabase.Name;
                        command.FromIndex = AFromIndex;
                        command.ToIndex = AToIndex;
                        // UnUsed mirrors the database's LogCommand: when logging is off the
                        // command is still added, only marked unused.
                        command.UnUsed = !FDatabase.LogCommand;
                        Context.CommandCenter.AddCommand(command);
                    }
                    FDatabase.DoAfterMoveTable(FDatabase, AFromIndex, AToIndex);
                }
                Context.CommandCenter.EndTransaction();
            }
            catch
            {
                Context.CommandCenter.Rollback();
                throw;
            }
        }

        private void Move_DoMove(int AFromIndex, int AToIndex)
        {
            // Removes, then inserts. Example: for [A, B, C, D], Move(0, 2) gives [B, C, D] and
            // then [B, C, A, D], so A sits at index 2; an AToIndex of Count-1 inserts at the end
            // of the shortened list.
            TGSPTable table = FList[AFromIndex];
            FList.RemoveAt(AFromIndex);
            FList.Insert(AToIndex, table);
        }
        #endregion

        #region IGSPTables
        IGSPTable IGSPTables.New(TGSPTableKind ATableKind)
        {
            return New(ATableKind);
        }

        IGSPTable IGSPTables.Find(string AName)
        {
            return FindTable(AName);
        }

        IGSPTable IGSPTables.this[int AIndex]
        {
            get { return this[AIndex]; }
        }
        #endregion
    }
}
