/*
 * Declares the event surface of a model. The delegates come mostly in Before/After pairs for
 * sub-models, apply-update, mode changes, field updates, and the insert, delete and move of
 * databases, tables and records. Each Before form passes its decision back through a ref
 * parameter; each After form drops that parameter. For each pair there is an interface with one On
 * method of the same signature, and an event list. The list is generic over the delegate through
 * IGSPDelegateEventList and adds Attach, Detach and Exist overloads that take the interface object
 * instead.
 */
namespace Braletor.BRITETIX.Core
{
    #region BRITETIX event delegates
    /// <summary>
    /// The ref ACanCreate is the handler's answer: the raiser reads it back after the call, and the
    /// After form gets the created sub-model alongside its info.
    /// </summary>
    public delegate void BRITETIXBeforeGetSubModelEvent(IGSPModel AModel, IGSPSubModelInfo ASubModelInfo, ref bool ACanCreate);
    public delegate void BRITETIXAfterGetSubModelEvent(IGSPModel AModel, IGSPModel ASubModel, IGSPSubModelInfo ASubModelInfo);
    /// <summary>
    /// Receives the whole IGSPApplyUpdateCommands set, so a handler can inspect Count or the
    /// commands before replying through the ref ACanApplyUpdate.
    /// </summary>
    public delegate void BRITETIXBeforeApplyUpdateEvent(IGSPModel AModel, IGSPApplyUpdateCommands ACommands, ref bool ACanApplyUpdate);
    public delegate void BRITETIXAfterApplyUpdateEvent(IGSPModel AModel, IGSPApplyUpdateCommands ACommands);
    /// <summary>
    /// The Before form gets the target index and the database; the After form gets only the
    /// database, so a handler that needs the position reads IGSPDatabase.Index.
    /// </summary>
    public delegate void BRITETIXBeforeInsertDatabaseEvent(int AIndex, IGSPDatabase ADatabase, ref bool ACanInsert);
    public delegate void BRITETIXAfterInsertDatabaseEvent(IGSPDatabase ADatabase);
    public delegate void BRITETIXBeforeDeleteDatabaseEvent(IGSPDatabase ADatabase, ref bool ACanDelete);
    public delegate void BRITETIXAfterDeleteDatabaseEvent(IGSPDatabase ADatabase);
    /// <summary>
    /// Move events carry the owner and both indices rather than the moved object, since the move is
    /// one of position within the owner's list.
    /// </summary>
    public delegate void BRITETIXBeforeMoveDatabaseEvent(IGSPModel AModel, int AFromIndex, int AToIndex, ref bool ACanMove);
    public delegate void BRITETIXAfterMoveDatabaseEvent(IGSPModel AModel, int AFromIndex, int AToIndex);
    /// <summary>
    /// Table events follow the database pattern one level down: the owning IGSPDatabase takes the
    /// model's place in the move events.
    /// </summary>
    public delegate void BRITETIXBeforeInsertTableEvent(int AIndex, IGSPTable ATable, ref bool ACanInsert);
    public delegate void BRITETIXAfterInsertTableEvent(IGSPTable ATable);
    public delegate void BRITETIXBeforeDeleteTableEvent(IGSPTable ATable, ref bool ACanDelete);
    public delegate void BRITETIXAfterDeleteTableEvent(IGSPTable ATable);
    public delegate void BRITETIXBeforeMoveTableEvent(IGSPDatabase ADatabase, int AFromIndex, int AToIndex, ref bool ACanMove);
    public delegate void BRITETIXAfterMoveTableEvent(IGSPDatabase ADatabase, int AFromIndex, int AToIndex);
    /// <summary>
    /// Record events repeat the pattern once more, with the owning IGSPTable passed to the move
    /// events.
    /// </summary>
    public delegate void BRITETIXBeforeInsertRecordEvent(int AIndex, IGSPRecord ARecord, ref bool ACanInsert);
    public delegate void BRITETIXAfterInsertRecordEvent(IGSPRecord ARecord);
    public delegate void BRITETIXBeforeDeleteRecordEvent(IGSPRecord ARecord, ref bool ACanDelete);
    public delegate void BRITETIXAfterDeleteRecordEvent(IGSPRecord ARecord);
    public delegate void BRITETIXBeforeMoveRecordEvent(IGSPTable ATable, int AFromIndex, int AToIndex, ref bool ACanMove);
    public delegate void BRITETIXAfterMoveRecordEvent(IGSPTable ATable, int AFromIndex, int AToIndex);
    /// <summary>
    /// ANewValue is by ref, so a handler can replace the value being written as well as refuse it
    /// through ACanChange; AIsExprUpdate reaches both forms, while the After form carries no value.
    /// </summary>
    public delegate void BRITETIXBeforeUpdateFieldEvent(IGSPField AField, ref object ANewValue, bool AIsExprUpdate, ref bool ACanChange);
    public delegate void BRITETIXAfterUpdateFieldEvent(IGSPField AField, bool AIsExprUpdate);
    /// <summary>
    /// Both query delegates return an int through a ref parameter; they have no Before/After pair.
    /// </summary>
    public delegate void BRITETIXQueryIDValueEvent(IGSPRecord ARecord, ref int AIDValue);
    public delegate void BRITETIXQueryDecimalEvent(IGSPField AField, ref int ADecimal);
    /// <summary>
    /// Called with one record at a time; the handler's answer comes back through the ref Accept.
    /// </summary>
    public delegate void BRITETIXFilterRecordEvent(IGSPRecord ARecord, ref bool Accept);
    public delegate void BRITETIXEvaluatorRefreshValueEvent(IGSPExprEvaluator AEvaluator);
    /// <summary>
    /// The only delegate here with a non-void result: it returns a TGSPCompareResult for the two
    /// records instead of using a ref parameter.
    /// </summary>
    public delegate TGSPCompareResult BRITETIXRecordCompareEvent(IGSPRecord ARecord1, IGSPRecord ARecord2);
    /// <summary>
    /// The Before form gets the mode about to be set and the After form gets the mode that was
    /// left, so between them a handler sees both ends of the change.
    /// </summary>
    public delegate void BRITETIXBeforeModeChangeEvent(IGSPModel AModel, TGSPMode ANewMode, ref bool ACanChange);
    public delegate void BRITETIXAfterModeChangeEvent(IGSPModel AModel, TGSPMode AOldMode);
    #endregion

