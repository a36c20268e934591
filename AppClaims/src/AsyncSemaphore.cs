/*
 * Counts free slots and hands out tasks that complete when a slot is granted. WaitAsync takes a
 * slot at once if the count is above zero, otherwise it enqueues a TaskCompletionSource. Release
 * hands its slot straight to the oldest waiter in FIFO order, so the count only rises when nobody
 * waits. Both methods lock the waiters queue.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    internal sealed class AsyncSemaphore
    {
        /// <summary>
        /// One shared completed task is returned for every immediate acquisition.
        /// </summary>
        private static readonly Task completedTask = Task.FromResult(result: true);

        private int currentCount;

        private readonly Queue<TaskCompletionSource<bool>> waiters = new Queue<TaskCompletionSource<bool>>();

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0)
            {
                // Negative counts are rejected; zero is allowed and makes every WaitAsync wait for
                // a Release.
                throw new System.ArgumentOutOfRangeException(StringTable3.Get(18330));
            }

            currentCount = initialCount;
        }

        public Task WaitAsync()
        {
            lock (waiters)
            {
                Task result;
                if (currentCount > 0)
                {
                    currentCount--;
                    result = completedTask;
                }
                else
                {
                    TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
                    result = taskCompletionSource.Task;
                    waiters.Enqueue(taskCompletionSource);
                }

                return result;
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> taskCompletionSource = null;
            lock (waiters)
            {
                if (waiters.Count > 0)
                {
                    taskCompletionSource = waiters.Dequeue();
                }
                else
                {
                    currentCount++;
                }
            }

            // Completed outside the lock so a waiter's synchronous continuation never runs while
            // the lock is held. Example: count 0 with waiters A and B; one Release completes A and
            // the count stays 0.
            taskCompletionSource?.SetResult(result: true);
        }
    }
}
