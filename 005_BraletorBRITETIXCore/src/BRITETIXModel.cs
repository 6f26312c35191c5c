/*
 * Event lists for model mode changes, sub-model retrieval, applying updates, and database insert,
 * delete and move. Each list wraps an interface's callback method in a new delegate before calling
 * Attach, Detach or Exist. Because delegate equality compares target and method, the same
 * interface object can later be found and detached. DoEvent calls handlers in attach order and
 * skips those flagged IgnoreUndoRedo while in undo or redo. In the "before" lists, a handler can
 * set the ref flag to false, which stops the remaining handlers and tells the caller to cancel.
 */
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    // 模型切换模式变化前事件链表
    public class TGSPBeforeModeChangeEventList : TGSPDelegateEventList<BRITETIXBeforeModeChangeEvent>, IGSPBeforeModeChangeEventList
    {
        /// <summary>
        /// Iterates over a copy of FList, so handlers may attach or detach on this list while it is
        /// being raised. For example, with three handlers where the second sets ACanChange false,
        /// the third never runs and the caller receives false.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPModel AModel, TGSPMode ANewMode, ref bool ACanChange)
        {
            TGSPEvent<BRITETIXBeforeModeChangeEvent>[] oldEvent = FList.ToArray();
            for (int i = 0; i < oldEvent.Length; i++)
            {
                var item = oldEvent[i];
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                {
                    // Each handler sees the ACanChange value left by the handlers before it.
                    item.Event(AModel, ANewMode, ref ACanChange);
                    if (!ACanChange) break;
                }
            }
        }

        /// <summary>
        /// Wraps the interface's OnBeforeModeChange in a new delegate. The description defaults to
        /// empty and the handler runs during undo and redo unless the flag is passed.
        /// </summary>
        public void Attach(IGSPBeforeModeChangeEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXBeforeModeChangeEvent(AEvent.OnBeforeModeChange), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeModeChangeEvent AEvent)
        {
            // The new delegate equals the one stored by Attach for the same object, so that
            // earlier entry is the one removed.
            Detach(new BRITETIXBeforeModeChangeEvent(AEvent.OnBeforeModeChange));
        }

        public bool Exist(IGSPBeforeModeChangeEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeModeChangeEvent(AEvent.OnBeforeModeChange));
        }
    }

    // 模型切换模式变化后事件链表
    public class TGSPAfterModeChangeEventList : TGSPDelegateEventList<BRITETIXAfterModeChangeEvent>, IGSPAfterModeChangeEventList
    {
        /// <summary>
        /// Every eligible handler runs and none can cancel. Since this uses foreach over FList
        /// directly, handlers must not attach or detach on this list during the call, or List
        /// throws InvalidOperationException.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPModel AModel, TGSPMode AOldMode)
        {
            foreach (TGSPEvent<BRITETIXAfterModeChangeEvent> item in FList)
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(AModel, AOldMode);
        }

        public void Attach(IGSPAfterModeChangeEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterModeChangeEvent(AEvent.OnAfterModeChange), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterModeChangeEvent AEvent)
        {
            Detach(new BRITETIXAfterModeChangeEvent(AEvent.OnAfterModeChange));
        }

        public bool Exist(IGSPAfterModeChangeEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterModeChangeEvent(AEvent.OnAfterModeChange));
        }
    }

    // 子模型取得前事件链表
    public class TGSPBeforeGetSubModelEventList : TGSPDelegateEventList<BRITETIXBeforeGetSubModelEvent>, IGSPBeforeGetSubModelEventList
    {
        /// <summary>
        /// The flag is checked after every item, including skipped ones. If ACanCreate is already
        /// false on entry, the loop returns at the first item, whether or not that handler ran. If
        /// the first handler sets it false, no later handler runs.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPModel AModel, IGSPSubModelInfo ASubModelInfo, ref bool ACanCreate)
        {
            foreach (TGSPEvent<BRITETIXBeforeGetSubModelEvent> item in FList)
            {
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(AModel, ASubModelInfo, ref ACanCreate);
                if (!ACanCreate)
                    return;
            }
        }

        public void Attach(IGSPBeforeGetSubModelEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // Stores the sub-model callback with its description and undo/redo flag, like the
            // other Attach overloads.
            Attach(new BRITETIXBeforeGetSubModelEvent(AEvent.OnBeforeGetSubModel), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeGetSubModelEvent AEvent)
        {
            Detach(new BRITETIXBeforeGetSubModelEvent(AEvent.OnBeforeGetSubModel));
        }

        public bool Exist(IGSPBeforeGetSubModelEvent AEvent)
        {
            // Null is answered false before any delegate is built from it.
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeGetSubModelEvent(AEvent.OnBeforeGetSubModel));
        }
    }

    // 子模型取得后事件链表
    public class TGSPAfterGetSubModelEventList : TGSPDelegateEventList<BRITETIXAfterGetSubModelEvent>, IGSPAfterGetSubModelEventList
    {
        /// <summary>
        /// Handlers receive the parent model, the sub-model obtained and the info used to obtain
        /// it. All eligible handlers run and none can stop the rest.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPModel AModel, TGSPModel ASubModel, IGSPSubModelInfo ASubModelInfo)
        {
            foreach (TGSPEvent<BRITETIXAfterGetSubModelEvent> item in FList)
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(AModel, ASubModel, ASubModelInfo);
        }

        public void Attach(IGSPAfterGetSubModelEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterGetSubModelEvent(AEvent.OnAfterGetSubModel), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterGetSubModelEvent AEvent)
        {
            Detach(new BRITETIXAfterGetSubModelEvent(AEvent.OnAfterGetSubModel));
        }

        public bool Exist(IGSPAfterGetSubModelEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterGetSubModelEvent(AEvent.OnAfterGetSubModel));
        }
    }

    // 应用更新前事件链表
    public class TGSPBeforeApplyUpdateEventList : TGSPDelegateEventList<BRITETIXBeforeApplyUpdateEvent>, IGSPBeforeApplyUpdateEventList
    {
        /// <summary>
        /// Uses the same rule as the sub-model list: ACanApplyUpdate is tested after each item,
        /// even one skipped during undo and redo, so one false value ends the loop.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPModel AModel, IGSPApplyUpdateCommands ACommands, ref bool ACanApplyUpdate)
        {
            foreach (TGSPEvent<BRITETIXBeforeApplyUpdateEvent> item in FList)
            {
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(AModel, ACommands, ref ACanApplyUpdate);
                if (!ACanApplyUpdate)
                    return;
            }
        }

        public void Attach(IGSPBeforeApplyUpdateEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // The command list passed to DoEvent is what these handlers will receive.
            Attach(new BRITETIXBeforeApplyUpdateEvent(AEvent.OnBeforeApplyUpdate), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeApplyUpdateEvent AEvent)
        {
            Detach(new BRITETIXBeforeApplyUpdateEvent(AEvent.OnBeforeApplyUpdate));
        }

        public bool Exist(IGSPBeforeApplyUpdateEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeApplyUpdateEvent(AEvent.OnBeforeApplyUpdate));
        }
    }

    // 应用更新后事件链表
    public class TGSPAfterApplyUpdateEventList : TGSPDelegateEventList<BRITETIXAfterApplyUpdateEvent>, IGSPAfterApplyUpdateEventList
    {
        /// <summary>
        /// Runs every eligible handler with the same command list that the before-list received.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPModel AModel, IGSPApplyUpdateCommands ACommands)
        {
            foreach (TGSPEvent<BRITETIXAfterApplyUpdateEvent> item in FList)
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(AModel, ACommands);
        }

        public void Attach(IGSPAfterApplyUpdateEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterApplyUpdateEvent(AEvent.OnAfterApplyUpdate), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterApplyUpdateEvent AEvent)
        {
            Detach(new BRITETIXAfterApplyUpdateEvent(AEvent.OnAfterApplyUpdate));
        }

        public bool Exist(IGSPAfterApplyUpdateEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterApplyUpdateEvent(AEvent.OnAfterApplyUpdate));
        }
    }

    // 数据库插入前事件链表
    public class TGSPBeforeInsertDatabaseEventList : TGSPDelegateEventList<BRITETIXBeforeInsertDatabaseEvent>, IGSPBeforeInsertDatabaseEventList
    {
        /// <summary>
        /// Unlike the sub-model list, ACanInsert is tested only after a handler actually ran. A
        /// skipped handler never ends the loop, even if the flag arrived false. AIndex is passed
        /// through unchanged.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, int AIndex, TGSPDatabase ADatabase, ref bool ACanInsert)
        {
            foreach (TGSPEvent<BRITETIXBeforeInsertDatabaseEvent> item in FList)
            {
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                {
                    item.Event(AIndex, ADatabase, ref ACanInsert);
                    if (!ACanInsert)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeInsertDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // Wraps OnBeforeInsertDatabase so that Detach and Exist can match it later by delegate
            // equality.
            Attach(new BRITETIXBeforeInsertDatabaseEvent(AEvent.OnBeforeInsertDatabase), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeInsertDatabaseEvent AEvent)
        {
            Detach(new BRITETIXBeforeInsertDatabaseEvent(AEvent.OnBeforeInsertDatabase));
        }

        public bool Exist(IGSPBeforeInsertDatabaseEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeInsertDatabaseEvent(AEvent.OnBeforeInsertDatabase));
        }
    }

    // 数据库插入后事件链表
    public class TGSPAfterInsertDatabaseEventList : TGSPDelegateEventList<BRITETIXAfterInsertDatabaseEvent>, IGSPAfterInsertDatabaseEventList
    {
        /// <summary>
        /// Receives only the database. All eligible handlers run in order.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPDatabase ADatabase)
        {
            foreach (TGSPEvent<BRITETIXAfterInsertDatabaseEvent> item in FList)
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(ADatabase);
        }

        public void Attach(IGSPAfterInsertDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXAfterInsertDatabaseEvent(AEvent.OnAfterInsertDatabase), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterInsertDatabaseEvent AEvent)
        {
            Detach(new BRITETIXAfterInsertDatabaseEvent(AEvent.OnAfterInsertDatabase));
        }

        public bool Exist(IGSPAfterInsertDatabaseEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterInsertDatabaseEvent(AEvent.OnAfterInsertDatabase));
        }
    }

    // 数据库删除前事件链表
    public class TGSPBeforeDeleteDatabaseEventList : TGSPDelegateEventList<BRITETIXBeforeDeleteDatabaseEvent>, IGSPBeforeDeleteDatabaseEventList
    {
        /// <summary>
        /// The flag is tested only after a handler ran. For example, with handlers A (skipped in
        /// undo), B (sets false) and C during normal work, A and B run and C does not.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPDatabase ADatabase, ref bool ACanDelete)
        {
            foreach (TGSPEvent<BRITETIXBeforeDeleteDatabaseEvent> item in FList)
            {
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                {
                    item.Event(ADatabase, ref ACanDelete);
                    if (!ACanDelete)
                        break;
                }
            }
        }

        public void Attach(IGSPBeforeDeleteDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // Wraps OnBeforeDeleteDatabase with its description and undo/redo flag.
            Attach(new BRITETIXBeforeDeleteDatabaseEvent(AEvent.OnBeforeDeleteDatabase), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeDeleteDatabaseEvent AEvent)
        {
            Detach(new BRITETIXBeforeDeleteDatabaseEvent(AEvent.OnBeforeDeleteDatabase));
        }

        public bool Exist(IGSPBeforeDeleteDatabaseEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXBeforeDeleteDatabaseEvent(AEvent.OnBeforeDeleteDatabase));
        }
    }

    // 数据库删除后事件链表
    public class TGSPAfterDeleteDatabaseEventList : TGSPDelegateEventList<BRITETIXAfterDeleteDatabaseEvent>, IGSPAfterDeleteDatabaseEventList
    {
        /// <summary>
        /// All eligible handlers run and none can cancel.
        /// </summary>
        public void DoEvent(bool AInUndoRedo, TGSPDatabase ADatabase)
        {
            foreach (TGSPEvent<BRITETIXAfterDeleteDatabaseEvent> item in FList)
                if (!item.IgnoreUndoRedo || !AInUndoRedo)
                    item.Event(ADatabase);
        }

        public void Attach(IGSPAfterDeleteDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // Wraps OnAfterDeleteDatabase so it can be matched by Detach and Exist.
            Attach(new BRITETIXAfterDeleteDatabaseEvent(AEvent.OnAfterDeleteDatabase), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPAfterDeleteDatabaseEvent AEvent)
        {
            Detach(new BRITETIXAfterDeleteDatabaseEvent(AEvent.OnAfterDeleteDatabase));
        }

        public bool Exist(IGSPAfterDeleteDatabaseEvent AEvent)
        {
            if (AEvent == null)
                return false;
            return Exist(new BRITETIXAfterDeleteDatabaseEvent(AEvent.OnAfterDeleteDatabase));
        }
    }

    // 数据库移动前事件链表
    public class TGSPBeforeMoveDatabaseEventList : TGSPDelegateEventList<BRITETIXBeforeMoveDatabaseEvent>, IGSPBeforeMoveDatabaseEventList
    {
        /// <summary>
        /// Reads the undo state from AModel.DoCommandMode instead of a flag, and only for handlers
        /// marked IgnoreUndoRedo. Those handlers run only when the mode is dcmNone. It iterates
        /// over a copy of FList, and the first handler that clears ACanMove stops the rest.
        /// </summary>
        public void DoEvent(TGSPModel AModel, int AFromIndex, int AToIndex, ref bool ACanMove)
        {
            TGSPEvent<BRITETIXBeforeMoveDatabaseEvent>[] oldEvent = FList.ToArray();
            for (int i = 0; i < oldEvent.Length; i++)
            {
                var item = oldEvent[i];
                if (!item.IgnoreUndoRedo || AModel.DoCommandMode == TGSPDoCommandMode.dcmNone)
                {
                    item.Event(AModel, AFromIndex, AToIndex, ref ACanMove);
                    if (!ACanMove) break;
                }
            }
        }

        public void Attach(IGSPBeforeMoveDatabaseEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            // The description defaults to empty. Pass true to keep the handler out of runs where
            // the model's command mode is not dcmNone.
            Attach(new BRITETIXBeforeMoveDatabaseEvent(AEvent.OnBeforeMoveDatabase), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPBeforeMoveDatabaseEvent AEvent)
        {
            Detach(new BRITETIXBeforeMoveDatabaseEvent(AEvent.OnBeforeMoveDatabase));
        }

        public bool Exist(IGSPBeforeMoveDatabaseEvent AEvent)
        {
            if (AEvent == null)
                return false;
            // Builds an equal delegate and searches for it, so Exist is true once Attach has run
            // for the same object.
            return Exist(new BRITETIXBeforeMoveDatabaseEvent(AEvent.OnBeforeMoveDatabase));
        }
    }
}
