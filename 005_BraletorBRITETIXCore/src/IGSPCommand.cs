using System;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// The kind of an undoable command. A command log stores it as a UInt16. The model commands
    /// from cmdModelClear to cmdModelToRuntime stay together (TGSPModel checks that range).
    /// </summary>
    public enum BRITETIXCommandType
    {
        cmdNone,
        cmdModelClear,
        cmdModelToRuntime,
        cmdAddDatabase,
        cmdRemoveDatabase,
        cmdMoveDatabase,
        cmdAddTable,
        cmdRemoveTable,
        cmdMoveTable,
        cmdUpdateField,
        cmdInsertRecord,
        cmdDeleteRecord,
        cmdMoveRecord,
        cmdTableSort,
        cmdCommandGroup
    }

    /// <summary>
    /// An undoable change of a model.
    /// </summary>
    public interface IGSPCommand : IDisposable
    {
        BRITETIXCommandType CommandKind { get; }
        string UndoPrompt { get; }
        string RedoPrompt { get; }
        void Undo();
        void Redo();
        void LoadFromStream(Stream AStream);
        void SaveToStream(Stream AStream);
    }

    /// <summary>
    /// Commands gathered as one step (CommandKind cmdCommandGroup).
    /// </summary>
    public interface IGSPCommandGroup : IGSPCommand
    {
        int Count { get; }
        IGSPCommand GetCommands(int AIndex);
    }

    /// <summary>
    /// Creates the commands of one kind, registered with BRITETIXCommandProvider.
    /// </summary>
    public interface IGSPCommandBuilder
    {
        BRITETIXCommandType CommandKind { get; }
        IGSPCommand CreateCommand(IGSPModel AModel);
    }

    /// <summary>
    /// Called for each logged command; AForward is false when the command is visited backwards.
    /// </summary>
    public delegate void BRITETIXCommandVisitor(IGSPModel AModel, IGSPCommand ACommand, bool AForward);

    public delegate void ExecuteCommandEventHandler(object sender, ExecuteCommandEventArgs e);

    /// <summary>
    /// A log of the commands of a model that can undo and redo them.
    /// </summary>
    public interface IGSPCommandLog : IDisposable
    {
        bool CanUndo { get; }
        bool CanRedo { get; }
        void LogCommand(IGSPCommand cmd);
        BRITETIXCommandType Undo();
        BRITETIXCommandType Redo();
        string[] GetUndoPrompts(int steps);
        string[] GetRedoPrompts(int steps);
        void VisitCommand(BRITETIXCommandVisitor visitor);
    }

    /// <summary>
    /// A set of changes taken from a command log or a stream and applied to another model.
    /// </summary>
    public interface IGSPApplyUpdateCommands
    {
        int Count { get; }
        void Clear();
        void LoadFromCommandLog(IGSPCommandLog ACommandLog);
        void LoadFromStream(Stream AStream);
        void SaveToStream(Stream AStream);
        void Execute(IGSPModel AModel);
    }

    /// <summary>
    /// Objects handed over to be disposed later, outside a finalizer.
    /// </summary>
    public interface IDisposeQueue
    {
        void Queue(IDisposable AObject);
    }
}
