/*
 * A persisted work queue of entities, guarded by one semaphore. Every operation takes the
 * semaphore, loads the whole item array from the persistence provider, works on it in memory, and
 * writes the whole array back when it changes it. Popping does not remove an item: it stamps
 * LastRetry, which hides the item from pops for retryDelay seconds. An item leaves the list only
 * through RemoveItemAsync, ClearAsync, or IncrementRetryAndDelayAsync once its retries pass
 * maxRetries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class ExpiringQueue<T> : IRetryableQueue<T>, IAsyncStack<T>
        where T : EntityBase<T>, new()
    {
        private readonly int maxRetries;
        private readonly int retryDelay;
        private readonly IQueuePersistence<T> listProvider;
        /// <summary>
        /// With a count of 1, the semaphore serialises each load-modify-persist cycle within this
        /// instance. SemaphoreSlim is not re-entrant, so no method here waits on it while already
        /// holding it.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// retryDelay is in seconds. With the default maxRetries of 0, the first
        /// IncrementRetryAndDelayAsync call removes the item, because Retries becomes 1, which is
        /// greater than 0.
        /// </summary>
        public ExpiringQueue(IQueuePersistence<T> listProvider, int maxRetries = 0, int retryDelay = 30)
        {
            this.listProvider = listProvider;
            this.maxRetries = maxRetries;
            this.retryDelay = retryDelay;
        }

        public int MaxRetries => maxRetries;

        /// <summary>
        /// Returns null for an empty store and zero when some item is already due. Otherwise it
        /// returns the wait until the earliest NextRetry. LastRetry is not checked, so this can
        /// return zero while a pop still finds nothing outside its retryDelay window.
        /// </summary>
        public async Task<TimeSpan?> TimeToNextItemAsync()
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = await listProvider.GetItemsAsync().ConfigureAwait(false);
                if (items == null || items.Length == 0)
                {
                    return null;
                }

                var now = DateTime.UtcNow;
                var item = items.FirstOrDefault(r => r.NextRetry == null || r.NextRetry.Value <= now);

                if (item == null)
                {
                    // Reaching here means no item has a null NextRetry, since such an item would
                    // have matched above. For example, with now at 10:00 and items due at 10:05
                    // and 10:02, the 10:02 item is picked and two minutes are returned.
                    item = items.MinBy(x => x.NextRetry);
                    if (item == null)
                    {
                        return null;
                    }
                }

                // An item found by the first search has NextRetry at or before now, or null, so it
                // falls through to zero.
                if (item.NextRetry != null && item.NextRetry.Value > now)
                {
                    return item.NextRetry.Value - now;
                }

                return TimeSpan.Zero;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task<bool> ContainsAsync(Guid identifier)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = await listProvider.GetItemsAsync().ConfigureAwait(false);
                return items != null && items.Any(x => x.Identifier == identifier);
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task ClearAsync()
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                // Clearing writes null as the item array. The readers in this class treat a null
                // array the same as an empty one.
                await PersistAsync(null).ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task<int> CountAsync()
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = await listProvider.GetItemsAsync().ConfigureAwait(false);
                return items?.Length ?? 0;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task<int> AvailableCountAsync()
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = await listProvider.GetItemsAsync().ConfigureAwait(false);
                var now = DateTime.UtcNow;
                // The cutoff is retryDelay seconds before now. With a delay of 30 and now at
                // 12:00:30, the cutoff is 12:00:00, so an item popped at 12:00:10 counts again
                // only after 12:00:40. Both comparisons are strict.
                var retryTime = now.AddSeconds(-1 * retryDelay);
                return items?.Count(r => (r.NextRetry == null || r.NextRetry.Value < now) &&
                (r.LastRetry == null || r.LastRetry.Value < retryTime)) ?? 0;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Retry-queue pop: the item must be past its NextRetry and also outside the retryDelay
        /// window since its last pop. The time is captured before the semaphore is taken, so the
        /// same earlier instant sets the cutoff and the LastRetry stamp.
        /// </summary>
        Task<T> IRetryableQueue<T>.PopAsync()
        {
            var now = DateTime.UtcNow;
            var retryTime = GetCutoff(now);
            return PopFreshAsync(r => (r.NextRetry == null || r.NextRetry.Value < now) &&
            (r.LastRetry == null || r.LastRetry.Value < retryTime), now);
        }

        /// <summary>
        /// Stack pop ignores NextRetry. An item pushed back by IncrementRetryAndDelayAsync can
        /// therefore be returned before its delay ends. It takes the first match in stored order.
        /// </summary>
        Task<T> IAsyncStack<T>.PopAsync()
        {
            var now = DateTime.UtcNow;
            var retryTime = GetCutoff(now);
            return PopFreshAsync(r => r.LastRetry == null || r.LastRetry.Value < retryTime, now);
        }

        /// <summary>
        /// Uses the same filter as the stack pop but neither stamps LastRetry nor persists, so a
        /// peeked item stays eligible.
        /// </summary>
        public async Task<T> PeekAsync()
        {
            var now = DateTime.UtcNow;
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = await listProvider.GetItemsAsync().ConfigureAwait(false);
                if (items == null || items.Length == 0)
                {
                    return null;
                }

                var retryTime = now.AddSeconds(-1 * retryDelay);
                return items.FirstOrDefault(r => r.LastRetry == null || r.LastRetry.Value < retryTime);
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// A null item returns null without taking the semaphore. DateQueued and Retries are reset
        /// on the caller's instance, while LastRetry and NextRetry are kept as given.
        /// </summary>
        public async Task<T> PushAsync(T item)
        {
            if (item == null)
            {
                return null;
            }

            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = (await listProvider.GetItemsAsync().ConfigureAwait(false))?.ToList() ?? new List<T>();
                item.DateQueued = DateTime.UtcNow;
                item.Retries = 0;
                if (item.Identifier == Guid.Empty)
                {
                    item.Identifier = Guid.NewGuid();
                }

                // A clashing identifier is replaced once by a new Guid and not checked again.
                if (items.FirstOrDefault(r => r.Identifier == item.Identifier) != null)
                {
                    item.Identifier = Guid.NewGuid();
                }

                items.Add(item);
                await PersistAsync(items.ToArray()).ConfigureAwait(false);
                return item;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task RemoveItemAsync(T item)
        {
            if (item != null)
            {
                // Delegates before taking the semaphore, since the identifier overload acquires it
                // and a nested wait would never complete.
                await RemoveItemAsync(item.Identifier).ConfigureAwait(false);
            }
        }

        public async Task RemoveItemAsync(Guid identifier)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = (await listProvider.GetItemsAsync().ConfigureAwait(false))?.ToList();
                // A null or empty store is left untouched. Otherwise the list is persisted even
                // when no identifier matched.
                if (items != null && items.Count > 0)
                {
                    items.RemoveAll(x => x.Identifier == identifier);
                    await PersistAsync(items.ToArray()).ConfigureAwait(false);
                }
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task<bool> IncrementRetryAndDelayAsync(Guid identifier, int delaySeconds)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = (await listProvider.GetItemsAsync().ConfigureAwait(false))?.ToList();

                if (items == null)
                {
                    return false;
                }

                var item = items.FirstOrDefault(x => x.Identifier == identifier);

                if (item == null)
                {
                    return false;
                }

                // Retries is changed on the loaded instance and saved with the array. With
                // maxRetries 3, the fourth failure makes Retries 4, which removes the item and
                // returns false. False also means the identifier was not found.
                item.Retries++;
                if (item.Retries > maxRetries)
                {
                    items.RemoveAll(x => x.Identifier == identifier);
                    await PersistAsync(items.ToArray()).ConfigureAwait(false);
                    return false;
                }

                // The delay in seconds comes from the base delay and the new retry count. It
                // becomes NextRetry, which only the retry-queue pop and the due checks consult.
                var delay = FibonacciExtensions.FibonacciInt(delaySeconds, item.Retries);
                item.NextRetry = DateTime.UtcNow.AddSeconds(delay);
                await PersistAsync(items.ToArray()).ConfigureAwait(false);

                return true;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task<bool> ContainsAsync(Func<T, bool> predicate)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = (await listProvider.GetItemsAsync().ConfigureAwait(false))?.ToList();
                if (items == null)
                {
                    return false;
                }

                // The predicate runs while the semaphore is held, so a predicate that calls back
                // into this queue would wait forever.
                return items.Any(predicate);
            }
            finally
            {
                semaphore.Release();
            }
        }

        private async Task PersistAsync(T[] items = null)
        {
            await listProvider.PersistItemsAsync(items).ConfigureAwait(false);
        }

        /// <summary>
        /// Items whose LastRetry is at or after this instant are still inside their retryDelay
        /// window.
        /// </summary>
        private DateTime GetCutoff(DateTime from)
        {
            return from.AddSeconds(-1 * retryDelay);
        }

        private async Task<T> PopFreshAsync(Func<T, bool> predicate, DateTime from)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                var items = await listProvider.GetItemsAsync().ConfigureAwait(false);
                if (items == null || items.Length == 0)
                {
                    return default;
                }

                var itemsList = items.ToList();
                var item = itemsList.FirstOrDefault(predicate);
                if (item == null)
                {
                    return default;
                }

                // The stamp is set on the loaded instance, and the full list is persisted so the
                // window holds for later pops. The same instance is returned and stays in the
                // store.
                item.LastRetry = from;
                await PersistAsync(itemsList.ToArray()).ConfigureAwait(false);
                return item;
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
