using System;
using System.Collections.Generic;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Collects the commands a model records. Commands added inside a transaction are undone by
    /// Rollback; committed commands wait until FetchCommand hands them on (to a command log) as one
    /// command, or as one group when there are several.
    /// </summary>
    public class TGSPCommandCenter
    {
        private TGSPModel FModel;
        private bool FLogCommand;
        private int FPauseCommandCount;
        private List<TGSPCommand> FCommands = new List<TGSPCommand>();
        // Start index in FCommands of each open transaction, innermost last.
        private List<int> FTransactionStarts = new List<int>();

        public TGSPCommandCenter(TGSPModel AModel, bool ALogCommand)
        {
            FModel = AModel;
            FLogCommand = ALogCommand;
            DoCommandMode = TGSPDoCommandMode.dcmNone;
        }

        public bool LogCommand
        {
            get { return FLogCommand; }
            set { FLogCommand = value; }
        }

        /// <summary>
        /// dcmUndo or dcmRedo while a command is being undone or redone, else dcmNone.
        /// </summary>
        public TGSPDoCommandMode DoCommandMode { get; internal set; }

        /// <summary>
        /// Only a model that logs commands records them, and never while a command is undone or
        /// redone.
        /// </summary>
        public bool CommandEnable()
        {
            return FLogCommand && DoCommandMode == TGSPDoCommandMode.dcmNone;
        }

        /// <summary>
        /// A command added while commands are paused is kept for a rollback but marked unused.
        /// </summary>
        public void AddCommand(TGSPCommand ACommand)
        {
            if (ACommand == null)
                return;
            if (InPauseCommand())
                ACommand.UnUsed = true;
            FCommands.Add(ACommand);
        }

        public IGSPCommand CreateCommand(BRITETIXCommandType ACommandKind)
        {
            return BRITETIXCommandProvider.CreateCommand(ACommandKind, FModel);
        }

        public void BeginPauseCommand()
        {
            FPauseCommandCount++;
        }

        public void EndPauseCommand()
        {
            BRITETIXDebug.Assert(FPauseCommandCount > 0, "BeginPauseCommand和EndPauseCommand没有成对调用");
            FPauseCommandCount--;
        }

        public bool InPauseCommand()
        {
            return FPauseCommandCount > 0;
        }

        public void BeginTransaction()
        {
            FTransactionStarts.Add(FCommands.Count);
        }

        /// <summary>
        /// Closing the outermost transaction commits its commands.
        /// </summary>
        public void EndTransaction()
        {
            BRITETIXDebug.Assert(FTransactionStarts.Count > 0, "BeginTransaction和EndTransaction没有成对调用");
            FTransactionStarts.RemoveAt(FTransactionStarts.Count - 1);
        }

        /// <summary>
        /// Undoes the commands of the innermost open transaction, newest first, and drops them.
        /// </summary>
        public void Rollback()
        {
            BRITETIXDebug.Assert(FTransactionStarts.Count > 0, "BeginTransaction和Rollback没有成对调用");
            int start = FTransactionStarts[FTransactionStarts.Count - 1];
            FTransactionStarts.RemoveAt(FTransactionStarts.Count - 1);
            try
            {
                for (int i = FCommands.Count - 1; i >= start; i--)
                    FCommands[i].Undo();
            }
            finally
            {
                for (int i = FCommands.Count - 1; i >= start; i--)
                {
                    FCommands[i].Dispose();
                    FCommands.RemoveAt(i);
                }
            }
        }

        public bool InTransaction()
        {
            return FTransactionStarts.Count > 0;
        }

        private int CommittedCount
        {
            get { return FTransactionStarts.Count == 0 ? FCommands.Count : FTransactionStarts[0]; }
        }

        /// <summary>
        /// Drops the unused entries of a batch command; the command is unused when none is left.
        /// </summary>
        private static bool IsUsed(TGSPCommand ACommand)
        {
            TGSPBatchRecordCommand batch = ACommand as TGSPBatchRecordCommand;
            if (batch != null && !ACommand.UnUsed)
            {
                for (int i = batch.Count - 1; i >= 0; i--)
                    if (batch[i].UnUsed)
                        batch.Delete(i);
                return batch.Count > 0;
            }
            return !ACommand.UnUsed;
        }

        public bool HasCommand()
        {
            for (int i = 0; i < CommittedCount; i++)
                if (!FCommands[i].UnUsed)
                    return true;
            return false;
        }

        /// <summary>
        /// Takes the committed commands out of the center. Unused ones are dropped; one command is
        /// returned as it is, several as one group, none as null.
        /// </summary>
        public IGSPCommand FetchCommand()
        {
            int count = CommittedCount;
            List<TGSPCommand> used = new List<TGSPCommand>();
            for (int i = 0; i < count; i++)
            {
                if (IsUsed(FCommands[i]))
                    used.Add(FCommands[i]);
                else
                    FCommands[i].Dispose();
            }
            FCommands.RemoveRange(0, count);
            for (int i = 0; i < FTransactionStarts.Count; i++)
                FTransactionStarts[i] -= count;
            if (used.Count == 0)
                return null;
            if (used.Count == 1)
                return used[0];
            TGSPCommandGroup group = new TGSPCommandGroup(FModel);
            group.AddRange(used);
            return group;
        }
    }

    /// <summary>
    /// Several commands undone and redone as one step: undo runs them newest first, redo in order.
    /// </summary>
    public class TGSPCommandGroup : TGSPCommand, IGSPCommandGroup
    {
        private List<TGSPCommand> FCommands = new List<TGSPCommand>();

        public TGSPCommandGroup(TGSPModel AModel)
            : base(AModel)
        {
            CommandKind = BRITETIXCommandType.cmdCommandGroup;
        }

        public int Count
        {
            get { return FCommands.Count; }
        }

        public IGSPCommand GetCommands(int AIndex)
        {
            return FCommands[AIndex];
        }

        internal void AddRange(IEnumerable<TGSPCommand> ACommands)
        {
            FCommands.AddRange(ACommands);
        }

        public override string UndoPrompt
        {
            get
            {
                string result = base.UndoPrompt;
                if (string.IsNullOrEmpty(result) && Count > 0)
                    result = FCommands[Count - 1].UndoPrompt;
                return result;
            }
            set { base.UndoPrompt = value; }
        }

        public override string RedoPrompt
        {
            get
            {
                string result = base.RedoPrompt;
                if (string.IsNullOrEmpty(result) && Count > 0)
                    result = FCommands[0].RedoPrompt;
                return result;
            }
            set { base.RedoPrompt = value; }
        }

        internal override void DoUndo()
        {
            for (int i = FCommands.Count - 1; i >= 0; i--)
                FCommands[i].DoUndo();
        }

        internal override void DoRedo()
        {
            for (int i = 0; i < FCommands.Count; i++)
                FCommands[i].DoRedo();
        }

        protected override void OnDispose()
        {
            foreach (TGSPCommand command in FCommands)
                command.Dispose();
            FCommands.Clear();
            base.OnDispose();
        }

        /// <summary>
        /// Layout: count, then per command its length and its own saved bytes (kind first).
        /// </summary>
        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            BRITETIXHelper.WriteIntToStream(AStream, FCommands.Count);
            foreach (TGSPCommand command in FCommands)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    command.SaveToStream(stream);
                    BRITETIXHelper.WriteIntToStream(AStream, (int)stream.Length);
                    stream.WriteTo(AStream);
                }
            }
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            int count = BRITETIXHelper.ReadIntFromStream(AStream);
            for (int i = 0; i < count; i++)
            {
                byte[] buffer = new byte[BRITETIXHelper.ReadIntFromStream(AStream)];
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = AStream.Read(buffer, read, buffer.Length - read);
                    if (n <= 0)
                        throw new EndOfStreamException();
                    read += n;
                }
                TGSPCommand command = (TGSPCommand)BRITETIXCommandProvider.CreateCommand(
                    (BRITETIXCommandType)BitConverter.ToUInt16(buffer, 0), Model);
                using (MemoryStream stream = new MemoryStream(buffer, 2, buffer.Length - 2))
                    command.LoadFromStream(stream);
                FCommands.Add(command);
            }
        }
    }
}