    #region Event interfaces
    /// <summary>
    /// Each interface in this region has one On method whose parameters match the delegate of the
    /// same name, ref modifiers included, so an object can subscribe with one method.
    /// </summary>
    public interface IGSPBeforeGetSubModelEvent
    {
        void OnBeforeGetSubModel(IGSPModel AModel, IGSPSubModelInfo ASubModelInfo, ref bool ACanCreate);
    }

    public interface IGSPAfterGetSubModelEvent
    {
        void OnAfterGetSubModel(IGSPModel AModel, IGSPModel ASubModel, IGSPSubModelInfo ASubModelInfo);
    }

    public interface IGSPBeforeApplyUpdateEvent
    {
        /// <summary>
        /// The ref ACanApplyUpdate keeps the same by-reference answer as
        /// BRITETIXBeforeApplyUpdateEvent.
        /// </summary>
        void OnBeforeApplyUpdate(IGSPModel AModel, IGSPApplyUpdateCommands ACommands, ref bool ACanApplyUpdate);
    }

    public interface IGSPAfterApplyUpdateEvent
    {
        void OnAfterApplyUpdate(IGSPModel AModel, IGSPApplyUpdateCommands ACommands);
    }

    public interface IGSPBeforeInsertDatabaseEvent
    {
        void OnBeforeInsertDatabase(int AIndex, IGSPDatabase ADatabase, ref bool ACanInsert);
    }

    public interface IGSPAfterInsertDatabaseEvent
    {
        void OnAfterInsertDatabase(IGSPDatabase ADatabase);
    }

    public interface IGSPBeforeDeleteDatabaseEvent
    {
        void OnBeforeDeleteDatabase(IGSPDatabase ADatabase, ref bool ACanDelete);
    }

    public interface IGSPAfterDeleteDatabaseEvent
    {
        void OnAfterDeleteDatabase(IGSPDatabase ADatabase);
    }

    /// <summary>
    /// Same owner and index parameters as BRITETIXBeforeMoveDatabaseEvent; only the object form of
    /// the subscription differs.
    /// </summary>
    public interface IGSPBeforeMoveDatabaseEvent
    {
        void OnBeforeMoveDatabase(IGSPModel AModel, int AFromIndex, int AToIndex, ref bool ACanMove);
    }

    public interface IGSPAfterMoveDatabaseEvent
    {
        void OnAfterMoveDatabase(IGSPModel AModel, int AFromIndex, int AToIndex);
    }

