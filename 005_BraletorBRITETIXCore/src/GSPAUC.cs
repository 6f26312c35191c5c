/*
 * Replays record-level changes against an IGSPModel through four update commands: insert one
 * record, batch-append records, move a record, and pass an ID list to a table's Revert. Each
 * command is rebuilt from a stream by LoadFromStream, whose read order mirrors SaveToStream.
 * Execute then resolves the target table and applies the change. Errors it detects or catches go
 * to FOwner.DoExcept; the command rethrows only when ExecuteState is then gaesExcept, and
 * otherwise abandons that step. Insert payloads are carried by BRITETIXApplyInsertRecordInfo,
 * which pairs record addressing with a semicolon-separated field-name list and a memento stream of
 * the field values in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Holds the data for one record insert: where it goes (RecordInfo), which fields are set
    /// (FieldNames), and the serialized field values (RecordMemento), read back in field-name
    /// order.
    /// </summary>
    public class BRITETIXApplyInsertRecordInfo
    {
        private BRITETIXRecordCommandInfo FRecordInfo;
        /// <summary>
        /// Owned by this instance and disposed in the finalizer; callers get it through
        /// RecordMemento but should not replace or dispose it.
        /// </summary>
        private System.IO.Stream FRecordMemento;
        /// <summary>
        /// Semicolon-separated field names, for example "Name;Qty", whose values appear in the
        /// memento in the same order.
        /// </summary>
        private string FFieldNames = String.Empty;

        public BRITETIXApplyInsertRecordInfo()
        {
            FRecordInfo = new BRITETIXRecordCommandInfo();
            FRecordMemento = new MemoryStreamEx();
        }

        public BRITETIXRecordCommandInfo RecordInfo
        {
            get { return FRecordInfo; }
        }

        public string FieldNames 
        {
            get { return FFieldNames; }
            set { FFieldNames = value; }
        }

        public System.IO.Stream RecordMemento
        {
            get { return FRecordMemento; }
        }

        ~BRITETIXApplyInsertRecordInfo()
        {
            FRecordMemento.Dispose();
        }

        /// <summary>
        /// Reads in a fixed order: record info, the field-name memo, a 32-bit byte count, then that
        /// many bytes into the memento.
        /// </summary>
        public void LoadFromStream(System.IO.Stream AStream)
        {
            FRecordInfo.LoadFromStream(AStream);
            BRITETIXHelper.ReadMemoFromStream(AStream, ref FFieldNames);

            int LRecordSize = BRITETIXHelper.ReadIntFromStream(AStream);
            if (LRecordSize > 0)
            {
                // Rewinds so the copied bytes overwrite the memento from the start instead of
                // being appended after earlier content.
                FRecordMemento.Position = 0;
                BRITETIXHelper.CopyFrom(FRecordMemento, AStream, LRecordSize);
            }
            // Truncates after the copy, so bytes left from a longer earlier load are dropped; with
            // a count of 0 the memento becomes empty.
            FRecordMemento.SetLength(LRecordSize);
        }

        public void SaveToStream(System.IO.Stream AStream)
        {
            FRecordInfo.SaveToStream(AStream);
            BRITETIXHelper.WriteMemoToStream(AStream, FFieldNames);

            // The memento length is written as an int prefix, so LoadFromStream knows how many
            // bytes follow.
            long LRecordSize = FRecordMemento.Length;
            BRITETIXHelper.WriteIntToStream(AStream, (int)LRecordSize);
            if (LRecordSize > 0)
            {
                BRITETIXHelper.CopyFrom(AStream, FRecordMemento, 0); // Must set Source.Position
            }
        }
    } // BRITETIXApplyInsertRecordInfo


    /// <summary>
    /// Inserts one record, either at the position of an existing record or at the end of the table.
    /// </summary>
    public class BRITETIXApplyInsertRecordCommand : BRITETIXApplyUpdateCommand
    {
        private BRITETIXApplyInsertRecordInfo FCommandInfo;

        public BRITETIXApplyInsertRecordInfo CommandInfo
        {
            get { return FCommandInfo; }
            set { FCommandInfo = value; }
        }

        /// <summary>
        /// RecordID names the existing record whose position the new record takes; -1 means append.
        /// </summary>
        public override string Identity { get { return String.Format("插入记录[{0}.{1}.NextID:{2}]", CommandInfo.RecordInfo.DatabaseName, CommandInfo.RecordInfo.TableName, CommandInfo.RecordInfo.RecordID); } }

        public BRITETIXApplyInsertRecordCommand(BRITETIXApplyUpdateCommands AOwner)
            : base(AOwner)
        {
        }

        public override BRITETIXApplyUpdateCommandType ActionType()
        {
            BRITETIXApplyUpdateCommandType LResult = BRITETIXApplyUpdateCommandType.auctInsertRecord;
            return LResult;
        }

        /// <summary>
        /// Resolves the table, builds a new record from the memento, then inserts it at the RecNo
        /// of the record with RecordID, or appends it when there is no such record.
        /// </summary>
        public override void Execute(IGSPModel AModel)
        {
            int LRecNo;
            IGSPTable LTable = null;

            try
            {
                LTable = FCommandInfo.RecordInfo.GetTable(AModel);
            }
            catch (System.Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -102);
                // DoExcept may change ExecuteState; only gaesExcept leads to a wrapped -102
                // rethrow, any other state silently skips this command.
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(E.Message, -102, E);
                }
                return;
            }

            // 添加记录
            if (FCommandInfo.RecordInfo.RecordID == -1)
            {
                // -1 is the marker for appending at the end of the table.
                LRecNo = -1;
            }
            else
            {
                // An ID that matches no record also falls back to appending instead of failing;
                // for example, ID 57 found at RecNo 3 inserts at 3, a missing ID appends.
                IGSPRecord LRecord = LTable.FindByID(FCommandInfo.RecordInfo.RecordID);
                if (LRecord == null)
                {
                    LRecNo = -1;
                }
                else
                {
                    LRecNo = LRecord.RecNo;
                }
            }
            // The record is filled before it is placed in the table, so Append/Insert receive a
            // complete record.
            IGSPRecord LNewRecord = LTable.NewRecord();
            List<String> LFieldNames = BRITETIXHelper.ExtractDelimitedStrings(FCommandInfo.FieldNames, ';');
            // Rewinds once; the field loop then reads values one after another from this shared
            // position.
            FCommandInfo.RecordMemento.Position = 0;

            for (int i = 0; i < LFieldNames.Count; i++)
            {
                // Names are trimmed here before lookup, so "Name; Qty" still matches both fields.
                IGSPField LField = LNewRecord.FindField(LFieldNames[i].Trim());

                if (LField == null)
                {
                    // DoExcept is given code -1, while the exception passed and the one rethrown
                    // carry -104.
                    FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidFieldName, LFieldNames[i]), -104), -1);
                    if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                    {
                        throw new BRITETIXException(String.Format(SInvalidFieldName, LFieldNames[i]), -104);
                    }
                }
                else
                {
                    // Each field gets a fresh wrapper over the same memento, so values are
                    // consumed in field-name order.
                    BRITETIXModelStreamBuilder.Read(new StreamReaderWriter(FCommandInfo.RecordMemento), LField, true);
                }
            }

            try
            {
                // LRecNo stays -1 for both the explicit -1 ID and an unmatched ID, and both cases
                // append.
                if (LRecNo == -1)
                {
                    LTable.Append(LNewRecord);
                }
                else
                {
                    LTable.Insert(LRecNo, LNewRecord);
                }
            }
            catch (System.Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    // Rethrows the caught exception itself, not a BRITETIXException wrapper.
                    throw E;
                }
            }
        }

        /// <summary>
        /// Creates the info on first load, so a command built only with the owner constructor can
        /// be deserialized.
        /// </summary>
        public override void LoadFromStream(System.IO.Stream AStream)
        {
            if (FCommandInfo == null)
            {
                FCommandInfo = new BRITETIXApplyInsertRecordInfo();
            }
            FCommandInfo.LoadFromStream(AStream);
        }

        /// <summary>
        /// Requires CommandInfo to be set, either by the setter or by an earlier LoadFromStream.
        /// </summary>
        public override void SaveToStream(System.IO.Stream AStream)
        {
            FCommandInfo.SaveToStream(AStream);
        }
    }


    /// <summary>
    /// Builds many insert records and adds them in one BatchInsertRecord call, together with the
    /// RecordID of each.
    /// </summary>
    public class BRITETIXApplyAppendRecordsCommand : BRITETIXApplyUpdateCommand
    {
        /// <summary>
        /// Starts empty; entries come from Add or LoadFromStream, and their order is kept through
        /// serialization and execution.
        /// </summary>
        private List<BRITETIXApplyInsertRecordInfo> FCommandInfos;

        public int CommandInfoCount
        {
            get
            {
                int LResult = FCommandInfos.Count;
                return LResult;
            }
        }

        public BRITETIXApplyInsertRecordInfo this[int AIndex]
        {
            get
            {
                BRITETIXApplyInsertRecordInfo LResult = FCommandInfos[AIndex];
                return LResult;
            }
        }

        /// <summary>
        /// Adds one "[database.table.RecordID]" segment per entry, so the label grows with the
        /// batch size.
        /// </summary>
        public override string Identity
        {
            get
            {
                string LResult = "批量添加记录";
                for (int i = 0; i < FCommandInfos.Count; i++)
                {
                    BRITETIXRecordCommandInfo RecordInfo = this[i].RecordInfo;
                    LResult += String.Format("[{0}.{1}.{2}]", RecordInfo.DatabaseName, RecordInfo.TableName, RecordInfo.RecordID);
                }
                return LResult;
            }
        }

        /// <summary>
        /// Reports the same action type as the single insert command.
        /// </summary>
        public override BRITETIXApplyUpdateCommandType ActionType()
        {
            BRITETIXApplyUpdateCommandType LResult = BRITETIXApplyUpdateCommandType.auctInsertRecord;
            return LResult;
        }

        public void Add(BRITETIXApplyInsertRecordInfo ACommandInfo)
        {
            FCommandInfos.Add(ACommandInfo);
        }

        public BRITETIXApplyAppendRecordsCommand(BRITETIXApplyUpdateCommands AOwner)
            : base(AOwner)
        {
            FCommandInfos = new List<BRITETIXApplyInsertRecordInfo>();
        }

        /// <summary>
        /// Builds one detached record from ACommandInfo without placing it in a table. It returns
        /// null when the table cannot be resolved and DoExcept does not set gaesExcept.
        /// </summary>
        public IGSPRecord Execute_DoBuildRecord(IGSPModel AModel, BRITETIXApplyInsertRecordInfo ACommandInfo)
        {
            IGSPRecord LResult = null;
            IGSPTable LTable = null;

            LResult = null;
            try
            {
                LTable = ACommandInfo.RecordInfo.GetTable(AModel);
            }
            catch (System.Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -102);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(E.Message, -102, E);
                }
                return LResult;
            }

            // 添加记录
            LResult = LTable.NewRecord();
            // Unlike the single insert, names are not trimmed, so spaces around a ';' become part
            // of the looked-up name.
            List<String> LFieldNames = BRITETIXHelper.ExtractDelimitedStrings(ACommandInfo.FieldNames, ';');
            // Rewinds so the field values are read from the start of this entry's memento, in name
            // order.
            ACommandInfo.RecordMemento.Position = 0;

            for (int i = 0; i < LFieldNames.Count; i++)
            {
                IGSPField LField = LResult.FindField(LFieldNames[i]);

                if (LField == null)
                {
                    // As in the single insert, DoExcept gets -1 while the exception carries -104.
                    FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidFieldName, LFieldNames[i]), -104), -1);
                    if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                    {
                        throw new BRITETIXException(String.Format(SInvalidFieldName, LFieldNames[i]), -104);
                    }
                }
                else
                {
                    BRITETIXModelStreamBuilder.Read(new StreamReaderWriter(ACommandInfo.RecordMemento), LField, true);
                }
            }
            return LResult;
        }

        /// <summary>
        /// Builds every record first and then inserts them all at once; entries that fail to build
        /// are left out of the batch.
        /// </summary>
        public override void Execute(IGSPModel AModel)
        {
            IGSPRecordList LList = BRITETIXEngine.FInstance.CreateRecordList();
            IGSPIntegerList LIntegerList = BRITETIXEngine.FInstance.CreateIntegerList();
            IGSPRecord LRecord = null;
            for (int i = 0; i < FCommandInfos.Count; i++)
            {
                LRecord = null;
                try
                {
                    // Any exception from building, including the wrapped -102 and -104 ones, is
                    // reported again here under -103.
                    LRecord = Execute_DoBuildRecord(AModel, this[i]);
                }
                catch (System.Exception E)
                {
                    FOwner.DoExcept(this, AModel, E, -103);
                    if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                    {
                        throw new BRITETIXException(E.Message, -103, E);
                    }
                }

                // The record and its RecordID are added together, so both lists stay aligned by
                // index; a null record adds neither.
                if (LRecord != null)
                {
                    LList.Add(LRecord);
                    LIntegerList.Add(this[i].RecordInfo.RecordID);
                }
            }

            // 添加记录
            if (LList.Count > 0)
            {
                try
                {
                    // The model is taken from the first record's table, and it receives both lists
                    // at once.
                    LList[0].Table.Model.BatchInsertRecord(LList, LIntegerList);
                }
                catch (System.Exception E)
                {
                    FOwner.DoExcept(this, AModel, E, -1);
                    if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                    {
                        throw E;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the loaded entries to any already in the list; it does not clear it first.
        /// </summary>
        public override void LoadFromStream(System.IO.Stream AStream)
        {
            int i;
            int LCount = 0;

            BRITETIXHelper.ReadIntFromStream(AStream, ref LCount);
            for (i = 0; i < LCount; i++)
            {
                BRITETIXApplyInsertRecordInfo LInfo = new BRITETIXApplyInsertRecordInfo();
                LInfo.LoadFromStream(AStream);
                FCommandInfos.Add(LInfo);
            }
        }

        /// <summary>
        /// Writes the count, then each entry in list order, matching LoadFromStream.
        /// </summary>
        public override void SaveToStream(System.IO.Stream AStream)
        {
            BRITETIXHelper.WriteIntToStream(AStream, FCommandInfos.Count);
            for (int i = 0; i < FCommandInfos.Count; i++)
            {
                this[i].SaveToStream(AStream);
            }
        }
    }


    /// <summary>
    /// Moves an existing record to the position currently held by another record, with both records
    /// identified by ID.
    /// </summary>
    public class BRITETIXApplyMoveRecordCommand : BRITETIXApplyUpdateCommand
    {
        private BRITETIXRecordCommandInfo FRecordInfo;
        /// <summary>
        /// ID of the record being moved; RecordInfo.RecordID names the record whose position is the
        /// target.
        /// </summary>
        private int FFromRecordID;

        public BRITETIXRecordCommandInfo RecordInfo { get { return FRecordInfo; } }
        public int FromRecordID { get { return FFromRecordID; } set { FFromRecordID = value; } }
        public override string Identity { get { return String.Format("移动记录[{0}.{1}.FromID:{2}.ToID:{3}]", FRecordInfo.DatabaseName, FRecordInfo.TableName, FromRecordID, FRecordInfo.RecordID); } }

        public BRITETIXApplyMoveRecordCommand(BRITETIXApplyUpdateCommands AOwner)
            : base(AOwner)
        {
            FRecordInfo = new BRITETIXRecordCommandInfo();
        }

        public override BRITETIXApplyUpdateCommandType ActionType()
        {
            BRITETIXApplyUpdateCommandType LResult = BRITETIXApplyUpdateCommandType.auctMoveRecord;
            return LResult;
        }

        /// <summary>
        /// Looks up both IDs, turns them into record numbers, and calls Move. For example, FromID
        /// 12 at RecNo 5 and ID 30 at RecNo 1 give Move(5, 1).
        /// </summary>
        public override void Execute(IGSPModel AModel)
        {
            int FromRecNo;
            int ToRecNo;
            IGSPTable LTable = null;

            try
            {
                LTable = FRecordInfo.GetTable(AModel);
            }
            catch (System.Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -102);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(E.Message, -102, E);
                }
                return;
            }

            // 移动纪录
            IGSPRecord LRecord = LTable.FindByID(FFromRecordID);
            if (LRecord == null)
            {
                // A missing source ID is reported with -103 and the move is abandoned.
                FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidRecordID, FFromRecordID), -103), -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(String.Format(SInvalidRecordID, FFromRecordID), -103);
                }
                return;
            }

            // Captured before LRecord is reused for the target lookup.
            FromRecNo = LRecord.RecNo;
            LRecord = LTable.FindByID(FRecordInfo.RecordID);
            if (LRecord == null)
            {
                // A missing target ID is also reported with -103, and nothing moves.
                FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidRecordID, FRecordInfo.RecordID), -103), -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(String.Format(SInvalidRecordID, FRecordInfo.RecordID), -103);
                }
                return;
            }

            ToRecNo = LRecord.RecNo;
            try
            {
                LTable.Move(FromRecNo, ToRecNo);
            }
            catch (System.Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw E;
                }
            }
        }

        /// <summary>
        /// Reads record info and then FromRecordID, the same order SaveToStream writes them.
        /// </summary>
        public override void LoadFromStream(System.IO.Stream AStream)
        {
            FRecordInfo.LoadFromStream(AStream);
            BRITETIXHelper.ReadIntFromStream(AStream, ref FFromRecordID);
        }

        public override void SaveToStream(System.IO.Stream AStream)
        {
            FRecordInfo.SaveToStream(AStream);
            BRITETIXHelper.WriteIntToStream(AStream, FFromRecordID);
        }
    } // BRITETIXApplyMoveRecordCommand


    /// <summary>
    /// Looks up a table by database and table name and passes it an ordered list of record IDs.
    /// </summary>
    public class BRITETIXApplyTableSortCommand : BRITETIXApplyUpdateCommand
    {
        private string FDatabaseName = String.Empty;
        private string FTableName = String.Empty;
        /// <summary>
        /// Null until it is assigned or created by LoadFromStream; Execute passes it as is.
        /// </summary>
        private IGSPIntegerList FIDList;

        public override string Identity { get { return String.Format("表排序[{0}.{1}]", FDatabaseName, FTableName); } }
        public string DatabaseName { get { return FDatabaseName; } set { FDatabaseName = value; } }
        public string TableName { get { return FTableName; } set { FTableName = value; } }
        public IGSPIntegerList IDList { get { return FIDList; } set { FIDList = value; } }

        public BRITETIXApplyTableSortCommand(BRITETIXApplyUpdateCommands AOwner)
            : base(AOwner)
        {
        }

        public override BRITETIXApplyUpdateCommandType ActionType()
        {
            BRITETIXApplyUpdateCommandType LResult = BRITETIXApplyUpdateCommandType.auctTableSort;
            return LResult;
        }

        public override void Execute(IGSPModel AModel)
        {
            // Resolves the database first; an unknown name is reported with -101 and the table is
            // not searched.
            IGSPDatabase LDatabase = AModel.Find(FDatabaseName);
            if (LDatabase == null)
            {
                FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidDatabaseName, FDatabaseName), -101), -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(String.Format(SInvalidDatabaseName, FDatabaseName), -101);
                }
                return;
            }

            // An unknown table name in a found database is reported with -102.
            IGSPTable LTable = LDatabase.Tables.Find(FTableName);
            if (LTable == null)
            {
                FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidTableName, FTableName), -102), -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(String.Format(SInvalidTableName, FTableName), -102);
                }
                return;
            }

            try
            {
                // The whole ID list goes to the table's Revert in one call; any exception it
                // throws is routed through DoExcept.
                LTable.Revert(FIDList);
            }
            catch (System.Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -1);
                if (this.ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw E;
                }
            }
        }

        /// <summary>
        /// Reads the database name, table name, a count, and then that many IDs.
        /// </summary>
        public override void LoadFromStream(System.IO.Stream AStream)
        {
            int i;
            int LCount = 0;
            int LID = 0;

            BRITETIXHelper.ReadStrFromStream(AStream, ref FDatabaseName);
            BRITETIXHelper.ReadStrFromStream(AStream, ref FTableName);

            // Creates the list only when none is assigned; IDs are appended to an existing list
            // without clearing it.
            if (FIDList == null)
            {
                FIDList = new BRITETIXIntegerList();
            }

            BRITETIXHelper.ReadIntFromStream(AStream, ref LCount);
            for (i = 0; i < LCount; i++)
            {
                BRITETIXHelper.ReadIntFromStream(AStream, ref LID);
                FIDList.Add(LID);
            }
        }

        /// <summary>
        /// Requires IDList to be assigned; it writes the names, the count, and each ID in order.
        /// </summary>
        public override void SaveToStream(System.IO.Stream AStream)
        {
            BRITETIXHelper.WriteStrToStream(AStream, FDatabaseName);
            BRITETIXHelper.WriteStrToStream(AStream, FTableName);

            BRITETIXHelper.WriteIntToStream(AStream, FIDList.Count);
            for (int i = 0; i < FIDList.Count; i++)
            {
                BRITETIXHelper.WriteIntToStream(AStream, FIDList[i]);
            }
        }
    } // BRITETIXApplyTableSortCommand

}
