/*
 * Serializes a model tree (model, databases, tables, records, fields) and every schema and
 * definition list to and from a StreamReaderWriter as a flat binary sequence with no tags, so each
 * Read overload must consume exactly the bytes its paired Write overload produced, in the same
 * order. A full file holds an identity string and engine version, then all schemas, then all table
 * data if any bytes remain. Readers move the target objects through modes: design while schema is
 * loaded, load while data is loaded, and runtime after a full model read; the schema and data
 * entry points check the mode first. A streamVersion of -1 means the current layout; any other
 * value is compared with the parsed version fields below to pick a legacy layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// All members are static, so the only shared data are the constant header strings and the
	/// version thresholds parsed below.
	/// </summary>
	public class BRITETIXModelStreamBuilder
	{
		/// <summary>
		/// Written first by Write and compared by IsValidStream and ReadModelHead; a stream that
		/// starts with any other short string is rejected.
		/// </summary>
		public const string BRITETIXModelBinFileIdentity = "BRITETIXModel File";

		/// <summary>
		/// Written second; ReadModelHead reads this slot and discards it, so on the whole-model
		/// path it does not become the streamVersion.
		/// </summary>
		public const string BRITETIXEngineVersion = "2.3.9";

		/// <summary>
		/// Thresholds are parsed once, when the static fields are initialized. ReadData and the
		/// field readers compare them with a caller-supplied streamVersion, so that value must come
		/// from the same EvaluateVersion encoding. Streams older than 1.11.21 use the oldest table
		/// layout and carry no status byte before nested-table data.
		/// </summary>
		private static int GStreamVersion_1_11_21 = BRITETIXHelper.EvaluateVersion("1.11.21");

		/// <summary>
		/// Streams up to and including 2.1.0 use a size-prefixed record block and read a field's
		/// value even when its invalid flag is set; before it, an expression stored as "." is read
		/// as "0".
		/// </summary>
		private static int GStreamVersion_2_1_0 = BRITETIXHelper.EvaluateVersion("2.1.0");

		/// <summary>
		/// In streams before 1.15.26, an expression field that is null has no expression string
		/// after it.
		/// </summary>
		private static int GStreamVersion_1_15_26 = BRITETIXHelper.EvaluateVersion("1.15.26");

		/// <summary>
		/// Lower bound, inclusive, of the range in which a null-expression data field carries a
		/// value even when it is null and calc values were saved.
		/// </summary>
		private static int GStreamVersion_1_12_22 = BRITETIXHelper.EvaluateVersion("1.12.22");

		/// <summary>
		/// Upper bound of that range, exclusive.
		/// </summary>
		private static int GStreamVersion_1_16_30 = BRITETIXHelper.EvaluateVersion("1.16.30");

		/// <summary>
		/// Returns the framework's shared UTF-8 encoding instance on every call.
		/// </summary>
		public static Encoding Encoding
		{
			get
			{
				return Encoding.UTF8;
			}
		}

		/// <summary>
		/// Checks the header without consuming it. It records the position, tries to read the
		/// identity and compares it, then restores the position so the caller can pass the same
		/// reader to Read. Exceptions other than EndOfStreamException propagate before the position
		/// is restored.
		/// </summary>
		public static bool IsValidStream(StreamReaderWriter srw)
		{
			long position = srw.Position;
			bool result;
			try
			{
				result = string.Compare(BRITETIXModelStreamBuilder.BRITETIXModelBinFileIdentity, srw.ReadShortString()) == 0;
			}
			catch (EndOfStreamException)
			{
				// A text file whose first bytes read as a longer length is no binary model.
				result = false;
			}
			// Runs on both the compared and the end-of-stream paths, so a rejected stream is left
			// where the caller had it.
			srw.Position = position;
			return result;
		}

		/// <summary>
		/// Loads a whole model. The header is read, then the schema in design mode, and data only
		/// if bytes remain, so a stream holding a schema alone still loads, with the model left in
		/// design mode. After the data the model is in runtime mode. Data is read with
		/// streamVersion -1 all the way down, so this path understands only the current table
		/// layout.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPModel model, bool simpleDataIntf = false)
		{
			BRITETIXModelStreamBuilder.ReadModelHead(srw);
			// Must come before ReadSchema, which checks for design mode.
			model.Mode = TGSPMode.gmDesign;
			BRITETIXModelStreamBuilder.ReadSchema(srw, model, false);
			// A position equal to Length after the schema means the stream has no data section.
			if (srw.Position < srw.Length)
			{
				// ReadData checks for load mode, so the switch must happen before it.
				model.Mode = TGSPMode.gmLoad;
				BRITETIXModelStreamBuilder.ReadData(srw, model, simpleDataIntf);
				model.Mode = TGSPMode.gmRuntime;
			}
		}

		/// <summary>
		/// Consumes both header short strings. It throws a plain Exception when the first one is
		/// not the identity, and the second one, the engine version, only advances the stream.
		/// </summary>
		private static void ReadModelHead(StreamReaderWriter srw)
		{
			string identity = srw.ReadShortString();
			if (string.Compare(identity, BRITETIXModelStreamBuilder.BRITETIXModelBinFileIdentity) != 0)
			{
				throw new Exception("非法GSP模型二进制文件");
			}
			srw.ReadShortString();
		}

		/// <summary>
		/// Reads data for the databases in index order. The data section holds no names or counts,
		/// so the order and the number of databases come from the schema already loaded.
		/// </summary>
		public static void ReadData(StreamReaderWriter srw, IGSPModel model, bool simpleDataIntf = false)
		{
			// Reports error 44 when the model is not in load mode.
			if (model.Mode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXError("当前操作只能在装载期执行", 44);
			}
			for (int i = 0; i < model.DatabaseCount; i++)
			{
				BRITETIXModelStreamBuilder.ReadData(srw, model[i], simpleDataIntf);
			}
		}

		/// <summary>
		/// Clears the model and, when containHead is true, consumes the header, for a reader
		/// positioned at the start of a file. It then reads the model properties, an int32 database
		/// count and each database schema. A count of zero leaves the model with no databases.
		/// </summary>
		public static void ReadSchema(StreamReaderWriter srw, IGSPModel model, bool containHead = false)
		{
			if (model.Mode != TGSPMode.gmDesign)
			{
				// Reports error 45 when the model is not in design mode.
				BRITETIXException.BRITETIXError("当前操作只能在设计期执行", 45);
			}
			model.Clear();
			if (containHead)
			{
				BRITETIXModelStreamBuilder.ReadModelHead(srw);
			}
			BRITETIXModelStreamBuilder.DoReadModelSchema(srw, model);
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// The empty name and alias are placeholders that DoReadDatabaseSchema overwrites;
				// the database is added only after its schema has been read.
				IGSPDatabase igspdatabase = model.New("", "");
				BRITETIXModelStreamBuilder.ReadSchema(srw, igspdatabase);
				model.Add(igspdatabase);
			}
		}

		/// <summary>
		/// Writes in the order Read consumes: identity, engine version, every schema, then every
		/// database's data, so all schemas precede the first byte of data.
		/// </summary>
		public static void Write(StreamReaderWriter srw, IGSPModel model, bool saveCalcValue)
		{
			srw.WriteShortString(BRITETIXModelStreamBuilder.BRITETIXModelBinFileIdentity);
			srw.WriteShortString(BRITETIXModelStreamBuilder.BRITETIXEngineVersion);
			BRITETIXModelStreamBuilder.WriteSchema(srw, model);
			BRITETIXModelStreamBuilder.WriteData(srw, model, saveCalcValue);
		}

		/// <summary>
		/// Writes each database's data in index order with no count or separator; the reader relies
		/// on the schema section to know how much follows.
		/// </summary>
		public static void WriteData(StreamReaderWriter srw, IGSPModel model, bool saveCalcValue)
		{
			for (int i = 0; i < model.DatabaseCount; i++)
			{
				BRITETIXModelStreamBuilder.WriteData(srw, model[i], saveCalcValue);
			}
		}

		public static void WriteSchema(StreamReaderWriter srw, IGSPModel model)
		{
			BRITETIXModelStreamBuilder.DoWriteModelSchema(srw, model);
			// The count goes before the loop so ReadSchema knows how many database schemas follow.
			srw.WriteInt32(model.DatabaseCount);
			for (int i = 0; i < model.DatabaseCount; i++)
			{
				BRITETIXModelStreamBuilder.WriteSchema(srw, model[i]);
			}
		}

		/// <summary>
		/// The read order must stay identical to DoWriteModelSchema. Short and long strings use
		/// different StreamReaderWriter methods, so swapping ReadShortString for ReadString
		/// misreads every value after it.
		/// </summary>
		private static void DoReadModelSchema(StreamReaderWriter srw, IGSPModel model)
		{
			model.Name = srw.ReadShortString();
			model.AliasName = srw.ReadShortString();
			model.DisplayName = srw.ReadShortString();
			model.BizVersion = srw.ReadShortString();
			model.ExtData = srw.ReadString();
			model.Remark = srw.ReadString();
			model.RequiredTriggerDLLFiles = srw.ReadString();
			// Extension properties, then constants, each a count-prefixed list.
			BRITETIXModelStreamBuilder.Read(srw, model.ExtPropDefs);
			BRITETIXModelStreamBuilder.Read(srw, model.ConstDefs);
		}

		private static void DoWriteModelSchema(StreamReaderWriter srw, IGSPModel model)
		{
			srw.WriteShortString(model.Name);
			srw.WriteShortString(model.AliasName);
			srw.WriteShortString(model.DisplayName);
			srw.WriteShortString(model.BizVersion);
			srw.WriteString(model.ExtData);
			srw.WriteString(model.Remark);
			srw.WriteString(model.RequiredTriggerDLLFiles);
			BRITETIXModelStreamBuilder.Write(srw, model.ExtPropDefs);
			BRITETIXModelStreamBuilder.Write(srw, model.ConstDefs);
		}

		/// <summary>
		/// Mirror of DoWriteDatabaseSchema. LogCommand is one boolean between the remark and the
		/// three count-prefixed lists.
		/// </summary>
		private static void DoReadDatabaseSchema(StreamReaderWriter srw, IGSPDatabase db)
		{
			db.Name = srw.ReadShortString();
			db.AliasName = srw.ReadShortString();
			db.DisplayName = srw.ReadShortString();
			db.ExtData = srw.ReadString();
			db.Remark = srw.ReadString();
			db.LogCommand = srw.ReadBoolean();
			BRITETIXModelStreamBuilder.Read(srw, db.ExtPropDefs);
			BRITETIXModelStreamBuilder.Read(srw, db.Scripts);
			BRITETIXModelStreamBuilder.Read(srw, db.ConstDefs);
		}

		private static void DoWriteDatabaseSchema(StreamReaderWriter srw, IGSPDatabase db)
		{
			srw.WriteShortString(db.Name);
			srw.WriteShortString(db.AliasName);
			srw.WriteShortString(db.DisplayName);
			srw.WriteString(db.ExtData);
			srw.WriteString(db.Remark);
			srw.WriteBoolean(db.LogCommand);
			BRITETIXModelStreamBuilder.Write(srw, db.ExtPropDefs);
			BRITETIXModelStreamBuilder.Write(srw, db.Scripts);
			BRITETIXModelStreamBuilder.Write(srw, db.ConstDefs);
		}

		/// <summary>
		/// Reads schema and then data for one database. It switches to load mode between them but
		/// does not set design mode first, so the database must already be in design mode to pass
		/// ReadSchema's check.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPDatabase db, bool simpleDataIntf = false)
		{
			BRITETIXModelStreamBuilder.ReadSchema(srw, db);
			db.Mode = TGSPMode.gmLoad;
			BRITETIXModelStreamBuilder.ReadData(srw, db, simpleDataIntf);
		}

		/// <summary>
		/// Tables are read in index order with streamVersion -1, so this always expects the current
		/// layout.
		/// </summary>
		public static void ReadData(StreamReaderWriter srw, IGSPDatabase db, bool simpleDataIntf = false)
		{
			if (db.Mode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXError("当前操作只能在装载期执行", 44);
			}
			for (int i = 0; i < db.Tables.Count; i++)
			{
				BRITETIXModelStreamBuilder.ReadData(srw, db.Tables[i], -1, simpleDataIntf);
			}
		}

		/// <summary>
		/// Clears the tables and reads the database properties, then an int32 table count. For each
		/// table it reads a kind byte and then the schema. The kind byte comes first because
		/// Tables.New needs it to build the table before its schema can be read.
		/// </summary>
		public static void ReadSchema(StreamReaderWriter srw, IGSPDatabase db)
		{
			// Reports error 45 when the database is not in design mode.
			if (db.Mode != TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXError("当前操作只能在设计期执行", 45);
			}
			db.Tables.Clear();
			BRITETIXModelStreamBuilder.DoReadDatabaseSchema(srw, db);
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				IGSPTable table = db.Tables.New((TGSPTableKind)srw.ReadByte());
				BRITETIXModelStreamBuilder.ReadSchema(srw, table);
				db.Tables.Add(table);
			}
		}

		/// <summary>
		/// Writes schema then data for one database, in the order Read(db) consumes them.
		/// </summary>
		public static void Write(StreamReaderWriter srw, IGSPDatabase db, bool saveCalcValue)
		{
			BRITETIXModelStreamBuilder.WriteSchema(srw, db);
			BRITETIXModelStreamBuilder.WriteData(srw, db, saveCalcValue);
		}

		/// <summary>
		/// Writes each table's data in index order, with nothing between tables.
		/// </summary>
		public static void WriteData(StreamReaderWriter srw, IGSPDatabase db, bool saveCalcValue)
		{
			for (int i = 0; i < db.Tables.Count; i++)
			{
				BRITETIXModelStreamBuilder.WriteData(srw, db.Tables[i], saveCalcValue);
			}
		}

		/// <summary>
		/// Writes the database properties, the table count, and each table's kind byte followed by
		/// its schema.
		/// </summary>
		public static void WriteSchema(StreamReaderWriter srw, IGSPDatabase db)
		{
			BRITETIXModelStreamBuilder.DoWriteDatabaseSchema(srw, db);
			srw.WriteInt32(db.Tables.Count);
			for (int i = 0; i < db.Tables.Count; i++)
			{
				// This kind byte is the one ReadSchema passes to Tables.New before reading the
				// schema.
				srw.WriteByte((byte)db.Tables[i].TableSchema.TableKind);
				BRITETIXModelStreamBuilder.Write(srw, db.Tables[i].TableSchema);
			}
		}

		/// <summary>
		/// Builds two parallel lists for a data read: fieldIndexes[i] is the schema index to fill
		/// and originFieldKinds[i] is the kind that decides how its bytes are decoded. Without
		/// simpleDataIntf every field is listed with its own kind. With it, fields with an
		/// _IsExtField property are left out, and a field's kind comes from its _OriginFieldKind
		/// property when it has one. Example: four fields where field 1 has _IsExtField give
		/// indexes [0, 2, 3].
		/// </summary>
		public static void DoBuildReadFieldInfos(IGSPTable tb, bool simpleDataIntf, IList<int> fieldIndexes, IList<TGSPFieldKind> originFieldKinds)
		{
			if (simpleDataIntf)
			{
				for (int i = 0; i < tb.TableSchema.FieldSchemas.Count; i++)
				{
					// Fields carrying _IsExtField get no bytes of their own in the stream on this
					// path.
					if (tb.TableSchema.FieldSchemas[i].ExtPropDefs.Find("_IsExtField") == null)
					{
						fieldIndexes.Add(i);
						IGSPExtPropDef igspextPropDef = tb.TableSchema.FieldSchemas[i].ExtPropDefs.Find("_OriginFieldKind");
						if (igspextPropDef == null)
						{
							originFieldKinds.Add(tb.TableSchema.FieldSchemas[i].FieldKind);
						}
						else
						{
							int fieldKind = 0;
							// If the property value does not parse as an int, TryParse leaves 0,
							// and that 0 is cast to TGSPFieldKind.
							int.TryParse(igspextPropDef.Value, out fieldKind);
							originFieldKinds.Add((TGSPFieldKind)fieldKind);
						}
					}
				}
				return;
			}
			// Without the simple interface, all fields are read in schema order with their current
			// kinds.
			for (int i = 0; i < tb.TableSchema.FieldSchemas.Count; i++)
			{
				fieldIndexes.Add(i);
				originFieldKinds.Add(tb.TableSchema.FieldSchemas[i].FieldKind);
			}
		}

		/// <summary>
		/// Reads one table: it forces design mode for the schema and load mode for the data, and
		/// passes streamVersion and simpleDataIntf to ReadData to pick the layout.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPTable tb, int streamVersion = -1, bool simpleDataIntf = false)
		{
			tb.Mode = TGSPMode.gmDesign;
			BRITETIXModelStreamBuilder.ReadSchema(srw, tb);
			tb.Mode = TGSPMode.gmLoad;
			BRITETIXModelStreamBuilder.ReadData(srw, tb, streamVersion, simpleDataIntf);
		}

		/// <summary>
		/// Picks one of three data layouts by streamVersion: below 1.11.21, up to 2.1.0, or current
		/// (which includes -1). The current layout goes to the table's
		/// IGSPTablePersistent.LoadFromStream on the base stream. Both legacy branches clear the
		/// table and decode records field by field through DoReadRecord, always passing
		/// saveCalcValue true, so stored calc and expression values are read.
		/// </summary>
		public static void ReadData(StreamReaderWriter srw, IGSPTable tb, int streamVersion = -1, bool simpleDataIntf = false)
		{
			// Reports error 44 when the table is not in load mode.
			if (tb.Mode != TGSPMode.gmLoad)
			{
				BRITETIXException.BRITETIXError("当前操作只能在装载期执行", 44);
			}
			IList<int> fieldIndexes = new List<int>();
			IList<TGSPFieldKind> originFieldKinds = new List<TGSPFieldKind>();
			// Built before branching; only the legacy branches use these lists, while the current
			// layout passes simpleDataIntf to LoadFromStream.
			BRITETIXModelStreamBuilder.DoBuildReadFieldInfos(tb, simpleDataIntf, fieldIndexes, originFieldKinds);
			if (streamVersion != -1 && streamVersion < GStreamVersion_1_11_21)
			{
				tb.Clear();
				// One proxy serves every record: it is pointed at each new record before
				// DoReadRecord fills it through the proxy's indexer.
				IGSPRecordProxy igspRecordProxy = tb.CreateRecordProxy();
				if (tb.TableKind == TGSPTableKind.tkNestedTable)
				{
					// In the oldest nested-table layout, an int32 before the count and another
					// after the records are read and discarded. Both must be consumed so the
					// stream ends up at the next field.
					srw.ReadInt32();
					int count = srw.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						IGSPRecord igspRecord = tb.NewRecord();
						igspRecordProxy.Record = igspRecord;
						BRITETIXModelStreamBuilder.DoReadRecord(srw, igspRecordProxy, fieldIndexes, originFieldKinds, streamVersion, simpleDataIntf, true);
						tb.Append(igspRecord);
					}
					srw.ReadInt32();
					return;
				}
				if (tb.TableKind == TGSPTableKind.tkPropTable)
				{
					// A prop table holds one record: it is created and read only when the table is
					// empty; if records already exist, nothing is read from the stream.
					if (tb.RecordCount == 0)
					{
						tb.Append(tb.NewRecord());
						igspRecordProxy.Record = tb[0];
						BRITETIXModelStreamBuilder.DoReadRecord(srw, igspRecordProxy, fieldIndexes, originFieldKinds, streamVersion, simpleDataIntf, true);
					}
					return;
				}
				// Plain tables in the oldest layout have no count or size, so records are read
				// until the end of the whole stream.
				while (srw.Position < srw.Length)
				{
					IGSPRecord igspRecord = tb.NewRecord();
					igspRecordProxy.Record = igspRecord;
					BRITETIXModelStreamBuilder.DoReadRecord(srw, igspRecordProxy, fieldIndexes, originFieldKinds, streamVersion, simpleDataIntf, true);
					tb.Append(igspRecord);
				}
				return;
			}
			if (streamVersion != -1 && streamVersion <= GStreamVersion_2_1_0)
			{
				tb.Clear();
				IGSPRecordProxy igspRecordProxy = tb.CreateRecordProxy();
				// The size counts the bytes after itself. Example: at position 100 after reading a
				// size of 40, endPosition is 140, and records are read until the position reaches
				// 140.
				int dataSize = srw.ReadInt32();
				long endPosition = srw.Position + dataSize;
				// This boolean lies inside the counted block and is discarded. With a size of 1
				// the block holds only this boolean, so no records are read.
				srw.ReadBoolean();
				while (srw.Position < endPosition)
				{
					IGSPRecord igspRecord = tb.NewRecord();
					igspRecordProxy.Record = igspRecord;
					BRITETIXModelStreamBuilder.DoReadRecord(srw, igspRecordProxy, fieldIndexes, originFieldKinds, streamVersion, simpleDataIntf, true);
					tb.Append(igspRecord);
				}
				return;
			}
			((IGSPTablePersistent)tb).LoadFromStream(srw.BaseStream, simpleDataIntf);
		}

		/// <summary>
		/// In the current layout the table writes its own data to the base stream, paired with
		/// LoadFromStream in ReadData; the table's schema is not written here.
		/// </summary>
		public static void WriteData(StreamReaderWriter srw, IGSPTable tb, bool saveCalcValue)
		{
			((IGSPTablePersistent)tb).SaveToStream(srw.BaseStream, saveCalcValue);
		}

		/// <summary>
		/// Reads the fields listed by DoBuildReadFieldInfos in list order. fieldIndexes[i] picks
		/// the target field and originFieldKinds[i] picks the decoder, so both lists need the same
		/// length and order.
		/// </summary>
		private static void DoReadRecord(StreamReaderWriter srw, IGSPRecordProxy recordProxy, IList<int> fieldIndexes, IList<TGSPFieldKind> originFieldKinds, int streamVersion, bool simpleDataIntf, bool saveCalcValue)
		{
			for (int i = 0; i < fieldIndexes.Count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, recordProxy[fieldIndexes[i]], originFieldKinds[i], saveCalcValue, streamVersion, simpleDataIntf);
			}
		}

		/// <summary>
		/// Reads the schema only; reports error 45 when the table is not in design mode.
		/// </summary>
		public static void ReadSchema(StreamReaderWriter srw, IGSPTable tb)
		{
			if (tb.Mode != TGSPMode.gmDesign)
			{
				BRITETIXException.BRITETIXError("当前操作只能在设计期执行", 45);
			}
			BRITETIXModelStreamBuilder.Read(srw, tb.TableSchema);
		}

		/// <summary>
		/// Writes schema then data for one table, in the order Read(table) consumes them.
		/// </summary>
		public static void Write(StreamReaderWriter srw, IGSPTable tb, bool saveCalcValue)
		{
			BRITETIXModelStreamBuilder.WriteSchema(srw, tb);
			BRITETIXModelStreamBuilder.WriteData(srw, tb, saveCalcValue);
		}

		public static void WriteSchema(StreamReaderWriter srw, IGSPTable tb)
		{
			BRITETIXModelStreamBuilder.Write(srw, tb.TableSchema);
		}

		/// <summary>
		/// Reads every field of the record in index order, each decoded by its own current kind; no
		/// field is skipped, unlike the simpleDataIntf list path.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPRecord record, bool saveCalcValue, int streamVersion = -1, bool simpleDataIntf = false)
		{
			for (int i = 0; i < record.FieldCount; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, record[i], saveCalcValue, streamVersion, simpleDataIntf);
			}
		}

		/// <summary>
		/// Writes every field in index order through Write(field). A calc field writes nothing
		/// unless saveCalcValue is true, so the reader must be given the same flag.
		/// </summary>
		public static void Write(StreamReaderWriter srw, IGSPRecord record, bool saveCalcValue)
		{
			for (int i = 0; i < record.FieldCount; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, record[i], saveCalcValue);
			}
		}

		/// <summary>
		/// The field's current kind is used as its stored kind.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPField field, bool saveCalcValue, int streamVersion = -1, bool simpleDataIntf = false)
		{
			BRITETIXModelStreamBuilder.Read(srw, field, field.FieldKind, saveCalcValue, streamVersion, simpleDataIntf);
		}

		/// <summary>
		/// Dispatches on the stored kind, not on the field's own kind. In simple mode, an
		/// expression field's text, or a null-expression data field's data-is-null flag, goes into
		/// the field at field.Index + 1. The field itself still receives its status and value
		/// through the ref overloads. Outside simple mode those values go onto the field itself.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPField field, TGSPFieldKind originFieldKind, bool saveCalcValue, int streamVersion = -1, bool simpleDataIntf = false)
		{
			switch (originFieldKind)
			{
			case TGSPFieldKind.fkCalc:
				BRITETIXModelStreamBuilder.DoReadCalcField(srw, field, streamVersion, saveCalcValue);
				return;
			case TGSPFieldKind.fkExpr:
			{
				if (!simpleDataIntf)
				{
					BRITETIXModelStreamBuilder.DoReadExprField(srw, field, streamVersion, saveCalcValue);
					return;
				}
				string expr = null;
				BRITETIXModelStreamBuilder.DoReadExprField(srw, field, streamVersion, saveCalcValue, ref expr);
				field.Record[field.Index + 1].AsString = expr;
				return;
			}
			case TGSPFieldKind.fkNullExprData:
			{
				if (!simpleDataIntf)
				{
					BRITETIXModelStreamBuilder.DoReadNullExprDataField(srw, field, streamVersion, saveCalcValue);
					return;
				}
				bool dataIsNull = false;
				BRITETIXModelStreamBuilder.DoReadNullExprDataField(srw, field, streamVersion, saveCalcValue, ref dataIsNull);
				field.Record[field.Index + 1].AsBoolean = dataIsNull;
				return;
			}
			case TGSPFieldKind.fkNestedTable:
				BRITETIXModelStreamBuilder.DoReadNestedTableField(srw, field, originFieldKind, saveCalcValue, streamVersion, simpleDataIntf);
				return;
			default:
				BRITETIXModelStreamBuilder.DoReadField(srw, streamVersion, field);
				return;
			}
		}

		/// <summary>
		/// Decodes a status byte and then, depending on its flags, the value; ExtStatus is taken
		/// from the status in every layout. In streams up to 2.1.0 the value is present whenever
		/// the null flag is clear, and IsInvalid is set afterwards. In the current layout, as
		/// DoWriteField writes it, neither an invalid field nor a null field has value bytes.
		/// Example: a status holding only the invalid flag reads a value in an old stream, and
		/// nothing more in a current one.
		/// </summary>
		private static void DoReadField(StreamReaderWriter srw, int streamVersion, IGSPField field)
		{
			TGSPFieldDataStatus status = (TGSPFieldDataStatus)srw.ReadByte();
			field.ExtStatus = (status & TGSPFieldDataStatus.fdsExtStatus) == TGSPFieldDataStatus.fdsExtStatus;
			if (streamVersion != -1 && streamVersion <= GStreamVersion_2_1_0)
			{
				if ((status & TGSPFieldDataStatus.fdsNull) == TGSPFieldDataStatus.fdsNull)
				{
					field.IsNull = true;
				}
				else
				{
					BRITETIXModelStreamBuilder.DoReadFieldData(srw, field);
				}
				field.IsInvalid = (status & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid;
				return;
			}
			field.IsInvalid = (status & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid;
			if (field.IsInvalid)
			{
				return;
			}
			if ((status & TGSPFieldDataStatus.fdsNull) == TGSPFieldDataStatus.fdsNull)
			{
				field.IsNull = true;
				return;
			}
			BRITETIXModelStreamBuilder.DoReadFieldData(srw, field);
		}

		/// <summary>
		/// Reads the value at the width DoWriteFieldData uses for the same type. Each case must
		/// consume exactly what was written, or every following field is read from the wrong
		/// offset.
		/// </summary>
		private static void DoReadFieldData(StreamReaderWriter srw, IGSPField field)
		{
			switch (field.DataType)
			{
			case TGSPDataType.dtBoolean:
				field.AsBoolean = srw.ReadBoolean();
				return;
			case TGSPDataType.dtShortInt:
				// dtShortInt is stored as a single byte, as is dtByte, and is read back signed so
				// a negative value survives a round trip.
				field.AsInteger = (sbyte)srw.ReadByte();
				return;
			case TGSPDataType.dtByte:
				field.AsInteger = srw.ReadByte();
				return;
			case TGSPDataType.dtSmallInt:
				field.AsInteger = srw.ReadInt16();
				return;
			// dtWord is read unsigned, so values from 0 to 65535 arrive intact in AsInteger.
			case TGSPDataType.dtWord:
				field.AsInteger = srw.ReadUInt16();
				return;
			case TGSPDataType.dtLongInt:
				field.AsInteger = srw.ReadInt32();
				return;
			case TGSPDataType.dtInt64:
				field.AsInt64 = srw.ReadInt64();
				return;
			// dtDecimal is stored as a double, so a decimal value carries only double precision.
			case TGSPDataType.dtDouble:
			case TGSPDataType.dtDecimal:
				field.AsFloat = srw.ReadDouble();
				return;
			// Stored as an OLE Automation date double; the writer stores field.AsFloat for this
			// type.
			case TGSPDataType.dtDateTime:
				field.AsDateTime = DateTime.FromOADate(srw.ReadDouble());
				return;
			// dtString uses the short-string encoding and dtText the long one, as in
			// DoWriteFieldData.
			case TGSPDataType.dtString:
				field.AsString = srw.ReadShortString();
				return;
			case TGSPDataType.dtText:
				field.AsString = srw.ReadString();
				return;
			case TGSPDataType.dtBlob:
				field.AsBlob = srw.ReadByteArray();
				return;
			// An unlisted data type consumes no bytes and only triggers the debug assertion.
			default:
				BRITETIXDebug.Assert(false, "错误的字段数据类型!");
				return;
			}
		}

		/// <summary>
		/// Same dispatch as Read(field, originFieldKind). Its only caller passes fkNestedTable, so
		/// control goes to the four-argument overload below.
		/// </summary>
		private static void DoReadNestedTableField(StreamReaderWriter srw, IGSPField field, TGSPFieldKind originFieldKind, bool saveCalcValue, int streamVersion, bool simpleDataIntf)
		{
			switch (originFieldKind)
			{
			case TGSPFieldKind.fkCalc:
				BRITETIXModelStreamBuilder.DoReadCalcField(srw, field, streamVersion, saveCalcValue);
				return;
			case TGSPFieldKind.fkExpr:
			{
				if (!simpleDataIntf)
				{
					BRITETIXModelStreamBuilder.DoReadExprField(srw, field, streamVersion, saveCalcValue);
					return;
				}
				string expr = null;
				BRITETIXModelStreamBuilder.DoReadExprField(srw, field, streamVersion, saveCalcValue, ref expr);
				field.Record[field.Index + 1].AsString = expr;
				return;
			}
			case TGSPFieldKind.fkNullExprData:
			{
				if (!simpleDataIntf)
				{
					BRITETIXModelStreamBuilder.DoReadNullExprDataField(srw, field, streamVersion, saveCalcValue);
					return;
				}
				bool dataIsNull = false;
				BRITETIXModelStreamBuilder.DoReadNullExprDataField(srw, field, streamVersion, saveCalcValue, ref dataIsNull);
				field.Record[field.Index + 1].AsBoolean = dataIsNull;
				return;
			}
			case TGSPFieldKind.fkNestedTable:
				BRITETIXModelStreamBuilder.DoReadNestedTableField(srw, field, streamVersion, simpleDataIntf);
				return;
			default:
				BRITETIXModelStreamBuilder.DoReadField(srw, streamVersion, field);
				return;
			}
		}

		/// <summary>
		/// Streams older than 1.11.21 hold the nested table's data directly, with no status byte.
		/// Later streams put a status byte first, and the data follows only when the null flag is
		/// clear. Both the status byte and the data are read from AStream.BaseStream through
		/// BRITETIXHelper and TGSPTableStreamBuilder, not through the reader's own methods.
		/// </summary>
		private static void DoReadNestedTableField(StreamReaderWriter AStream, IGSPField AField, int AStreamVersion, bool ASimpleDataIntf)
		{
			if (AStreamVersion != -1 && AStreamVersion < GStreamVersion_1_11_21)
			{
				TGSPTableStreamBuilder.ReadData(AStream.BaseStream, AField.AsTable, AStreamVersion, ASimpleDataIntf);
				return;
			}
			TGSPFieldDataStatus status = (TGSPFieldDataStatus)BRITETIXHelper.ReadByteFromStream(AStream.BaseStream);
			if ((status & TGSPFieldDataStatus.fdsNull) != TGSPFieldDataStatus.fdsNull)
			{
				TGSPTableStreamBuilder.ReadData(AStream.BaseStream, AField.AsTable, AStreamVersion, ASimpleDataIntf);
			}
		}

		/// <summary>
		/// Decodes a null-expression data field; an invalid field has nothing after its status
		/// byte. The value is present when the data-is-null flag is clear, or when calc values were
		/// saved and the null flag is clear, the same test DoWriteNullExprDataField uses. Otherwise
		/// IsNull is set. Example: with both flags set, saveCalcValue true and a stream of 1.13.0,
		/// a value is still read, because streams from 1.12.22 up to 1.16.30 carry one.
		/// </summary>
		private static void DoReadNullExprDataField(StreamReaderWriter srw, IGSPField field, int streamVersion, bool saveCalcValue, ref bool dataIsNull)
		{
			TGSPFieldDataStatus status = (TGSPFieldDataStatus)srw.ReadByte();
			field.IsInvalid = (status & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid;
			if (field.IsInvalid)
			{
				return;
			}
			if ((status & TGSPFieldDataStatus.fdsDataIsNull) != TGSPFieldDataStatus.fdsDataIsNull || (saveCalcValue && (status & TGSPFieldDataStatus.fdsNull) != TGSPFieldDataStatus.fdsNull))
			{
				BRITETIXModelStreamBuilder.DoReadFieldData(srw, field);
			}
			else
			{
				field.IsNull = true;
				if (saveCalcValue && streamVersion != -1 && streamVersion >= GStreamVersion_1_12_22 && streamVersion < GStreamVersion_1_16_30)
				{
					BRITETIXModelStreamBuilder.DoReadFieldData(srw, field);
				}
			}
			dataIsNull = false;
			// In both branches dataIsNull starts false and becomes true only when the stored
			// data-is-null flag is set.
			if (field.Record.Table.Mode == TGSPMode.gmLoad | field.Record.RecNo == -1)
			{
				dataIsNull = (status & TGSPFieldDataStatus.fdsDataIsNull) == TGSPFieldDataStatus.fdsDataIsNull;
				return;
			}
			if ((status & TGSPFieldDataStatus.fdsDataIsNull) == TGSPFieldDataStatus.fdsDataIsNull)
			{
				dataIsNull = true;
			}
		}

		/// <summary>
		/// Applies the decoded flag: while the table is loading, or for a record with RecNo -1,
		/// DataIsNull is copied either way. In any other case the flag can only set DataIsNull to
		/// true, never clear it.
		/// </summary>
		private static void DoReadNullExprDataField(StreamReaderWriter srw, IGSPField field, int streamVersion, bool saveCalcValue)
		{
			bool dataIsNull = false;
			BRITETIXModelStreamBuilder.DoReadNullExprDataField(srw, field, streamVersion, saveCalcValue, ref dataIsNull);
			if (field.Record.Table.Mode == TGSPMode.gmLoad || field.Record.RecNo == -1)
			{
				field.DataIsNull = dataIsNull;
				return;
			}
			if (dataIsNull)
			{
				field.DataIsNull = true;
			}
		}

		/// <summary>
		/// With saveCalcValue, a full status-and-value entry is read into the field when its record
		/// is alone or its table is loading, and skipped otherwise. Without saveCalcValue, only the
		/// status byte is read, setting null and ExtStatus. The expression text then follows, in
		/// the order DoWriteExprField writes it.
		/// </summary>
		private static void DoReadExprField(StreamReaderWriter srw, IGSPField field, int streamVersion, bool saveCalcValue, ref string expr)
		{
			if (saveCalcValue)
			{
				if (field.Record.IsAlone() || field.Record.Table.Mode == TGSPMode.gmLoad)
				{
					BRITETIXModelStreamBuilder.DoReadField(srw, streamVersion, field);
				}
				else
				{
					// DoSkipData consumes the bytes but leaves field.IsNull unchanged, so the
					// version check below sees the field's earlier null state.
					BRITETIXModelStreamBuilder.DoSkipData(srw, field);
				}
			}
			else
			{
				TGSPFieldDataStatus status = (TGSPFieldDataStatus)srw.ReadByte();
				if ((status & TGSPFieldDataStatus.fdsNull) == TGSPFieldDataStatus.fdsNull)
				{
					field.IsNull = true;
				}
				field.ExtStatus = (status & TGSPFieldDataStatus.fdsExtStatus) == TGSPFieldDataStatus.fdsExtStatus;
			}
			// Streams before 1.15.26 store no expression after a null field, so nothing more is
			// read.
			if (streamVersion != -1 && streamVersion < GStreamVersion_1_15_26 && field.IsNull)
			{
				expr = string.Empty;
				return;
			}
			expr = srw.ReadString();
			// Example: an older stream holding "." yields "0".
			if (streamVersion != -1 && streamVersion < GStreamVersion_2_1_0 && expr == ".")
			{
				expr = "0";
			}
		}

		/// <summary>
		/// Used outside simple mode: the expression read from the stream is assigned to the field
		/// itself.
		/// </summary>
		private static void DoReadExprField(StreamReaderWriter srw, IGSPField field, int streamVersion, bool saveCalcValue)
		{
			string expr = null;
			BRITETIXModelStreamBuilder.DoReadExprField(srw, field, streamVersion, saveCalcValue, ref expr);
			field.Expression = expr;
		}

		/// <summary>
		/// Without saveCalcValue nothing is stored for a calc field, since Write(field) writes
		/// nothing in that case. Otherwise the value is loaded only into a record that is alone or
		/// belongs to a loading table; other records skip the bytes and keep their current value.
		/// </summary>
		private static void DoReadCalcField(StreamReaderWriter srw, IGSPField field, int streamVersion, bool saveCalcValue)
		{
			if (!saveCalcValue)
			{
				return;
			}
			if (field.Record.IsAlone() || field.Record.Table.Mode == TGSPMode.gmLoad)
			{
				BRITETIXModelStreamBuilder.DoReadField(srw, streamVersion, field);
				return;
			}
			BRITETIXModelStreamBuilder.DoSkipData(srw, field);
		}

		/// <summary>
		/// Consumes a field's value bytes without storing them, at the widths DoReadFieldData uses.
		/// A value is present only when neither the null nor the invalid flag is set, which is the
		/// current layout's rule, whatever the stream version.
		/// </summary>
		private static void DoSkipData(StreamReaderWriter srw, IGSPField field)
		{
			TGSPFieldDataStatus status = (TGSPFieldDataStatus)srw.ReadByte();
			if ((status & TGSPFieldDataStatus.fdsNull) != TGSPFieldDataStatus.fdsNull && (status & TGSPFieldDataStatus.fdsInvalid) != TGSPFieldDataStatus.fdsInvalid)
			{
				switch (field.DataType)
				{
				case TGSPDataType.dtBoolean:
					srw.ReadBoolean();
					return;
				case TGSPDataType.dtShortInt:
				case TGSPDataType.dtByte:
					srw.ReadByte();
					return;
				case TGSPDataType.dtSmallInt:
					srw.ReadInt16();
					return;
				case TGSPDataType.dtWord:
					srw.ReadUInt16();
					return;
				case TGSPDataType.dtLongInt:
					srw.ReadInt32();
					return;
				case TGSPDataType.dtInt64:
					srw.ReadInt64();
					return;
				case TGSPDataType.dtDouble:
				case TGSPDataType.dtDecimal:
					srw.ReadDouble();
					return;
				case TGSPDataType.dtDateTime:
					srw.ReadDouble();
					return;
				case TGSPDataType.dtString:
					srw.ReadShortString();
					return;
				case TGSPDataType.dtText:
					srw.ReadString();
					return;
				case TGSPDataType.dtBlob:
					srw.ReadByteArray();
					return;
				}
				// Reached only for an unlisted data type; nothing beyond the status byte has been
				// consumed.
				BRITETIXDebug.Assert(false, "错误的字段数据类型");
			}
		}

		/// <summary>
		/// Writes one field by its current kind. Expression, null-expression data and nested-table
		/// fields have their own layouts, and other kinds get a status byte plus a value.
		/// </summary>
		public static void Write(StreamReaderWriter srw, IGSPField field, bool saveCalcValue)
		{
			switch (field.FieldKind)
			{
			case TGSPFieldKind.fkCalc:
				if (saveCalcValue)
				{
					BRITETIXModelStreamBuilder.DoWriteField(srw, field);
					return;
				}
				// With saveCalcValue false a calc field writes no bytes, and DoReadCalcField then
				// reads none.
				break;
			case TGSPFieldKind.fkExpr:
				BRITETIXModelStreamBuilder.DoWriteExprField(srw, field, saveCalcValue);
				return;
			case TGSPFieldKind.fkNullExprData:
				BRITETIXModelStreamBuilder.DoWriteNullExprDataField(srw, field, saveCalcValue);
				return;
			case TGSPFieldKind.fkNestedTable:
				BRITETIXModelStreamBuilder.DoWriteNestedTableField(srw, field, saveCalcValue);
				return;
			default:
				BRITETIXModelStreamBuilder.DoWriteField(srw, field);
				break;
			}
		}

		/// <summary>
		/// Writes a status byte of 0, then the nested table's data through WriteData, which saves
		/// through the table's base-stream persistence. DoReadNestedTableField reads this byte and
		/// tests its null flag.
		/// </summary>
		private static void DoWriteNestedTableField(StreamReaderWriter srw, IGSPField field, bool saveCalcValue)
		{
			srw.WriteByte((byte)0);
			BRITETIXModelStreamBuilder.WriteData(srw, field.AsTable, saveCalcValue);
		}

		/// <summary>
		/// Writes the status byte, then a value under the same rule DoReadNullExprDataField uses to
		/// read one. An invalid field writes the status byte only.
		/// </summary>
		private static void DoWriteNullExprDataField(StreamReaderWriter srw, IGSPField field, bool saveCalcValue)
		{
			TGSPFieldDataStatus status = BRITETIXModelStreamBuilder.DoGetFieldDataStatus(field);
			srw.WriteByte((byte)status);
			if ((status & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid)
			{
				return;
			}
			if ((status & TGSPFieldDataStatus.fdsDataIsNull) != TGSPFieldDataStatus.fdsDataIsNull || (saveCalcValue && (status & TGSPFieldDataStatus.fdsNull) != TGSPFieldDataStatus.fdsNull))
			{
				BRITETIXModelStreamBuilder.DoWriteFieldData(srw, field);
			}
		}

		/// <summary>
		/// Mirror of DoReadFieldData; the widths of the two methods must stay paired.
		/// </summary>
		private static void DoWriteFieldData(StreamReaderWriter srw, IGSPField field)
		{
			switch (field.DataType)
			{
			case TGSPDataType.dtBoolean:
				srw.WriteBoolean(field.AsBoolean);
				return;
			case TGSPDataType.dtShortInt:
			case TGSPDataType.dtByte:
				// Example: a dtShortInt of -5 is cast to byte 251, and the reader's sbyte cast
				// turns it back into -5. A dtByte above 255 keeps only its low 8 bits.
				srw.WriteByte((byte)field.AsInteger);
				return;
			case TGSPDataType.dtSmallInt:
				srw.WriteInt16((short)field.AsInteger);
				return;
			case TGSPDataType.dtWord:
				srw.WriteUInt16((ushort)field.AsInteger);
				return;
			case TGSPDataType.dtLongInt:
				srw.WriteInt32(field.AsInteger);
				return;
			case TGSPDataType.dtInt64:
				srw.WriteInt64(field.AsInt64);
				return;
			case TGSPDataType.dtDouble:
			case TGSPDataType.dtDecimal:
				srw.WriteDouble(field.AsFloat);
				return;
			// The reader turns this double back into a date through DateTime.FromOADate.
			case TGSPDataType.dtDateTime:
				srw.WriteDouble(field.AsFloat);
				return;
			case TGSPDataType.dtString:
				srw.WriteShortString(field.AsString);
				return;
			case TGSPDataType.dtText:
				srw.WriteString(field.AsString);
				return;
			case TGSPDataType.dtBlob:
				srw.WriteByteArray(field.AsBlob);
				return;
			default:
				BRITETIXDebug.Assert(false, "");
				return;
			}
		}

		/// <summary>
		/// Builds the status flags. An invalid field gets neither the data-is-null nor the null
		/// flag, while ExtStatus is added either way. Example: an invalid field with ExtStatus
		/// gives fdsInvalid|fdsExtStatus; a valid field that is null with null data gives
		/// fdsDataIsNull|fdsNull.
		/// </summary>
		private static TGSPFieldDataStatus DoGetFieldDataStatus(IGSPField field)
		{
			TGSPFieldDataStatus status = TGSPFieldDataStatus.fdsNone;
			if (field.IsInvalid)
			{
				status |= TGSPFieldDataStatus.fdsInvalid;
			}
			else
			{
				if (field.DataIsNull)
				{
					status |= TGSPFieldDataStatus.fdsDataIsNull;
				}
				if (field.IsNull)
				{
					status |= TGSPFieldDataStatus.fdsNull;
				}
			}
			if (field.ExtStatus)
			{
				status |= TGSPFieldDataStatus.fdsExtStatus;
			}
			return status;
		}

		/// <summary>
		/// Writes the status, plus the value when saveCalcValue is true, then the expression text.
		/// The text is written even for null fields, which readers of streams from 1.15.26 expect.
		/// </summary>
		private static void DoWriteExprField(StreamReaderWriter srw, IGSPField field, bool saveCalcValue)
		{
			if (saveCalcValue)
			{
				BRITETIXModelStreamBuilder.DoWriteField(srw, field);
			}
			else
			{
				TGSPFieldDataStatus status = BRITETIXModelStreamBuilder.DoGetFieldDataStatus(field);
				srw.WriteByte((byte)status);
			}
			srw.WriteString(field.Expression);
		}

		/// <summary>
		/// Writes the status byte, and the value only when the field is neither invalid nor null.
		/// </summary>
		private static void DoWriteField(StreamReaderWriter srw, IGSPField field)
		{
			TGSPFieldDataStatus status = BRITETIXModelStreamBuilder.DoGetFieldDataStatus(field);
			srw.WriteByte((byte)status);
			if ((status & TGSPFieldDataStatus.fdsInvalid) != TGSPFieldDataStatus.fdsInvalid && (status & TGSPFieldDataStatus.fdsNull) != TGSPFieldDataStatus.fdsNull)
			{
				BRITETIXModelStreamBuilder.DoWriteFieldData(srw, field);
			}
		}

		/// <summary>
		/// Reads the table schema's base properties in the fixed order DoWriteBaseInfo writes them,
		/// ending with the extension property list.
		/// </summary>
		public static void DoReadBaseInfo(StreamReaderWriter srw, IGSPTableSchema tableSchema)
		{
			tableSchema.NameSpace = srw.ReadShortString();
			tableSchema.Name = srw.ReadShortString();
			tableSchema.AliasName = srw.ReadShortString();
			tableSchema.DisplayName = srw.ReadShortString();
			tableSchema.Catalog = srw.ReadShortString();
			tableSchema.Remark = srw.ReadString();
			tableSchema.ExtData = srw.ReadString();
			tableSchema.KeyValueMacroFriendTableNames = srw.ReadString();
			tableSchema.PrimaryKeyMinVal = srw.ReadInt32();
			tableSchema.RowRefEnable = srw.ReadBoolean();
			tableSchema.CommandEnable = srw.ReadBoolean();
			tableSchema.ApplyUpdateEnabled = srw.ReadBoolean();
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.ExtPropDefs);
		}

		public static void DoWriteBaseInfo(StreamReaderWriter srw, IGSPTableSchema tableSchema)
		{
			srw.WriteShortString(tableSchema.NameSpace);
			srw.WriteShortString(tableSchema.Name);
			srw.WriteShortString(tableSchema.AliasName);
			srw.WriteShortString(tableSchema.DisplayName);
			srw.WriteShortString(tableSchema.Catalog);
			srw.WriteString(tableSchema.Remark);
			srw.WriteString(tableSchema.ExtData);
			srw.WriteString(tableSchema.KeyValueMacroFriendTableNames);
			srw.WriteInt32(tableSchema.PrimaryKeyMinVal);
			srw.WriteBoolean(tableSchema.RowRefEnable);
			srw.WriteBoolean(tableSchema.CommandEnable);
			srw.WriteBoolean(tableSchema.ApplyUpdateEnabled);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.ExtPropDefs);
		}

		/// <summary>
		/// Clears the schema first, because Read(fieldSchemas) appends to what is there. It then
		/// reads the base info, field schemas, custom macros, key-value macro, constants and five
		/// rule lists, in the same order as Write.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPTableSchema tableSchema)
		{
			tableSchema.Clear();
			BRITETIXModelStreamBuilder.DoReadBaseInfo(srw, tableSchema);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.FieldSchemas);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.CustomMacroDefs);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.KeyValueMacroDef);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.ConstDefs);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.InsertRuleDefs);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.DeleteRuleDefs);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.MoveRuleDefs);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.ModifyRuleDefs);
			BRITETIXModelStreamBuilder.Read(srw, tableSchema.ReadonlyRuleDefs);
		}

		public static void Write(StreamReaderWriter srw, IGSPTableSchema tableSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteBaseInfo(srw, tableSchema);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.FieldSchemas);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.CustomMacroDefs);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.KeyValueMacroDef);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.ConstDefs);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.InsertRuleDefs);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.DeleteRuleDefs);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.MoveRuleDefs);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.ModifyRuleDefs);
			BRITETIXModelStreamBuilder.Write(srw, tableSchema.ReadonlyRuleDefs);
		}

		/// <summary>
		/// Dispatches on a FieldKind already set on the schema, since Read(fieldSchemas) creates it
		/// from the kind byte. The layouts build on one another: base; data adds required and
		/// lookup settings; normal adds unique, index and constraint settings; enum adds names.
		/// fkExpr and fkNullExprData share one layout, and unlisted kinds have no body on either
		/// side.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			switch (fieldSchema.FieldKind)
			{
			case TGSPFieldKind.fkPrimaryKey:
				BRITETIXModelStreamBuilder.DoReadPrimaryKeyFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkForeignKey:
				BRITETIXModelStreamBuilder.DoReadForeignKeyFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkNormalData:
				BRITETIXModelStreamBuilder.DoReadNormalDataFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkEnum:
				BRITETIXModelStreamBuilder.DoReadEnumFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkCalc:
				BRITETIXModelStreamBuilder.DoReadCalcFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkExpr:
			case TGSPFieldKind.fkNullExprData:
				BRITETIXModelStreamBuilder.DoReadNullExprDataFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkNestedTable:
				BRITETIXModelStreamBuilder.DoReadNestedTableFieldSchema(srw, fieldSchema);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Reads the base properties, then a full nested table schema, recursing through
		/// Read(tableSchema).
		/// </summary>
		private static void DoReadNestedTableFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadBaseFieldSchema(srw, fieldSchema);
			BRITETIXModelStreamBuilder.Read(srw, ((IGSPNestedTableFieldSchema)fieldSchema).NestedTableSchema);
		}

		private static void DoReadNullExprDataFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadDataFieldSchema(srw, fieldSchema);
			((IGSPNullExprDataFieldSchema)fieldSchema).CalcResultApplyUpdateEnabled = srw.ReadBoolean();
			((IGSPNullExprDataFieldSchema)fieldSchema).NullExpr = srw.ReadString();
			((IGSPNullExprDataFieldSchema)fieldSchema).ConstraintErrMsg = srw.ReadString();
		}

		private static void DoReadCalcFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadBaseFieldSchema(srw, fieldSchema);
			((IGSPCalcFieldSchema)fieldSchema).CalcResultApplyUpdateEnabled = srw.ReadBoolean();
			((IGSPCalcFieldSchema)fieldSchema).CalcExpr = srw.ReadString();
		}

		private static void DoReadEnumFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadNormalDataFieldSchema(srw, fieldSchema);
			((IGSPEnumFieldSchema)fieldSchema).EnumNames = srw.ReadString();
		}

		private static void DoReadNormalDataFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadDataFieldSchema(srw, fieldSchema);
			fieldSchema.IsUnique = srw.ReadBoolean();
			fieldSchema.IsIndexField = srw.ReadBoolean();
			fieldSchema.Constraint = srw.ReadString();
			fieldSchema.ConstraintErrMsg = srw.ReadString();
			fieldSchema.IsUniqueErrMsg = srw.ReadString();
		}

		private static void DoReadForeignKeyFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadDataFieldSchema(srw, fieldSchema);
			IGSPForeignKeyFieldSchema foreignKeyFieldSchema = (IGSPForeignKeyFieldSchema)fieldSchema;
			foreignKeyFieldSchema.IsUnique = srw.ReadBoolean();
			foreignKeyFieldSchema.MasterTableName = srw.ReadShortString();
			foreignKeyFieldSchema.Aggregate = srw.ReadBoolean();
			// The master-detail relationship is stored as one byte.
			foreignKeyFieldSchema.Relationship = (TGSPMasterDetailRelationship)srw.ReadByte();
			foreignKeyFieldSchema.IsUniqueErrMsg = srw.ReadString();
			foreignKeyFieldSchema.ConstraintErrMsg = srw.ReadString();
		}

		private static void DoReadPrimaryKeyFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadBaseFieldSchema(srw, fieldSchema);
			fieldSchema.IsUniqueErrMsg = srw.ReadString();
		}

		/// <summary>
		/// The prefix shared by every field kind; its order must match DoWriteBaseFieldSchema.
		/// </summary>
		private static void DoReadBaseFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			fieldSchema.FieldName = srw.ReadShortString();
			fieldSchema.AliasName = srw.ReadShortString();
			fieldSchema.DisplayName = srw.ReadShortString();
			fieldSchema.Hint = srw.ReadString();
			fieldSchema.Remark = srw.ReadString();
			fieldSchema.ExtData = srw.ReadString();
			fieldSchema.ApplyUpdateEnabled = srw.ReadBoolean();
			fieldSchema.DataType = (TGSPDataType)srw.ReadByte();
			fieldSchema.Precision = srw.ReadByte();
			fieldSchema.IgnoreZero = srw.ReadBoolean();
			fieldSchema.IsUniCode = srw.ReadBoolean();
			// Read unsigned but written through a short cast: if both methods use the same two
			// bytes, 40000 is written as -25536 and comes back as 40000.
			fieldSchema.StrLength = srw.ReadUInt16();
			fieldSchema.TrimSpace = srw.ReadBoolean();
			fieldSchema.CaseSensitive = srw.ReadBoolean();
			BRITETIXModelStreamBuilder.Read(srw, fieldSchema.ExtPropDefs);
		}

		/// <summary>
		/// Data prefix: the base properties, then required, lookup settings, the readonly and
		/// default expressions and the required message.
		/// </summary>
		private static void DoReadDataFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoReadBaseFieldSchema(srw, fieldSchema);
			fieldSchema.Required = srw.ReadBoolean();
			fieldSchema.LookupKind = (TGSPLookupKind)srw.ReadByte();
			fieldSchema.LookupList = srw.ReadString();
			fieldSchema.LookupSQL = srw.ReadString();
			fieldSchema.LookupTableName = srw.ReadShortString();
			fieldSchema.LookupDescription = srw.ReadString();
			fieldSchema.LookupResult = srw.ReadString();
			fieldSchema.LookupCondition = srw.ReadString();
			fieldSchema.LookupNullStr = srw.ReadString();
			fieldSchema.ReadonlyExpr = srw.ReadString();
			fieldSchema.DefaultExpr = srw.ReadString();
			fieldSchema.RequiredErrMsg = srw.ReadString();
		}

		/// <summary>
		/// Mirror of Read(fieldSchema): a kind handled here needs the same branch there, or the
		/// reader misses its body.
		/// </summary>
		public static void Write(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			switch (fieldSchema.FieldKind)
			{
			case TGSPFieldKind.fkPrimaryKey:
				BRITETIXModelStreamBuilder.DoWritePrimaryKeyFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkForeignKey:
				BRITETIXModelStreamBuilder.DoWriteForeignKeyFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkNormalData:
				BRITETIXModelStreamBuilder.DoWriteNormalDataFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkEnum:
				BRITETIXModelStreamBuilder.DoWriteEnumFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkCalc:
				BRITETIXModelStreamBuilder.DoWriteCalcFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkExpr:
			case TGSPFieldKind.fkNullExprData:
				BRITETIXModelStreamBuilder.DoWriteNullExprDataFieldSchema(srw, fieldSchema);
				return;
			case TGSPFieldKind.fkNestedTable:
				BRITETIXModelStreamBuilder.DoWriteNestedTableFieldSchema(srw, fieldSchema);
				return;
			default:
				return;
			}
		}

		private static void DoWriteNestedTableFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteBaseFieldSchema(srw, fieldSchema);
			BRITETIXModelStreamBuilder.Write(srw, ((IGSPNestedTableFieldSchema)fieldSchema).NestedTableSchema);
		}

		private static void DoWriteNullExprDataFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteDataFieldSchema(srw, fieldSchema);
			srw.WriteBoolean(((IGSPNullExprDataFieldSchema)fieldSchema).CalcResultApplyUpdateEnabled);
			srw.WriteString(((IGSPNullExprDataFieldSchema)fieldSchema).NullExpr);
			srw.WriteString(((IGSPNullExprDataFieldSchema)fieldSchema).ConstraintErrMsg);
		}

		private static void DoWriteCalcFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteBaseFieldSchema(srw, fieldSchema);
			srw.WriteBoolean(((IGSPCalcFieldSchema)fieldSchema).CalcResultApplyUpdateEnabled);
			srw.WriteString(((IGSPCalcFieldSchema)fieldSchema).CalcExpr);
		}

		private static void DoWriteEnumFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteNormalDataFieldSchema(srw, fieldSchema);
			srw.WriteString(((IGSPEnumFieldSchema)fieldSchema).EnumNames);
		}

		private static void DoWriteNormalDataFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteDataFieldSchema(srw, fieldSchema);
			srw.WriteBoolean(fieldSchema.IsUnique);
			srw.WriteBoolean(fieldSchema.IsIndexField);
			srw.WriteString(fieldSchema.Constraint);
			srw.WriteString(fieldSchema.ConstraintErrMsg);
			srw.WriteString(fieldSchema.IsUniqueErrMsg);
		}

		private static void DoWriteForeignKeyFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteDataFieldSchema(srw, fieldSchema);
			srw.WriteBoolean(((IGSPForeignKeyFieldSchema)fieldSchema).IsUnique);
			srw.WriteShortString(((IGSPForeignKeyFieldSchema)fieldSchema).MasterTableName);
			srw.WriteBoolean(((IGSPForeignKeyFieldSchema)fieldSchema).Aggregate);
			srw.WriteByte((byte)((IGSPForeignKeyFieldSchema)fieldSchema).Relationship);
			srw.WriteString(((IGSPForeignKeyFieldSchema)fieldSchema).IsUniqueErrMsg);
			srw.WriteString(((IGSPForeignKeyFieldSchema)fieldSchema).ConstraintErrMsg);
		}

		private static void DoWritePrimaryKeyFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteBaseFieldSchema(srw, fieldSchema);
			srw.WriteString(fieldSchema.IsUniqueErrMsg);
		}

		private static void DoWriteBaseFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			srw.WriteShortString(fieldSchema.FieldName);
			srw.WriteShortString(fieldSchema.AliasName);
			srw.WriteShortString(fieldSchema.DisplayName);
			srw.WriteString(fieldSchema.Hint);
			srw.WriteString(fieldSchema.Remark);
			srw.WriteString(fieldSchema.ExtData);
			srw.WriteBoolean(fieldSchema.ApplyUpdateEnabled);
			srw.WriteByte((byte)fieldSchema.DataType);
			srw.WriteByte(fieldSchema.Precision);
			srw.WriteBoolean(fieldSchema.IgnoreZero);
			srw.WriteBoolean(fieldSchema.IsUniCode);
			srw.WriteInt16((short)fieldSchema.StrLength);
			srw.WriteBoolean(fieldSchema.TrimSpace);
			srw.WriteBoolean(fieldSchema.CaseSensitive);
			BRITETIXModelStreamBuilder.Write(srw, fieldSchema.ExtPropDefs);
		}

		private static void DoWriteDataFieldSchema(StreamReaderWriter srw, IGSPFieldSchema fieldSchema)
		{
			BRITETIXModelStreamBuilder.DoWriteBaseFieldSchema(srw, fieldSchema);
			srw.WriteBoolean(fieldSchema.Required);
			srw.WriteByte((byte)fieldSchema.LookupKind);
			srw.WriteString(fieldSchema.LookupList);
			srw.WriteString(fieldSchema.LookupSQL);
			srw.WriteShortString(fieldSchema.LookupTableName);
			srw.WriteString(fieldSchema.LookupDescription);
			srw.WriteString(fieldSchema.LookupResult);
			srw.WriteString(fieldSchema.LookupCondition);
			srw.WriteString(fieldSchema.LookupNullStr);
			srw.WriteString(fieldSchema.ReadonlyExpr);
			srw.WriteString(fieldSchema.DefaultExpr);
			srw.WriteString(fieldSchema.RequiredErrMsg);
		}

		/// <summary>
		/// Each entry is a kind byte followed by its body; Insert(-1, kind) creates a schema of
		/// that kind before the body is read. The collection is not cleared here.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPFieldSchemas fieldSchemas)
		{
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				TGSPFieldKind fieldKind = (TGSPFieldKind)srw.ReadByte();
				BRITETIXModelStreamBuilder.Read(srw, fieldSchemas.Insert(-1, fieldKind));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPFieldSchemas fieldSchemas)
		{
			srw.WriteInt32(fieldSchemas.Count);
			for (int i = 0; i < fieldSchemas.Count; i++)
			{
				// This kind byte lets the reader create the right schema type before reading the
				// body.
				srw.WriteByte((byte)fieldSchemas[i].FieldKind);
				BRITETIXModelStreamBuilder.Write(srw, fieldSchemas[i]);
			}
		}

		/// <summary>
		/// Clears the list, reads an int32 count, and for each entry creates an item with
		/// Insert(-1) before reading it. Scripts, macro definitions, rule lists and constants below
		/// use the same pattern.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPExtPropDefs extPropDefs)
		{
			extPropDefs.Clear();
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, extPropDefs.Insert(-1));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPExtPropDefs extPropDefs)
		{
			srw.WriteInt32(extPropDefs.Count);
			for (int i = 0; i < extPropDefs.Count; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, extPropDefs[i]);
			}
		}

		/// <summary>
		/// A short-string Code and a long-string Value; DoBuildReadFieldInfos looks entries up by
		/// Code.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPExtPropDef extPropDef)
		{
			extPropDef.Code = srw.ReadShortString();
			extPropDef.Value = srw.ReadString();
		}

		public static void Write(StreamReaderWriter srw, IGSPExtPropDef extPropDef)
		{
			srw.WriteShortString(extPropDef.Code);
			srw.WriteString(extPropDef.Value);
		}

		/// <summary>
		/// Same count-prefixed pattern: cleared first, then a name and script text for each entry.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPScripts scripts)
		{
			scripts.Clear();
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, scripts.Insert(-1));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPScripts scripts)
		{
			srw.WriteInt32(scripts.Count);
			for (int i = 0; i < scripts.Count; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, scripts[i]);
			}
		}

		public static void Read(StreamReaderWriter srw, IGSPScript script)
		{
			script.Name = srw.ReadShortString();
			script.ScriptText = srw.ReadString();
		}

		public static void Write(StreamReaderWriter srw, IGSPScript script)
		{
			srw.WriteShortString(script.Name);
			srw.WriteString(script.ScriptText);
		}

		public static void Read(StreamReaderWriter srw, IGSPCustomMacroDefs macroDefs)
		{
			macroDefs.Clear();
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, macroDefs.Insert(-1));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPCustomMacroDefs macroDefs)
		{
			srw.WriteInt32(macroDefs.Count);
			for (int i = 0; i < macroDefs.Count; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, macroDefs[i]);
			}
		}

		/// <summary>
		/// Six values in a fixed order; the short strings come first, as in the writer.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPCustomMacroDef macroDef)
		{
			macroDef.Code = srw.ReadShortString();
			macroDef.AliasCode = srw.ReadShortString();
			macroDef.Description = srw.ReadString();
			macroDef.ValueExpr = srw.ReadString();
			macroDef.ExtData = srw.ReadString();
			macroDef.Remark = srw.ReadString();
		}

		public static void Write(StreamReaderWriter srw, IGSPCustomMacroDef macroDef)
		{
			srw.WriteShortString(macroDef.Code);
			srw.WriteShortString(macroDef.AliasCode);
			srw.WriteString(macroDef.Description);
			srw.WriteString(macroDef.ValueExpr);
			srw.WriteString(macroDef.ExtData);
			srw.WriteString(macroDef.Remark);
		}

		/// <summary>
		/// Count-prefixed, and cleared before reading.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPRuleDefs ruleDefs)
		{
			ruleDefs.Clear();
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, ruleDefs.Insert(-1));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPRuleDefs ruleDefs)
		{
			srw.WriteInt32(ruleDefs.Count);
			for (int i = 0; i < ruleDefs.Count; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, ruleDefs[i]);
			}
		}

		/// <summary>
		/// Four values per rule; the order must match the writer below.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPRuleDef ruleDef)
		{
			ruleDef.Name = srw.ReadShortString();
			ruleDef.Constraint = srw.ReadString();
			ruleDef.ConstraintErrMsg = srw.ReadString();
			ruleDef.Remark = srw.ReadString();
		}

		public static void Write(StreamReaderWriter srw, IGSPRuleDef ruleDef)
		{
			srw.WriteShortString(ruleDef.Name);
			srw.WriteString(ruleDef.Constraint);
			srw.WriteString(ruleDef.ConstraintErrMsg);
			srw.WriteString(ruleDef.Remark);
		}

		public static void Read(StreamReaderWriter srw, IGSPReadonlyRuleDefs ruleDefs)
		{
			ruleDefs.Clear();
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, ruleDefs.Insert(-1));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPReadonlyRuleDefs ruleDefs)
		{
			srw.WriteInt32(ruleDefs.Count);
			for (int i = 0; i < ruleDefs.Count; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, ruleDefs[i]);
			}
		}

		/// <summary>
		/// Unlike a plain rule, this one holds a record-level and a field-level constraint.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPReadonlyRuleDef ruleDef)
		{
			ruleDef.Name = srw.ReadShortString();
			ruleDef.RecordConstraint = srw.ReadString();
			ruleDef.FieldConstraint = srw.ReadString();
			ruleDef.ConstraintErrMsg = srw.ReadString();
			ruleDef.Remark = srw.ReadString();
		}

		public static void Write(StreamReaderWriter srw, IGSPReadonlyRuleDef ruleDef)
		{
			srw.WriteShortString(ruleDef.Name);
			srw.WriteString(ruleDef.RecordConstraint);
			srw.WriteString(ruleDef.FieldConstraint);
			srw.WriteString(ruleDef.ConstraintErrMsg);
			srw.WriteString(ruleDef.Remark);
		}

		/// <summary>
		/// Count-prefixed constants; each one is a short-string code followed by long-string
		/// description and value.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPConstDefs constDefs)
		{
			constDefs.Clear();
			int count = srw.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BRITETIXModelStreamBuilder.Read(srw, constDefs.Insert(-1));
			}
		}

		public static void Write(StreamReaderWriter srw, IGSPConstDefs constDefs)
		{
			srw.WriteInt32(constDefs.Count);
			for (int i = 0; i < constDefs.Count; i++)
			{
				BRITETIXModelStreamBuilder.Write(srw, constDefs[i]);
			}
		}

		public static void Read(StreamReaderWriter srw, IGSPConstDef constDef)
		{
			constDef.Code = srw.ReadShortString();
			constDef.Description = srw.ReadString();
			constDef.Value = srw.ReadString();
		}

		public static void Write(StreamReaderWriter srw, IGSPConstDef constDef)
		{
			srw.WriteShortString(constDef.Code);
			srw.WriteString(constDef.Description);
			srw.WriteString(constDef.Value);
		}

		/// <summary>
		/// A single definition with no count prefix: three field names as short strings.
		/// </summary>
		public static void Read(StreamReaderWriter srw, IGSPKeyValueMacroDef macroDef)
		{
			macroDef.CodeFieldName = srw.ReadShortString();
			macroDef.DescriptionFieldName = srw.ReadShortString();
			macroDef.ValueFieldName = srw.ReadShortString();
		}

		public static void Write(StreamReaderWriter srw, IGSPKeyValueMacroDef macroDef)
		{
			srw.WriteShortString(macroDef.CodeFieldName);
			srw.WriteShortString(macroDef.DescriptionFieldName);
			srw.WriteShortString(macroDef.ValueFieldName);
		}
	}
}
