/*
 * Undoable table edits: field value updates, batch record inserts and deletes, record moves and
 * table re-sorts, each a command that stores enough data to redo and undo itself and to round-trip
 * through a stream. Record-level commands locate their target through a record command info at
 * execution time rather than holding record objects. Batch commands keep an ordered list of
 * entries, each carrying a serialized record memento plus the next record ID to restore. Insert
 * and delete mirror each other: one side rebuilds records from mementos and hands them to the
 * model in one batch, the other collects the live records and deletes them together.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// One entry of a batch command: the record's locator, the record's serialized contents and the
    /// next record ID to hand back to the model when the record is re-inserted.
    /// </summary>
    public class TGSPRecordCommandInfoEx : IGSPRecordCommandInfoEx
    {
        public int NextRecordID { get; set; }
        /// <summary>
        /// Not written by SaveToStream; LoadFromStream resets it to false.
        /// </summary>
        public Boolean UnUsed { get; set; }
        public Byte[] RecordMemento { get; private set; }
        public TGSPRecordCommandInfo RecordCommandInfo { get; private set; }

        IGSPRecordCommandInfo IGSPRecordCommandInfoEx.RecordCommandInfo
        {
            get { return this.RecordCommandInfo; }
        }

        public TGSPRecordCommandInfoEx()
            : base()
        {
            RecordCommandInfo = new TGSPRecordCommandInfo();
            RecordMemento = null;
            UnUsed = false;
        }

        public void LoadFromStream(Stream AStream)
        {
            UnUsed = false;
            this.RecordCommandInfo.LoadFromStream(AStream);
            // Stream layout read here: record command info, next record ID, memento length, then
            // that many memento bytes; SaveToStream writes the same order.
            this.NextRecordID = BRITETIXHelper.ReadIntFromStream(AStream);
            Int32 ARecordMementoSize = BRITETIXHelper.ReadIntFromStream(AStream);
            // A length of zero or below leaves no memento, so a saved null reads back as null.
            if (ARecordMementoSize > 0) {
                using (Braletor.Common.IO.MemoryStreamEx AMemStream = new Braletor.Common.IO.MemoryStreamEx()) {
                    BRITETIXHelper.CopyFrom(AMemStream, AStream, ARecordMementoSize);
                    AMemStream.Flush();
                    this.RecordMemento = AMemStream.ToArray();
                }
            }
            else
                this.RecordMemento = null;
        }

        public void SaveToStream(Stream AStream)
        {
            this.RecordCommandInfo.SaveToStream(AStream);
            BRITETIXHelper.WriteIntToStream(AStream, this.NextRecordID);
            using (Braletor.Common.IO.MemoryStreamEx AMemStream = new Braletor.Common.IO.MemoryStreamEx()) {
                // The memento is staged in a memory stream rewound to position 0 so CopyFrom can
                // read it; the length prefix goes out before the bytes.
                if (this.RecordMemento != null) {
                    AMemStream.Write(this.RecordMemento, 0, this.RecordMemento.Length);
                    AMemStream.Position = 0;
                    BRITETIXHelper.WriteIntToStream(AStream, this.RecordMemento.Length);
                    BRITETIXHelper.CopyFrom(AStream, AMemStream, this.RecordMemento.Length);
                }
                else {
                    // A null memento is written as a bare zero length, which LoadFromStream turns
                    // back into null.
                    BRITETIXHelper.WriteIntToStream(AStream, 0);
                    BRITETIXHelper.CopyFrom(AStream, AMemStream, 0);
                }
            }
        }

        public void SetRecordMemento(Braletor.Common.IO.MemoryStreamEx ms)
        {
            Byte[] buffer = ms.ToArray();
            // An empty stream yields null rather than an empty array, matching how LoadFromStream
            // treats a zero length.
            if (buffer.Length == 0)
            {
                RecordMemento = null;
                return;
            }
            this.RecordMemento = buffer;
        }
    }

    /// <summary>
    /// Sets one named field of one record; OldValue and NewValue are field streams that DoUndo and
    /// DoRedo read back into the field.
    /// </summary>
    public class TGSPUpdateFieldCommand : TGSPCommand, IGSPUpdateFieldCommand
    {
        IGSPRecordCommandInfo IGSPUpdateFieldCommand.RecordCommandInfo
        {
            get { return this.RecordCommandInfo; }
        }

        public TGSPRecordCommandInfo RecordCommandInfo { get; private set; }
        public string FieldName
        {
            get;
            set;
        }

        protected IGSPField Field
        {
            get
            {
                // The record is looked up from the model on every access, so the command acts on
                // whatever record currently carries the stored ID; a missing record only trips the
                // debug assertion before the indexer is used.
                IGSPRecord ARecord = RecordCommandInfo.GetRecord(this.Model);
                BRITETIXDebug.Assert(ARecord != null,"");
                return ARecord[this.FieldName];
            }
        }

        public byte[] OldValue
        {
            get;
            set;
        }

        public byte[] NewValue
        {
            get;
            set;
        }

        public override string UndoPrompt
        {
            get
            {
                // A prompt set explicitly on the base wins; the formatted text is only a fallback,
                // and RedoPrompt follows the same rule.
                string result = base.UndoPrompt;
                if (string.IsNullOrEmpty(result))
                {
                    // The string array binds to Format's params argument, filling {0} with the
                    // table name, {1} with the record ID and {2} with the field name.
                    result = string.Format(
                        BRITETIXTableCommand.SUndoUpdateField,
                        new string[]{
                            this.RecordCommandInfo.TableName, 
                            this.RecordCommandInfo.RecordID.ToString(), 
                            this.FieldName
                    });
                }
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
                {
                    result = string.Format(
                        BRITETIXTableCommand.SRedoUpdateField,
                        new string[]{
                            this.RecordCommandInfo.TableName, 
                            this.RecordCommandInfo.RecordID.ToString(), 
                            this.FieldName
                    });
                }
                return result;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }

        public TGSPUpdateFieldCommand(TGSPModel AModel)
            : base(AModel)
        {
            RecordCommandInfo = new TGSPRecordCommandInfo();
            this.CommandKind = BRITETIXCommandType.cmdUpdateField;
        }

        internal override void DoRedo()
        {
            Stream stream = null;
            try
            {
                // A null NewValue is read as an empty stream rather than skipped, so the field
                // still passes through the stream reader.
                if (this.NewValue != null)
                    stream = new Braletor.Common.IO.MemoryStreamEx(this.NewValue);
                else
                    stream = new Braletor.Common.IO.MemoryStreamEx();
                TGSPFieldStreamBuilder.Read(stream, this.Field, true, -1, false);
            }
            finally
            {
                // Disposing in finally releases the memory stream even when the field read throws.
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
            }
        }

        internal override void DoUndo()
        {
            Stream stream = null;
            try
            {
                // Undo mirrors DoRedo with OldValue; both values must be field streams in the
                // format TGSPFieldStreamBuilder.Read expects.
                if (this.OldValue != null)
                    stream = new Braletor.Common.IO.MemoryStreamEx(this.OldValue);
                else
                    stream = new Braletor.Common.IO.MemoryStreamEx();
                TGSPFieldStreamBuilder.Read(stream, this.Field, true, -1, false);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
            }
        }

        public override void LoadFromStream(Stream AStream)
        {
            // Layout after the base data: record info, field name, then OldValue and NewValue,
            // each as a length prefix followed by that many bytes.
            base.LoadFromStream(AStream);
            this.RecordCommandInfo.LoadFromStream(AStream);
            this.FieldName = BRITETIXHelper.ReadStrFromStream(AStream);
            int len = BRITETIXHelper.ReadIntFromStream(AStream);
            // A length of zero means null, so an empty byte array saved as length 0 comes back as
            // null.
            if (len > 0)
                using (Braletor.Common.IO.MemoryStreamEx tmpStream = new Braletor.Common.IO.MemoryStreamEx())
                {
                    BRITETIXHelper.CopyFrom(tmpStream, AStream, len);
                    this.OldValue = tmpStream.ToArray();
                }
            else
                this.OldValue = null;
            len = BRITETIXHelper.ReadIntFromStream(AStream);
            if (len > 0)
                using (Braletor.Common.IO.MemoryStreamEx tmpStream = new Braletor.Common.IO.MemoryStreamEx())
                {
                    BRITETIXHelper.CopyFrom(tmpStream, AStream, len);
                    this.NewValue = tmpStream.ToArray();
                }
            else
                this.NewValue = null;
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            this.RecordCommandInfo.SaveToStream(AStream);
            BRITETIXHelper.WriteShortStringToStream(AStream, this.FieldName);
            // Null and empty arrays both write length 0 with no bytes after it.
            int len = this.OldValue == null ? 0 : OldValue.Length;
            BRITETIXHelper.WriteIntToStream(AStream, len);
            if (len > 0)
            {
                using (Braletor.Common.IO.MemoryStreamEx tmpStream = new Braletor.Common.IO.MemoryStreamEx(this.OldValue))
                {
                    BRITETIXHelper.CopyFrom(AStream, tmpStream, len);
                }
            }
            len = this.NewValue == null ? 0 : this.NewValue.Length;
            BRITETIXHelper.WriteIntToStream(AStream, len);
            if (len > 0)
            {
                using (Braletor.Common.IO.MemoryStreamEx tmpStream = new Braletor.Common.IO.MemoryStreamEx(this.NewValue))
                {
                    BRITETIXHelper.CopyFrom(AStream, tmpStream, len);
                }
            }
        }
    }

    /// <summary>
    /// Base for commands that act on a list of record entries; entry order matters because insert
    /// and delete replay the list in opposite directions.
    /// </summary>
    public abstract class TGSPBatchRecordCommand : TGSPCommand
    {
        private List<TGSPRecordCommandInfoEx> FList;

        public Int32 Count
        {
            get { return this.FList.Count; }
        }

        public TGSPRecordCommandInfoEx this[Int32 AIndex]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing, unlike Delete, which
                // passes the index straight to RemoveAt.
                if (AIndex < 0 || AIndex >= this.FList.Count)
                    return null;
                return this.FList[AIndex];
            }
        }

        public TGSPBatchRecordCommand(TGSPModel AModel)
            : base(AModel)
        {
            this.FList = new List<TGSPRecordCommandInfoEx>();
        }

        protected TGSPTable DoGetTable(TGSPRecordCommandInfo ACommandInfo, TGSPRecordList ARecords)
        {
            TGSPTable LResult;
            try {
                // The command info's table is tried first; a lookup that throws is treated like
                // one that returns null.
                LResult = ModelIntf2Obj.ImplObjOf(BRITETIXHelper.GetCommandTable(this.Model, ACommandInfo.DatabaseName, ACommandInfo.TableName));
            } catch {
                LResult = null;
            }
            // A table not found directly is taken as a nested table whose name encodes its owner;
            // for example "Orders,12,Lines" splits into owner table Orders, owner record ID 12 and
            // field Lines.
            if (LResult == null) {
                String LOwnerTableName = string.Empty;
                String LOwnerFieldName = string.Empty;
                Int32 LOwnerRecordID = 0;
                this.ParserNestedTableName(ACommandInfo.TableName, ref LOwnerTableName, ref LOwnerFieldName, ref LOwnerRecordID);
                // The owner record must already be in ARecords, meaning it was created earlier in
                // the same batch; the search runs from the newest record back, compares table
                // names case-insensitively, and returns the nested table held in the owner's
                // field.
                for (Int32 I = ARecords.Count - 1; I >= 0; I --)
                    if (String.Compare(ARecords[I].Table.FullName, LOwnerTableName, true) == 0 && ARecords[I].ID == LOwnerRecordID)
                        return ModelIntf2Obj.ImplObjOf(ARecords[I].FieldByName(LOwnerFieldName).AsTable);                    
                // With no owner match, only the debug assertion fires and null is returned.
                BRITETIXDebug.Assert(false,"");
            }
            return LResult;
        }

        private void ParserNestedTableName(
            string AFullTableName,
            ref string AOwnerTableName,
            ref string AOwnerFieldName,
            ref Int32 AOwnerRecordID)
        {
            // Only the first two commas split the name, so a field name containing commas stays
            // whole; Convert.ToInt32 throws FormatException when the middle part is not a number.
            Int32 Index = AFullTableName.IndexOf(',');
            BRITETIXDebug.Assert(Index >= 0,"");
            AOwnerTableName = AFullTableName.Substring(0, Index);
            AFullTableName = AFullTableName.Substring(Index + 1);
            Index = AFullTableName.IndexOf(',');
            BRITETIXDebug.Assert(Index >= 0,"");
            AOwnerRecordID = Convert.ToInt32(AFullTableName.Substring(0, Index));
            AOwnerFieldName = AFullTableName.Substring(Index + 1);
        }

        public void Add(TGSPRecordCommandInfoEx cmdInfo)
        {
            BRITETIXDebug.Assert(cmdInfo != null,"");
            this.FList.Add(cmdInfo);
        }

        public void Delete(Int32 AIndex)
        {
            this.FList.RemoveAt(AIndex);
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // Loaded entries are appended to the current list, which is not cleared first.
            int Count = BRITETIXHelper.ReadIntFromStream(AStream);
            for (int I = 0; I < Count; I ++)
            {
                TGSPRecordCommandInfoEx AInfoEx = new TGSPRecordCommandInfoEx();
                AInfoEx.LoadFromStream(AStream);
                this.FList.Add(AInfoEx);
            }
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            // The entry count precedes the entries, matching the loop in LoadFromStream.
            BRITETIXHelper.WriteIntToStream(AStream, this.Count);
            for (int I = 0; I < this.Count; I ++)
            {
                ((TGSPRecordCommandInfoEx)this[I]).SaveToStream(AStream);                
            }
        }
    }

    public class TGSPInsertRecordCommand : TGSPBatchRecordCommand, IGSPInsertRecordCommand
    {
        IGSPRecordCommandInfoEx IGSPInsertRecordCommand.this[Int32 AIndex]
        {
            get { return this[AIndex]; }
        }

        public override string UndoPrompt
        {
            get
            {
                string result = base.UndoPrompt;
                // Falls back to the first entry's table and record ID; a trailing ellipsis marks a
                // batch of more than one record, so three inserts show the first record plus
                // "...".
                if (string.IsNullOrEmpty(result) && this.Count > 0)
                {
                    result = string.Format(
                        BRITETIXTableCommand.SUndoInsertRecord, 
                        this[0].RecordCommandInfo.TableName, 
                        this[0].RecordCommandInfo.RecordID);
                    if (this.Count > 1)
                        result += "...";
                }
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
                if (string.IsNullOrEmpty(result) && this.Count > 0)
                {
                    result = string.Format(
                        BRITETIXTableCommand.SRedoInsertRecord, 
                        this[0].RecordCommandInfo.TableName, 
                        this[0].RecordCommandInfo.RecordID);
                    if (this.Count > 1)
                        result += "...";
                }
                return result;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }

        public TGSPInsertRecordCommand(TGSPModel AModel)
            : base(AModel)
        {
            this.CommandKind = BRITETIXCommandType.cmdInsertRecord;
        }

        internal override void DoRedo()
        {
            // Records are rebuilt in list order and collected before any is added to the model, so
            // a nested-table entry can find its owner among the records created earlier in this
            // loop.
            TGSPRecordList ARecords = new TGSPRecordList();
            List<Int32> ANextIDs = new List<Int32>();
            for (int I = 0; I < this.Count; I++)
            {
                TGSPTable LTable = DoGetTable(this[I].RecordCommandInfo, ARecords);
                TGSPRecord LRecord = LTable.CreateRecord();
                ARecords.Add(LRecord);
                using (Braletor.Common.IO.MemoryStreamEx LMemStream = new Braletor.Common.IO.MemoryStreamEx())
                {
                    // Each entry needs a non-null memento here, since its bytes are copied into
                    // the stream and read into the fresh record.
                    LMemStream.Write(this[I].RecordMemento, 0, this[I].RecordMemento.Length);
                    LMemStream.Position = 0;
                    TGSPRecordStreamBuilder.Read(LMemStream, LRecord, true, -1, false);
                }
                // The next-ID list is kept parallel to ARecords, so the model can pair each record
                // with its saved ID.
                ANextIDs.Add(this[I].NextRecordID);
            }
            this.Model.BatchInsertRecord(ARecords, ANextIDs);
        }

        internal override void DoUndo()
        {
            BRITETIXDebug.Assert(this.Count > 0,"");
            TGSPRecordList ARecords = new TGSPRecordList();
            // Undo collects the live records in reverse list order, so entries added later in the
            // batch come first in the delete list.
            for (Int32 I = this.Count - 1; I >= 0; I --)
            {
                TGSPRecord LRecord = this[I].RecordCommandInfo.GetRecord(this.Model);
                BRITETIXDebug.Assert(LRecord != null,"");
                ARecords.Add(LRecord);
            }
            this.Model.DoDeleteRecords(ARecords);
        }
    }

    public class TGSPDeleteRecordCommand : TGSPBatchRecordCommand, IGSPDeleteRecordCommand
    {
        IGSPRecordCommandInfoEx IGSPDeleteRecordCommand.this[Int32 AIndex]
        {
            get { return this[AIndex]; }
        }

        /// <summary>
        /// Optional adjustment data handed to the model when deleted records are restored; it is
        /// serialized after the entries behind a presence flag.
        /// </summary>
        public TGSPAdjustExprFieldInfos AdjustExprFieldCommand { get; set; }

        public override string UndoPrompt
        {
            get
            {
                string result = base.UndoPrompt;
                if (string.IsNullOrEmpty(result) && this.Count > 0)
                {
                    // Uses the last entry, unlike the insert command, which uses the first; the
                    // same ellipsis rule applies.
                    result = string.Format(
                        BRITETIXTableCommand.SUndoDeleteRecord, 
                        this[this.Count - 1].RecordCommandInfo.TableName, 
                        this[this.Count - 1].RecordCommandInfo.RecordID);
                    if (this.Count > 1)
                        result += "...";
                }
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
                if (string.IsNullOrEmpty(result) && this.Count > 0)
                {
                    result = string.Format(
                        BRITETIXTableCommand.SRedoDeleteRecord, 
                        this[this.Count - 1].RecordCommandInfo.TableName, 
                        this[this.Count - 1].RecordCommandInfo.RecordID);
                    if (this.Count > 1)
                        result += "...";
                }
                return result;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }

        public TGSPDeleteRecordCommand(TGSPModel AModel)
            : base(AModel)
        {
            this.CommandKind = BRITETIXCommandType.cmdDeleteRecord;
        }

        internal override void DoRedo()
        {
            BRITETIXDebug.Assert(this.Count > 0,"");
            TGSPRecordList ARecords = new TGSPRecordList();
            // Redo deletes in list order, the reverse of the order in which DoUndo re-creates the
            // records.
            for (Int32 I = 0; I < this.Count; I ++)
            {
                TGSPRecord LRecord = this[I].RecordCommandInfo.GetRecord(this.Model);
                BRITETIXDebug.Assert(LRecord != null,"");
                ARecords.Add(LRecord);
            }
            this.Model.DoDeleteRecords(ARecords);
        }

        internal override void DoUndo()
        {
            TGSPRecordList ARecords = new TGSPRecordList();
            List<Int32> ANextIDs = new List<Int32>();
            // Walking the list backwards re-creates the last entry first; DoGetTable then finds an
            // owner only among records already rebuilt here, so owners must sit later in the list
            // than records of their nested tables.
            for (Int32 I = this.Count - 1; I >= 0; I --)
            {
                TGSPRecordCommandInfoEx CommandInfo = this[I];
                TGSPTable LTable = DoGetTable(CommandInfo.RecordCommandInfo, ARecords);
                TGSPRecord LRecord = LTable.CreateRecord();
                ARecords.Add(LRecord);
                using (Braletor.Common.IO.MemoryStreamEx LMemStream = new Braletor.Common.IO.MemoryStreamEx())
                {
                    LMemStream.Write(CommandInfo.RecordMemento, 0, CommandInfo.RecordMemento.Length);
                    LMemStream.Position = 0;
                    TGSPRecordStreamBuilder.Read(LMemStream, LRecord, true, -1, false);
                }
                ANextIDs.Add(CommandInfo.NextRecordID);
            }
            // Unlike insert, the adjust data goes along with the batch insert; it may be null.
            Model.BatchInsertRecord(ARecords, ANextIDs, AdjustExprFieldCommand);
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // A presence flag precedes the adjust data; an existing object is reused and refilled,
            // and a false flag drops it.
            Boolean HasAdjustCommand = BRITETIXHelper.ReadBoolFromStream(AStream);
            if (HasAdjustCommand)
            {
                if (this.AdjustExprFieldCommand == null)
                    AdjustExprFieldCommand = new TGSPAdjustExprFieldInfos();
                AdjustExprFieldCommand.LoadFromStream(AStream);
            }
            else
            {
                if (this.AdjustExprFieldCommand != null)
                    AdjustExprFieldCommand = null;
            }
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            if (this.AdjustExprFieldCommand != null)
            {
                BRITETIXHelper.WriteBoolToStream(AStream, true);
                AdjustExprFieldCommand.SaveToStream(AStream);
            }
            else
                BRITETIXHelper.WriteBoolToStream(AStream, false);
        }
    }

    /// <summary>
    /// Moves one record to another record's position; both positions are resolved from IDs at
    /// execution time, so the stored data does not depend on row numbers.
    /// </summary>
    public class TGSPMoveRecordCommand : TGSPCommand, IGSPMoveRecordCommand
    {
        public TGSPAdjustExprFieldInfos AdjustExprFieldCommand { get; set; }

        IGSPRecordCommandInfo IGSPMoveRecordCommand.RecordCommandInfo
        {
            get { return this.RecordCommandInfo; }
        }

        public TGSPRecordCommandInfo RecordCommandInfo { get; private set; }
        public int FromRecordID { get; set; }
        
        public override string UndoPrompt
        {
            get
            {
                string result = base.UndoPrompt;
                if (String.IsNullOrEmpty(result))
                {
                    result = string.Format(
                        BRITETIXTableCommand.SUndoMoveRecord, 
                        this.RecordCommandInfo.TableName, 
                        this.FromRecordID, 
                        this.RecordCommandInfo.RecordID
                    );                        
                }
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
                if (String.IsNullOrEmpty(result))
                {
                    result = string.Format(
                        BRITETIXTableCommand.SRedoMoveRecord, 
                        this.RecordCommandInfo.TableName, 
                        this.FromRecordID, 
                        this.RecordCommandInfo.RecordID
                    );
                }
                return result;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }


        public TGSPMoveRecordCommand(TGSPModel AModel)
            : base(AModel)
        {
            RecordCommandInfo = new TGSPRecordCommandInfo();
            this.CommandKind = BRITETIXCommandType.cmdMoveRecord;
        }

        /// <summary>
        /// Redo re-applies the adjust data with Execute and undo reverts it with UnExecute. The
        /// order of the two record positions passed to Move differs as well.
        /// </summary>
        internal override void DoRedo()
        {
            TGSPTable LTable = RecordCommandInfo.GetTable(this.Model);            
            // Both IDs must still exist in the table, since RecNo is read from each lookup result.
            LTable.Move(LTable.FindByID(FromRecordID).RecNo, LTable.FindByID(RecordCommandInfo.RecordID).RecNo);
            // The table move happens before the adjust data is applied; DoUndo keeps the same
            // order, moving back first and then unapplying.
            if (AdjustExprFieldCommand != null)
                AdjustExprFieldCommand.Execute(this.Model);
        }

        internal override void DoUndo()
        {
            TGSPTable LTable = RecordCommandInfo.GetTable(this.Model);
            LTable.Move(LTable.FindByID(RecordCommandInfo.RecordID).RecNo, LTable.FindByID(FromRecordID).RecNo);
            if (AdjustExprFieldCommand != null)
                AdjustExprFieldCommand.UnExecute(this.Model);
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // Layout after the base data: record info, FromRecordID, a presence flag and, when the
            // flag is set, the adjust data.
            this.RecordCommandInfo.LoadFromStream(AStream);
            FromRecordID = BRITETIXHelper.ReadIntFromStream(AStream);
            Boolean HasAdjustCommand = BRITETIXHelper.ReadBoolFromStream(AStream);
            if (HasAdjustCommand)
            {
                if (AdjustExprFieldCommand == null)
                    AdjustExprFieldCommand = new TGSPAdjustExprFieldInfos();
                AdjustExprFieldCommand.LoadFromStream(AStream);
            }
            else
            {
                if (AdjustExprFieldCommand != null)
                    AdjustExprFieldCommand = null;
            }
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            this.RecordCommandInfo.SaveToStream(AStream);
            BRITETIXHelper.WriteIntToStream(AStream, FromRecordID);
            if (AdjustExprFieldCommand != null)
            {
                BRITETIXHelper.WriteBoolToStream(AStream, true);
                AdjustExprFieldCommand.SaveToStream(AStream);
            }
            else
                BRITETIXHelper.WriteBoolToStream(AStream, false);
        }
    }

    public class TGSPTableSortCommand : TGSPCommand, IGSPTableSortCommand
    {
        /// <summary>
        /// Record IDs in table order before and after the sort; DoUndo and DoRedo hand the stored
        /// order to Table.Revert.
        /// </summary>
        private List<Int32> FOldIDs = null;
        private List<Int32> FNewIDs = null;

        #region 属性定义
        public string DatabaseName { get; private set; }
        public string TableName { get; private set; }

        /// <summary>
        /// ToArray returns a copy, so callers cannot alter the stored order through these
        /// properties.
        /// </summary>
        public int[] OldIDs { get { return FOldIDs.ToArray();} }
        public int[] NewIDs { get { return FNewIDs.ToArray(); } }
        #endregion

        #region 重载属性
        public override string UndoPrompt
        {
            get
            {
                string result = base.UndoPrompt;
                if (string.IsNullOrEmpty(result))
                {
                    result = string.Format(
                        BRITETIXTableCommand.SUndoTableSort, 
                        BRITETIXHelper.MergeTableName(this.DatabaseName, this.TableName));
                }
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
                {
                    result = string.Format(
                        BRITETIXTableCommand.SRedoTableSort, 
                        BRITETIXHelper.MergeTableName(this.DatabaseName, this.TableName)
                    );
                }
                return result;
            }
            set
            {
                base.RedoPrompt = value;
            }
        }
        #endregion
        
        protected IGSPTable Table
        {
            // The table is resolved by name on each access rather than held by the command.
            get { return BRITETIXHelper.GetCommandTable(this.Model, this.DatabaseName, this.TableName); }
        }

        public TGSPTableSortCommand(TGSPModel AModel)
            : base(AModel)
        {
            this.CommandKind = BRITETIXCommandType.cmdTableSort;
            FOldIDs = new List<Int32>();
            FNewIDs = new List<Int32>();
        }

        internal override void DoRedo()
        {
            this.Table.Revert(this.FNewIDs);
        }

        internal override void DoUndo()
        {
            this.Table.Revert(this.FOldIDs);
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // Both lists are cleared before reading, so loading replaces any earlier data.
            FOldIDs.Clear();
            FNewIDs.Clear();
            DatabaseName = BRITETIXHelper.ReadStrFromStream(AStream);
            TableName = BRITETIXHelper.ReadStrFromStream(AStream);
            // One count is stored for both lists, so the format expects the old and new ID lists
            // to have the same length; the old IDs are read first, then the new.
            Int32 LCount = BRITETIXHelper.ReadIntFromStream(AStream);
            for (Int32 I = 0; I < LCount; I ++)
            {
                Int32 Value = BRITETIXHelper.ReadIntFromStream(AStream);
                FOldIDs.Add(Value);
            }
            for (Int32 I = 0; I < LCount; I++)
            {
                Int32 Value = BRITETIXHelper.ReadIntFromStream(AStream);
                FNewIDs.Add(Value);
            }
        }

        public override void SaveToStream(Stream AStream)
        {            
            base.SaveToStream(AStream);
            BRITETIXHelper.WriteShortStringToStream(AStream, DatabaseName);
            BRITETIXHelper.WriteShortStringToStream(AStream, TableName);
            BRITETIXHelper.WriteIntToStream(AStream, FOldIDs.Count);
            for (Int32 I = 0; I < FOldIDs.Count; I++)
            {
                BRITETIXHelper.WriteIntToStream(AStream, FOldIDs[I]);
            }
            for (Int32 I = 0; I < FNewIDs.Count; I++)
            {
                BRITETIXHelper.WriteIntToStream(AStream, FNewIDs[I]);
            }
        }

        public void SetData(
            String ADatabaseName, 
            String ATableName, 
            ICollection<Int32> AOldIDs, 
            ICollection<Int32> ANewIDs)
        {
            BRITETIXDebug.Assert(AOldIDs != null,"");
            BRITETIXDebug.Assert(ANewIDs != null,"");
            
            this.DatabaseName = ADatabaseName;
            this.TableName = ATableName;
            
            FOldIDs.Clear();
            // AddRange copies the IDs, so later changes to the caller's collections do not reach
            // the command.
            FOldIDs.AddRange(AOldIDs);
            
            FNewIDs.Clear();
            FNewIDs.AddRange(ANewIDs);
        }
    }

    public class BRITETIXTableCommand
    {
        /// <summary>
        /// Prompt formats: update field takes table {0}, record ID {1} and field {2}; insert and
        /// delete take table and record ID; move takes table, source ID and target ID; sort takes
        /// the merged database and table name.
        /// </summary>
        public const string SUndoUpdateField = "表[{0}]记录ID={1}字段[{2}]新值恢复为原始值";
        public const string SRedoUpdateField = "表[{0}]记录ID={1}字段[{2}]原始值恢复为新值";

        public const string SUndoInsertRecord = "撤销表[{0}]记录ID={1}插入操作";
        public const string SRedoInsertRecord = "恢复表[{0}]记录ID={1}插入操作";

        public const string SUndoDeleteRecord = "撤销表[{0}]记录ID={1}删除操作";
        public const string SRedoDeleteRecord = "恢复表[{0}]记录ID={1}删除操作";

        public const string SUndoMoveRecord = "撤销表[{0}]记录ID={1}移动到记录ID={2}位置操作";
        public const string SRedoMoveRecord = "恢复表[{0}]记录ID={1}移动到记录ID={2}位置操作";

        public const string SUndoTableSort = "撤销表[{0}]的排序位置操作";
        public const string SRedoTableSort = "恢复表[{0}]的排序位置操作";        

        /// <summary>
        /// Registers one builder for each of the five command kinds defined in this file.
        /// </summary>
        public static void RegisterTypes()
        {
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXTableCommandBuilder(BRITETIXCommandType.cmdUpdateField));
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXTableCommandBuilder(BRITETIXCommandType.cmdInsertRecord));
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXTableCommandBuilder(BRITETIXCommandType.cmdDeleteRecord));
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXTableCommandBuilder(BRITETIXCommandType.cmdMoveRecord));
            BRITETIXCommandProvider.RegisterCommandClass(new BRITETIXTableCommandBuilder(BRITETIXCommandType.cmdTableSort));
        }

        public class BRITETIXTableCommandBuilder : IGSPCommandBuilder
        {
            public BRITETIXCommandType CommandKind
            {
                get;
                private set;
            }

            public BRITETIXTableCommandBuilder(BRITETIXCommandType cmdKind)
            {
                this.CommandKind = cmdKind;
            }

            public IGSPCommand CreateCommand(IGSPModel model)
            {
                // The model is cast to TGSPModel, so the builders only accept that implementation;
                // an unlisted kind trips the assertion and returns null.
                switch (CommandKind)
                {
                    case BRITETIXCommandType.cmdUpdateField:
                        return new TGSPUpdateFieldCommand((TGSPModel)(Object)model);
                    case BRITETIXCommandType.cmdInsertRecord:
                        return new TGSPInsertRecordCommand((TGSPModel)(Object)model);
                    case BRITETIXCommandType.cmdDeleteRecord:
                        return new TGSPDeleteRecordCommand((TGSPModel)(Object)model);
                    case BRITETIXCommandType.cmdMoveRecord:
                        return new TGSPMoveRecordCommand((TGSPModel)(Object)model);
                    case BRITETIXCommandType.cmdTableSort:
                        return new TGSPTableSortCommand((TGSPModel)(Object)model);
                    default:
                        BRITETIXDebug.Assert(false, "未知的命令类型!");
                        return null;
                }
            }
        }   
    }
}
