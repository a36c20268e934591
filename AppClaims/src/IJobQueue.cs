using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Persistent list of queued jobs.
    /// </summary>
    public interface IJobQueue
    {
        /// <summary>
        /// Determines whether the queue is empty.
        /// </summary>
        /// <returns>Task.</returns>
        Task<bool> IsEmptyAsync();

        /// <summary>
        /// Gets the time to next item.
        /// </summary>
        /// <returns>Task TimeSpan.</returns>
        Task<TimeSpan?> TimeToNextItemAsync();

        /// <summary>
        /// Queues the asynchronous.
        /// </summary>
        /// <param name="processingItem">The processing item.</param>
        /// <param name="additionalData">The additional data.</param>
        /// <returns>Task Guid.</returns>
        Task<Guid> QueueAsync(IBackgroundJobHandler processingItem, string additionalData = null);

        /// <summary>
        /// Queues the asynchronous.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="additionalData">The additional data.</param>
        /// <returns>Task Guid.</returns>
        Task<Guid> QueueAsync(string type, string additionalData = null);

        /// <summary>
        /// Removes the asynchronous.
        /// </summary>
        /// <param name="processingId">Processing Id</param>
        /// <returns>Task.</returns>
        Task RemoveAsync(Guid processingId);

        /// <summary>
        /// Pops the item asynchronous.
        /// </summary>
        /// <param name="peek">if set to <c>true</c> [peek].</param>
        /// <returns>Task CacheRecord.</returns>
        Task<CacheRecord> PopItemAsync(bool peek = false);

        /// <summary>
        /// Peeks the item asynchronous.
        /// </summary>
        /// <returns>Task CacheRecord.</returns>
        Task<CacheRecord> PeekItemAsync();

        /// <summary>
        /// Containses the asynchronous.
        /// </summary>
        /// <param name="processingId">The processing identifier.</param>
        /// <returns>Task bool.</returns>
        Task<bool> ContainsAsync(Guid processingId);

        /// <summary>
        /// Containses the asynchronous.
        /// </summary>
        /// <param name="func">The function.</param>
        /// <returns>Task bool.</returns>
        Task<bool> ContainsAsync(Func<CacheRecord, bool> func);
    }
}
