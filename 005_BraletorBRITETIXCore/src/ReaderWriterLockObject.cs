using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Base of the lockers handed out by ReaderWriterLockHelper: disposing one releases the lock it
    /// took, so it is used in a using block.
    /// </summary>
    public abstract class ReaderWriterLockObject : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
