/*
 * WaitAsync either takes a unit from the free count or queues an unfinished task for the caller to
 * await. Release hands its unit straight to the oldest queued waiter, or returns it to the count
 * when no one is waiting. The count and the queue are shared and changed only under a lock on the
 * queue.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lorvolia.SD.PCL.Utils.Threading
{
    /// <summary>
    /// A semaphore that is waited on with await. Waiters are released in the order they came.
    /// </summary>
    public class AsyncSemaphore
    {
        private readonly Queue<TaskCompletionSource<bool>> m_waiters = new Queue<TaskCompletionSource<bool>>();
        private int m_currentCount;

        public AsyncSemaphore(int initialCount)
        {
            m_currentCount = initialCount;
        }

        public Task WaitAsync()
        {
            lock (m_waiters)
            {
                if (m_currentCount > 0)
                {
                    m_currentCount--;
                    return Task.CompletedTask;
                }
                // RunContinuationsAsynchronously stops the awaiting code from running inside
                // Release's SetResult call, on the releasing thread.
                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                m_waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> toRelease;
            lock (m_waiters)
            {
                // The count rises only when no one is waiting, so it stays at 0 while waiters are
                // queued. A Release with no matching wait pushes the count past initialCount: an
                // initial count of 1 plus one extra Release lets two callers in.
                if (m_waiters.Count == 0)
                {
                    m_currentCount++;
                    return;
                }
                toRelease = m_waiters.Dequeue();
            }
            // SetResult is called after the lock is left.
            toRelease.SetResult(true);
        }
    }
}
