/*
 * Declares the contracts for an in-memory data model and the engine that builds it. A model holds
 * databases, and databases lead to tables, records and fields. Field schemas describe each field's
 * type, constraints and lookup settings. Event containers group "before" and "after" handler lists
 * by level, from model and database down to record and field. XML reader and writer interfaces and
 * stream persistence move models in and out. Many list interfaces share one shape: Add, Clear,
 * Delete, Exchange, IndexOf, Insert, Move, Remove, Count and a read-only indexer. The model
 * exposes several Begin/End method pairs, each with an In... query, for transactions, updates,
 * paused events and locked observers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.Graph;
using System.Collections;
using System.Security.Cryptography;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Groups six handler lists for databases: a before and an after list for each of insert,
	/// delete and move. The properties have no setters, so callers attach handlers to the returned
	/// lists and cannot swap the lists out.
	/// </summary>
	public interface IGSPDatabaseEventContainer
	{
		IGSPBeforeInsertDatabaseEventList BeforeInsertEventList
		{
			get;
		}

		IGSPAfterInsertDatabaseEventList AfterInsertEventList
		{
			get;
		}

		IGSPBeforeDeleteDatabaseEventList BeforeDeleteEventList
		{
			get;
		}

		IGSPAfterDeleteDatabaseEventList AfterDeleteEventList
		{
			get;
		}

		IGSPBeforeMoveDatabaseEventList BeforeMoveEventList
		{
			get;
		}

		IGSPAfterMoveDatabaseEventList AfterMoveEventList
		{
			get;
		}
	}

	
	/// <summary>
	/// Ordered collection of databases addressed by position. The indexer is read-only, so
	/// positions change only through Insert, Delete, Exchange, Move or Remove.
	/// </summary>
	public interface IGSPDatabaseList
	{
		int Add(IGSPDatabase AItem);

		void Clear();

		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(IGSPDatabase AItem);

		void Insert(int AIndex, IGSPDatabase AItem);

		void Move(int AFromIndex, int AToIndex);

		void Remove(IGSPDatabase AItem);

		int Count
		{
			get;
		}

		IGSPDatabase this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// Diagnostic view exposing counters and a lookup from a provider to its TGSPCustomVertice in
	/// the graph namespace.
	/// </summary>
	public interface IGSPDebugInfo
	{
		int FieldObjectCount();

		TGSPCustomVertice FindVertice(IGSPProvider AProvider);

		TGSPOpenTickCountInfos GetOpenTickCountInfos();

		int RefreshProviderCount
		{
			get;
		}

		int GetCountWithCalcFieldHandledFlag();
	}

	
	/// <summary>
	/// Extends the attach/detach/exist contract with read access by position and a description
	/// string for each position.
	/// </summary>
	public interface IGSPDelegateEventList<T> : IGSPEventList<T>
	{
		int Count
		{
			get;
		}

		string GetDescription(int AIndex);

		T this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// A delete command is also persistent, so it can be written to and read back from a stream; it
	/// holds an indexed sequence of IGSPRecordCommandInfoEx entries.
	/// </summary>
	public interface IGSPDeleteRecordCommand : IGSPCommand, IGSPPersistent
	{
		int Count
		{
			get;
		}

		IGSPRecordCommandInfoEx this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// Factory for models, temporary tables, helper lists and XML readers and writers.
	/// </summary>
	public interface IGSPEngine
	{
		/// <summary>
		/// By default commands are not logged and AGEPEngine is null.
		/// </summary>
		IGSPModel CreateModel(bool ALogCommand = false, IGEPEngine AGEPEngine = null);

		/// <summary>
		/// Every parameter is optional: an empty table name, no owning model and no engine.
		/// </summary>
		IGSPTable CreateTempTable(string ATableName = "", IGSPModel AModel = null, IGEPEngine AGEPEngine = null);

		IGEPEngine CreateGEPEngine();

		IGEPEngine DefaultGEPEngine
		{
			get;
		}

		string Version
		{
			get;
		}

		IGSPRecordList CreateRecordList();

		IGSPTableSchemaList CreateTableSchemaList();

		IGSPApplyUpdateCommands CreateApplyUpdateCommands();

		IGSPIntegerList CreateIntegerList();

		IGSPStringList CreateStringList();

		IGSPSubModelInfo CreateSubModelInfo();

		/// <summary>
		/// ASimpleDataIntf defaults to false; the same flag appears on
		/// IGSPModelPersistent.LoadFromStream.
		/// </summary>
		IGSPModelXMLReader CreateModelXMLReader(bool ASimpleDataIntf = false);

		IGSPModelXMLWriter CreateModelXMLWriter();

		IGSPTableXMLReader CreateTableXMLReader();

		IGSPTableXMLWriter CreateTableXMLWriter();

		/// <summary>
		/// DisposeQueue is the only settable member of the engine.
		/// </summary>
		IDisposeQueue DisposeQueue
		{
			get;
			set;
		}
	}

	
	/// <summary>
	/// EnumNames is settable as a single string, while EnumCaptions is a read-only array;
	/// GetEnumValues maps a caption back to an int.
	/// </summary>
	public interface IGSPEnumFieldSchema : IGSPFieldSchema
	{
		string EnumNames
		{
			get;
			set;
		}

		TStringDynArray EnumCaptions
		{
			get;
		}

		int GetEnumValues(string ACaption);
	}

	
	/// <summary>
	/// Handler interface for value refreshes. IGSPExprEvaluator accepts either this interface or a
	/// BRITETIXEvaluatorRefreshValueEvent delegate.
	/// </summary>
	public interface IGSPEvaluatorRefreshValueEvent
	{
		void OnEvaluatorRefreshValue(IGSPExprEvaluator AEvaluator);
	}

	
	/// <summary>
	/// Detach and Exist take only the handler, so the handler itself identifies the entry; the
	/// description and the undo/redo flag are supplied only at Attach.
	/// </summary>
	public interface IGSPEventList<T>
	{
		void Attach(T AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

		void Detach(T AEvent);

		bool Exist(T AEvent);
	}

	
	/// <summary>
	/// Evaluators are IDisposable, so whoever creates one should dispose it when finished.
	/// </summary>
	public interface IGSPExprEvaluator : IDisposable
	{
		TGSPDataType DataType
		{
			get;
		}

		IGEPData Result
		{
			get;
		}

		/// <summary>
		/// Each AttathRefreshValueEvent overload has a DetathRefreshValueEvent counterpart that
		/// takes the same handler type, so a handler must be detached through the overload that
		/// matches how it was attached.
		/// </summary>
		void AttathRefreshValueEvent(BRITETIXEvaluatorRefreshValueEvent AOnRefreshValue, bool AIgnoreInUndoRedo = false);

		void DetathRefreshValueEvent(BRITETIXEvaluatorRefreshValueEvent AOnRefreshValue);

		void AttathRefreshValueEvent(IGSPEvaluatorRefreshValueEvent AOnRefreshValue, bool AIgnoreInUndoRedo = false);

		void DetathRefreshValueEvent(IGSPEvaluatorRefreshValueEvent AOnRefreshValue);
	}

	
	public interface IGSPExprFieldDataRec
	{
		string Expr
		{
			get;
			set;
		}
	}

	
	/// <summary>
	/// A single extension property, keyed by Code and carrying a Value, with an AsString form and a
	/// free Tag.
	/// </summary>
	public interface IGSPExtPropDef
	{
		string Code
		{
			get;
			set;
		}

		string Value
		{
			get;
			set;
		}

		string AsString
		{
			get;
			set;
		}

		object Tag
		{
			get;
			set;
		}
	}

	
	/// <summary>
	/// Extension properties can be reached by position or by code, through both the indexers and
	/// Find/IndexOf. Add and Insert create the new definition and return it rather than accepting
	/// one.
	/// </summary>
	public interface IGSPExtPropDefs
	{
		int Count
		{
			get;
		}

		IGSPExtPropDef Add();

		IGSPExtPropDef Insert(int AIndex);

		void Delete(int AIndex);

		void Remove(string ACode);

		void Move(int AFromIndex, int AToIndex);

		void Clear();

		IGSPExtPropDef this[int AIndex]
		{
			get;
		}

		IGSPExtPropDef this[string ACode]
		{
			get;
		}

		string AsString
		{
			get;
			set;
		}

		object Tag
		{
			get;
			set;
		}

		IGSPExtPropDef Find(string ACode);

		int IndexOf(string ACode);
	}

	
	/// <summary>
	/// One field value within a record, viewed through many typed accessors over the same value.
	/// Compare and Assign each accept another field, an IGEPData value or a plain object.
	/// </summary>
	public interface IGSPField
	{
		IGSPRecord Owner
		{
			get;
		}

		IGSPRecord Record
		{
			get;
		}

		IGSPFieldSchema FieldSchema
		{
			get;
		}

		string FieldName
		{
			get;
		}

		string AliasName
		{
			get;
		}

		TGSPFieldKind FieldKind
		{
			get;
		}

		TGSPDataType DataType
		{
			get;
		}

		TGSPBaseDataType BaseDataType
		{
			get;
		}

		bool Readonly
		{
			get;
		}

		int Index
		{
			get;
		}

		IGSPRecord MasterRecord
		{
			get;
		}

		/// <summary>
		/// A method form of setting AsVariant, alongside the read/write property below.
		/// </summary>
		void SetAsVariant(object obj);

		string AsString
		{
			get;
			set;
		}

		byte[] AsBlob
		{
			get;
			set;
		}

		int AsInteger
		{
			get;
			set;
		}

		long AsInt64
		{
			get;
			set;
		}

		double AsFloat
		{
			get;
			set;
		}

		DateTime AsDateTime
		{
			get;
			set;
		}

		bool AsBoolean
		{
			get;
			set;
		}

		/// <summary>
		/// AsTable has no setter, unlike the scalar accessors, so a nested table is reached through
		/// it but cannot be replaced through it.
		/// </summary>
		IGSPTable AsTable
		{
			get;
		}

		object AsVariant
		{
			get;
			set;
		}

		string AsWideString
		{
			get;
			set;
		}

		object DefaultValue
		{
			get;
		}

		object Value
		{
			get;
			set;
		}

		string Expression
		{
			get;
			set;
		}

		bool DataIsNull
		{
			get;
			set;
		}

		bool IsNull
		{
			get;
			set;
		}

		bool IsInvalid
		{
			get;
			set;
		}

		/// <summary>
		/// IgnoreConstraint is read-only here, while IsInvalid and ExtStatus can be set.
		/// </summary>
		bool IgnoreConstraint
		{
			get;
		}

		bool ExtStatus
		{
			get;
			set;
		}

		TGSPCompareResult Compare(IGSPField AField);

		TGSPCompareResult Compare(IGEPData AData);

		TGSPCompareResult Compare(object AValue);

		IGSPPickItemList PickList
		{
			get;
		}

		void ReBuildValue();

		void Assign(IGSPField AField);

		void Assign(IGEPData AData);

		void Assign(object AValue);
	}

	
	/// <summary>
	/// Field-level handler lists, run before and after a field update.
	/// </summary>
	public interface IGSPFieldEventContainer
	{
		IGSPBeforeUpdateFieldEventList BeforeUpdateEventList
		{
			get;
		}

		IGSPAfterUpdateFieldEventList AfterUpdateEventList
		{
			get;
		}
	}

	
	public interface IGSPFieldKindList
	{
		int Add(TGSPFieldKind AItem);

		void Clear();

		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(TGSPFieldKind AItem);

		void Insert(int AIndex, TGSPFieldKind AItem);

		void Move(int AFromIndex, int AToIndex);

		void Remove(TGSPFieldKind AItem);

		int Count
		{
			get;
		}

		TGSPFieldKind this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// The same ordered-list shape as IGSPDatabaseList, holding fields.
	/// </summary>
	public interface IGSPFieldList
	{
		int Add(IGSPField AItem);

		void Clear();

		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(IGSPField AItem);

		void Insert(int AIndex, IGSPField AItem);

		void Move(int AFromIndex, int AToIndex);

		void Remove(IGSPField AItem);

		int Count
		{
			get;
		}

		IGSPField this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// Describes one field of a table schema. Required, IsUnique and Constraint are each paired
	/// with their own error-message string, and the Lookup* properties together configure lookups.
	/// </summary>
	public interface IGSPFieldSchema
	{
		IGSPTableSchema TableSchema
		{
			get;
		}

		int Index
		{
			get;
		}

		string FieldName
		{
			get;
			set;
		}

		string AliasName
		{
			get;
			set;
		}

		string DisplayName
		{
			get;
			set;
		}

		/// <summary>
		/// FieldKind has no setter here; a field's kind is changed with
		/// IGSPFieldSchemas.ChangeFieldKind on the containing collection.
		/// </summary>
		TGSPFieldKind FieldKind
		{
			get;
		}

		string Hint
		{
			get;
			set;
		}

		string Remark
		{
			get;
			set;
		}

		string ExtData
		{
			get;
			set;
		}

		IGSPExtPropDefs ExtPropDefs
		{
			get;
		}

		TGSPDataType DataType
		{
			get;
			set;
		}

		TGSPBaseDataType BaseDataType
		{
			get;
		}

		bool IsUniCode
		{
			get;
			set;
		}

		int StrLength
		{
			get;
			set;
		}

		bool TrimSpace
		{
			get;
			set;
		}

		bool CaseSensitive
		{
			get;
			set;
		}

		/// <summary>
		/// Precision is a byte, so it ranges from 0 to 255.
		/// </summary>
		byte Precision
		{
			get;
			set;
		}

		bool IgnoreZero
		{
			get;
			set;
		}

		bool Required
		{
			get;
			set;
		}

		string RequiredErrMsg
		{
			get;
			set;
		}

		bool IsUnique
		{
			get;
			set;
		}

		string IsUniqueErrMsg
		{
			get;
			set;
		}

		string Constraint
		{
			get;
			set;
		}

		string ConstraintErrMsg
		{
			get;
			set;
		}

		bool ApplyUpdateEnabled
		{
			get;
			set;
		}

		bool IsKeyValueMacroCode
		{
			get;
		}

		bool IsIndexField
		{
			get;
			set;
		}

		TGSPLookupKind LookupKind
		{
			get;
			set;
		}

		string LookupList
		{
			get;
			set;
		}

		string LookupSQL
		{
			get;
			set;
		}

		string LookupTableName
		{
			get;
			set;
		}

		string LookupDescription
		{
			get;
			set;
		}

		string LookupResult
		{
			get;
			set;
		}

		string LookupCondition
		{
			get;
			set;
		}

		string LookupNullStr
		{
			get;
			set;
		}

		string ReadonlyExpr
		{
			get;
			set;
		}

		string DefaultExpr
		{
			get;
			set;
		}

		IGSPFieldEventContainer FieldEventContainer
		{
			get;
		}

		/// <summary>
		/// Holds a BRITETIXQueryDecimalEvent delegate; IGSPQueryDecimalEvent declares an
		/// interface-style handler for the same purpose.
		/// </summary>
		BRITETIXQueryDecimalEvent OnQueryDecimal
		{
			get;
			set;
		}

		object Tag
		{
			get;
			set;
		}

		bool IsLookupField();

		void Assign(IGSPFieldSchema ASource);

		/// <summary>
		/// Rename is a separate method from the FieldName setter.
		/// </summary>
		void Rename(string ANewFieldName);
	}

	
	/// <summary>
	/// Add and Insert take the field kind and return the newly created schema. Delete removes by
	/// position, Remove removes by field name.
	/// </summary>
	public interface IGSPFieldSchemas
	{
		int Count
		{
			get;
		}

		IGSPFieldSchema Add(TGSPFieldKind AFieldKind);

		IGSPFieldSchema Insert(int AIndex, TGSPFieldKind AFieldKind);

		void Delete(int AIndex);

		void Remove(string AFieldName);

		void Clear();

		void Move(int AFromIndex, int AToIndex);

		IGSPFieldSchema this[int AIndex]
		{
			get;
		}

		object Tag
		{
			get;
			set;
		}

		int IndexOf(string AFieldName);

		IGSPFieldSchema Find(string AFieldName);

		void ChangeFieldKind(int AIndex, TGSPFieldKind ANewFieldKind);
	}

	
	/// <summary>
	/// Accept is passed by ref, so a handler can set it to false to reject the record.
	/// </summary>
	public interface IGSPFilterRecordEvent
	{
		void OnFilterRecord(IGSPRecord ARecord, ref bool Accept);
	}

	
	/// <summary>
	/// MasterTableName is the settable name, while MasterTableSchema is read-only and returns the
	/// schema object.
	/// </summary>
	public interface IGSPForeignKeyFieldSchema : IGSPFieldSchema
	{
		string MasterTableName
		{
			get;
			set;
		}

		bool Aggregate
		{
			get;
			set;
		}

		TGSPMasterDetailRelationship Relationship
		{
			get;
			set;
		}

		IGSPTableSchema MasterTableSchema
		{
			get;
		}
	}

	
	public interface IGSPForeignKeyFieldSchemaList
	{
		int Add(IGSPForeignKeyFieldSchema AItem);

		void Clear();

		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(IGSPForeignKeyFieldSchema AItem);

		void Insert(int AIndex, IGSPForeignKeyFieldSchema AItem);

		void Move(int AFromIndex, int AToIndex);

		void Remove(IGSPForeignKeyFieldSchema AItem);

		int Count
		{
			get;
		}

		IGSPForeignKeyFieldSchema this[int AIndex]
		{
			get;
		}
	}

	
	public interface IGSPFunction
	{
		bool OptimizeParamDataType
		{
			get;
		}

		bool SafeInDynamicExpr
		{
			get;
		}
	}

	
	/// <summary>
	/// Find returns a single record for a key, while GetRecords returns a List that can hold
	/// several records for the same key. Iterator is a property, whereas NewIterator creates a
	/// separate iterator.
	/// </summary>
	public interface IGSPIndexFile
	{
		string IndexName
		{
			get;
		}

		int FieldIndex
		{
			get;
		}

		IGSPIndexFileIterator Iterator
		{
			get;
		}

		object Tag
		{
			get;
			set;
		}

		List<IGSPRecord> GetRecords(object AKeyValue);

		IGSPIndexFileIterator NewIterator();

		IGSPRecord Find(object AKeyValue);
	}

	
	/// <summary>
	/// Current can be set as well as read. Seek defaults to TGSPSeekFlag.sfEqual and reports
	/// through its bool result whether a record was found.
	/// </summary>
	public interface IGSPIndexFileIterator
	{
		IGSPRecord Current
		{
			get;
			set;
		}

		void First();

		void Last();

		void Next();

		void Prior();

		bool Seek(object AKeyValue, TGSPSeekFlag ASeekFlag = TGSPSeekFlag.sfEqual);
	}

	
	/// <summary>
	/// Find is overloaded by index name and by field index. The field-index form returns the
	/// concrete TGSPIndexFile type instead of the interface.
	/// </summary>
	public interface IGSPIndexFiles
	{
		int Count
		{
			get;
		}

		IGSPIndexFile this[int AIndex]
		{
			get;
		}

		object Tag
		{
			get;
			set;
		}

		int IndexOf(string AIndexName);

		IGSPIndexFile Find(string AIndexName);

		TGSPIndexFile Find(int AFieldIndex);
	}

	/// <summary>
	/// Internal, so it is visible only inside this assembly.
	/// </summary>
	internal interface IGSPInitialization
	{
		void Initialization();
	}

	
	public interface IGSPInsertRecordCommand : IGSPCommand, IGSPPersistent
	{
		int Count
		{
			get;
		}

		IGSPRecordCommandInfoEx this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// Add, Remove, Contains, Clear, Count and CopyTo come from ICollection&lt;int&gt;. Because
	/// items are ints, Delete(AIndex) removes by position, whereas the inherited Remove removes by
	/// value; for the list [5, 0], Delete(0) leaves [0] but Remove(0) leaves [5].
	/// </summary>
	public interface IGSPIntegerList : ICollection<int>, IEnumerable<int>, System.Collections.IEnumerable
	{
		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(int AItem);

		void Insert(int AIndex, int AItem);

		void Move(int AFromIndex, int AToIndex);

		void AddRange(IEnumerable<int> ACollection);

		int this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// The three field names can be set, but the matching indexes are read-only. Compile and
	/// ClearCompileData manage the compiled state.
	/// </summary>
	public interface IGSPKeyValueMacroDef
	{
		int ValueFieldIndex
		{
			get;
		}

		int CodeFieldIndex
		{
			get;
		}

		string CodeFieldName
		{
			get;
			set;
		}

		string DescriptionFieldName
		{
			get;
			set;
		}

		string ValueFieldName
		{
			get;
			set;
		}

		object Tag
		{
			get;
			set;
		}

		void ClearCompileData();

		void Compile();
	}

	
	/// <summary>
	/// Root of the data model. Databases are reached through the indexer, GetDatabases and
	/// DatabaseCount, and handlers through five event containers, one per level from model to
	/// field.
	/// </summary>
	public interface IGSPModel
	{
		IGEPEngine GEPEngine
		{
			get;
		}

		int DatabaseCount
		{
			get;
		}

		IGSPDatabase this[int AIndex]
		{
			get;
		}

		IGSPConstDefs ConstDefs
		{
			get;
		}

		TGSPMode Mode
		{
			get;
			set;
		}

		TGSPDoCommandMode DoCommandMode
		{
			get;
		}

		bool Readonly
		{
			get;
			set;
		}

		string Name
		{
			get;
			set;
		}

		string AliasName
		{
			get;
			set;
		}

		string DisplayName
		{
			get;
			set;
		}

		string BizVersion
		{
			get;
			set;
		}

		string ExtData
		{
			get;
			set;
		}

		IGSPExtPropDefs ExtPropDefs
		{
			get;
		}

		string Remark
		{
			get;
			set;
		}

		IGSPModelEventContainer ModelEventContainer
		{
			get;
		}

		IGSPDatabaseEventContainer DatabaseEventContainer
		{
			get;
		}

		IGSPTableEventContainer TableEventContainer
		{
			get;
		}

		IGSPRecordEventContainer RecordEventContainer
		{
			get;
		}

		IGSPFieldEventContainer FieldEventContainer
		{
			get;
		}

		string RequiredTriggerDLLFiles
		{
			get;
			set;
		}

		object Tag
		{
			get;
			set;
		}

		string Version
		{
			get;
		}

		bool DelayBuildParser
		{
			get;
			set;
		}

		/// <summary>
		/// Both names default to empty strings.
		/// </summary>
		IGSPDatabase New(string ADatabaseName = "", string ADatabaseAliasName = "");

		void Add(IGSPDatabase ADatabase);

		void Add(ICollection<IGSPDatabase> ADatabases);

		void Delete(int AIndex);

		void Remove(string ADatabaseName);

		void Remove(IGSPDatabase ADatabase);

		void Remove(ICollection<string> ADatabaseNames);

		void Remove(ICollection<IGSPDatabase> ADatabases);

		void Clear();

		void Move(int AFromIndex, int AToIndex);

		void Merge(IGSPModel ASource);

		void Merge(IGSPDatabase ASource);

		void Merge(ICollection<IGSPDatabase> ADatabases);

		int IndexOf(string ADatabaseName);

		int IndexOf(IGSPDatabase ADatabase);

		IGSPDatabase Find(string ADatabaseName);

		/// <summary>
		/// FindTable takes the database name first, whereas TableByName below takes the table name
		/// first and makes the database name optional; swapping the arguments is easy to do.
		/// </summary>
		IGSPTable FindTable(string ADatabaseName, string ATableName);

		IGSPTable TableByName(string ATableName, string ADatabaseName = "");

		void AssignData(IGSPModel ASource);

		void ClearData();

		/// <summary>
		/// By default the clone does not log commands and copies data as well as schema.
		/// </summary>
		IGSPModel Clone(bool ALogCommand = false, bool ASchemaOnly = false);

		/// <summary>
		/// Takes the records together with a separate collection of int record IDs.
		/// </summary>
		void BatchInsertRecord(ICollection<IGSPRecord> ARecords, ICollection<int> ANextRecordIDs);

		void BatchRemoveRecord(ICollection<IGSPRecord> ARecords);

		/// <summary>
		/// The lock-observers state is entered and left with this pair and queried with
		/// InLockObserversState.
		/// </summary>
		void BeginLockObservers();

		void EndLockObservers();

		bool InLockObserversState();

		IGSPTable ExecuteSQL(string ASQLText, bool ASchemaOnly = false);

		void ApplyUpdate(IGSPApplyUpdateCommands ACommands);

		IGSPModel CreateSubModel(string ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValidaty = true);

		IGSPModel CreateSubModel(IGSPSubModelInfo ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValidaty = true);

		IGSPModel CreateSubModel(object ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValidaty = true);

		void CheckModelValidaty(IGSPModel ARefModel, IGSPSubModelInfo ASubModelInfo, bool AForceForeignKey);

		IGSPVariable RegisterVar(string ACode, byte ADataType);

		IGSPVariable FindVar(string ACode);

		/// <summary>
		/// HasCommand lets a caller check for a pending command before calling FetchCommand.
		/// </summary>
		bool HasCommand();

		IGSPCommand FetchCommand();

		IGSPCommand CreateCommand(BRITETIXCommandType ACommandKind);

		void BeginPauseCommand();

		void EndPauseCommand();

		bool InPauseCommand();

		/// <summary>
		/// A transaction has BeginTransaction paired with either EndTransaction or Rollback, and
		/// InTransaction reports whether one is open.
		/// </summary>
		void BeginTransaction();

		void EndTransaction();

		void Rollback();

		bool InTransaction();

		/// <summary>
		/// Besides End, the ignore-constraint state can be left through
		/// CancelIgnoreFieldConstraint.
		/// </summary>
		void BeginIgnoreFieldConstraint();

		void EndIgnoreFieldConstraint();

		void CancelIgnoreFieldConstraint();

		bool InIgnoreFieldConstraint();

		/// <summary>
		/// The update state can likewise be ended or cancelled. By their types, the int that
		/// ClearUpdateCount returns can be handed back to ResetUpdateCount.
		/// </summary>
		void BeginUpdate();

		void EndUpdate();

		void CancelUpdate();

		bool InUpdate();

		int UpdateCount();

		void BeginPauseEvents();

		void EndPauseEvents();

		bool InPauseEvents();

		int ClearUpdateCount();

		void ResetUpdateCount(int AUpdateCount);

		void AnalyzeConditionMacroOptimization(TDelimiterStrings AResult);

		void SortTableSchemas(IGSPTableSchemaList ATableSchemas);

		IGSPDatabase GetDatabases(int index);
	}

	
	/// <summary>
	/// Model-level handler lists, in before/after pairs, for mode changes, sub-model retrieval and
	/// apply-update.
	/// </summary>
	public interface IGSPModelEventContainer
	{
		IGSPBeforeModeChangeEventList BeforeModeChangeEventList
		{
			get;
		}

		IGSPAfterModeChangeEventList AfterModeChangeEventList
		{
			get;
		}

		IGSPBeforeGetSubModelEventList BeforeGetSubModelEventList
		{
			get;
		}

		IGSPAfterGetSubModelEventList AfterGetSubModelEventList
		{
			get;
		}

		IGSPBeforeApplyUpdateEventList BeforeApplyUpdateEventList
		{
			get;
		}

		IGSPAfterApplyUpdateEventList AfterApplyUpdateEventList
		{
			get;
		}
	}

	/// <summary>
	/// Internal, so it is visible only inside this assembly.
	/// </summary>
	internal interface IGSPModelInnerIntf
	{
		void PreCompile();
	}

	
	/// <summary>
	/// Two settable flags, one for calculated-field refresh and one for constraint checks, both
	/// named for mode switching.
	/// </summary>
	public interface IGSPModelModeSwitchOptimize
	{
		bool IgnoreRefreshCalcField
		{
			get;
			set;
		}

		bool IgnoreCheckConstraint
		{
			get;
			set;
		}
	}

	
	/// <summary>
	/// SaveToXMLStream compresses and encrypts by default; SaveToBinStream needs ASaveCalcValue
	/// passed explicitly.
	/// </summary>
	public interface IGSPModelPersistent
	{
		void LoadFromStream(Stream AStream, bool ASimpleDataIntf = false, bool AReadonly = false);

		void SaveToBinStream(Stream AStream, bool ASaveCalcValue);

		void SaveToXMLStream(Stream AStream, bool ACompressData = true, bool AEncryptData = true);
	}

	
	/// <summary>
	/// Each operation accepts four sources: an XML node, an XML document, a file name or a stream.
	/// AForceMode overloads add a forced TGSPMode, database overloads read into one database under
	/// a given name, and ReadSchema and ReadData split what Read loads.
	/// </summary>
	public interface IGSPModelXMLReader
	{
		void Read(IXMLNode AXMLNode, IGSPModel AModel, bool AReadonly = false);

		void Read(IXMLDocument AXMLDoc, IGSPModel AModel, bool AReadonly = false);

		void Read(string AFileName, IGSPModel AModel, bool AReadonly = false);

		void Read(Stream AStream, IGSPModel AModel, bool AReadonly = false);

		void Read(IXMLNode AXMLNode, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly = false);

		void Read(IXMLDocument AXMLDoc, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly = false);

		void Read(string AFileName, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly = false);

		void Read(Stream AStream, IGSPModel AModel, TGSPMode AForceMode, bool AReadonly = false);

		void Read(IXMLNode AXMLNode, IGSPDatabase ADatabase, string ADatabaseName);

		void Read(IXMLDocument AXMLDoc, IGSPDatabase ADatabase, string ADatabaseName);

		void Read(string AFileName, IGSPDatabase ADatabase, string ADatabaseName);

		void Read(Stream AStream, IGSPDatabase ADatabase, string ADatabaseName);

		void ReadSchema(IXMLNode AXMLNode, IGSPModel AModel);

		void ReadSchema(IXMLDocument AXMLDoc, IGSPModel AModel);

		void ReadSchema(string AFileName, IGSPModel AModel);

		void ReadSchema(Stream AStream, IGSPModel AModel);

		void ReadData(IXMLNode AXMLNode, IGSPModel AModel, bool AReadonly = false);

		void ReadData(IXMLDocument AXMLDoc, IGSPModel AModel, bool AReadonly = false);

		void ReadData(string AFileName, IGSPModel AModel, bool AReadonly = false);

		void ReadData(Stream AStream, IGSPModel AModel, bool AReadonly = false);
	}

	
	/// <summary>
	/// Only the file-name and stream forms of Write take AEncryptData, and for WriteData and
	/// WriteSchema only the file-name form does. Data compression defaults to true.
	/// </summary>
	public interface IGSPModelXMLWriter
	{
		void Write(IXMLNode AXMLNode, IGSPModel AModel, bool ACompressData = true);

		void Write(IXMLDocument AXMLDoc, IGSPModel AModel, bool ACompressData = true);

		void Write(string AFileName, IGSPModel AModel, bool ACompressData = true, bool AEncryptData = true);

		void Write(Stream AStream, IGSPModel AModel, bool ACompressData = true, bool AEncryptData = true);

		void WriteSchema(IXMLNode AXMLNode, IGSPModel AModel);

		void WriteSchema(IXMLDocument AXMLDoc, IGSPModel AModel);

		void WriteSchema(string AFileName, IGSPModel AModel, bool AEncryptData = true);

		void WriteSchema(Stream AStream, IGSPModel AModel);

		void WriteData(IXMLNode AXMLNode, IGSPModel AModel, bool ACompressData = true);

		void WriteData(IXMLDocument AXMLDoc, IGSPModel AModel, bool ACompressData = true);

		void WriteData(string AFileName, IGSPModel AModel, bool ACompressData = true, bool AEncryptData = true);

		void WriteData(Stream AStream, IGSPModel AModel, bool ACompressData = true);
	}

	
	/// <summary>
	/// Unlike the insert and delete commands, a move carries one record info and a FromRecordID.
	/// </summary>
	public interface IGSPMoveRecordCommand : IGSPCommand, IGSPPersistent
	{
		IGSPRecordCommandInfo RecordCommandInfo
		{
			get;
		}

		int FromRecordID
		{
			get;
		}
	}

	
	/// <summary>
	/// A field schema whose values are tables; NestedTableSchema describes them.
	/// </summary>
	public interface IGSPNestedTableFieldSchema : IGSPFieldSchema
	{
		IGSPTableSchema NestedTableSchema
		{
			get;
		}
	}

	
	/// <summary>
	/// Adds a NullExpr string and a flag for applying the calculated result during updates.
	/// </summary>
	public interface IGSPNullExprDataFieldSchema : IGSPFieldSchema
	{
		string NullExpr
		{
			get;
			set;
		}

		bool CalcResultApplyUpdateEnabled
		{
			get;
			set;
		}
	}

	
	/// <summary>
	/// Stream round trip shared by the command interfaces.
	/// </summary>
	public interface IGSPPersistent
	{
		void LoadFromStream(Stream AStream);

		void SaveToStream(Stream AStream);
	}

	
	/// <summary>
	/// Like IGSPIntegerList, it inherits value-based Add and Remove from ICollection while adding
	/// position-based operations.
	/// </summary>
	public interface IGSPPickItemList : ICollection<TGSPPickItem>, IEnumerable<TGSPPickItem>, System.Collections.IEnumerable
	{
		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(TGSPPickItem AItem);

		void Insert(int AIndex, TGSPPickItem AItem);

		void Move(int AFromIndex, int AToIndex);

		TGSPPickItem this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// Field access by name or by index, with typed get/set helpers keyed by field name.
	/// </summary>
	public interface IGSPPropTable
	{
		int FieldCount
		{
			get;
		}

		IGSPField this[int AIndex]
		{
			get;
		}

		IGSPField this[string AFieldName]
		{
			get;
		}

		string GetAsString(string AFieldName);

		void SetAsString(string AFieldName, string AValue);

		int GetAsInteger(string AFieldName);

		void SetAsInteger(string AFieldName, int AValue);

		long GetAsInt64(string AFieldName);

		void SetAsInt64(string AFieldName, long AValue);

		bool GetAsBoolean(string AFieldName);

		void SetAsBoolean(string AFieldName, bool AValue);

		double GetAsFloat(string AFieldName);

		void SetAsFloat(string AFieldName, double AValue);

		object GetValue(string AFieldName);

		void SetValue(string AFieldName, object AValue);

		string GetExpression(string AFieldName);

		void SetExpression(string AFieldName, string AValue);

		IGSPTable GetAsTable(string AFieldName);

		bool GetIsNull(string AFieldName);

		void SetIsNull(string AFieldName, bool AValue);

		bool GetDataIsNull(string AFieldName);

		/// <summary>
		/// SetDataIsNull returns a bool, while the other setters here return nothing.
		/// </summary>
		bool SetDataIsNull(string AFieldName, bool AValue);

		bool GetIsInvalid(string AFieldName);

		object Tag
		{
			get;
			set;
		}

		IGSPField FindField(string AFieldName);

		IGSPField GetFieldByName(string AFieldName);

		IGSPField GetFields(int index);
	}

	
	/// <summary>
	/// All members are read-only, so a provider can be read through this interface but not changed.
	/// </summary>
	public interface IGSPProvider
	{
		TGSPProviderType ProviderType
		{
			get;
		}

		string ProviderCaption
		{
			get;
		}

		IGSPDatabase Database
		{
			get;
		}

		IGSPTable Table
		{
			get;
		}

		string Identity
		{
			get;
		}

		string Code
		{
			get;
		}

		TGSPDataType DataType
		{
			get;
		}

		string AsString
		{
			get;
		}

		double AsFloat
		{
			get;
		}

		int AsInteger
		{
			get;
		}

		long AsInt64
		{
			get;
		}

		bool AsBoolean
		{
			get;
		}

		object Value
		{
			get;
		}

		string Expression
		{
			get;
		}

		bool IsNull
		{
			get;
		}

		bool IsInvalid
		{
			get;
		}
	}

	
	/// <summary>
	/// Returns all providers and, for any one provider, its related providers as an array along
	/// with their count.
	/// </summary>
	public interface IGSPProviderCenter
	{
		IGSPProvider[] GetProviders();

		IGSPProvider[] GetRelations(IGSPProvider AProvider);

		int GetRelationCount(IGSPProvider AProvider);
	}

	
	public interface IGSPProviderList
	{
		int Add(IGSPProvider AItem);

		void Clear();

		void Delete(int AIndex);

		void Exchange(int AIndex1, int AIndex2);

		int IndexOf(IGSPProvider AItem);

		void Insert(int AIndex, IGSPProvider AItem);

		void Move(int AFromIndex, int AToIndex);

		void Remove(IGSPProvider AItem);

		int Count
		{
			get;
		}

		IGSPProvider this[int AIndex]
		{
			get;
		}
	}

	
	/// <summary>
	/// ADecimal is passed by ref, so the handler sets the number of decimals by assigning it.
	/// </summary>
	public interface IGSPQueryDecimalEvent
	{
		void OnQueryDecimal(IGSPField AField, ref int ADecimal);
	}

	
	/// <summary>
	/// AIDValue is passed by ref, so the handler supplies the ID by assigning it.
	/// </summary>
	public interface IGSPQueryIDValueEvent
	{
		void OnQueryIDValue(IGSPRecord ARecord, ref int AIDValue);
	}

	
	/// <summary>
	/// A rule definition with a record-level and a field-level constraint string.
	/// </summary>
	public interface IGSPReadonlyRuleDef : IGSPRuleDef
	{
		string RecordConstraint
		{
			get;
			set;
		}

		string FieldConstraint
		{
			get;
			set;
		}
	}

	
	/// <summary>
	/// AIndex defaults to -1 when no position is given.
	/// </summary>
	public interface IGSPReadonlyRuleDefs : IGSPRuleDefs
	{
		IGSPReadonlyRuleDef Insert(int AIndex = -1);

		IGSPReadonlyRuleDef this[int AIndex]
		{
			get;
		}
	}
}
