/*
 * Provides an async lock built on an AsyncSemaphore created with a count of 1. LockAsync waits on
 * the semaphore and yields a Releaser, and disposing that Releaser releases the semaphore. Callers
 * take the lock with using (await x.LockAsync()) so the release runs even when the guarded code
 * throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lorvolia.SD.PCL.Utils.Threading
{
    public class AsyncLock
    {
        private readonly AsyncSemaphore m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            m_semaphore = new AsyncSemaphore(1);
            // One completed task is cached and returned whenever the wait finishes synchronously,
            // so taking the lock when no one holds it allocates no new task.
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = m_semaphore.WaitAsync();
            if (wait.IsCompleted)
            {
                return m_releaser;
            }

            // When the wait is still pending, a continuation builds the Releaser; passing this as
            // state avoids a closure, and ExecuteSynchronously runs the continuation on the thread
            // that completed the wait.
            return wait.ContinueWith(
                (_, state) => new Releaser((AsyncLock)state),
                this, CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                m_toRelease = toRelease;
            }

            public void Dispose()
            {
                // A default Releaser has no owner, so disposing it releases nothing.
                if (m_toRelease != null)
                {
                    m_toRelease.m_semaphore.Release();
                }
            }
        }
    }
}
