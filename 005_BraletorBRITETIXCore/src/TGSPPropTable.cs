/*
 * Implements a property table: a TGSPTable kept to at most one record, whose field reads and
 * writes go through that record. GetRecord appends the record on demand, so accessors work even on
 * an empty table, while the insert and remove overrides reject a second record and any deletion.
 * The design-to-load and load-to-runtime steps also restore the single record after the base step
 * runs. Setters named As*, Value, Expression and the IsNull pairs call CheckReadonly first; the
 * SetAs*, SetValue and SetExpression group hands the value straight to the record.
 */
using System;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// GSP的属性表对象。
	/// 属性表是一种特殊的数据表，在装载时基本等同于一条记录的数据表，在装载时只允许装载一条记录数据。
	/// 运行是作为其它对象装载时的一个特殊数据来源。比如某大表记录的属性可以保存到属性表中。
	/// 属性表的字段一般与大表的字段一样的结构，可以主要有附加字段和增值公式字段。
	/// 在GSP中增加的一个独立于数据表体系外的实体，属性表只对计算、打印模板，打印引擎等功能开启。
	/// 属性表可以被关联引用。
	/// 
	/// GSP的标准实现, 本对象为IGSPPropTable定义的标准实现，管理着一批表对象（TGSPTable实现）。
	/// 有关管理机制的直接，参见 TGSPTables
	/// </summary>
	public class TGSPPropTable : TGSPTable, IGSPPropTable
	{
		public TGSPPropTable(TGSPTables AOwner, IGEPEngine AGEPEngine, object AInfo = null) : base(AOwner, AGEPEngine, AInfo)
		{
			TableKind = TGSPTableKind.tkPropTable;
		}



		public IGSPField FieldByName(string AFieldName)
		{
			return GetRecord().FieldByName(AFieldName);
		}

		public int FieldCount
		{
			get
			{
				// Counts the fields of the single record; on an empty table it first appends that
				// record.
				return GetRecord().FieldCount;
			}
		}

		/// <summary>
		/// 清除表的数据资源 
		/// </summary>
		
		public override void ClearData()
		{
			// Clearing is allowed only in load mode; in any other mode a table error is raised
			// with the load-mode code.
			if (Mode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXTableError("当前操作只能在装载期执行", this, BRITETIXStrings.CECOpNeedLoadMode);
			}
			Records.Clear();

			// After clearing, a fresh record is inserted so the table keeps its single row.
			CreateRecord();
			DoInsertRecord(-1, CreateRecord());
		}

		protected override TGSPTableSchema CreateTableSchema(object AInfo)
		{
			return new TGSPPropTableSchema(this);
		}

		public override void DoDesignToLoad(TGSPTable oOriginTable = null)
		{
			// The base step receives a freshly built property table on the same tables and engine;
			// the caller's argument is not passed on.
			base.DoDesignToLoad(new TGSPPropTable(Tables, GEPEngine, null));
			BRITETIXDebug.Assert(RecordCount <= 1, "");
			// If loading left the table empty, one record is appended so Records[0] exists.
			if (RecordCount == 0)
				Append(NewRecord());
		}

		public override void DoLoadToRuntime()
		{
			base.DoLoadToRuntime();
			BRITETIXDebug.Assert(RecordCount <= 1, "");
			if (RecordCount == 0)
				Append(NewRecord());
		}


		#region IGSPPropTable 成员

		/// <summary>
		/// 获取指定的GSP字段对象，可以通过IGSPField对象设计数据，以避免类型转换错误。
		/// 在读-写数据的效率要求极高的场景建议先通过该方法获取IGSPField引用，
		/// 通过GetAsXXX()/SetAsXXX(), SetValue(), SetExpression()读写数据。
		/// 但必须注意，读写字段数据规则必须严格遵守，否则会导致数据表的状态下降。
		/// 通常情况下，GSP内部程序禁止使用这种方法的读写方式来设计表达的字段数据。
		/// </summary>
		/// <param name="AIndex">记录对象字段的物理顺序索引, 索引的第一个起始值为0</param>
		/// <returns>返回IGSPField引用</returns>
		public IGSPField GetBRITETIXField(int AIndex)
		{
			return GetRecord()[AIndex];
		}

		public IGSPField this[int AIndex]
		{
			get 
			{ 
				return GetBRITETIXField(AIndex); 
			}
		}

		public string GetAsString(string AFieldName)
		{
			return GetRecord().GetAsString(AFieldName);
		}

		public void SetAsString(string AFieldName, string value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).AsString = value;
		}


		public string GetAsWideString(string AFieldName)
		{
			return GetRecord().GetAsWideString(AFieldName);
		}

		/// <summary>
		/// Writes through AsString, exactly as SetAsString does.
		/// </summary>
		public void SetAsWideString(string AFieldName, string value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).AsString = value;
		}


		public double GetAsFloat(string AFieldName)
		{
			return GetRecord().GetAsFloat(AFieldName);
		}

		public void AsFloat(string AFieldName, double value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).AsFloat = value;
		}

		public int GetAsInteger(string AFieldName)
		{
			return GetRecord().GetAsInteger(AFieldName);
		}

		public void AsInteger(string AFieldName, int value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).AsInteger = value;
		}

		public long GetAsInt64(string AFieldName)
		{
			return GetRecord().GetAsInt64(AFieldName);
		}

		public void AsInt64(string AFieldName, long value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).AsInt64 = value;
		}

		public bool GetAsBoolean(string AFieldName)
		{
			return GetRecord().GetAsBoolean(AFieldName);
		}

		public void AsBoolean(string AFieldName, bool value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).AsBoolean = value;
		}

		public Object GetValue(string AFieldName)
		{
			return GetRecord().GetValue(AFieldName);
		}

		public void Value(string AFieldName, Object value)
		{
			CheckReadonly();

			BRITETIXHelper.VarIsNullEx(value);

			GetRecord().FieldByName(AFieldName).Value = value;
		}

		public string GetExpression(string AFieldName)
		{
			return GetRecord().GetExpression(AFieldName);
		}

		public void Expression(string AFieldName, string value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).Expression = value;
		}

		public TGSPTable GetAsTable(string AFieldName)
		{
			return GetRecord().GetAsTable(AFieldName);
		}

		IGSPTable IGSPPropTable.GetAsTable(string AFieldName)
		{ 
			return GetAsTable(AFieldName);
		}

		public bool GetIsNull(string AFieldName)
		{
			return GetRecord().GetIsNull(AFieldName);
		}

		public void SetIsNull(string AFieldName, bool value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).IsNull = value;
		}

		public bool GetDataIsNull(string AFieldName)
		{
			return GetRecord().GetDataIsNull(AFieldName);
		}

		public void DataIsNull(string AFieldName, bool value)
		{
			CheckReadonly();

			GetRecord().FieldByName(AFieldName).DataIsNull = value;
		}

		public bool GetIsInvalid(string AFieldName)
		{
			return GetRecord().IsInvalid(AFieldName);
		}

		public IGSPField FindField(string AFieldName)
		{
			return GetRecord().FindField(AFieldName);
		}



		#endregion

		#region IGSPField 成员


		public override TGSPRecord GetMasterRecordObj(TGSPRefInfo ARefInfo)
		{
			// The ref info is narrowed to TGSPRefVarInfo with 'as', so any other ref-info type
			// reaches the record as null.
			return GetRecord().GetMasterRecordObj(ARefInfo as TGSPRefVarInfo);
		}

		private TGSPRecord GetRecord()
		{
			// Lazy creation: the first access on an empty table appends the record, so even a
			// getter can change RecordCount from 0 to 1.
			if (RecordCount == 0)
				Append(NewRecord());

			return Records[0];
		}

		public override TGSPTable GetRefTable(TGSPRefInfo ARefInfo)
		{
			return Records[0].GetRefTable(ARefInfo);
		}

		protected override void DoRemoveRecord(int AIndex)
		{
			// Every removal is refused with a table error; ClearData empties Records directly
			// rather than going through this override.
			BRITETIXException.BRITETIXTableError("属性表不允许删除记录", this, BRITETIXStrings.CECPropTableNotAllowDeleteRecord);
		}

		protected override int DoInsertRecord(int AIndex, TGSPRecord ARecord)
		{
			int result;
			// Insertion succeeds only into an empty table; with one record present it raises an
			// error and yields -1, keeping the table at one row.
			if (RecordCount == 0)
			{
				result = base.DoInsertRecord(AIndex, ARecord);
			}
			else
			{
				result = -1;
				BRITETIXException.BRITETIXTableError("属性表不允许插入记录", this, BRITETIXStrings.CECPropTableNotAllowInsertRecord);
			}
			return result;
		}


		public IGSPField this[string AFieldName]
		{
			get { return GetRecord()[AFieldName]; }
		}



		#endregion



		public void SetAsInteger(string AFieldName, int AValue)
		{
			// Unlike AsInteger, this group makes no CheckReadonly call here and passes the value
			// to the record's own setter.
			GetRecord().SetAsInteger(AFieldName, AValue);
		}

		public void SetAsInt64(string AFieldName, long AValue)
		{
			GetRecord().SetAsInt64(AFieldName, AValue);
		}

		public void SetAsBoolean(string AFieldName, bool AValue)
		{
			GetRecord().SetAsBoolean(AFieldName, AValue);
		}

		public void SetAsFloat(string AFieldName, double AValue)
		{
			GetRecord().SetAsFloat(AFieldName, AValue);
		}

		public void SetValue(string AFieldName, object AValue)
		{
			GetRecord().SetValue(AFieldName, AValue);
		}

		public void SetExpression(string AFieldName, string AValue)
		{
			GetRecord().SetExpression(AFieldName, AValue);
		}

		/// <summary>
		/// Returns the value it was given, not a value read back from the field.
		/// </summary>
		public bool SetDataIsNull(string AFieldName, bool AValue)
		{
			GetRecord().SetDataIsNull(AFieldName, AValue);
			return AValue;
		}

		#region IGSPPropTable 成员


		public IGSPField GetFieldByName(string AFieldName)
		{
			// Same lookup as the string indexer, so a missing name behaves as the record's indexer
			// does.
			return this[AFieldName];
		}

		public IGSPField GetFields(int index)
		{
			return this[index];
		}

		#endregion
	}
}
