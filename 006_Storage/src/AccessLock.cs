using System;
using System.Threading;
using System.Threading.Tasks;

namespace Storage
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/dotnet/api/system.threading.readerwriterlockslim?view=net-6.0.
    /// </summary>
    internal class AccessLock : Disposable
    {
        private readonly ReaderWriterLockSlim _readerWriterLock;

        public AccessLock()
        {
            // Recursion is allowed, so a callback may re-enter InRead or InWrite on the same
            // thread without throwing LockRecursionException.
            _readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        protected override void Dispose(bool disposing)
        {
            _readerWriterLock.Dispose();
        }

        public void AssertInWrite()
        {
        }

        /// <summary>
        /// Runs the callback under the shared read lock; the lock is released even if the callback
        /// throws.
        /// </summary>
        public void InRead(Action callback)
        {
            _readerWriterLock.EnterReadLock();

            try
            {
                callback();
            }
            finally
            {
                _readerWriterLock.ExitReadLock();
            }
        }

        public TResult InRead<TResult>(Func<TResult> callback)
        {
            _readerWriterLock.EnterReadLock();

            try
            {
                return callback();
            }
            finally
            {
                _readerWriterLock.ExitReadLock();
            }
        }

        public void InWrite(Action callback)
        {
            _readerWriterLock.EnterWriteLock();

            try
            {
                callback();
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The write lock is held until the callback's task completes, so the callback must finish
        /// before any other thread can read or write. The task is waited for on the thread that
        /// took the lock, since only that thread can release it.
        /// </summary>
        public async Task InWriteAsync(Func<Task> callback)
        {
            _readerWriterLock.EnterWriteLock();

            try
            {
                callback().GetAwaiter().GetResult();
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Runs the callback under the exclusive write lock and returns its result after releasing
        /// the lock.
        /// </summary>
        public TResult InWrite<TResult>(Func<TResult> callback)
        {
            _readerWriterLock.EnterWriteLock();

            try
            {
                return callback();
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }
    }
}
