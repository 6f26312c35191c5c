using System;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Base of every undoable command. A command is built while a change is made, handed to the
    /// command center, and later undone or redone against its model (from a rollback or from a
    /// command log). While it runs, the model's DoCommandMode tells the engine that the change is an
    /// undo or redo, so nothing new is recorded.
    /// </summary>
    public abstract class TGSPCommand : IGSPCommand, IDisposable
    {
        private TGSPModel FModel;
        private string FUndoPrompt = string.Empty;
        private string FRedoPrompt = string.Empty;
        private bool FDisposed;

        public TGSPCommand(TGSPModel AModel)
        {
            FModel = AModel;
            CommandKind = BRITETIXCommandType.cmdNone;
        }

        public TGSPModel Model
        {
            get { return FModel; }
        }

        public BRITETIXCommandType CommandKind { get; set; }

        /// <summary>
        /// A command of a table or database that does not log commands is still kept for a
        /// rollback, but it is never handed to a command log.
        /// </summary>
        public bool UnUsed { get; set; }

        public virtual string UndoPrompt
        {
            get { return FUndoPrompt; }
            set { FUndoPrompt = value; }
        }

        public virtual string RedoPrompt
        {
            get { return FRedoPrompt; }
            set { FRedoPrompt = value; }
        }

        internal virtual void DoUndo()
        {
        }

        internal virtual void DoRedo()
        {
        }

        protected virtual void OnDispose()
        {
        }

        public void Dispose()
        {
            if (FDisposed)
                return;
            FDisposed = true;
            OnDispose();
        }

        /// <summary>
        /// The command kind (two bytes) is read by whoever creates the command, so loading starts
        /// right after it.
        /// </summary>
        public virtual void LoadFromStream(Stream AStream)
        {
        }

        /// <summary>
        /// Writes the command kind as the first two bytes; a command log takes it as the packet ID.
        /// </summary>
        public virtual void SaveToStream(Stream AStream)
        {
            byte[] kind = BitConverter.GetBytes((ushort)CommandKind);
            AStream.Write(kind, 0, kind.Length);
        }

        public void Undo()
        {
            DoExecute(TGSPDoCommandMode.dcmUndo);
        }

        public void Redo()
        {
            DoExecute(TGSPDoCommandMode.dcmRedo);
        }

        private void DoExecute(TGSPDoCommandMode AMode)
        {
            TGSPCommandCenter center = FModel.Context.CommandCenter;
            TGSPDoCommandMode oldMode = center.DoCommandMode;
            center.DoCommandMode = AMode;
            try
            {
                if (AMode == TGSPDoCommandMode.dcmUndo)
                    DoUndo();
                else
                    DoRedo();
            }
            finally
            {
                center.DoCommandMode = oldMode;
            }
        }
    }
}
