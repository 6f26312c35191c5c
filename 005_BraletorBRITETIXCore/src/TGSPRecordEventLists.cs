/*
 * Listener lists for record insert, delete and move and for field updates, each wrapping a
 * listener interface's handler method in a typed delegate and calling listeners in list order.
 * Every DoEvent first asks TGSPEventListHelper whether the model reached from its record, field or
 * table is undoing or redoing. It then calls each listener unless that listener was attached to be
 * ignored in that state. Before-lists pass a ref flag along the chain and stop at the first
 * listener that clears it, while after-lists call every eligible listener.
 */
namespace Braletor.BRITETIX.Core
{
    // Tells whether the model runs an undo or redo; listeners attached with AIgnoreInUndoRedo are
    // skipped then. A table outside any model is never in undo or redo.
    internal static class TGSPEventListHelper
    {
        public static bool InUndoRedo(TGSPModel AModel)
        {
            // Only dcmNone counts as outside undo and redo; every other command mode silences
            // listeners attached with AIgnoreInUndoRedo.
            return AModel != null && AModel.DoCommandMode != TGSPDoCommandMode.dcmNone;
        }
    }

    // 记录插入前事件链表
    public class TGSPBeforeInsertRecordEventList : TGSPDelegateEventList<BRITETIXBeforeInsertRecordEvent>, IGSPBeforeInsertRecordEventList
    {
        /// <summary>
        /// Asks each eligible listener whether ARecord may be inserted at AIndex, and ACanInsert
        /// comes back false as soon as one vetoes. Example: with listeners L1, L2 and L3 where L2
        /// sets the flag to false, L1 and L2 run and L3 is never asked. If the caller passes the
        /// flag already false, the first eligible listener still runs, and the loop then stops
        /// unless that listener sets the flag back to true.
        /// </summary>
        public void DoEvent(int AIndex, TGSPRecord ARecord, ref bool ACanInsert)
        {
            // A record with no table, or a table outside a model, gives a null model, so the
            // ignore flag has no effect and every listener runs.
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ARecord.Table == null ? null : ARecord.Table.Model);
            // Loops over the array from ToArray rather than the live list, so a handler that
            // attaches or detaches a listener does not change the listeners of this round.
            foreach (TGSPEvent<BRITETIXBeforeInsertRecordEvent> item in FList.ToArray())
            {
                // A listener is skipped only when it asked to ignore undo and redo and the model
                // is in one; the veto check below applies only to listeners that actually ran.
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    item.Event(AIndex, ARecord, ref ACanInsert);
                    if (!ACanInsert)
                        break;
                }
            }
        }

        /// <summary>
        /// Wraps the interface's handler method in the typed delegate the base list stores;
        /// ADescription and AIgnoreInUndoRedo go to the base Attach unchanged.
        /// </summary>
        public void Attach(IGSPBeforeInsertRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeInsertRecordEvent(AEvent.OnBeforeInsertRecord), ADescription, AIgnoreInUndoRedo);
        }

        /// <summary>
        /// The new delegate has the same target and method as the one built by Attach, and .NET
        /// delegate equality treats two such delegates as equal.
        /// </summary>
        public void Detach(IGSPBeforeInsertRecordEvent AEvent)
        {
            Detach(new BRITETIXBeforeInsertRecordEvent(AEvent.OnBeforeInsertRecord));
        }

        public bool Exist(IGSPBeforeInsertRecordEvent AEvent)
        {
            // A null listener is reported as absent instead of being dereferenced when the
            // delegate is built.
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeInsertRecordEvent(AEvent.OnBeforeInsertRecord));
        }
    }

    // 记录插入后事件链表
    public class TGSPAfterInsertRecordEventList : TGSPDelegateEventList<BRITETIXAfterInsertRecordEvent>, IGSPAfterInsertRecordEventList
    {
        /// <summary>
        /// Notifies every eligible listener after ARecord was inserted. There is no flag, so no
        /// listener can stop the ones after it, but an exception from one leaves the rest uncalled.
        /// </summary>
        public void DoEvent(TGSPRecord ARecord)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ARecord.Table == null ? null : ARecord.Table.Model);
            foreach (TGSPEvent<BRITETIXAfterInsertRecordEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(ARecord);
        }

        public void Attach(IGSPAfterInsertRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterInsertRecordEvent(AEvent.OnAfterInsertRecord), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterInsertRecordEvent AEvent)
        {
            Detach(new BRITETIXAfterInsertRecordEvent(AEvent.OnAfterInsertRecord));
        }

        public bool Exist(IGSPAfterInsertRecordEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterInsertRecordEvent(AEvent.OnAfterInsertRecord));
        }
    }

    // 记录删除前事件链表
    public class TGSPBeforeDeleteRecordEventList : TGSPDelegateEventList<BRITETIXBeforeDeleteRecordEvent>, IGSPBeforeDeleteRecordEventList
    {
        /// <summary>
        /// Same veto chain as the insert list: the first eligible listener that clears ACanDelete
        /// keeps ARecord and stops the loop.
        /// </summary>
        public void DoEvent(TGSPRecord ARecord, ref bool ACanDelete)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ARecord.Table == null ? null : ARecord.Table.Model);
            foreach (TGSPEvent<BRITETIXBeforeDeleteRecordEvent> item in FList.ToArray())
            {
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    item.Event(ARecord, ref ACanDelete);
                    if (!ACanDelete)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeDeleteRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeDeleteRecordEvent(AEvent.OnBeforeDeleteRecord), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeDeleteRecordEvent AEvent)
        {
            Detach(new BRITETIXBeforeDeleteRecordEvent(AEvent.OnBeforeDeleteRecord));
        }

        public bool Exist(IGSPBeforeDeleteRecordEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeDeleteRecordEvent(AEvent.OnBeforeDeleteRecord));
        }
    }

    // 记录删除后事件链表
    public class TGSPAfterDeleteRecordEventList : TGSPDelegateEventList<BRITETIXAfterDeleteRecordEvent>, IGSPAfterDeleteRecordEventList
    {
        /// <summary>
        /// The undo and redo state is read through ARecord.Table, so a record whose Table is null
        /// is treated as outside any model and every listener runs.
        /// </summary>
        public void DoEvent(TGSPRecord ARecord)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ARecord.Table == null ? null : ARecord.Table.Model);
            foreach (TGSPEvent<BRITETIXAfterDeleteRecordEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(ARecord);
        }

        public void Attach(IGSPAfterDeleteRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterDeleteRecordEvent(AEvent.OnAfterDeleteRecord), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterDeleteRecordEvent AEvent)
        {
            Detach(new BRITETIXAfterDeleteRecordEvent(AEvent.OnAfterDeleteRecord));
        }

        public bool Exist(IGSPAfterDeleteRecordEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterDeleteRecordEvent(AEvent.OnAfterDeleteRecord));
        }
    }

    // 记录移动前事件链表
    public class TGSPBeforeMoveRecordEventList : TGSPDelegateEventList<BRITETIXBeforeMoveRecordEvent>, IGSPBeforeMoveRecordEventList
    {
        /// <summary>
        /// Vetoable move of the record at AFromIndex to AToIndex in ATable. The undo and redo state
        /// comes straight from ATable.Model, so ATable must not be null.
        /// </summary>
        public void DoEvent(TGSPTable ATable, int AFromIndex, int AToIndex, ref bool ACanMove)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ATable.Model);
            foreach (TGSPEvent<BRITETIXBeforeMoveRecordEvent> item in FList.ToArray())
            {
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    item.Event(ATable, AFromIndex, AToIndex, ref ACanMove);
                    if (!ACanMove)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeMoveRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeMoveRecordEvent(AEvent.OnBeforeMoveRecord), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeMoveRecordEvent AEvent)
        {
            Detach(new BRITETIXBeforeMoveRecordEvent(AEvent.OnBeforeMoveRecord));
        }

        public bool Exist(IGSPBeforeMoveRecordEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeMoveRecordEvent(AEvent.OnBeforeMoveRecord));
        }
    }

    // 记录移动后事件链表
    public class TGSPAfterMoveRecordEventList : TGSPDelegateEventList<BRITETIXAfterMoveRecordEvent>, IGSPAfterMoveRecordEventList
    {
        /// <summary>
        /// Notifies every eligible listener of the move from AFromIndex to AToIndex in ATable; only
        /// an exception can end the loop early.
        /// </summary>
        public void DoEvent(TGSPTable ATable, int AFromIndex, int AToIndex)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(ATable.Model);
            foreach (TGSPEvent<BRITETIXAfterMoveRecordEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(ATable, AFromIndex, AToIndex);
        }

        public void Attach(IGSPAfterMoveRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterMoveRecordEvent(AEvent.OnAfterMoveRecord), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterMoveRecordEvent AEvent)
        {
            Detach(new BRITETIXAfterMoveRecordEvent(AEvent.OnAfterMoveRecord));
        }

        public bool Exist(IGSPAfterMoveRecordEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterMoveRecordEvent(AEvent.OnAfterMoveRecord));
        }
    }

    // 字段更新前事件链表
    public class TGSPBeforeUpdateFieldEventList : TGSPDelegateEventList<BRITETIXBeforeUpdateFieldEvent>, IGSPBeforeUpdateFieldEventList
    {
        /// <summary>
        /// Asks each eligible listener whether AField may take ANewValue; AIsExprUpdate is passed
        /// through unchanged.
        /// </summary>
        public void DoEvent(TGSPField AField, object ANewValue, bool AIsExprUpdate, ref bool ACanChange)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(AField.Table == null ? null : AField.Table.Model);
            foreach (TGSPEvent<BRITETIXBeforeUpdateFieldEvent> item in FList.ToArray())
            {
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                {
                    // ANewValue goes by ref, so a listener may replace the value the following
                    // listeners see. Because DoEvent itself receives ANewValue by value, a
                    // replacement does not reach DoEvent's caller.
                    item.Event(AField, ref ANewValue, AIsExprUpdate, ref ACanChange);
                    if (!ACanChange)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeUpdateFieldEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeUpdateFieldEvent(AEvent.OnBeforeUpdateField), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeUpdateFieldEvent AEvent)
        {
            Detach(new BRITETIXBeforeUpdateFieldEvent(AEvent.OnBeforeUpdateField));
        }

        public bool Exist(IGSPBeforeUpdateFieldEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeUpdateFieldEvent(AEvent.OnBeforeUpdateField));
        }
    }

    // 字段更新后事件链表
    public class TGSPAfterUpdateFieldEventList : TGSPDelegateEventList<BRITETIXAfterUpdateFieldEvent>, IGSPAfterUpdateFieldEventList
    {
        /// <summary>
        /// Notifies every eligible listener once AField has been updated, passing AIsExprUpdate
        /// through unchanged.
        /// </summary>
        public void DoEvent(TGSPField AField, bool AIsExprUpdate)
        {
            bool LInUndoRedo = TGSPEventListHelper.InUndoRedo(AField.Table == null ? null : AField.Table.Model);
            foreach (TGSPEvent<BRITETIXAfterUpdateFieldEvent> item in FList.ToArray())
                if (!item.IgnoreUndoRedo || !LInUndoRedo)
                    item.Event(AField, AIsExprUpdate);
        }

        public void Attach(IGSPAfterUpdateFieldEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterUpdateFieldEvent(AEvent.OnAfterUpdateField), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterUpdateFieldEvent AEvent)
        {
            Detach(new BRITETIXAfterUpdateFieldEvent(AEvent.OnAfterUpdateField));
        }

        public bool Exist(IGSPAfterUpdateFieldEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterUpdateFieldEvent(AEvent.OnAfterUpdateField));
        }
    }
}
