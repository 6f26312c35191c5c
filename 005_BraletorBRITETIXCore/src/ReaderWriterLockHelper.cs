using System.Threading;

namespace Braletor.BRITETIX.Core
{
    #region ReaderWriterLockHelper 类

    /// <summary>
    /// ReaderWriterLock 辅助方法类
    /// </summary>
    public sealed class ReaderWriterLockHelper
    {
        // 读写锁
        private ReaderWriterLock _locker;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReaderWriterLockHelper()
        {
            // One lock instance is shared by every locker object this helper creates, so all of
            // them coordinate on the same reader/writer state.
            _locker = new ReaderWriterLock();
        }

        #region AcquireReaderLocker 请求读取者锁

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireReaderLock(int)"/>
        /// 不带超时参数(默认为-1)
        /// </summary>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireReaderLocker()
        {
            // The timeout of -1 waits forever; the lock is taken inside the constructor and
            // released when the returned object is disposed, so use it in a using block.
            return new AcquireReaderLocker(_locker);
        }

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireReaderLock(int)"/>
        /// </summary>
        /// <param name="miniseconds">超时时间长度</param>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireReaderLocker(int miniseconds)
        {
            // If the timeout expires, AcquireReaderLock throws and no locker object is returned,
            // so there is nothing to dispose.
            return new AcquireReaderLocker(_locker, miniseconds);
        }

        #endregion

        #region AcquireWriterLocker 请求写入者锁

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireWriterLock(int)"/>
        /// 不带超时参数(默认为-1)
        /// </summary>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireWriterLocker()
        {
            return new AcquireWriterLocker(_locker);
        }

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireWriterLock(int)"/>
        /// </summary>
        /// <param name="miniseconds">超时时间长度</param>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireWriterLocker(int miniseconds)
        {
            return new AcquireWriterLocker(_locker, miniseconds);
        }

        #endregion

        #region UpgradeToWriterLocke 从读取者锁升级到写入者锁

        /// <summary>
        /// <see cref="ReaderWriterLock.UpgradeToWriterLock(int)"/>
        /// 不带超时参数(默认为-1)
        /// </summary>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateUpgradeToWriterLocker()
        {
            // The calling thread must already hold a reader lock. Disposing downgrades back to
            // that reader lock; it does not release it.
            return new UpgradeToWriterLocker(_locker);
        }

        /// <summary>
        /// <see cref="ReaderWriterLock.UpgradeToWriterLock(int)"/>
        /// </summary>
        /// <param name="miniseconds">超时时间长度</param>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateUpgradeToWriterLocker(int miniseconds)
        {
            return new UpgradeToWriterLocker(_locker, miniseconds);
        }

        #endregion

        #region AcquireOrUpgradeToWriterLocker 请求写入者锁或从读取者锁升级到写入者锁

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireWriterLock(int)"/>
        /// <see cref="ReaderWriterLock.UpgradeToWriterLock(int)"/>
        /// 不带超时参数(默认为-1)
        /// </summary>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireOrUpgradeToWriterLocker()
        {
            // This works whether or not the thread already holds a reader lock, and it does
            // nothing when the thread already holds the writer lock.
            return new AcquireOrUpgradeToWriterLocker(_locker);
        }

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireWriterLock(int)"/>
        /// <see cref="ReaderWriterLock.UpgradeToWriterLock(int)"/>
        /// </summary>
        /// <param name="miniseconds">超时时间长度</param>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireOrUpgradeToWriterLocker(int miniseconds)
        {
            // The timeout argument is passed along and bounds the wait for the writer lock.
            return new AcquireOrUpgradeToWriterLocker(_locker, miniseconds);
        }

        #endregion

        #region AcquireReaderOrWriterLocker 请求读取者锁或者写入者锁(由于写入者锁可降级为读取者锁， 所以它将被用作可重入锁)

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireReaderLock(int)"/>
        /// 不带超时参数(默认为-1)
        /// </summary>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireReaderOrWriterLocker()
        {
            // When the thread already holds either lock, this takes nothing and disposing is a
            // no-op. That lets the same thread nest calls without deadlocking itself.
            return new AcquireReaderOrWriterLocker(_locker);
        }

        /// <summary>
        /// <see cref="ReaderWriterLock.AcquireReaderLock(int)"/>
        /// </summary>
        /// <param name="miniseconds">超时时间长度</param>
        /// <returns><see cref="ReaderWriterLockObject"/> 实例</returns>
        public ReaderWriterLockObject CreateAcquireReaderOrWriterLocker(int miniseconds)
        {
            // The timeout argument bounds the wait for the reader lock.
            return new AcquireReaderOrWriterLocker(_locker, miniseconds);
        }

        #endregion

        #region AcquireReaderLocker 请求读取者锁 子类

        // 请求读取者锁 子类
        private sealed class AcquireReaderLocker : ReaderWriterLockObject
        {
            // 读写锁
            private ReaderWriterLock _locker;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            public AcquireReaderLocker(ReaderWriterLock locker)
                : this(locker, -1)
            {
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            /// <param name="miniseconds">超时时间长度</param>
            public AcquireReaderLocker(ReaderWriterLock locker, int miniseconds)
            {
                _locker = locker;
                _locker.AcquireReaderLock(miniseconds);
            }

            /// <summary>
            /// 释放非托管资源
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // Setting the field to null after release makes a second Dispose call a no-op, so
                // the lock is never released twice.
                if (null != _locker)
                {
                    _locker.ReleaseReaderLock();

                    _locker = null;
                }
            }
        }

