/*
 * Holds the database event lists and dispatches the after-move event to its handlers.
 * TGSPDatabaseEventContainer keeps one list for each of insert, delete and move, both before and
 * after. Its typed and interface properties hand out the same instances, so a handler attached
 * through either one is seen through both.
 */
namespace Braletor.BRITETIX.Core
{
    // 数据库移动后事件链表
    public class TGSPAfterMoveDatabaseEventList : TGSPDelegateEventList<BRITETIXAfterMoveDatabaseEvent>, IGSPAfterMoveDatabaseEventList
    {
        public void DoEvent(TGSPModel AModel, int AFromIndex, int AToIndex)
        {
            // The undo/redo state is read once before dispatch, so every handler in this call gets
            // the same decision.
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(AModel);
            // Handlers run over a snapshot copy, so a handler that attaches or detaches during
            // dispatch does not break the loop, and its change applies from the next call. A
            // handler marked IgnoreUndoRedo is skipped while the model is in undo or redo.
            foreach (TGSPEvent<BRITETIXAfterMoveDatabaseEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(AModel, AFromIndex, AToIndex);
        }

        public void Attach(IGSPAfterMoveDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // The interface's OnAfterMoveDatabase method is wrapped in a new delegate. Delegates
            // to the same method on the same object compare equal, so the wrappers built in Detach
            // and Exist match the one built here.
            Attach(new BRITETIXAfterMoveDatabaseEvent(AEvent.OnAfterMoveDatabase), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterMoveDatabaseEvent AEvent)
        {
            Detach(new BRITETIXAfterMoveDatabaseEvent(AEvent.OnAfterMoveDatabase));
        }

        public bool Exist(IGSPAfterMoveDatabaseEvent AEvent)
        {
            // A null handler is reported as absent instead of being wrapped.
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterMoveDatabaseEvent(AEvent.OnAfterMoveDatabase));
        }
    }

    // Database event container: one list per operation, created once; the interface members return the same lists.
    public class TGSPDatabaseEventContainer : IGSPDatabaseEventContainer
    {
        /// <summary>
        /// Each list is created together with the container and is never replaced, so references
        /// handed out earlier stay valid.
        /// </summary>
        private TGSPBeforeInsertDatabaseEventList FOnBeforeInsertDatabase = new TGSPBeforeInsertDatabaseEventList();
        private TGSPAfterInsertDatabaseEventList FOnAfterInsertDatabase = new TGSPAfterInsertDatabaseEventList();
        private TGSPBeforeDeleteDatabaseEventList FOnBeforeDeleteDatabase = new TGSPBeforeDeleteDatabaseEventList();
        private TGSPAfterDeleteDatabaseEventList FOnAfterDeleteDatabase = new TGSPAfterDeleteDatabaseEventList();
        private TGSPBeforeMoveDatabaseEventList FOnBeforeMoveDatabase = new TGSPBeforeMoveDatabaseEventList();
        private TGSPAfterMoveDatabaseEventList FOnAfterMoveDatabase = new TGSPAfterMoveDatabaseEventList();

        public TGSPBeforeInsertDatabaseEventList BeforeInsertEventList
        {
            get { return FOnBeforeInsertDatabase; }
        }

        public TGSPAfterInsertDatabaseEventList AfterInsertEventList
        {
            get { return FOnAfterInsertDatabase; }
        }

        public TGSPBeforeDeleteDatabaseEventList BeforeDeleteEventList
        {
            get { return FOnBeforeDeleteDatabase; }
        }

        public TGSPAfterDeleteDatabaseEventList AfterDeleteEventList
        {
            get { return FOnAfterDeleteDatabase; }
        }

        public TGSPBeforeMoveDatabaseEventList BeforeMoveEventList
        {
            get { return FOnBeforeMoveDatabase; }
        }

        public TGSPAfterMoveDatabaseEventList AfterMoveEventList
        {
            get { return FOnAfterMoveDatabase; }
        }

        IGSPBeforeInsertDatabaseEventList IGSPDatabaseEventContainer.BeforeInsertEventList
        {
            get { return FOnBeforeInsertDatabase; }
        }

        IGSPAfterInsertDatabaseEventList IGSPDatabaseEventContainer.AfterInsertEventList
        {
            get { return FOnAfterInsertDatabase; }
        }

        IGSPBeforeDeleteDatabaseEventList IGSPDatabaseEventContainer.BeforeDeleteEventList
        {
            get { return FOnBeforeDeleteDatabase; }
        }

        IGSPAfterDeleteDatabaseEventList IGSPDatabaseEventContainer.AfterDeleteEventList
        {
            get { return FOnAfterDeleteDatabase; }
        }

        IGSPBeforeMoveDatabaseEventList IGSPDatabaseEventContainer.BeforeMoveEventList
        {
            get { return FOnBeforeMoveDatabase; }
        }

        IGSPAfterMoveDatabaseEventList IGSPDatabaseEventContainer.AfterMoveEventList
        {
            get { return FOnAfterMoveDatabase; }
        }
    }
}
