/*
 * Stores handlers of a generic delegate type in order. Each handler is wrapped with a description
 * and a flag saying whether it should be skipped during undo and redo. Attach appends to FList.
 * Detach removes the last entry whose delegate equals the one given. Subclasses walk FList to
 * raise the handlers.
 */
using Braletor.Common;
using System.Collections.Generic;
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 委托执行的事件时使用
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TGSPEvent<T>
    {
        private T FEvent;
        private bool FIgnoreUndoRedo;

        public T Event
        {
            get { return FEvent; }
        }

        public string Description
        {
            get { return FDescription; }
        }

        public bool IgnoreUndoRedo
        {
            get { return FIgnoreUndoRedo; }
        }


        private string FDescription = string.Empty;

        public TGSPEvent(T AEvent, string ADescription, bool AIgnoreUndoRedo)
        {
            FEvent = AEvent;
            FDescription = ADescription;
            FIgnoreUndoRedo = AIgnoreUndoRedo;
        }
    }
    /// <summary>
    /// 委托形式的事件链表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TGSPDelegateEventList<T> : IGSPDelegateEventList<T>
    {
        protected System.Collections.Generic.List<TGSPEvent<T>> FList = new System.Collections.Generic.List<TGSPEvent<T>>();

        public int Count
        {
            get { return FList.Count; }
        }

        /// <summary>
        /// Returns null for an index outside 0..Count-1 instead of throwing.
        /// </summary>
        public string GetDescription(int AIndex)
        {
            if (AIndex < 0 || AIndex >= Count)
                return null;
            return FList[AIndex].Description;
        }

        /// <summary>
        /// Out-of-range indexes yield default(T), which is null for delegate types.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    return default(T);
                return FList[index].Event;
            }
        }

        /// <summary>
        /// Returns the new item's position, always Count-1 after the add; Attach discards it.
        /// </summary>
        protected int DoAttach(T AEvent, string ADescription, bool AIgnoreInUndoRedo)
        {
            TGSPEvent<T> __newItem = new TGSPEvent<T>(AEvent, ADescription, AIgnoreInUndoRedo);
            FList.Add(__newItem);
            return FList.Count - 1;
        }

        /// <summary>
        /// Removes only one occurrence, so a handler attached twice needs two Detach calls.
        /// </summary>
        protected void DoDetach(T AEvent)
        {
            int __index = IndexOf(AEvent);
            if (__index == -1)
                return;
            FList.RemoveAt(__index);
        }

        /// <summary>
        /// Scans from the end and returns the last match. When nothing matches, the loop runs down
        /// to -1 and that value is returned. Delegate Equals compares target and method, so a newly
        /// built delegate finds an equal one attached earlier.
        /// </summary>
        protected int IndexOf(T AEvent)
        {
            int __index = Count - 1;
            for (; __index >= 0; __index--)
                if (this[__index].Equals(AEvent))
                    return __index;
            return __index;
        }

        public virtual void Attach(T AEvent, string ADescription, bool AIgnoreInUndoRedo)
        {
            DoAttach(AEvent, ADescription, AIgnoreInUndoRedo);
        }

        public virtual void Detach(T AEvent)
        {
            DoDetach(AEvent);
        }

        /// <summary>
        /// A null handler is reported as absent without scanning.
        /// </summary>
        public bool Exist(T AEvent)
        {
            if (AEvent == null)
                return false;
            else
                return IndexOf(AEvent) != -1;
        }
    }
}
