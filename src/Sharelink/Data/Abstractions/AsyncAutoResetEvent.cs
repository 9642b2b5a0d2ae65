/*
 * Lets async code wait for a signal that releases one waiter per Set, in arrival order. WaitAsync
 * either consumes a stored signal or queues a pending task. Set completes the oldest queued task,
 * or else stores one signal, so repeated Sets with no waiters collapse into one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions
{
    public class AsyncAutoResetEvent
    {
        private static readonly Task s_completed = Task.FromResult(true);
        private readonly Queue<TaskCompletionSource<bool>> m_waits = new Queue<TaskCompletionSource<bool>>();
        private bool m_signaled;

        public Task WaitAsync()
        {
            lock (m_waits)
            {
                if (m_signaled)
                {
                    m_signaled = false;
                    return s_completed;
                }
                else
                {
                    var tcs = new TaskCompletionSource<bool>();
                    m_waits.Enqueue(tcs);
                    return tcs.Task;
                }
            }
        }

        public void Set()
        {
            TaskCompletionSource<bool> toRelease = null;

            lock (m_waits)
            {
                if (m_waits.Count > 0)
                    toRelease = m_waits.Dequeue();
                else if (!m_signaled)
                    m_signaled = true;
            }

            // Completed outside the lock so that any continuation running inline never runs while
            // the lock is held.
            toRelease?.SetResult(true);
        }
    }
}
