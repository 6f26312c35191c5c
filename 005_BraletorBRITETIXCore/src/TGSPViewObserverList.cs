/*
 * Keeps the observers of a view and forwards begin-update, end-update, insert, delete, move,
 * rebuild and field-update events to them, tracking open begin-updates in FUpdateCount. Each
 * Notify method loops over a copy of the list taken at its start and skips any observer no longer
 * attached, so callbacks may attach or detach observers mid-loop. A callback that throws is passed
 * to that observer's OnException, and anything OnException throws is dropped, so the loop goes on
 * to the remaining observers. Attach and Detach replay the open begin-updates so each observer's
 * begin and end calls stay paired.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /**
     * 视图观察者列表
     */
    public class TGSPViewObserverList : IGSPViewObservers
    {
        private List<IGSPViewObserver> FList;
        /// <summary>
        /// Number of NotifyBeginUpdate calls not yet matched by NotifyEndUpdate, starting from the
        /// constructor's value.
        /// </summary>
        private int FUpdateCount;

        public IGSPViewObserver[] ObserverArray
        {
            get { return FList.ToArray(); }
        }
        public int UpdateCount
        {
            get { return FUpdateCount; }
        }

        public TGSPViewObserverList(int AUpdateCount)
        {
            FList = new List<IGSPViewObserver>();
            // AUpdateCount seeds the open-update count. Example: with 1, each observer attached
            // before the first NotifyEndUpdate receives one OnBeginUpdate at Attach.
            FUpdateCount = AUpdateCount;
        }

        public int Count
        {
            get { return FList.Count; }
        }

        public IGSPViewObserver this[int AIndex]
        {
            get
            {
                if (AIndex < 0 || AIndex >= FList.Count)
                {
                    BRITETIXException.BRITETIXError("下标访问越界", 50);
                }

                return FList[AIndex];
            }
        }

        public void Attach(IGSPViewObserver AObserver)
        {
            // A repeated attach returns before the replay, so an observer never receives the open
            // begin-updates twice.
            if (FList.Contains(AObserver))
            {
                return;
            }

            // Added before the replay, so the observer is already listed when its OnBeginUpdate
            // runs. Example: with FUpdateCount 2 it gets two OnBeginUpdate calls now, and the two
            // later NotifyEndUpdate calls give the matching OnEndUpdate calls.
            FList.Add(AObserver);

            for (int i = 0; i < FUpdateCount; i++)
            {
                try
                {
                    AObserver.OnBeginUpdate();
                }
                catch (Exception e)
                {
                    try
                    {
                        AObserver.OnException(e);
                    }
                    catch
                    { }
                }
            }
        }

        public void Detach(IGSPViewObserver AObserver)
        {
            // Sends one OnEndUpdate per open update before removal, closing what Attach's replay
            // or NotifyBeginUpdate opened; at a count of zero or below the loop sends nothing.
            for (int i = 0; i < FUpdateCount; i++)
            {
                try
                {
                    AObserver.OnEndUpdate();
                }
                catch (Exception e)
                {
                    try
                    {
                        AObserver.OnException(e);
                    }
                    catch
                    {
                    }
                }
            }
            // List.Remove ignores an observer that is not in the list.
            FList.Remove(AObserver);
        }

        public bool Exists(IGSPViewObserver AObserver)
        {
            return FList.Contains(AObserver);
        }

        public int IndexOf(IGSPViewObserver AObserver)
        {
            // -1 when the observer is not attached.
            int result = FList.IndexOf(AObserver);

            return result;
        }

        public void NotifyBeginUpdate()
        {
            // Incremented before the snapshot. An observer attached from inside a callback
            // therefore gets this begin-update once, through Attach's replay; it is absent from
            // the snapshot, so the loop does not send it a second time.
            this.FUpdateCount++;
            IGSPViewObserver[] observers = ObserverArray;
            // GetLowerBound(0) is 0 for this array; on an empty list the upper bound is -1 and the
            // loop does not run.
            for (int i = observers.GetLowerBound(0); i <= observers.GetUpperBound(0); i++)
            {
                // An observer detached by an earlier callback in this loop is skipped.
                if (Exists(observers[i]))
                {
                    try
                    {
                        observers[i].OnBeginUpdate();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            observers[i].OnException(e);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        public void NotifyDeleteRecord(IGSPView AView, TGSPRecord ARecord)
        {
            IGSPViewObserver[] observers = ObserverArray;
            for (int i = observers.GetLowerBound(0); i <= observers.GetUpperBound(0); i++)
            {
                if (Exists(observers[i]))
                {
                    try
                    {
                        observers[i].OnDeleteRecord(AView, ARecord);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            observers[i].OnException(e);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        public void NotifyEndUpdate()
        {
            // Decremented first for the same reason: an observer attached during this loop replays
            // the reduced count and is not in the snapshot.
            this.FUpdateCount--;
            IGSPViewObserver[] observers = ObserverArray;
            for (int i = observers.GetLowerBound(0); i <= observers.GetUpperBound(0); i++)
            {
                if (Exists(observers[i]))
                {
                    try
                    {
                        observers[i].OnEndUpdate();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            observers[i].OnException(e);
                        }
                        catch { }
                    }
                }
            }
        }

        public void NotifyInsertRecord(IGSPView AView, int AIndex)
        {
            // AIndex is passed through to each observer unchecked.
            IGSPViewObserver[] observers = ObserverArray;
            for (int i = observers.GetLowerBound(0); i <= observers.GetUpperBound(0); i++)
            {
                if (Exists(observers[i]))
                {
                    try
                    {
                        observers[i].OnInsertRecord(AView, AIndex);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            observers[i].OnException(e);
                        }
                        catch { }
                    }
                }
            }
        }

        public void NotifyMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
            IGSPViewObserver[] Observers = ObserverArray;
            for (int i = Observers.GetLowerBound(0); i <= Observers.GetUpperBound(0); i++)
            {
                if (Exists(Observers[i]))
                {
                    try
                    {
                        Observers[i].OnMoveRecord(AView, AFromIndex, AToIndex);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            Observers[i].OnException(e);
                        }
                        catch { }
                    }
                }
            }
        }

        public void NotifyRebuild(IGSPView AView)
        {
            IGSPViewObserver[] Observers = ObserverArray;
            for (int i = Observers.GetLowerBound(0); i <= Observers.GetUpperBound(0); i++)
            {
                if (Exists(Observers[i]))
                {
                    try
                    {
                        Observers[i].OnRebuild(AView);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            Observers[i].OnException(e);
                        }
                        catch { }
                    }
                }
            }
        }
        public void NotifyUpdateField(IGSPView AView, IGSPField AField)
        {
            IGSPViewObserver[] Observers = ObserverArray;
            for (int i = Observers.GetLowerBound(0); i <= Observers.GetUpperBound(0); i++)
            {
                if (Exists(Observers[i]))
                {
                    try
                    {
                        Observers[i].OnUpdateField(AView, AField);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            Observers[i].OnException(e);
                        }
                        catch { }
                    }
                }
            }
        }
        public int GetCount()
        {
            return this.Count;
        }
        public IGSPViewObserver GetItems(int AIndex)
        {
            // Uses the checked indexer, so an index out of range throws BRITETIXException with
            // code 50.
            return this[AIndex];
        }
    }
}
