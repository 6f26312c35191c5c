/*
 * Batches observer update notices across nested Begin/End calls. Between the first
 * BeginLockObservers and the matching last EndLockObservers, Notify puts each table's observers
 * into begin-update once and remembers the table. When the count returns to zero, every remembered
 * table is released. Observer lists with no members are dropped, and the rest get end-update.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 作为加锁观察器的栈管理类
    /// </summary>
    public class TGSPLockObserverStack
    {
        private TGSPTableList FLockTables;
        private TGSPTable FCacheTable;
        /// <summary>
        /// 次数
        /// </summary>
        private int FCount;

        /// <summary>
        /// 栈大小
        /// </summary>
        public int Count
        {
            get
            {
                return this.FCount;
            }
        }

        /// <summary>
        /// 开启锁观察者
        /// </summary>
        public void BeginLockObservers()
        {
            this.FCount++;
        }

        /// <summary>
        /// 构造函数重新实例化
        /// </summary>
        public TGSPLockObserverStack()
        {
            this.FLockTables = new TGSPTableList(true);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void DoRefresh()
        {
            // The one-entry cache of the last notified table is cleared, so a later Notify for
            // that table is not skipped.
            this.FCacheTable = null;
            for (int i = 0; i < this.FLockTables.Count; i++)
            {
                this.FLockTables[i].InLockObservers = false;
            }
            // Flags are cleared and the list is swapped for a fresh one before any end-update is
            // sent. A Notify raised during NotifyEndUpdate therefore goes into the new list
            // instead of the one being walked.
            TGSPTableList list = this.FLockTables;
            this.FLockTables = new TGSPTableList(true);
            for (int j = 0; j < list.Count; j++)
            {
                TGSPTable table = list[j];
                if (table.Observers != null)
                {
                    if (table.Observers.Count == 0)
                    {
                        table.Observers = null;
                    }
                    else
                    {
                        table.Observers.NotifyEndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// 结束锁观察者
        /// </summary>
        public void EndLockObservers()
        {
            // An End without a matching Begin raises an error instead of letting the count go
            // below zero.
            if (this.FCount == 0)
            {
                BRITETIXException.BRITETIXError("BeginLockObserver和EndLockObserver没有成对调用", BRITETIXStrings.CECLockObserverUpdateCountError);
            }
            this.FCount--;
            if (this.FCount == 0)
            {
                this.DoRefresh();
            }
        }

        /// <summary>
        /// 通知
        /// </summary>
        /// <param name="ATable"></param>
        public void Notify(TGSPTable ATable)
        {
            BRITETIXDebug.Assert(ATable.Observers != null, "");
            // Repeated calls for the same table return at once through the cache. InLockObservers
            // stops a table from being added twice when calls alternate, for example A, B, A.
            if (ATable != this.FCacheTable)
            {
                this.FCacheTable = ATable;
                if (!ATable.InLockObservers)
                {
                    this.FLockTables.Add(ATable);
                    ATable.InLockObservers = true;
                    ATable.Observers.NotifyBeginUpdate();
                }
            }
        }
    }
}
