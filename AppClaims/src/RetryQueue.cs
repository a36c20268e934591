/*
 * Wraps a lazily resolved retry store behind IPersistentQueue, adding observer notifications and a
 * retry delay. Both QueueAsync overloads wrap the payload in a TypeReference with the request id
 * as Alias, push it, then tell the observer an item was queued. PopItemAsync takes the next item
 * and records a retry and delay on it before returning it. RemoveAsync tells the observer when the
 * store becomes empty.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class RetryQueue : IPersistentQueue
    {
        private readonly Lazy<IRetryQueue<TypeReference>> queue;
        private readonly Lazy<IJobQueueProcessor> queueObserver;
        /// <summary>
        /// Seconds passed to the store on each pop; defaults to 3600.
        /// </summary>
        private readonly int retryDelaySeconds;

        public RetryQueue(Lazy<IRetryQueue<TypeReference>> queue, Lazy<IJobQueueProcessor> queueObserver, int retryDelaySeconds = 3600)
        {
            this.queue = queue;
            this.queueObserver = queueObserver;
            this.retryDelaySeconds = retryDelaySeconds;
        }

        public async Task<bool> IsEmptyAsync()
        {
            var count = await this.queue.Value.CountAsync().ConfigureAwait(false);
            return count == 0;
        }

        public Task<TimeSpan?> TimeToNextItemAsync() => this.queue.Value.TimeToNextItemAsync();

        public Task<bool> ContainsAsync(Guid id) => this.queue.Value.ContainsAsync(id);

        public async Task<Guid> QueueAsync(IBackgroundJobHandler item, string? requestId = null)
        {
            var queueItem = new TypeReference(item, null)
            {
                Alias = requestId,
            };

            // The returned id comes from the item the store hands back, not the one built here.
            queueItem = await this.queue.Value.PushAsync(queueItem).ConfigureAwait(false);
            this.NotifyItemQueued();

            return queueItem.Id;
        }

        public async Task<Guid> QueueAsync(string content, string? requestId = null)
        {
            var queueItem = new TypeReference(content, null)
            {
                Alias = requestId,
            };

            queueItem = await this.queue.Value.PushAsync(queueItem).ConfigureAwait(false);
            this.NotifyItemQueued();

            return queueItem.Id;
        }

        public async Task RemoveAsync(Guid id)
        {
            await this.queue.Value.RemoveItemAsync(id).ConfigureAwait(false);

            // Emptiness is checked only here, so popping the last item never fires the empty
            // notification.
            if (await this.queue.Value.CountAsync().ConfigureAwait(false) == 0)
            {
                this.NotifyQueueEmpty();
            }
        }

        public async Task<TypeReference?> PopItemAsync(bool preferAtomic = false)
        {
            // The stack pop is used only when the caller asks for it and the store implements
            // IAsyncStack.
            var queueItem = preferAtomic && this.queue.Value is IAsyncStack<TypeReference> stack
                ? await stack.PopAsync().ConfigureAwait(false)
                : await this.queue.Value.PopAsync().ConfigureAwait(false);

            // A null result means nothing was taken, so no retry is recorded.
            if (queueItem is not null)
            {
                await this.queue.Value.IncrementRetryAndDelayAsync(queueItem.Id, this.retryDelaySeconds).ConfigureAwait(false);
            }

            return queueItem;
        }

        public Task<TypeReference?> PeekItemAsync() => this.queue.Value.PeekAsync();

        public async Task<bool> ContainsAsync(Func<TypeReference, bool> predicate) => await this.queue.Value.ContainsAsync(predicate).ConfigureAwait(false);

        /// <summary>
        /// The null check covers only the Lazy wrapper; reading Value creates the observer on first
        /// use.
        /// </summary>
        private void NotifyItemQueued() => this.queueObserver?.Value.NotifyItemQueued();

        private void NotifyQueueEmpty() => this.queueObserver?.Value.NotifyQueueEmpty();
    }
}
