/*
 * Implements undoable model commands that act on the table list of one database, which they
 * address by name. TGSPDatabaseCommand adds the database name to the base command's stream format
 * and resolves it through the model when needed. TGSPBindTableCommand keeps the affected tables as
 * a private serialized snapshot, so add and remove mirror each other and differ only in which of
 * DoAdd and DoRemove runs for redo and for undo. The move command stores a pair of indices
 * instead. BRITETIXDatabaseCommand registers one builder per command kind, and each builder
 * creates the matching command class for a model. Each LoadFromStream reads fields in the order
 * its SaveToStream writes them, base fields first.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.Common.IO;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Base class for commands bound to a database. The name must be set before SaveToStream runs,
    /// because SaveToStream asserts that it is not null or empty.
    /// </summary>
    public abstract class TGSPDatabaseCommand : TGSPCommand
    {
        public TGSPDatabaseCommand(TGSPModel AModel) : base(AModel)
        {
        }

        public override void LoadFromStream(Stream AStream)
        {
            // Base fields come first, then the name, matching the write order in SaveToStream;
            // subclasses append their own fields after this.
            base.LoadFromStream(AStream);
            this.DatabaseName = BRITETIXHelper.ReadStrFromStream(AStream);
            BRITETIXDebug.Assert(!string.IsNullOrEmpty(DatabaseName), "");
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            BRITETIXDebug.Assert(!string.IsNullOrEmpty(DatabaseName), "");
            BRITETIXHelper.WriteShortStringToStream(AStream, DatabaseName);
        }

        public string DatabaseName { get; set; }

        public TGSPDatabase Database
        {
            // Resolved through Model.Find on every access, so the command holds only the name and
            // never a reference to the database object.
            get { return Model.Find(DatabaseName); }
        }
    }

    public abstract class TGSPBindTableCommand : TGSPDatabaseCommand
    {
        /// <summary>
        /// Holds a snapshot of the tables: one count byte, then, for each table, a kind byte
        /// followed by what TGSPTableStreamBuilder writes. The command owns this stream and
        /// disposes it in OnDispose.
        /// </summary>
        private Stream _tableStream;

        public TGSPBindTableCommand(TGSPModel AModel) : base(AModel)
        {
            _tableStream = new MemoryStreamEx();
        }

        protected override void OnDispose()
        {
            if (_tableStream != null)
            {
                _tableStream.Dispose();
            }
            base.OnDispose();
        }

        protected void DoAdd()
        {
            // GetTables builds new table objects from the snapshot on each call, so a redo after
            // an undo adds fresh instances rather than the ones added earlier.
            Database.Tables.Add(GetTables());
        }

        protected void DoRemove()
        {
            // Removal goes by name: the tables are rebuilt from the snapshot only to read their
            // names, and those names are passed to Tables.Remove in snapshot order.
            TGSPTable[] tables = GetTables();
            string[] tableNames = new string[tables.Length];
            for (int I = 0; I < tables.Length; I++)
                tableNames[I] = tables[I].Name;
            Database.Tables.Remove(tableNames);
        }

        protected TGSPTable[] GetTables()
        {
            // Rewinds first because the same stream is used by every call and by SetTables. The
            // count comes from Stream.ReadByte, so a count written by SetTables is in the range 0
            // to 255.
            _tableStream.Position = 0;
            int nCount = _tableStream.ReadByte();
            TGSPTable[] tables = new TGSPTable[nCount];
            for (int I = 0; I < nCount; I++)
            {
                TGSPTableKind tableKind = (TGSPTableKind)BRITETIXHelper.ReadByteFromStream(_tableStream);
                // The kind byte decides what Tables.New creates, and the builder then fills that
                // object from the bytes that follow, so reading must keep the exact order
                // SetTables wrote.
                TGSPTable NewTable = Database.Tables.New(tableKind);
                TGSPTableStreamBuilder.Read(_tableStream, NewTable, -1, false);
                tables[I] = NewTable;
            }
            return tables;
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // The snapshot is kept compressed in the command stream; here it is decompressed into
            // the in-memory stream, which GetTables later rewinds and parses.
            IOUtility.LoadAndDecompressStream(AStream, _tableStream);
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            IOUtility.SaveAndCompressStream(_tableStream, AStream);
        }

        /// <summary>
        /// Replaces the snapshot with the given tables. For example, two tables are written as the
        /// byte 2, then the kind byte and table data for the first table, then the same for the
        /// second.
        /// </summary>
        public void SetTables(ICollection<IGSPTable> ATables)
        {
            BRITETIXDebug.Assert(ATables.Count > 0, "");
            int nTableCount = ATables.Count;
            // Truncating and rewinding discard any earlier snapshot, so a second call leaves no
            // stale bytes behind.
            _tableStream.SetLength(0);
            _tableStream.Position = 0;
            _tableStream.WriteByte((byte)nTableCount);
            bool logCommand = false;
            foreach (IGSPTable table in ATables)
            {
                // Checks each table's implementation object; a single table whose LogCommand
                // returns true is enough to keep the command in use.
                if (ModelIntf2Obj.ImplObjOf(table).LogCommand())
                    logCommand = true;
                BRITETIXHelper.WriteByteToStream(_tableStream, (byte)table.TableKind);
                TGSPTableStreamBuilder.Write(_tableStream, table, true);
            }
            // UnUsed is set only when no table returned true; this method never sets it back to
            // false.
            if (!logCommand)
                UnUsed = true;
        }
    }

    public class TGSPAddTableCommand : TGSPBindTableCommand
    {
        public TGSPAddTableCommand(TGSPModel AModel) : base(AModel)
        {
            CommandKind = BRITETIXCommandType.cmdAddTable;
        }

        /// <summary>
        /// Redo adds the snapshot tables and undo removes them by name; the remove command below
        /// swaps the two.
        /// </summary>
        internal override void DoRedo()
        {
            DoAdd();
        }

        internal override void DoUndo()
        {
            DoRemove();
        }

        public override string UndoPrompt
        {
            get
            {
                // A prompt set on the base takes precedence. The fixed text, which equals
                // SUndoAddTable, is used only when that prompt is null or empty.
                string strRet = base.UndoPrompt;
                if (String.IsNullOrEmpty(strRet))
                    strRet = "撤销添加表操作";
                return strRet;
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
                string strRet = base.RedoPrompt;
                if (String.IsNullOrEmpty(strRet))
                    strRet = "恢复添加表操作";
                return strRet;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }
    }

    public class TGSPRemoveTableCommand : TGSPBindTableCommand
    {
        public TGSPRemoveTableCommand(TGSPModel AModel) : base(AModel)
        {
            CommandKind = BRITETIXCommandType.cmdRemoveTable;
        }

        internal override void DoRedo()
        {
            DoRemove();
        }

        internal override void DoUndo()
        {
            DoAdd();
        }

        public override string UndoPrompt
        {
            get
            {
                string strRet = base.UndoPrompt;
                if (String.IsNullOrEmpty(strRet))
                    strRet = "撤销删除表操作";
                return strRet;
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
                string strRet = base.RedoPrompt;
                if (String.IsNullOrEmpty(strRet))
                    strRet = "恢复删除表操作";
                return strRet;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }
    }

    public class TGSPMoveTableCommand : TGSPDatabaseCommand
    {
        public TGSPMoveTableCommand(TGSPModel AModel) : base(AModel)
        {
            CommandKind = BRITETIXCommandType.cmdMoveTable;
        }

        internal override void DoRedo()
        {
            // Undo is the same Move call with the two indices swapped; for example, a redo of
            // Move(1, 4) is undone by Move(4, 1).
            Database.Tables.Move(FromIndex, ToIndex);
        }

        internal override void DoUndo()
        {
            Database.Tables.Move(ToIndex, FromIndex);
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // The two indices follow the database name, first from and then to, in the order
            // SaveToStream writes them.
            FromIndex = BRITETIXHelper.ReadIntFromStream(AStream);
            ToIndex = BRITETIXHelper.ReadIntFromStream(AStream);
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            BRITETIXHelper.WriteIntToStream(AStream, FromIndex);
            BRITETIXHelper.WriteIntToStream(AStream, ToIndex);
        }

        public int FromIndex { get; set; }

        public int ToIndex { get; set; }
        public override string UndoPrompt
        {
            get
            {
                string strRet = base.UndoPrompt;
                if (String.IsNullOrEmpty(strRet))
                    strRet = "撤销移动表操作";
                return strRet;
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
                string strRet = base.RedoPrompt;
                if (String.IsNullOrEmpty(strRet))
                    strRet = "恢复移动表操作";
                return strRet;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }
    }

    public class BRITETIXDatabaseCommand
    {
        /// <summary>
        /// These named constants hold the same texts that the command classes fall back to in their
        /// prompt getters.
        /// </summary>
        public const string SUndoDatabaseAssignData = "撤销数据库赋值操作";
        public const string SRedoDatabaseAssignData = "恢复数据库赋值操作";
        public const string SUndoDatabaseClearData = "撤销清空数据库所有表记录操作";
        public const string SRedoDatabaseClearData = "恢复清空数据库所有表记录操作";
        public const string SUndoDatabaseClear = "撤销清空数据库操作";
        public const string SRedoDatabaseClear = "恢复清空数据库操作";
        public const string SUndoAddTable = "撤销添加表操作";
        public const string SRedoAddTable = "恢复添加表操作";
        public const string SUndoRemoveTable = "撤销删除表操作";
        public const string SRedoRemoveTable = "恢复删除表操作";
        public const string SUndoMoveTable = "撤销移动表操作";
        public const string SRedoMoveTable = "恢复移动表操作";

        /// <summary>
        /// Registers one builder per command kind; each builder carries only its kind and switches
        /// on it when asked for a command.
        /// </summary>
        public static void RegisterTypes()
        {
            // Table Command
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXDatabaseCommandBuilder(BRITETIXCommandType.cmdAddTable));
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXDatabaseCommandBuilder(BRITETIXCommandType.cmdRemoveTable));
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXDatabaseCommandBuilder(BRITETIXCommandType.cmdMoveTable));
        }

        public class BRITETIXDatabaseCommandBuilder : IGSPCommandBuilder
        {
            public BRITETIXDatabaseCommandBuilder(BRITETIXCommandType cmdKind)
            {
                CommandKind = cmdKind;
            }

            public IGSPCommand CreateCommand(IGSPModel model)
            {
                // Casts the model to TGSPModel, which the command constructors require; a kind
                // with no case here asserts and yields null.
                switch (CommandKind)
                {
                    case BRITETIXCommandType.cmdAddTable:
                        return new TGSPAddTableCommand((TGSPModel)model);
                    case BRITETIXCommandType.cmdRemoveTable:
                        return new TGSPRemoveTableCommand((TGSPModel)model);
                    case BRITETIXCommandType.cmdMoveTable:
                        return new TGSPMoveTableCommand((TGSPModel)model);
                    default:
                        BRITETIXDebug.Assert(false, "未知的命令类型!");
                        break;
                }
                return null;
            }

            public BRITETIXCommandType CommandKind { get; private set; }
        }
    }
}
