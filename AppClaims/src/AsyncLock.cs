/*
 * Provides async mutual exclusion through a one-slot AsyncSemaphore, plus a separate non-blocking
 * guard. LockAsync waits for the slot and yields a Releaser whose Dispose gives the slot back, so
 * holders are expected to dispose it exactly once. RunIfIdle does not touch the semaphore; it uses
 * its own interlocked flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public sealed class AsyncLock
    {
        public struct Releaser : IDisposable
        {
            private readonly AsyncLock owner;

            internal Releaser(AsyncLock owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                // The null-conditional makes disposing a default Releaser, which has no owner, do
                // nothing instead of releasing.
                owner?.semaphore.Release();
            }
        }

        /// <summary>
        /// Reused whenever the slot is taken without waiting, so an uncontended lock allocates no
        /// new task.
        /// </summary>
        private readonly Task<Releaser> cachedReleaser;

        private readonly AsyncSemaphore semaphore;

        private int isRunning;

        public AsyncLock()
        {
            semaphore = new AsyncSemaphore(1);
            cachedReleaser = Task.FromResult(new Releaser(this));
        }

        public void RunIfIdle(Action action)
        {
            // Only the caller that flips 0 to 1 runs the action; a concurrent or reentrant call
            // made while it runs returns at once, and its action is dropped, not queued.
            if (Interlocked.CompareExchange(ref isRunning, 1, 0) != 0)
            {
                return;
            }

            try
            {
                action();
            }
            finally
            {
                // Runs even if action throws, so isRunning returns to 0 for later calls.
                Interlocked.Exchange(ref isRunning, 0);
            }
        }

        public Task<Releaser> LockAsync()
        {
            Task task = semaphore.WaitAsync();
            if (task.IsCompleted)
            {
                return cachedReleaser;
            }

            // When the wait is pending, the Releaser is built once the semaphore hands over the
            // slot; passing this as state avoids allocating a closure.
            return task.ContinueWith((Task completed, object state) => new Releaser((AsyncLock)state), this, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }
}
