#define Debug

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Braletor.Common;
using Braletor.Common.Text;

using Braletor.GEP.Core;

using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
	//表对象
#if false // MatchRecord is declared in Types.cs
	public delegate void MatchRecord(IGSPRecord ARecord, Object AInfo, ref Boolean AStopVisit);
#endif
	
	public class TGSPTable : IGSPTable, IGSPView, IDisposable, IGSPTablePersistent, IGSPTableSchemaOwner, IGEPQueryVarValueEvent
	{
		private TGSPTableKind FTableKind;
		
		#region 运行时
		private TGSPField FOwnerField;
		
		private TGSPTables FTables;			//本表所属的TABLE列表
		private TGSPTableSchema FTableSchema;	//表的结构
		private TGSPIndexFiles FIndexFiles;		//摘要索引
		private TGSPViewObserverList FObservers; //如果表是共享的，那么存储所有的共享对象
		private Stream FOriginTable;				//如果表没有添加到数据库，存储自己的数据。
													//转化为运行期状态是，该变量置为空。
													//转化为设计期状态是，重新创建该变量。
		private SortDic FSortFieldSchemas;					//记录排序信息，如果记录全部删除，那么构建为非法状态
		private int FPauseEventsCount;		    //数据库暂停事件计数
		#endregion
		
		#region 设计和运行期都存在
		private TGSPMode FMode;	//表的状态
		
		private BraletorHashtable FIDHash;		//在加载创建期，	用于快速定位记录
		private BRITETIXQueryIDValueEvent FOnQueryIDValueEvent;
		
		private TGSPMacros FConditionMacros;		//本表定义了的条件宏
		private TGSPMacros FRowRefMacros;			//本表定义了的行引用宏
		//仅自定义宏使用，key值为记录本身时，表示静态，key值为
		//Nil表示动态，其他为非法。不同静态的记录的ID需要唯一。
		private TGSPCustomMacroHashTable FCustomMacros;
		private TGSPMacros FKeyValueMacros;
		private TGSPRules FRules;				//存储关于表的约束
		private TGSPProviderHashTable FEvaluators;			    //字段或者记录定义的表达式，使用相同MacroCode的hash
		private TGSPAppendRecordsOptimalInfo FAppendRecordsOptimalInfo;			//插入优化
																	
		private TGSPRecordProxy FRecordProxy;	//加载期，存储记录代理	
		private Int32 FPKNewVal;					//本表主键数值的存储，设计期从0开始，运行期从设计期主键的最大计数器开始
		private TGSPRecordList FRecords;			//表的数据，所有的操作均在FRecords操作

		#endregion
		
		#region 公共属性访问

		public virtual IGEPEngine GEPEngine
		{
			get { return ContextModel.GEPEngine; }
		}
		
		public virtual TGSPContext Context
		{
			get { return FContext; }
			set { FContext = value; }
		}
		
		public virtual TGSPModel ContextModel
		{
			get { return Model; }
		}
		
		public virtual TGSPTables Tables
		{
			get { return FTables; }
			set
			{
				BRITETIXDebug.Assert(FMode != TGSPMode.gmRuntime, "");
				if (FTables == value) return;
				FTables = value;
				FContext = value.Model.Context;
			}
		}
		
		public virtual String NameSpace
		{
			get { return TableSchema.NameSpace; }
			set { TableSchema.NameSpace = value; }
		}
		
		public virtual String Name
		{
			get { return TableSchema.Name; }
			set { TableSchema.Name = value; }
		}
		
		public virtual String AliasName
		{
			get { return TableSchema.AliasName; }
			set { TableSchema.AliasName = value; }
		}
		
		public virtual String FullName
		{
			get { return TableSchema.FullName; }
			set { TableSchema.FullName = value; }
		}
		
		public virtual String FullAliasName
		{
			get { return TableSchema.FullAliasName; }
			set { TableSchema.FullAliasName = value; }
		}

		public virtual String DisplayName
		{
			get { return TableSchema.DisplayName; }
			set { TableSchema.DisplayName = value; }
		}
		
		public virtual String Catalog
		{
			get { return TableSchema.Catalog; }
			set { TableSchema.Catalog = value; }
		}

		public virtual TGSPAppendRecordsOptimalInfo AppendRecordsOptimalInfo
		{
			get { return FAppendRecordsOptimalInfo; }
			set
			{
				if (FAppendRecordsOptimalInfo != null)
				{
					FAppendRecordsOptimalInfo = null;
				}
				FAppendRecordsOptimalInfo = value;
			}
		}

		public virtual Boolean EventEnabled
		{
			get
			{
				// Events fire only at runtime, when not paused on this table and, if the table is
				// in a database, not paused there either.
				Boolean vResult = FPauseEventsCount == 0 && Mode == TGSPMode.gmRuntime;
				if (vResult && FTables != null)
				{
					vResult = FTables.Database.EventEnabled;
				}
				return vResult;
			}
		}
		
		public virtual Boolean Readonly
		{
			get
			{
				if (FTables == null) return false;
				else return FTables.Readonly;
			}
		}
		
		public virtual Int32 Index
		{
			get
			{
				if (IsAlone() || FTables == null) return -1;
				else return Tables.IndexOf(Name);
			}
		}
		
		public virtual Int32 RecordCount
		{
			get { return FRecords.Count; }
		}

		public virtual TGSPMacros ConditionMacros
		{
			get { return FConditionMacros; }
		}
		
		public virtual TGSPCustomMacroHashTable CustomMacros
		{
			get { return FCustomMacros; }
			set { FCustomMacros = value; }
		}
		
		public virtual TGSPMacros RowRefMacros
		{
			get { return FRowRefMacros; }
			set { FRowRefMacros = value; }
		}
		
		public virtual TGSPMacros KeyValueMacros
		{
			get { return FKeyValueMacros; }
			set { FKeyValueMacros = value; }
		}
		#endregion
		
		#region 公共方法

		private Object FTag = 0;
		public virtual Object Tag
		{
			get { return FTag; }
			set { FTag = value; }
		}
		
		public virtual TGSPTable Table
		{
			get { return this; }
		}

		public virtual TGSPRecord this[Int32 AIndex]
		{
			get
			{
				if (AIndex < 0 || AIndex >= RecordCount)
				{
					BRITETIXException.BRITETIXTableError("下标访问越界", this, 50);
				}
				return FRecords[AIndex];
			}
		}

		public virtual String Filter
		{
			get { return ""; }
			set { BRITETIXException.BRITETIXTableError("过滤操作只对视图有效，表不能执行该操作", this, 4003); }
		}
		
		public virtual Boolean Filtered
		{
			get { return false; }
			set { BRITETIXException.BRITETIXTableError("过滤操作只对视图有效，表不能执行该操作", this, 4003); }
		}

		public virtual IGSPFilterRecordEventList FilterRecordEventList
		{
			get { return null; }
		}
		
		public virtual TGSPRules Rules
		{
			get { return FRules; }
		}

		public virtual TGSPRecordProxy RecordProxy
		{
			get { return FRecordProxy; }
			internal set { FRecordProxy = value; }
		}
		#endregion

		#region IGSPView成员
		public virtual Boolean InLockObservers
		{
			get { return FInLockObservers; }
			set { FInLockObservers = value; }
		}
		
		public virtual TGSPViewObserverList Observers
		{
			get { return FObservers; }
			set { FObservers = value; }
		}
		
		IGSPViewObservers IGSPView.Observers
		{
			get { return Observers; }
		}
		#endregion
		
		#region IGSPModelSchemaOwner成员
		public virtual TGSPMode Mode
		{
			get { return FMode; }
			set
			{
				if (!IsAlone())
				{
					BRITETIXException.BRITETIXTableError("当前表已经添加到数据库中，不允许改变状态", this, 4021);
					return;
				}
				DoSetMode(value);
			}
		}

		internal virtual void SetFMode(TGSPMode value)
		{
			FMode = value;
		}
		#endregion

		#region IGSPTableSchemaOwner成员
		public virtual TGSPModel Model
		{
			get { return GetModelObj(); }
			set { }
		}
		
		public virtual TGSPDatabase Database
		{
			get
			{
				if (FTables == null) return null;
				else return FTables.Database;
			}
		}
		
		public virtual TGSPTableSchema TableSchema
		{
			get { return FTableSchema; }
		}

		IGSPTableSchema IGSPTable.TableSchema 
		{
			get { return TableSchema; }
		}
		
		public virtual TGSPTableKind TableKind
		{
			get { return FTableKind; }
			internal set { FTableKind = value; }
		}
		
		public virtual IGSPIndexFiles IndexFiles
		{
			get { return FIndexFiles; }
		}
		
		public virtual Int32 PrimaryKeyNewVal
		{
			get
			{
				Int32 vResult = FPKNewVal;
				return vResult;
			}
		}

		public virtual TGSPField OwnerField
		{
			get { return FOwnerField; }
			set { FOwnerField = value; }
		}

		public virtual BRITETIXQueryIDValueEvent OnQueryIDValueEvent
		{
			get { return FOnQueryIDValueEvent; }
			set { FOnQueryIDValueEvent = value; }
		}
		
		public virtual Dictionary<Int32, TGSPAffectCondMacros> AffectCondMacroContainer
		{
			get { return FAffectCondMacroContainer; }
		}

		public virtual TGSPProviderHashTable Evaluators
		{
			get { return FEvaluators; }
			set { FEvaluators = value; }
		}

		public virtual Boolean InDatabase
		{
			get { return FInDatabase; }
			set { FInDatabase = value; }
		}

		public virtual SortDic SortFieldSchemas
		{
			get { return FSortFieldSchemas; }
			set { FSortFieldSchemas = value; }
		}

		public virtual Int32 PKNewVal
		{
			get { return FPKNewVal; }
			set { FPKNewVal = value; }
		}

		public virtual TGSPRecordList Records
		{
			get { return FRecords; }
			set { FRecords = value; }
		}
		#endregion

		#region IGEPQueryVarValueEvent 成员
		public virtual void OnQueryVarValue(IGEPVarNode ANode, Object AInfo)
		{
			BRITETIXDebug.Assert(AInfo != null, "");
			
			TGSPQueryVarValueParam vNodeArray =
				AInfo as TGSPQueryVarValueParam;

			// ANode.Tag must hold the Int32 variable index; any other tag throws here.
			Int32 vVarIndex = (ANode.Tag as Int32?).Value;
			if (vNodeArray != null)
			{
				if (vNodeArray.NodeArray != null && vVarIndex >= 0 &&  
					vVarIndex < vNodeArray.NodeArray.Count &&
					vNodeArray.NodeArray[vVarIndex] != null)
				{
					ANode.Data.Assign(vNodeArray.NodeArray[vVarIndex].Data);
					return;
				}
			}
			
			TGSPRefVarInfo vInfo = vNodeArray.Parser.VarInfos[vVarIndex];
			switch (vInfo.RefVarType())
			{
				case TGSPRefVarType.rvtVariable:
					BRITETIXModelUtils.DoRefVariable(ANode, (TGSPRefVariableInfo)vInfo, VariableRegister());
				break;
				case TGSPRefVarType.rvtField:
					BRITETIXModelUtils.DoRefField(ANode, (TGSPRefFieldInfo)vInfo, GetMasterRecordObj((TGSPRefInfo)vInfo));
				break;
				case TGSPRefVarType.rvtParam:
					BRITETIXDebug.Assert(false, "");
				break;
				case TGSPRefVarType.rvtModel:
					ANode.AsInterface = Model;
				break;
				case TGSPRefVarType.rvtDatabase:
					ANode.AsInterface = Database;
				break;
				case TGSPRefVarType.rvtTable:
					ANode.AsInterface = this;
				break;
				case TGSPRefVarType.rvtRecord:
					BRITETIXDebug.Assert(false, "");
				break;
				default:
				{
					TGSPProvider vProvider = BRITETIXRefVarUtils.RefVarByVarInfo(
						this,
						vInfo,
						null,
						true);
						
					// A macro provider is registered with its own table's provider center and kept
					// in RefProviders for the lifetime of the evaluation.
					if (BRITETIXModelUtils.IsMacroProvider(vProvider))
					{
						TGSPProviderCenter vProviderCenter = ModelIntf2Obj.ImplObjOf(vProvider.Table).Context.ProviderCenter;
						if (!vProviderCenter.ProviderExist(vProvider))
						{
							vProviderCenter.AddProvider(vProvider);
						}
						vNodeArray.RefProviders.Add(vProvider);
					}
					if (BRITETIXHelper.IsProviderDataType(ANode.DataType))
					{
						ANode.AsPointer = vProvider;
					}
					else if (BRITETIXHelper.IsProviderListNode(ANode))
					{
						ANode.AsInterface = (vProvider as IGEPListData);
					}
					else
					{
						BRITETIXDebug.Assert(false, "");
					}
				}
				break;
			}
			// The node is cached by variable index so repeated references in one evaluation reuse
			// the value already resolved.
			vNodeArray.SetNode(vVarIndex, ANode);
		}
		
		public virtual void Evaluate(TGSPParser AParser, TGSPRefProviders ARefProviders)
		{
			TGSPQueryVarValueParam vNodeArray = new TGSPQueryVarValueParam();
			BRITETIXDebug.Assert(AParser != null, "");
			vNodeArray.Parser = AParser;
			TGSPRefProviders vDefProvider = null;

			try
			{
				if (ARefProviders == null)
				{
					vDefProvider = new TGSPRefProviders();
					vNodeArray.RefProviders = vDefProvider;
				}
				else
				{
					vNodeArray.RefProviders = ARefProviders;
				}
				vNodeArray.NodeArray.Clear();
				Context.ProviderCenter.BeginLockRefreshBuffer();

				try
				{
					AParser.Parser.OnQueryVarValue = this;
					AParser.Parser.OnQueryVarValueInfo = vNodeArray;
					AParser.Parser.Evaluate(null, null, null);
				}
				finally
				{
					Context.ProviderCenter.EndLockRefreshBuffer();
					if (ARefProviders == null)
					{
						vNodeArray.RefProviders = null;
					}
					vNodeArray.NodeArray.Clear();
				}
			}
			finally
			{
				if (vDefProvider != null) vDefProvider.Dispose();
			}
		}
		#endregion

		#region 公共方法
		
		public virtual TGSPTable ExecuteSQL(String ASQLText, bool ASchemaOnly = false)
		{
			TGSPTable vResult = null;
			TGSPTable[] vArray = TGSPSQLExecutor.Execute(this, ASQLText, ASchemaOnly);
			if (vArray != null && vArray.Length > 0)
			{
				// When the SQL produces several tables, only the last one is returned.
				vResult = vArray[vArray.Length - 1];
			}
			return vResult;
		}
		
		//计算表中总字段数，包含嵌套表
		public virtual Int32 TotalFieldCount()
		{
			Int32 vCount = FRecords.Count * FTableSchema.FieldSchemas.Count;
			if (FTableSchema.NestedTableFields != null)
			{
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
					{
						// Every record's nested tables are counted in full, recursively.
						vCount = vCount + FRecords[i][iFieldIndex].AsTable.TotalFieldCount();
					}
				}
			}
			return vCount;
		}
		
		public virtual void Fill(Stream AStream)
		{
			// The stream holds a row count, then for each row a column count, then for each column
			// its field index, a null flag and the value typed by the field.
			Int32 vRows = -1;
			Int32 vCols = -1;
			Int32 vFieldIndex = -1;
			BRITETIXHelper.ReadIntFromStream(AStream, ref vRows);
			for (Int32 i = 0; i < vRows; i++)
			{
				TGSPRecord vRecord = NewRecord();
				TGSPRecordProxy vProxy = CreateRecordProxy() as TGSPRecordProxy;
				vProxy.Record = vRecord;
				
				BRITETIXHelper.ReadIntFromStream(AStream, ref vCols);
				for (Int32 j = 0; j < vCols; j++)
				{
					BRITETIXHelper.ReadIntFromStream(AStream, ref vFieldIndex);
					IGSPField vField = vProxy[vFieldIndex];
					Boolean vIsNull = BRITETIXHelper.ReadBoolFromStream(AStream);
					if (vIsNull)
					{
						vField.IsNull = true;
						continue;
					}
					switch (vField.DataType)
					{
						case TGSPDataType.dtBoolean:
							vField.AsBoolean = BRITETIXHelper.ReadBoolFromStream(AStream);
						break;
						case TGSPDataType.dtShortInt:
							vField.AsInteger = BRITETIXHelper.ReadShortIntFromStream(AStream);
						break;
						case TGSPDataType.dtByte:
							vField.AsInteger = BRITETIXHelper.ReadByteFromStream(AStream);
						break;
						case TGSPDataType.dtSmallInt:
							vField.AsInteger = BRITETIXHelper.ReadSmallIntFromStream(AStream);
						break;
						case TGSPDataType.dtWord:
							vField.AsInteger = BRITETIXHelper.ReadWordFromStream(AStream);
						break;
						case TGSPDataType.dtLongInt:
							vField.AsInteger = BRITETIXHelper.ReadIntFromStream(AStream);
						break;
						case TGSPDataType.dtInt64:
							vField.AsInt64 = BRITETIXHelper.ReadInt64FromStream(AStream);
						break;
						case TGSPDataType.dtDouble:
						case TGSPDataType.dtDecimal:
							vField.AsFloat = BRITETIXHelper.ReadFloatFromStream(AStream);
						break;
						case TGSPDataType.dtDateTime:
							// Date values are stored as OLE automation dates.
							vField.AsDateTime = DateTime.FromOADate(BRITETIXHelper.ReadFloatFromStream(AStream));
						break;
						case TGSPDataType.dtString:
							vField.AsString = BRITETIXHelper.ReadStrFromStream(AStream);
						break;
						case TGSPDataType.dtText:
							vField.AsString = BRITETIXHelper.ReadMemoFromStream(AStream);
						break;
					}
				}
				Append(vRecord);
			}
		}
		
		public virtual TGSPRecord FindByID(Int32 AID)
		{
			TGSPRecord vResult = FindRecord(AID);
			return vResult;
		}
		
		public virtual Int32 FetchPKNewVal()
		{
			Int32 vResult = FPKNewVal;
			FPKNewVal = FPKNewVal + 1;
			return vResult;
		}
		
		public virtual TGSPRecord FindRecord(Int32 AID)
		{
			TGSPRecord vResult;
			if (FTableSchema.PKSchema == null)
			{
				vResult = null;
			}
			else
			{
				// Lookup order: the ID hash, present only during a load-phase sort, then the
				// primary index, then a linear scan.
				if (FIDHash != null)
				{
					Object vObj = FIDHash[AID];
					if (vObj  == null)
					{
						vResult = null;
					}
					else
					{
						vResult = vObj as TGSPRecord;
					}
				}
				else if (BRITETIXModelUtils.FindPrimaryIndexFile(this) != null)
				{
					TGSPIndexRecordNode vNode = BRITETIXModelUtils.FindPrimaryIndexFile(this).IntFind(AID);
					if (vNode != null)
						vResult = vNode.GetRecords(0);
					else
						vResult = null;
				}
				else
				{
					for (Int32 i = 0; i < FRecords.Count; i++)
					{
						if (FRecords[i].GetIntegerVal(FTableSchema.PKSchema) == AID)
						{
							vResult = FRecords[i];
							return vResult;
						}
					}
					vResult = null;
				}
			}
			return vResult;
		}

		//清除表达式
		public virtual void ClearParsers()
		{
			Int32 i;
			if (FRules != null)
			{
				for (i = 0; i < FRules.Count; ++i)
				{
					FRules[i].UnRefVar();
					(FRules[i] as TGSPTableRule).OwnerTable = null;
				}
				FRules = null;
			}
			
			if (FEvaluators != null)
			{
				foreach (Object vItem in FEvaluators.Values)
				{
					TGSPProviderHashNode vNode = vItem as TGSPProviderHashNode;
					if (vNode != null)
					{
						for (i = 0; i < vNode.ProviderCount; ++i)
						{
							vNode.Providers[i].ClearParser();
						}
					}
				}
			}

			foreach (TGSPRecord vRecord in FRecords)
			{
				vRecord.ClearParsers(true);
			}
		}
		
		public virtual TGSPRecord GetMasterRecordObj(TGSPRefInfo ARefInfo, TGSPRecord ARecord, Int32 AFromIndex)
		{
			TGSPRecord vMasterRecord = null;
			vMasterRecord = ARecord;
			for (Int32 i = AFromIndex; i < ARefInfo.ForeignKeyCount; i++)
			{
				if (ARefInfo.ForeignKeys[i] != null)
					vMasterRecord = vMasterRecord.GetMasterRecordObj(ARefInfo.ForeignKeys[i]);
				if (vMasterRecord == null)
					break;
			}
			return vMasterRecord;
		}

		public virtual TGSPRecord GetMasterRecordObj(TGSPRefInfo ARefInfo)
		{
			TGSPRecord vResult;
			switch (FTableSchema.AnalyzeRefPathType(ARefInfo))
			{
				case TGSPRefPathType.rptPropTable:
					//属性表需要特殊处理
					vResult = (ARefInfo.TableSchema.Owner as TGSPTable)[0];
				break;
				case TGSPRefPathType.rptPropTableMaster:
					vResult = GetMasterRecordObj(
						ARefInfo, 
						((ARefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable)[0],
						1);
				break;
				default:
					vResult = null;
				break;
			}
			return vResult;
		}
		
		public virtual string[] GetRefTableNames()
		{
			TStringDynArray vDynArray = new TStringDynArray();

			BraletorHashtable vHashTable = new BraletorHashtable();
			if (Mode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			else if (Mode == TGSPMode.gmLoad)
			{
				for (Int32 i = 0; i < FTableSchema.RefTableNames.Count; i++)
				{
					vDynArray.Add(FTableSchema.RefTableNames[i]);
				}
			}
			else
			{
				vHashTable = new BraletorHashtable();
				for (Int32 i = 0; i < FTableSchema.RefTableNames.Count; i++)
				{
					vDynArray.Add(FTableSchema.RefTableNames[i]);
					vHashTable.Add(vDynArray[i], i);
				}

				foreach (TGSPCustomVertice item in Context.ProviderCenter.Graph.HashTable.Values)
				{
					TGSPTable vTable = 
						ModelIntf2Obj.ImplObjOf(((TGSPProviderVertice)item).Provider.Table);

					if (vTable != null && vTable != this)
					{
						for (Int32 j = 0; j < item.EdgeCount; j++)
						{
							if (
								ModelIntf2Obj.ImplObjOf(
									((TGSPProviderVertice)item.Edges[j]).Provider.Table) == this)
							{
								// Tables whose providers have an edge to this table's providers
								// are added once each, after the schema's declared names.
								if (vHashTable[vTable.FullName] == null)
								{
									vDynArray.Add(vTable.FullName);
									vHashTable.Add(
										vTable.FullName,
										vDynArray.Count);
								}
								break;
							}
						}
					}
				}
			}
			return vDynArray.ToArray();
		}

		public virtual TGSPTable GetRefTable(TGSPRefInfo ARefInfo)
		{
			TGSPTable vResult;
			TGSPTableSchema vSchema = ARefInfo.TableSchema;
			if (vSchema.TableKind != TGSPTableKind.tkNestedTable)
			{
				vResult = vSchema.Owner as TGSPTable;
			}
			else if (vSchema == TableSchema && ARefInfo.ForeignKeyCount == 0)
			{
				vResult = this;
			}
			else
			{
				// The reference info is pointed at the owner schema for the lookup, and put back
				// in finally because the caller still holds it.
				ARefInfo.TableSchema = vSchema.OwnerFieldSchema.TableSchema as TGSPTableSchema;
				try
				{
					TGSPRecord vRecord = GetMasterRecordObj(ARefInfo);
					if (vRecord != null)
					{
						vResult = ModelIntf2Obj.ImplObjOf(
							vRecord.Fields(vSchema.OwnerFieldSchema.Index).AsTable);
					}
					else
					{
						vResult = null;
					}
				}
				finally
				{
					ARefInfo.TableSchema = vSchema;
				}
			}
			return vResult;
		}
		
		public virtual TGSPTable GetTableFromSchema(TGSPTableSchema ATableSchema)
		{
			TGSPTable vResult;
			if (ATableSchema == TableSchema)
			{
				vResult = this;
			}
			else if (ATableSchema.TableKind != TGSPTableKind.tkNestedTable)
			{
				vResult = ATableSchema.Owner as TGSPTable;
			}
			else
			{
				vResult = null;
			}
			return vResult;
		}
		
		public virtual Boolean IsAlone()
		{
			Boolean vResult = !FInDatabase;
			return vResult;
		}

		public virtual Int32 IndexOf(IGSPRecord ARecord)
		{
			Int32 vResult = FRecords.IndexOf(ModelIntf2Obj.ImplObjOf(ARecord));
			return vResult;
		}

		public virtual Boolean InPauseEvents()
		{
			Boolean vResult = !EventEnabled;
			return vResult;
		}
		
		public virtual Int32 Insert(Int32 AIndex, IGSPRecord ARecord)
		{
			return DoInsertRecord(AIndex, ModelIntf2Obj.ImplObjOf(ARecord));
		}
		
		protected virtual Int32 DoInsertRecord(Int32 AIndex, TGSPRecord ARecord)
		{
			Int32 vResult = 0;
			List<Int32> vNextRecordIDList = new List<Int32>();

			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			CheckReadonly();
			if (ARecord == null)
			{
				BRITETIXException.BRITETIXTableError("对象为null", this, 52);
			}
			if (ARecord.Table != this)
			{
				BRITETIXException.BRITETIXTableError("记录插入表与创建表不匹配", this, 4031);
            }
			if (ARecord.RecNo != -1)
			{
				BRITETIXException.BRITETIXTableError("记录已在表中，不允许再次插入", this, 4033);
			}
			if (AIndex < -1 || AIndex > RecordCount)
			{
				BRITETIXException.BRITETIXTableError("下标访问越界", this, 50);
			}
			if (AIndex == -1)
			{
				vResult = FRecords.Count;
			}
			else
			{
				vResult = AIndex;
			}
			Boolean vNewRecordPriPK = false;
			Int32 vTempPeekValue = FPKNewVal;
			// An ID is only handed out for a fresh edit. During undo or redo the record already
			// carries the ID it had before, so the counter must stay put.
			if (FTableSchema.PKSchema != null && Context.CommandCenter.DoCommandMode == TGSPDoCommandMode.dcmNone)
			{
				vNewRecordPriPK = ARecord.GetNullVal(FTableSchema.PKSchema);
				if (vNewRecordPriPK)
				{
					// A null primary key takes the next counter value, for example FPKNewVal 7
					// gives ID 7 and leaves the counter at 8.
					ARecord.ID = FPKNewVal;
					FPKNewVal = FPKNewVal + 1;
				}
				else if (FMode == TGSPMode.gmRuntime && FindRecord(ARecord.ID) != null)
				{
					BRITETIXException.BRITETIXTableErrorFmt(string.Format("记录ID[{0}]已存在", ARecord.ID),
						this, 4001);
				}
			}
			if (FMode == TGSPMode.gmLoad)
			{
				FRecords.Insert(vResult, ARecord);
				// Records from the insert point onward shift by one, so their RecNo is renumbered.
				// The counter is pushed past any ID it meets so later IDs cannot collide.
				for (Int32 i = vResult; i < FRecords.Count; i++)
				{
					FRecords[i].RecNo = i;
					Int32 vNextRecordID = FRecords[i].ID;
					if (vNextRecordID >= FPKNewVal) FPKNewVal = vNextRecordID + 1;
				}
			}
			else
			{
				try
				{
					TGSPRecordList vRecords = new TGSPRecordList();
                    vRecords.Add(ARecord);
					// The batch insert places the record before the record with this ID; -1 means
					// append at the end.
					if (AIndex == -1 || AIndex == FRecords.Count)
					{
						vNextRecordIDList.Add(-1);
					}
					else
					{
						vNextRecordIDList.Add(FRecords[AIndex].ID);
					}
					ContextModel.BatchInsertRecord(vRecords, vNextRecordIDList, null);
				}
				catch
				{
					// If the batch insert fails, the counter is rolled back and an assigned ID is
					// made null again, so a retry sees the same state.
					FPKNewVal = vTempPeekValue;
					if (vNewRecordPriPK)
					{
						ARecord.SetNullVal(FTableSchema.PKSchema, true);
					}
					throw;
				}
			}
			return vResult;
		}

		public virtual Boolean IsSelfDatabase(String ADatabaseName)
		{
			Boolean vResult;
			if (String.IsNullOrEmpty(ADatabaseName))
			{
				vResult = true;
			}
			else if (FTables == null)
			{
				vResult = false;
			}
			else
			{
				vResult = FTables.Database.IsSelfName(ADatabaseName);
			}
			return vResult;
		}

		public virtual bool IsSelfName(String AName)
		{
			Boolean vResult;
			if (String.IsNullOrEmpty(AName))
			{
				vResult = true;
			}
			else
			{
				String vDatabaseName, vTableName;
				BRITETIXHelper.ExtractTableName(
					AName,
					out vDatabaseName,
					out vTableName,
					TableKind == TGSPTableKind.tkNestedTable);
				
				if (FTables == null)
				{
					// A table outside a database only matches an empty name.
					vResult = String.IsNullOrEmpty(vDatabaseName) && String.IsNullOrEmpty(vTableName);
				}
				else
				{
					vResult = FTables.Database.IsSelfName(vDatabaseName);
					if (!vResult) return vResult;
					
					vResult = 
						vTableName.ToLower().Equals(this.Name.ToLower()) ||
						(!String.IsNullOrEmpty(this.AliasName) && vTableName.ToLower().Equals(this.AliasName.ToLower())) ||
						(!String.IsNullOrEmpty(this.NameSpace) && vTableName.ToLower().Equals(this.FullName.ToLower())) ||
						(!String.IsNullOrEmpty(this.NameSpace) && !String.IsNullOrEmpty(this.AliasName) && vTableName.ToLower().Equals(this.FullAliasName.ToLower()));
				}
			}
			return vResult;
		}
		
		public virtual bool IsValidDatabaseName(string ADatabaseName)
		{
			bool vResult;
			if (FTables == null) vResult = false;
			else vResult = (FTables.Database.Model.Find(ADatabaseName) != null);
			return vResult;
		}
		
		public virtual TGSPRecord Locate(String AKeyFields, Object AKeyValues)
		{
			TGSPRecord vResult = BRITETIXModelUtils.DoLocate(this, FRecords, true, AKeyFields, AKeyValues);
			return vResult;
		}
		
		public virtual TGSPRecord LocateEx(String ACondition, Int32 AFromIndex)
		{
			TGSPRecord vResult = BRITETIXModelUtils.DoLocateEx(this, FRecords, ACondition, AFromIndex);
			return vResult;
		}
		
		public virtual Boolean LogCommand()
		{
			Boolean vResult;
			if (Database != null)
			{
				vResult = FTableSchema.CommandEnable && Database.LogCommand;
			}
			else
			{
				vResult = FTableSchema.CommandEnable;
			}
			return vResult;
		}

		public virtual Object Lookup(String AKeyFields, Object AKeyValues, String AResultFields)
		{
			Object vResult;
			TGSPRecord vRecord = BRITETIXModelUtils.DoLocate(this, FRecords, true, AKeyFields, AKeyValues);
			if (vRecord == null)
			{
				vResult = null;
			}
			else
			{
				vResult = vRecord.Lookup(AResultFields);
			}
			return vResult;
		}
		
		public virtual Object LookupEx(String ACondition, String AResultFields, Int32 AFromIndex)
		{
			Object vResult;
			TGSPRecord vRecord = BRITETIXModelUtils.DoLocateEx(this, FRecords, ACondition, AFromIndex);
			if (vRecord == null)
			{
				vResult = null;
			}
			else
			{
				vResult = vRecord.Lookup(AResultFields);
			}
			return vResult;
		}
		
		/// <summary>
		/// Row numbers passed to row-reference macros are 1-based, hence the +1.
		/// </summary>
		private void Move_DoAdjustRowRefMacroForUndo(int AFromIndex, int AToIndex)
		{
			if (RowRefMacros == null) return;

			foreach (TGSPMacro iMacro in FRowRefMacros.Values)
			{
				((TGSPRowRefMacro)iMacro).OnMoveRecord(AFromIndex + 1, AToIndex + 1);
			}
		}
		
		private void Move_DoMoveRecord(Int32 AFromIndex, Int32 AToIndex)
		{
			FRecords.Move(AFromIndex, AToIndex);
			// The two indexes are swapped so the renumbering loop always runs from the lower to
			// the higher one. Only that span changes position.
			if (AFromIndex > AToIndex)
			{
				GrandSortUtils.Exchange(ref AFromIndex, ref AToIndex);
			}
			
			for (Int32 i = AFromIndex; i <= AToIndex; ++i)
			{
				FRecords[i].RecNo = i;
			}
		}
		
		private void Move_DoCheckMoveRule(TGSPRecord ARecord)
		{
			if (Context.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone ||
				TableSchema.MoveRuleDefs.Count == 0) return;

			TGSPRefProviders vTempRefProviders = new TGSPRefProviders();

			try
			{
				for (Int32 i = 0; i < FTableSchema.MoveRuleDefs.Count; ++i)
				{
					try
					{
						ARecord.Evaluate(FTableSchema.MoveRuleDefs.FList[i].Parser, vTempRefProviders);
					}
					catch{}
					
					IGEPData vValue = FTableSchema.MoveRuleDefs.FList[i].Parser.ResultData;
					if (vValue.IsInvalid || vValue.IsNull || !vValue.AsBoolean)
					{
						BRITETIXException.BRITETIXRuleError(ARecord, TableSchema.MoveRuleDefs[i].ConstraintErrMsg, -1);
					}
				}
			}
			finally
			{
				if (vTempRefProviders != null) vTempRefProviders.Dispose();
			}
		}
		
		private void Move_DoSaveAffectExprFields(
			TGSPTable ATable,
			TGSPMacro AMacro,
			TGSPAdjustExprFieldInfos AInfos)
		{
			TGSPField vField;
			TGSPCustomProvider vProvider;
			TGSPVerticeList vList = ATable.Context.ProviderCenter.GetRefByVerticeList(AMacro);
			for (Int32 i = 0; i < vList.Count; ++i)
			{
				vProvider = ((TGSPProviderVertice)vList[i]).Provider;
				BRITETIXDebug.Assert(vProvider.ProviderType == TGSPProviderType.ptField, "");
				vField = vProvider as TGSPField;
				String vDBName;
				if (vField.Database == null)
				{
					vDBName = "";
				}
				else
				{
					vDBName = vField.Database.Name;
				}
				AInfos.Add(vDBName, vField.Table.FullNameEx(), vField.FieldName,
					vField.Owner.ID, vField.Expression, vField.GetTransExpression());
			}
		}
		
		private TGSPAdjustExprFieldInfos Move_DoBuildAdjustExprFieldInfos(TGSPTable ATable,
			Int32 AFromIndex, Int32 AToIndex)
		{
			BRITETIXDebug.Assert(ATable != null, "");
			TGSPAdjustExprFieldInfos vResult = null;
			if (ATable.RowRefMacros == null) return vResult;
			
			vResult = new TGSPAdjustExprFieldInfos();
			
			Int32 i;
			TGSPRowRefMacro vMacro;
			List<TGSPMacro> vList = null;
			List<String> vOldArray = null;
			try
			{
				if (ATable.RowRefMacros != null)
				{
					vList = new List<TGSPMacro>();
					vOldArray = new List<string>();
					
					foreach (TGSPMacro iMacro in ATable.RowRefMacros.Values)
					{
						String vOld = ((TGSPRowRefMacro)iMacro).RefRows.AsString;
						// Row-reference macros take 1-based row numbers. Each macro is shifted
						// only to find which ones the move affects, and its old text is put back
						// at the end of the method, so this method leaves the macros unchanged.
						if (((TGSPRowRefMacro)iMacro).RefRows.OnMoveRecord(AFromIndex + 1, AToIndex + 1))
						{
							vList.Add(iMacro);
							vOldArray.Add(vOld);
						}
					}
				}
				
				if (vList != null)
				{
					for (i = 0; i < vList.Count; ++i)
					{
						Move_DoSaveAffectExprFields(ATable, vList[i], vResult);
					}
					
					for (i = 0; i < vList.Count; ++i)
					{
						vMacro = (TGSPRowRefMacro)vList[i];
						vMacro.RefRows.AsString = vOldArray[i];
					}
				}
			}
			finally
			{
				if (vList != null)
				{
					vList = null;
					vOldArray = null;
				}
			}
			return vResult;
		}
		
		public virtual void Move(Int32 AFromIndex, Int32 AToIndex)
		{
			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			CheckReadonly();
			if (AFromIndex == AToIndex) return;
			if (AFromIndex < 0 || AFromIndex >= RecordCount)
			{
				BRITETIXException.BRITETIXTableErrorFmt(String.Format("起始下标[{0}]越界", AFromIndex), this, 37);
			}
			if (AToIndex < 0 || AToIndex >= RecordCount)
			{
				BRITETIXException.BRITETIXTableErrorFmt(String.Format("终止下标[{0}]越界", AToIndex), this, 38);
			}
			if (FMode == TGSPMode.gmLoad)
			{
				Move_DoMoveRecord(AFromIndex, AToIndex);
				return;
			}
			// The IDs are taken before the move because undo identifies both rows by ID; indexes
			// are no longer valid once the list shifts.
			Int32 vRecID1 = FRecords[AFromIndex].ID;
			Int32 vRecID2 = FRecords[AToIndex].ID;

			TGSPRecord vRecord = FRecords[AFromIndex];
			
			// Move rules are checked before the transaction starts. A rule whose evaluation throws
			// is judged by whatever result its parser left behind, and a null, invalid or false
			// result rejects the move.
			Move_DoCheckMoveRule(vRecord);

			Context.BeginLockObservers();
			try
			{
				Context.CommandCenter.BeginTransaction();
				try
				{
					if (!DoBeforeMoveRecord(AFromIndex, AToIndex))
					{
						Context.CommandCenter.EndTransaction();
						return;
					}
				
					TGSPAdjustExprFieldInfos vInfo = null;

					switch (Context.CommandCenter.DoCommandMode)
					{
						case TGSPDoCommandMode.dcmNone:
							// For a fresh move, expression fields that refer to rows through
							// row-reference macros are recorded first, so the command can later
							// rewrite them. Undo adjusts the macros directly instead.
							vInfo = Move_DoBuildAdjustExprFieldInfos(this, AFromIndex, AToIndex);
						break;
						case TGSPDoCommandMode.dcmUndo:
							Move_DoAdjustRowRefMacroForUndo(AFromIndex, AToIndex);
						break;
					}

			        // The record is taken out of the indexes before the list moves and put back
			        // after, so the index entries match its new position.
			        FIndexFiles.RemoveRecord(vRecord);
					Move_DoMoveRecord(AFromIndex, AToIndex);
			        FIndexFiles.AddRecord(vRecord);
					// A manual move breaks the sort order, so Seek is disabled until the next
					// Sort.
					FSortFieldSchemas = null;
					
					if (vInfo != null)
					{
						vInfo.Execute(this);
					}
					
					if (CommandEnable())
					{
						TGSPMoveRecordCommand vCommand = new TGSPMoveRecordCommand(this.Database.Model);
						vCommand.UnUsed = !LogCommand();
						vCommand.RecordCommandInfo.DatabaseName = this.Database.Name;
						vCommand.RecordCommandInfo.TableName = this.FullNameEx();
						vCommand.RecordCommandInfo.RecordID = vRecID2;
						vCommand.FromRecordID = vRecID1;
						if (vInfo != null && vInfo.Count > 0)
						{
							vCommand.AdjustExprFieldCommand = vInfo;
							// Ownership of the adjust info passes to the command; it is only
							// attached when it holds entries.
							vInfo = null;
						}
						Context.CommandCenter.AddCommand(vCommand);
					}
					vInfo = null;
					
					if (FObservers != null)
					{
						Context.NotifyLockObserver(this);
						FObservers.NotifyMoveRecord(this, AFromIndex, AToIndex);
					}
					DoAfterMoveRecord(AFromIndex, AToIndex);
					
					Context.CommandCenter.EndTransaction();
				}
				catch
				{
					Context.CommandCenter.Rollback();
					throw;
				}
			}
			finally
			{
				Context.EndLockObservers();
			}
		}
		
		public virtual String FullNameEx()
		{
			String vResult = FullName;
			return vResult;
		}

		public virtual TGSPRecord NewRecord()
		{
			CheckReadonly();
			TGSPRecord vResult = CreateRecord();
			return vResult;
		}
		
		private void NewRecord_SetFieldValue(TGSPRecord ARecord, String AFieldName, String AValue)
		{
			TGSPFieldSchema vFieldSchema = 
				TableSchema.FieldSchemas.Find(AFieldName) as TGSPFieldSchema;
				
			if (vFieldSchema == null)
			{
				BRITETIXException.BRITETIXTableErrorFmt(
					String.Format("表[{0}]字段名[{1}]对应字段不存在", FullName, AFieldName), this, 22);
			}
				
			TGSPField vField = ARecord.FieldObjs(vFieldSchema.Index);
				
			if (vField.FieldSchema.FieldKind == TGSPFieldKind.fkExpr)
			{
				vField.Expression = AValue;
			}
			else
			{
				vField.Value = AValue;
			}
		}
		
		public virtual TGSPRecord NewRecord(String AFieldNames, Object AFieldValues)
		{
			CheckReadonly();
			TGSPRecord vResult = null;
			if (!(AFieldValues is ICollection))
			{
				TGSPRecord vRecord = CreateRecord();
				vResult = vRecord;
				try
				{
					Object vObj;
					if (BRITETIXHelper.VarIsNullEx(AFieldValues)) vObj = null;
					else vObj = AFieldValues;
					
					NewRecord_SetFieldValue(vRecord, AFieldNames, vObj == null ? null : vObj.ToString());
				}
				catch (BRITETIXFieldException e)
				{
					vResult = null;
					BRITETIXException.BRITETIXError(e.Message, e.ErrorCode, e);
				}
				catch
				{
					vResult = null;
					throw;
				}
			}
			else
			{
				TStringDynArray vArray = BRITETIXHelper.ExtractDelimitedStrings(AFieldNames, ';');
				if (vArray.Count != BRITETIXCommon.VarArrayLength(AFieldValues))
				{
					BRITETIXException.BRITETIXTableError("字段名和字段值个数不匹配", this, 23);
				}
				
				TGSPRecord vRecord = CreateRecord();
				vResult = vRecord;
				try
				{
					for (Int32 i = 0;i < vArray.Count;i++)
					{
						Object vElement = BRITETIXHelper.GetValueFromObjectArray(AFieldValues, i);
						Object vObj;
						if (BRITETIXHelper.VarIsNullEx(vElement)) vObj = null;
						else vObj = vElement;
						
						NewRecord_SetFieldValue(vRecord, vArray[i], vObj == null ? null : vObj.ToString());
					}
				}
				catch (BRITETIXFieldException e)
				{
					vResult = null;
					BRITETIXException.BRITETIXError(e.Message, e.ErrorCode, e);
				}
				catch
				{
					vResult = null;
					throw;
				}
			}
			return vResult;
		}

		public virtual Boolean ObserverExist(IGSPViewObserver AObserver)
		{
			if (AObserver == null)
			{
				BRITETIXException.BRITETIXTableError("对象为null", this, 52);
			}
			Boolean vResult = FObservers != null && FObservers.IndexOf(AObserver) != -1;
			return vResult;
		}

		public virtual void Pack()
		{
			if (FConditionMacros != null)
			{
				FConditionMacros.Pack();
			}
			if (FRowRefMacros != null)
			{
				FRowRefMacros.Pack();
			}
			if (FKeyValueMacros != null)
			{
				FKeyValueMacros.Pack();
			}
		}

		public virtual void PreCompile()
		{
			List<TGSPTableSchema> vList = new List<TGSPTableSchema>();
			vList.Add(FTableSchema);
			foreach (Int32 i in FTableSchema.NestedTableFields)
			{
				vList.Add((TableSchema.FieldSchemas[i] as TGSPNestedTableFieldSchema).NestedTableSchema);
			}
			Model.BuildMasterTables(vList);
		}
		
		public virtual IGSPIndexFile PrimaryIndexFile
		{
			get{ return BRITETIXModelUtils.FindPrimaryIndexFile(this); }
		}

		public virtual TGSPTable QueryTable(string ATableName)
		{
			String vDatabaseName, vTableName;
			BRITETIXHelper.ExtractTableName(ATableName, out vDatabaseName, out vTableName, false);
			TGSPTable vResult = QueryTable(vDatabaseName, vTableName);
			return vResult;
		}
		
		public virtual TGSPTable QueryTable(string ADatabaseName, string ATableName)
		{
			TGSPTable vResult;
			if (String.IsNullOrEmpty(ADatabaseName) && String.IsNullOrEmpty(ATableName))
			{
				vResult = this;
			}
			else if (FTables == null)
			{
				vResult = null;
			}
			else if (FTables.Database.IsSelfName(ADatabaseName))
			{
				if (IsSelfName(ATableName))
				{
					vResult = this;
				}
				else
				{
					vResult = FTables.Database.FindTableObj(this, ATableName);
				}
			}
			else
			{
				vResult = Model.FindTable(ADatabaseName, ATableName, this);
			}
			return vResult;
		}

		public virtual TGSPTableSchema QueryTableSchema(String ADatabaseName, String ATableName)
		{
			TGSPTableSchema vResult;
			TGSPTable vTable = QueryTable(ADatabaseName, ATableName);
			if (vTable == null)
			{
				vResult = null;
			}
			else
			{
				vResult = vTable.TableSchema;
			}
			return vResult;
		}

		public virtual TGSPDatabase QueryDatabase(String ADatabaseName)
		{
			TGSPDatabase vResult;
			if (Model == null)
			{
				vResult = null;
			}
			else
			{
				vResult = Model.Find(ADatabaseName);
			}
			return vResult;
		}
		
		public virtual Boolean KeyValueMacroCodeUsed(String ACode)
		{
			Boolean vResult = FKeyValueMacros != null && FKeyValueMacros.ContainsKey(ACode);
			return vResult;
		}
		
		public virtual void Refresh()
		{
			
		}
		
		public virtual void NotifyObserversRebuild()
		{
			if (FObservers != null)
			{
				Context.NotifyLockObserver(this);
				FObservers.NotifyRebuild(this);
			}
		}
		
		public virtual void BuildDynamicViewFilterTriggers()
		{
			if (FTableSchema.NestedTableFields != null)
			{
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
					{
						FRecords[i][iFieldIndex].AsTable.BuildDynamicViewFilterTriggers();
					}
				}
			}
			
			if (FObservers == null) return;
			
			for (Int32 i = 0; i < FObservers.Count; i++)
			{
				if (Observers.GetItems(i) is TGSPDynamicView)
				{
					(Observers.GetItems(i) as TGSPDynamicView).BuildFilterTriggers();
				}
			}
		}
		
		private void RegisterConditionMacro_RegisterAffectCondMacros(
			TGSPTable ATable, Byte AFieldIndex, TGSPMacroCondAssocInfo AAssocInfo, TGSPMacro AMacro)
		{
			if (!ATable.AffectCondMacroContainer.ContainsKey((Int32)AFieldIndex))
			{
				ATable.AffectCondMacroContainer.Add((Int32)AFieldIndex, new TGSPAffectCondMacros());
				ATable.AffectCondMacroContainer[(Int32)AFieldIndex].Add(AAssocInfo);
			}
			else if (!ATable.AffectCondMacroContainer[(Int32)AFieldIndex].ContainsKey(AMacro))
			{
				ATable.AffectCondMacroContainer[(Int32)AFieldIndex].Add(AAssocInfo);
			}
		}
		
		public virtual void RegisterConditionMacro(TGSPMacro AMacro)
		{
			TGSPConditionMacro vMacro = AMacro as TGSPConditionMacro;
			if (FConditionMacros == null)
			{
				FConditionMacros = new TGSPTableMacros(this, true);
			}
			FConditionMacros.Add(vMacro);
			if (vMacro.IsStatic) return;
			if (vMacro.ConditionParser == null) return;
			Int32 i, j;
			for (i = 0; i < vMacro.ConditionParser.VarCount; i++)
			{
				if (vMacro.ConditionParser.VarInfos[i] is TGSPRefFieldInfo)
				{
					TGSPRefFieldInfo vRef = vMacro.ConditionParser.VarInfos[i] as TGSPRefFieldInfo;
					if (vRef.FieldSchema.CanModify())
					{
						// Each field the condition reads that can change, and each changeable
						// foreign key on the path to it, is registered against the table that owns
						// it. An edit there can then find this macro. For the foreign key at
						// position j, only the keys before j form the path.
						TGSPTable vTable = GetRefTable(vRef);
						BRITETIXDebug.Assert(vTable != null, "");
						TGSPMacroCondAssocInfo vInfo = new TGSPMacroCondAssocInfo(vMacro);
						vInfo.Assign(vRef);
						RegisterConditionMacro_RegisterAffectCondMacros(vTable, vRef.FieldSchema.Index, vInfo, AMacro);
					}
					for (j = vRef.ForeignKeyCount - 1; j >= 0; j--)
					{
						if (vRef.ForeignKeys[j] != null && (vRef.ForeignKeys[j] as TGSPForeignKeyFieldSchema).CanModify())
						{
							TGSPForeignKeyFieldSchema vKeyFieldSchema = vRef.ForeignKeys[j] as TGSPForeignKeyFieldSchema;
							TGSPTable vTable = GetTableFromSchema(vKeyFieldSchema.TableSchema);
							TGSPMacroCondAssocInfo vInfo = new TGSPMacroCondAssocInfo(vMacro);
							vInfo.TableSchema = vKeyFieldSchema.TableSchema;
							for (Int32 k = 0; k < j; k++)
							{
								vInfo.AddForeignKey(vRef.ForeignKeys[k] as TGSPFieldSchema);
							}
							RegisterConditionMacro_RegisterAffectCondMacros(
								vTable, vKeyFieldSchema.Index, vInfo, AMacro);
						}
					}
				}
			}
		}
		
		public virtual IGSPExprEvaluator RegisterExpr(String AExpr)
		{
			IGSPExprEvaluator vResult = new TGSPTableExprEvaluator(AExpr, this);
			return vResult;
		}
		
		public virtual void Remove(IGSPRecord ARecord)
		{
			Delete(ARecord.RecNo);
		}
		
		public virtual void Revert(ICollection<Int32> AIDs)
		{
			if (FMode == TGSPMode.gmRuntime)
			{
				Context.BeginLockObservers();
			}

			// The records named by the IDs come first, in the given order with repeats and unknown
			// IDs dropped. All other records keep their relative order after them. RecNo and every
			// index are then rebuilt.
			BraletorHashtable vLocateHash = new BraletorHashtable();
			try
			{
				TGSPRecordList vList = new TGSPRecordList();
				foreach (Int32 vID in AIDs)
				{
					TGSPRecord vRecord = FindRecord(vID);
					if (vRecord != null && vLocateHash[vRecord] == null)
					{
						vList.Add(vRecord);
						vLocateHash.Add(vRecord, vRecord);
					}
				}
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					if (vLocateHash[FRecords[i]] == null)
					{
						vList.Add(FRecords[i]);
					}
				}
				FRecords = vList;
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					FRecords[i].RecNo = i;
				}
				for (Int32 i = 0; i < FIndexFiles.Count; i++)
				{
					((TGSPIndexFile)FIndexFiles[i]).Rebuild();
				}
			}
			finally
			{
				if (FMode == TGSPMode.gmRuntime)
				{
					NotifyObserversRebuild();
					Context.EndLockObservers();
				}
			}
		}
		
		protected Boolean RowRefEnable()
		{
			Boolean vResult = TableSchema.RowRefEnable;
			return vResult;
		}
		
		//存储记录
		public virtual void SaveToStream(Stream AStream, Boolean ASaveCalcValue)
		{
			Int64 vStartPos, vLength;
			Int32 vTemp;
			vStartPos = AStream.Position;
			vTemp = 0;
			// A zero length is written as a placeholder, then overwritten once the records are
			// written. The value excludes the 4 length bytes themselves, for example start at 100
			// and end at 160 gives 56.
			BRITETIXHelper.WriteIntToStream(AStream, vTemp);
			BRITETIXHelper.WriteBoolToStream(AStream, ASaveCalcValue);
			for (int i = 0; i < FRecords.Count; ++i)
			{
				FRecords[i].SaveToStream(AStream, ASaveCalcValue);
			}
			vLength = AStream.Position;
			vTemp = (Int32)(vLength - vStartPos - 4);
			AStream.Position = vStartPos;
			BRITETIXHelper.WriteIntToStream(AStream, vTemp);
			AStream.Position = vLength;
		}

		public virtual void LoadFromStream(Stream AStream, bool ASimpleDataIntf)
		{
			if (this.Mode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXError("当前操作只能在装载期执行", 44);
			}
			
			Clear();
			Int32 vTemp = 0;
			vTemp = BRITETIXHelper.ReadIntFromStream(AStream);
			
			// The leading Int32 holds the byte length of the table block, so reading stops at that
			// end position and not at the end of the stream.
			Int64 vEndPos = AStream.Position + vTemp;
			if (vEndPos > AStream.Length)
			{
				BRITETIXException.BRITETIXErrorFmt(String.Format("表[{0}]流读取错误", FullName), -1);
			}
			
			Boolean vCalcShown = BRITETIXHelper.ReadBoolFromStream(AStream);
			List<Int32> vList = new List<Int32>();
			List<TGSPFieldKind> vTempArray = new List<TGSPFieldKind>();

			BRITETIXModelStreamBuilder.DoBuildReadFieldInfos(this, ASimpleDataIntf, vList, vTempArray);

			Int32 vPos = 0;
			while (AStream.Position < vEndPos)
			{
				TGSPRecord vRecord = CreateRecord();
				vRecord.LoadFromStream(AStream, vCalcShown, ASimpleDataIntf, vList, vTempArray.ToArray());
				Append(vRecord);
				if (FTableSchema.PKSchema != null)
				{
					Int32 vPrimaryValue = vRecord.ID;
					if (vPrimaryValue >= FPKNewVal)
					{
						FPKNewVal = vPrimaryValue + 1;
					}
				}
				vRecord.RecNo = vPos;
				vPos++;
			}
			
			// A property table always keeps exactly one record, so an empty load adds a blank one.
			if (TableKind == TGSPTableKind.tkPropTable)
			{
				if (FRecords.Count == 0)
				{
					FRecords.Add(CreateRecord());
				}
			}
		}

		/// <summary>
		/// Compares a record with the key values field by field in sort order and returns the first
		/// non-equal result. A key entry of 1 compares the record Tag and 2 compares its level,
		/// both as Int32; any other entry is a field schema. An entry that prints as "F" flips
		/// Greater and Less for descending order.
		/// </summary>
		public virtual TCompareResult SearchCompare(IGSPRecord ARecord, Object AKeyValues)
		{
			TGSPRecord vRecord = ARecord as TGSPRecord;
			TCompareResult vResult;
			Int32 vIndex = 0;
			vResult = TCompareResult.crEqual;
			foreach (KeyValuePair<String, Object> iItem in FSortFieldSchemas)
			{
				Object vValue;
				if (AKeyValues is IList)
				{
					// A list key takes one element per sort field in step with vIndex; a scalar
					// key is compared against every sort field.
					vValue = BRITETIXHelper.GetValueFromObjectArray(AKeyValues, vIndex);
				}
				else
				{
					vValue = AKeyValues;
				}
				if (iItem.Value is Int32)
				{
					if ((Int32)iItem.Value == 1)
					{
						vResult = (TCompareResult)GrandSysUtils.CompareValue((Int32)vRecord.Tag, (Int32)vValue);
					}
					else if ((Int32)iItem.Value == 2)
					{
						vResult = (TCompareResult)GrandSysUtils.CompareValue(vRecord.Level(""), (Int32)vValue);
					}
				}
				else
				{
					vResult = (TCompareResult)vRecord.CompareFieldVal((TGSPFieldSchema)iItem.Value, vValue);
				}
				if (vResult != TCompareResult.crEqual)
				{
					if (iItem.Value.ToString().Equals("F")) // Descending
					{
						switch (vResult)
						{
							case TCompareResult.crGreaterThan:
								vResult = TCompareResult.crLessThan;
							break;
							case TCompareResult.crLessThan:
								vResult = TCompareResult.crGreaterThan;
							break;
						}
					}
					return vResult;
				}
				vIndex++;
			}
			return vResult;
		}
		
		public virtual Boolean Seek(Object AKeyValues, out Int32 AIndex, TGSPSeekOption ASeekOption)
		{
			AIndex = -1;
			
			Boolean vResult = false;
			
			if (FSortFieldSchemas == null)
			{
				// Seek needs a sort order set by Sort(String); Move, a sorted field update and
				// Sort(IComparer) all clear it, so a Seek after any of them raises error 4027.
				BRITETIXException.BRITETIXTableError("视图没有排序", this, 4027);
			}
			
			// With one sort field a bare scalar is accepted; with several, an IList holding
			// exactly one value per sort field is required, in sort order.
			if (FSortFieldSchemas.Count == 1)
			{
				if ((AKeyValues is IList) && (BRITETIXCommon.VarArrayLength(AKeyValues)) != 1)
				{
					BRITETIXException.BRITETIXTableError("字段名和字段值个数不匹配", this, 23);
				}
			}
			else if (!(AKeyValues is IList) || (BRITETIXCommon.VarArrayLength(AKeyValues) != FSortFieldSchemas.Count))
			{
				BRITETIXException.BRITETIXTableError("字段名和字段值个数不匹配", this, 23);
			}
			
			BRITETIXModelUtils.CheckKeyValues(this, FSortFieldSchemas, AKeyValues);
			// Binary search over FRecords only holds while the records are still in the order
			// FSortFieldSchemas describes.
			vResult = BRITETIXHelper.BinSearch<IGSPRecord>(FRecords, SearchCompare, AKeyValues, out AIndex, ASeekOption);
			return vResult;
		}
		
		public virtual Int32 Seek(Object AKeyValues, TGSPSeekOption ASeekOption)
		{
			Int32 vResult;
			if (!Seek(AKeyValues, out vResult, ASeekOption))
			{
				vResult = -1;
			}
			return vResult;
		}

		public virtual void SetMasterRecord()
		{
			if (FRecords.Count == 0)
				return;
			
			Int32 i, j, vFieldIndex;
			TGSPIndexFile vForeignIndexFile;
			TGSPIndexFile vPrimaryIndexFile;
			TGSPField vField;
			TGSPRecord vRecord;
			Int32 vPrimaryValue;
			Int32 vPrimaryIndex;
			TGSPRecord[] vForeignArray;
			TGSPRecord[] vPrimaryArray;
			TGSPFieldSchema vPrimarySchema;
			TGSPTable vMasterTable;
			
			foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
			{
				for (i = 0; i < FRecords.Count; i++)
				{
					FRecords[i][iFieldIndex].AsTable.SetMasterRecord();
				}
			}
			if (FTableSchema.ForeignKeyFields == null)
				return;
			
			for (i = 0; i < FTableSchema.ForeignKeyFields.Count; i++)
			{
				vFieldIndex = FTableSchema.ForeignKeyFields[i].Index;
				vForeignIndexFile = BRITETIXModelUtils.FindIndexFile(this, vFieldIndex);
				BRITETIXDebug.Assert(vForeignIndexFile != null, "");
				vMasterTable = GetTableFromSchema(FTableSchema.ForeignKeyFields[i].MasterTableSchema) as TGSPTable;
				vPrimarySchema = vMasterTable.TableSchema.PKSchema;
				vPrimaryIndexFile = BRITETIXModelUtils.FindPrimaryIndexFile(vMasterTable);
				BRITETIXDebug.Assert(vPrimaryIndexFile != null, "");
				
				vRecord = null;
				vPrimaryValue = -1;
				vPrimaryIndex = -1;
				
				vForeignArray = new TGSPRecord[FRecords.Count];
				TGSPIndexFileIterator vForeignIter = vForeignIndexFile.Iterator as TGSPIndexFileIterator;
				j = 0;
				vForeignIter.First();
				while (vForeignIter.CurrentObj() != null)
				{
					vForeignArray[j] = vForeignIter.CurrentObj();
					j = j + 1;
					vForeignIter.Next();
				}
				
				vPrimaryArray = new TGSPRecord[vMasterTable.RecordCount];
				TGSPIndexFileIterator vPrimaryIter = vPrimaryIndexFile.Iterator as TGSPIndexFileIterator;
				j = 0;
				vPrimaryIter.First();
				while (vPrimaryIter.CurrentObj() != null)
				{
					vPrimaryArray[j] = vPrimaryIter.CurrentObj();
					j = j + 1;
					vPrimaryIter.Next();
				}
				
				foreach (TGSPRecord vForeignRecord in vForeignArray)
				{
					vField = BRITETIXModelUtils.ProxyField(vForeignRecord, (Int32)vFieldIndex, false);
					if (vField.IsNull)
					{
						vField.MasterRecord = null;
					}
					else
					{
						if (vField.AsInteger != vPrimaryValue)
						{
							vPrimaryValue = vField.AsInteger;
							// Foreign records arrive in foreign key order and primary records in
							// primary key order, so a single forward merge pass links every record
							// to its master. The primary cursor only moves ahead when the key
							// value changes, which assumes every non-null foreign value exists in
							// the master.
							vPrimaryIndex = vPrimaryIndex + 1;
							while (vPrimaryIndex < vPrimaryArray.Length)
							{
								if (vPrimaryArray[vPrimaryIndex].GetIntegerVal(vPrimarySchema) != vPrimaryValue)
								{
									vPrimaryIndex = vPrimaryIndex + 1;
									continue;
								}
								else
								{
									vRecord = vPrimaryArray[vPrimaryIndex];
									break;
								}
							}
							BRITETIXDebug.Assert(vPrimaryIndex < vPrimaryArray.Length, "");
						}
						vField.MasterRecord = vRecord;
					}
				}
			}
		}
		
		private void UnRegisterMacro_UnRegisterAffectCondMacros(
			TGSPTable ATable, TGSPMacro AMacro, Byte AFieldIndex)
		{
			if (ATable.AffectCondMacroContainer.ContainsKey((Int32)AFieldIndex))
			{
				TGSPAffectCondMacros vCondMacros = ATable.AffectCondMacroContainer[(Int32)AFieldIndex];
				if (vCondMacros != null)
				{
					vCondMacros.Remove(AMacro);
					if (vCondMacros.Count == 0)
					{
						ATable.AffectCondMacroContainer.Remove((Int32)AFieldIndex);
					}
				}
			}
		}
		
		private void UnRegisterMacro_DoUnRegisterConditionMacro(TGSPConditionMacro AMacro)
		{
			Int32 i;
			for (i = Context.AffectCondMacroInfos.Count - 1; i >= 0; --i)
			{
				if (Context.AffectCondMacroInfos[i].Macro == AMacro)
				{
					Context.AffectCondMacroInfos.RemoveAt(i);
				}
			}

			if (!AMacro.IsStatic && AMacro.ConditionParser != null)
			{
				for (i = 0; i < AMacro.ConditionParser.VarCount; ++i)
				{
					if (AMacro.ConditionParser.VarInfos[i] is TGSPRefFieldInfo)
					{
						TGSPRefFieldInfo vInfo = (TGSPRefFieldInfo)AMacro.ConditionParser.VarInfos[i];
						if (vInfo.FieldSchema.CanModify())
						{
							TGSPTable vRefTable = AMacro.Table.GetRefTable(vInfo);
							BRITETIXDebug.Assert(vRefTable != null, "");
							UnRegisterMacro_UnRegisterAffectCondMacros(vRefTable, AMacro, vInfo.FieldSchema.Index);
						}
						for (Int32 j = 0; j < vInfo.ForeignKeyCount; ++j)
						{
							if (vInfo.ForeignKeys[j] != null && (vInfo.ForeignKeys[j] as TGSPForeignKeyFieldSchema).CanModify())
							{
								TGSPForeignKeyFieldSchema vForeignKey = vInfo.ForeignKeys[j] as TGSPForeignKeyFieldSchema;
								TGSPTable vRefTable = GetTableFromSchema(vForeignKey.TableSchema);
								UnRegisterMacro_UnRegisterAffectCondMacros(vRefTable, AMacro, vForeignKey.Index);
							}
						}
					}
				}
			}

			if (FConditionMacros != null)
			{
				FConditionMacros.Remove(AMacro);
				if (FConditionMacros.Count == 0) FConditionMacros = null;
			}
		}
		
		private void UnRegisterMacro_DoUnRegisterRowRefMacro(TGSPRowRefMacro AMacro)
		{
			if (FRowRefMacros != null)
			{
				FRowRefMacros.Remove(AMacro);
				if (FRowRefMacros.Count == 0) FRowRefMacros = null;
			}
		}
		
		private void UnRegisterMacro_DoUnRegisterKeyValueMacro(TGSPKeyValueMacro AMacro)
		{
			if (FKeyValueMacros != null)
			{
				FKeyValueMacros.Remove(AMacro);
				if (FKeyValueMacros.Count == 0) FKeyValueMacros = null;
			}
		}
		
		private void UnRegisterMacro_DoUnRegisterCustomMacro(TGSPCustomMacro AMacro)
		{
			if (FCustomMacros != null)
			{
				Object vKey;
				// Record custom macros are keyed by their owner record and table custom macros by
				// the table itself, as in the FCustomMacros rule above.
				if (AMacro.MacroDef.CustomMacroType == TGSPCustomMacroType.cmtRecordCustomMacro)
				{
					vKey = ((TGSPRecordCustomMacro)AMacro).OwnerRecord;
				}
				else
				{
					vKey = this;
				}
				FCustomMacros.Remove(vKey);
				if (FCustomMacros.Count == 0) FCustomMacros = null;
			}
		}
		
		public virtual void UnRegisterMacro(TGSPCustomProvider AMacro)
		{
			TGSPTableMacro vMacro = AMacro as TGSPTableMacro;
			BRITETIXDebug.Assert(vMacro.Table == this, "");
			switch (vMacro.ProviderType)
			{
				case TGSPProviderType.ptConditionMacro:
					UnRegisterMacro_DoUnRegisterConditionMacro(vMacro as TGSPConditionMacro);
				break;
				case TGSPProviderType.ptCustomMacro:
					UnRegisterMacro_DoUnRegisterCustomMacro(vMacro as TGSPCustomMacro);
				break;
				case TGSPProviderType.ptRowRefMacro:
					UnRegisterMacro_DoUnRegisterRowRefMacro(vMacro as TGSPRowRefMacro);
				break;
				case TGSPProviderType.ptKeyValueMacro:
					UnRegisterMacro_DoUnRegisterKeyValueMacro(vMacro as TGSPKeyValueMacro);
				break;
				default:
					BRITETIXDebug.Assert(false, "");
				break;
			}
		}
		
		public virtual TGSPVariableRegister VariableRegister()
		{
			TGSPVariableRegister vResult;
			if (Context == null)
				vResult = null;
			else
				vResult = Context.VariableRegister;
			return vResult;
		}
		#endregion
		
		public virtual String Version
		{
			get
			{
				return "2.3.11";
			}
		}
		
		public virtual Int32 GetCountWithCalcFieldHandledFlag()
		{
			Int32 vCount = 0;
			foreach (TGSPRecord vRecord in FRecords)
			{
				for (Int32 i = 0; i < (int)TableSchema.FieldSchemas.Count; i++)
				{
					TGSPFieldSchema vFieldSchema = FTableSchema.FieldSchemas[i];
					if (vFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
					{
						vCount += vRecord.FieldList[i].Field.AsTable.GetCountWithCalcFieldHandledFlag();
					}
					else if ((vRecord.GetFieldStatusVal(vFieldSchema) & TGSPFieldDataStatus.fdsCalcFieldHandled) == TGSPFieldDataStatus.fdsCalcFieldHandled)
					{
						vCount ++;
					}
				}
			}
			return vCount;
		}
		
		private void GetVerticeList_DoAddFieldVertices(TGSPProviderVerticeObjectList AVerticeList)
		{
			for (Int32 i = 0; i < RecordCount; ++i)
			{
				TGSPRecord vRecord = this[i];
				for (Int32 j = 0; j < FTableSchema.FieldSchemas.Count; ++j)
				{
					TGSPField vField = vRecord.FieldList[j].Field;
					if (vField != null)
					{
						if (vField.FieldKind == TGSPFieldKind.fkNestedTable)
						{
							vField.AsTable.GetVerticeList(AVerticeList);
						}
						else
						{
							TGSPProviderVertice vVertice = Context.ProviderCenter.FindVertice(vField);
							if (vVertice != null)
							{
								AVerticeList.Add(vVertice);
							}
						}
					}
				}
			}
		}
		
		private void GetVerticeList_DoAddMacroVertices(TGSPMacros AMacros,
			TGSPProviderVerticeObjectList AVerticeList)
		{
			if (AMacros == null) return;
			foreach (TGSPMacro item in AMacros.Values)
			{
				TGSPProviderVertice vVertice = Context.ProviderCenter.FindVertice(item);
				if (vVertice != null)
				{
					AVerticeList.Add(vVertice);
				}
			}
		}
		
		private void GetVerticeList_DoAddCustomMacroVertices(
			TGSPProviderVerticeObjectList AVerticeList)
		{
			if (FCustomMacros != null)
			{
				foreach (KeyValuePair<Object, TGSPMacros> vPair in FCustomMacros)
				{
					GetVerticeList_DoAddMacroVertices(vPair.Value, AVerticeList);
				}
			}
		}

		private void GetVerticeList_DoAddTableRuleVertices(TGSPRules ARules, TGSPProviderVerticeObjectList AVerticeList)
		{
			if (ARules == null) return;
			for (Int32 i = 0; i < ARules.Count; i++)
			{
				TGSPProviderVertice vVertice = Context.ProviderCenter.FindVertice(ARules[i]);
				if (vVertice != null)
				{
					AVerticeList.Add(vVertice);
				}
			}
		}
		
		private void GetVerticeList_DoAddRecordRuleVertices(TGSPRules ARules, TGSPProviderVerticeObjectList AVerticeList)
		{
			if (ARules == null) return;
			for (Int32 i = 0; i < ARules.Count; i++)
			{
				TGSPProviderVertice vVertice = Context.ProviderCenter.FindVertice(ARules[i]);
				if (vVertice != null)
				{
					AVerticeList.Add(vVertice);
				}
			}
		}

		private void GetVerticeList_DoAddEvaluatorVertices(TGSPProviderVerticeObjectList AVerticeList)
		{
			if (FEvaluators == null) return;

			foreach (DictionaryEntry vPair in FEvaluators)
			{
				TGSPMacros vMacros = vPair.Value as TGSPMacros;
				foreach (TGSPMacro iItem in vMacros.Values)
				{
					TGSPProviderVertice vVertice = Context.ProviderCenter.FindVertice(iItem);
					if (vVertice != null)
					{
						AVerticeList.Add(vVertice);
					}
				}
			}
		}
		
		private void GetVerticeList_DoAddViewFilterTriggers(TGSPProviderVerticeObjectList AVerticeList)
		{
			if (FObservers == null) return;

			for (Int32 i = 0; i < FObservers.Count; i++)
			{
				if (Observers.GetItems(i) is TGSPDynamicView)
				{
					TGSPDynamicView vDynamicView = Observers.GetItems(i) as TGSPDynamicView;
					if (vDynamicView.FilterTriggers != null)
					{
						foreach (TGSPViewFilterTrigger vFilterTrigger in vDynamicView.FilterTriggers)
						{
							TGSPProviderVertice vVertice =
								Context.ProviderCenter.FindVertice(vFilterTrigger);
							if (vVertice != null)
							{
								AVerticeList.Add(vVertice);
							}
						}
					}
				}
			}
		}

		public virtual void GetVerticeList(TGSPProviderVerticeObjectList AVerticeList)
		{
			if (Context.ProviderCenter == null) return;
			GetVerticeList_DoAddFieldVertices(AVerticeList);
			GetVerticeList_DoAddMacroVertices(
				FConditionMacros, AVerticeList);
			GetVerticeList_DoAddMacroVertices(
				FRowRefMacros, AVerticeList);
			GetVerticeList_DoAddCustomMacroVertices(
				AVerticeList);
			GetVerticeList_DoAddMacroVertices(
				FKeyValueMacros, AVerticeList);
			GetVerticeList_DoAddTableRuleVertices(
				FRules, AVerticeList);
			if (FTableSchema.ModifyRuleDefs.RecordConstraints != null)
			{
				for (Int32 i = 0;i < FRecords.Count;i++)
				{
					GetVerticeList_DoAddRecordRuleVertices(
						new TGSPRules(FRecords[i].Rules), AVerticeList);
				}
			}
			GetVerticeList_DoAddEvaluatorVertices(AVerticeList);
			GetVerticeList_DoAddViewFilterTriggers(AVerticeList);
		}
		
		private void DoCheckUnique_DoCheckNode(TGSPIndexRecordNode ANode,
			TGSPFieldSchema AFieldSchema)
		{
			BRITETIXDebug.Assert(ANode != null, "");
			// More than one record on the same non-null index node means the unique value is
			// repeated. The message comes from IsUniqueErrMsg, then DisplayName, then a default
			// text.
			if (!(ANode.IsNull) && ANode.RecordCount > 1)
			{
				if (!String.IsNullOrEmpty(AFieldSchema.IsUniqueErrMsg))
				{
					BRITETIXException.BRITETIXFieldError(AFieldSchema.IsUniqueErrMsg, ANode.Records[0][(Int32)AFieldSchema.Index], -1);
				}
				else if (!String.IsNullOrEmpty(AFieldSchema.DisplayName))
				{
					BRITETIXException.BRITETIXFieldError(AFieldSchema.DisplayName + "值不能重复", ANode.Records[0][(Int32)AFieldSchema.Index], -1);
				}
				else
				{
					ANode.Records[0].RaiseSetValException(AFieldSchema, String.Format("表[{0}]第{1}条记录数据错误："
						+ "字段[{2}]数据不唯一", FullName, ANode.Records[1].RecNo, AFieldSchema.FieldName), 4006);
				}
			}
			
			if (ANode.Left != null)
			{
				DoCheckUnique_DoCheckNode(ANode.Left, AFieldSchema);
			}
			if (ANode.Right != null)
			{
				DoCheckUnique_DoCheckNode(ANode.Right, AFieldSchema);
			}
		}
		
		protected void DoCheckUnique(TGSPFieldSchema AFieldSchema)
		{
			TGSPIndexFile vIndexFile = BRITETIXModelUtils.FindIndexFile(this, AFieldSchema.Index);
			BRITETIXDebug.Assert(vIndexFile != null, "");
			if (vIndexFile.Root != null)
			{
				DoCheckUnique_DoCheckNode(vIndexFile.Root, AFieldSchema);
			}
		}
		
		private void DoCheckForeignKey_DoCheckNode(
			TGSPIndexFile APrimaryIndexFile,
			TGSPIndexRecordNode ANode,
			TGSPFieldSchema AFieldSchema)
		{
			BRITETIXDebug.Assert(ANode != null, "");
			if (!ANode.IsNull)
			{
				Int32 vKeyValue = (ANode as TGSPIntKeyIndexRecordNode).KeyValue;
				if (APrimaryIndexFile.IntFind(vKeyValue) == null)
				{
					ANode.Records[0].RaiseSetValException(
						AFieldSchema,
						String.Format("[{0}]表外键字段[{1}]的字段值[{2}]在其主表中不存在",
							TableSchema.FullName, AFieldSchema.FieldName, vKeyValue),
						7016);
				}
			}

			if (ANode.Left != null)
			{
				DoCheckForeignKey_DoCheckNode(APrimaryIndexFile, ANode.Left, AFieldSchema);
			}
			if (ANode.Right != null)
			{
				DoCheckForeignKey_DoCheckNode(APrimaryIndexFile, ANode.Right, AFieldSchema);
			}
		}
		
		private void DoCheckForeignKey_DoCheckParentKey(
			TGSPIndexFile APrimaryIndexFile,
			TGSPFieldSchema AFieldSchema)
		{
			Int32 vID;
			Int32 vParentKeyID;
			TGSPIndexRecordNode vNode;
			foreach (TGSPRecord vRecord in FRecords)
			{
				vID = vRecord.ID;
				if (!vRecord.GetDataIsNullVal(AFieldSchema))
				{
					vParentKeyID = vRecord.GetIntegerVal(AFieldSchema);
					HashSet<Int32> vVisited = new HashSet<Int32>();
					while (true)
					{
						if (!vVisited.Add(vParentKeyID)) break;
						vNode = APrimaryIndexFile.IntFind(vParentKeyID);
						if (vNode == null)
						{
							vRecord.RaiseSetValException(
								AFieldSchema,
								String.Format("[{0}]表外键字段[{1}]的字段值[{2}]在其主表中不存在",
									Name, AFieldSchema.FieldName, vParentKeyID),
								7016);
						}
						// Walks the parent chain upward. It fails if a parent ID is missing, or if
						// the chain comes back to the record's own ID, meaning a cycle.
						if ((vNode as TGSPIntKeyIndexRecordNode).KeyValue == vID)
						{
							vRecord.RaiseSetValException(
								AFieldSchema,
								String.Format("[{0}]表外键字段[{1}]的字段值[{2}]循环引用",
									Name, AFieldSchema.FieldName, vParentKeyID),
								7017);
						}
						if (vNode.Records[0].GetDataIsNullVal(AFieldSchema)) break;
						vParentKeyID = vNode.Records[0].GetIntegerVal(AFieldSchema);
					}
				}
			}
		}
		
		protected void DoCheckForeignKey(TGSPForeignKeyFieldSchema AFieldSchema)
		{
			TGSPIndexFile vForeignIndexFile, vPrimaryIndexFile;
			vForeignIndexFile = BRITETIXModelUtils.FindIndexFile(this, AFieldSchema.Index);
			BRITETIXDebug.Assert(vForeignIndexFile != null, "");
			TGSPTable vMasterTable = GetTableFromSchema(AFieldSchema.MasterTableSchema);
			BRITETIXDebug.Assert(vMasterTable != null, "");
			vPrimaryIndexFile = BRITETIXModelUtils.FindPrimaryIndexFile(vMasterTable);
			BRITETIXDebug.Assert(vPrimaryIndexFile != null, "");
			if (vMasterTable == this)//双亲关系
			{
				DoCheckForeignKey_DoCheckParentKey(vPrimaryIndexFile, AFieldSchema);
				return;
			}
			else
			{
				if (vForeignIndexFile.Root != null)
				{
					DoCheckForeignKey_DoCheckNode(vPrimaryIndexFile, vForeignIndexFile.Root, AFieldSchema);
				}
			}
		}
		
		//清除表中的记录
		protected virtual void DoClearInRuntime()
		{
			BRITETIXDebug.Assert(FMode == TGSPMode.gmRuntime, "");
			Int32 i;
			TGSPRecordList vRecords = new TGSPRecordList();
			
			for (i = 0; i < RecordCount; ++i)
			{
				vRecords.Add(this[i]);
			}
			ContextModel.BatchRemoveRecord(vRecords);
		}

		public virtual void AddEvaluator(Object AOwner, TGSPProvider AEvaluator)
		{
			if (FEvaluators == null)
				FEvaluators = new TGSPProviderHashTable();
			FEvaluators.Add(AOwner, AEvaluator);
		}

		protected void DoSort(IComparer<IGSPRecord> ACompareFunc)
		{
			Int32 i;
			List<Int32> vSrcList = new List<Int32>();
			List<Int32> vDestList = new List<Int32>();
			// Record IDs before and after sorting are stored so the sort command can undo and redo
			// by ID.
			if (CommandEnable()) //记录初始数据，用于Undo
			{
				for (i = 0; i < FRecords.Count; i++)
				{
					vSrcList.Insert(i, FRecords[i].ID);
				}
			}
			if (FMode == TGSPMode.gmRuntime)
				Context.BeginLockObservers();
			else if (FMode == TGSPMode.gmLoad)
			{
				// In the load phase a temporary ID hash makes FindRecord fast while sorting; it is
				// dropped afterwards.
				FIDHash = new BraletorHashtable();
				for (i = 0; i < RecordCount; i++)
				{
					FIDHash.Add(this[i].ID, this[i]);
				}
			}
			try
			{
				if (ACompareFunc != null)
				{
					TGSPRecordsSorter.Execute(FRecords, ACompareFunc);
				}
				else
				{
					TGSPRecordsSorter.Execute(FRecords, FSortFieldSchemas);
				}
				for (i = 0; i < FRecords.Count; i++)
				{
					FRecords[i].RecNo = i;
				}
				if (FMode == TGSPMode.gmRuntime)
				{
					for (i = 0; i < FIndexFiles.Count; i++)
					{
						((TGSPIndexFile)FIndexFiles[i]).Rebuild();
					}
				}
			}
			finally
			{
				if (FMode == TGSPMode.gmRuntime)
				{
					this.NotifyObserversRebuild();
					Context.EndLockObservers();
				}
				else if (FMode == TGSPMode.gmLoad)
				{
					FIDHash = null;
				}
			}
			if (CommandEnable()) //组织排序后的数据，用于Redo，创建命令并执行		
			{
				for (i = 0; i < FRecords.Count; i++)
				{
					vDestList.Insert(i, FRecords[i].ID);
				}
				TGSPTableSortCommand vCommand = new TGSPTableSortCommand(Model);
				vCommand.UnUsed = !LogCommand();
				vCommand.SetData(Database.Name, FullNameEx(), vSrcList, vDestList);
				Context.CommandCenter.AddCommand(vCommand);
			}
		}

		public virtual void RemoveEvaluator(Object AOwner, TGSPProvider AEvaluator)
		{
			if (FEvaluators == null) return;
			FEvaluators.Remove(AOwner);
			if (FEvaluators.Count == 0)
				FEvaluators = null;
		}

		public virtual void Sort(String AFieldNames)
		{
			// Sorting would change the row numbers that row-reference macros point at, so it is
			// refused while any exist.
			if (RowRefMacros != null)
			{
				BRITETIXException.BRITETIXTableError("当前表存在行引用宏，不能执行排序操作", this, 4028);
			}
			BRITETIXModelUtils.ParserSortFieldNames(AFieldNames, this, ref FSortFieldSchemas);
			if (FRecords.Count > 1)
			{
				DoSort(null);
			}
		}

		public virtual void Sort(IComparer<IGSPRecord> ACompareFunc)
		{
			if (RowRefMacros != null)
			{
				BRITETIXException.BRITETIXTableError("当前表存在行引用宏，不能执行排序操作", this, 4028);
			}

			if ((ACompareFunc != null) && (FRecords.Count > 1))
			{
				try
				{
					DoSort(ACompareFunc);
				}
				finally
				{
					FSortFieldSchemas = null;
				}
			}
		}
		
		#region IGSPView成员
		
		IGSPTable IGSPView.Table
		{
			get { return Table; }
		}
		
		IGSPRecord IGSPView.this[Int32 AIndex]
		{
			get { return this[AIndex]; }
		}
		
		IGSPRecord IGSPView.NewRecord()
		{
			return NewRecord();
		}
		
		IGSPRecord IGSPView.NewRecord(String AFieldNames, Object AFieldValues)
		{
			return NewRecord(AFieldNames, AFieldValues);
		}
		
		IGSPRecord IGSPView.Locate(String AKeyFields, Object AKeyValues)
		{
			return Locate(AKeyFields, AKeyValues);
		}
		
		IGSPRecord IGSPView.LocateEx(String ACondition, Int32 AFromIndex)
		{
			return LocateEx(ACondition, AFromIndex);
		}

		public virtual IGSPRecord GetRecords(Int32 AIndex)
		{
			return this[AIndex];
		}
		#endregion
		
		#region IGSPTable成员

		IGSPModel IGSPTable.Model
		{
			get { return GetModel(); }
		}
		
		IGSPDatabase IGSPTable.Database
		{
			get { return Database; }
		}
		
		IGSPRecord IGSPTable.this[Int32 AIndex]
		{
			get { return this[AIndex]; }
		}
		
		IGSPRecord IGSPTable.NewRecord()
		{
			return NewRecord();
		}
		
		IGSPRecord IGSPTable.NewRecord(String AFieldNames, Object AFieldValues)
		{
			return NewRecord(AFieldNames, AFieldValues);
		}
		
		IGSPRecord IGSPTable.Locate(String AKeyFields, Object AKeyValues)
		{
			return Locate(AKeyFields, AKeyValues);
		}
		
		IGSPRecord IGSPTable.LocateEx(String ACondition, Int32 AFromIndex)
		{
			return LocateEx(ACondition, AFromIndex);
		}
		
		IGSPRecord IGSPTable.FindByID(Int32 APrimaryKeyID)
		{
			return FindByID(APrimaryKeyID);
		}
		
		IGSPTable IGSPTable.ExecuteSQL(String ASQLText, Boolean ASchemaOnly = false)
		{
			return ExecuteSQL(ASQLText, ASchemaOnly);
		}
		#endregion
		
		IGSPRecordList IGSPTable.CreateRecordList(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			return CreateRecordList(AFilter, AOnFilterRecord);
		}

		public virtual IGSPRecord GetMasterRecordObj(IGSPRefInfo oVarInfo)
		{
			return GetMasterRecordObj(oVarInfo as TGSPRefInfo);
		}
		
		#region IGSPTableSchemaOwner 成员

		IGSPDatabase IGSPTableSchemaOwner.Database
		{
			get { return Database; }
		}

		IGSPModel IGSPTableSchemaOwner.Model
		{
			get { return GetModel(); }
		}

		public virtual IGSPModel GetModel()
		{
			return GetModelObj();
		}

		public virtual TGSPModel GetModelObj()
		{
			if (FTables != null)
				return FTables.Model;
			return null;
	    }
		
		IGSPDatabase IGSPTableSchemaOwner.QueryDatabase(String ADatabaseName)
		{
			return QueryDatabase(ADatabaseName);
		}

		IGSPTableSchema IGSPTableSchemaOwner.QueryTableSchema(String ADatabaseName, String ATableName)
		{
			return QueryTableSchema(ADatabaseName, ATableName);
		}
		
		IGSPVariableRegister IGSPTableSchemaOwner.VariableRegister()
		{
			return VariableRegister();
		}
		#endregion
		
		IGSPRecordList IGSPView.CreateRecordList(String AFilter = "", BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			return CreateRecordList(AFilter, AOnFilterRecord);
		}

		IGSPField IGSPTable.OwnerField
		{
			get { return OwnerField; }
		}
		
		private Boolean FInLockObservers;
		private Dictionary<Int32, TGSPAffectCondMacros> FAffectCondMacroContainer =
			new Dictionary<Int32, TGSPAffectCondMacros>();
		private Boolean FInDatabase;
		private TGSPContext FContext;

		public virtual IGSPQueryIDValueEvent OnQueryIDValue
		{
			set
			{
				if (value != null)
				{
					OnQueryIDValueEvent = 
						new BRITETIXQueryIDValueEvent(value.OnQueryIDValue);
				}
				else
				{
					OnQueryIDValueEvent = null;
				}
			}
		}

		public TGSPTable(
			TGSPTables AOwner,
			IGEPEngine AGEPEngine,
			Object AInfo = null)
		{

			CheckParam(AOwner, AInfo);
			
			FTables = AOwner;
			
			FMode = TGSPMode.gmDesign;
			FRecords = new TGSPRecordList();
			FTableSchema = CreateTableSchema(AInfo);
			FIndexFiles = new TGSPIndexFiles(this);
			if (AOwner != null)
			{
				FContext = AOwner.Model.Context;
			}
		}

		protected TGSPTable()
		{
		}
		
		private void AnalyzeConditionMacroOptimization_CheckOptimization(
			TGSPConditionParser AParser,
			String AExprCaption,
			String AMacroCode,
			TDelimiterStrings AResult)
		{
			if (AParser != null)
			{
				if (AParser.OptimalParser == null)
				{
					AResult.Add(
						String.Format(" 表{0}中{1}中条件宏{2}不能优化",
							this.FullName, AExprCaption, AMacroCode));
				}
			}
		}
		
		private void AnalyzeConditionMacroOptimization_AnalyzeCalcExpr(
			TGSPParser AParser,				
			String AExprCaption,
			TDelimiterStrings AResult)
		{
			if (AParser == null) return;
			for (int j = 0; j < AParser.VarCount; ++j)
			{
				if (AParser.VarInfos[j] != null &&
					AParser.VarInfos[j] is TGSPRefConditionMacroInfo)
				{
					TGSPMacroConditionParser vParser =
						(AParser.VarInfos[j] as TGSPRefConditionMacroInfo).MacroDef.ConditionParser;
					if (vParser != null)
					{
						AnalyzeConditionMacroOptimization_CheckOptimization(
							vParser,
							AExprCaption,
							AParser.VarInfos[j].VarCode,
							AResult);
					}
				}
			}
		}

		public virtual void AnalyzeConditionMacroOptimization(TDelimiterStrings AResult)
		{
			TGSPFieldSchema vSchema = null;
			Int32 i;
			
			foreach (TGSPSchemaDef iItem in FTableSchema.FieldSchemas)
			{
				vSchema = iItem as TGSPFieldSchema;
				if (vSchema.FieldKind == TGSPFieldKind.fkCalc)
				{
					AnalyzeConditionMacroOptimization_AnalyzeCalcExpr(
						vSchema.Parser,
						String.Format("字段{0}的计算表达式", vSchema.FieldName),
						AResult);
				}
				else if (vSchema.FieldKind == TGSPFieldKind.fkNullExprData)
				{
					AnalyzeConditionMacroOptimization_AnalyzeCalcExpr(
						vSchema.Parser,
						String.Format("字段{0}的空值表达式", vSchema.FieldName),
						AResult);
				}
			}

			for (i = 0; i < TableSchema.CustomMacroDefs.Count; ++i)
			{
				AnalyzeConditionMacroOptimization_AnalyzeCalcExpr(
					TableSchema.CustomMacroDefs[i].Parser,
					String.Format("自定义宏[{0}]的宏表达式", TableSchema.CustomMacroDefs[i].Code),
					AResult);
			}
		}
		
		private Int32 OptimalForEachRecord_GetIndexFileNodeCount(
			TGSPConditionOptimalInfo AOptimalInfo)
		{
			Int32 vResult;
			TGSPIndexFile vIndexFile;
			if (AOptimalInfo.RefInfo.ForeignKeyCount == 0)
			{
				vIndexFile = BRITETIXModelUtils.FindIndexFile(
					this, AOptimalInfo.FieldSchema.Index);
			}
			else
			{
				vIndexFile = BRITETIXModelUtils.FindIndexFile(
					GetTableFromSchema(AOptimalInfo.FieldSchema.TableSchema),
					AOptimalInfo.FieldSchema.Index);
			}
			BRITETIXDebug.Assert(vIndexFile != null, "");
			vResult = vIndexFile.NodeCount;
			return vResult;
		}
		
		private void OptimalForEachRecord_GetBestOptimalInfo_DoSetBestOptimalInfo(
			TGSPConditionOptimalInfo AOptimalInfo,
			ref TGSPConditionOptimalInfo result,
			ref Int32 nBestNodeCount)
		{
			if (result == null)
			{
				result = AOptimalInfo;
				return;
			}
			// The node count of the current best is worked out lazily, only once a second
			// candidate turns up.
			if (nBestNodeCount == -1)
			{
				nBestNodeCount = OptimalForEachRecord_GetIndexFileNodeCount(result);
			}
			Int32 vNodeCount = OptimalForEachRecord_GetIndexFileNodeCount(AOptimalInfo);
			if (nBestNodeCount < vNodeCount)
			{
				result = AOptimalInfo;
				nBestNodeCount = vNodeCount;
			}
		}
		/// <summary>
		/// Picks the index to drive a condition group, in order of preference: equal or IN on this
		/// table, then range compares on this table, then equal or IN through a foreign key, then
		/// range through a foreign key. Foreign key candidates are never used for nested tables.
		/// Within one tier the candidate whose index has more nodes wins.
		/// </summary>
		private TGSPConditionOptimalInfo OptimalForEachRecord_GetBestOptimalInfo(
			TGSPConditionOptimalInfos AOptimalInfos)
		{
			BRITETIXDebug.Assert(AOptimalInfos != null, "");
			TGSPConditionOptimalInfo vResult = null;
			Int32 nBestNodeCount = -1;
			
			Int32 i;
			TGSPConditionOptimalInfo vOptimalInfo;
			
			//顺序访问，key访问
			for (i = 0; i < AOptimalInfos.OptimalInfoCount; ++i)
			{
				vOptimalInfo = AOptimalInfos[i];
				if (vOptimalInfo.CompareType == TGSPCompareType.ctEqual ||
					(vOptimalInfo.CompareType == TGSPCompareType.ctIn))
				{
					if (vOptimalInfo.RefInfo.ForeignKeyCount == 0)
					{
						OptimalForEachRecord_GetBestOptimalInfo_DoSetBestOptimalInfo(
							vOptimalInfo, ref vResult, ref nBestNodeCount);
					}
				}
			}
			if (vResult != null) return vResult;
			//顺序访问，比较访问
			for (i = 0; i < AOptimalInfos.OptimalInfoCount; ++i)
			{
				vOptimalInfo = AOptimalInfos[i];
				if (vOptimalInfo.CompareType != TGSPCompareType.ctEqual &&
					(vOptimalInfo.CompareType != TGSPCompareType.ctIn) &&
					vOptimalInfo.RefInfo.ForeignKeyCount == 0)
				{
					OptimalForEachRecord_GetBestOptimalInfo_DoSetBestOptimalInfo(
						vOptimalInfo, ref vResult, ref nBestNodeCount);
				}
			}
			if (vResult != null) return vResult;
			
			//访问主表索引
			for (i = 0; i < AOptimalInfos.OptimalInfoCount; ++i)
			{
				vOptimalInfo = AOptimalInfos[i];
				if (vOptimalInfo.CompareType == TGSPCompareType.ctEqual ||
					(vOptimalInfo.CompareType == TGSPCompareType.ctIn))
				{
					if (vOptimalInfo.RefInfo.ForeignKeyCount > 0 && this.TableKind != TGSPTableKind.tkNestedTable)
					{
						OptimalForEachRecord_GetBestOptimalInfo_DoSetBestOptimalInfo(
							vOptimalInfo, ref vResult, ref nBestNodeCount);
					}
				}
			}
			if (vResult != null) return vResult;
			//顺序访问，比较访问
			for (i = 0; i < AOptimalInfos.OptimalInfoCount; ++i)
			{
				vOptimalInfo = AOptimalInfos[i];
				if (vOptimalInfo.CompareType != TGSPCompareType.ctEqual &&
					(vOptimalInfo.CompareType != TGSPCompareType.ctIn) &&
					vOptimalInfo.RefInfo.ForeignKeyCount > 0 && this.TableKind != TGSPTableKind.tkNestedTable)
				{
					OptimalForEachRecord_GetBestOptimalInfo_DoSetBestOptimalInfo(
						vOptimalInfo, ref vResult, ref nBestNodeCount);
				}
			}

			return vResult;
		}
		
		private void OptimalForEachRecord_DoMatchOneRecord(
			TGSPRecord ARecord,
			ref Boolean AStopVisit,
			ref Int32 ATravelCount,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders)
		{
			ATravelCount = ATravelCount + 1;
			Boolean vSkip = false;
			if (ABeforeMatchRecordProc != null)
			{
				ABeforeMatchRecordProc(ARecord, AInfo, ref vSkip);
			}
			if (vSkip) return;
			
			if (AParser == null || ARecord.Match(AParser, ARefProviders))
			{
				AAfterMatchRecordProc(ARecord, AInfo, ref AStopVisit);
			}
		}
		
		private void OptimalForEachRecord_CalcNoOptimal(
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			Boolean vStopVisit = false;
			foreach (TGSPRecord vRecord in FRecords)
			{
				OptimalForEachRecord_DoMatchOneRecord(
					vRecord, ref vStopVisit,
					ref ATravelCount,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					AParser, ARefProviders);
				if (vStopVisit)
					return;
			}
		}
		
		private void OptimalForEachRecord_DoHandleOneRecord(
			TGSPRecord ARecord,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			ref Boolean AStopVisit,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			if (AMasterRecords != null)
			{
				AMasterRecords.Add(ARecord);
			}
			else if (AMatchedRecords != null)
			{
				if (!(ARecord.RecordState.Contains(TGSPRecordState.rsMatched)))
				{
					ARecord.RecordState.Add(TGSPRecordState.rsMatched);
					AMatchedRecords.Add(ARecord);
				}
			}
			else
			{
				OptimalForEachRecord_DoMatchOneRecord(
					ARecord,
					ref AStopVisit,
					ref ATravelCount,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					AParser, ARefProviders);
			}
		}
		
		private void OptimalForEachRecord_CalcEqual(
			TGSPIndexFile AIndexFile,
			Object AKeyValue,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			Int32 i;
			
			TGSPIndexRecordNode vRecordNode = AIndexFile.VarFind(AKeyValue);
			if (vRecordNode == null) return;
			
			Boolean vStopVisit = false;
			
			for (i = 0; i < vRecordNode.RecordCount; ++i)
			{
				OptimalForEachRecord_DoHandleOneRecord(
					vRecordNode.Records[i], AMasterRecords, AMatchedRecords,
					ref vStopVisit,
					AParser, ARefProviders,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					ref ATravelCount
					);
				if (vStopVisit) return;
			}
		}
		
		private void OptimalForEachRecord_CalcIn(
			TGSPIndexFile AIndexFile,
			IGEPListData AKeyValues,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			Int32 i, j;
			TGSPIndexRecordNode vRecordNode;
			Boolean vStopVisit = false;
			
			for (i = 0; i < AKeyValues.Count; ++i)
			{
				vRecordNode = AIndexFile.VarFind(AKeyValues.GetValues(i));
				if (vRecordNode != null)
				{
					for (j = 0; j < vRecordNode.RecordCount; ++j)
					{
						OptimalForEachRecord_DoHandleOneRecord(
							vRecordNode.Records[j], AMasterRecords, AMatchedRecords,
							ref vStopVisit,
							AParser, ARefProviders,
							ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
							ref ATravelCount
							);
						if (vStopVisit) return;
					}
				}
			}
		}
		
		private void OptimalForEachRecord_CalcGreaterThan(
			TGSPIndexFile AIndexFile,
			Object AKeyValue,
			Boolean AInlcudeEqual,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			TGSPIndexFileIterator vIterator = AIndexFile.Iterator as TGSPIndexFileIterator;
			if (AInlcudeEqual)
			{
				vIterator.Seek(AKeyValue, TGSPSeekFlag.sfGreaterEqual);
			}
			else
			{
				vIterator.Seek(AKeyValue, TGSPSeekFlag.sfGreaterThan);
			}
			
			Boolean vStopVisit = false;
			while (vIterator.CurrentObj() != null)
			{
				OptimalForEachRecord_DoHandleOneRecord(
					vIterator.CurrentObj(), AMasterRecords, AMatchedRecords,
					ref vStopVisit,
					AParser, ARefProviders,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					ref ATravelCount
					);
				if (vStopVisit) return;
				vIterator.Next();
			}
		}
		
		private void OptimalForEachRecord_CalcLessThan(
			TGSPIndexFile AIndexFile,
			Object AKeyValue,
			Boolean AInlcudeEqual,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			TGSPIndexFileIterator vIterator = AIndexFile.Iterator as TGSPIndexFileIterator;
			if (AInlcudeEqual)
			{
				vIterator.Seek(AKeyValue, TGSPSeekFlag.sfLessEqual);
			}
			else
			{
				vIterator.Seek(AKeyValue, TGSPSeekFlag.sfLessThan);
			}
			
			Boolean vStopVisit = false;
			while (vIterator.CurrentObj() != null)
			{
				OptimalForEachRecord_DoHandleOneRecord(
					vIterator.CurrentObj(), AMasterRecords, AMatchedRecords,
					ref vStopVisit,
					AParser, ARefProviders,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					ref ATravelCount
					);
				if (vStopVisit) return;
				// The less-than scan walks backward from the bound, so records arrive in
				// descending key order.
				vIterator.Prior();
			}
		}

		private void OptimalForEachRecord_CalcRange(
			TGSPIndexFile AIndexFile,
			Object AFromKeyValue,
			Object AToKeyValue,
			Boolean AFromEqual,
			Boolean AToEqual,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			TGSPIndexFileIterator vIterator = AIndexFile.Iterator as TGSPIndexFileIterator;
			if (AToEqual)
			{
				vIterator.Seek(AToKeyValue, TGSPSeekFlag.sfLessEqual);
			}
			else
			{
				vIterator.Seek(AToKeyValue, TGSPSeekFlag.sfLessThan);
			}
			// The end record is found first. If nothing lies at or below the upper bound, the
			// range is empty. The walk up from the lower bound stops when it reaches that end
			// record.
			if (vIterator.CurrentObj() == null) return;
			TGSPRecord vLastRecord = vIterator.CurrentObj();
			
			if (AFromEqual)
			{
				vIterator.Seek(AFromKeyValue, TGSPSeekFlag.sfGreaterEqual);
			}
			else
			{
				vIterator.Seek(AFromKeyValue, TGSPSeekFlag.sfGreaterThan);
			}
			
			Boolean vStopVisit = false;
			while (vIterator.CurrentObj() != null)
			{
				OptimalForEachRecord_DoHandleOneRecord(
					vIterator.CurrentObj(), AMasterRecords, AMatchedRecords,
					ref vStopVisit,
					AParser, ARefProviders,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					ref ATravelCount
					);
				if (vStopVisit) return;
				if (vIterator.CurrentObj() == vLastRecord) return;
				vIterator.Next();
			}
		}
		
		private void OptimalForEachRecord_DoHandleDetailRecords(
			TGSPConditionOptimalInfo AOptimalInfo,
			TGSPRecordList AMasterRecords,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount)
		{
			TGSPRecordList vTempDetailRecords = new TGSPRecordList();
			foreach (TGSPRecord iItem in AMasterRecords)
			{
				iItem.DoGetDetailRecords(TableSchema, AOptimalInfo.RefInfo, vTempDetailRecords);
			}
			Int32 i;
			if (AMatchedRecords == null)
			{
				Boolean vStopVisit = false;
				for (i = 0; i < vTempDetailRecords.Count; ++i)
				{
					OptimalForEachRecord_DoMatchOneRecord(
						vTempDetailRecords[i],
						ref vStopVisit,
						ref ATravelCount,
						ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
						AParser, ARefProviders);
					if (vStopVisit)
						return;
				}
			}
			else
			{
				TGSPRecord vRecord;
				for (i = 0; i < vTempDetailRecords.Count; ++i)
				{
					vRecord = vTempDetailRecords[i];
					if (!(vRecord.RecordState.Contains(TGSPRecordState.rsMatched)))
					{
						//未匹配状态
						vRecord.RecordState.Add(TGSPRecordState.rsMatched);
						AMatchedRecords.Add(vRecord);
					}
				}
			}
		}
		
		private void OptimalForEachRecord_DoHandleCompare(
			TGSPConditionOptimalInfo AOptimalInfo,
			TGSPRecordList AMatchedRecords,
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			ref Int32 ATravelCount,
			ref Boolean AOrderByRecNo)
		{
			TGSPIndexFile vIndexFile;
			TGSPRecordList vMasterRecords;
			if (AOptimalInfo.RefInfo.ForeignKeyCount == 0)
			{
				vMasterRecords = null;
				vIndexFile = BRITETIXModelUtils.FindIndexFile(this, AOptimalInfo.FieldSchema.Index);
			}
			else
			{
				TGSPTable vMasterTable = GetRefTable(AOptimalInfo.RefInfo);
				vIndexFile = BRITETIXModelUtils.FindIndexFile(vMasterTable, AOptimalInfo.FieldSchema.Index);
				vMasterRecords = new TGSPRecordList();
			}
			BRITETIXDebug.Assert(vIndexFile != null, "");
			
			 try
			{
				switch (AOptimalInfo.CompareType)
				{
					case TGSPCompareType.ctEqual:
						OptimalForEachRecord_CalcEqual(
							vIndexFile, AOptimalInfo.FromValue.AsVariant,
							vMasterRecords, AMatchedRecords,
							AParser, ARefProviders,
							ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
							ref ATravelCount);
					break;
					case TGSPCompareType.ctIn:
						OptimalForEachRecord_CalcIn(
							vIndexFile, AOptimalInfo.FromValue as IGEPListData,
							vMasterRecords, AMatchedRecords,
							AParser, ARefProviders,
							ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
							ref ATravelCount);
					break;
					case TGSPCompareType.ctGreaterThan:
					case TGSPCompareType.ctGreaterEqual:
						OptimalForEachRecord_CalcGreaterThan(
							vIndexFile, AOptimalInfo.FromValue.AsVariant,
							AOptimalInfo.FromEqual,
							vMasterRecords, AMatchedRecords,
							AParser, ARefProviders,
							ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
							ref ATravelCount);
					break;
					case TGSPCompareType.ctLessThan:
					case TGSPCompareType.ctLessEqual:
						OptimalForEachRecord_CalcLessThan(
							vIndexFile, AOptimalInfo.ToValue.AsVariant,
							AOptimalInfo.ToEqual,
							vMasterRecords, AMatchedRecords,
							AParser, ARefProviders,
							ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
							ref ATravelCount);
					break;
					case TGSPCompareType.ctRange:
						OptimalForEachRecord_CalcRange(
							vIndexFile, (AOptimalInfo.FromValue.AsVariant), AOptimalInfo.ToValue.AsVariant,
							AOptimalInfo.FromEqual, AOptimalInfo.ToEqual,
							vMasterRecords, AMatchedRecords,
							AParser, ARefProviders,
							ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
							ref ATravelCount);
					break;
				}
				if (vMasterRecords != null)
				{
					OptimalForEachRecord_DoHandleDetailRecords(
						AOptimalInfo, vMasterRecords, AMatchedRecords,
						AParser, ARefProviders,
						ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
						ref ATravelCount);
					// Results reached through master records, collected lists, or any compare
					// other than equal do not come out in RecNo order, so the caller must re-sort
					// if it needs that order.
					AOrderByRecNo = false;
				}
				else
				{
					if (AMatchedRecords != null)
					{
						AOrderByRecNo = false;
					}
					else
					{
						if (AOptimalInfo.CompareType != TGSPCompareType.ctEqual)
						{
							AOrderByRecNo = false;
						}
					}
				}
			}
			finally
			{
				if (vMasterRecords != null)
				{
					vMasterRecords = null;
				}
			}
		}
		
		public virtual void OptimalForEachRecord(
			TGSPConditionParser AParser,
			TGSPRefProviders ARefProviders,
			MatchRecord ABeforeMatchRecordProc,
			MatchRecord AAfterMatchRecordProc,
			Object AInfo,
			out Boolean AOrderByRecNo,
			out Int32 ATravelCount)
		{
			BRITETIXDebug.Assert(AAfterMatchRecordProc != null, "");
			ATravelCount = 0;
			AOrderByRecNo = true;
			
			TGSPConditionOptimalInfo[] vInfoArray;
			Int32 i;
			// Every condition group must produce an index choice; if any group has none, the whole
			// scan falls back to a full pass over FRecords.
			if (AParser == null || AParser.OptimalParser == null)
			{
				vInfoArray = null;
			}
			else
			{
				vInfoArray = new TGSPConditionOptimalInfo[AParser.OptimalParser.OptimalInfoContainer.Count];
				for (i = 0; i < AParser.OptimalParser.OptimalInfoContainer.Count; ++i)
				{
					vInfoArray[i] = OptimalForEachRecord_GetBestOptimalInfo(AParser.OptimalParser.OptimalInfoContainer[i]);
					if (vInfoArray[i] == null)
					{
						vInfoArray = null;
						break;
					}
				}
			}
			if (vInfoArray == null)
			{
				OptimalForEachRecord_CalcNoOptimal(
					AParser,
					ARefProviders,
					ABeforeMatchRecordProc,
					AAfterMatchRecordProc,
					AInfo,
					ref ATravelCount);
				return;
			}
			
			// A single non-IN condition is visited straight off its index. Several groups, or an
			// IN condition, collect records into a list first, marked rsMatched so that each
			// record is matched only once.
			if (vInfoArray.Length == 1 && vInfoArray[0].CompareType != TGSPCompareType.ctIn)
			{
				OptimalForEachRecord_DoHandleCompare(
					vInfoArray[0], null, AParser, ARefProviders,
					ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
					ref ATravelCount, ref AOrderByRecNo);
				return;
			}
			
			Boolean vStopVisit;
			TGSPRecordList vMatchedRecords = new TGSPRecordList();
			try
			{
				for (i = vInfoArray.GetLowerBound(0); i <= vInfoArray.GetUpperBound(0); i++)
				{
					OptimalForEachRecord_DoHandleCompare(
						vInfoArray[i], vMatchedRecords, AParser, ARefProviders,
						ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
						ref ATravelCount, ref AOrderByRecNo);
				}
				vStopVisit = false;
				for (i = 0; i < vMatchedRecords.Count; ++i)
				{
					OptimalForEachRecord_DoMatchOneRecord(
						vMatchedRecords[i], ref vStopVisit,
						ref ATravelCount,
						ABeforeMatchRecordProc, AAfterMatchRecordProc, AInfo,
						AParser, ARefProviders);
					if (vStopVisit)
						break;
				}
			}
			finally
			{
				// The rsMatched mark is cleared in finally because it lives on the records
				// themselves and would otherwise hide them from later scans.
				for (i = 0; i < vMatchedRecords.Count; ++i)
				{
					vMatchedRecords[i].RecordState.Remove(TGSPRecordState.rsMatched);
				}
				vMatchedRecords = null;
			}
		}

		public static Boolean operator ==(TGSPTable a, TGSPTable b)
		{
			return Equals(a, b);
		}
		
		public static Boolean operator !=(TGSPTable a, TGSPTable b)
		{
			return !(Equals(a, b));
		}
		
		public static Boolean operator ==(TGSPTable a, IGSPTable b)
		{
			return Equals(a, b);
		}
		
		public static Boolean operator !=(TGSPTable a, IGSPTable b)
		{
			return !(Equals(a, b));
		}
		
		public static Boolean operator ==(IGSPTable a, TGSPTable b)
		{
			return Equals(a, b);
		}
		
		public static Boolean operator !=(IGSPTable a, TGSPTable b)
		{
			return !(Equals(a, b));
		}
		
		public virtual IGSPVarInfo AnalyzeVarCode(String AVarCode)
		{
			IGSPVarInfo vResult;
			
			try
			{
				TGSPParser vTempParser = TGSPParserFactory.CreateParser(AVarCode, true, false, this);
				if (vTempParser.Root == null || vTempParser.Root.NodeType != TGEPNodeType.ntVar)
				{
					vResult = null;
				}
				else
				{
					vResult = new TGSPVarInfo(vTempParser);
				}
			}
			catch
			{
				vResult = null;
			}
			return vResult;
		}
		
		public virtual Int32 Append(IGSPRecord ARecord)
		{
			Int32 vResult = Insert(-1, ARecord);
			return vResult;
		}

		public virtual void Append(ICollection<IGSPRecord> ARecords)
		{
			TGSPRecordList vRecords = ARecords as TGSPRecordList ?? new TGSPRecordList(ARecords);
			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			CheckReadonly();

			foreach (IGSPRecord iItem in vRecords)
			{
				if (iItem == null)
				{
					BRITETIXException.BRITETIXTableError("记录接口不能为空", this, 66);
				}
				if (iItem.Table != this)
				{
					BRITETIXException.BRITETIXTableError("记录插入表与创建表不匹配", this, 4031);
				}
				if (iItem.RecNo != -1)
				{
					BRITETIXException.BRITETIXTableError("记录已在表中，不允许再次插入", this, 4033);
				}
			}

			Int32 vSrcPeekValue;
			BraletorHashtable vHashList;
			Int32 vID;
			Int32 vIndex;
			TGSPIndexFile vPrimaryIndexFile;
			TGSPRecordList vDoNullPKRecords;
			
			// The counter is saved here and restored in the catch, together with nulling the
			// primary keys assigned in this call, so a failed batch leaves no gaps and no half-set
			// IDs.
			vSrcPeekValue = FPKNewVal;
			vDoNullPKRecords = new TGSPRecordList();
			try
			{
				if (FTableSchema.PKSchema != null)
				{
					vIndex = FPKNewVal;
					if (FMode == TGSPMode.gmRuntime)
					{
						// At runtime every explicit ID is checked against the primary index and
						// against the other records in this batch before any null key is filled.
						// Null keys then get numbers above the largest explicit ID, for example
						// counter 5 with explicit IDs 9 and 3 gives the null keys 10, 11 and so
						// on.
						vPrimaryIndexFile = FIndexFiles.Find(FTableSchema.PKSchema.Index);
						vHashList = new BraletorHashtable();
						foreach (TGSPRecord iRecord in vRecords)
						{
							if (iRecord.GetNullVal(FTableSchema.PKSchema))
							{
								vDoNullPKRecords.Add(iRecord);
							}
							else
							{
								vID = iRecord.GetIntegerVal(FTableSchema.PKSchema);
								if (vPrimaryIndexFile.IntFind(vID) != null || vHashList[vID] != null)
								{
									BRITETIXException.BRITETIXTableErrorFmt(string.Format("记录ID[{0}]已存在", vID),
										this, 4001);
								}
								vHashList.Add(vID, 0);
								if (vID >= vIndex)
								{
									vIndex = vID + 1;
								}
							}
						}
						foreach (TGSPRecord iRecord in vDoNullPKRecords)
						{
							iRecord.SetIntegerVal(FTableSchema.PKSchema, vIndex);
							vIndex++;
						}
					}
					else
					{
						// In the load phase null keys are numbered from the counter in list order,
						// and duplicate checks are skipped.
						foreach (TGSPRecord iRecord in vRecords)
						{
							if (iRecord.GetNullVal(FTableSchema.PKSchema))
							{
								vDoNullPKRecords.Add(iRecord);
								iRecord.SetIntegerVal(FTableSchema.PKSchema, vIndex);
								vIndex++;
							}
						}
					}
				}
				ContextModel.BatchInsertRecord(vRecords);
			}
			catch
			{
				foreach (TGSPRecord iRecord in vDoNullPKRecords)
				{
					iRecord.SetNullVal(FTableSchema.PKSchema, true);
				}
				FPKNewVal = vSrcPeekValue;
				throw;
			}
		}
		
		public virtual void AppendFrom(IGSPTable ASource)
		{
			if (ASource.RecordCount == 0) return;
			
			if (TableKind == TGSPTableKind.tkPropTable && RecordCount > 0)
			{
				BRITETIXException.BRITETIXTableError("属性表不允许插入记录", this, 4020);
			}
			
			CheckReadonly();
			
			TGSPRecordList vRecords;
			TGSPTable vTable = ModelIntf2Obj.ImplObjOf(ASource);
			
			if (vTable.TableSchema.ParentKeyFields == null || FTableSchema.PKSchema == null)
			{
				AppendFrom(vTable.Records);
				return;
			}

			//有父子关系，这样插入需要把新ID加入让父子关系的内容刷新
			vRecords = DoBuildAppendRecords(vTable.Records);
			for (Int32 i = 0; i < vTable.TableSchema.ParentKeyFields.Count; i++)
			{
				Int32 vPrimaryKeyID;
				TGSPFieldSchema vSourceMasterFieldSchema = vTable.TableSchema.ParentKeyFields[i];
				TGSPFieldSchema vForeignFieldSchema =
					FTableSchema.FieldSchemas.Find(vSourceMasterFieldSchema.FieldName) as TGSPFieldSchema;
				if (vForeignFieldSchema == null && !String.IsNullOrEmpty(vSourceMasterFieldSchema.AliasName))
				{
					vForeignFieldSchema = 
						FTableSchema.FieldSchemas.Find(vSourceMasterFieldSchema.AliasName) as TGSPFieldSchema;
				}
				
				//设计期不能增加与子表相关的字段
				if (vForeignFieldSchema == null ||
					vForeignFieldSchema.FieldKind != TGSPFieldKind.fkForeignKey ||
					(vForeignFieldSchema as TGSPForeignKeyFieldSchema).MasterTableSchema != TableSchema)
					continue;
				for (Int32 j = 0; j < vTable.RecordCount; j++)
				{
					TGSPRecord vForeignRecord = vTable[j];
					if (vForeignRecord.GetNullVal(vSourceMasterFieldSchema))
						continue;
					TGSPRecord vRecord = vTable.FindRecord(vForeignRecord.GetIntegerVal(vSourceMasterFieldSchema));
					if (vRecord == null) continue;

					vPrimaryKeyID = vRecords[vRecord.RecNo].ID;
					vRecords[j].SetIntegerVal(vForeignFieldSchema, vPrimaryKeyID);
				}
			}
			ContextModel.BatchInsertRecord(vRecords);
		}

		public virtual void AppendFrom(ICollection<IGSPRecord> ASource)
		{
			TGSPRecordList vSource = new TGSPRecordList(ASource);
			if (vSource == null || vSource.Count == 0) return;
			
			if (TableKind == TGSPTableKind.tkPropTable && RecordCount > 0)
			{
				BRITETIXException.BRITETIXTableError("属性表不允许插入记录", this, 4020);
			}
			
			CheckReadonly();
			
			TGSPRecordList vRecords = DoBuildAppendRecords(vSource);
			ContextModel.BatchInsertRecord(vRecords);
		}
		
		private Boolean DoBuildAppendRecords_IsSameTableRecords(TGSPRecordList ASource)
		{
			Boolean vResult;
			TGSPTable vSourceTable = ASource[0].Table;
			vResult = false;
			foreach (IGSPRecord iItem in ASource)
			{
				if (iItem == null)
				{
					BRITETIXException.BRITETIXTableError("记录接口不能为空", this, 66);
				}
				if (iItem.Table != vSourceTable) 
					return vResult;
			}
			vResult = true;
			return vResult;
		}
		
		private TGSPFieldSchema DoBuildAppendRecords_GetSourceFieldSchema(
			TGSPFieldSchema AFieldSchema, TGSPRecord ASourceRecord)
		{
			TGSPFieldSchema vResult;
			// At runtime calculated fields are not copied and get their values by recalculation;
			// otherwise the source field is matched by OriginName when set, else by FieldName.
			if (AFieldSchema.FieldKind == TGSPFieldKind.fkCalc && Mode == TGSPMode.gmRuntime)
			{
				vResult = null;
			}
			else
			{
				String vFieldName;
				if (AFieldSchema.OriginName == null || AFieldSchema.OriginName.Equals(""))
				{
					vFieldName = AFieldSchema.FieldName;
				}
				else
				{
					vFieldName = AFieldSchema.OriginName;
				}
				vResult = ASourceRecord.Table.TableSchema.FieldSchemas.Find(vFieldName) as TGSPFieldSchema;
			}
			return vResult;
		}
		
		protected TGSPRecordList DoBuildAppendRecords(TGSPRecordList ASource)
		{
			TGSPRecordList vResult = new TGSPRecordList();
			if (ASource.Count == 0) return vResult;
			
			// When every source record comes from one table, the source field mapping is resolved
			// once; otherwise it is looked up per record.
			Boolean vSameTable = DoBuildAppendRecords_IsSameTableRecords(ASource);
			
			//构建与本表对应的记录字段
			List<TGSPFieldSchema> vFieldArray = new List<TGSPFieldSchema>();

			if (vSameTable)
			{
				for (int i = 0; i < TableSchema.FieldSchemas.Count; i++)
				{
					vFieldArray.Add(DoBuildAppendRecords_GetSourceFieldSchema(
						FTableSchema.FieldSchemas[i], ASource[0]));
				}
			}
			
			BraletorHashtable vSrcRecordIDHashList = null;
			//默认用户主键情况下的主键计数器的值
			Int32 vNewPeekValue = 0;
			TGSPFieldSchema vPrimaryKeyFieldSchema = this.FTableSchema.PKSchema;
			if (vPrimaryKeyFieldSchema != null)
			{
				vNewPeekValue = FPKNewVal;
				TGSPFieldSchema vTempFieldSchema;
				Int32 vTempValue;
				if (vSameTable)
				{
					vTempFieldSchema = vFieldArray[vPrimaryKeyFieldSchema.Index];
					if (vTempFieldSchema != null)
					{
						foreach (TGSPRecord iRecord in ASource)
						{
							vTempValue = iRecord.GetIntegerVal(vTempFieldSchema);
							if (vTempValue >= vNewPeekValue)
							{
								vNewPeekValue = vTempValue + 1;
							}
						}
					}
				}
				else
				{
					foreach (TGSPRecord iRecord in ASource)
					{
						vTempFieldSchema = DoBuildAppendRecords_GetSourceFieldSchema(vPrimaryKeyFieldSchema, iRecord);
						vTempValue = iRecord.GetIntegerVal(vTempFieldSchema);
						if (vTempValue >= vNewPeekValue)
						{
							vNewPeekValue = vTempValue + 1;
						}
					}
				}
				
				// Holds the IDs already in the table plus every ID given out during this build. A
				// source ID that is already taken is replaced by the next counter value.
				vSrcRecordIDHashList = new BraletorHashtable();
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					vSrcRecordIDHashList.Add(FRecords[i].ID, 0);
				}
			}
			
			TGSPFieldSchema vFieldSchema;
			TGSPFieldSchema vSourceFieldSchema;

			try
			{
				foreach (TGSPRecord iRecord in ASource)
				{
					TGSPRecord vRecord = CreateRecord();
					vResult.Add(vRecord);
					
					for (Int32 vPos = 0; vPos < TableSchema.FieldSchemas.Count; ++vPos)
					{
						vFieldSchema = FTableSchema.FieldSchemas[vPos];
						if (vSameTable)
						{
							vSourceFieldSchema = vFieldArray[vPos];
						}
						else
						{
							vSourceFieldSchema = DoBuildAppendRecords_GetSourceFieldSchema(vFieldSchema, iRecord);
						}
						if (vFieldSchema == vPrimaryKeyFieldSchema && vPrimaryKeyFieldSchema != null)
						{
							//如果主键用户定义时以指定的方式取值，如果如果主键的定义为非维护则使用默认的方式产生新ID
							Int32 vID;
							if (vSourceFieldSchema == null || iRecord.GetInvalidVal(vSourceFieldSchema)
								|| iRecord.GetNullVal(vSourceFieldSchema))
							{
								// When the source has no usable key, the ID CreateRecord already
								// gave the new record is kept unless it clashes.
								vID = vRecord.GetIntegerVal(vFieldSchema);
								if (vSrcRecordIDHashList[vID] != null)
								{
									//有重复，重新赋值vNewPeekValue
									vID = vNewPeekValue;
									vNewPeekValue++;
								}
								else
								{
									//确保产生的ID值是有效的
									if (vID >= vNewPeekValue)
									{
										vNewPeekValue = vID + 1;
									}
								}
							}
							else
							{
								vID = iRecord.GetIntegerVal(vSourceFieldSchema);
								if (vSrcRecordIDHashList[vID] != null)
								{
									//有重复，重新赋值vNewPeekValue
									vID = vNewPeekValue;
									vNewPeekValue++;
								}
							}
							
							vRecord.SetIntegerVal(FTableSchema.FieldSchemas[vPos], vID);
							vSrcRecordIDHashList.Add(vID, 0);
						}
						else if (vSourceFieldSchema != null)
						{
							//特殊处理源记录就是本记录的情况
							if (vFieldSchema == vSourceFieldSchema)
							{
								vRecord.Fields(vPos).Assign(
									iRecord.Fields(vSourceFieldSchema.Index));
							}
							else
							{
								vRecord.Fields(vPos).Assign(
									BRITETIXModelUtils.ProxyField(iRecord, vSourceFieldSchema.Index, false));
							}
						}
					}
				}
				vSrcRecordIDHashList = null;
			}
			catch
			{
				vResult = null;
				vSrcRecordIDHashList = null;
				throw;
			}
			return vResult;
		}
		
		public virtual void AssignData(TGSPTable ASource)
		{
			if (RecordCount > 0) Clear();
			AppendFrom(ASource);
		}
		
		public virtual void AttachObserver(IGSPViewObserver AObserver)
		{
			if (FObservers == null)
			{
				if (FInLockObservers)
				{
					FObservers = new TGSPViewObserverList(1);
				}
				else
				{
					FObservers = new TGSPViewObserverList(0);
				}
			}
			FObservers.Attach(AObserver);
		}
		
		public virtual void AttachRecordValueFieldsToTableMacro(
			IGSPRecord ARecord, Object AMacro, ref Boolean AStopVisit)
		{
			FContext.ProviderCenter.AddRelation(
				(ARecord as TGSPRecord).FieldObjs((AMacro as TGSPTableMacro).ValueFieldSchema.Index),
				AMacro as TGSPTableMacro);
		}
		
		public virtual void BeginPauseEvents()
		{
			FPauseEventsCount += 1;
		}
		
		public virtual void BuildParsers()
		{
			TGSPRuleDef vDef;
			TGSPProviderHashNode vItem;
			
			if (FTableSchema.ModifyRuleDefs.TableConstraints != null)
			{
				if (FRules != null)
				{
					FRules.Clear();
				}
				else
				{
					FRules = new TGSPRules();
				}
				for (Int32 i = 0; i < FTableSchema.ModifyRuleDefs.TableConstraints.Count; i++)
				{
					vDef = FTableSchema.ModifyRuleDefs.TableConstraints[i];
					TGSPRule vRule = new TGSPTableRule(this, vDef);
					FRules.Add(vRule);
				}
			}
			if (FEvaluators != null)
			{
				foreach (Object vValue in FEvaluators.Values)
				{
					vItem = vValue as TGSPProviderHashNode;
					if (vItem != null)
					{
						for (Int32 i = 0; i < vItem.ProviderCount; i++)
						{
							vItem.Providers[i].BuildParser();
						}
					}
				}
			}
			foreach (TGSPRecord vRecord in FRecords)
			{
				vRecord.BuildParsers(true);
			}
		}

		protected void BuildIndexFiles()
		{
			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}

			FIndexFiles.Build();
			foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
			{
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					FRecords[i][iFieldIndex].AsTable.BuildIndexFiles();
				}
			}
		}
		
		public virtual void BuildRefByCalcFields()
		{
			for (Int32 i = 0; i < FRecords.Count; i++)
			{
				for (Int32 j = 0; j < FTableSchema.FieldSchemas.Count; j++)
				{
					switch (FTableSchema.FieldSchemas[j].FieldKind)
					{
						case TGSPFieldKind.fkCalc:
							continue;
						case TGSPFieldKind.fkNullExprData:
							continue;
						case TGSPFieldKind.fkNestedTable:
							ModelIntf2Obj.ImplObjOf((IGSPField)FRecords[i][j]).AsTable.BuildRefByCalcFields();
							continue;
					}
					if (
						Context.ProviderCenter.CalcFieldSchemaGraph.Find(FTableSchema.FieldSchemas[j]) != null)
					{
						Context.ProviderCenter.AffectCalcFields.Add(FRecords[i][j]);
					}
				}
			}
		}

		protected virtual void CheckParam(TGSPTables AOwner, Object AInfo)
		{
		}
		
		public virtual void CheckReadonly()
		{
			if (FMode == TGSPMode.gmRuntime && Readonly)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在只读模式下执行", this, 62);
			}

			// Data changes are refused inside event handlers that run during undo or redo.
			if (FTables != null && FTables.Database.Model.InDoEvents() &&
				Context.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在Undo Redo下的触发器中执行", this, 78);
			}
		}

		public virtual Boolean CheckRefTable(TGSPTable ATable)
		{
			Boolean vResult;
			Int32 i;
			for (i = 0; i < FTableSchema.RefTableNames.Count; ++i)
			{
				String vTableName;
				if (FTableSchema.RefTableNames[i].IndexOf('.') == -1 && FTables != null)
				{
					vTableName = BRITETIXHelper.MergeTableName(
						Database.Name, FTableSchema.RefTableNames[i]);
				}
				else
				{
					vTableName = FTableSchema.RefTableNames[i];
				}
				if (ATable.IsSelfName(vTableName))
				{
					vResult = true;
					return vResult;
				}
			}
			vResult = false;
			return vResult;
		}
		
		//运行期检验数据合法性
		public virtual void CheckValidaty()
		{
			if (Mode != TGSPMode.gmRuntime)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在运行期执行", this, 46);
			}
			//检查重复
			if (FRecords.Count > 1)
			{
				foreach (TGSPFieldSchema vSchema in FTableSchema.FieldSchemas)
				{
					if (vSchema.IsUnique)
					{
						DoCheckUnique(vSchema);
					}
				}
			}

			//检查外键关系
			if (FTableSchema.ForeignKeyFields != null)
			for (Int32 i = 0; i < FTableSchema.ForeignKeyFields.Count; ++i)
			{
				DoCheckForeignKey(FTableSchema.ForeignKeyFields[i]);
			}
			//检查字段约束
			foreach (TGSPRecord vRecord in FRecords)
			{
				for (Int32 i = 0; i < vRecord.FieldCount; ++i)
				{
					try
					{
						BRITETIXModelUtils.ProxyField(vRecord, i, true).
							CheckConstraint(false);
					}
					finally
					{
						BRITETIXModelUtils.UnLockProxyField(this, i);
					}
				}
			}
			foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
			{
				for (Int32 i = 0; i < FRecords.Count; i++)
				{
					FRecords[i][iFieldIndex].AsTable.CheckValidaty();
				}
			}
		}
		
		//清除表中的记录
		public virtual void Clear()
		{
			CheckReadonly();
			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			else if (FMode == TGSPMode.gmLoad)
			{
				FRecords.Clear();
			}
			else if (FRecords.Count > 0)
			{
				TGSPRecordList vRecords = new TGSPRecordList();
				vRecords.AddRange(FRecords);
				TGSPRecordList vTempList =
					BRITETIXModelUtils.BuildCascadeDeleteRecordList(vRecords);
				ContextModel.DoDeleteRecords(vTempList);
			}
			// The counter restarts at the schema minimum even at runtime, once the records are
			// gone.
			FPKNewVal = FTableSchema.PKMinVal;
		}
		
		//清理宏表达式
		public virtual void ClearMacros(Boolean AClearNestedTableMacros)
		{
			FConditionMacros = null;
			FRowRefMacros = null;
			FCustomMacros = null;
			FKeyValueMacros = null;
			if (AClearNestedTableMacros)
			{
				foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
				{
					for (Int32 i = 0; i < FRecords.Count; i++)
					{
						FRecords[i][iFieldIndex].AsTable.ClearMacros(false);
					}
				}
			}
		}

		public virtual Boolean CommandEnable()
		{
			Boolean vResult;
			if (IsAlone())
			{
				vResult = false;
			}
			else
			{
				// Commands are logged only for tables inside a database, and then only if the
				// schema enables them or a model transaction is open.
				vResult = Database.CommandEnable() && (TableSchema.CommandEnable || Model.InTransaction());
			}
			return vResult;
		}
		
		public virtual TGSPRecord CreateRecord()
		{
			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			
			TGSPRecord vResult = DoCreateRecord();
			
			if (FTableSchema.PKSchema != null)
				vResult.ID = DoQueryIDValue(vResult);
			
			foreach (Int32 iIndex in FTableSchema.NestedTableFields)
			{
				vResult.FieldList[iIndex].Field.AsTable.DoSetMode(TGSPMode.gmLoad);
			}
			return vResult;
		}

		public virtual TGSPRecordList CreateRecordList(
			String AFilter = "",
			BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			TGSPRecordList vList = BRITETIXClasses.CreateRecordList();
			TGSPRecordList vTempList = CreateRecordObjectList(AFilter, false, true);
			Boolean vOk;
			if (AOnFilterRecord == null)
			{
				foreach (TGSPRecord vRecord in vTempList)
				{
					vList.Add(vRecord);
				}
			}
			else
			{
				foreach (TGSPRecord vRecord in vTempList)
				{
					vOk = true;
					AOnFilterRecord(vRecord, ref vOk);
					if (vOk)
					{
						vList.Add(vRecord);
					}
				}
			}
			return vList;
		}
		
		public virtual TGSPRecordList CreateRecordObjectList(
			String AFilter,
			Boolean AOwnerRecords,
			Boolean ASortOnRecNo)
		{
			AFilter = AFilter == null ? null : AFilter.Trim();
			TGSPRecordList vResult;
			TGSPConditionParser vParser;
			if (String.IsNullOrEmpty(AFilter))
			{
				vParser = null;
			}
			else
			{
				vParser = BRITETIXModelUtils.CreateFilterParser(this, AFilter, true, true);
			}
			vResult = CreateRecordObjectList(vParser, AOwnerRecords, ASortOnRecNo);
			return vResult;
		}

		public virtual TGSPRecordList CreateRecordObjectList(
			TGSPConditionParser AParser,
			Boolean AOwnerRecords,
			Boolean ASortOnRecNo)
		{
			TGSPRecordList vResult = new TGSPRecordList();
			if (AParser == null)
			{
				vResult.AddRange(FRecords);
			}
			else
			{
				Boolean vOrderByRecNo;
				Int32 vTravelCount;
				TGSPRefProviders vRefProviders = new TGSPRefProviders();
				try
				{
					OptimalForEachRecord(AParser, vRefProviders, null, DoAcceptRecord,
						vResult, out vOrderByRecNo, out vTravelCount);
					
					// The matches are put back into table order by walking FRecords and keeping
					// the ones found in the hash.
					if (ASortOnRecNo == true && vOrderByRecNo == false)
					{
						BraletorHashtable vHashTable = new BraletorHashtable();
						Int32 i;
						for (i = 0; i < vResult.Count; ++i)
						{
							vHashTable.Add(vResult[i], vResult[i]);
						}
						vResult.Clear();
						foreach (TGSPRecord iRecord in FRecords)
						{
							if (vHashTable.ContainsKey(iRecord))
							{
								vResult.Add(iRecord);
							}
						}
					}
				}
				finally
				{
					if (vRefProviders != null) ((IDisposable)vRefProviders).Dispose();
				}
			}
			return vResult;
		}
		
		public virtual IGSPRecordParser CreateRecordParser(String AExpr)
		{
			IGSPRecordParser vResult;
			if (String.IsNullOrEmpty(AExpr.Trim()))
			{
				vResult = null;
			}
			else
			{
				vResult = new TGSPRecordParser(this, AExpr.Trim());
			}
			return vResult;
		}

		public virtual IGSPRecordProxy CreateRecordProxy()
		{
			IGSPRecordProxy vResult = new TGSPRecordProxy(this);
			return vResult;
		}

		public virtual IGSPView CreateStaticView(
			String AFilter = "",
			BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			if (Mode != TGSPMode.gmRuntime)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在运行期执行", this, 46);
			}
			IGSPView vResult = new TGSPStaticViewWrapper(this, AFilter, AOnFilterRecord);
			return vResult;
		}

		protected virtual TGSPTableSchema CreateTableSchema(Object AInfo)
		{
			TGSPTableSchema vResult = new TGSPTableSchema(this);
			return vResult;
		}

		public virtual IGSPView CreateView(
			String AFilter = "",
			BRITETIXFilterRecordEvent AOnFilterRecord = null)
		{
			if (Mode != TGSPMode.gmRuntime)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在运行期执行", this, 46);
			}
			IGSPView vResult = new TGSPDynamicViewWrapper(this, AFilter, AOnFilterRecord);
			return vResult;
		}

		protected virtual void DoRemoveRecord(Int32 AIndex)
		{
			Int32 i;
			TGSPRecord vRecord = FRecords[AIndex];
			FRecords.RemoveAt(AIndex);
			for (i = AIndex; i < FRecords.Count; ++i)
			{
				FRecords[i].RecNo = i;
			}
			vRecord.RecNo = -1;
		}
		
		//删除某条记录
		public virtual void Delete(Int32 AIndex)
		{
			CheckReadonly();

			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			if (AIndex < 0 || AIndex >= FRecords.Count)
			{
				BRITETIXException.BRITETIXTableErrorFmt(String.Format("记录号[{0}]非法", AIndex), this, 4013);
			}
			if (Mode == TGSPMode.gmLoad)
			{
				DoRemoveRecord(AIndex);
				return;
			}
			Int32 i;
			// Undo removes the nested records in reverse order first, then the owner, without
			// cascade or delete checks. A normal delete gathers the cascade list through
			// CheckCanDelete and clears the rsDeleted mark it leaves before deleting.
			if (Context.CommandCenter.DoCommandMode == TGSPDoCommandMode.dcmUndo)
			{
				TGSPRecordList vTempList = new TGSPRecordList();
				TGSPRecord vRecord = FRecords[AIndex];
				TGSPTable vTable;
				foreach (Int32 iIndex in FTableSchema.NestedTableFields)
				{
					vTable = vRecord[iIndex].AsTable;
					//删除时应倒叙
					for (i = vTable.RecordCount - 1; i >= 0; --i)
					{
						vTempList.Add(vTable[i]);
					}
				}
				vTempList.Add(vRecord);
				ContextModel.DoDeleteRecords(vTempList);
			}
			else
			{
				TGSPRecordList vDeleteList = new TGSPRecordList();
				FRecords[AIndex].CheckCanDelete(vDeleteList);
				foreach (TGSPRecord iItem in vDeleteList)
				{
					iItem.RecordState.Remove(TGSPRecordState.rsDeleted);
				}
				ContextModel.DoDeleteRecords(vDeleteList);
			}
		}

		public virtual void DetachObserver(IGSPViewObserver AObserver)
		{
			if (AObserver == null || FObservers == null) return;
			FObservers.Detach(AObserver);
			if (FObservers.Count == 0)
			{
				// The list is only dropped when it is not in the middle of an update, so a notify
				// pass that is running keeps its list.
				if (FObservers.UpdateCount == 0)
					FObservers = null;
			}
		}

		protected void DoAcceptRecord(
			IGSPRecord ARecord, Object AInfo, ref Boolean AStopVisit)
		{
			BRITETIXDebug.Assert(AInfo != null, "");
			((TGSPRecordList)AInfo).Add(ARecord);
		}
		
		public virtual void DoAfterDeleteRecord(TGSPRecord ARecord)
		{
			if (!EventEnabled) return;
			if (TableSchema.RecordEventContainer.AfterDeleteEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					TableSchema.RecordEventContainer.AfterDeleteEventList.DoEvent(ARecord);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}
			if (FTables != null) FTables.Database.DoAfterDeleteRecord(ARecord);
		}
		
		public virtual void DoAfterInsertRecord(TGSPRecord ARecord)
		{
			if (!EventEnabled) return;
			if (TableSchema.RecordEventContainer.AfterInsertEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					TableSchema.RecordEventContainer.AfterInsertEventList.DoEvent(ARecord);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}
			if (FTables != null) FTables.Database.DoAfterInsertRecord(ARecord);
		}
		
		protected void DoAfterMoveRecord(Int32 AFromIndex, Int32 AToIndex)
		{
			if (!EventEnabled) return;
			if (TableSchema.RecordEventContainer.AfterMoveEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					TableSchema.RecordEventContainer.AfterMoveEventList.DoEvent(this, AFromIndex, AToIndex);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}

			if (FTables != null) FTables.Database.DoAfterMoveRecord(this, AFromIndex, AToIndex);
		}

		public virtual void DoAfterUpdateField(TGSPField AField, Boolean AIsExpression)
		{
			if (FTables != null) FTables.Database.Model.BeginDoEvents();
			try
			{

				// Changing a sort field breaks the order, so Seek is disabled until the next Sort.
				if (FSortFieldSchemas != null &&
					FSortFieldSchemas.ContainsValue(AField.FieldSchema))
				{
					FSortFieldSchemas = null;
				}
				if (EventEnabled)
				{
					if (AField.FieldSchema.FieldEventContainer.AfterUpdateEventList.Count > 0)
					{
						AField.TFieldSchema.FieldEventContainer.AfterUpdateEventList.DoEvent(AField,
							AIsExpression);
					}
					if (TableSchema.FieldEventContainer.AfterUpdateEventList.Count > 0)
					{
						FTableSchema.FieldEventContainer.AfterUpdateEventList.DoEvent(AField, AIsExpression);
					}

					if (FTables != null) FTables.Database.DoAfterUpdateField(AField, AIsExpression);
				}
			}
			finally
			{
				if (FTables != null) FTables.Database.Model.EndDoEvents();
			}
		}

		public virtual Boolean DoBeforeDeleteRecord(TGSPRecord ARecord)
		{
			Boolean vResult = true;
			if (!EventEnabled) return vResult;
			if (TableSchema.RecordEventContainer.BeforeDeleteEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					TableSchema.RecordEventContainer.BeforeDeleteEventList.DoEvent(ARecord, ref vResult);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}
			if (!vResult) return vResult;
			if (FTables != null)
			{
				vResult = FTables.Database.DoBeforeDeleteRecord(ARecord);
			}
			return vResult;
		}
		
		public virtual Boolean DoBeforeInsertRecord(Int32 AIndex, TGSPRecord ARecord)
		{
			Boolean vResult = true;
			if (!EventEnabled) return vResult;
			if (TableSchema.RecordEventContainer.BeforeInsertEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					TableSchema.RecordEventContainer.BeforeInsertEventList.DoEvent(AIndex, ARecord, ref vResult);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}
			if (!vResult) return vResult;
			if (FTables != null) vResult = FTables.Database.DoBeforeInsertRecord(AIndex, ARecord);
			return vResult;
		}
		
		protected Boolean DoBeforeMoveRecord(Int32 AFromIndex, Int32 AToIndex)
		{
			Boolean vResult = true;
			if (!EventEnabled) return vResult;
			if (TableSchema.RecordEventContainer.BeforeMoveEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					TableSchema.RecordEventContainer.BeforeMoveEventList.DoEvent(this, AFromIndex, AToIndex, ref vResult);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}
			if (!vResult) return vResult;
			if (FTables != null)
			{
				vResult = FTables.Database.DoBeforeMoveRecord(this, AFromIndex, AToIndex);
			}
			return vResult;
		}

		public virtual Boolean DoBeforeUpdateField(TGSPField AField, Object ANewValue, Boolean AIsExpression)
		{
			Boolean vResult = true;

			if (!EventEnabled) return vResult;

			if (AField.FieldSchema.FieldEventContainer.BeforeUpdateEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					AField.TFieldSchema.FieldEventContainer.BeforeUpdateEventList.DoEvent(AField, ANewValue, AIsExpression, ref vResult);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}

			if (!vResult) return vResult;

			if (TableSchema.FieldEventContainer.BeforeUpdateEventList.Count > 0)
			{
				if (FTables != null) FTables.Database.Model.BeginDoEvents();
				try
				{
					FTableSchema.FieldEventContainer.BeforeUpdateEventList.DoEvent(AField, ANewValue, AIsExpression, ref vResult);
				}
				finally
				{
					if (FTables != null) FTables.Database.Model.EndDoEvents();
				}
			}

			if (!vResult) return vResult;

			if (FTables != null)
			{
				vResult = FTables.Database.DoBeforeUpdateField(AField, ANewValue, AIsExpression);
			}
			return vResult;
		}
		
		public virtual void ClearData()
		{
			if (FMode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在装载期执行", this, 44);
			}
			FRecords.Clear();
			FPKNewVal = FTableSchema.PKMinVal;
		}

		protected virtual TGSPRecord DoCreateRecord()
		{
			TGSPRecord vResult = new TGSPRecord(this);
			return vResult;
		}

		private Boolean DoDesignToLoad_MatchTableSchema(
			TGSPTableSchema ASource, TGSPTableSchema ATarget)
		{
			Boolean vResult = false;
			if (ASource.FieldCount != ATarget.FieldCount) return vResult;
			for (Int32 i = 0; i < ASource.FieldSchemas.Count; i++)
			{
				TGSPFieldSchema vSrc, vDest;
				vSrc = ASource.FieldSchemas[i];
				vDest = ATarget.FieldSchemas[i];
				String vTempString;
				if (vSrc.FieldKind != vDest.FieldKind)
					return vResult;
				if (vSrc.DataType != vDest.DataType)
					return vResult;
				if (vSrc.OriginName == null || vSrc.OriginName.Equals(""))
				{
					vTempString = vSrc.FieldName;
				}
				else
				{
					vTempString = vSrc.OriginName;
				}
				if (!vTempString.ToLower().Equals(vDest.FieldName.ToLower()))
				{
					return vResult;
				}
				switch (vSrc.DataType)
				{
					case TGSPDataType.dtDateTime:
						break;
					case TGSPDataType.dtBlob:
						break;
					case TGSPDataType.dtString:
					case TGSPDataType.dtText:
						if (vSrc.StrLength != vDest.StrLength)
							return vResult;
						break;
					case TGSPDataType.dtDecimal:
						if (vSrc.Precision != vDest.Precision)
							return vResult;
						break;
					case TGSPDataType.dtTable:
						if (!DoDesignToLoad_MatchTableSchema(
						    	vSrc.NestedTableSchema, vDest.NestedTableSchema))
						{
							return vResult;
						}
						break;
				}
			}
			vResult = true;
			return vResult;
		}

		private void DoDesignToLoad_DoAssignTable(
			TGSPTable ASource, TGSPTable ATarget)
		{
			Int32 i;
			Int32 vSrcPos;
			TGSPRecord vRecord;
			TGSPFieldSchema vSrc, vDest;
			String vName;
			
			Int32[] vFieldIndexArray = new Int32[ATarget.TableSchema.FieldSchemas.Count];
			i = 0;
			foreach (TGSPFieldSchema vDstSchema in ATarget.TableSchema.FieldSchemas)
			{
				if (vDstSchema.OriginName == null || vDstSchema.OriginName.Equals(""))
				{
					vName = vDstSchema.FieldName;
				}
				else
				{
					vName = vDstSchema.OriginName;
				}
				vFieldIndexArray[i] = ASource.TableSchema.FieldSchemas.IndexOf(vName);
				i++;
			}
			foreach (TGSPRecord vSrcRecord in ASource.Records)
			{
				vRecord = ATarget.DoCreateRecord();
				for (i = 0; i < vFieldIndexArray.Length; i++)
				{
					vSrcPos = vFieldIndexArray[i];
					if (vSrcPos != -1)
					{
						vSrc = ASource.TableSchema.FieldSchemas[vSrcPos];
						vDest = ATarget.TableSchema.FieldSchemas[i];
						BRITETIXModelUtils.InnerAssignFieldValue(vSrcRecord, vRecord, vSrc, vDest);
					}
				}
				ATarget.DoInsertRecord(-1, vRecord);
			}
		}
		
		public virtual void DoDesignToLoad(TGSPTable oOriginTable = null)
		{
			if ((object)oOriginTable == null)
			{
				oOriginTable = new TGSPTable(
					Tables, GEPEngine, null);
			}
			
			if (FMode != TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在设计期执行", this, 45);
			}
			if (IsAlone() && TableKind != TGSPTableKind.tkNestedTable)
			{
				FTableSchema.PreCompile(false);
				PreCompile();
			}
			FTableSchema.Mode = TGSPMode.gmLoad;
			FMode = TGSPMode.gmLoad;
			FPKNewVal = FTableSchema.PKMinVal;
			FRecordProxy = new TGSPRecordProxy(this);
			
			// Design-phase data lives in FOriginTable. If the stored schema still matches, the
			// data is read straight in. Otherwise it is read into a scratch table with the old
			// schema and copied field by field by original name. The ID event is switched off so
			// the stored IDs are kept.
			if (FOriginTable != null)
			{
				try
				{
					FOriginTable.Position = 0;
					BRITETIXQueryIDValueEvent vSrcEvent = FOnQueryIDValueEvent;
					FOnQueryIDValueEvent = null;
					try
					{
						TGSPTableStreamBuilder.ReadSchema(FOriginTable, oOriginTable);
	
						if (DoDesignToLoad_MatchTableSchema(FTableSchema, oOriginTable.TableSchema))
						{
							TGSPTableStreamBuilder.ReadData(FOriginTable, this, -1, false);
						}
						else
						{
							oOriginTable.TableSchema.PreCompile(true);
							oOriginTable.TableSchema.InitFieldClassInfo();
							oOriginTable.SetFMode(TGSPMode.gmLoad);
							oOriginTable.RecordProxy = new TGSPRecordProxy(oOriginTable);
							TGSPTableStreamBuilder.ReadData(FOriginTable, oOriginTable, -1, false);
							DoDesignToLoad_DoAssignTable(oOriginTable, this);
						}
						FOriginTable = null;
					}
					finally
					{
						FOnQueryIDValueEvent = vSrcEvent;
					}
				}
				catch
				{
					// If loading fails, the table is put back into the design phase, which writes
					// its current records to a fresh origin stream.
					if (FOriginTable != null) { FOriginTable = null; }
					DoLoadToDesign();
					throw;
				}
			}
			FTableSchema.ClearOriginFieldName();
		}
		
		public virtual void DoLoadToDesign()
		{
			if (FMode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在装载期执行", this, 44);
			}

			FTableSchema.MarkOriginFieldName();
			FTableSchema.ClearCompileData();
			BRITETIXDebug.Assert(FOriginTable == null, "");
			// The records are written out so that a later switch to load can read them back.
			FOriginTable = new TGSPMemoryStream();
			TGSPTableStreamBuilder.Write(FOriginTable, this, true);
			FRecords.Clear();
			if (FRecordProxy != null)
			{
				FRecordProxy = null;
			}
			FTableSchema.Mode = TGSPMode.gmDesign;
			FMode = TGSPMode.gmDesign;
		}
		
		public virtual void DoLoadToRuntime()
		{
			if (FMode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在装载期执行", this, 44);
			}

			FTableSchema.Mode = TGSPMode.gmRuntime;
			try
			{
				FAffectCondMacroContainer.Clear();
				BuildIndexFiles();
				foreach (Int32 iFieldIndex in FTableSchema.NestedTableFields)
				{
					for (Int32 i = 0; i < FRecords.Count; i++)
						FRecords[i][iFieldIndex].AsTable.DoLoadToRuntime();
				}
				FMode = TGSPMode.gmRuntime;
			}
			catch
			{
				FTableSchema.Mode = TGSPMode.gmLoad;
				throw;
			}
		}
		
		/// <summary>
		/// The query event may replace the proposed ID; the counter always ends above whatever ID
		/// is returned.
		/// </summary>
		protected Int32 DoQueryIDValue(TGSPRecord ARecord)
		{
			Int32 vResult = FPKNewVal;
			if (FOnQueryIDValueEvent != null)
			{
				FOnQueryIDValueEvent(ARecord, ref vResult);
			}
			if (FPKNewVal <= vResult) FPKNewVal = vResult + 1;
			return vResult;
		}

		public virtual void DoRuntimeToLoad()
		{
			BRITETIXDebug.Assert(Mode == TGSPMode.gmRuntime, "");
			ClearParsers();
			FIndexFiles.Clear();

			BRITETIXDebug.Assert(FAffectCondMacroContainer != null, "");
			FAffectCondMacroContainer.Clear();
			ClearMacros(false);
			foreach(Int32 iFieldIndex in FTableSchema.NestedTableFields)
			{
				for (Int32 i = 0; i < FRecords.Count; i++ )
					FRecords[i][iFieldIndex].AsTable.DoRuntimeToLoad();
			}
			FTableSchema.Mode = TGSPMode.gmLoad;
			FMode = TGSPMode.gmLoad;
		}

		public virtual void DoSetMode(TGSPMode AValue)
		{
			if (AValue == FMode) return;
			if (FTables != null)
			{
				// A table's mode can never go above its database's mode, and a table outside any
				// database can never enter runtime.
				if (AValue > FTables.Database.Mode)
				{
					BRITETIXException.BRITETIXTableError("表状态级别必须小于等于数据库状态级别", this, 4022);
				}
				else if (IsAlone() && AValue == TGSPMode.gmRuntime)
				{
					BRITETIXException.BRITETIXTableError("游离的表不能设置成运行期", this, 4023);
				}
			}
			// Modes change one step at a time through load, so design to runtime and runtime to
			// design each pass through the load phase.
			switch (FMode)
			{
				case TGSPMode.gmDesign:
					DoDesignToLoad(null);
					if (AValue == TGSPMode.gmRuntime)
					{
						DoLoadToRuntime();
					}
				break;
				case TGSPMode.gmLoad:
					if (AValue == TGSPMode.gmRuntime)
					{
						DoLoadToRuntime();
					}
					else
					{
						DoLoadToDesign();
					}
				break;
				case TGSPMode.gmRuntime:
					DoRuntimeToLoad();
					if (AValue == TGSPMode.gmDesign)
					{
						DoLoadToDesign();
					}
				break;
			}
		}
		
		public virtual void EndPauseEvents()
		{
			BRITETIXDebug.Assert(FPauseEventsCount > 0, "");
			FPauseEventsCount -= 1;
		}
		
		public virtual IGEPData EvalExpr(String AExpr)
		{
			if (FMode == TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXTableError("当前操作不允许在设计期执行", this, 43);
			}
			IGEPData vResult;
			if (String.IsNullOrEmpty(AExpr.Trim()))
			{
				vResult = null;
			}
			else
			{
				TGSPParser vParser = BRITETIXModelUtils.CreateParser(this, AExpr, true, false, false);
				if (vParser.VarCount == 0)
				{
					vParser.Evaluate(null);
					vResult = vParser.ResultData;
				}
				else
				{
					Int32 vSrcUpdateCount = 0; //用于临时用户表达式求值
					Boolean vClearUpdate = false;
					// Evaluating a complex expression while updates are pending would see their
					// counts. The counts are set aside and restored afterwards.
					if (Context.UpdateCount > 0 && !(BRITETIXModelUtils.IsSimpleParser(vParser)))
					{
						vClearUpdate = true;
						vSrcUpdateCount = Context.ProviderCenter.ClearUpdateCount();
					}
					try
					{
						Evaluate(vParser, null);
						vResult = vParser.ResultData;
					}
					finally
					{
						if (vClearUpdate)
						{
							Context.ProviderCenter.ResetUpdateCount(vSrcUpdateCount);
						}
					}
				}
			}
			return vResult;
		}

		public void Dispose()
		{
		}
	}
}