    public interface IGSPBeforeInsertTableEvent
    {
        void OnBeforeInsertTable(int AIndex, IGSPTable ATable, ref bool ACanInsert);
    }

    public interface IGSPAfterInsertTableEvent
    {
        void OnAfterInsertTable(IGSPTable ATable);
    }

    public interface IGSPBeforeDeleteTableEvent
    {
        void OnBeforeDeleteTable(IGSPTable ATable, ref bool ACanDelete);
    }

    public interface IGSPAfterDeleteTableEvent
    {
        void OnAfterDeleteTable(IGSPTable ATable);
    }

    public interface IGSPBeforeMoveTableEvent
    {
        void OnBeforeMoveTable(IGSPDatabase ADatabase, int AFromIndex, int AToIndex, ref bool ACanMove);
    }

    public interface IGSPAfterMoveTableEvent
    {
        void OnAfterMoveTable(IGSPDatabase ADatabase, int AFromIndex, int AToIndex);
    }

    /// <summary>
    /// AIndex is the position the record is inserted at, mirroring the database and table insert
    /// interfaces.
    /// </summary>
    public interface IGSPBeforeInsertRecordEvent
    {
        void OnBeforeInsertRecord(int AIndex, IGSPRecord ARecord, ref bool ACanInsert);
    }

    public interface IGSPAfterInsertRecordEvent
    {
        void OnAfterInsertRecord(IGSPRecord ARecord);
    }

    public interface IGSPBeforeDeleteRecordEvent
    {
        void OnBeforeDeleteRecord(IGSPRecord ARecord, ref bool ACanDelete);
    }

    public interface IGSPAfterDeleteRecordEvent
    {
        void OnAfterDeleteRecord(IGSPRecord ARecord);
    }

    public interface IGSPBeforeMoveRecordEvent
    {
        void OnBeforeMoveRecord(IGSPTable ATable, int AFromIndex, int AToIndex, ref bool ACanMove);
    }

    public interface IGSPAfterMoveRecordEvent
    {
        void OnAfterMoveRecord(IGSPTable ATable, int AFromIndex, int AToIndex);
    }

    /// <summary>
    /// An implementation may assign ANewValue and ACanChange independently, so it can rewrite a
    /// value without refusing the update.
    /// </summary>
    public interface IGSPBeforeUpdateFieldEvent
    {
        void OnBeforeUpdateField(IGSPField AField, ref object ANewValue, bool AIsExprUpdate, ref bool ACanChange);
    }

    public interface IGSPAfterUpdateFieldEvent
    {
        void OnAfterUpdateField(IGSPField AField, bool AIsExprUpdate);
    }

    public interface IGSPBeforeModeChangeEvent
    {
        /// <summary>
        /// ANewMode is the incoming mode; the matching After method receives the outgoing one.
        /// </summary>
        void OnBeforeModeChange(IGSPModel AModel, TGSPMode ANewMode, ref bool ACanChange);
    }

    public interface IGSPAfterModeChangeEvent
    {
        void OnAfterModeChange(IGSPModel AModel, TGSPMode AOldMode);
    }

    #endregion

    #region Event lists
    /// <summary>
    /// Each list inherits the delegate-based members of IGSPDelegateEventList for its own delegate
    /// type and adds overloads that take the matching interface object.
    /// </summary>
    public interface IGSPBeforeGetSubModelEventList : IGSPDelegateEventList<BRITETIXBeforeGetSubModelEvent>
    {
        /// <summary>
        /// ADescription defaults to an empty string and AIgnoreInUndoRedo to false, so a plain
        /// Attach(handler) call gives both their defaults.
        /// </summary>
        void Attach(IGSPBeforeGetSubModelEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        /// <summary>
        /// Detach takes the interface object that was attached, not a delegate.
        /// </summary>
        void Detach(IGSPBeforeGetSubModelEvent AEvent);

        /// <summary>
        /// Exist asks about the same interface object that Attach and Detach take.
        /// </summary>
        bool Exist(IGSPBeforeGetSubModelEvent AEvent);
    }

    public interface IGSPAfterGetSubModelEventList : IGSPDelegateEventList<BRITETIXAfterGetSubModelEvent>
    {
        void Attach(IGSPAfterGetSubModelEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterGetSubModelEvent AEvent);

        bool Exist(IGSPAfterGetSubModelEvent AEvent);
    }

