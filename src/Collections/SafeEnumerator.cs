using System;
using System.Collections.Generic;
using System.Threading;

namespace At.Soldera.Sms2.Shared.Utils.Collections
{
    /// <summary>
    /// Enumerates under the read lock of the collection's lock: the lock is taken before the inner
    /// enumerator is made, and given back once on Dispose, so writers wait while a foreach runs.
    /// </summary>
    public class SafeEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator<T> inner;
        private readonly Action releaseLock;
        private bool disposed;

        public SafeEnumerator(Func<IEnumerator<T>> enumeratorFactory, ReaderWriterLockSlim rwLock)
        {
            rwLock.EnterReadLock();
            releaseLock = rwLock.ExitReadLock;
            inner = enumeratorFactory();
        }

        /// <summary>
        /// Waits at most 10000 ms for the reader lock, as the collection itself does.
        /// </summary>
        public SafeEnumerator(Func<IEnumerator<T>> enumeratorFactory, ReaderWriterLock rwLock)
        {
            rwLock.AcquireReaderLock(10000);
            releaseLock = rwLock.ReleaseReaderLock;
            inner = enumeratorFactory();
        }

        public T Current => inner.Current;

        object System.Collections.IEnumerator.Current => Current;

        public bool MoveNext()
        {
            return inner.MoveNext();
        }

        public void Reset()
        {
            inner.Reset();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            inner.Dispose();
            releaseLock();
        }
    }
}
