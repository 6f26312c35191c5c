/*
 * Listener lists for inserting, deleting and moving tables, plus a container that holds one list
 * of each kind. The lists dispatch like the record and field lists. Each DoEvent reads the undo or
 * redo state from the model reachable from its argument and skips listeners attached to ignore
 * that state while it holds. For before-events a ref flag stops the loop at the first veto. The
 * container's typed properties and its explicit interface members return the same six instances.
 */
namespace Braletor.BRITETIX.Core
{
    // 表插入前事件链表
    public class TGSPBeforeInsertTableEventList : TGSPDelegateEventList<BRITETIXBeforeInsertTableEvent>, IGSPBeforeInsertTableEventList
    {
        /// <summary>
        /// Asks listeners whether ATable may be inserted at AIndex; the first eligible listener
        /// that clears ACanInsert ends the loop, and the later ones are never asked.
        /// </summary>
        public void DoEvent(int AIndex, TGSPTable ATable, ref bool ACanInsert)
        {
            // If ATable.Model is null, InUndoRedo returns false and every listener runs, whatever
            // its ignore flag.
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ATable.Model);
            // ToArray fixes the listener set for this call, so handlers may attach or detach
            // listeners without disturbing the loop.
            foreach (TGSPEvent<BRITETIXBeforeInsertTableEvent> item in FList.ToArray())
            {
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    item.Event(AIndex, ATable, ref ACanInsert);
                    if (!ACanInsert)
                        break;
                }
            }
        }

        /// <summary>
        /// Attaches the handler of AEvent; passing AIgnoreInUndoRedo as true keeps it silent while
        /// the model undoes or redoes.
        /// </summary>
        public void Attach(IGSPBeforeInsertTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeInsertTableEvent(AEvent.OnBeforeInsertTable), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeInsertTableEvent AEvent)
        {
            Detach(new BRITETIXBeforeInsertTableEvent(AEvent.OnBeforeInsertTable));
        }

        public bool Exist(IGSPBeforeInsertTableEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeInsertTableEvent(AEvent.OnBeforeInsertTable));
        }
    }

    // 表插入后事件链表
    public class TGSPAfterInsertTableEventList : TGSPDelegateEventList<BRITETIXAfterInsertTableEvent>, IGSPAfterInsertTableEventList
    {
        /// <summary>
        /// Notifies every eligible listener after ATable was inserted; without a flag, only an
        /// exception ends the loop early.
        /// </summary>
        public void DoEvent(TGSPTable ATable)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ATable.Model);
            foreach (TGSPEvent<BRITETIXAfterInsertTableEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(ATable);
        }

        /// <summary>
        /// The handler method of AEvent becomes the stored delegate, and AIgnoreInUndoRedo decides
        /// whether DoEvent skips it during undo and redo.
        /// </summary>
        public void Attach(IGSPAfterInsertTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterInsertTableEvent(AEvent.OnAfterInsertTable), ADescription, AIgnoreInUndoRedo);
        }

        /// <summary>
        /// Finds the listener through a new delegate over the same target and method, which
        /// compares equal to the one stored by Attach.
        /// </summary>
        public void Detach(IGSPAfterInsertTableEvent AEvent)
        {
            Detach(new BRITETIXAfterInsertTableEvent(AEvent.OnAfterInsertTable));
        }

        public bool Exist(IGSPAfterInsertTableEvent AEvent)
        {
            // Null is answered with false before any delegate is built.
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterInsertTableEvent(AEvent.OnAfterInsertTable));
        }
    }

    // 表删除前事件链表
    public class TGSPBeforeDeleteTableEventList : TGSPDelegateEventList<BRITETIXBeforeDeleteTableEvent>, IGSPBeforeDeleteTableEventList
    {
        /// <summary>
        /// Vetoable deletion of ATable: a listener that sets ACanDelete to false keeps the table
        /// and stops the loop. Skipped listeners neither see nor change the flag.
        /// </summary>
        public void DoEvent(TGSPTable ATable, ref bool ACanDelete)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ATable.Model);
            foreach (TGSPEvent<BRITETIXBeforeDeleteTableEvent> item in FList.ToArray())
            {
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    item.Event(ATable, ref ACanDelete);
                    if (!ACanDelete)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeDeleteTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeDeleteTableEvent(AEvent.OnBeforeDeleteTable), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeDeleteTableEvent AEvent)
        {
            Detach(new BRITETIXBeforeDeleteTableEvent(AEvent.OnBeforeDeleteTable));
        }

        public bool Exist(IGSPBeforeDeleteTableEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeDeleteTableEvent(AEvent.OnBeforeDeleteTable));
        }
    }

    // 表删除后事件链表
    public class TGSPAfterDeleteTableEventList : TGSPDelegateEventList<BRITETIXAfterDeleteTableEvent>, IGSPAfterDeleteTableEventList
    {
        /// <summary>
        /// Runs every eligible listener after ATable was deleted; ATable.Model is read first, so
        /// ATable must not be null.
        /// </summary>
        public void DoEvent(TGSPTable ATable)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ATable.Model);
            foreach (TGSPEvent<BRITETIXAfterDeleteTableEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(ATable);
        }

        /// <summary>
        /// Wraps OnAfterDeleteTable of AEvent; a later Detach with the same AEvent finds this
        /// delegate by equality.
        /// </summary>
        public void Attach(IGSPAfterDeleteTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterDeleteTableEvent(AEvent.OnAfterDeleteTable), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterDeleteTableEvent AEvent)
        {
            Detach(new BRITETIXAfterDeleteTableEvent(AEvent.OnAfterDeleteTable));
        }

        public bool Exist(IGSPAfterDeleteTableEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterDeleteTableEvent(AEvent.OnAfterDeleteTable));
        }
    }

    // 表移动前事件链表
    public class TGSPBeforeMoveTableEventList : TGSPDelegateEventList<BRITETIXBeforeMoveTableEvent>, IGSPBeforeMoveTableEventList
    {
        /// <summary>
        /// Vetoable move of a table from AFromIndex to AToIndex within ADatabase; the undo and redo
        /// state comes from ADatabase.Model rather than from a table.
        /// </summary>
        public void DoEvent(TGSPDatabase ADatabase, int AFromIndex, int AToIndex, ref bool ACanMove)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ADatabase.Model);
            foreach (TGSPEvent<BRITETIXBeforeMoveTableEvent> item in FList.ToArray())
            {
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    item.Event(ADatabase, AFromIndex, AToIndex, ref ACanMove);
                    // Example: with listeners A and B where A clears ACanMove, B is never called
                    // and the caller receives false.
                    if (!ACanMove)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeMoveTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeMoveTableEvent(AEvent.OnBeforeMoveTable), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeMoveTableEvent AEvent)
        {
            Detach(new BRITETIXBeforeMoveTableEvent(AEvent.OnBeforeMoveTable));
        }

        public bool Exist(IGSPBeforeMoveTableEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeMoveTableEvent(AEvent.OnBeforeMoveTable));
        }
    }

    // 表移动后事件链表
    public class TGSPAfterMoveTableEventList : TGSPDelegateEventList<BRITETIXAfterMoveTableEvent>, IGSPAfterMoveTableEventList
    {
        /// <summary>
        /// Notifies every eligible listener of the move from AFromIndex to AToIndex within
        /// ADatabase; no listener can stop the others.
        /// </summary>
        public void DoEvent(TGSPDatabase ADatabase, int AFromIndex, int AToIndex)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ADatabase.Model);
            foreach (TGSPEvent<BRITETIXAfterMoveTableEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(ADatabase, AFromIndex, AToIndex);
        }

        /// <summary>
        /// ADescription is handed to the base list unchanged; this class does not read it.
        /// </summary>
        public void Attach(IGSPAfterMoveTableEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterMoveTableEvent(AEvent.OnAfterMoveTable), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterMoveTableEvent AEvent)
        {
            Detach(new BRITETIXAfterMoveTableEvent(AEvent.OnAfterMoveTable));
        }

        public bool Exist(IGSPAfterMoveTableEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterMoveTableEvent(AEvent.OnAfterMoveTable));
        }
    }

    // Table event container: one list per operation, created once; the interface members return the same lists.
    public class TGSPTableEventContainer : IGSPTableEventContainer
    {
        /// <summary>
        /// Each list is created with the container and no member here replaces it, so a reference
        /// taken once keeps receiving attachments made later.
        /// </summary>
        private TGSPBeforeInsertTableEventList FOnBeforeInsertTable = new TGSPBeforeInsertTableEventList();
        private TGSPAfterInsertTableEventList FOnAfterInsertTable = new TGSPAfterInsertTableEventList();
        private TGSPBeforeDeleteTableEventList FOnBeforeDeleteTable = new TGSPBeforeDeleteTableEventList();
        private TGSPAfterDeleteTableEventList FOnAfterDeleteTable = new TGSPAfterDeleteTableEventList();
        private TGSPBeforeMoveTableEventList FOnBeforeMoveTable = new TGSPBeforeMoveTableEventList();
        private TGSPAfterMoveTableEventList FOnAfterMoveTable = new TGSPAfterMoveTableEventList();

        /// <summary>
        /// The typed properties expose the concrete list classes, including their DoEvent methods,
        /// to code that holds the container itself.
        /// </summary>
        public TGSPBeforeInsertTableEventList BeforeInsertEventList
        {
            get { return FOnBeforeInsertTable; }
        }

        public TGSPAfterInsertTableEventList AfterInsertEventList
        {
            get { return FOnAfterInsertTable; }
        }

        public TGSPBeforeDeleteTableEventList BeforeDeleteEventList
        {
            get { return FOnBeforeDeleteTable; }
        }

        public TGSPAfterDeleteTableEventList AfterDeleteEventList
        {
            get { return FOnAfterDeleteTable; }
        }

        public TGSPBeforeMoveTableEventList BeforeMoveEventList
        {
            get { return FOnBeforeMoveTable; }
        }

        public TGSPAfterMoveTableEventList AfterMoveEventList
        {
            get { return FOnAfterMoveTable; }
        }

        /// <summary>
        /// The explicit implementations return the same field as the typed property, so a listener
        /// attached through the interface is fired by the concrete list's DoEvent.
        /// </summary>
        IGSPBeforeInsertTableEventList IGSPTableEventContainer.BeforeInsertEventList
        {
            get { return FOnBeforeInsertTable; }
        }

        IGSPAfterInsertTableEventList IGSPTableEventContainer.AfterInsertEventList
        {
            get { return FOnAfterInsertTable; }
        }

        IGSPBeforeDeleteTableEventList IGSPTableEventContainer.BeforeDeleteEventList
        {
            get { return FOnBeforeDeleteTable; }
        }

        IGSPAfterDeleteTableEventList IGSPTableEventContainer.AfterDeleteEventList
        {
            get { return FOnAfterDeleteTable; }
        }

        IGSPBeforeMoveTableEventList IGSPTableEventContainer.BeforeMoveEventList
        {
            get { return FOnBeforeMoveTable; }
        }

        IGSPAfterMoveTableEventList IGSPTableEventContainer.AfterMoveEventList
        {
            get { return FOnAfterMoveTable; }
        }
    }
}