    public interface IGSPBeforeApplyUpdateEventList : IGSPDelegateEventList<BRITETIXBeforeApplyUpdateEvent>
    {
        void Attach(IGSPBeforeApplyUpdateEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeApplyUpdateEvent AEvent);

        bool Exist(IGSPBeforeApplyUpdateEvent AEvent);
    }

    public interface IGSPAfterApplyUpdateEventList : IGSPDelegateEventList<BRITETIXAfterApplyUpdateEvent>
    {
        void Attach(IGSPAfterApplyUpdateEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterApplyUpdateEvent AEvent);

        bool Exist(IGSPAfterApplyUpdateEvent AEvent);
    }

    public interface IGSPBeforeInsertDatabaseEventList : IGSPDelegateEventList<BRITETIXBeforeInsertDatabaseEvent>
    {
        void Attach(IGSPBeforeInsertDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeInsertDatabaseEvent AEvent);

        bool Exist(IGSPBeforeInsertDatabaseEvent AEvent);
    }

    public interface IGSPAfterInsertDatabaseEventList : IGSPDelegateEventList<BRITETIXAfterInsertDatabaseEvent>
    {
        void Attach(IGSPAfterInsertDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterInsertDatabaseEvent AEvent);

        bool Exist(IGSPAfterInsertDatabaseEvent AEvent);
    }

    public interface IGSPBeforeDeleteDatabaseEventList : IGSPDelegateEventList<BRITETIXBeforeDeleteDatabaseEvent>
    {
        void Attach(IGSPBeforeDeleteDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeDeleteDatabaseEvent AEvent);

        bool Exist(IGSPBeforeDeleteDatabaseEvent AEvent);
    }

    public interface IGSPAfterDeleteDatabaseEventList : IGSPDelegateEventList<BRITETIXAfterDeleteDatabaseEvent>
    {
        void Attach(IGSPAfterDeleteDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterDeleteDatabaseEvent AEvent);

        bool Exist(IGSPAfterDeleteDatabaseEvent AEvent);
    }

    /// <summary>
    /// Move lists take the interface object whose method receives the model and both indices.
    /// </summary>
    public interface IGSPBeforeMoveDatabaseEventList : IGSPDelegateEventList<BRITETIXBeforeMoveDatabaseEvent>
    {
        void Attach(IGSPBeforeMoveDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeMoveDatabaseEvent AEvent);

        bool Exist(IGSPBeforeMoveDatabaseEvent AEvent);
    }

    public interface IGSPAfterMoveDatabaseEventList : IGSPDelegateEventList<BRITETIXAfterMoveDatabaseEvent>
    {
        void Attach(IGSPAfterMoveDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterMoveDatabaseEvent AEvent);

        bool Exist(IGSPAfterMoveDatabaseEvent AEvent);
    }

    public interface IGSPBeforeInsertTableEventList : IGSPDelegateEventList<BRITETIXBeforeInsertTableEvent>
    {
        void Attach(IGSPBeforeInsertTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeInsertTableEvent AEvent);

        bool Exist(IGSPBeforeInsertTableEvent AEvent);
    }

    public interface IGSPAfterInsertTableEventList : IGSPDelegateEventList<BRITETIXAfterInsertTableEvent>
    {
        void Attach(IGSPAfterInsertTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterInsertTableEvent AEvent);

        bool Exist(IGSPAfterInsertTableEvent AEvent);
    }

    public interface IGSPBeforeDeleteTableEventList : IGSPDelegateEventList<BRITETIXBeforeDeleteTableEvent>
    {
        void Attach(IGSPBeforeDeleteTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeDeleteTableEvent AEvent);

        bool Exist(IGSPBeforeDeleteTableEvent AEvent);
    }

    public interface IGSPAfterDeleteTableEventList : IGSPDelegateEventList<BRITETIXAfterDeleteTableEvent>
    {
        void Attach(IGSPAfterDeleteTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterDeleteTableEvent AEvent);

        bool Exist(IGSPAfterDeleteTableEvent AEvent);
    }

    public interface IGSPBeforeMoveTableEventList : IGSPDelegateEventList<BRITETIXBeforeMoveTableEvent>
    {
        void Attach(IGSPBeforeMoveTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeMoveTableEvent AEvent);

        bool Exist(IGSPBeforeMoveTableEvent AEvent);
    }

    public interface IGSPAfterMoveTableEventList : IGSPDelegateEventList<BRITETIXAfterMoveTableEvent>
    {
        void Attach(IGSPAfterMoveTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterMoveTableEvent AEvent);

