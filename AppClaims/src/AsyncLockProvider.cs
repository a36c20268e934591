using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// An async lock: LockAsync waits for the lock and returns the handle that releases it when disposed.
    /// </summary>
    public sealed class AsyncLockProvider
    {
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> LockAsync()
        {
            await this.semaphore.WaitAsync().ConfigureAwait(false);
            return new Releaser(this.semaphore);
        }

        private sealed class Releaser : IDisposable
        {
            private SemaphoreSlim semaphore;

            public Releaser(SemaphoreSlim semaphore)
            {
                this.semaphore = semaphore;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref this.semaphore, null)?.Release();
            }
        }
    }
}
