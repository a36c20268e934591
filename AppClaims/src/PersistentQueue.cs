/*
 * Implements a job queue on top of a lazily created retryable store of CacheRecord items, passing
 * most queries straight to that store and optionally signalling a processor. Both queue overloads
 * wrap their input in a new record, push it, notify that an item was queued, and return the ChatId
 * of the record the store hands back. Popping an item also asks the store to increment its retry
 * state and delay it by the configured interval. Removing an item notifies the processor when the
 * store's count is zero afterwards. Neither the store nor the processor is resolved until first
 * use.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class PersistentQueue : IJobQueue
    {
        private readonly Lazy<IRetryableQueue<CacheRecord>> databaseLazy;
        /// <summary>
        /// The processor may resolve to null, in which case queued and empty notifications are
        /// skipped.
        /// </summary>
        private readonly Lazy<IJobQueueProcessor?> notifierLazy;
        /// <summary>
        /// Seconds handed to the store when a popped item is delayed; the default of 3600 is one
        /// hour.
        /// </summary>
        private readonly int retryIntervalInSeconds;

        public PersistentQueue(
            Lazy<IRetryableQueue<CacheRecord>> databaseLazy,
            Lazy<IJobQueueProcessor?> notifierLazy,
            int retryIntervalInSeconds = 3600)
        {
            this.databaseLazy = databaseLazy;
            this.notifierLazy = notifierLazy;
            this.retryIntervalInSeconds = retryIntervalInSeconds;
        }

        /// <inheritdoc/>
        public async Task<bool> IsEmptyAsync()
        {
            var count = await this.databaseLazy.Value.CountAsync().ConfigureAwait(false);
            return count == 0;
        }

        /// <inheritdoc/>
        public Task<TimeSpan?> TimeToNextItemAsync()
        {
            return this.databaseLazy.Value.TimeToNextItemAsync();
        }

        /// <inheritdoc/>
        public Task<bool> ContainsAsync(Guid id)
        {
            return this.databaseLazy.Value.ContainsAsync(id);
        }

        /// <inheritdoc/>
        public async Task<Guid> QueueAsync(IBackgroundJobHandler? properties, string? name = null)
        {
            var chatItem = new CacheRecord(properties, null) { Name = name };
            // The local is replaced by the record the store returns, so the returned ChatId comes
            // from the stored copy.
            chatItem = await this.databaseLazy.Value.PushAsync(chatItem).ConfigureAwait(false);
            this.OnItemQueued();
            return chatItem.ChatId;
        }

        /// <inheritdoc/>
        public async Task<Guid> QueueAsync(string identifier, string? name = null)
        {
            var conversationItem = new CacheRecord(identifier, null) { Name = name };
            conversationItem = await this.databaseLazy.Value.PushAsync(conversationItem).ConfigureAwait(false);
            this.OnItemQueued();
            return conversationItem.ChatId;
        }

        /// <inheritdoc/>
        public async Task RemoveAsync(Guid id)
        {
            await this.databaseLazy.Value.RemoveItemAsync(id).ConfigureAwait(false);

            // The count is read only after the removal completes, so the empty notification
            // reflects the store's state at that point.
            var count = await this.databaseLazy.Value.CountAsync().ConfigureAwait(false);

            if (count == 0)
            {
                this.OnQueueEmpty();
            }
        }

        /// <inheritdoc/>
        public async Task<CacheRecord?> PopItemAsync(bool includeExpiredItems = false)
        {
            var conversationItem = default(CacheRecord);

            // Expired items are reachable only when the store also implements IAsyncStack;
            // otherwise the flag has no effect and the regular pop is used.
            if (includeExpiredItems && this.databaseLazy.Value is IAsyncStack<CacheRecord> db)
            {
                conversationItem = await db.PopAsync().ConfigureAwait(false);
            }
            else
            {
                conversationItem = await this.databaseLazy.Value.PopAsync().ConfigureAwait(false);
            }

            if (conversationItem != null)
            {
                // With the default interval, a popped item is delayed by 3600 seconds; a null pop
                // skips this call.
                await this.databaseLazy.Value.IncrementRetryAndDelayAsync(conversationItem.ChatId, this.retryIntervalInSeconds).ConfigureAwait(false);
            }

            return conversationItem;
        }

        /// <inheritdoc/>
        public async Task<CacheRecord?> PeekItemAsync()
        {
            var conversationItem = await this.databaseLazy.Value.PeekAsync().ConfigureAwait(false);
            return conversationItem;
        }

        /// <inheritdoc/>
        public async Task<bool> ContainsAsync(Func<CacheRecord, bool> predicate)
        {
            var contains = await this.databaseLazy.Value.ContainsAsync(predicate).ConfigureAwait(false);
            return contains;
        }

        private void OnItemQueued()
        {
            // The null-conditional call makes a missing processor a no-op.
            this.notifierLazy.Value?.NotifyItemQueued();
        }

        private void OnQueueEmpty()
        {
            this.notifierLazy.Value?.NotifyQueueEmpty();
        }
    }
}
