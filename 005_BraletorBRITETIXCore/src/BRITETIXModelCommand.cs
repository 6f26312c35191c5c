/*
 * Defines the undoable model-level commands and the builder that creates each one by its command
 * kind. The to-runtime and clear commands inherit snapshot handling from TGSPModelCommand. Their
 * RestoreData reads a snapshot into a temporary model and synchronizes it into the live one. The
 * add and remove database commands share one stream with a count byte followed by serialized
 * databases, and they call DoAdd and DoRemove in opposite directions. The move command keeps only
 * two indices. RegisterTypes registers one builder per kind with BRITETIXCommandProvider, and
 * CreateCommand maps the kind back to its class.
 */
using System.IO;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.GEP.Core;
namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// 模型切换到运行状态
	/// </summary>
	public class TGSPModelToRuntimeCommand : TGSPModelCommand
	{
		public TGSPModelToRuntimeCommand(TGSPModel AModel)
			: base(AModel)
		{
			CommandKind = BRITETIXCommandType.cmdModelToRuntime;
		}

		public override string UndoPrompt
		{
			get
			{
				// The fixed prompt is only a fallback when the base prompt is null or empty, so a
				// prompt set through the setter takes precedence.
				string result = base.UndoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SUndoModelToRuntime;
				return result;
			}
			set
			{
				base.UndoPrompt = value;
			}
		}


		public override string RedoPrompt
		{
			get
			{
				string result = base.RedoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SRedoModelToRuntime;
				return result;
			}
			set
			{
				base.RedoPrompt = value;
			}
		}

		/// <summary>
		/// Rebuilds the model from a snapshot stream. The snapshot is read into a throwaway model,
		/// and Synchronize(temp, model) then carries its state into the live model.
		/// </summary>
		protected override void RestoreData(Stream ASource)
		{
			BRITETIXDebug.Assert(ASource != null);
			TGSPModel model = Model;
			BRITETIXDebug.Assert(model != null);
			TGSPModel temp = new TGSPModel(false, model.GEPEngine);
			// The temporary model is always put in design mode here, whatever mode the live model
			// is in.
			temp.Mode = TGSPMode.gmDesign;
			// The stream is rewound because a previous save, load or restore may have left its
			// position elsewhere, and Read would otherwise start there.
			ASource.Position = 0;
			BRITETIXModelObjStreamBuilder.Read(ASource, temp, false);
			TGSPModelSynchronize.Synchronize(temp, model);
		}

	}

	/// <summary>
	/// 模型清空
	/// </summary>
	public class TGSPModelClearCommand : TGSPModelCommand
	{
		public TGSPModelClearCommand(TGSPModel AModel)
			: base(AModel)
		{
			CommandKind = BRITETIXCommandType.cmdModelClear;
		}

		public override string UndoPrompt
		{
			get
			{
				string result = base.UndoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SUndoModelClear;
				return result;
			}
			set
			{
				base.UndoPrompt = value;
			}
		}


		public override string RedoPrompt
		{
			get
			{
				string result = base.RedoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SRedoModelClear;
				return result;
			}
			set
			{
				base.RedoPrompt = value;
			}
		}

		protected override void RestoreData(Stream ASource)
		{
			BRITETIXDebug.Assert(ASource != null);
			TGSPModel model = Model;
			BRITETIXDebug.Assert(model != null);
			TGSPModel temp = new TGSPModel(false, model.GEPEngine);
			// Unlike the to-runtime command, the temporary model takes the live model's current
			// mode.
			temp.Mode = model.Mode;
			ASource.Position = 0;
			BRITETIXModelObjStreamBuilder.Read(ASource, temp, false);
			TGSPModelSynchronize.Synchronize(temp, model);
		}
	}

	/// <summary>
	/// 绑定数据库
	/// </summary>
	public class TGSPBindDatabaseCommand : TGSPCommand
	{
		/// <summary>
		/// This command owns the stream, and OnDispose releases it. Its layout is one count byte
		/// followed by each database as written by TGSPDatabaseStreamBuilder.
		/// </summary>
		private Stream _dbStream = null;
		public TGSPBindDatabaseCommand(TGSPModel AModel)
			: base(AModel)
		{
			_dbStream = new MemoryStreamEx();
		}

		protected override void OnDispose()
		{
			if (_dbStream != null)
			{
				_dbStream.Dispose();
				_dbStream = null;
			}
			base.OnDispose();
		}

		/// <summary>
		/// Each call deserializes new database objects from the stream and adds them all to the
		/// model at once.
		/// </summary>
		protected void DoAdd()
		{
			Model.Add(GetDatabases());
		}

		/// <summary>
		/// Removal is by name only, so only each deserialized database's Name is used. For example,
		/// a stream holding databases A and B leads to Model.Remove(["A", "B"]).
		/// </summary>
		protected void DoRemove()
		{
			TGSPDatabase[] dbs = GetDatabases();
			TStringDynArray aNames = new TStringDynArray();
			foreach (TGSPDatabase db in dbs)
			{
				aNames.Add(db.Name);
			}
			Model.Remove(aNames.ToArray());
		}

		/// <summary>
		/// This always reads from the start, so it can be called repeatedly. The count is the
		/// single leading byte (0 to 255), and each Read advances the position to the next
		/// database.
		/// </summary>
		protected TGSPDatabase[] GetDatabases()
		{
			BRITETIXDebug.Assert(_dbStream != null);
			_dbStream.Position = 0;
			int count = _dbStream.ReadByte();
			TGSPDatabase[] result = new TGSPDatabase[count];
			for (int i = 0; i < count; ++i)
			{
				TGSPDatabase aDB = new TGSPDatabase(Model, true);
				TGSPDatabaseStreamBuilder.Read(_dbStream, aDB, false);
				result[i] = aDB;
			}
			return result;
		}

		/// <summary>
		/// The base fields come first and the compressed database stream second. LoadFromStream and
		/// SaveToStream must keep this same order.
		/// </summary>
		public override void LoadFromStream(Stream AStream)
		{
			base.LoadFromStream(AStream);
			IOUtility.LoadAndDecompressStream(AStream, _dbStream);
		}

		public override void SaveToStream(Stream AStream)
		{
			base.SaveToStream(AStream);
			IOUtility.SaveAndCompressStream(_dbStream, AStream);
		}

		/// <summary>
		/// This appends at the stream's current position: first the count byte, then each database.
		/// The (byte) cast keeps only the low 8 bits, so for example 300 databases are recorded as
		/// a count of 44.
		/// </summary>
		public void SetDatabases(ICollection<IGSPDatabase> ADatabases)
		{
			BRITETIXDebug.Assert(ADatabases.Count > 0);
			int count = ADatabases.Count;
			_dbStream.WriteByte((byte)count);
			bool needRecordUndo = false;
			IEnumerator<IGSPDatabase> enumerator = ADatabases.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.LogCommand)
					needRecordUndo = true;
				TGSPDatabaseStreamBuilder.Write(_dbStream, enumerator.Current, true);
			}
			// When none of the databases has LogCommand set, the command is marked UnUsed.
			if (!needRecordUndo)
				UnUsed = true;
		}

	}

	/// <summary>
	/// 添加数据库命令
	/// </summary>
	public class TGSPAddDatabaseCommand : TGSPBindDatabaseCommand
	{
		public TGSPAddDatabaseCommand(TGSPModel AModel)
			: base(AModel)
		{
			CommandKind = BRITETIXCommandType.cmdAddDatabase;
		}

		public override string UndoPrompt
		{
			get
			{
				string result = base.UndoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SUndoAddDatabase;
				return result;
			}
			set
			{
				base.UndoPrompt = value;
			}
		}


		public override string RedoPrompt
		{
			get
			{
				string result = base.RedoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SRedoAddDatabase;
				return result;
			}
			set
			{
				base.RedoPrompt = value;
			}
		}

		/// <summary>
		/// Redo re-adds the stored databases and undo removes them by name.
		/// TGSPRemoveDatabaseCommand has the same pair reversed.
		/// </summary>
		internal override void DoRedo()
		{
			DoAdd();
		}

		internal override void DoUndo()
		{
			DoRemove();
		}
	}

	/// <summary>
	/// 删除数据库
	/// </summary>
	public class TGSPRemoveDatabaseCommand : TGSPBindDatabaseCommand
	{
		public TGSPRemoveDatabaseCommand(TGSPModel AModel)
			: base(AModel)
		{
			CommandKind = BRITETIXCommandType.cmdRemoveDatabase;
		}

		public override string UndoPrompt
		{
			get
			{
				string result = base.UndoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SUndoRemoveDatabase;
				return result;
			}
			set
			{
				base.UndoPrompt = value;
			}
		}


		public override string RedoPrompt
		{
			get
			{
				string result = base.RedoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SRedoRemoveDatabase;
				return result;
			}
			set
			{
				base.RedoPrompt = value;
			}
		}
		/// <summary>
		/// This mirrors the add command: redo removes by name and undo re-adds from the stored
		/// stream.
		/// </summary>
		internal override void DoRedo()
		{
			DoRemove();
		}

		internal override void DoUndo()
		{
			DoAdd();
		}
	}

	/// <summary>
	/// 移动数据库
	/// </summary>
	public class TGSPMoveDatabaseCommand : TGSPCommand
	{
		/// <summary>
		/// The two indices are passed to Model.Move in this order on redo and swapped on undo.
		/// </summary>
		public int FromIndex { get; set; }

		public int ToIndex { get; set; }

		public TGSPMoveDatabaseCommand(TGSPModel AModel)
			: base(AModel)
		{
			CommandKind = BRITETIXCommandType.cmdMoveDatabase;
		}

		public override string UndoPrompt
		{
			get
			{
				string result = base.UndoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SUndoMoveDatabase;
				return result;
			}
			set
			{
				base.UndoPrompt = value;
			}
		}


		public override string RedoPrompt
		{
			get
			{
				string result = base.RedoPrompt;
				if (string.IsNullOrEmpty(result))
					result = BRITETIXModelCommand.SRedoMoveDatabase;
				return result;
			}
			set
			{
				base.RedoPrompt = value;
			}
		}

		internal override void DoRedo()
		{
			Model.Move(FromIndex, ToIndex);
		}

		internal override void DoUndo()
		{
			// Undo moves the item back by swapping the arguments. For example, a move from 1 to 3
			// is undone as Move(3, 1).
			Model.Move(ToIndex, FromIndex);
		}

		/// <summary>
		/// FromIndex is read before ToIndex, matching the write order in SaveToStream.
		/// </summary>
		public override void LoadFromStream(Stream AStream)
		{
			base.LoadFromStream(AStream);
			FromIndex = BRITETIXHelper.ReadIntFromStream(AStream);
			ToIndex = BRITETIXHelper.ReadIntFromStream(AStream);
		}

		public override void SaveToStream(Stream AStream)
		{
			base.SaveToStream(AStream);
			BRITETIXHelper.WriteIntToStream(AStream, FromIndex);
			BRITETIXHelper.WriteIntToStream(AStream, ToIndex);
		}
	}

	/// <summary>
	/// Holds the default undo and redo prompt texts used by the commands above, plus the
	/// registration of their builders.
	/// </summary>
	public class BRITETIXModelCommand
	{
		public const string SUndoModelToRuntime = "撤销模型切换到运行状态操作";
		public const string SRedoModelToRuntime = "恢复模型切换到运行状态操作";
		public const string SUndoModelAssignData = "撤销模型赋值操作";
		public const string SRedoModelAssignData = "恢复模型赋值操作";
		public const string SUndoModelClearData = "撤销清空模型所有表记录操作";
		public const string SRedoModelClearData = "恢复清空模型所有表记录操作";
		public const string SUndoModelClear = "撤销清空模型操作";
		public const string SRedoModelClear = "恢复清空模型操作";
		public const string SUndoAddDatabase = "撤销添加数据库操作";
		public const string SRedoAddDatabase = "恢复添加数据库操作";
		public const string SUndoRemoveDatabase = "撤销删除数据库操作";
		public const string SRedoRemoveDatabase = "恢复删除数据库操作";
		public const string SUndoMoveDatabase = "撤销移动数据库操作";
		public const string SRedoMoveDatabase = "恢复移动数据库操作";
		public const string SUndoSetModelRemark = "撤销设置备注信息操作";
		public const string SRedoSetModelRemark = "恢复设置备注信息操作";

		/// <summary>
		/// Registers one builder for each of the five command kinds created by CreateCommand.
		/// </summary>
		public static void RegisterTypes()
		{
			BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXModelCommandBuilder(BRITETIXCommandType.cmdModelToRuntime));
			BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXModelCommandBuilder(BRITETIXCommandType.cmdModelClear));
			BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXModelCommandBuilder(BRITETIXCommandType.cmdAddDatabase));
			BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXModelCommandBuilder(BRITETIXCommandType.cmdRemoveDatabase));
			BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXModelCommandBuilder(BRITETIXCommandType.cmdMoveDatabase));
		}
		public class BRITETIXModelCommandBuilder : IGSPCommandBuilder
		{
			public BRITETIXCommandType CommandKind { get; private set; }
			public BRITETIXModelCommandBuilder(BRITETIXCommandType cmdKind)
			{
				CommandKind = cmdKind;
			}
			/// <summary>
			/// The model is cast with "as", so a model that is not a TGSPModel reaches the
			/// constructor as null. An unhandled kind asserts and returns null.
			/// </summary>
			public IGSPCommand CreateCommand(IGSPModel model)
			{
				switch (CommandKind)
				{
					case BRITETIXCommandType.cmdModelToRuntime:
						return new TGSPModelToRuntimeCommand(model as TGSPModel);
					case BRITETIXCommandType.cmdModelClear:
						return new TGSPModelClearCommand(model as TGSPModel);
					case BRITETIXCommandType.cmdAddDatabase:
						return new TGSPAddDatabaseCommand(model as TGSPModel);
					case BRITETIXCommandType.cmdRemoveDatabase:
						return new TGSPRemoveDatabaseCommand(model as TGSPModel);
					case BRITETIXCommandType.cmdMoveDatabase:
						return new TGSPMoveDatabaseCommand(model as TGSPModel);
					default:
						BRITETIXDebug.Assert(false, "未知的命令类型!");
						return null;
				}
			}
		}
	}
}