        #endregion

        #region AcquireWriterLocker 请求写入者锁 子类

        // 请求写入者锁 子类
        private sealed class AcquireWriterLocker : ReaderWriterLockObject
        {
            // 读写锁
            private ReaderWriterLock _locker;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            public AcquireWriterLocker(ReaderWriterLock locker)
                : this(locker, -1)
            {
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            /// <param name="miniseconds">超时时间长度</param>
            public AcquireWriterLocker(ReaderWriterLock locker, int miniseconds)
            {
                _locker = locker;
                // A writer lock requested while this thread holds only a reader lock waits on
                // itself, so use the upgrade lockers in that case.
                _locker.AcquireWriterLock(miniseconds);
            }

            /// <summary>
            /// 释放非托管资源
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (null != _locker)
                {
                    _locker.ReleaseWriterLock();

                    _locker = null;
                }
            }
        }
        #endregion

        #region UpgradeToWriterLocker 从读取者锁升级到写入者锁 子类
        // 从读取者锁升级到写入者锁 子类
        private sealed class UpgradeToWriterLocker : ReaderWriterLockObject
        {
            // 读写锁
            private ReaderWriterLock _locker;
            // LockCookie
            private LockCookie _cookie;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            public UpgradeToWriterLocker(ReaderWriterLock locker)
                : this(locker, -1)
            {
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            /// <param name="miniseconds">超时时间长度</param>
            public UpgradeToWriterLocker(ReaderWriterLock locker, int miniseconds)
            {
                _locker = locker;
                // The cookie records the reader-lock state that DowngradeFromWriterLock restores
                // on dispose.
                _cookie = _locker.UpgradeToWriterLock(miniseconds);
            }

            /// <summary>
            /// 释放非托管资源
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (null != _locker)
                {
                    // Downgrading rather than releasing leaves the thread holding its original
                    // reader lock for the enclosing scope.
                    _locker.DowngradeFromWriterLock(ref _cookie);

                    _locker = null;
                }
            }
        }
        #endregion

        #region AcquireOrUpgradeToWriterLocker 请求写入者锁或从读取者锁升级到写入者锁 子类
        // 请求写入者锁或从读取者锁升级到写入者锁 子类
        private sealed class AcquireOrUpgradeToWriterLocker : ReaderWriterLockObject
        {
            // 读写锁
            private ReaderWriterLock _locker;
            // LockCookie
            private LockCookie _cookie;

            // ReaderLock是否已经被持有
            private bool _readerLockHeld;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            public AcquireOrUpgradeToWriterLocker(ReaderWriterLock locker)
                : this(locker, -1)
            {
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            /// <param name="miniseconds">超时时间长度</param>
            public AcquireOrUpgradeToWriterLocker(ReaderWriterLock locker, int miniseconds)
            {
                _locker = locker;
                // The current state is captured before acquiring, so Dispose knows whether to
                // downgrade or to release.
                _readerLockHeld = locker.IsReaderLockHeld;
                bool hasWriterLockHeld = locker.IsWriterLockHeld;

                // 如果ReaderLock已经被持有，升级获取WriterLock
                if (_readerLockHeld)
                {
                    // The caller's timeout bounds the wait here.
                    _cookie = _locker.UpgradeToWriterLock(miniseconds);
                }
                else if (!hasWriterLockHeld)
                {
                    _locker.AcquireWriterLock(miniseconds);
                }
                else
                {
                    // The writer lock is already held by this thread, so nothing is acquired, and
                    // a null field makes Dispose skip any release.
                    _locker = null;
                }
            }

            /// <summary>
            /// 释放非托管资源
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (null != _locker)
                {
                    // 如果ReaderLock一开始已经被持有，则降级回去
                    if (_readerLockHeld)
                    {
                        _locker.DowngradeFromWriterLock(ref _cookie);
                    }
                    else
                    {
                        _locker.ReleaseWriterLock();
                    }

                    _locker = null;
                }
            }
        }
        #endregion

        #region AcquireReaderOrWriterLocker 请求读取者锁或者写入者锁 子类
        // 请求读取者锁或者写入者锁 子类(由于写入者锁可降级为读取者锁， 所以它将被用作可重入锁)
        private sealed class AcquireReaderOrWriterLocker : ReaderWriterLockObject
        {
            // 读写锁
            private ReaderWriterLock _locker;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            public AcquireReaderOrWriterLocker(ReaderWriterLock locker)
                : this(locker, -1)
            {
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="locker">读写锁</param>
            /// <param name="miniseconds">超时时间长度</param>
            public AcquireReaderOrWriterLocker(ReaderWriterLock locker, int miniseconds)
            {
                bool hasLockHeld = locker.IsReaderLockHeld || locker.IsWriterLockHeld;
                if (!hasLockHeld)
                {
                    _locker = locker;
                    // Only this path stores the lock, so Dispose releases only a lock that this
                    // object itself acquired.
                    _locker.AcquireReaderLock(miniseconds);
                }
            }

            /// <summary>
            /// 释放非托管资源
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (null != _locker)
                {
                    _locker.ReleaseReaderLock();
                }
            }
        }
        #endregion
    }

    #endregion
}