        bool Exist(IGSPAfterMoveTableEvent AEvent);
    }

    /// <summary>
    /// Record insert lists work like the database and table ones, with the record's interface
    /// object.
    /// </summary>
    public interface IGSPBeforeInsertRecordEventList : IGSPDelegateEventList<BRITETIXBeforeInsertRecordEvent>
    {
        void Attach(IGSPBeforeInsertRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeInsertRecordEvent AEvent);

        bool Exist(IGSPBeforeInsertRecordEvent AEvent);
    }

    public interface IGSPAfterInsertRecordEventList : IGSPDelegateEventList<BRITETIXAfterInsertRecordEvent>
    {
        void Attach(IGSPAfterInsertRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterInsertRecordEvent AEvent);

        bool Exist(IGSPAfterInsertRecordEvent AEvent);
    }

    public interface IGSPBeforeDeleteRecordEventList : IGSPDelegateEventList<BRITETIXBeforeDeleteRecordEvent>
    {
        void Attach(IGSPBeforeDeleteRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeDeleteRecordEvent AEvent);

        bool Exist(IGSPBeforeDeleteRecordEvent AEvent);
    }

    public interface IGSPAfterDeleteRecordEventList : IGSPDelegateEventList<BRITETIXAfterDeleteRecordEvent>
    {
        void Attach(IGSPAfterDeleteRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterDeleteRecordEvent AEvent);

        bool Exist(IGSPAfterDeleteRecordEvent AEvent);
    }

    public interface IGSPBeforeMoveRecordEventList : IGSPDelegateEventList<BRITETIXBeforeMoveRecordEvent>
    {
        void Attach(IGSPBeforeMoveRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeMoveRecordEvent AEvent);

        bool Exist(IGSPBeforeMoveRecordEvent AEvent);
    }

    public interface IGSPAfterMoveRecordEventList : IGSPDelegateEventList<BRITETIXAfterMoveRecordEvent>
    {
        void Attach(IGSPAfterMoveRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterMoveRecordEvent AEvent);

        bool Exist(IGSPAfterMoveRecordEvent AEvent);
    }

    /// <summary>
    /// Handlers attached here receive ANewValue by ref, so their order in the list can matter if
    /// more than one rewrites the value.
    /// </summary>
    public interface IGSPBeforeUpdateFieldEventList : IGSPDelegateEventList<BRITETIXBeforeUpdateFieldEvent>
    {
        void Attach(IGSPBeforeUpdateFieldEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeUpdateFieldEvent AEvent);

        bool Exist(IGSPBeforeUpdateFieldEvent AEvent);
    }

    public interface IGSPAfterUpdateFieldEventList : IGSPDelegateEventList<BRITETIXAfterUpdateFieldEvent>
    {
        void Attach(IGSPAfterUpdateFieldEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterUpdateFieldEvent AEvent);

        bool Exist(IGSPAfterUpdateFieldEvent AEvent);
    }

    /// <summary>
    /// The filter list follows the same Attach, Detach and Exist shape as the Before/After lists,
    /// though its delegate has no pair.
    /// </summary>
    public interface IGSPFilterRecordEventList : IGSPDelegateEventList<BRITETIXFilterRecordEvent>
    {
        void Attach(IGSPFilterRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPFilterRecordEvent AEvent);

        bool Exist(IGSPFilterRecordEvent AEvent);
    }

    /// <summary>
    /// The mode change lists close the set with the same shape; the Before list's handlers can
    /// answer through the ref ACanChange.
    /// </summary>
    public interface IGSPBeforeModeChangeEventList : IGSPDelegateEventList<BRITETIXBeforeModeChangeEvent>
    {
        void Attach(IGSPBeforeModeChangeEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPBeforeModeChangeEvent AEvent);

        bool Exist(IGSPBeforeModeChangeEvent AEvent);
    }

    public interface IGSPAfterModeChangeEventList : IGSPDelegateEventList<BRITETIXAfterModeChangeEvent>
    {
        /// <summary>
        /// As in every list here, Attach takes an optional description and an undo/redo flag, both
        /// defaulted.
        /// </summary>
        void Attach(IGSPAfterModeChangeEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false);

        void Detach(IGSPAfterModeChangeEvent AEvent);

        bool Exist(IGSPAfterModeChangeEvent AEvent);
    }

    #endregion
}
