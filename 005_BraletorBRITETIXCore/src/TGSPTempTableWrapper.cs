/*
 * Presents a TGSPTempTable that owns a second, inner TGSPTempTable and passes the table properties
 * and operations it overrides on to that inner table, so callers holding the wrapper read and
 * change the inner table's state. The constructor creates the inner table from the same owner,
 * engine and info arguments. After that the wrapper keeps no table state of its own beyond that
 * one reference. Disposal has two paths: an explicit Dispose disposes the inner table at once and
 * suppresses the finalizer, while the finalizer hands the inner table to the engine's dispose
 * queue when one exists. Either path clears the reference, after which the forwarding members
 * dereference null and throw NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.Common.Text;
using System.IO;


namespace Braletor.BRITETIX.Core
{
	public class TGSPTempTableWrapper : TGSPTempTable
	{
		/// <summary>
		/// The single inner table that every forwarding member reads through. The constructor sets
		/// it once and DoDispose resets it to null; that null is how disposal is recorded, and it
		/// is why a second Dispose does nothing.
		/// </summary>
		private TGSPTempTable _obj;
		/// <summary>
		/// Lets code in the same assembly reach the inner table directly. It returns null after
		/// disposal, so callers must check it before use.
		/// </summary>
		internal TGSPTempTable WrappedObj { get { return _obj; } }

		/// <summary>
		/// Builds the inner table from the caller's owner, engine and optional info, and passes
		/// AInfo on even when it is the default null.
		/// </summary>
		public TGSPTempTableWrapper(TGSPTables AOwner, Braletor.GEP.Core.IGEPEngine AGEPEngine, object AInfo = null)
		{
			_obj = new TGSPTempTable(AOwner, AGEPEngine, AInfo);
		}

		/// <summary>
		/// Runs only when Dispose was never called, because Dispose suppresses finalization. It
		/// takes the non-disposing path and swallows any exception, so a failure while queueing or
		/// disposing the inner table cannot escape from the finalizer.
		/// </summary>
		~TGSPTempTableWrapper()
		{
			try
			{
				DoDispose(false);
			}
			catch (System.Exception)
			{
			}
		}

		public override bool InLockObservers
		{
			// Reads and writes the inner table's flag with no copy kept here, so the value seen
			// through the wrapper always matches the inner table.
			get { return _obj.InLockObservers; }
			set { _obj.InLockObservers = value; } 
		}

		public override TGSPRules Rules
		{
			get { return _obj.Rules; }
		}

		public override TGSPRecordProxy RecordProxy
		{
			get
			{
				return _obj.RecordProxy;
			}
			// The setter is internal because an override must keep the base accessor's
			// accessibility. Only code in the assembly can replace the inner table's proxy.
			internal set
			{
				_obj.RecordProxy = value;
			}
		}
	
		/// <summary>
		/// Passes assembly-internal mode changes to the inner table; the wrapper has no mode field
		/// of its own.
		/// </summary>
		internal override void SetFMode(TGSPMode value)
		{
			_obj.SetFMode(value);
		}

		#region IGSPTable 成员

		/// <summary>
		/// Explicit disposal disposes the inner table synchronously, then suppresses finalization
		/// so the finalizer's queued path can never run later for the same wrapper.
		/// </summary>
		public override void Dispose()
		{
			DoDispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes or queues the inner table at most once, because the null check turns repeated
		/// calls into no-ops. With disposing true, the inner table is disposed directly. With
		/// false, as from the finalizer, it goes to the engine's DisposeQueue if that queue exists
		/// and is disposed directly if not. Example: a wrapper dropped without Dispose while the
		/// engine has a queue ends with its inner table queued, not disposed, and _obj null.
		/// </summary>
		private void DoDispose(bool disposing = false)
		{
			if (_obj != null)
			{
				if (disposing)
				{
					_obj.Dispose();
				}
				else if (BRITETIXEngine.Instance().DisposeQueue != null)
				{
					BRITETIXEngine.Instance().DisposeQueue.Queue(_obj);
				}
				else
				{
					_obj.Dispose();
				}
				// Clearing the reference marks the wrapper as disposed. Every forwarding member
				// dereferences _obj, so none of them may be used after this point.
				_obj = null;
			}
		}

		/// <summary>
		/// Uses the inner table's hash, so a wrapper and the table it wraps hash alike, which fits
		/// Equals treating them as equal. It dereferences _obj and so throws after disposal.
		/// </summary>
		public override int GetHashCode()
		{
			return _obj.GetHashCode();
		}

		/// <summary>
		/// Treats a plain TGSPTempTable as equal only when it is this wrapper's own inner table.
		/// The exact-type test excludes subclasses, including other wrappers, and those fall
		/// through to base.Equals. Example: wrapper.Equals(wrapper.WrappedObj) is true, while
		/// wrapper.Equals(otherWrapper) goes to the base comparison.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj.GetType() == typeof(TGSPTempTable))
				return object.ReferenceEquals(obj, _obj);
			return base.Equals(obj);
		}

		public override Dictionary<int, TGSPAffectCondMacros> AffectCondMacroContainer
		{
			get
			{
				return _obj.AffectCondMacroContainer;
			}
		}

		public override string AliasName
		{
			get
			{
				return _obj.AliasName;
			}
			set
			{
				_obj.AliasName = value;
			}
		}

		public override TGSPAppendRecordsOptimalInfo AppendRecordsOptimalInfo
		{
			get
			{
				return _obj.AppendRecordsOptimalInfo;
			}
			set
			{
				_obj.AppendRecordsOptimalInfo = value;
			}
		}

		public override string Catalog
		{
			get
			{
				return _obj.Catalog;
			}
			set
			{
				_obj.Catalog = value;
			}
		}

		public override TGSPMacros ConditionMacros
		{
			get
			{
				return _obj.ConditionMacros;
			}
		}

		public override TGSPContext Context
		{
			get
			{
				return _obj.Context;
			}
			set
			{
				_obj.Context = value;
			}
		}

		public override TGSPCustomMacroHashTable CustomMacros
		{
			get
			{
				return _obj.CustomMacros;
			}
			set
			{
				_obj.CustomMacros = value;
			}
		}

		public override TGSPDatabase Database
		{
			get
			{
				return _obj.Database;
			}
		}

		public override string DisplayName
		{
			get
			{
				return _obj.DisplayName;
			}
			set
			{
				_obj.DisplayName = value;
			}
		}

		public override TGSPProviderHashTable Evaluators
		{
			get
			{
				return _obj.Evaluators;
			}
			set
			{
				_obj.Evaluators = value;
			}
		}

		public override bool EventEnabled
		{
			get
			{
				return _obj.EventEnabled;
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

		public override IGSPFilterRecordEventList FilterRecordEventList
		{
			get
			{
				return _obj.FilterRecordEventList;
			}
		}

		public override string FullAliasName
		{
			get
			{
				return _obj.FullAliasName;
			}
			set
			{
				_obj.FullAliasName = value;
			}
		}

		public override string FullName
		{
			get
			{
				return _obj.FullName;
			}
			set
			{
				_obj.FullName = value;
			}
		}

		public override IGEPEngine GEPEngine
		{
			get
			{
				return _obj.GEPEngine;
			}
		}

		public override bool InDatabase
		{
			get
			{
				return _obj.InDatabase;
			}
			set
			{
				_obj.InDatabase = value;
			}
		}

		public override IGSPIndexFiles IndexFiles
		{
			get
			{
				return _obj.IndexFiles;
			}
		}

		public override TGSPMacros KeyValueMacros
		{
			get
			{
				return _obj.KeyValueMacros;
			}
			set
			{
				_obj.KeyValueMacros = value;
			}
		}

		/// <summary>
		/// Names are stored only on the inner table, so setting one through the wrapper renames the
		/// inner table as well.
		/// </summary>
		public override string Name
		{
			get
			{
				return _obj.Name;
			}
			set
			{
				_obj.Name = value;
			}
		}

		public override string NameSpace
		{
			get
			{
				return _obj.NameSpace;
			}
			set
			{
				_obj.NameSpace = value;
			}
		}

		public override TGSPViewObserverList Observers
		{
			get
			{
				return _obj.Observers;
			}
			set
			{
				_obj.Observers = value;
			}
		}

		public override BRITETIXQueryIDValueEvent OnQueryIDValueEvent
		{
			get
			{
				return _obj.OnQueryIDValueEvent;
			}
			set
			{
				_obj.OnQueryIDValueEvent = value;
			}
		}

		public override TGSPField OwnerField
		{
			get
			{
				return _obj.OwnerField;
			}
			set
			{
				_obj.OwnerField = value;
			}
		}

		/// <summary>
		/// PKNewVal is writable here while PrimaryKeyNewVal below is read-only; both simply return
		/// the inner table's values.
		/// </summary>
		public override int PKNewVal
		{
			get
			{
				return _obj.PKNewVal;
			}
			set
			{
				_obj.PKNewVal = value;
			}
		}

		public override int PrimaryKeyNewVal
		{
			get
			{
				return _obj.PrimaryKeyNewVal;
			}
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

		/// <summary>
		/// Records, RecordCount and the indexer all read through the inner table, so the wrapper
		/// never holds a separate record list of its own.
		/// </summary>
		public override TGSPRecordList Records
		{
			get
			{
				return _obj.Records;
			}
			set
			{
				_obj.Records = value;
			}
		}

		public override TGSPMacros RowRefMacros
		{
			get
			{
				return _obj.RowRefMacros;
			}
			set
			{
				_obj.RowRefMacros = value;
			}
		}

		public override SortDic SortFieldSchemas
		{
			get
			{
				return _obj.SortFieldSchemas;
			}
			set
			{
				_obj.SortFieldSchemas = value;
			}
		}

		public override TGSPTable Table
		{
			get
			{
				return _obj.Table;
			}
		}

		public override TGSPTableKind TableKind
		{
			get
			{
				return _obj.TableKind;
			}
			// An internal setter, as with RecordProxy; the kind is stored on the inner table.
			internal set
			{
				_obj.TableKind = value;
			}
		}

		public override TGSPTables Tables
		{
			get
			{
				return _obj.Tables;
			}
			set
			{
				_obj.Tables = value;
			}
		}

		public override TGSPTableSchema TableSchema
		{
			get
			{
				return _obj.TableSchema;
			}
		}

		public override object Tag
		{
			get
			{
				return _obj.Tag;
			}
			set
			{
				_obj.Tag = value;
			}
		}

		public override TGSPRecord this[int AIndex]
		{
			// The index goes to the inner table unchecked, so range handling is whatever the inner
			// table's indexer does.
			get { return _obj[AIndex]; }
		}

		public override TGSPModel ContextModel
		{
			get
			{
				return _obj.ContextModel;
			}
		}

		public override void ClearData()
		{
			_obj.ClearData();
		}

		public override void DoDesignToLoad(TGSPTable oOriginTable = null)
		{
			_obj.DoDesignToLoad(oOriginTable);
		}

		public override void DoLoadToDesign()
		{
			_obj.DoLoadToDesign();
		}

		public override IGSPModel GetModel()
		{
			return _obj.GetModel();
		}

		public override TGSPModel GetModelObj()
		{
			return _obj.GetModelObj();
		}

		public override void DoLoadToRuntime()
		{
			_obj.DoLoadToRuntime();
		}

		public override void DoRuntimeToLoad()
		{
			_obj.DoRuntimeToLoad();
		}

		public override void DoSetMode(TGSPMode AValue)
		{
			_obj.DoSetMode(AValue);
		}

		public override string FullNameEx()
		{
			return _obj.FullNameEx();
		}

		public override TGSPRecord GetMasterRecordObj(TGSPRefInfo ARefInfo)
		{
			return _obj.GetMasterRecordObj(ARefInfo);
		}

		public override TGSPTable GetRefTable(TGSPRefInfo ARefInfo)
		{
			return _obj.GetRefTable(ARefInfo);
		}

		public override int Index
		{
			get 
			{
				return _obj.Index;
			}
		}

		public override void PreCompile()
		{
			_obj.PreCompile();
		}

		public override TGSPTable QueryTable(string ADatabaseName, string ATableName)
		{
			return _obj.QueryTable(ADatabaseName, ATableName);
		}

		public override void AddEvaluator(object AOwner, TGSPProvider AEvaluator)
		{
			_obj.AddEvaluator(AOwner, AEvaluator);
		}

		public override void AnalyzeConditionMacroOptimization(TDelimiterStrings AResult)
		{
			_obj.AnalyzeConditionMacroOptimization(AResult);
		}

		public override IGSPVarInfo AnalyzeVarCode(string AVarCode)
		{
			return _obj.AnalyzeVarCode(AVarCode);
		}

		public override void Append(ICollection<IGSPRecord> ARecords)
		{
			_obj.Append(ARecords);
		}

		public override int Append(IGSPRecord ARecord)
		{
			// Returns the inner table's result for the appended record unchanged.
			return _obj.Append(ARecord);
		}

		public override void AppendFrom(ICollection<IGSPRecord> ASource)
		{
			_obj.AppendFrom(ASource);
		}

		public override void AppendFrom(IGSPTable ASource)
		{
			_obj.AppendFrom(ASource);
		}

		public override void AssignData(TGSPTable ASource)
		{
			_obj.AssignData(ASource);
		}

		public override void AttachObserver(IGSPViewObserver AObserver)
		{
			_obj.AttachObserver(AObserver);
		}

		public override void AttachRecordValueFieldsToTableMacro(IGSPRecord ARecord, object AMacro, ref bool AStopVisit)
		{
			// AStopVisit is passed by ref, so a stop request set by the inner table reaches the
			// caller's flag directly.
			_obj.AttachRecordValueFieldsToTableMacro(ARecord, AMacro, ref AStopVisit);
		}

		/// <summary>
		/// BeginPauseEvents, EndPauseEvents and InPauseEvents all act on the inner table, so a
		/// pause started through the wrapper is also seen through WrappedObj.
		/// </summary>
		public override void BeginPauseEvents()
		{
			_obj.BeginPauseEvents();
		}

		public override void BuildDynamicViewFilterTriggers()
		{
			_obj.BuildDynamicViewFilterTriggers();
		}

		public override void BuildParsers()
		{
			_obj.BuildParsers();
		}

		public override void BuildRefByCalcFields()
		{
			_obj.BuildRefByCalcFields();
		}

		public override void CheckReadonly()
		{
			_obj.CheckReadonly();
		}

		public override bool CheckRefTable(TGSPTable ATable)
		{
			return _obj.CheckRefTable(ATable);
		}

		public override void CheckValidaty()
		{
			_obj.CheckValidaty();
		}

		public override void Clear()
		{
			_obj.Clear();
		}

		public override void ClearMacros(bool AClearNestedTableMacros)
		{
			_obj.ClearMacros(AClearNestedTableMacros);
		}

		public override void ClearParsers()
		{
			_obj.ClearParsers();
		}

		public override bool CommandEnable()
		{
			return _obj.CommandEnable();
		}

		public override TGSPRecord CreateRecord()
		{
			return _obj.CreateRecord();
		}

		/// <summary>
		/// The default arguments are restated here because C# takes defaults from the static type
		/// at the call site. A call through the wrapper with no arguments passes an empty filter
		/// and no callback.
		/// </summary>
		public override TGSPRecordList CreateRecordList(string AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			return _obj.CreateRecordList(AFilter, AOnFilterRecord);
		}

		public override TGSPRecordList CreateRecordObjectList(string AFilter, bool AOwnerRecords, bool ASortOnRecNo)
		{
			return _obj.CreateRecordObjectList(AFilter, AOwnerRecords, ASortOnRecNo);
		}

		public override TGSPRecordList CreateRecordObjectList(TGSPConditionParser AParser, bool AOwnerRecords, bool ASortOnRecNo)
		{
			return _obj.CreateRecordObjectList(AParser, AOwnerRecords, ASortOnRecNo);
		}

		public override IGSPRecordParser CreateRecordParser(string AExpr)
		{
			return _obj.CreateRecordParser(AExpr);
		}

		public override IGSPRecordProxy CreateRecordProxy()
		{
			return _obj.CreateRecordProxy();
		}

		public override IGSPView CreateStaticView(string AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			return _obj.CreateStaticView(AFilter, AOnFilterRecord);
		}

		public override IGSPView CreateView(string AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			return _obj.CreateView(AFilter, AOnFilterRecord);
		}

		public override void Delete(int AIndex)
		{
			_obj.Delete(AIndex);
		}

		public override void DetachObserver(IGSPViewObserver AObserver)
		{
			_obj.DetachObserver(AObserver);
		}

		public override void DoAfterDeleteRecord(TGSPRecord ARecord)
		{
			_obj.DoAfterDeleteRecord(ARecord);
		}

		public override void DoAfterInsertRecord(TGSPRecord ARecord)
		{
			_obj.DoAfterInsertRecord(ARecord);
		}

		public override void DoAfterUpdateField(TGSPField AField, bool AIsExpression)
		{
			_obj.DoAfterUpdateField(AField, AIsExpression);
		}

		public override bool DoBeforeDeleteRecord(TGSPRecord ARecord)
		{
			// The Before hooks return the inner table's bool unchanged, so the caller sees exactly
			// what the inner table decides about the pending delete, insert or update.
			return _obj.DoBeforeDeleteRecord(ARecord);
		}

		public override bool DoBeforeInsertRecord(int AIndex, TGSPRecord ARecord)
		{
			return _obj.DoBeforeInsertRecord(AIndex, ARecord);
		}

		public override bool DoBeforeUpdateField(TGSPField AField, object ANewValue, bool AIsExpression)
		{
			return _obj.DoBeforeUpdateField(AField, ANewValue, AIsExpression);
		}

		public override void EndPauseEvents()
		{
			_obj.EndPauseEvents();
		}

		public override IGEPData EvalExpr(string AExpr)
		{
			return _obj.EvalExpr(AExpr);
		}

		public override void Evaluate(TGSPParser AParser, TGSPRefProviders ARefProviders)
		{
			_obj.Evaluate(AParser, ARefProviders);
		}

		public override TGSPTable ExecuteSQL(string ASQLText, bool ASchemaOnly = false)
		{
			return _obj.ExecuteSQL(ASQLText, ASchemaOnly);
		}

		public override int FetchPKNewVal()
		{
			return _obj.FetchPKNewVal();
		}

		public override void Fill(Stream AStream)
		{
			_obj.Fill(AStream);
		}

		public override TGSPRecord FindByID(int AID)
		{
			return _obj.FindByID(AID);
		}

		public override TGSPRecord FindRecord(int AID)
		{
			return _obj.FindRecord(AID);
		}

		public override int GetCountWithCalcFieldHandledFlag()
		{
			return _obj.GetCountWithCalcFieldHandledFlag();
		}

		/// <summary>
		/// This is one of three GetMasterRecordObj overloads; it takes the interface IGSPRefInfo
		/// and returns IGSPRecord, and like the others it is resolved on the inner table.
		/// </summary>
		public override IGSPRecord GetMasterRecordObj(IGSPRefInfo oVarInfo)
		{
			return _obj.GetMasterRecordObj(oVarInfo);
		}

		public override TGSPRecord GetMasterRecordObj(TGSPRefInfo ARefInfo, TGSPRecord ARecord, int AFromIndex)
		{
			return _obj.GetMasterRecordObj(ARefInfo, ARecord, AFromIndex);
		}

		public override IGSPRecord GetRecords(int AIndex)
		{
			return _obj.GetRecords(AIndex);
		}

		public override string[] GetRefTableNames()
		{
			return _obj.GetRefTableNames();
		}

		public override TGSPTable GetTableFromSchema(TGSPTableSchema ATableSchema)
		{
			return _obj.GetTableFromSchema(ATableSchema);
		}

		public override void GetVerticeList(TGSPProviderVerticeObjectList AVerticeList)
		{
			_obj.GetVerticeList(AVerticeList);
		}

		public override int IndexOf(IGSPRecord ARecord)
		{
			return _obj.IndexOf(ARecord);
		}

		public override bool InPauseEvents()
		{
			return _obj.InPauseEvents();
		}

		public override int Insert(int AIndex, IGSPRecord ARecord)
		{
			return _obj.Insert(AIndex, ARecord);
		}

		public override bool IsAlone()
		{
			return _obj.IsAlone();
		}

		public override bool IsSelfDatabase(string ADatabaseName)
		{
			return _obj.IsSelfDatabase(ADatabaseName);
		}

		public override bool IsSelfName(string AName)
		{
			return _obj.IsSelfName(AName);
		}

		public override bool IsValidDatabaseName(string ADatabaseName)
		{
			return _obj.IsValidDatabaseName(ADatabaseName);
		}

		public override bool KeyValueMacroCodeUsed(string ACode)
		{
			return _obj.KeyValueMacroCodeUsed(ACode);
		}

		public override void LoadFromStream(Stream AStream, bool ASimpleDataIntf)
		{
			_obj.LoadFromStream(AStream, ASimpleDataIntf);
		}

		public override TGSPRecord Locate(string AKeyFields, object AKeyValues)
		{
			return _obj.Locate(AKeyFields, AKeyValues);
		}

		public override TGSPRecord LocateEx(string ACondition, int AFromIndex)
		{
			return _obj.LocateEx(ACondition, AFromIndex);
		}

		public override bool LogCommand()
		{
			return _obj.LogCommand();
		}

		public override object Lookup(string AKeyFields, object AKeyValues, string AResultFields)
		{
			return _obj.Lookup(AKeyFields, AKeyValues, AResultFields);
		}

		public override object LookupEx(string ACondition, string AResultFields, int AFromIndex)
		{
			return _obj.LookupEx(ACondition, AResultFields, AFromIndex);
		}

		public override TGSPMode Mode
		{
			get
			{
				return _obj.Mode;
			}
			set
			{
				_obj.Mode = value;
			}
		}

		public override TGSPModel Model
		{
			get
			{
				return _obj.Model;
			}
			set
			{
				_obj.Model = value;
			}
		}

		public override void Move(int AFromIndex, int AToIndex)
		{
			_obj.Move(AFromIndex, AToIndex);
		}

		public override TGSPRecord NewRecord()
		{
			return _obj.NewRecord();
		}

		public override TGSPRecord NewRecord(string AFieldNames, object AFieldValues)
		{
			return _obj.NewRecord(AFieldNames, AFieldValues);
		}

		public override void NotifyObserversRebuild()
		{
			_obj.NotifyObserversRebuild();
		}

		public override bool ObserverExist(IGSPViewObserver AObserver)
		{
			return _obj.ObserverExist(AObserver);
		}

		public override void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
		{
			_obj.OnQueryVarValue(ANode, AInfo);
		}

		public override void OptimalForEachRecord(TGSPConditionParser AParser, TGSPRefProviders ARefProviders, MatchRecord ABeforeMatchRecordProc, MatchRecord AAfterMatchRecordProc, object AInfo, out bool AOrderByRecNo, out int ATravelCount)
		{
			// The inner table fills both out parameters and they pass straight back, so the caller
			// gets its ordering flag and traversal count.
			_obj.OptimalForEachRecord(AParser, ARefProviders, ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo, out AOrderByRecNo, out ATravelCount);
		}

		/// <summary>
		/// Write-only, with no getter to forward, so the handler can be set through the wrapper but
		/// not read back from it.
		/// </summary>
		public override IGSPQueryIDValueEvent OnQueryIDValue
		{
			set
			{
				_obj.OnQueryIDValue = value;
			}
		}

		public override void Pack()
		{
			_obj.Pack();
		}

		public override IGSPIndexFile PrimaryIndexFile
		{
			get
			{
				return _obj.PrimaryIndexFile;
			}
		}

		public override TGSPDatabase QueryDatabase(string ADatabaseName)
		{
			return _obj.QueryDatabase(ADatabaseName);
		}

		public override TGSPTable QueryTable(string ATableName)
		{
			return _obj.QueryTable(ATableName);
		}

		public override TGSPTableSchema QueryTableSchema(string ADatabaseName, string ATableName)
		{
			return _obj.QueryTableSchema(ADatabaseName, ATableName);
		}

		public override void Refresh()
		{
			_obj.Refresh();
		}

		public override void RegisterConditionMacro(TGSPMacro AMacro)
		{
			_obj.RegisterConditionMacro(AMacro);
		}

		public override void Remove(IGSPRecord ARecord)
		{
			_obj.Remove(ARecord);
		}

		public override IGSPExprEvaluator RegisterExpr(string AExpr)
		{
			return _obj.RegisterExpr(AExpr);
		}

		public override void RemoveEvaluator(object AOwner, TGSPProvider AEvaluator)
		{
			_obj.RemoveEvaluator(AOwner, AEvaluator);
		}

		public override void Revert(ICollection<int> AIDs)
		{
			_obj.Revert(AIDs);
		}

		public override void SaveToStream(Stream AStream, bool ASaveCalcValue)
		{
			_obj.SaveToStream(AStream, ASaveCalcValue);
		}

		public override TCompareResult SearchCompare(IGSPRecord ARecord, object AKeyValues)
		{
			return _obj.SearchCompare(ARecord, AKeyValues);
		}

		/// <summary>
		/// This overload reports a match as the bool and gives the position through AIndex, while
		/// the int overload below returns only a position. Both pass the seek option on unchanged.
		/// </summary>
		public override bool Seek(object AKeyValues, out int AIndex, TGSPSeekOption ASeekOption)
		{
			return _obj.Seek(AKeyValues, out AIndex, ASeekOption);
		}

		public override int Seek(object AKeyValues, TGSPSeekOption ASeekOption)
		{
			return _obj.Seek(AKeyValues, ASeekOption);
		}

		public override void SetMasterRecord()
		{
			_obj.SetMasterRecord();
		}

		public override void Sort(IComparer<IGSPRecord> ACompareFunc)
		{
			_obj.Sort(ACompareFunc);
		}

		public override void Sort(string AFieldNames)
		{
			_obj.Sort(AFieldNames);
		}

		public override int TotalFieldCount()
		{
			return _obj.TotalFieldCount();
		}

		public override void UnRegisterMacro(TGSPCustomProvider AMacro)
		{
			_obj.UnRegisterMacro(AMacro);
		}

		public override TGSPVariableRegister VariableRegister()
		{
			return _obj.VariableRegister();
		}

		public override string Version
		{
			// Returns the inner table's version unchanged; the wrapper adds nothing to it.
			get
			{
				return _obj.Version;
			}
		}

		#endregion

	}
}
