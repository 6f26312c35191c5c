/*
 * Keeps an ordered list of databases and moves them, with the model, through design, load and
 * runtime modes. DoSetMode chains per-step helpers: leaving design precompiles schemas and builds
 * the name hash, entering runtime builds parsers and checks validity, and leaving runtime clears
 * the provider center. Adding or removing databases, clearing, moving, and batch inserting or
 * deleting records each branch on the mode. Design and load edit the lists directly. Runtime wraps
 * the work in a command-center transaction, fires before/after events that can veto, records undo
 * commands and unwinds partial work on failure. Shared state includes FDatabases,
 * FDatabaseNameHash, the context's provider center and calc-field graph, FStateStack, and counters
 * for paused events and running event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Braletor.BRITETIX.Graph;
using Braletor.Common.IO;
using Braletor.Common;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Besides the model interfaces this also implements debug and mode-switch interfaces; the
	/// explicit IGSPModel members at the end only forward to the typed public members declared
	/// here.
	/// </summary>
	public class TGSPModel : IGSPModel, IGSPModelPersistent, IGSPModelInnerIntf
    , IGSPModelModeSwitchOptimize
    , IGSPDebugInfo
	{
		#region 变量/属性定义
		/// <summary>
		/// 模型名
		/// </summary>
        private string FName = string.Empty;

		/// <summary>
		/// 模型名
		/// </summary>
		public string Name {
			get {
				return FName;
			}
			// Schema property, so it can only change in design mode. Null or empty input stores an
			// empty string without verification. Other input is trimmed and, if anything is left,
			// checked by VerifyRefCode; a failure is passed to BRITETIXModelError with the
			// original exception attached. For example "  Sales " is verified and stored as
			// "Sales", while "   " trims to empty and clears the name.
			set {
				CheckSchemaCanModify();
                string LNewValue = string.Empty;
				if(!string.IsNullOrEmpty(value)) {
					LNewValue = (value == null) ? "" : value.Trim();
					if (!string.IsNullOrEmpty(LNewValue)) {
						try {
							BRITETIXHelper.VerifyRefCode(LNewValue, "模型名");
						}
						catch (Exception LException) {
							BRITETIXException.BRITETIXModelError(LException.Message, this, -1, LException);
						}
					}
				}
				FName = LNewValue;
			}
		}
        /// <summary>
        /// Backing field for AliasName; empty means the model has no alias.
        /// </summary>
        private string FAliasName = string.Empty;
        /// <summary>
        /// 模型别名
        /// </summary>
        public string AliasName
        {
            get
            {
                return FAliasName;
            }
            // Same pattern as Name but checked with VerifyRefCodeEx. Whitespace-only input trims
            // to empty and clears the alias without any check.
            set
            {
                String LNewValue = string.Empty;
                CheckSchemaCanModify();

                if (!string.IsNullOrEmpty(value))
                {
                    LNewValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                    if (!string.IsNullOrEmpty(LNewValue))
                    {
                        try
                        {
                            BRITETIXHelper.VerifyRefCodeEx(LNewValue, "模型别名");
                        }
                        catch (Exception LException)
                        {
                            BRITETIXException.BRITETIXModelError(LException.Message, this, -1, LException);
                        }
                    }
                }
                FAliasName = LNewValue;
            }
        }
        /// <summary>
        /// Backing field for DisplayName; it gets a length check only, never the reference-code
        /// check.
        /// </summary>
        private string FDisplayName = string.Empty;
        /// <summary>
        /// 数据库显示名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                return FDisplayName;
            }
            // Unlike Name and AliasName, the trimmed text is only checked for length by
            // CheckStrLenOverflow, so spaces and other characters inside it are accepted.
            set
            {
                String LNewValue = string.Empty;
                CheckSchemaCanModify();

                if (!string.IsNullOrEmpty(value))
                {
                    LNewValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                    BRITETIXHelper.CheckStrLenOverflow(LNewValue);
                }

                FDisplayName = LNewValue;
            }
        }

		/// <summary>
		/// 只读
		/// </summary>
		private bool FReadonly;

		/// <summary>
		/// 模型的工作模式
		/// </summary>
		protected TGSPMode FMode;

        /// <summary>
        /// Events fire only in runtime and only while no BeginPauseEvents call is outstanding. The
        /// database and apply-update event helpers return early when this is false; the mode-change
        /// helpers look only at the pause counter.
        /// </summary>
        public bool EventEnabled
        {
            get
            {
                return (Mode == TGSPMode.gmRuntime) && (FPauseEventsCount == 0);
            }
        }
		/// <summary>
		/// 模型的工作模式
		/// </summary>
		public TGSPMode Mode {
			get {
				return FMode;
			}
			// Setting the mode runs the full transition in DoSetMode, including veto events and
			// rollback, rather than just storing the value.
			set {
				DoSetMode(value);
			}
		}
		/// <summary>
		/// 执行的命令类型
		/// </summary>
		public TGSPDoCommandMode DoCommandMode {
			get {
				return Context.CommandCenter.DoCommandMode;
			}
		}
		/// <summary>
		/// 模型只读模式
		/// </summary>
		public bool Readonly {
			get {
				return FReadonly;
			}
			// Setting the current value is a no-op. Outside runtime only the flag changes, and
			// DoSetMode_LoadToRuntime applies it later. In runtime, turning readonly on tears down
			// parsers, macros and providers, and turning it off rebuilds parsers and dynamic view
			// filter triggers.
			set {
				if(value == FReadonly) {
					return;
				}
				FReadonly = value;
				if(FMode != TGSPMode.gmRuntime) {
					return;
				}
				if(!FReadonly) {
                    SetReadonly_DoSetNotReadonly();
				}
				else {
                    SetReadonly_DoSetReadonly();
				}
			}
		}

        /// <summary>
        /// Free-form extension text; like the other schema fields it can only be set in design
        /// mode.
        /// </summary>
        private string FExtData = string.Empty;
        /// <summary>
        /// 扩展数据
        /// </summary>
        public string ExtData
        {
            get
            {
                return FExtData;
            }
            // Stored as given, without trimming or a null check, unlike RequiredTriggerDLLFiles.
            set
            {
                CheckSchemaCanModify();
                FExtData = value;
            }
        }
        /// <summary>
        /// Created in the constructor with this model as owner and never replaced, so the getter
        /// never returns null.
        /// </summary>
        private TGSPModelExtPropDefs FExtPropDefs;
        public TGSPModelExtPropDefs ExtPropDefs
        {
           get
            {
                return FExtPropDefs;
            }
        }
		/// <summary>
		/// Backing field for Remark; changes are restricted to design mode by the setter.
		/// </summary>
		private string FRemark = string.Empty;
		/// <summary>
		/// 注释
		/// </summary>
		public string Remark {
			get {
				return FRemark;
			}
			// Design-only like the other schema properties; the value is stored untrimmed.
			set {
				CheckSchemaCanModify();
				FRemark = value;
			}
		}

		/// <summary>
		/// 数据库
		/// </summary>
		internal TGSPDatabaseObjectList FDatabases;

		/// <summary>
		/// 数据库个数
		/// </summary>
		public int DatabaseCount {
			// Count of the internal list, which also bounds the indexer and Move.
			get {
				return FDatabases.Count;
			}
		}

		/// <summary>
		/// 不可见属性提供器容器引用
		/// </summary>
		public TGSPProviderCenter ProviderCenter {
			get {
				// The provider center lives in the context, so this and RefreshProviderCount read
				// the same object.
				return Context.ProviderCenter;
			}
		}

		/// <summary>
		/// 临时表
		/// </summary>
		private TGSPTempTables FTempTables;

		/// <summary>
		/// 临时表
		/// </summary>
		public TGSPTempTables TempTables {
			get {
				return FTempTables;
			}
		}
        /// <summary>
        /// Model-level constants; compiled by PreCompile before the per-database constants.
        /// </summary>
        internal TGSPModelConstDefs FConstDefs;

		/// <summary>
		/// 模型常量定义
		/// </summary>
		public TGSPModelConstDefs ConstDefs {
			get {
				return FConstDefs;
			}
		}

		/// <summary>
		/// 模型操作上下文
		/// </summary>
		private TGSPContext FContext;

		/// <summary>
		/// 模型操作上下文
		/// </summary>
		public TGSPContext Context {
			get {
				return FContext;
			}
		}

		/// <summary>
		/// 事件容器
		/// </summary>
		internal TGSPModelEventContainer FModelEventContainer;
        public IGSPModelEventContainer ModelEventContainer
        {
            get
            {
                return FModelEventContainer;
            }
        }

		/// <summary>
		/// 事件容器
		/// </summary>
		internal TGSPDatabaseEventContainer FDatabaseEventContainer;

		/// <summary>
		/// 事件容器
		/// </summary>
		internal TGSPTableEventContainer FTableEventContainer;

		/// <summary>
		/// 事件容器
		/// </summary>
		internal TGSPRecordEventContainer FRecordEventContainer;

		/// <summary>
		/// 事件容器
		/// </summary>
		internal TGSPFieldEventContainer FFieldEventContainer;

		/// <summary>
		/// 原模型
		/// </summary>
		private Stream FOriginModel;

		/// <summary>
		/// 临界区
		/// </summary>
        private ReaderWriterLockHelper FCriticalSection;

		/// <summary>
		/// 临界区
		/// </summary>
        public ReaderWriterLockHelper CriticalSection
        {
			get {
				return FCriticalSection;
			}
		}

		/// <summary>
		/// 暂停事件计数器
		/// </summary>
		private int FPauseEventsCount;

		/// <summary>
		/// 执行事件次数
		/// </summary>
		private int FDoEventsCount;

		/// <summary>
		/// 引用提供器的次数
		/// </summary>
		public int RefreshProviderCount {
			get {
				// Read straight from the provider center, so it reflects provider activity rather
				// than anything stored on the model.
				return FContext.ProviderCenter.RefreshProviderCount;
			}
		}

		/// <summary>
		/// 状态栈
		/// </summary>
		private List<int> FStateStack;
        /// <summary>
        /// 解释器引用
        /// </summary>
        private IGEPEngine FGEPEngine;
        /// <summary>
        /// 解释器引用
        /// </summary>
        public IGEPEngine GEPEngine
        {
            get
            {
                // Returns the engine passed to the constructor; clones and sub-model info built
                // from this model reuse the same engine.
                IGEPEngine LGEPEngine = FGEPEngine;
                return LGEPEngine;
            }
        }
        /// <summary>
        /// 逻辑版本
        /// </summary>
        private string FBizVersion = string.Empty;
        public string BizVersion
		{
            get
            {
                return FBizVersion;
            }
            // Null becomes an empty string and other values are trimmed. Unlike the other text
            // properties there is no design-mode check, so it can be changed in any mode.
            set
            {
                FBizVersion = (value == null) ? "" : value.Trim();
            }
		}

        private TGSPOpenTickCountInfos FOpenTickCountInfos;
        /// <summary>
        /// The four container getters return the internal containers that the DoBefore/DoAfter
        /// helpers read their event lists from.
        /// </summary>
        public IGSPDatabaseEventContainer DatabaseEventContainer
        {
            get
            {
                return FDatabaseEventContainer;
            }
        }

        public IGSPTableEventContainer TableEventContainer
        {
            get
            {
                return FTableEventContainer;
            }
        }

        public IGSPRecordEventContainer RecordEventContainer
        {
            get
            {
                return FRecordEventContainer;
            }
        }

        public IGSPFieldEventContainer FieldEventContainer
        {
            get
            {
                return FFieldEventContainer;
            }
        }

        /// <summary>
        /// Backing field for RequiredTriggerDLLFiles; kept trimmed and never null by its setter.
        /// </summary>
        private string FRequiredTriggerDLLFiles = string.Empty;
        /// <summary>
        /// 模型所依赖的触发器DLL文件列表
        /// </summary>
        public string RequiredTriggerDLLFiles
        {
            get
            {
                return FRequiredTriggerDLLFiles;
            }
            // Design mode only; null becomes empty and other values are trimmed before storing.
            set
            {
                CheckSchemaCanModify();
                FRequiredTriggerDLLFiles = (value == null) ? "" : value.Trim();
            }
        }

        /// <summary>
        /// 附加用户数据
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// GSP版本号
        /// </summary>
        public string Version {
            get {
                
                return "2.3.11";
            }
        }

        public bool DelayBuildParser
        {
            get
            {
                // The flag is only stored and returned here.
                return FDelayBuildParser;
            }
            set
            {
                FDelayBuildParser = value;
            }
        }
        #endregion

        #region 构造器
        /// <summary>
        /// 新建实例
        /// </summary>
        public TGSPModel(bool ALogCommand, IGEPEngine AGEPEngine)
		{
            // The engine reference is kept as given; Clone passes it to the new model and the
            // string CreateSubModel overload gives it to the sub-model info.
            FGEPEngine = AGEPEngine;
			FName = "BRITETIXModel";
            // Read/write lock helper exposed through CriticalSection for callers; the methods
            // shown here do not take it themselves.
            FCriticalSection = new ReaderWriterLockHelper();
			FDatabases = new TGSPDatabaseObjectList();
			// The name hash starts empty, so FindDatabase falls back to a linear IndexOf until
			// PreCompile or an add in load or runtime mode fills it.
			FDatabaseNameHash = new BraletorHashtable();
			// The context receives this model and the command-logging switch, and owns the command
			// center and provider center used throughout.
			FContext = new TGSPContext(this, ALogCommand);
			// When the provider center removes a provider it calls DoRemoveProvider, which
			// unregisters macro providers from their tables.
			FContext.ProviderCenter.OnRemoveProvider = DoRemoveProvider;
            FExtPropDefs = new TGSPModelExtPropDefs(this);
			FConstDefs = new TGSPModelConstDefs(this);
			FTempTables = new TGSPTempTables(this);
			// FStateStack records nesting: BeginTransaction pushes 1 and BeginUpdate pushes 2.
			// EndTransaction and Rollback require a 1 on top, EndUpdate and CancelUpdate a 2, so
			// the two kinds must close in reverse order. For example BeginTransaction,
			// BeginUpdate, EndTransaction is reported as unpaired because the top entry is 2.
			FStateStack = new List<int>();
			// A new model starts in runtime with no databases, so events are enabled as soon as it
			// is built.
			FMode = TGSPMode.gmRuntime;
			FModelEventContainer = new TGSPModelEventContainer();
			FDatabaseEventContainer = new TGSPDatabaseEventContainer();
			FTableEventContainer = new TGSPTableEventContainer();
			FRecordEventContainer = new TGSPRecordEventContainer();
			FFieldEventContainer = new TGSPFieldEventContainer();
		}
		#endregion

		/// <summary>
		/// 数据库
		/// </summary>
		/// <param name="AIndex">下标</param>
		public TGSPDatabase this[int AIndex] {
			get {
				// Valid indexes run from 0 to DatabaseCount - 1; with three databases, index 3 or
				// -1 is reported as out of range.
				if(AIndex < 0 || AIndex >= DatabaseCount) {
					BRITETIXException.BRITETIXModelError("下标访问越界", this, 50, null);
				}
				return FDatabases[AIndex];
			}
		}

		#region 添加删除交换
        /// <summary>
        /// 批量增加数据库
        /// </summary>
        /// <param name="ADatabases"></param>
        public void Add(ICollection<IGSPDatabase> ADatabases)
        {
            // Routes batch adds through the same virtual AddDatabases as single adds.
            AddDatabases(ADatabases);
        }

		/// <summary>
		/// 创建计算字段关系图
		/// </summary>
		/// <param name="ADatabases">需要增加的数据库</param>
		private void AddDatabases_DoBuildCalcFieldSchemaGraph(List<TGSPDatabase> ADatabases) {
			// Adds the schemas of only the new databases to the shared calc-field graph without
			// clearing it, unlike BuildCalcFieldSchemaGraph, which clears the graph and rebuilds
			// it from every table.
			int LTableCount;
			TGSPTable LTable;
			foreach(TGSPDatabase LDatabase in ADatabases) {
				LTableCount = LDatabase.FTables.Count;
				for(int i = 0; i != LTableCount; i++) {
					LTable = LDatabase.Tables[i];
					LTable.TableSchema.BuildCalcFieldSchemaGraph(FContext.ProviderCenter.CalcFieldSchemaGraph);
				}
			}
		}

		/// <summary>
		/// 建立引用字段(计算字段/规则的引用关系)
		/// </summary>
		private void AddDatabases_DoBuildRefByCalcFields(List<TGSPDatabase> ADatabases) {
			// Runs after the new tables' parsers are built, since the references are taken from
			// calc fields and rules.
			int LTableCount;
			TGSPTable LTable;
			for (int i = 0; i < ADatabases.Count; i++) {
				LTableCount = ADatabases[i].FTables.Count;
				for (int j = 0; j < LTableCount; j++) {
					LTable = ADatabases[i].Tables[j];
					LTable.BuildRefByCalcFields();
				}
			}
		}

		/// <summary>
		/// 在设计期添加数据库
		/// </summary>
        /// <param name="ADatabases">需要增加的数据库</param>
		private void AddDatabases_DoAddInDesignMode(List<TGSPDatabase> ADatabases) {
			// Design mode only forces each database into design and appends it. No name hash,
			// precompile or graph work is done here; PreCompile rebuilds the hash when the model
			// leaves design.
			foreach(TGSPDatabase LDatabase in ADatabases) {
				LDatabase.Mode = TGSPMode.gmDesign;
				LDatabase.FInModel = true;
				FDatabases.Add(LDatabase);
			}
		}

		/// <summary>
		/// 在装载期添加数据库
		/// </summary>
		/// <param name="ADatabases">需要增加的数据库</param>
		private void AddDatabases_DoAddInLoadMode(List<TGSPDatabase> ADatabases) {
			// The databases are appended first and their original modes saved afterwards, so the
			// catch block can detach them and put each one back in the mode it arrived in.
			TGSPMode[] LDatabaseModes = new TGSPMode[ADatabases.Count];
			foreach(TGSPDatabase LDatabase in ADatabases) {
				LDatabase.FInModel = true;
				FDatabases.Add(LDatabase);
			}
			for (int i = 0; i < ADatabases.Count; i++) {
				LDatabaseModes[i] = ADatabases[i].Mode;
			}
			try {
				// Registration fails on an empty name or a name or alias that is already taken,
				// before any database is compiled.
				AddToDatabaseNameHash(ADatabases);
				foreach(TGSPDatabase LDatabase in ADatabases) {
					if(LDatabase.Mode == TGSPMode.gmDesign) {
						LDatabase.PreCompile();
					}
				}
				// Every new database ends in load mode, whatever mode it arrived in, once any
				// design-mode ones have been precompiled.
				foreach(TGSPDatabase LDatabase in ADatabases) {
					LDatabase.DoSetMode(TGSPMode.gmLoad);
				}
                //编译自定义宏
                List<TGSPTable> tableList = new List<TGSPTable>();
                foreach (TGSPDatabase LDatabase in ADatabases)
                {
                    for (int i = 0; i != LDatabase.Tables.Count; i++)
                    {
                        TGSPTable LTable = LDatabase.Tables[i];
                        tableList.Add(LTable);
                    }
                    
                }

                // Custom macro definitions are compiled over all tables of the new databases in
                // one call, after each database reaches load mode.
                BRITETIXModelUtils.DoCompileCustomMacroDefs(tableList);
                AddDatabases_DoBuildCalcFieldSchemaGraph(ADatabases);
			}
			catch {
				// Undo runs in reverse order: detach each database, restore its saved mode, drop
				// its hash entries, then rebuild the calc-field graph from the tables still in the
				// model before rethrowing.
				for (int i = ADatabases.Count - 1; i >= 0; i--) {
					DoRemoveDatabase(ADatabases[i]);
					ADatabases[i].Mode = LDatabaseModes[i];
				}
				RemoveFromDatabaseNameHash(ADatabases);
				BuildCalcFieldSchemaGraph(FContext.ProviderCenter.CalcFieldSchemaGraph);
				throw;
			}
		}

		/// <summary>
		/// 保存命令到命令中心
		/// </summary>
		/// <param name="ADatabases">数据库列表</param>
		private void AddDatabases_DoSaveCommand(List<TGSPDatabase> ADatabases) {
			// Nothing is recorded when the command center has logging disabled.
			if(!CommandEnable()) {
				return;
			}
			TGSPAddDatabaseCommand LCommand = new TGSPAddDatabaseCommand(this);
			LCommand.SetDatabases(ADatabases.ToArray());
			FContext.CommandCenter.AddCommand(LCommand);
		}

		/// <summary>
		/// 在运行期添加数据库
		/// </summary>
        /// <param name="ADatabases">需要增加的数据库</param>	
		private void AddDatabases_DoAddInRuntimeMode(List<TGSPDatabase> ADatabases) {
			// Runtime adds run inside a command transaction. LDatabases and LDatabaseModes hold
			// only the databases the before-insert event accepted, with the mode each had on
			// arrival, so the outer catch can restore them.
			List<TGSPMode> LDatabaseModes = new List<TGSPMode>();
			List<TGSPDatabase> LDatabases = new List<TGSPDatabase>();
			List<TGSPTable> LTables = new List<TGSPTable>();
			Context.CommandCenter.BeginTransaction();
			try {
				int LCount = 0;
				foreach(TGSPDatabase LDatabase in ADatabases) {
					// The index passed to the event is the position the database would take. With
					// two databases already present, the first new one gets 2 and, if accepted,
					// the next gets 3 because the list grows after each acceptance. Rejected
					// databases are skipped silently.
					if(DoBeforeInsertDatabase(FDatabases.Count, LDatabase)) {
						LCount++;
						LDatabases.Add(LDatabase);
						LDatabaseModes.Add(LDatabase.Mode);
						LDatabase.FInModel = true;
						FDatabases.Add(LDatabase);
					}
				}
				// When every database was vetoed the transaction is closed normally and nothing
				// else happens.
				if(LCount == 0) {
					Context.CommandCenter.EndTransaction();
					return;
				}
				try {
					// From here the new databases move stage by stage: hash registration,
					// precompile, design to load, custom macro compile, load to runtime,
					// calc-field graph, validity check, master records, then parsers.
					AddToDatabaseNameHash(LDatabases);
					foreach(TGSPDatabase LDatabase in LDatabases) {
						if(LDatabase.Mode == TGSPMode.gmDesign) {
							LDatabase.PreCompile();
						}
					}
					foreach(TGSPDatabase LDatabase in LDatabases) {
						if(LDatabase.Mode == TGSPMode.gmDesign) {
							LDatabase.DoSetMode(TGSPMode.gmLoad);
						}
					}
					foreach (TGSPDatabase LDatabase in ADatabases)
					{
						for (int i = 0; i != LDatabase.Tables.Count; i++)
						{
							TGSPTable LTable = LDatabase.Tables[i];
							LTables.Add(LTable);
						}
					}
                    BRITETIXModelUtils.DoCompileCustomMacroDefs(LTables);
					foreach(TGSPDatabase LDatabase in LDatabases) {
						LDatabase.DoSetMode(TGSPMode.gmRuntime);
					}
					AddDatabases_DoBuildCalcFieldSchemaGraph(LDatabases);
					foreach(TGSPDatabase LDatabase in LDatabases) {
						for(int j = 0; j != LDatabase.Tables.Count; j++) {
							LDatabase.Tables[j].CheckValidaty();
						}
					}
					foreach(TGSPDatabase LDatabase in LDatabases) {
						for(int j = 0; j != LDatabase.Tables.Count; j++) {
							LDatabase.Tables[j].SetMasterRecord();
						}
					}
					// Parser building runs inside a context update. On failure the update is
					// cancelled and the providers registered for these databases are removed
					// before the error reaches the cleanup below.
					Context.BeginUpdate();
					try {
						foreach(TGSPDatabase LDatabase in LDatabases) {
							for(int j = 0; j != LDatabase.Tables.Count; j++) {
								TGSPTable LTable = LDatabase.Tables[j];
								LTable.BuildParsers();
							}
						}
						AddDatabases_DoBuildRefByCalcFields(LDatabases);
						Context.EndUpdate();
					}
					catch (Exception LException) {
						Context.CancelUpdate();
						RemoveProviders(LDatabases);
						throw LException;
					}
				}
				catch (Exception LException) {
					// Cleanup treats each accepted database as deleted: before/after delete events
					// fire around detaching it, then its hash entries are dropped and the
					// calc-field graph is rebuilt from what remains.
					for(int i = 0; i != LDatabases.Count; i++) {
						TGSPDatabase LDatabase = LDatabases[i];
						DoBeforeDeleteDatabase(LDatabase);
						DoRemoveDatabase(LDatabase);
						DoAfterDeleteDatabase(LDatabase);
					}
					RemoveFromDatabaseNameHash(LDatabases);
					BuildCalcFieldSchemaGraph(FContext.ProviderCenter.CalcFieldSchemaGraph);
					throw LException;
				}
				// The add command is recorded only after every stage has succeeded; after-insert
				// events follow, and only then is the transaction committed.
				AddDatabases_DoSaveCommand(LDatabases);
				foreach(TGSPDatabase LDatabase in LDatabases) {
					DoAfterInsertDatabase(LDatabase);
				}
				Context.CommandCenter.EndTransaction();
			}
			catch(Exception LException) {
				// Any failure rolls back the command transaction and restores each accepted
				// database to the mode it had on arrival, working backwards.
				Context.CommandCenter.Rollback();
				for(int i = LDatabases.Count - 1; i >= 0; i--) {
					LDatabases[i].Mode = LDatabaseModes[i];
				}
				throw LException;
			}
		}

        /// <summary>
        /// 添加数据库
        /// </summary>
        /// <param name="ADatabases">需要增加的数据库</param>
        protected virtual void AddDatabases(ICollection<IGSPDatabase> ADatabases)
		{
			// An empty collection returns before the readonly check. Null entries are skipped, a
			// database already in a model is reported as an error, and every remaining one is
			// rebound to this model before the mode-specific add runs. Each element is cast to
			// TGSPDatabase, so an IGSPDatabase of another type raises InvalidCastException.
			if (ADatabases.Count == 0)
			{
				return;
			}
			List<TGSPDatabase> LDatabases = new List<TGSPDatabase>();
			CheckReadonly();
			foreach (TGSPDatabase LDatabase in ADatabases)
			{
				if (LDatabase != null)
				{
					if (LDatabase.FInModel)
					{
						BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]已经添加到模型中", LDatabase.Name),
                            this,
							1003);
					}
					LDatabases.Add(LDatabase);
				}
			}
			if (LDatabases.Count == 0)
			{
				return;
			}
			foreach (TGSPDatabase LDatabase in LDatabases)
			{
				if ((!object.ReferenceEquals(LDatabase.Model, this)))
				{
					LDatabase.Model = this;
				}
			}
			// Observers stay locked for the whole add, so views are not notified mid-way;
			// EndLockObservers runs in finally even when the add fails.
			Context.BeginLockObservers();
			try
			{
				switch (FMode)
				{
					case TGSPMode.gmDesign:
						{
							AddDatabases_DoAddInDesignMode(LDatabases);
							break;
						}
					case TGSPMode.gmLoad:
						{
							AddDatabases_DoAddInLoadMode(LDatabases);
							break;
						}
					case TGSPMode.gmRuntime:
						{
							AddDatabases_DoAddInRuntimeMode(LDatabases);
							break;
						}
				}
				// The mode is read again after the add. In runtime every table of the new
				// databases also gets its dynamic view filter triggers built.
				if (FMode == TGSPMode.gmRuntime)
				{
					foreach (TGSPDatabase LDatabase in LDatabases)
					{
						int LTableCount = LDatabase.Tables.Count;
						for (int i = 0; i < LTableCount; i++)
						{
							LDatabase.Tables[i].BuildDynamicViewFilterTriggers();
						}
					}
				}
			}
			finally
			{
				Context.EndLockObservers();
			}
		}

		/// <summary>
		/// 在模型中添加数据库
		/// </summary>
		/// <param name="ADatabase">数据库</param>
        public void Add(IGSPDatabase ADatabase)
		{
			// Wrapping the single database in a list lets it share the batch path; AddDatabases
			// repeats the readonly check.
			CheckReadonly();
			AddDatabases(new List<IGSPDatabase>() { ADatabase });
		}

        public void AddTempTable(TGSPTable ATempTable)
		{
			// Temp tables go straight into FTempTables, with no mode, readonly or event handling.
			FTempTables.Add(ATempTable);
		}

		/// <summary>
        /// 将数据库添加进哈希表
		/// </summary>
        /// <param name="ADatabases">需要增添的数据库列表</param>
        private void AddToDatabaseNameHash(ICollection<TGSPDatabase> ADatabases)
		{
			// Names and non-empty aliases share one key space, so a database cannot take a name
			// that another uses as an alias. For example, if database A has alias X, adding a
			// database named X is reported as already existing. On any failure every database in
			// ADatabases is removed again; RemoveFromDatabaseNameHash only drops keys that point
			// to that same object, so entries of databases already in the model stay.
			if (FDatabaseNameHash == null)
			{
				FDatabaseNameHash = new BraletorHashtable();
			}
			try
			{
				foreach(TGSPDatabase LDatabase in ADatabases) {
					if(string.IsNullOrEmpty(LDatabase.Name)) {
						BRITETIXException.BRITETIXDatabaseError("数据库名不能为空", LDatabase,
							2001, null);
					}
					if(!FDatabaseNameHash.ContainsKey(LDatabase.Name)) {
						FDatabaseNameHash.Add(LDatabase.Name, LDatabase);
					}
					else {
						BRITETIXException.BRITETIXDatabaseErrorFmt(String.Format("名称为[{0}]的数据库已存在", LDatabase.Name),
							LDatabase, 2002);
					}
					if(!string.IsNullOrEmpty(LDatabase.AliasName)) {
						if(!FDatabaseNameHash.ContainsKey(LDatabase.AliasName)) {
							FDatabaseNameHash.Add(LDatabase.AliasName, LDatabase);
						}
						else {
							BRITETIXException.BRITETIXDatabaseErrorFmt(String.Format("别名为[{0}]的数据库已存在", LDatabase.AliasName),
								LDatabase, 2003);
						}
					}
				}
			}
			catch {
				RemoveFromDatabaseNameHash(ADatabases);
				throw;
			}
		}
		#endregion

		#region 条件宏优化
        public void AnalyzeConditionMacroOptimization(TDelimiterStrings AResult)
		{
			// Refused in design mode. Iterating the model yields tables, not databases, so the
			// header line is written once per table that reports anything, and a database with two
			// such tables gets two headers.
			if(Mode == TGSPMode.gmDesign) {
				BRITETIXException.BRITETIXModelError("当前操作不允许在设计期执行", this,
					43, null);
			}
			// One buffer is reused for every table and cleared after its lines are copied into
			// AResult.
			TDelimiterStrings LTableResult = new TDelimiterStrings(';', true, true);
			foreach(TGSPTable LTable in this) {
				LTable.AnalyzeConditionMacroOptimization(LTableResult);
				if(LTableResult.Count > 0) {
					AResult.Add(string.Format("数据库{0}:", LTable.Database.Name));
					AResult.AppendFrom(LTableResult);
					LTableResult.Clear();
				}
			}
		}
		#endregion

		#region AssignData
        public void AssignData(TGSPModel ASource)
		{
			// Load mode only. Own data is cleared first, so a database with no counterpart in
			// ASource ends up empty.
			if(FMode != TGSPMode.gmLoad) {
				BRITETIXException.BRITETIXModelError("当前操作只能在装载期执行", this,
					44, null);
			}
			ClearData();
			int LCount = DatabaseCount;
			for(int i = 0; i != LCount; i++) {
				// The source is matched by this database's name and then its alias; IndexOf
				// compares both against the source's names and aliases without regard to case.
				int LSourceIndex = ASource.IndexOf(this[i].Name);
				if(LSourceIndex == -1 && !string.IsNullOrEmpty(this[i].AliasName)) {
					LSourceIndex = ASource.IndexOf(this[i].AliasName);
				}
				if(LSourceIndex != -1) {
					this[i].AssignData(ASource[LSourceIndex]);
				}
			}
		}
		#endregion

		#region BatchRemoveRecord
        public void BatchRemoveRecord(ICollection<IGSPRecord> ARecords)
		{
            // Readonly is checked after the list is built. Every record must belong to this model
            // through its table's ContextModel, and the index in the error message counts from 0.
            TGSPRecordList LRecords = new TGSPRecordList(ARecords);
			CheckReadonly();
			if(LRecords == null || LRecords.Count == 0) {
				return;
			}
			for(Int32 i = 0; i < LRecords.Count; i++) {
				if(!object.ReferenceEquals(LRecords[i].Table.ContextModel, this)) {
					BRITETIXException.BRITETIXModelErrorFmt(String.Format("第{0}条记录不属于当前模型", i), this,
						1005);
				}
			}
			// In runtime the list is expanded with cascade-dependent records and deleted in one
			// DoDeleteRecords call. In the other modes each record's own Delete is called in
			// order.
			if(Mode == TGSPMode.gmRuntime) {
				TGSPRecordList LCascadeRecords = BRITETIXModelUtils.BuildCascadeDeleteRecordList(LRecords);
				DoDeleteRecords(LCascadeRecords);
			}
			else {
				for(int i = 0; i < LRecords.Count; i++) {
					LRecords[i].Delete();
				}
			}
		}
		#endregion

		#region BeginPauseEvents
		public void BeginPauseEvents()
		{
			// A counter rather than a flag, so nested pause calls need matching EndPauseEvents
			// calls before events resume.
			FPauseEventsCount++;
		}
		#endregion

		/// <summary>
		/// 锁定观察者
		/// </summary>
		public void BeginLockObservers()
		{
			FContext.BeginLockObservers();
		}

		#region BeginPauseCommand
		public void BeginPauseCommand()
		{
			FContext.CommandCenter.BeginPauseCommand();
		}
		#endregion

		#region BeginUpdate Rollback EndUpdate
		public void BeginTransaction()
		{
			// Pushes 1 so that EndTransaction and Rollback can check they close a transaction and
			// not an update.
			FContext.CommandCenter.BeginTransaction();
			FStateStack.Add(1);
		}

		public void BeginUpdate()
		{
			// Runtime only. Locks observers, begins a context update and pushes 2; EndUpdate and
			// CancelUpdate undo these steps in reverse.
			if(Mode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			FContext.BeginLockObservers();
			FContext.BeginUpdate();
			FStateStack.Add(2);
		}
		#endregion

		#region BuildCalcFieldSchemaGraph
        internal void BuildCalcFieldSchemaGraph(TGSPCalcFieldSchemaGraph AGraph)
		{
			// Clears the graph and rebuilds it from every table in the model; removal and failure
			// paths use this because the graph cannot be edited one database at a time.
			AGraph.Clear();
			foreach(TGSPTable LTable in this) {
				LTable.TableSchema.BuildCalcFieldSchemaGraph(AGraph);
			}
		}

		/// <summary>
		///  构造结构间的引用关系
		/// </summary>
		private void DoBuildSchemaRefGraph()
		{
			// The schema reference graph is also rebuilt from scratch from every table schema.
			FContext.SchemaRefGraph.Clear();
			foreach(TGSPTable LTable in this) {
				BRITETIXSchemaRefGraph.BuildSchemaRefGraph(FContext.SchemaRefGraph, LTable.TableSchema);
			}
		}
		#endregion

        #region BuildDatabaseNameHash

        /// <summary>
        /// Maps each database name and non-empty alias to its database. PreCompile rebuilds it when
        /// the model leaves design, and runtime and load adds and removals keep it in step;
        /// FindDatabase uses it whenever it is non-empty.
        /// </summary>
        internal BraletorHashtable FDatabaseNameHash;

		/// <summary>
        /// 构造数据库名字段列表 只是把原来的数据拷贝了一份到FDatabaseNameHash里
		/// </summary>
        private void BuildDatabaseNameHash()
		{
			// Rebuilds the whole hash from FDatabases. If any name or alias is duplicated the hash
			// is left empty, so FindDatabase falls back to a linear search.
			FDatabaseNameHash.Clear();
			try
			{
				AddToDatabaseNameHash(FDatabases);
			}
			catch
			{
				FDatabaseNameHash.Clear();
				throw;
			}
		}
		#endregion

		#region CancelIgnoreFieldConstraint
		public void CancelIgnoreFieldConstraint()
		{
			// Runtime only; the ignore state itself lives in the context.
			if(FMode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			FContext.CancelIgnoreFieldConstraint();
		}
		#endregion

		#region CheckModelValidaty
		/// <summary>
		/// 判断建立主从子表关系后的模型的有效性
		/// </summary>
		/// <param name="ARefModel">引用模型</param>
		/// <param name="ASubModelInfo">建立模型的关系信息</param>
		/// <param name="AForceForeignKey">是否给每一个主子表建立外部关系</param>
		public void CheckModelValidaty(TGSPModel ARefModel, IGSPSubModelInfo ASubModelInfo, bool AForceForeignKey)
		{
			// The cast uses "as", so a sub-model info of another type reaches the builder as null.
			TGSPSubModelBuilder.CheckRefValidaty(ARefModel, this, ASubModelInfo as TGSPSubModelInfo, AForceForeignKey);
		}
		#endregion

		#region CheckReadonly CheckSchemaCanModify
        internal void CheckSchemaCanModify()
		{
			// Every schema-level setter calls this, so any mode other than design is reported as
			// an error.
			if (Mode != TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXModelError("当前操作只能在设计期执行",
					this, 45, null);
			}
		}

		private void CheckReadonly()
		{
			// Readonly matters only in runtime. Separately, structural changes are refused from
			// inside an event handler while an undo or redo is being replayed, that is, when
			// InDoEvents is true and DoCommandMode is not dcmNone.
			if ((Mode == TGSPMode.gmRuntime) && FReadonly)
			{
				BRITETIXException.BRITETIXModelError("当前操作不允许在只读模式下执行",
					this, 62, null);
			}
			if (InDoEvents() && (Context.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone))
			{
				BRITETIXException.BRITETIXModelError("当前操作不允许在Undo Redo下的触发器中执行",
					this, 78, null);
			}
		}
		#endregion

		#region Clear
        public void Clear_DoClear()
		{
			// Providers are cleared between BeginLockOnRemoveProvider and EndLockOnRemoveProvider,
			// and the lock is released in finally even if clearing fails.
			FContext.ProviderCenter.BeginLockOnRemoveProvider();
			try {
				FContext.ProviderCenter.Clear();
				FDatabases.Clear();
				if(FDatabaseNameHash != null) {
					FDatabaseNameHash.Clear();
				}
			}
			finally {
				FContext.ProviderCenter.EndLockOnRemoveProvider();
			}
		}

		/// <summary>
		/// 清空
		/// </summary>
		public void Clear()
		{
			CheckReadonly();
			// Outside runtime the list and hash are simply emptied, with no events or commands.
			if(Mode != TGSPMode.gmRuntime) {
				FDatabases.Clear();
				if(FDatabaseNameHash != null) {
					FDatabaseNameHash.Clear();
				}
				return;
			}
			Context.CommandCenter.BeginTransaction();
			try {
				// Every database must pass its before-delete event; a veto is reported before
				// anything is removed.
				foreach(TGSPDatabase LDatabase in FDatabases) {
					if(!DoBeforeDeleteDatabase(LDatabase)) {
						BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]不允许删除", LDatabase.Name),
							this, 84);
					}
				}
				// A copy of the list is kept so the after-delete events can still be fired once
				// the model is empty.
				TGSPDatabaseObjectList LDatabases = new TGSPDatabaseObjectList();
				LDatabases.AppendFrom(FDatabases);
				BRITETIXDebug.Assert(FOriginModel == null, "TGSPModel.Clear 在开始修改或记录一个模型之前，FOriginModel必须为空");
				// The model is serialized before clearing so the clear command holds both the old
				// and the new state; FOriginModel is reset in finally, so the assert stays true
				// for the next snapshot.
				FOriginModel = new TGSPMemoryStream();
				try {
					BRITETIXModelObjStreamBuilder.Write(FOriginModel, this, true);
					Clear_DoClear();
					DoSaveModelCommand(BRITETIXCommandType.cmdModelClear);
				}
				finally {
					FOriginModel = null;
				}
				foreach(TGSPDatabase LDatabase in LDatabases) {
					DoAfterDeleteDatabase(LDatabase);
				}
				Context.CommandCenter.EndTransaction();
			}
			catch {
				Context.CommandCenter.Rollback();
				throw;
			}
		}

		/// <summary>
		/// 清空数据
		/// </summary>
		public void ClearData()
		{
			// Load mode only; each database clears its own data, and the schema stays.
			if(FMode != TGSPMode.gmLoad) {
				BRITETIXException.BRITETIXModelError("当前操作只能在装载期执行",
                    this, 44, null);
			}
			int LCount = DatabaseCount;
			for(int i = 0; i != LCount; i++) {
				this[i].ClearData();
			}
		}
		#endregion

		#region ClearUpdateCount
        /// <summary>
        /// 清空更新列表，以及更新次数
        /// </summary>
		public int ClearUpdateCount()
		{
			// The count lives in the provider center, and this returns whatever that call returns.
			return Context.ProviderCenter.ClearUpdateCount();
		}
		#endregion

        #region Clone

        public TGSPModel Clone(bool ALogCommand, bool ASchemaOnly)
        {
            // The clone gets a fresh context with its own logging setting but shares this model's
            // engine.
            TGSPModel LModel = new TGSPModel(ALogCommand, FGEPEngine);
            using (Stream LStream = new MemoryStreamEx()) {
                // The whole model, with calc values, is serialized to memory and read back into
                // the clone while the clone is in design mode. Schema-only clones read just the
                // structure, and full clones read data too.
                BRITETIXModelObjStreamBuilder.Write(LStream, this, true);
                LStream.Position = 0;
                LModel.Mode = TGSPMode.gmDesign;
                if(ASchemaOnly) {
                    BRITETIXModelObjStreamBuilder.ReadSchema(LStream, LModel, true);
                }
                else {
                    BRITETIXModelObjStreamBuilder.Read(LStream, LModel, false);
                }
            }
            // Setting the clone's mode afterwards runs the normal transitions, so a runtime source
            // yields a clone that is precompiled and has its parsers built.
            LModel.Mode = Mode;
            return LModel;
        }
        #endregion

		/// <summary>
		/// 当前模型操作上下文是否允许记录命令
		/// </summary>
		/// <returns></returns>
		public bool CommandEnable()
		{
			return Context.CommandCenter.CommandEnable();
		}

		/// <summary>
		/// 创建一个命令
		/// </summary>
		/// <param name="ACommandKind">命令类型</param>
		public IGSPCommand CreateCommand(BRITETIXCommandType ACommandKind)
		{
			return Context.CommandCenter.CreateCommand(ACommandKind);
		}

		/// <summary>
		/// 创建主从子模型
		/// </summary>
		/// <param name="ASubModelInfo">主从子表信息</param>
		/// <param name="ALogCommand">创建子模型是否记录命令</param>
		/// <param name="ASchemaOnly">只创建结构,还是结构和数据都创建</param>
		/// <param name="ACheckValidaty">创建完模型后是否检查模型有效性</param>
		public TGSPModel CreateSubModel(IGSPSubModelInfo ASubModelInfo, bool ALogCommand, 
				bool ASchemaOnly, bool ACheckValidaty)
		{
            // The direct cast raises InvalidCastException for a sub-model info that is not a
            // TGSPSubModelInfo.
            return TGSPSubModelBuilder.Execute(this, (TGSPSubModelInfo)ASubModelInfo, ALogCommand, ASchemaOnly,
				ACheckValidaty);
		}
		/// <summary>
		/// 创建主从子模型
		/// </summary>
		/// <param name="ASubModelInfo">主从子表信息</param>
		/// <param name="ALogCommand">创建子模型是否记录命令</param>
		/// <param name="ASchemaOnly">只创建结构,还是结构和数据都创建</param>
		/// <param name="ACheckValidaty">创建完模型后是否检查模型有效性</param>
		public TGSPModel CreateSubModel(object ASubModelInfo, bool ALogCommand,
				bool ASchemaOnly, bool ACheckValidaty)
		{
			return TGSPSubModelBuilder.Execute(this, (TGSPSubModelInfo)ASubModelInfo, ALogCommand, ASchemaOnly,
				ACheckValidaty);
		}

		/// <summary>
		/// 创建主从子模型
		/// </summary>
		/// <param name="ASubModelInfo">主从子表信息,利用TGSPSubModelInfo.SaveToXML生成</param>
		/// <param name="ALogCommand">创建子模型是否记录命令</param>
		/// <param name="ASchemaOnly">只创建结构,还是结构和数据都创建</param>
		/// <param name="ACheckValidaty">创建完模型后是否检查模型有效性</param>
		public TGSPModel CreateSubModel(String ASubModelInfo, bool ALogCommand,
				bool ASchemaOnly, bool ACheckValidaty)
		{
			// The XML text is parsed into a new sub-model info bound to this model's engine, then
			// passed to the typed overload.
			TGSPSubModelInfo LSubModelInfo = new TGSPSubModelInfo(this.GEPEngine);
            IXMLDocument LXmlDocument = XMLUtils.Create();
			LXmlDocument.XML = ASubModelInfo;
			LSubModelInfo.LoadFromXML(LXmlDocument);
			return CreateSubModel((IGSPSubModelInfo)LSubModelInfo, ALogCommand, ASchemaOnly, ACheckValidaty);
		}

        public void ApplyUpdate(IGSPApplyUpdateCommands ACommands)
        {
            // The before event can veto; with events disabled it returns true, so the commands
            // still run, only silently.
            if (DoBeforeApplyUpdate(ACommands))
            {
                ACommands.Execute(this);
                DoAfterApplyUpdate(ACommands);
            }
        }

		/// <summary>
		/// 删除数据库
		/// </summary>
		/// <param name="AIndex">下标</param>
		public void Delete(int AIndex)
		{
			CheckReadonly();
			// The indexer validates AIndex before the removal is dispatched by mode.
			RemoveDatabases(new TGSPDatabase[] { this[AIndex] });
		}

		#region DoAfterDeleteDatabase
		private void DoAfterDeleteDatabase(TGSPDatabase ADatabase)
		{
            // Events are skipped outside runtime or while paused. BeginDoEvents/EndDoEvents raise
            // FDoEventsCount around the handlers so CheckReadonly can spot structural changes made
            // from a handler during undo or redo.
            if (!EventEnabled)
            {
				return;
			}
			if(FDatabaseEventContainer.AfterDeleteEventList.Count > 0) {
				BeginDoEvents();
				try {
					// The first argument tells handlers whether the change comes from replaying a
					// command.
					FDatabaseEventContainer.AfterDeleteEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, ADatabase);
				}
				finally {
					EndDoEvents();
				}
			}
		}
		#endregion

		#region DoAfterInsertDatabase
		private void DoAfterInsertDatabase(TGSPDatabase ADatabase)
		{
            // Fires once per database after a runtime add has been committed to the list and the
            // command recorded.
            if (!EventEnabled)
            {
				return;
			}
			if(FDatabaseEventContainer.AfterInsertEventList.Count > 0) {
				BeginDoEvents();
				try {
					FDatabaseEventContainer.AfterInsertEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, ADatabase);
				}
				finally {
					EndDoEvents();
				}
			}
		}
		#endregion

		#region DoAfterModeChange
		private void DoAfterModeChange(TGSPMode AOldMode, TGSPMode ANewMode)
		{
			// Only the pause counter is checked, not the mode, so mode-change events also fire
			// when the model leaves runtime. Handlers receive the old mode; the new one is already
			// current.
			if(FPauseEventsCount != 0) {
				return;
			}
			if(FModelEventContainer.AfterModeChangeEventList.Count > 0) {
				BeginDoEvents();
				try {
					FModelEventContainer.AfterModeChangeEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, this, AOldMode);
				}
				finally {
					EndDoEvents();
				}
			}
		}
		#endregion

		#region DoAfterMoveDatabase
		private void DoAfterMoveDatabase(Int32 AFromIndex, Int32 AToIndex)
		{
            if (!EventEnabled)
            {
				return;
			}
			if(FDatabaseEventContainer.AfterMoveEventList.Count > 0) {
				BeginDoEvents();
				try {
					// Move events get no replay flag, only the model and both indexes.
					FDatabaseEventContainer.AfterMoveEventList.DoEvent(this, AFromIndex, AToIndex);
				}
				finally {
					EndDoEvents();
				}
			}
		}
		#endregion

		#region DoBeforeDeleteDatabase
		private bool DoBeforeDeleteDatabase(TGSPDatabase ADatabase)
		{
			// Defaults to allowing the delete; handlers can clear the flag through the ref
			// argument.
			bool LCanDelete = true;
            if (!EventEnabled)
            {
				return LCanDelete;
			}
			if(FDatabaseEventContainer.BeforeDeleteEventList.Count > 0) {
				BeginDoEvents();
				try {
					FDatabaseEventContainer.BeforeDeleteEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, ADatabase, ref LCanDelete);
				}
				finally {
					EndDoEvents();
				}
			}
			return LCanDelete;
		}
		#endregion

		#region DoBeforeInsertDatabase
        private bool DoBeforeInsertDatabase(int AIndex, TGSPDatabase ADatabase) {
			// Defaults to allowing the insert; handlers get the target index and can veto through
			// the ref argument.
			bool LCanInsert = true;
			if(!EventEnabled) {
				return LCanInsert;
			}
			if(FDatabaseEventContainer.BeforeInsertEventList.Count > 0) {
				BeginDoEvents();
				try {
					FDatabaseEventContainer.BeforeInsertEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, AIndex, ADatabase, ref LCanInsert);
				}
				finally {
					EndDoEvents();
				}
			}
			return LCanInsert;
		}
		#endregion

		#region DoBeforeModeChange
		private bool DoBeforeModeChange(TGSPMode AOldMode, TGSPMode ANewMode)
		{
            // Handlers receive the requested mode and can cancel the change; DoSetMode then
            // returns without changing anything.
            bool LCanModeChange = true;
            if (FPauseEventsCount != 0)
            {
                return LCanModeChange;
            }
            if (FModelEventContainer.BeforeModeChangeEventList.Count > 0)
            {
				BeginDoEvents();
                try
                {
                    FModelEventContainer.BeforeModeChangeEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, 
                                                                            this, ANewMode, ref LCanModeChange);
				}
                finally
                {
					EndDoEvents();
				}
			}
            return LCanModeChange;
		}
		#endregion

		#region DoBeforeMoveDatabase
        private bool DoBeforeMoveDatabase(Int32 AFromIndex, Int32 AToIndex) {
            // Any handler can cancel the move by clearing LCanMove.
            bool LCanMove = true;
            if(!EventEnabled) {
                return LCanMove;
			}
			if(FDatabaseEventContainer.BeforeMoveEventList.Count > 0) {
				BeginDoEvents();
				try {
					FDatabaseEventContainer.BeforeMoveEventList.DoEvent(this, AFromIndex, AToIndex, ref LCanMove);
				}
				finally {
					EndDoEvents();
				}
			}
            return LCanMove;
		}
		#endregion

		#region DoRemoveDatabase
		private void DoRemoveDatabase(TGSPDatabase ADatabase)
		{
			// Takes the database out of the list and clears FInModel so it can be added again. A
			// runtime database drops to load, while design and load databases keep their mode. The
			// name hash is left to the caller.
			FDatabases.Extract(ADatabase);
			ADatabase.FInModel = false;
			if(ADatabase.Mode == TGSPMode.gmRuntime) {
				ADatabase.Mode = TGSPMode.gmLoad;
			}
		}
		#endregion

		#region DoRemoveProvider
        private void DoRemoveProvider(IGSPProvider AProvider)
		{
			// Only the four macro provider types are unregistered from their owning table, which
			// is resolved through ModelIntf2Obj; null and other provider types are ignored.
			if(AProvider != null) {
				if((AProvider.ProviderType == TGSPProviderType.ptConditionMacro) ||
						(AProvider.ProviderType == TGSPProviderType.ptCustomMacro) ||
						(AProvider.ProviderType == TGSPProviderType.ptRowRefMacro)  ||
						(AProvider.ProviderType == TGSPProviderType.ptKeyValueMacro)) {
					((TGSPTable)ModelIntf2Obj.ImplObjOf(AProvider.Table)).UnRegisterMacro((TGSPCustomProvider)AProvider);
				}
			}
		}
		#endregion

		#region DoSaveModelCommand
		private void DoSaveModelCommand(BRITETIXCommandType ACommandKind)
		{
			// Without a snapshot nothing is recorded. The old model is copied from the start of
			// the snapshot and the new model is serialized as it is now, so the command can
			// restore either state.
			if(FOriginModel == null) {
				return;
			}
			BRITETIXDebug.Assert((ACommandKind >= BRITETIXCommandType.cmdModelClear) && !(ACommandKind > BRITETIXCommandType.cmdModelToRuntime),
				"TGSPModel.DoRecordModelCommand 参数非法,只能是cmdModelClear和cmdModelToRuntime");
			TGSPModelCommand LCommand = BRITETIXCommandProvider.CreateCommand(ACommandKind, this) as TGSPModelCommand;
			BRITETIXHelper.CopyFrom(LCommand.OldModel, FOriginModel, 0);
			BRITETIXModelObjStreamBuilder.Write(LCommand.NewModel, this, true);
			FContext.CommandCenter.AddCommand(LCommand);
		}
		#endregion

		#region DoSetMode
		#region Design->Load
        private void DoSetMode_DesignToLoad()
		{
			// PreCompile runs before the try, so its failures leave the mode unchanged and start
			// no rollback.
			PreCompile();
			int LCount;
			try {
				LCount = DatabaseCount;
				for(int i = 0; i != LCount; i++) {
					FDatabases[i].DoDesignToLoad();
				}
				List<TGSPTable> LTables = new List<TGSPTable>();
				foreach(TGSPTable LTable in this) {
					LTables.Add(LTable);
				}
                BRITETIXModelUtils.DoCompileCustomMacroDefs(LTables);
				// FMode is set only after every database has switched and macros have compiled, so
				// on failure the model is still in design.
				FMode = TGSPMode.gmLoad;
			}
			catch {
				// Rollback returns only the databases that already reached load mode to design
				// before rethrowing.
				LCount = DatabaseCount;
				for(int i = 0; i != LCount; i++) {
					if(FDatabases[i].Mode == TGSPMode.gmLoad) {
						FDatabases[i].DoLoadToDesign();
					}
				}
				throw;
			}
			// The graphs are built only once the whole transition has succeeded.
			BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
			DoBuildSchemaRefGraph();
		}
		#endregion

		#region Load->Runtime
        private void DoSetMode_LoadToRuntime()
		{
			// LDatabaseIndex counts the databases already switched, so rollback reverts only
			// those. With three databases and a failure in the second, it is 1 and only the first
			// is returned to load.
			int LDatabaseIndex = 0;
			LDatabaseIndex = 0;
			// FMode becomes runtime before the databases switch, so code running during the
			// transition already sees runtime, and InLoadToRuntime marks that it is part of this
			// transition.
			FMode = TGSPMode.gmRuntime;
			Context.InLoadToRuntime = true;
			Context.BeginLockObservers();
			try {
				int LCount;
				try {
					Context.BeginUpdate();
					try {
						LCount = DatabaseCount;
						for(int i = 0; i != LCount; i++) {
							FDatabases[i].DoLoadToRuntime();
							LDatabaseIndex++;
						}
						// Table validity checks are skipped when IgnoreCheckConstraint is set.
						if(!Context.IgnoreCheckConstraint) {
							foreach(TGSPTable LTable in this) {
								LTable.CheckValidaty();
							}
						}
						foreach(TGSPTable LTable in this) {
							LTable.SetMasterRecord();
						}
						// Parsers are skipped only when the model is readonly and constraint
						// checks are ignored; in every other case they are built.
						if(!FReadonly || !Context.IgnoreCheckConstraint) {
							foreach(TGSPTable LTable in this) {
								LTable.BuildParsers();
							}
						}
						Context.EndUpdate();
						// Field relations are cleared after the update unless calc-field refresh
						// is ignored.
						if(!Context.IgnoreRefreshCalcField) {
							Context.ProviderCenter.ClearFieldRelations();
						}
					}
					catch {
						Context.CancelUpdate();
						throw;
					}
					// A readonly model that had its parsers built for validation is set writable
					// and then readonly again through the setter; since the mode is now runtime,
					// the setter runs SetReadonly_DoSetReadonly and clears them.
					if(FReadonly && !Context.IgnoreCheckConstraint) {
						FReadonly = false;
						Readonly = true;
					}
					Context.InLoadToRuntime = false;
				}
				catch {
					// Failure clears the providers, reverts the databases that switched, and puts
					// the model back in load mode.
					Context.InLoadToRuntime = false;
					Context.ProviderCenter.Clear();
					for(int i = 0; i < LDatabaseIndex; i++) {
						FDatabases[i].DoRuntimeToLoad();
					}
					FMode = TGSPMode.gmLoad;
					throw;
				}
				// Only after a successful switch does every table get its dynamic view filter
				// triggers and a rebuild notification to its observers.
				foreach(TGSPTable LTable in this) {
					LTable.BuildDynamicViewFilterTriggers();
					LTable.NotifyObserversRebuild();
				}
				// The snapshot left by an earlier runtime-to-load step, if any, becomes the old
				// model of this command. A runtime, load, runtime round trip is therefore recorded
				// as one model command, and the snapshot is released afterwards.
				if(CommandEnable()) {
					DoSaveModelCommand(BRITETIXCommandType.cmdModelToRuntime);
					FOriginModel = null;
				}
			}
			finally {
				Context.EndLockObservers();
			}
		}
		#endregion

		#region Runtime->Load
        private void DoSetMode_RuntimeToLoad()
		{
			// With logging on, the runtime state is serialized before anything is torn down and
			// kept in FOriginModel until the next load-to-runtime records it.
			if(CommandEnable()) {
				BRITETIXDebug.Assert(FOriginModel == null, "TGSPModel.DoSetMode_RuntimeToLoad FOroginModel会被重设");
				FOriginModel = new TGSPMemoryStream();
				BRITETIXModelObjStreamBuilder.Write(FOriginModel, this, true);
			}
			// The mode changes before the providers are cleared; removal callbacks are locked
			// meanwhile and unlocked in finally.
			FMode = TGSPMode.gmLoad;
			Context.ProviderCenter.BeginLockOnRemoveProvider();
			try {
				Context.ProviderCenter.Clear();
				int LDatabaseCount = DatabaseCount;
				for(int i = 0; i != LDatabaseCount; i++) {
					FDatabases[i].DoRuntimeToLoad();
				}
			}
			finally {
				Context.ProviderCenter.EndLockOnRemoveProvider();
			}
		}
		#endregion

		#region Load->Design
        private void DoSetMode_LoadToDesign()
		{
			// Each database returns to design and then the calc-field graph is cleared; the name
			// hash is left as it is.
			int LDatabaseCount = DatabaseCount;
			for(int i = 0; i != LDatabaseCount; i++) {
				FDatabases[i].DoLoadToDesign();
			}
			FMode = TGSPMode.gmDesign;
			Context.ProviderCenter.CalcFieldSchemaGraph.Clear();
		}
		#endregion

		#region Design->Runtime
		/// <summary>
		/// Runs in two steps; if the load-to-runtime step fails the model is taken back from load
		/// to design before the error propagates.
		/// </summary>
		private void DoSetMode_DesignToRuntime() {
			DoSetMode_DesignToLoad();
			try {
				DoSetMode_LoadToRuntime();
			}
			catch {
				DoSetMode_LoadToDesign();
				throw;
			}
		}
		#endregion

		#region Runtime->Design
        private void DoSetMode_RuntimeToDesign()
		{
			// No rollback here: if the second step fails the model stays in load.
			DoSetMode_RuntimeToLoad();
			DoSetMode_LoadToDesign();
		}
		#endregion

		protected virtual void DoSetMode(TGSPMode AValue)
		{
			// Refused while a command transaction is open, because the transitions record their
			// own commands.
			if(InTransaction()) {
				BRITETIXException.BRITETIXModelError("当前操作不允许在事务处理过程中执行",
					this, 47, null);
			}
			// Setting the current mode does nothing and fires no events.
			if(FMode == AValue) {
				return;
			}
			TGSPMode LOldMode = FMode;
			// A veto from the before-mode-change event leaves the mode unchanged without an error.
			if(!DoBeforeModeChange(LOldMode, AValue)) {
				return;
			}
			switch(FMode) {
				case TGSPMode.gmRuntime:
					switch(AValue) {
						case TGSPMode.gmDesign:
							DoSetMode_RuntimeToDesign();
							break;
						case TGSPMode.gmLoad:
							DoSetMode_RuntimeToLoad();
							break;
					}
					break;
				case TGSPMode.gmDesign:
					switch(AValue) {
						case TGSPMode.gmRuntime:
							DoSetMode_DesignToRuntime();
							break;
						case TGSPMode.gmLoad:
							DoSetMode_DesignToLoad();
							break;
					}
					break;
				case TGSPMode.gmLoad:
					switch(AValue) {
						case TGSPMode.gmRuntime:
							DoSetMode_LoadToRuntime();
							break;
						case TGSPMode.gmDesign:
							DoSetMode_LoadToDesign();
							break;
					}
					break;
			}
			// The after event fires only when the transition returns normally; an exception skips
			// it.
			DoAfterModeChange(LOldMode, AValue);
		}
		#endregion

		/// <summary>
		/// Backing field for DelayBuildParser.
		/// </summary>
		private bool FDelayBuildParser;
		#region EndPauseEvents
		public void EndPauseEvents()
		{
			// Must follow a matching BeginPauseEvents; the assert catches an unmatched call.
			BRITETIXDebug.Assert(FPauseEventsCount > 0, "FPauseEventsCount必须大于0");
			FPauseEventsCount--;
		}
		#endregion

		/// <summary>
		/// 解锁观察者
		/// </summary>
		public void EndLockObservers()
		{
			FContext.EndLockObservers();
		}

		#region EndPauseCommand
		public void EndPauseCommand()
		{
			FContext.CommandCenter.EndPauseCommand();
		}
		#endregion

		#region EndTransaction EndUpdate CancelUpdate
		public void EndTransaction()
		{
			// The top of the state stack must be a transaction marker, or the call is reported as
			// unpaired.
			if(FStateStack.Count == 0 || FStateStack[FStateStack.Count - 1] != 1) {
				BRITETIXException.BRITETIXModelError("BeginUpdate和EndUpdate没有成对调用",
					this, 1009, null);
			}
			FContext.CommandCenter.EndTransaction();
			FStateStack.RemoveAt(FStateStack.Count - 1);
		}

		public void EndUpdate()
		{
			if(Mode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			// Three checks must pass: runtime mode, an open context update, and an update marker
			// on top of the state stack. The steps then undo BeginUpdate in reverse: end the
			// update, pop the marker, unlock observers.
			if(FContext.UpdateCount == 0) {
				BRITETIXException.BRITETIXModelError("BeginUpdate和EndUpdate没有成对调用",
					this, 1009, null);
			}
			if(FStateStack.Count == 0 || FStateStack[FStateStack.Count - 1] != 2) {
				BRITETIXException.BRITETIXModelError("BeginUpdate和EndUpdate没有成对调用",
					this, 1009, null);
			}
			FContext.EndUpdate();
			FStateStack.RemoveAt(FStateStack.Count - 1);
			FContext.EndLockObservers();
		}

		public void CancelUpdate()
		{
			if(Mode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			// Same checks as EndUpdate, but the context update is cancelled instead of applied.
			if(FContext.UpdateCount == 0) {
				BRITETIXException.BRITETIXModelError("BeginUpdate和EndUpdate没有成对调用",
					this, 1009, null);
			}
			if(FStateStack.Count == 0 || FStateStack[FStateStack.Count - 1] != 2) {
				BRITETIXException.BRITETIXModelError("BeginUpdate和EndUpdate没有成对调用",
					this, 1009, null);
			}
			FContext.CancelUpdate();
			FStateStack.RemoveAt(FStateStack.Count - 1);
			FContext.EndLockObservers();
		}
		#endregion

		#region ExecuteSQL
		/// <summary>
		/// 执行SQL
		/// </summary>
		/// <param name="ASQLText">SQL</param>
		/// <param name="ASchemaOnly">只创建表结构还是数据和结构都创建</param>
		/// <returns>如果SQL以Select开头返回结果集,否则返回NULL</returns>
		public TGSPTable ExecuteSQL(String ASQLText, bool ASchemaOnly)
		{
            TGSPTable[] LTables = TGSPSQLExecutor.Execute(this, ASQLText, ASchemaOnly);
			// An empty or null result becomes null. When the SQL produces several tables, only the
			// last is returned; for two result tables, the second.
			if(LTables == null || LTables.Length == 0) {
				return null;
			}
			return LTables[LTables.Length - 1];
		}
		#endregion

		/// <summary>
		/// 获取第一条命令
		/// </summary>
		/// <returns></returns>
		public IGSPCommand FetchCommand()
		{
			return Context.CommandCenter.FetchCommand();
		}

		/// <summary>
		/// 查找数据库
		/// </summary>
		/// <param name="ADatabaseName">数据库名或别名</param>
		public TGSPDatabase Find(string ADatabaseName)
		{
			return FindDatabase(ADatabaseName);
		}

		#region FindDatabase
		/// <summary>
		/// 查找数据库
		/// </summary>
		/// <param name="ADatabaseName">数据库名或别名</param>
		public TGSPDatabase FindDatabase(string ADatabaseName)
		{
			// The hash is used whenever it holds entries; a value that is not a TGSPDatabase comes
			// back as null through "as". With an empty hash IndexOf scans the list, matching name
			// or alias without regard to case.
			if(FDatabaseNameHash != null && FDatabaseNameHash.Count != 0) {
				Object LObj = FDatabaseNameHash[ADatabaseName];
				if(LObj == null) {
					return null;
				}
				else {
					return LObj as TGSPDatabase;
				}
			}
			else {
				Int32 LIndex = IndexOf(ADatabaseName);
				if(LIndex == -1) {
					return null;
				}
				else {
					return this[LIndex];
				}
			}
		}
		#endregion

		/// <summary>
		/// 查找表
		/// </summary>
		/// <param name="ADatabaseName">数据库名或别名</param>
		/// <param name="ATableName">表名或别名</param>
		public TGSPTable FindTable(string ADatabaseName, string ATableName)
		{
			// C# overload resolution picks this overload for two-argument calls rather than the
			// three-parameter one with a default. A null or blank database name searches every
			// database in order and returns the first table found.
			ADatabaseName = ADatabaseName == null ? "" : ADatabaseName.Trim();
			TGSPTable LTable = null;
			if(string.IsNullOrEmpty(ADatabaseName)) {
				int LDatabaseCount = DatabaseCount;

				for(int i = 0; i < LDatabaseCount; i++) {
					LTable = this[i].Tables.Find(ATableName);
					if(LTable != null) {
						break;
					}
				}
			}
			else {
				TGSPDatabase LDatabase = FindDatabase(ADatabaseName);
				if(LDatabase == null) {
					LTable = null;
				}
				else {
					LTable = LDatabase.Tables.Find(ATableName);
				}
			}
			return LTable;
		}

		#region FindTable
		/// <summary>
		/// 查找表
		/// </summary>
		/// <param name="ADatabaseName">数据库名</param>
		/// <param name="ATableName">表名或别名</param>
        /// <param name="ARefTable">参照表</param>
        public TGSPTable FindTable(string ADatabaseName, string ATableName, TGSPTable ARefTable = null)
		{
			// The database name is not trimmed here. With no database name, a reference table
			// limits the search to its own database. With a name, the database is found by a
			// linear IndexOf over names and aliases, not through the hash.
			TGSPTable LTable = null;
			if(string.IsNullOrEmpty(ADatabaseName)) {
                if (ARefTable != null)
                {
                    LTable = ARefTable.Database.FindTableObj(ARefTable, ATableName);
                }
                else
                {
                    int LDatabaseCount = DatabaseCount;

                    for (int i = 0; i < LDatabaseCount; i++)
                    {
                        LTable = FDatabases[i].FTables.FindTable(ATableName);
                        if (LTable != null)
                        {
                            break;
                        }
                    }
                }
			}
			else {
				int LDatabaseIndex = IndexOf(ADatabaseName);
				if(LDatabaseIndex != -1) {
					LTable = FDatabases[LDatabaseIndex].FindTableObj(ARefTable, ATableName);
				}
			}
			return LTable;
		}
		#endregion

		/// <summary>
		/// 取得引用此Provider的
		/// </summary>
		/// <param name="AProvider"></param>
		/// <returns></returns>
		public IGSPProvider[] GetRefByProviders(IGSPProvider AProvider, bool ARecur)
		{
			// Runtime only; returns null when the provider center does not know the provider.
			if(FMode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			TGSPProvider LProvider = AProvider as TGSPProvider;
			if(!ProviderCenter.ProviderExist(LProvider)) {
				return null;
			}
			return ProviderCenter.GetRefByProviders(LProvider, ARecur);
		}

		/// <summary>
		/// 取得此Provider引用的对象
		/// </summary>
		/// <param name="AProvider"></param>
		/// <returns></returns>
		public IGSPProvider[] GetRefProviders(IGSPProvider AProvider, bool ARecur)
		{
			// Same rule as GetRefByProviders, but returns what the provider refers to instead of
			// what refers to it.
			if(FMode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			TGSPProvider LProvider = AProvider as TGSPProvider;
			if(!ProviderCenter.ProviderExist(LProvider)) {
				return null;
			}
			return ProviderCenter.GetRefProviders(LProvider, ARecur);
		}

		/// <summary>
		/// 是否存在命令
		/// </summary>
		public bool HasCommand()
		{
			bool LResult = Context.CommandCenter.HasCommand();
			return LResult;
		}


        public Int32 FieldObjectCount_Summary(TGSPTable ATable)
        {
            // Counts non-null field objects over every record and field slot of the schema. For
            // example, 3 records with 4 fields and 2 empty slots give 10.
            Int32 LResult = 0;
            Int32 LFieldCount = ATable.TableSchema.FieldSchemas.Count;
            for (int i = 0; i < ATable.RecordCount; i++)
            {
                for (int j = 0; j < LFieldCount; j++)
                {
                    if (ATable[i][j] != null)
                    {
                        LResult += 1;
                    }
                }
            }
            return LResult;
        }

        public Int32 FieldObjectCount()
        {
            Int32 LResult = 0;
            // Top-level tables are counted, and for each nested-table field every record's nested
            // table is counted too; the code goes one level deep only.
            foreach (TGSPTable LTable in this)
            {
                LResult += FieldObjectCount_Summary(LTable);
                foreach (int LNestedTableFieldIndex in LTable.TableSchema.NestedTableFields)
                {
                    for (int i = 0; i < LTable.RecordCount; i++)
                    {
                        LResult += FieldObjectCount_Summary(LTable[i][LNestedTableFieldIndex].AsTable);
                    }
                }
            }
            return LResult;
        }

        public TGSPCustomVertice FindVertice(IGSPProvider AProvider)
        {
            TGSPCustomVertice LResult = Context.ProviderCenter.FindVertice(AProvider as TGSPProvider);
            return LResult;
        }

        public TGSPOpenTickCountInfos GetOpenTickCountInfos()
        {
            TGSPOpenTickCountInfos LResult = FOpenTickCountInfos;
            return LResult;
        }

        public Int32 GetCountWithCalcFieldHandledFlag()
        {
            Int32 LResult = 0;
            // Sums each table's own count over every table in the model.
            foreach (TGSPTable LTable in this)
            {
                LResult += LTable.GetCountWithCalcFieldHandledFlag();
            }
            return LResult;
        }

        #region IndexOf
        /// <summary>
        /// 按照数据库名查找数据库下标 没有返回 -1
        /// </summary>
        /// <param name="ADatabaseName">数据库名或别名</param>
        public Int32 IndexOf(String ADatabaseName)
        {
            // A linear scan that lowercases both sides and matches either name or alias, returning
            // the first hit or -1. A null argument raises NullReferenceException from ToLower.
            Int32 i = 0;
            while (i < DatabaseCount)
            {
                if (this[i].Name.ToLower().Equals(ADatabaseName.ToLower())
                    || this[i].AliasName.ToLower().Equals(ADatabaseName.ToLower()))
                {
                    return i;
                }
                ++i;
            }
            i = -1;
            return i;
        }
        #endregion

        #region IndexOf
        /// <summary>
        /// 按照数据库类查找数据库下标
        /// </summary>
        /// <param name="ADatabase">数据库</param>
        public Int32 IndexOf(TGSPDatabase ADatabase)
        {
            // The interface is resolved to its implementing object first, and that object's
            // position in the list is returned.
            Int32 LResult = FDatabases.IndexOf(ModelIntf2Obj.ImplObjOf(ADatabase));
            return LResult;
        }
		#endregion

		#region InDoEvents
		public bool InDoEvents()
		{
			// True while any event handler is running, at any nesting depth.
			bool LResult = FDoEventsCount > 0;
			return LResult;
		}


		#endregion

		#region InTransaction
		public bool InTransaction()
		{
			bool LResult = Context.CommandCenter.InTransaction();
			return LResult;
		}
		#endregion

		#region Merge
		#region Merge_ModelDoSaveCommand
		public void Merge_ModelDoSaveCommand(IGSPDatabase[] ADatabases)
		{
			// Records a single add-database command for every database moved in from another
			// model, but only when logging is on.
			if(!CommandEnable()) {
				return;
			}
			TGSPAddDatabaseCommand LCommand = new TGSPAddDatabaseCommand(this);
			LCommand.SetDatabases(ADatabases);
			Context.CommandCenter.AddCommand(LCommand);
		}
		#endregion

		#region Merge_ModelDoBuildCalcFieldSchemaGraph
		public void Merge_ModelDoBuildCalcFieldSchemaGraph(TGSPDatabase[] ADatabases)
		{
			// Adds the moved databases' schemas to the graph without clearing it, so the existing
			// tables' entries stay.
			int LTableCount;
			TGSPTable LTable;
			for(int i = 0; i < ADatabases.Length; i++) {
				LTableCount = ADatabases[i].Tables.Count;
				for(int j = 0; j < LTableCount; j++) {
					LTable = ADatabases[i].Tables[j];
					LTable.TableSchema.BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
				}
			}
		}
		#endregion

		#region Merge_ModelDoClear
		public void Merge_ModelDoClear(TGSPModel ASource)
		{
			// The source no longer owns its databases, so its providers, list and name hash are
			// emptied without touching the databases themselves.
			ASource.ProviderCenter.Clear();
			ASource.FDatabases.Clear();
			ASource.FDatabaseNameHash.Clear();
		}
		#endregion

        #region 合并当前模型和ASource模型，将ASource清空，并将所有数据库以及表修改为当前模型的，
        public void Merge(TGSPModel ASource)
        {
            // A null source is ignored. The source must not be in an update, transaction,
            // ignore-constraint state or observer lock.
            if (ASource == null)
            {
                return;
            }
            TGSPModel LSource = ASource;
            if (LSource.InUpdate())
            {
                BRITETIXException.BRITETIXError("源模型InBeginUpdate", -1);
            }
            if (LSource.InTransaction())
            {
                BRITETIXException.BRITETIXError("源模型InTransaction", -1);
            }
            if (LSource.InIgnoreFieldConstraint())
            {
                BRITETIXException.BRITETIXError("源模型InIgnoreFieldConstraint", -1);
            }
            if (ModelIntf2Obj.ImplObjOf(LSource).InLockObserversState())
            {
                BRITETIXException.BRITETIXError("源模型InLockObserverState", -1);
            }

            // Name and alias clashes with existing databases are checked only outside design; in
            // design the names are not checked here.
            if (FMode != TGSPMode.gmDesign)
            {
                for (int i = 0; i < LSource.DatabaseCount; i++)
                {
                    if (IndexOf(LSource[i].Name) != -1)
                    {
                        BRITETIXException.BRITETIXErrorFmt(String.Format("名称为[{0}]的数据库已存在", LSource[i].Name),
                                -1);
                    }
                    if (!string.IsNullOrEmpty(LSource[i].AliasName) && (IndexOf(LSource[i].AliasName) != -1))
                    {
                        BRITETIXException.BRITETIXErrorFmt(String.Format("别名为[{0}]的数据库已存在", LSource[i].AliasName),
                                -1);
                    }
                }
            }
            // The source is moved into this model's mode first, so its databases arrive in the
            // right state; on failure the old mode is set again.
            TGSPMode LSourceMode = LSource.Mode;
            try
            {
                LSource.Mode = this.FMode;
            }
            catch
            {
                LSource.Mode = LSourceMode;
                throw;
            }
            if (FMode == TGSPMode.gmRuntime)
            {
                // In runtime the source's providers are merged into this model's provider center.
                Context.ProviderCenter.Merge(LSource.Context.ProviderCenter);
            }
            TGSPDatabase[] LDatabases = new TGSPDatabase[LSource.DatabaseCount];
            // The source databases keep their order and are appended after the existing ones, each
            // rebound to this model.
            for (int i = 0; i < LSource.DatabaseCount; i++)
            {
                TGSPDatabase LDatabase = LSource[i];
                LDatabase.Model = this;
                FDatabases.Add(LDatabase);
                LDatabases[i] = LDatabase;
            }
            // Without logging the source is simply emptied. With logging its state is serialized
            // first so the clear is recorded as a model command in the source.
            if (!LSource.CommandEnable())
            {
                Merge_ModelDoClear(LSource);
            }
            else
            {
                BRITETIXDebug.Assert(LSource.FOriginModel == null, "TGSPModel.Merge 在开始修改或记录一个模型之前，" +
                                        "FOriginModel(即LSource.FOriginModel)必须为空");
                LSource.FOriginModel = new TGSPMemoryStream();
                try
                {
                    BRITETIXModelObjStreamBuilder.Write(LSource.FOriginModel, LSource, true);
                    Merge_ModelDoClear(LSource);
                    LSource.DoSaveModelCommand(BRITETIXCommandType.cmdModelClear);
                }
                finally
                {
                    LSource.FOriginModel = null;
                }
            }
            // Outside design the name hash is rebuilt to include the new databases; in design that
            // happens on the next PreCompile.
            if (FMode != TGSPMode.gmDesign)
            {
                BuildDatabaseNameHash();
            }
            Merge_ModelDoBuildCalcFieldSchemaGraph(LDatabases);
            Merge_ModelDoSaveCommand(LDatabases);
        }

        #endregion

        public void Merge(TGSPDatabase ASource)
        {
            // The single database goes through the collection merge, which can join it into a
            // same-named database here.
            Merge((ICollection<IGSPDatabase>)new TGSPDatabase[] { ASource });
        }

		#region Merge_DoSaveCommand
		public void Merge_DoSaveCommand(ICollection<IGSPDatabase> ADatabases, ArrayList oHash)
		{
			// Databases found in oHash get one add-table command listing only their tables that
			// are also in oHash. All other databases go into one add-database command, which is
			// recorded even when that list is empty.
			if(!CommandEnable()) {
				return;
			}
			List<IGSPDatabase> LAddDatabases = new List<IGSPDatabase>();
			List<IGSPTable> LTables;
			foreach(TGSPDatabase LAddDatabase in ADatabases) {
				LTables = new List<IGSPTable>();
				if(oHash.Contains(LAddDatabase)) {
					for(int j = 0; j < LAddDatabase.Tables.Count; j++) {
						if(oHash.Contains(LAddDatabase.Tables[j])) {
							LTables.Add(LAddDatabase.Tables[j]);
						}
					}
					TGSPAddTableCommand LCommand = new TGSPAddTableCommand(this);
					LCommand.SetTables(LTables);
					FContext.CommandCenter.AddCommand(LCommand);
				}
				else {
					LAddDatabases.Add(LAddDatabase);
				}
			}
			TGSPAddDatabaseCommand LCommand2 = new TGSPAddDatabaseCommand(this);
			LCommand2.SetDatabases(LAddDatabases);
			FContext.CommandCenter.AddCommand(LCommand2);
		}
		#endregion

		#region Merge_DoBuildCalcFieldSchemaGraph
        /// <summary>
        /// Databases in oHash add only their tables that are also in oHash to the graph; all other
        /// databases add every table.
        /// </summary>
        public void Merge_DoBuildCalcFieldSchemaGraph(ICollection<IGSPDatabase> ADatabases, ArrayList oHash)
		{
			int LTableCount;
			foreach(TGSPDatabase LAddDatabase in ADatabases) {
				if(oHash.Contains(LAddDatabase)) {
					LTableCount = LAddDatabase.Tables.Count;
					for(int j = 0; j < LTableCount; j++) {
						if(oHash.Contains(LAddDatabase.FTables[j])) {
							LAddDatabase.FTables[j].TableSchema.BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
						}
					}
				} else {
					LTableCount = LAddDatabase.FTables.Count;
					for(int j = 0; j < LTableCount; j++) {
						LAddDatabase.FTables[j].TableSchema.BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
					}
				}
			}
		}
		#endregion

		#region Merge_DoDeleteDatabase
        public void Merge_DoDeleteDatabase(TGSPModel AModel, ICollection<IGSPDatabase> ADatabases) {
			foreach(IGSPDatabase LDatabase in ADatabases) {
				// Removes the databases from AModel's list and rebuilds AModel's name hash;
				// FInModel is not changed here.
				AModel.FDatabases.Remove(ModelIntf2Obj.ImplObjOf(LDatabase));
			}
			AModel.BuildDatabaseNameHash();
		}
		#endregion

        #region 合并当前模型和参数模型的所有数据库，参数中相同数据库合并--Join

        public void Merge(ICollection<IGSPDatabase> ADatabases)
        {
            IGSPDatabase[] LDatabases = new List<IGSPDatabase>(ADatabases).ToArray();
            if (LDatabases.Length == 0)
            {
                return;
            }
            // Every database must come from the same model as the first and none may be detached,
            // since the merge removes them from that single source model.
            for (int i = LDatabases.GetLowerBound(0) + 1; i <= LDatabases.GetUpperBound(0); i++)
            {
                if (!object.ReferenceEquals(LDatabases[i].Model, LDatabases[0].Model))
                {
                    BRITETIXException.BRITETIXError("源数据库列表，不属于同一个模型", -1);
                }
            }
            for (int i = LDatabases.GetLowerBound(0); i <= LDatabases.GetUpperBound(0); i++)
            {
                if (LDatabases[i].IsAlone())
                {
                    BRITETIXException.BRITETIXError("源数据库列表，存在游离数据库", -1);
                }
            }
            TGSPModel LSourceModel = ModelIntf2Obj.ImplObjOf(LDatabases[0].Model);
            bool LCanBeginUpdate = LSourceModel.InUpdate();
            if (LCanBeginUpdate)
            {
                BRITETIXException.BRITETIXError("源模型InBeginUpdate", -1);
            }
            bool LInTransaction = LSourceModel.InTransaction();
            if (LInTransaction)
            {
                BRITETIXException.BRITETIXError("源模型InTransaction", -1);
            }
            bool LInIgnoreFieldConstraint = LSourceModel.InIgnoreFieldConstraint();
            if (LInIgnoreFieldConstraint)
            {
                BRITETIXException.BRITETIXError("源模型InIgnoreFieldConstraint", -1);
            }
            bool LInLockObservers = LSourceModel.InLockObserversState();
            if (LInLockObservers)
            {
                BRITETIXException.BRITETIXError("源模型InLockObservers", -1);
            }
            // Outside design, where a source database matches an existing one by name or alias,
            // any clashing table name, table alias or constant code is reported before anything
            // moves.
            if (FMode != TGSPMode.gmDesign)
            {
                for (int i = LDatabases.GetLowerBound(0); i <= LDatabases.GetUpperBound(0); i++)
                {
                    TGSPDatabase LDatabase = FindDatabase(LDatabases[i].Name);
                    if (LDatabase == null && !string.IsNullOrEmpty(LDatabases[i].AliasName))
                    {
                        LDatabase = FindDatabase(LDatabases[i].AliasName);
                    }
                    if (LDatabase != null)
                    {
                        for (int j = 0; j < LDatabases[i].Tables.Count; j++)
                        {
                            if (LDatabase.Tables.IndexOf(LDatabases[i].Tables[j].FullName) != -1)
                            {
                                BRITETIXException.BRITETIXErrorFmt(String.Format("数据库[{0}]的表[{1}]已存在",
                                                    LDatabases[i].Name, LDatabases[i].Tables[j].FullName),
                                                    -1);
                            }
                            if (!string.IsNullOrEmpty(LDatabases[i].Tables[j].AliasName) &&
                                LDatabase.Tables.IndexOf(LDatabases[i].Tables[j].FullAliasName) != -1)
                            {
                                BRITETIXException.BRITETIXErrorFmt(String.Format("数据库[{0}]的表(别名)[{1}]已存在",
                                                    LDatabases[i].Name, LDatabases[i].Tables[j].FullAliasName),
                                                    -1);
                            }
                        }
                        for (int j = 0; j < LDatabases[i].ConstDefs.Count; j++)
                        {
                            if (LDatabase.FConstDefs.IndexOf(LDatabases[i].ConstDefs[j].Code) != -1)
                            {
                                BRITETIXException.BRITETIXErrorFmt(String.Format("数据库[{0}]的常量[{1}]已存在",
                                                    LDatabases[i].Name, LDatabases[i].ConstDefs[j].Code),
                                                    -1);
                            }
                        }
                    }
                }
            }
            // The source model is moved into this model's mode first; on failure its old mode is
            // set again and the error propagates.
            TGSPMode LMode = LSourceModel.Mode;
            try
            {
                LSourceModel.Mode = FMode;
            }
            catch
            {
                LSourceModel.Mode = LMode;
                throw;
            }
            // In runtime the provider vertices of the moving databases are collected and each is
            // removed from the source model's provider center.
            if (FMode == TGSPMode.gmRuntime)
            {
                TGSPProviderVerticeObjectList LList = new TGSPProviderVerticeObjectList();
                foreach (IGSPDatabase ADatabase in LDatabases)
                {
                    TGSPDatabase LAddDatabase = (TGSPDatabase)ADatabase;
                    ModelIntf2Obj.ImplObjOf(LAddDatabase).GetVerticeList(LList);
                }
                TGSPCustomVertice[] LVertices = new TGSPCustomVertice[LList.Count];
                for (int i = 0; i < LList.Count; i++)
                {
                    LVertices[i] = LList[i];
                    LSourceModel.ProviderCenter.RemoveVertice(LVertices[i]);
                }
                LSourceModel.ProviderCenter.Merge(LVertices);
            }
            TGSPDatabase[] LAddedDatabases = new TGSPDatabase[0];
            ArrayList LHash = new ArrayList();
            for (int i = LDatabases.GetLowerBound(0); i <= LDatabases.GetUpperBound(0); i++)
            {
                TGSPDatabase LDatabase = ModelIntf2Obj.ImplObjOf(LDatabases[i]);
                TGSPDatabase LSubDatabase = FindDatabase(LDatabases[i].Name);
                if (LSubDatabase == null && !string.IsNullOrEmpty(LDatabases[i].AliasName))
                {
                    LSubDatabase = FindDatabase(LDatabases[i].AliasName);
                }
                // A source database with no match here is moved whole and rebound to this model.
                if (LSubDatabase == null)
                {
                    LDatabase.Model = this;
                    FDatabases.Add(LDatabase);
                }
                else
                {
                    // A matched database absorbs the source's constants and tables. Each moved
                    // table is repointed to the target list and this context, nested tables
                    // included, and noted in LHash together with the target database.
                    LHash.Add(LSubDatabase);
                    for (int j = 0; j < LDatabase.FConstDefs.Count; j++)
                    {
                        LSubDatabase.FConstDefs.Add(LDatabase.FConstDefs[j]);
                    }
                    if (FMode != TGSPMode.gmDesign)
                    {
                        LSubDatabase.FConstDefs.BuildCodeHash();
                    }
                    for (int j = 0; j < LDatabase.FTables.Count; j++)
                    {
                        TGSPTable LTable = LDatabase.FTables[j];
                        LTable.Tables = LSubDatabase.FTables;
                        LTable.Context = FContext;
                        foreach (int LNestedTableFieldIndex in LTable.TableSchema.NestedTableFields)
                        {
                            for (int k = 0; k < LTable.RecordCount; k++)
                            {
                                LTable[k][LNestedTableFieldIndex].AsTable.Context = FContext;
                            }
                        }
                        LSubDatabase.Tables.Add(LTable);
                        LHash.Add(LTable);
                    }
                    // The source database is remembered so its own table list can be emptied once
                    // the tables belong to the target.
                    Array.Resize(ref LAddedDatabases, LAddedDatabases.Length + 1);
                    LAddedDatabases[LAddedDatabases.GetUpperBound(0)] = LDatabase;
                    if (FMode != TGSPMode.gmDesign)
                    {
                        LSubDatabase.FTables.BuildTableNameHash();
                    }
                }
            }
            // The source records a remove-database command for every source database when its
            // logging is on.
            if (LSourceModel.CommandEnable())
            {
                TGSPRemoveDatabaseCommand LCommand = new TGSPRemoveDatabaseCommand(LSourceModel);
                LCommand.SetDatabases(LDatabases);
                LSourceModel.Context.CommandCenter.AddCommand(LCommand);
            }
            for (int i = LAddedDatabases.GetLowerBound(0); i <= LAddedDatabases.GetUpperBound(0); i++)
            {
                // Emptying the internal list keeps the moved tables from being listed by both the
                // source and the target database.
                LAddedDatabases[i].FTables.FList.Clear();
            }
            Merge_DoDeleteDatabase(LSourceModel, LDatabases);
            if (FMode != TGSPMode.gmDesign)
            {
                BuildDatabaseNameHash();
            }
            Merge_DoBuildCalcFieldSchemaGraph(ADatabases, LHash);
            Merge_DoSaveCommand(LDatabases, LHash);
        }
        #endregion 

		#endregion

		#region Move
		/// <summary>
		/// 移动数据库
		/// </summary>
		/// <param name="AFromIndex">待移动的数据库的下标</param>
		/// <param name="AToIndex">数据库被放到的位置所在的下标</param>
		public void Move(int AFromIndex, int AToIndex)
		{
			// Readonly is checked first, then both indexes must lie in 0..DatabaseCount-1; equal
			// indexes do nothing.
			CheckReadonly();
			if(AFromIndex < 0 || AFromIndex >= DatabaseCount) {
				BRITETIXException.BRITETIXModelError("下标访问越界",
					this, 50, null);
			}
			if(AToIndex < 0 || AToIndex >= DatabaseCount) {
				BRITETIXException.BRITETIXModelError("下标访问越界",
					this, 50, null);
			}
			if(AFromIndex == AToIndex) {
				return;
			}
			// Design and load move the entry directly, with no events or commands.
			if(Mode == TGSPMode.gmDesign) {
				FDatabases.Move(AFromIndex, AToIndex);
			}
			else if(Mode == TGSPMode.gmLoad) {
				FDatabases.Move(AFromIndex, AToIndex);
			}
			else {
				Context.CommandCenter.BeginTransaction();
				try {
					// In runtime a veto ends the transaction normally and the order stays
					// unchanged.
					if(DoBeforeMoveDatabase(AFromIndex, AToIndex)) {
						FDatabases.Move(AFromIndex, AToIndex);
						if(CommandEnable()) {
							TGSPMoveDatabaseCommand LCommand = new TGSPMoveDatabaseCommand(this);
							LCommand.FromIndex = AFromIndex;
							LCommand.ToIndex = AToIndex;
							// Evaluated after the move, so it checks the databases now at the two
							// positions; the command is unused when neither logs commands.
							LCommand.UnUsed = (!this[AFromIndex].LogCommand) && (!this[AToIndex].LogCommand);
							Context.CommandCenter.AddCommand(LCommand);
						}
						DoAfterMoveDatabase(AFromIndex, AToIndex);
						Context.CommandCenter.EndTransaction();
					}
					else {
						Context.CommandCenter.EndTransaction();
					}
				}
				catch {
					Context.CommandCenter.Rollback();
					throw;
				}
			}
		}
		#endregion

		/// <summary>
		///  创建数据库
		/// </summary>
		/// <param name="ADatabaseName">数据库名或别名</param>
		public TGSPDatabase New(string ADatabaseName = "", string ADatabaseAliasName = "")
		{
			CheckReadonly();
			// The database is bound to this model but not added; the caller still has to Add it.
			TGSPDatabase LDatabase = new TGSPDatabase(this,true);
			if(!string.IsNullOrEmpty(ADatabaseName)) {
				LDatabase.Name = ADatabaseName;
			}
			if(!string.IsNullOrEmpty(ADatabaseAliasName)) {
				LDatabase.AliasName = ADatabaseAliasName;
			}
			return LDatabase;
		}

		#region Remove
		/// <summary>
		/// 从模型中删除数据库
		/// </summary>
		/// <param name="ADatabaseName">数据库名</param>
		public void Remove(string ADatabaseName)
		{
			// Lookup by name or alias; an unknown name is reported before removal starts.
			TGSPDatabase LChildDatabase = FindDatabase(ADatabaseName);
			if(LChildDatabase == null) {
				BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]不存在", ADatabaseName),
					this, 1001);
			}
			RemoveDatabases(new TGSPDatabase[] { LChildDatabase });
		}

		#region RemoveDatabases
		#region RemoveDatabases_DoRemoveInDesignMode

        private void RemoveDatabases_DoRemoveInDesignMode(ICollection<TGSPDatabase> ADatabases)
		{
			// Design removal only detaches each database; the hash is left alone because
			// PreCompile rebuilds it.
			foreach(TGSPDatabase LDatabase in ADatabases) {
				DoRemoveDatabase(LDatabase);
			}
		}
		#endregion

		#region RemoveDatabases_DoRemoveInLoadMode

		private void RemoveDatabases_DoRemoveInLoadMode(ICollection<TGSPDatabase> ADatabases)
		{
			// Load removal also drops the hash entries and rebuilds the calc-field graph from the
			// tables that remain.
			RemoveDatabases_DoRemoveInDesignMode(ADatabases);
			RemoveFromDatabaseNameHash(ADatabases);
			BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
		}
		#endregion

		#region RemoveDatabases_DoSaveCommand

        private void RemoveDatabases_DoSaveCommand(ICollection<TGSPDatabase> ADatabases)
		{
			// The command is built before the logging check; with logging off it is discarded and
			// nothing is recorded.
			TGSPRemoveDatabaseCommand LCommand = new TGSPRemoveDatabaseCommand(this);
			List<IGSPDatabase> LDatabases = new List<IGSPDatabase>();
			if(!CommandEnable()) {
				return;
			}
			foreach(TGSPDatabase LDatabase in ADatabases) {
				LDatabases.Add(LDatabase);
			}
			LCommand.SetDatabases(LDatabases);
			Context.CommandCenter.AddCommand(LCommand);
		}
		#endregion

		#region RemoveDatabases_DoRemoveInRuntimeMode

		private void RemoveDatabases_DoRemoveInRuntimeMode(ICollection<TGSPDatabase> ADatabases)
		{
            int LDatabaseCount;
			if(ADatabases == null) {
				return;
			}
            List<TGSPDatabase> LList = new List<TGSPDatabase>();
			// Runtime removal runs in a transaction; databases vetoed by the before-delete event
			// are skipped, and if none are left the transaction closes normally.
			Context.CommandCenter.BeginTransaction();
			try {
				LDatabaseCount = 0;
				foreach(TGSPDatabase LDatabase in ADatabases) {
					if(DoBeforeDeleteDatabase(LDatabase)) {
						LDatabaseCount++;
						// Inserting at LDatabaseCount - 1 places each accepted database at the
						// end, so LList keeps the input order.
						LList.Insert(LDatabaseCount - 1, LDatabase);
					}
				}
				if(LDatabaseCount == 0) {
					Context.CommandCenter.EndTransaction();
					return;
				}
				// Providers go first: this step reports an error when a remaining database still
				// refers to one being removed, before anything is detached.
				RemoveProviders(LList);
				foreach(TGSPDatabase LDatabase in LList) {
					DoRemoveDatabase(LDatabase);
				}
				RemoveFromDatabaseNameHash(LList);
				BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
				RemoveDatabases_DoSaveCommand(LList);
				foreach(TGSPDatabase LDatabase in LList) {
					DoAfterDeleteDatabase(LDatabase);
				}
				Context.CommandCenter.EndTransaction();
			}
			catch {
				Context.CommandCenter.Rollback();
				throw;
			}
		}
		#endregion

		/// <summary>
		/// 从模型中删除实体集
		/// </summary>
		/// <param name="ADatabases">实体集</param>
        protected void RemoveDatabases(ICollection<IGSPDatabase> ADatabases)
		{
			List<TGSPDatabase> LDatabases = new List<TGSPDatabase>();
			// An empty collection returns before the readonly check. Nulls are skipped, and each
			// remaining entry must already be in this model or an error is reported.
			if(ADatabases.Count == 0) {
				return;
			}
			CheckReadonly();
			foreach(TGSPDatabase LDatabase in ADatabases) {
				if(LDatabase != null) {
					if(FDatabases.IndexOf(LDatabase) == -1) {
						BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]不存在", LDatabase.Name),
							this, 1001);
					}
					LDatabases.Add(LDatabase);
				}
			}
			if(LDatabases.Count == 0) {
				return;
			}
            switch (FMode)
            {
                case TGSPMode.gmDesign:
                    {
                        RemoveDatabases_DoRemoveInDesignMode(LDatabases);
                        break;
                    }
                case TGSPMode.gmLoad:
                    {
                        RemoveDatabases_DoRemoveInLoadMode(LDatabases);
                        break;
                    }
                case TGSPMode.gmRuntime:
                    {
                        RemoveDatabases_DoRemoveInRuntimeMode(LDatabases);
                        break;
                    }
            }
		}
		#endregion

		#region RemoveFromDatabaseNameHash
        private void RemoveFromDatabaseNameHash(ICollection<TGSPDatabase> ADatabases)
		{
			// A key is removed only when it points to this same database. When an add fails on a
			// duplicate name, the cleanup therefore leaves the existing database's entry, for
			// example an earlier "Sales", in place.
			BRITETIXDebug.Assert(FDatabaseNameHash != null, "TGSPModel.RemoveFromDatabaseNameHash FDatabaseNameHash不能为空");
			foreach(TGSPDatabase LDatabase in ADatabases) {
				if(FDatabaseNameHash.ContainsKey(LDatabase.Name) && object.ReferenceEquals(FDatabaseNameHash[LDatabase.Name], LDatabase)) {
					FDatabaseNameHash.Remove(LDatabase.Name);
				}
				if(!string.IsNullOrEmpty(LDatabase.AliasName) && FDatabaseNameHash.ContainsKey(LDatabase.AliasName)
						&& object.ReferenceEquals(FDatabaseNameHash[LDatabase.AliasName], LDatabase)) {
					FDatabaseNameHash.Remove(LDatabase.AliasName);
				}
			}
		}
		#endregion

		/// <summary>
		/// 根据数据库从模型中删除数据库
		/// </summary>
        /// <param name="ADatabase">数据库</param>
        public void Remove(TGSPDatabase ADatabase)
		{
			if(ADatabase == null) {
				return;
			}
			RemoveDatabases(new TGSPDatabase[] { ADatabase });
		}

		/// <summary>
		/// 从模型中删除数据库
		/// </summary>
		/// <param name="ADatabaseNames">数据库名集合</param>
        public void Remove(ICollection<string> ADatabaseNames)
		{
			// A null collection is ignored. All names are resolved before anything is removed, so
			// one unknown name removes nothing.
			if(ADatabaseNames == null) {
				return;
			}
			List<TGSPDatabase> LDatabases = new List<TGSPDatabase>();
			foreach (string LName in ADatabaseNames) {
				TGSPDatabase LChildDatabase = FindDatabase(LName);
				if(LChildDatabase == null) {
					BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]不存在", LName), this, 1001);
				}
				LDatabases.Add(LChildDatabase);
			}
			RemoveDatabases(LDatabases.ToArray());
		}
		#endregion

		#region 变量相关的方法

		#region RegisterVar
        /// <summary>
        /// 注册模型变量
        /// </summary>
		/// <param name="ACode">代码</param>
        /// <param name="ADataType">数据类型</param>
        /// <returns></returns>
        public IGSPVariable RegisterVar(string ACode, byte ADataType)
        {
            // Variables live in the context's register and are only passed through here.
            IGSPVariable LResult = Context.VariableRegister.Add(ACode, ADataType);
            return LResult;
        }
        #endregion
        #region FindVar
        public IGSPVariable FindVar(string ACode)
        {
            IGSPVariable LResult = Context.VariableRegister.Find(ACode);
            return LResult;
        }
		#endregion
		#endregion

		#region Remove
        public void Remove(ICollection<IGSPDatabase> ADatabases)
		{
			RemoveDatabases(ADatabases);
		}
		#endregion

		#region Rollback
		public void Rollback()
		{
			// The top of the state stack must be a transaction marker; the command center rolls
			// back and the marker is popped.
			if(FStateStack.Count == 0 || FStateStack[FStateStack.Count - 1] != 1) {
				BRITETIXException.BRITETIXModelError("BeginUpdate和EndUpdate没有成对调用",
					this, 1009, null);
			}
			Context.CommandCenter.Rollback();
			FStateStack.RemoveAt(FStateStack.Count - 1);
		}
		#endregion

		#region SortTableSchemas
        public void SortTableSchemas(IGSPTableSchemaList ATableSchemas)
		{
			if(ATableSchemas == null) {
				return;
			}
			int i, j;
			TGSPGraph LGraph;
			TGSPTableSchema LTableSchema;
			List<TGSPTableSchema> LTableSchemas = new List<TGSPTableSchema>();
			// Duplicate schemas in the input are reported before sorting.
			for(i = 0; i < ATableSchemas.Count; i++) {
				LTableSchema = ATableSchemas[i] as TGSPTableSchema;
				if(LTableSchemas.Contains(LTableSchema)) {
					BRITETIXException.BRITETIXModelErrorFmt(String.Format("表[{0}]重复", LTableSchema.FullName),
						this, 1006);
				}
				LTableSchemas.Add(LTableSchema);
			}
			List<TGSPTableSchema> LRetTableSchemas = new List<TGSPTableSchema>();
			List<TGSPTableSchema> LGraphTableSchemas = new List<TGSPTableSchema>();
			BraletorHashtable LHash = new BraletorHashtable();
			// The graph covers every table schema in the model plus the given ones, so
			// dependencies through schemas outside the input still shape the order.
			LGraph = BuildTableSchemasGraph(ref LTableSchemas);
			for(i = 0; i < ATableSchemas.Count; i++) {
				LTableSchema = ATableSchemas[i] as TGSPTableSchema;
				LHash.Add(LTableSchema, LTableSchema);
				LGraphTableSchemas.Add(LTableSchema);
			}
			LGraph.TopoSort(LGraphTableSchemas, LRetTableSchemas, TGSPTopoSortDirection.tsdRefBy, false);
			j = 0;
			// Only schemas from the input are written back, filling positions from 0 in the order
			// TopoSort returned; the hash skips other schemas and any repeats.
			for(i = 0; i < LRetTableSchemas.Count; i++) {
				if(LHash.ContainsKey(LRetTableSchemas[i])) {
					ATableSchemas[j] = LRetTableSchemas[i];
					LHash.Remove(LRetTableSchemas[i]);
					j++;
				}
			}
		}
		#endregion

		#region TableByName
        /// <summary>
        /// 获取指定数据库下的表
        /// </summary>
        /// <param name="ATableName">表名</param>
        /// <param name="ADatabaseName">数据库名</param>
        /// <returns></returns>
        public TGSPTable TableByName(string ATableName, string ADatabaseName)
		{
			TGSPTable LTable = null;
			// A null database name raises NullReferenceException from Trim. A blank name searches
			// every database, and a non-blank one uses the two-argument FindTable.
			if(!string.IsNullOrEmpty(ADatabaseName.Trim())) {
				LTable = FindTable(ADatabaseName, ATableName);
			}
			else {
				int LDatabaseCount = DatabaseCount;
				for(int i = 0; i < LDatabaseCount; i++) {
					LTable = FDatabases[i].FTables.FindTable(ATableName);
					if(LTable != null) {
						break;
					}
				}
			}
			// A missing table is reported with the database name when one was given; a
			// whitespace-only name takes the branch that includes the database name.
			if(LTable == null) {
				if(!string.IsNullOrEmpty(ADatabaseName)) {
					BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]表[{1}]不存在", ADatabaseName,
						 ATableName), this, 1010);
				}
				else {
					BRITETIXException.BRITETIXModelErrorFmt(String.Format("表[{0}]在当前模型中不存在", ATableName),
						this, 1011);
				}
			}
			return LTable;
		}
		#endregion
		
        /// <summary>
        /// 当前模型的变化次数，任何数据的修改均会使此次数增加，CommandCenter&ProviderCenter在此基础上发生作用。
        /// </summary>
        public int UpdateCount()
		{
			// Read from the context.
			int LResult = FContext.UpdateCount;
			return LResult;
		}
		#region 实现IGSPModelPersistent
		#region SaveToBinStream
		public void SaveToBinStream(Stream AStream, bool ASaveCalcValue)
		{
			// Binary form via the object stream builder; ASaveCalcValue decides whether calculated
			// values are written.
			BRITETIXModelObjStreamBuilder.Write(AStream, this, ASaveCalcValue);
		}
		#endregion

		#region SaveToXMLStream
		public void SaveToXMLStream(Stream AStream, bool ACompressData, bool AEncryptData)
		{
			BRITETIXModelXMLWriter LXMLWriter = new BRITETIXModelXMLWriter();
			// A new XML writer is used per call, with compression and encryption chosen by the
			// flags.
			LXMLWriter.Write(AStream, this, ACompressData, AEncryptData);
		}
		#endregion
		#endregion

		#region SetReadonly_DoSetReadonly
		#region GetEnumerator
		public TGSPModelTableEnumerator GetEnumerator()
		{
			// Enumerates tables across all databases, which is why foreach over the model yields
			// TGSPTable items.
			TGSPModelTableEnumerator LResult = new TGSPModelTableEnumerator(FDatabases);
			return LResult;
		}
		#endregion

        public void SetReadonly_DoSetReadonly()
		{
			// With removal callbacks locked and an update open, parsers are cleared first, then
			// macros, then every provider; the lock is released last.
			Context.ProviderCenter.BeginLockOnRemoveProvider();
			Context.BeginUpdate();
			foreach(TGSPTable LTable in this) {
				LTable.ClearParsers();
			}
			foreach(TGSPTable LTable in this) {
				LTable.ClearMacros(true);
			}
			Context.ProviderCenter.Clear();
			Context.EndUpdate();
			Context.ProviderCenter.EndLockOnRemoveProvider();
		}
		#endregion

		#region SetReadonly_DoSetNotReadonly
        public void SetReadonly_DoSetNotReadonly()
		{
			// Rebuilding runs with InLoadToRuntime set and observers locked; both are reset in
			// finally.
			Context.InLoadToRuntime = true;
			Context.BeginLockObservers();
			Context.BeginUpdate();
			try {
				foreach(TGSPTable LTable in this) {
					LTable.BuildParsers();
				}
				foreach(TGSPTable LTable in this) {
					LTable.BuildDynamicViewFilterTriggers();
				}
				try {
					// A failing EndUpdate is turned into CancelUpdate before the error propagates.
					Context.EndUpdate();
				}
				catch {
					Context.CancelUpdate();
					throw;
				}
			}
			finally {
				Context.InLoadToRuntime = false;
				Context.EndLockObservers();
			}
		}
		#endregion

		#region DoDeleteRecords
		#region DoDeleteRecords_DoAddDeleteRecordCommand
        private void DoDeleteRecords_DoAddDeleteRecordCommand(TGSPDeleteRecordCommand ACommand,
				TGSPRecord ARecord, int ANextRecordID)
		{
			// Builds one undo entry per deleted record. It is marked unused when the table does
			// not log, or when the table is attached and its model has commands paused.
			BRITETIXDebug.Assert(ACommand != null, "TGSPModel.DoDeleteRecords_DoAddDeleteRecordCommand ACommand not nil");
			TGSPRecordCommandInfoEx LCommandInfo = new TGSPRecordCommandInfoEx();
			LCommandInfo.UnUsed = ((!ARecord.Table.LogCommand()) || (!ARecord.Table.IsAlone() && ARecord.Table.Model.InPauseCommand()));
			// A table with no database is recorded with an empty database name.
			if(ARecord.Table.Database == null) {
				LCommandInfo.RecordCommandInfo.DatabaseName = "";
			}
			else {
				LCommandInfo.RecordCommandInfo.DatabaseName = ARecord.Table.Database.Name;
			}
			LCommandInfo.RecordCommandInfo.TableName = ARecord.Table.FullNameEx();
			LCommandInfo.RecordCommandInfo.RecordID = ARecord.ID;
			// The ID of the record that followed this one is stored so undo can reinsert before
			// it; -1 means it was last.
			LCommandInfo.NextRecordID = ANextRecordID;
			using(MemoryStreamEx LStream = new MemoryStreamEx()) {
				// A serialized copy of the record is kept for restoring it on undo.
				TGSPRecordStreamBuilder.Write(LStream, ARecord, true);
				LStream.Flush();
				LCommandInfo.SetRecordMemento(LStream);
			}
			ACommand.Add(LCommandInfo);
		}
		#endregion

		#region DoDeleteRecords_DoHandleDeleteRecord
        private void DoDeleteRecords_DoHandleDeleteRecord(TGSPRecord ARecord)
		{
			// Clears the record's parsers, removes it from the table's evaluators and custom
			// macros, and deletes the provider of every field object it holds.
			ARecord.ClearParsers(false);
			if(ARecord.Table.Evaluators != null) {
				ARecord.Table.Evaluators.Remove(ARecord);
			}
			if(ARecord.Table.CustomMacros != null) {
				ARecord.Table.CustomMacros.Remove(ARecord);
			}
			int LFieldCount = ARecord.FieldCount;
			for(int j = 0; j < LFieldCount; j++) {
				TGSPField LField = ARecord.FieldList[j].Field;
				if(LField != null) {
					Context.ProviderCenter.SafeDeleteProvider(LField);
				}
			}
		}
		#endregion

		#region DoDeleteRecords_DoClearDeletedRecords
        private void DoDeleteRecords_DoClearDeletedRecords(TGSPTableList ATables, TGSPRecordList ARecords)
		{
			// Records leave their index files first. Then each affected table's list is rebuilt
			// from records not flagged rsDeleted and renumbered from 0, and deleted records get
			// RecNo -1. For example, if 1 and 3 of RecNos 0 to 4 are deleted, 0, 2 and 4 become 0,
			// 1 and 2.
			foreach(TGSPRecord LRecord in ARecords) {
				BRITETIXDebug.Assert(LRecord.Table.IndexFiles != null, "TGSPModel.DoDeleteRecords_DoClearDeletedRecords LRecord.Table.IndexFiles <>空");
				((TGSPIndexFiles)LRecord.Table.IndexFiles).RemoveRecord(LRecord);
			}
			foreach(TGSPTable LTable in ATables) {
				TGSPRecordList LRecords = new TGSPRecordList();
				int LNewCount = 0;
				int LRecordsCount = LTable.Records.Count;
				for(int i = 0; i < LRecordsCount; i++) {
					TGSPRecord LRecord = LTable.Records[i];
					if(LRecord.RecordState.Contains(TGSPRecordState.rsDeleted)) {
						LRecord.RecNo = -1;
					}
					else {
						LRecords.Add(LRecord);
						LRecord.RecNo = LNewCount;
						LNewCount++;
					}
				}
				LTable.Records.Clear();
				LTable.Records.AddRange(LRecords);
			}
		}
		#endregion

		#region DoDeleteRecords_DoBuildRowRefMacros
        private void DoDeleteRecords_DoBuildRowRefMacros(TGSPTable ATable, BraletorHashtable ARowRefMacros)
		{
			if(ATable.RowRefMacros == null) {
				return;
			}
			List<int> LDeleteRecNos = new List<int>();
			int LDeleteCount = 0;
			// Deleted rows are collected as 1-based numbers (RecNo + 1) in table order; inserting
			// at LDeleteCount appends. Deleting RecNos 2 and 5 gives [3, 6].
			for(int i = 0; i < ATable.RecordCount; i++) {
				TGSPRecord LRecord = ATable[i];
				if(LRecord.RecordState.Contains(TGSPRecordState.rsDeleted)) {
					LDeleteRecNos.Insert(LDeleteCount, LRecord.RecNo + 1);
					LDeleteCount++;
				}
			}
			foreach(TGSPMacro LMacro in ATable.RowRefMacros.Values) {
				string LOldRefString = ((TGSPRowRefMacro)LMacro).RefRows.AsString;
				if(((TGSPRowRefMacro)LMacro).RefRows.OnDeleteRecord(LDeleteRecNos)) {
					// The value is the ref string before the change, so that the caller can restore
					// it. Only macros whose references actually changed are collected.
					ARowRefMacros.Add(LMacro, LOldRefString);
				}
			}
		}
		#endregion

		#region DoDeleteRecords_DoBuildKeyValueMacros
        private void DoDeleteRecords_DoBuildKeyValueMacros(TGSPTable ATable, BraletorHashtable AKeyValueMacros)
		{
			if(ATable.KeyValueMacros == null) {
				return;
			}
			string LKey;
			TGSPKeyValueMacro LMacro;
			int LOldRecordID;
			// For each deleted record whose key field is not blank, the matching macro's RecordID
			// is set to -1. Its old ID is kept as the string key so the caller can restore it.
			for(int i = 0; i < ATable.RecordCount; i++) {
				TGSPRecord LRecord = ATable[i];
				if(LRecord.RecordState.Contains(TGSPRecordState.rsDeleted)) {
					LKey = LRecord.Fields(ATable.TableSchema.KeyValueMacroDef.CodeFieldIndex).AsString.Trim();
					if(!string.IsNullOrEmpty(LKey)) {
						TGSPProvider LProvider = ATable.KeyValueMacros.Find(LKey);
						if(LProvider != null) {
							LMacro = (TGSPKeyValueMacro)LProvider;
							LOldRecordID = LMacro.RecordID;
							LMacro.RecordID = -1;
							AKeyValueMacros.Add(LOldRecordID.ToString(), LMacro);
						}
					}
				}
			}
		}
		#endregion

		#region DoDeleteRecords_DoBuildAffectFields
        private void DoDeleteRecords_DoBuildAffectFields(TGSPProviderCenter AProviderCenter,
				TGSPMacro AMacro, TGSPFieldObjectList AAffectFields)
		{
			// Collects the field providers that refer to the macro in the dependency graph; other
			// provider types are ignored.
			TGSPVerticeList LRefByVertices = AProviderCenter.GetRefByVerticeList(AMacro);
            for (int i = 0; i < LRefByVertices.Count; i++)
            {
                TGSPCustomProvider LProvider = ((TGSPProviderVertice)LRefByVertices[i]).Provider;
                if (LProvider.ProviderType == TGSPProviderType.ptField)
                {
                    AAffectFields.Add(LProvider as TGSPField);
                }
            }
		}
		#endregion

		#region DoDeleteRecords_DoBuildAdjustExprFieldInfos
		/// <summary>
		/// 删除时影响的表达式字段信息
		/// </summary>
		/// <param name="ATables">删除记录所在的表</param>
		/// <returns></returns>
        private TGSPAdjustExprFieldInfos DoDeleteRecords_DoBuildAdjustExprFieldInfos(TGSPTableList ATables)
		{
			// The deletion's effect on row-ref and key-value macros is applied temporarily to find
			// the dependent fields. Each distinct field is recorded once with its expression and
			// translated form, and afterwards the macros are put back from the saved values. The
			// result is null when no field is affected.
			BRITETIXDebug.Assert(ATables.Count > 0, "TGSPModel.DoBuildAdjustExprFieldInfos ATables 物体");
			TGSPAdjustExprFieldInfos LQuote = null;
			int i;
            BraletorHashtable LRowRefMacrosHash = new BraletorHashtable();
            BraletorHashtable LKeyValueMacrosHash = new BraletorHashtable();
			TGSPFieldObjectList LAffectFields = new TGSPFieldObjectList();
			foreach(TGSPTable LTable in ATables) {
				DoDeleteRecords_DoBuildRowRefMacros(LTable, LRowRefMacrosHash);
				DoDeleteRecords_DoBuildKeyValueMacros(LTable, LKeyValueMacrosHash);
			}
			foreach(DictionaryEntry oEntry in LRowRefMacrosHash) {
				DoDeleteRecords_DoBuildAffectFields(Context.ProviderCenter,
					(TGSPMacro)oEntry.Key, LAffectFields);
			}
			foreach(DictionaryEntry oEntry in LKeyValueMacrosHash) {
				DoDeleteRecords_DoBuildAffectFields(Context.ProviderCenter,
					(TGSPMacro)oEntry.Value, LAffectFields);
			}
			if(LAffectFields.Count > 0) {
				BraletorHashtable LHash = new BraletorHashtable();
				LQuote = new TGSPAdjustExprFieldInfos();
				for(i = 0; i < LAffectFields.Count; i++) {
					TGSPField LField = LAffectFields[i];
					if(!LHash.ContainsKey(LField)) {
						LHash.Add(LField, LField);
						string LDatabaseName;
						if(LField.Table.Database == null) {
							LDatabaseName = "";
						}
						else {
							LDatabaseName = LField.Database.Name;
						}
						LQuote.Add(LDatabaseName, LField.Table.FullNameEx(), LField.FieldName,
							LField.Owner.ID, LField.Expression, LField.GetTransExpression());
					}
				}
			}
			foreach(DictionaryEntry oEntry in LRowRefMacrosHash) {
				((TGSPRowRefMacro)oEntry.Key).RefRows.AsString = oEntry.Value.ToString();
			}
			foreach(DictionaryEntry oEntry in LKeyValueMacrosHash) {
				((TGSPKeyValueMacro)oEntry.Value).RecordID = Convert.ToInt32(oEntry.Key);
			}
			return LQuote;
		}
		#endregion

		#region DoDeleteRecords
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="ARecords">记录列表</param>
		public void DoDeleteRecords(TGSPRecordList ARecords)
		{
			// An empty list does nothing, and every record must belong to this model through its
			// table's ContextModel.
			if(ARecords.Count == 0) {
				return;
			}
			foreach(TGSPRecord LRecord in ARecords) {
				if(!object.ReferenceEquals(LRecord.Table.ContextModel, this)) {
					BRITETIXException.BRITETIXModelError("记录不是同一个Model", this, 82, null);
				}
			}
			int LNextRecNo;
			int LCount;
			TGSPAdjustExprFieldInfos LAdjustExprFieldInfos;
			TGSPDeleteRecordCommand LCommand;
			TGSPViewObserverList LViewObservers;
			List<int> LNextRecordIDs = new List<int>();
			LCommand = null;
			TGSPTableList LTables = new TGSPTableList();
			bool LInUpdate = false;
			// Observers are locked for the whole delete and unlocked in finally; the work runs
			// inside a command transaction.
			Context.BeginLockObservers();
			Context.CommandCenter.BeginTransaction();
			try {
				BraletorHashtable LRecordLinks = new BraletorHashtable();
                try
                {
                    // Only records still in a table (RecNo not -1) get the before-delete event.
                    // One veto cancels the whole batch, and the transaction is closed normally.
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        if ((LRecord.RecNo != -1) && (!LRecord.Table.DoBeforeDeleteRecord(LRecord)))
                        {
                            Context.CommandCenter.EndTransaction();
                            return;
                        }
                    }
                    // Records not in any table are dropped from the caller's list in place, so
                    // ARecords is shorter afterwards.
                    for (int i = ARecords.Count - 1; i >= 0; i--)
                    {
                        if (ARecords[i].RecNo == -1)
                        {
                            ARecords.RemoveAt(i);
                        }
                    }
                    if (ARecords.Count == 0)
                    {
                        Context.CommandCenter.EndTransaction();
                        return;
                    }
                    if (Context.FCommandCenter.CommandEnable())
                    {
                        LCommand = new TGSPDeleteRecordCommand(this);
                    }
                    Context.BeginUpdate();
                    LInUpdate = true;

                    // Each table is noted on its first record. With logging on, a per-table record
                    // link works out the following record's ID for undo: the lookup is made before
                    // the link is told about this deletion, and -1 means nothing follows.
                    for (int i = 0; i < ARecords.Count; i++)
                    {
                        TGSPRecord LCurRecord = ARecords[i];
                        if (!LRecordLinks.ContainsKey(LCurRecord.Table))
                        {
                            LTables.Add(LCurRecord.Table);
                            if (LCommand == null)
                            {
                                LRecordLinks.Add(LCurRecord.Table, 0);
                            }
                            else
                            {
                                LRecordLinks.Add(LCurRecord.Table, new TGSPRecordLink(LCurRecord.Table));
                            }
                        }
                        if (LCommand != null)
                        {
                            LNextRecNo = ((TGSPRecordLink)LRecordLinks[LCurRecord.Table]).NextRecNo(LCurRecord.RecNo);
                            if (LNextRecNo == -1)
                            {
                                LNextRecordIDs.Add(-1);
                            }
                            else
                            {
                                LNextRecordIDs.Add(LCurRecord.Table[LNextRecNo].ID);
                            }
                            ((TGSPRecordLink)LRecordLinks[LCurRecord.Table]).DeleteRecord(LCurRecord.RecNo);
                        }
                        DoDeleteRecords_DoHandleDeleteRecord(LCurRecord);
                    }
                    // The rsDeleted flag is set only while the adjust-field pass and the table
                    // compaction run, since both read it; it is removed again afterwards.
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        LRecord.FRecordState.Add(TGSPRecordState.rsDeleted);
                    }
                    LAdjustExprFieldInfos = DoDeleteRecords_DoBuildAdjustExprFieldInfos(LTables);
                    DoDeleteRecords_DoClearDeletedRecords(LTables, ARecords);
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        LRecord.FRecordState.Remove(TGSPRecordState.rsDeleted);
                    }
                    if (LCommand != null)
                    {
                        for (int i = 0; i < ARecords.Count; i++)
                        {
                            TGSPRecord LCurRecord = ARecords[i];
                            DoDeleteRecords_DoAddDeleteRecordCommand(LCommand, LCurRecord, LNextRecordIDs[i]);
                        }
                    }
                    // Expression adjustments are executed now; they are attached to the command
                    // for undo when logging, otherwise dropped.
                    if (LAdjustExprFieldInfos != null)
                    {
                        LAdjustExprFieldInfos.Execute(this);
                        if (LCommand != null)
                        {
                            LCommand.AdjustExprFieldCommand = LAdjustExprFieldInfos;
                        }
                        else
                        {
                            LAdjustExprFieldInfos = null;
                        }
                    }
                    if (LCommand != null)
                    {
                        Context.CommandCenter.AddCommand(LCommand);
                        LCommand = null;
                    }
                    // LInUpdate is cleared before EndUpdate so the outer catch does not cancel the
                    // update a second time; a failing EndUpdate is cancelled here.
                    LInUpdate = false;
                    try
                    {
                        Context.EndUpdate();
                    }
                    catch
                    {
                        Context.CancelUpdate();
                        throw;
                    }

                    // After-delete events and observer notifications come after the update has
                    // ended, and the transaction is committed last.
                    for (LCount = 0; LCount < ARecords.Count; LCount++)
                    {
                        ARecords[LCount].Table.DoAfterDeleteRecord(ARecords[LCount]);
                    }
                    //通知观察者
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        LViewObservers = LRecord.Table.Observers;
                        if (LViewObservers != null)
                        {
                            Context.NotifyLockObserver(LRecord.Table);
                            LViewObservers.NotifyDeleteRecord(LRecord.Table, LRecord);
                        }
                    }
                    Context.CommandCenter.EndTransaction();
                }
                catch
                {
                    // Failure cancels the update if it is still open and rolls back the command
                    // transaction before rethrowing.
                    if (LInUpdate)
                    {
                        Context.CancelUpdate();
                    }
                    Context.CommandCenter.Rollback();
                    throw;
                }
			}
			finally {
				Context.EndLockObservers();
			}
		}
		#endregion
		#endregion

		#region  IgnoreFieldConstraint

		public void BeginDoEvents()
		{
			// Paired with EndDoEvents around every handler call; InDoEvents reads this counter.
			FDoEventsCount++;
		}

		#region BeginIgnoreFieldConstraint
		public void BeginIgnoreFieldConstraint()
		{
			// Runtime only, like the matching end and cancel calls.
			if(FMode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			FContext.BeginIgnoreFieldConstraint();
		}
		#endregion

		public void EndDoEvents()
		{
			// Must follow a matching BeginDoEvents; the assert catches an unmatched call.
			BRITETIXDebug.Assert(FDoEventsCount > 0, "FDoEventsCount必须大于0");
			FDoEventsCount--;
		}

		#region EndIgnoreFieldConstraint
		public void EndIgnoreFieldConstraint()
		{
			if(FMode != TGSPMode.gmRuntime) {
				BRITETIXException.BRITETIXModelError("当前操作只能在运行期执行", this,
					46, null);
			}
			FContext.EndIgnoreFieldConstraint();
		}
		#endregion

		#region InIgnoreFieldConstraint
		public bool InIgnoreFieldConstraint()
		{
			bool LResult = FContext.InIgnoreFieldConstraint != false;
			return LResult;
		}
		#endregion

		#region InPauseEvents
		public bool InPauseEvents()
		{
			// True whenever events are off, which includes every mode other than runtime, not just
			// explicit pauses.
			bool LResult = !EventEnabled;
			return LResult;
		}
		#endregion

		#region InLockObserversState
		public bool InLockObserversState()
		{
			bool LResult = FContext.InLockObserversState;
			return LResult;
		}
		#endregion

		/// <summary>
		/// 是否已经调用了BeginUpdate
		/// </summary>
		/// <returns>如果已经调用了BeginUpdate则返回True,否则返回False</returns>
		public bool InUpdate()
		{
			bool LResult = FContext.InUpdate;
			return LResult;
		}
		#endregion

		#region LoadFromStream
        public void LoadFromStream(Stream AStream, Boolean ASimpleDataIntf, Boolean AReadonly)
		{
			// Binary streams go to the object stream builder. Anything else is read as XML, and
			// only the XML reader receives AReadonly.
			if(BRITETIXModelObjStreamBuilder.IsValidStream(AStream)) {
				BRITETIXModelObjStreamBuilder.Read(AStream, this, ASimpleDataIntf);
			}
			else {
				BRITETIXModelXMLReader LXMLLoader = new BRITETIXModelXMLReader(ASimpleDataIntf);
				LXMLLoader.Read(AStream, this, AReadonly);
			}
		}
		#endregion

		#region InPauseCommand
		public bool InPauseCommand()
		{
			bool LResult = Context.CommandCenter.InPauseCommand();
			return LResult;
		}
		#endregion

		#region BuildMasterTables
		/// <summary>
		/// 构造主细结构间关系
		/// </summary>
        /// <param name="ATableSchemas">生成关系的表的列表（构造mastertable时表的subitem没用，只有被其他表引用时才有用）</param>
        internal void BuildMasterTables(List<TGSPTableSchema> ATableSchemas = null)
        {
            // Called with no argument, the graph helper's ref parameter fills ATableSchemas with
            // every table schema in the model and their nested schemas.
            int i,j;
			TGSPGraph LGraph;
			TGSPTableSchema LTableSchema;
			List<TGSPTableSchema> LTableSchemas = new List<TGSPTableSchema>();
			LGraph = BuildTableSchemasGraph(ref ATableSchemas);
			for(i = 0; i < ATableSchemas.Count; i++) {
				LTableSchema = ATableSchemas[i] as TGSPTableSchema;
				LTableSchemas.Clear();
				try {
					// Sorting from one schema yields the schemas it depends on. A single result
					// means it has no masters. Otherwise every entry except the last is stored in
					// reverse: a result of [A, B, C] gives masters B then A.
					LGraph.TopoSort(LTableSchema, LTableSchemas, TGSPTopoSortDirection.tsdRefBy, false);
					if(LTableSchemas.Count == 1) {
						LTableSchema.MasterTableSchemas = null;
					}
					else {
						LTableSchema.MasterTableSchemas = new TGSPTableSchemas();
						for(j = LTableSchemas.Count - 2; j >= 0; j--) {
							LTableSchema.MasterTableSchemas.Add(LTableSchemas[j]);
						}
					}
				}
				catch(Exception LException) {
					BRITETIXException.BRITETIXTableSchemaErrorFmt(String.Format("表[{0}]主细关系在系统中有循环引用" + LException.Message, LTableSchema.FullName),
						LTableSchema, 4002, LException);
				}
			}
		}
		#endregion

		#region BuildTableSchemasGraph
        private TGSPGraph BuildTableSchemasGraph(ref List<TGSPTableSchema> ATableSchemas) {
			TGSPGraph LGraph = new TGSPGraph();
			int i, j;
			TGSPTableSchema LTableSchema, LMasterTableSchema, LOwnerTableSchema;
			List<TGSPTableSchema> LRefByTableSchemas = new List<TGSPTableSchema>();
			// The vertices are every table schema in the model, the nested schemas those tables
			// own, and any requested schemas not already listed.
			for(i = 0; i < DatabaseCount; i++) {
				for(j = 0; j < this[i].Tables.Count; j++) {
					LTableSchema = this[i].Tables[j].TableSchema;
					LRefByTableSchemas.Add(LTableSchema);
					foreach(int k in LTableSchema.NestedTableFields) {
						LMasterTableSchema = ((TGSPNestedTableFieldSchema)LTableSchema.FieldSchemas[k]).NestedTableSchema;
						LRefByTableSchemas.Add(LMasterTableSchema);
					}
				}
			}
			if(ATableSchemas != null) {
				for(i = 0; i < ATableSchemas.Count; i++) {
					if(!LRefByTableSchemas.Contains(ATableSchemas[i])) {
						LRefByTableSchemas.Add(ATableSchemas[i]);
					}
				}
			}
			else {
				// With no list supplied, the caller's ref variable receives the full vertex list,
				// so later code iterates every schema.
				ATableSchemas = LRefByTableSchemas;
			}
			for(i = 0; i < LRefByTableSchemas.Count; i++) {
				LGraph.AddVertice(LRefByTableSchemas[i]);
			}
			// Edges run from a schema to each foreign-key master except itself, and from a nested
			// schema to its owner's schema; EdgeExist prevents duplicate edges.
			for(i = 0; i < LRefByTableSchemas.Count; i++) {
				LTableSchema = LRefByTableSchemas[i];
				for(j = 0; j < LTableSchema.ForeignKeyFields.Count; j++) {
					TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = LTableSchema.ForeignKeyFields[j];
					if(!object.ReferenceEquals(LForeignKeyFieldSchema.MasterTableSchema, LTableSchema)) {//忽略自参照
						if(!LGraph.EdgeExist(LTableSchema, LForeignKeyFieldSchema.MasterTableSchema)) {
							LGraph.AddEdge(LTableSchema, LForeignKeyFieldSchema.MasterTableSchema);
						}
					}
				}
				if(LTableSchema is TGSPNestedTableSchema) {
					LOwnerTableSchema = LTableSchema.OwnerFieldSchema.TableSchema as TGSPTableSchema;
					if(!LGraph.EdgeExist(LTableSchema, LOwnerTableSchema)) {
						LGraph.AddEdge(LTableSchema, LOwnerTableSchema);
					}
				}
			}
			return LGraph;
		}
		#endregion

		#region Assign

		/// <summary>
		/// Copies each source schema into a new schema created with a null owner and appends it to
		/// ATableSchemas.
		/// </summary>
		private void Assign(List<TGSPTableSchema> ATableSchemas, List<TGSPTableSchema> source)
		{
			TGSPTableSchema LTableSchema;
			foreach(TGSPTableSchema LSourceTableSchema in source) {
				LTableSchema = new TGSPTableSchema(null);
				LTableSchema.Assign(LSourceTableSchema);
				ATableSchemas.Add(LTableSchema);
			}
		}
		#endregion

		#region RemoveProviders
		private void RemoveProviders(ICollection<TGSPDatabase> ADatabases)
		{
			BRITETIXDebug.Assert(FMode == TGSPMode.gmRuntime, "TGSPModel.RemoveProviders 仅仅在runtime有用");
			// Databases in the removal set are matched by name, so they are not checked against
			// each other; any other database that refers to one being removed is reported before
			// providers are touched.
			List<string> LDatabaseNames = new List<string>();
			foreach(TGSPDatabase ADatabase in ADatabases) {
				LDatabaseNames.Add(ADatabase.Name);
			}
			foreach(TGSPDatabase LDatabase in ADatabases) {
				int LDatabaseCount = DatabaseCount;
				for(int i = 0; i != LDatabaseCount; i++) {
					if(!LDatabaseNames.Contains(this[i].Name)) {
						if(FDatabases[i].CheckRefDatabase(LDatabase)) {
							BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]被[{1}]引用",
								LDatabase.Name, this[i].Name), this, 1002);
						}
					}
				}
			}
			TGSPProviderVerticeObjectList LList = new TGSPProviderVerticeObjectList();
			foreach(TGSPDatabase LDatabase in ADatabases) {
				LDatabase.GetVerticeList(LList);
			}
			// The vertex list is checked before removal; each provider's associated info is
			// cleared and all are removed in one batch with removal callbacks locked.
			BRITETIXModelUtils.CheckRemoveVertices(LList);
			Context.ProviderCenter.BeginLockOnRemoveProvider();
			try {
				for(int i = 0; i < LList.Count; i++) {
					LList[i].Provider.ClearAssocInfos();
				}
				Context.ProviderCenter.BatchRemoveProviders(LList);
			}
			finally {
				Context.ProviderCenter.EndLockOnRemoveProvider();
			}
		}
		#endregion
		#region BatchInsertRecord
		#region DoBuildTableInsertRecords
		private void DoBuildTableInsertRecords(List<TGSPTableInsertRecords> ATableRecordsArray, TGSPRecordList ARecords,
				List<int> ANextRecordIDs)
		{
			TGSPRecord LRecord;
			// Records are grouped by table in the order first seen, each group keeping its records
			// with their next-record IDs; the group list is searched from the end.
			for(int i = 0; i < ARecords.Count; i++) {
				LRecord = ARecords[i];
				TGSPTableInsertRecords LTableRecords = null;
				for(int j = ATableRecordsArray.Count - 1; j >= 0; j--) {
					if(ATableRecordsArray[j].FTable == LRecord.Table) {
						LTableRecords = ATableRecordsArray[j];
						break;
					}
				}
				if(LTableRecords == null) {
					LTableRecords = new TGSPTableInsertRecords(LRecord.Table);
					ATableRecordsArray.Add(LTableRecords);
				}
				LTableRecords.Add(LRecord, ANextRecordIDs[i]);
			}
		}
		#endregion

		#region DoInsertTableRecords
        private void DoInsertTableRecords(TGSPTable ATable, TGSPRecordList ARecords, List<int> ANextRecordIDs)
        {
            Int32 i;
            int LNextRecNo;
            int LPKNewVal;
            TGSPRecord LRecord;
			// Single-record path: -1 appends, otherwise the record goes before the one with the
			// given ID and RecNos are renumbered from that point. An ID that is not found is
			// reported as an error.
			if(ARecords.Count == 1) {
				if(ANextRecordIDs[0] == -1) {
					ATable.Records.Add(ARecords[0]);
					ARecords[0].RecNo = ATable.Records.Count - 1;
				}
				else {
					LNextRecNo = -1;
					for(i = 0; i < ATable.Records.Count; i++) {
						if(ATable.Records[i].ID == ANextRecordIDs[0]) {
							LNextRecNo = i;
							break;
						}
					}
                    if (LNextRecNo == -1)
                    {
                        BRITETIXException.BRITETIXError("插入记录位置错误，找不到插入位置", -1);
                    }
                    else
                    {
                        ATable.Records.Insert(LNextRecNo, ARecords[0]);
                        for (i = LNextRecNo; i < ATable.RecordCount; i++)
                        {
                            ATable[i].RecNo = i;
                        }
                    }
				}
				// With a primary key the table's next key value is raised past the inserted ID;
				// for ID 17 and PKNewVal 10 it becomes 18.
				if(ATable.TableSchema.PKSchema != null) {
					LPKNewVal = ARecords[0].ID;
					if(LPKNewVal >= ATable.PKNewVal) {
						ATable.PKNewVal = LPKNewVal + 1;
					}
				}
				return;
			}
			// For several records the existing rows become a doubly linked list, keyed by each
			// node's CurrentIndex and later looked up by next-record ID.
			BraletorHashtable LHash = new BraletorHashtable();
			TGSPInsertRecordHashNode LFirstNode = null, LNode = null, LPrevNode = null, LNewNode = null;
			for(Int32 j = 0; j < ATable.RecordCount; j++) {
				LRecord = ATable[j];
				LNewNode = new TGSPInsertRecordHashNode();
				LNewNode.Record = LRecord;
				LNewNode.PrevNode = LNode;
				LNewNode.NextNode = null;
				if(LNode != null) {
					LNode.NextNode = LNewNode;
				}
				else {
					LFirstNode = LNewNode;
				}
				LNode = LNewNode;
				LHash.Add(LNewNode.CurrentIndex, LNewNode);
			}
			LPrevNode = LNode;
			int LInserted = 0;
			Boolean LExecuted;
            // Passes repeat because a record may have to go before another record of the same
            // batch that is not linked yet. For [X before Y, Y appended], the first pass appends Y
            // and skips X, and the second places X before Y. Placed records are marked -2, and the
            // loop ends after a pass that places nothing.
            do
            {
                LExecuted = false;
                for (int j = 0; j < ARecords.Count; j++)
                {
                    TGSPRecord LCurRecord = ARecords[j];
                    if (ANextRecordIDs[j] != -2)
                    {
                        if (ANextRecordIDs[j] == -1)
                        {
                            if (LPrevNode == null)
                            {
                                LNewNode = new TGSPInsertRecordHashNode();
                                LNewNode.Record = LCurRecord;
                                LNewNode.PrevNode = null;
                                LNewNode.NextNode = null;
                                LFirstNode = LNewNode;
                                LPrevNode = LNewNode;
                                LHash.Add(LNewNode.CurrentIndex, LNewNode);
                            }
                            else
                            {
                                LNewNode = new TGSPInsertRecordHashNode();
                                LNewNode.Record = LCurRecord;
                                LNewNode.PrevNode = LPrevNode;
                                LNewNode.NextNode = null;
                                LPrevNode.NextNode = LNewNode;
                                LPrevNode = LNewNode;
                                LHash.Add(LNewNode.CurrentIndex, LNewNode);
                            }
                            ANextRecordIDs[j] = -2;
                            LExecuted = true;
                            LInserted++;
                        }
                        else
                        {
                            LNode = (TGSPInsertRecordHashNode)LHash[ANextRecordIDs[j]];
                            if (LNode != null)
                            {
                                LNewNode = new TGSPInsertRecordHashNode();
                                LNewNode.Record = LCurRecord;
                                LNewNode.NextNode = LNode;
                                TGSPInsertRecordHashNode LBeforeNode = LNode.PrevNode;
                                LNewNode.PrevNode = LBeforeNode;
                                if (LBeforeNode != null)
                                {
                                    LBeforeNode.NextNode = LNewNode;
                                }
                                LNode.PrevNode = LNewNode;
                                if (object.ReferenceEquals(LFirstNode, LNode))
                                {
                                    LFirstNode = LNewNode;
                                }
                                LHash.Add(LNewNode.CurrentIndex, LNewNode);
                                ANextRecordIDs[j] = -2;
                                LExecuted = true;
                                LInserted++;
                            }
                        }
                    }
                }
            } while (LExecuted);
            // Any record still unplaced means its next-record ID was never found, and this is
            // reported as an error.
            if (LInserted < ARecords.Count)
            {
                BRITETIXException.BRITETIXError("插入记录位置错误，找不到插入位置", -1);
            }
			// Walking from the head assigns RecNos 0, 1, 2 and so on, raises PKNewVal past each
			// ID, and replaces the table's record list.
			TGSPRecordList LRecords = new TGSPRecordList();
			LInserted = 0;
			while(LFirstNode != null) {
				LFirstNode.Record.RecNo = LInserted;
				LRecords.Add(LFirstNode.Record);
				if(ATable.TableSchema.PKSchema != null) {
					LPKNewVal = LFirstNode.Record.ID;
					if(LPKNewVal >= ATable.PKNewVal) {
						ATable.PKNewVal = LPKNewVal + 1;
					}
				}
				LFirstNode = LFirstNode.NextNode;
				LInserted++;
			}
			ATable.Records = LRecords;
		}
		#endregion

		#region DoInsertInLoad
		private void DoInsertInLoad(List<TGSPTableInsertRecords> ATableRecordsArray)
		{
			// The next-record IDs are copied per group because DoInsertTableRecords overwrites
			// them with -2; Inserted marks the groups that DoRemoveRecords must undo.
			List<int> LNewNextRecordIDs = new List<int>();
			foreach(TGSPTableInsertRecords LTableRecords in ATableRecordsArray) {
				LNewNextRecordIDs.Clear();
				foreach(int LNextRecordID in LTableRecords.FNextRecordIDs) {
					LNewNextRecordIDs.Add(LNextRecordID);
				}
				DoInsertTableRecords(LTableRecords.FTable, LTableRecords.FRecords, LNewNextRecordIDs);
				LTableRecords.Inserted = true;
			}
		}
		#endregion

		#region DoRemoveRecords
        /// <summary>
        /// 移除添加进去的记录
        /// </summary>
        /// <param name="ATableRecordsArray"></param>
		private void DoRemoveRecords(List<TGSPTableInsertRecords> ATableRecordsArray)
		{
			int i, j;
			BraletorHashtable LHash;
			// Groups were inserted in order, so the first group not inserted ends the undo.
			foreach(TGSPTableInsertRecords LTableRecords in ATableRecordsArray) {
				if(!LTableRecords.Inserted) {
					break;
				}
				LHash = new BraletorHashtable();
				foreach(TGSPRecord LRecord in LTableRecords.FRecords) {
					LHash.Add(LRecord, LRecord);
				}
				// Scanning backwards leaves j at the lowest removed position, and only rows from
				// there on are renumbered. Removing positions 2 and 5 from seven rows renumbers
				// positions 2 to 4.
				j = LTableRecords.FTable.Records.Count;
				for(i = LTableRecords.FTable.Records.Count - 1; i >= 0; i--) {
					TGSPRecord LRecord = LTableRecords.FTable.Records[i];
					if(LHash.ContainsKey(LRecord)) {
						j = i;
						LTableRecords.FTable.Records.RemoveAt(i);
						LRecord.RecNo = -1;
					}
				}
				for(i = j; i < LTableRecords.FTable.Records.Count; i++) {
					LTableRecords.FTable.Records[i].RecNo = i;
				}
			}
		}
		#endregion

		#region DoAdjustRowRefMacro
        private void DoAdjustRowRefMacro(TGSPTable ATable, Int32 ARowNo)
		{
			// Skipped while undoing; ARowNo is the 1-based row number of the inserted record.
			if(ATable.RowRefMacros == null || Context.CommandCenter.DoCommandMode == TGSPDoCommandMode.dcmUndo) {
				return;
			}
			foreach(TGSPMacro LMacro in ATable.RowRefMacros.Values) {
				((TGSPRowRefMacro)LMacro).OnInsertRecord(ARowNo);
			}
		}

		#endregion

		#region DoRefreshConditionMacroRefVertices
		private void DoRefreshConditionMacroRefVertices(TGSPTable ATable)
		{
			// Used for tables on the append fast path: condition macros are refreshed by walking
			// their records once, with old records ignored.
			BRITETIXDebug.Assert(ATable.AppendRecordsOptimalInfo != null, "ALTER");
			ATable.AppendRecordsOptimalInfo.OptimalType = TGSPAppendRecordsOptimalType.otIgnoreOldRecord;
			foreach(TGSPMacro LConditionMacro in ATable.ConditionMacros.Values) {
				((TGSPTableMacro)LConditionMacro).ForEachRecord(new MatchRecord(ATable.AttachRecordValueFieldsToTableMacro), LConditionMacro);
			}
		}
		#endregion

		#region DoAttachToMacros
		private void DoAttachToMacros(TGSPRecord ARecord, int ARowNo)
		{
			int i;
			byte LFieldSchemaIndex;
			// Condition macros are evaluated per record only when no append optimisation is
			// active; a record that satisfies the condition has its value field related to the
			// macro.
			if((ARecord.Table.AppendRecordsOptimalInfo == null) && (ARecord.Table.ConditionMacros != null)) {
				using(TGSPRefProviders LRefProviders = new TGSPRefProviders()) {
					foreach(TGSPMacro LConditionMacro in ARecord.Table.ConditionMacros.Values) {
						if(((TGSPConditionMacro)LConditionMacro).ConditionValue(ARecord, LRefProviders)) {
							LFieldSchemaIndex = ((TGSPConditionMacro)LConditionMacro).ValueFieldSchema.Index;
							Context.ProviderCenter.AddRelation(ARecord[LFieldSchemaIndex], LConditionMacro);
						}
					}
				}
			}
			// Row-ref macros are linked when one of their references matches the 1-based row;
			// appended records pass -1 and are skipped.
			if(ARecord.Table.RowRefMacros != null && ARowNo != -1) {
				foreach(TGSPMacro LRowRefMacro in ARecord.Table.RowRefMacros.Values) {
					for(i = 0; i < ((TGSPRowRefMacro)LRowRefMacro).RefRows.Count; i++) {
						if(((TGSPRowRefMacro)LRowRefMacro).RefRows[i].MatchRef(ARowNo)) {
							LFieldSchemaIndex = ((TGSPRowRefMacro)LRowRefMacro).ValueFieldSchema.Index;
							Context.ProviderCenter.AddRelation(ARecord[LFieldSchemaIndex], LRowRefMacro);
							break;
						}
					}
				}
			}
			// Key-value macros are linked when their RecordID equals the record's ID.
			if(ARecord.Table.KeyValueMacros != null) {
				foreach(TGSPMacro LKeyValueMacro in ARecord.Table.KeyValueMacros.Values) {
					if(((TGSPKeyValueMacro)LKeyValueMacro).RecordID == ARecord.ID) {
						LFieldSchemaIndex = ((TGSPKeyValueMacro)LKeyValueMacro).ValueFieldSchema.Index;
						Context.ProviderCenter.AddRelation(ARecord[LFieldSchemaIndex], LKeyValueMacro);
					}
				}
			}
		}
		#endregion

		#region DoAddInsertRecordCommand
        private void DoAddInsertRecordCommand(TGSPInsertRecordCommand ACommand, TGSPRecord ARecord, int ANextRecordID)
		{
			// Builds the insert undo entry the same way as the delete entry, including the
			// following record's ID and a serialized copy of the record.
			BRITETIXDebug.Assert(ACommand != null, "TGSPModel.DoAddInsertRecordCommand ACommand 非空");
			TGSPRecordCommandInfoEx LCommandInfo = new TGSPRecordCommandInfoEx();
			LCommandInfo.UnUsed = ((!ARecord.Table.LogCommand()) || (!ARecord.Table.IsAlone() && ARecord.Table.Model.InPauseCommand()));
			if(ARecord.Table.Database == null) {
				LCommandInfo.RecordCommandInfo.DatabaseName = "";
			}
			else {
				LCommandInfo.RecordCommandInfo.DatabaseName = ARecord.Table.Database.Name;
			}
			LCommandInfo.RecordCommandInfo.TableName = ARecord.Table.FullNameEx();
			LCommandInfo.RecordCommandInfo.RecordID = ARecord.ID;
			LCommandInfo.NextRecordID = ANextRecordID;
			using(MemoryStreamEx LStream = new MemoryStreamEx()) {
				TGSPRecordStreamBuilder.Write(LStream, ARecord, true);
				LStream.Flush();
				LCommandInfo.SetRecordMemento(LStream);
			}
			ACommand.Add(LCommandInfo);
		}
		#endregion

		/// <summary>
		/// 建立记录的插入位置
		/// </summary>
		/// <param name="ATableRecordsArray"></param>
		/// <param name="ARecords"></param>
		/// <param name="ANextRecordIDs"></param>
		/// <param name="AAdjustExprFieldInfos"></param>
		/// <returns></returns>
        private List<int> DoBuildBeforeInsertIndex(List<TGSPTableInsertRecords> ATableRecordsArray,
                            TGSPRecordList ARecords,
				            List<int> ANextRecordIDs,
                            TGSPAdjustExprFieldInfos AAdjustExprFieldInfos)
		{
			// Gives each record the position passed to its before-insert event: -1 for appends,
			// otherwise the current index of the record with its next-record ID, or -1 if that ID
			// is not in the table. Each table's ID-to-index map is built only the first time it is
			// needed; because the groups came from these records, every record's table is found.
			List<int> LResult = new List<int>(ATableRecordsArray.Count);
			BraletorHashtable LIDCounts = new BraletorHashtable();
			for(int i = 0; i < ATableRecordsArray.Count; i++) {
                // 每个实体都生成一个idCounts
				LIDCounts.Add(i, null);
			}
			for(int i = 0; i < ARecords.Count; i++) {
				if(ANextRecordIDs[i] == -1) {
					LResult.Add(-1);
				}
				else {
					TGSPRecord LRecord = ARecords[i];
					for(int j = 0; j < ATableRecordsArray.Count; j++) {
                        // 如果记录的表在要插入记录的列表里
						if(object.ReferenceEquals(ATableRecordsArray[j].FTable, LRecord.Table)) {
							if(LIDCounts[j] == null) {
								LIDCounts[j] = new BraletorHashtable();
								for(int k = 0; k < ATableRecordsArray[j].FTable.RecordCount; k++) {
									((BraletorHashtable)LIDCounts[j]).Add(ATableRecordsArray[j].FTable[k].ID, k);
								}
							}
                            if ( ((BraletorHashtable)LIDCounts[j] ).ContainsKey( ANextRecordIDs[i] ))
                            {
								LResult.Add((int)((BraletorHashtable)LIDCounts[j])[ANextRecordIDs[i]]);
							} else {
                                // 找不到，索引为-1
								LResult.Add(-1);
							}
							break;
						}
					}
				}
			}
			return LResult;
		}

        #region DoAddFieldToAffectCalcFields
        private void DoAddFieldToAffectCalcFields(TGSPRecordList ARecords) {
            TGSPFieldSchema LFieldSchema;
            TGSPCustomVertice LVertice;
            // Fields whose schema appears in the calc-field schema graph are added to
            // AffectCalcFields; nested-table fields are followed recursively into their records.
            for (int i = 0; i < ARecords.Count; i++)
            {
                TGSPRecord LRecord = ARecords[i];
                for (int j = 0; j < LRecord.Table.TableSchema.FieldSchemas.Count; j++)
                {
                    LFieldSchema = LRecord.Table.TableSchema.FieldSchemas[j];
                    if (LFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable) {
						DoAddFieldToAffectCalcFields(LRecord.FieldObjs(j).AsTable.Records);
					} else {
						LVertice = Context.ProviderCenter.CalcFieldSchemaGraph.Find(LFieldSchema);
						if (LVertice != null) {
							Context.ProviderCenter.AffectCalcFields.Add(LRecord.FieldObjs(j));
						}
					}
                }
            }
        }
        #endregion

		#region DoCheckInsertRule
		private void DoCheckInsertRule(TGSPRecordList ARecords) {
			// Insert rules are not checked while replaying undo or redo, and nothing happens when
			// no table in the batch has insert rules.
			if(Context.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone) {
				return;
			}
			bool LHasRules = false;
			TGSPRuleDef LRuleDef;
			foreach (TGSPRecord LRecord in ARecords) {
				if(LRecord.Table.TableSchema.InsertRuleDefs.Count > 0) {
					LHasRules = true;
					break;
				}
			}
			if(!LHasRules) {
				return;
			}
			// Master records for the foreign keys used by insert rules are refreshed first, so the
			// rules see current master values.
			foreach(TGSPRecord LRecord in ARecords) {
				if(LRecord.Table.TableSchema.InsertRulesRefForeignKeyFields != null) {
					foreach(int LForeignkeyFieldIndex in LRecord.Table.TableSchema.InsertRulesRefForeignKeyFields) {
						LRecord.DoRefreshRefMasterRecord((byte)LForeignkeyFieldIndex);
					}
				}
			}
			using(TGSPRefProviders LRefProviders = new TGSPRefProviders()) {
				foreach (TGSPRecord LRecord in ARecords) {
					for(int i = 0; i < LRecord.Table.TableSchema.InsertRuleDefs.Count; i++) {
						LRuleDef = LRecord.Table.TableSchema.InsertRuleDefs[i] as TGSPRuleDef;
						// Evaluation exceptions are swallowed; the parser's result then decides,
						// and an invalid, null or false result is reported with the rule's
						// message.
						try {
							LRecord.Evaluate(LRuleDef.Parser, LRefProviders);
						}
						catch { }
						IGEPData LData = LRuleDef.Parser.ResultData;
						if(LData.IsInvalid || LData.IsNull || !LData.AsBoolean) {
							BRITETIXException.BRITETIXRuleError(LRecord, LRuleDef.ConstraintErrMsg, -1);
						}
					}
				}
			}
		}
		#endregion

        #region DoInsertInRuntime
        private void DoInsertInRuntime(List<TGSPTableInsertRecords> ATableRecordsArray,
                                TGSPRecordList ARecords,
                                List<int> ANextRecordIDs,
               TGSPAdjustExprFieldInfos AAdjustExprFieldInfos)
        {
            int i;
            TGSPTable LTable;
            TGSPField LField;
            TGSPFieldSchema LFieldSchema;
            // LStates marks how far the insert got, so the catch block can undo exactly that much:
            // 1 means the records may already be in their tables, 2 that nested tables may be
            // switching to runtime, 3 that nested tables have parsers, and 4 that expression
            // parsers are being built.
            int LStates = 0;
            TGSPInsertRecordCommand LCommand = null;
            List<int> LDoBeforeInsertIndex;
            bool LInAutoTable = false;

            // 插入记录位置
            LDoBeforeInsertIndex = DoBuildBeforeInsertIndex(ATableRecordsArray, ARecords, ANextRecordIDs, AAdjustExprFieldInfos);

            LStates = 0;
            Context.CommandCenter.BeginTransaction();
            try
            {
                for (i = 0; i < ARecords.Count; i++)
                {
                    TGSPRecord LRecord = ARecords[i];
                    if (LRecord.Table.TableKind == TGSPTableKind.tkNestedTable)
                    {
                        LInAutoTable = true;
                    }
                    // 如果插入前执行记录事件失败
                    if (!LRecord.Table.DoBeforeInsertRecord(LDoBeforeInsertIndex[i], LRecord))
                    {
                        // 提交事务
                        Context.CommandCenter.EndTransaction();
                        return;
                    }
                }

                // 检查插入表规则
                DoCheckInsertRule(ARecords);

                LStates = 1;
                if (Context.InIgnoreFieldConstraint)
                {
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        for (i = 0; i < LRecord.FieldCount; i++)
                        {
                            LFieldSchema = LRecord.Table.TableSchema.FieldSchemas[i];
                            //如果字段是必须要求字段有值
                            if (LFieldSchema.Required && string.IsNullOrEmpty(LFieldSchema.DefaultExpr) || LFieldSchema.IsUnique)
                            {
                                Context.AddIgnoreConstraintField(LRecord.FieldObjs(i));
                            }
                        }
                    }
                }

                //添加到数据表中
                DoInsertInLoad(ATableRecordsArray);

                TGSPRecord LRecord1;
                for (i = 0; i < ARecords.Count; i++)
                {
                    LRecord1 = ARecords[i];
                    ((TGSPIndexFiles)LRecord1.Table.IndexFiles).AddRecord(LRecord1);
                }

                // 检查插入的记录有效性
                if (Context.CommandCenter.DoCommandMode == TGSPDoCommandMode.dcmNone)
                {
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        LRecord.CheckValidaty();
                    }
                }

                LStates = 2;
                // 刷新主参照 DoRefreshRefMasterRecord
                for (i = 0; i < ARecords.Count; i++)
                {
                    TGSPRecord LRecord = ARecords[i];
                    for (int j = 0; j < LRecord.Table.TableSchema.ForeignKeyFields.Count; j++)
                    {
                        LRecord.DoRefreshRefMasterRecord(LRecord.Table.TableSchema.ForeignKeyFields[j].Index);
                    }
                }

                if (CommandEnable())
                {
                    LCommand = new TGSPInsertRecordCommand(this);
                }
                Context.BeginUpdate();

                foreach (TGSPTableInsertRecords LTableRecords in ATableRecordsArray)
                {
                    LTableRecords.CheckConditionMacroCanOptimal();
                }

                //与此表相关联的宏挂到提供器堆管理
                for (i = 0; i < ARecords.Count; i++)
                {
                    TGSPRecord LRecord = ARecords[i];
                    // Appended records pass -1 so row-ref macros skip them; others pass their
                    // 1-based row number.
                    if (ANextRecordIDs[i] == -1)
                    {
                        DoAttachToMacros(LRecord, -1);
                    }
                    else
                    {
                        DoAttachToMacros(LRecord, LRecord.RecNo + 1);
                    }
                }
                // Tables on the append fast path refresh their condition macros once, and the
                // optimisation info is then cleared.
                foreach (TGSPTableInsertRecords LTableRecords in ATableRecordsArray)
                {
                    if (LTableRecords.FTable.AppendRecordsOptimalInfo != null)
                    {
                        DoRefreshConditionMacroRefVertices(LTableRecords.FTable);
                        LTableRecords.FTable.AppendRecordsOptimalInfo = null;
                    }
                }

                foreach (TGSPRecord LRecord in ARecords)
                {
                    if (LRecord.Table.TableSchema.NestedTableFields != null)
                    {
                        foreach (int i1 in LRecord.Table.TableSchema.NestedTableFields)
                        {
                            LRecord.FieldList[i1].Field.AsTable.DoSetMode(TGSPMode.gmRuntime);
                        }
                    }
                }
                LStates = 3;
                foreach (TGSPRecord LRecord in ARecords)
                {
                    if (LRecord.Table.TableSchema.NestedTableFields != null)
                    {
                        foreach (int i1 in LRecord.Table.TableSchema.NestedTableFields)
                        {
                            LTable = LRecord.FieldList[i1].Field.AsTable;
                            LTable.SetMasterRecord();
                            LTable.BuildParsers();
                        }
                    }
                }

                LStates = 4;
                BraletorHashtable s1;
                // When any record is in a nested table, the batch is indexed so a nested record
                // whose owner record is also being inserted can be skipped; that owner's nested
                // tables already had BuildParsers above.
                if (LInAutoTable)
                {
                    s1 = new BraletorHashtable();
                    foreach (TGSPRecord LRecord in ARecords)
                    {
                        s1.Add(LRecord, LRecord);
                    }
                }
                else
                {
                    s1 = null;
                }
                foreach (TGSPRecord LRecord in ARecords)
                {
                    if ((LRecord.Table.TableKind != TGSPTableKind.tkNestedTable) ||
                         (s1 == null) ||
                         !s1.ContainsKey(LRecord.Table.OwnerField.Owner))
                    {
                        if (LRecord.Table.TableSchema.ExprFields != null)
                        {
                            for (i = 0; i < LRecord.Table.TableSchema.ExprFields.Count; i++)
                            {
                                ModelIntf2Obj.ImplObjOf(LRecord.Fields(LRecord.Table.TableSchema.ExprFields[i])).BuildParser();
                            }
                        }
                    }
                }
                LStates = 5;
                // Row-ref macros are shifted only for records inserted before an existing row.
                for (i = 0; i < ARecords.Count; i++)
                {
                    if (ANextRecordIDs[i] != -1)
                    {
                        DoAdjustRowRefMacro(ARecords[i].Table, ARecords[i].RecNo + 1);
                    }
                }


                // AddRecord后构造所记录的规则  BuildRules
                foreach (TGSPRecord LRecord in ARecords)
                {
                    LRecord.BuildRules();
                }

                if (LCommand != null)
                {
                    for (i = 0; i < ARecords.Count; i++)
                    {
                        TGSPRecord LRecord = ARecords[i];
                        DoAddInsertRecordCommand(LCommand, LRecord, ANextRecordIDs[i]);///把命令添加到命令集合里
                    }
                    Context.CommandCenter.AddCommand(LCommand);
                    LCommand = null;
                }

                DoAddFieldToAffectCalcFields(ARecords);

                // Reverses the expression-field adjustments passed in by the caller, inside the
                // same update.
                if (AAdjustExprFieldInfos != null)
                {
                    AAdjustExprFieldInfos.UnExecute(this);
                }
                try
                {
                    Context.EndUpdate();
                }
                catch
                {
                    Context.CancelUpdate();
                    throw;
                }
                LStates = 6;
                // After-insert events run before the transaction is committed; observers are
                // notified afterwards, and each table's sort schemas are reset.
                foreach (TGSPRecord LRecord in ARecords)
                {
                    LRecord.Table.DoAfterInsertRecord(LRecord);
                }

                // 提交事务
                Context.CommandCenter.EndTransaction();

                // 通知观察者
                foreach (TGSPRecord LRecord in ARecords)
                {
                    LTable = LRecord.Table;
                    LTable.SortFieldSchemas = null;
                    if (LTable.Observers != null)
                    {
                        Context.NotifyLockObserver(LTable);
                        LTable.Observers.NotifyInsertRecord(LTable, LRecord.RecNo);
                    }
                }
            }
            catch
            {
                // Stages 5 and 6 only roll back the command transaction. Earlier stages also clear
                // expression parsers (stage 4), clear nested parsers (3 or more), return nested
                // tables to load, cancel the update and delete field providers (2 or more), and
                // take the records out of the index files and tables (1 or more).
                if ((LStates != 6) && (LStates != 5))
                {
                    if (LStates == 4)
                    {
                        foreach (TGSPRecord LRecord in ARecords)
                        {
                            if (LRecord.Table.TableSchema.ExprFields != null)
                            {
                                for (i = 0; i < LRecord.Table.TableSchema.ExprFields.Count; i++)
                                {
                                    ModelIntf2Obj.ImplObjOf(LRecord.Fields(LRecord.Table.TableSchema.ExprFields[i])).ClearParser();
                                }
                            }
                        }
                    }
                    if (LStates >= 3)
                    {
                        foreach (TGSPRecord LRecord in ARecords)
                        {
                            if (LRecord.Table.TableSchema.NestedTableFields != null)
                            {
                                foreach (int i1 in LRecord.Table.TableSchema.NestedTableFields)
                                {
                                    LRecord.FieldList[i1].Field.AsTable.ClearParsers();
                                }
                            }
                        }
                    }
                    if (LStates >= 2)
                    {
                        foreach (TGSPRecord LRecord in ARecords)
                        {
                            if (LRecord.Table.TableSchema.NestedTableFields != null)
                            {
                                foreach (int i1 in LRecord.Table.TableSchema.NestedTableFields)
                                {
                                    LRecord.FieldList[i1].Field.AsTable.DoSetMode(TGSPMode.gmLoad);
                                }
                            }
                        }
                        Context.CancelUpdate();
                        List<TGSPFieldRec> LFields;
                        foreach (TGSPRecord LRecord in ARecords)
                        {
                            LFields = LRecord.FieldList;
                            for (i = 0; i < LRecord.FieldCount; i++)
                            {
                                LField = LFields[i].Field;
                                if (LField != null)
                                {
                                    Context.ProviderCenter.SafeDeleteProvider(LField);
                                }
                            }
                        }
                    }
                    if (LStates >= 1)
                    {
                        foreach (TGSPRecord LRecord in ARecords)
                        {
                            ((TGSPIndexFiles)LRecord.Table.IndexFiles).RemoveRecord(LRecord);
                        }
                        DoRemoveRecords(ATableRecordsArray);
                    }
                }
                Context.CommandCenter.Rollback();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 批量插入数据记录
        /// </summary>
        /// <param name="ARecords">需要增加的数据</param>
		/// <param name="ANextRecordIDs">插入位置</param>
		/// <param name="AAdjustExprFieldInfos"></param>
        public void BatchInsertRecord(IGSPRecordList ARecords, ICollection<int> ANextRecordIDs,
			TGSPAdjustExprFieldInfos AAdjustExprFieldInfos)
		{
			// Without next-record IDs every record is appended, and the assert requires one ID per
			// record.
			BRITETIXDebug.Assert(ARecords != null, "ALTER");
			List<int> LNextRecordIDs = new List<int>();
			if(ANextRecordIDs == null) {
				for(int i = 0; i < ARecords.Count; i++) {
					LNextRecordIDs.Add(-1);
				}
			}
			else {
				LNextRecordIDs.AddRange(ANextRecordIDs);
			}
			BRITETIXDebug.Assert(ARecords.Count == LNextRecordIDs.Count, "TGSPModel.BatchInsertRecord UE");
			if(ARecords.Count == 0) {
				return;
			}
			List<TGSPTableInsertRecords> LTableRecordsArray = new List<TGSPTableInsertRecords>();	
			DoBuildTableInsertRecords(LTableRecordsArray, (TGSPRecordList)ARecords, LNextRecordIDs);
			// The mode of the first record's table decides for the whole batch: in load the
			// records are placed directly, with no events, rules or commands.
			if(ARecords[0].Table.Mode == TGSPMode.gmLoad) {
				DoInsertInLoad(LTableRecordsArray);
				return;
			}
			// Runtime inserts run with observers locked, and the lock is released even on failure.
			Context.BeginLockObservers();
			try {
				DoInsertInRuntime(LTableRecordsArray, (TGSPRecordList)ARecords, LNextRecordIDs,AAdjustExprFieldInfos);
			}
			finally {
				Context.EndLockObservers();
			}
		}
		#endregion


		#region BatchInsertRecord
		public void BatchInsertRecord(ICollection<IGSPRecord> ARecords, ICollection<int> ANextRecordIDs = null)
		{
            // The collection is wrapped in a record list with no adjustment infos.
            BatchInsertRecord(new TGSPRecordList(ARecords), ANextRecordIDs, null);
		}
		#endregion

		#region DoBeforeApplyUpdate
		private bool DoBeforeApplyUpdate(IGSPApplyUpdateCommands ACommands)
		{
			// Defaults to allowing the update; with events off ApplyUpdate always executes.
			bool LCanApply = true;
			if(!EventEnabled) {
				return LCanApply;
			}
			if(FModelEventContainer.BeforeApplyUpdateEventList.Count > 0) {
				BeginDoEvents();
				try {
					FModelEventContainer.BeforeApplyUpdateEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, this, ACommands, ref LCanApply);
				}
				finally {
					EndDoEvents();
				}
			}
			return LCanApply;
		}
		#endregion

		#region DoAfterApplyUpdate
		private void DoAfterApplyUpdate(IGSPApplyUpdateCommands ACommands)
		{
			// Fires only after the commands have executed.
			if(!EventEnabled) {
				return;
			}
			if(FModelEventContainer.AfterApplyUpdateEventList.Count > 0) {
				BeginDoEvents();
				try {
					FModelEventContainer.AfterApplyUpdateEventList.DoEvent(DoCommandMode != TGSPDoCommandMode.dcmNone, this, ACommands);
				}
				finally {
					EndDoEvents();
				}
			}
		}
		#endregion

		#region RemoveTempTable
		public void RemoveTempTable(TGSPTable ATempTable)
		{
			// Removes the table from FTempTables without mode, readonly or event handling.
			FTempTables.Remove(ATempTable);
		}
		#endregion

		#region ResetUpdateCount
        //解释：理论上每做一次数据更新都会在该函数处注册一次更新，使更新计数加1（不包含沿链传递导致的更新），
        //该计数可视为数据版本，允许该函数接受外部设定更新计数，抛弃之前的更新
		public void ResetUpdateCount(int AUpdateCount)
		{
			// Only forwards the new count to the provider center.
			Context.ProviderCenter.ResetUpdateCount(AUpdateCount);
		}
		#endregion

		#region PreCompile
        /// <summary>
        /// 构造期预编译
        /// </summary>
		public void PreCompile()
		{
            // Compiles in order: model constants, the name hash (which reports duplicate names or
            // aliases), each database's constants and table name hash, every table schema, and
            // finally the master-table relations.
            FConstDefs.Compile();
			BuildDatabaseNameHash(); 
			foreach(TGSPDatabase LDatabase in FDatabases) {
				LDatabase.FConstDefs.Compile();
                LDatabase.Tables.BuildTableNameHash(); 
			}
			foreach (TGSPTable LTable in this) {//编译各个表单
                LTable.TableSchema.PreCompile(false);                        
			}
            BuildMasterTables();                        
                                                                
		}
		#endregion

		#region IgnoreRefreshCalcField

		public bool IgnoreRefreshCalcField
		{
			get
			{
				// Kept in the context; DoSetMode_LoadToRuntime reads it when deciding whether to
				// clear field relations.
				bool LResult = Context.IgnoreRefreshCalcField;
				return LResult;
			}
			set
			{
				Context.IgnoreRefreshCalcField = value;
			}
		}
		#endregion

		#region IgnoreCheckConstraint

		public bool IgnoreCheckConstraint
		{
			get
			{
				// Also read during the load-to-runtime switch to skip table validity checks.
				bool LResult = Context.IgnoreCheckConstraint;
				return LResult;
			}
			set
			{
				Context.IgnoreCheckConstraint = value;
			}
		} 
		#endregion

        #region IGSPModel成员

        IGSPDatabase IGSPModel.this[int AIndex]
        {
            // The explicit interface members from here on only forward to the typed members.
            get { return this[AIndex]; }
        }

        IGSPDatabase IGSPModel.New(string ADatabaseName, string ADatabaseAliasName)
        {
            return New(ADatabaseName, ADatabaseAliasName);
        }

        public void Remove(IGSPDatabase ADatabase)
        {
            // A null database reaches RemoveDatabases, which skips nulls, so nothing happens.
            RemoveDatabases(new List<IGSPDatabase>() { ADatabase });
        }

        public void Remove(TStringDynArray ADatabaseNames)
        {
            // Same rule as the ICollection<string> overload: every name is resolved before
            // anything is removed.
            List<IGSPDatabase> LDatabases = new List<IGSPDatabase>();
            foreach (string LName in ADatabaseNames)
            {
                TGSPDatabase LChildDatabase = FindDatabase(LName);
                if (LChildDatabase == null)
                {
                    BRITETIXException.BRITETIXModelErrorFmt(String.Format("数据库[{0}]不存在", LName), this, 1001);
                }
                LDatabases.Add(LChildDatabase);
            }
            RemoveDatabases(LDatabases);
        }

        public void Merge(IGSPModel ASource)
        {
            // Another implementation of IGSPModel becomes null through "as", and Merge ignores
            // null.
            this.Merge(ASource as TGSPModel);
        }

        public Int32 IndexOf(IGSPDatabase ADatabase)
        {
            // The direct cast raises InvalidCastException for other implementations.
            return IndexOf((TGSPDatabase)ADatabase);
        }

        IGSPDatabase IGSPModel.Find(string ADatabaseName)
        {
            return Find(ADatabaseName);
        }

        IGSPTable IGSPModel.FindTable(string ADatabaseName, string ATableName)
        {
            return FindTable(ADatabaseName, ATableName);
        }

        IGSPTable IGSPModel.TableByName(string ATableName, string ADatabaseName)
        {
            return TableByName(ATableName, ADatabaseName);
        }


        public void AssignData(IGSPModel ASource)
        {
            // The direct cast raises InvalidCastException for another implementation of IGSPModel.
            AssignData((TGSPModel)ASource);
        }

        IGSPModel IGSPModel.Clone(bool ALogCommand, bool ASchemaOnly)
        {
            return Clone(ALogCommand, ASchemaOnly);
        }

        IGSPTable IGSPModel.ExecuteSQL(string ASQLText, bool ASchemaOnly)
        {
            return ExecuteSQL(ASQLText, ASchemaOnly);
        }

        public void Merge(IGSPDatabase ASource)
        {
            Merge(new IGSPDatabase[] { ASource });
        }

        public void CheckModelValidaty(IGSPModel ARefModel,
                IGSPSubModelInfo ASubModelInfo, bool AForceForeignKey)
        {
            // The "as" cast passes null for another implementation of IGSPModel.
            CheckModelValidaty(ARefModel as TGSPModel, ASubModelInfo, AForceForeignKey);
        }

        public IGSPDatabase GetDatabases(int AIndex)
        {
            return this[AIndex];
        }

        IGSPConstDefs IGSPModel.ConstDefs
        {
            get { return this.ConstDefs;}
        }

        IGSPExtPropDefs IGSPModel.ExtPropDefs
        {
            get { return this.ExtPropDefs; }
        }

        IGSPModel IGSPModel.CreateSubModel(String ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValidaty = true)
        {
            return CreateSubModel(ASubModelInfo, ALogCommand, ASchemaOnly, ACheckValidaty);
        }

        IGSPModel IGSPModel.CreateSubModel(IGSPSubModelInfo ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValidaty = true)
        {
            return CreateSubModel(ASubModelInfo, ALogCommand, ASchemaOnly, ACheckValidaty);
        }
        IGSPModel IGSPModel.CreateSubModel(object ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValidaty = true)
        {
            return CreateSubModel(ASubModelInfo,ALogCommand,ASchemaOnly,ACheckValidaty);
        }
        #endregion
	}
}
