using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Queue whose items can be retried.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public interface IRetryableQueue<T>
    {
        /// <summary>
        /// Maximums the retries.
        /// </summary>
        /// <value>The maximum retries.</value>
        int MaxRetries { get; }

        /// <summary>
        /// Gets the time to next item.
        /// </summary>
        /// <returns>Task TimeSpan.</returns>
        Task<TimeSpan?> TimeToNextItemAsync();

        /// <summary>
        /// Containses the specified item.
        /// </summary>
        /// <param name="processingId">The processing identifier.</param>
        /// <returns>Task bool.</returns>
        Task<bool> ContainsAsync(Guid processingId);

        /// <summary>
        /// Clears this instance.
        /// </summary>
        /// <returns>Task.</returns>
        Task ClearAsync();

        /// <summary>
        /// Counts this instance.
        /// </summary>
        /// <returns>Task int.</returns>
        Task<int> CountAsync();

        /// <summary>
        /// Counts the available.
        /// </summary>
        /// <returns>Task int.</returns>
        Task<int> AvailableCountAsync();

        /// <summary>
        /// Pops from queue.
        /// </summary>
        /// <returns>T.</returns>
        Task<T> PopAsync();

        /// <summary>
        /// Peeks from queue.
        /// </summary>
        /// <returns>Data Task T.</returns>
        Task<T> PeekAsync();

        /// <summary>
        /// pushes a item asynchronous.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Data Task T.</returns>
        Task<T> PushAsync(T item);

        /// <summary>
        /// Removes the item asynchronous.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Task.</returns>
        Task RemoveItemAsync(T item);

        /// <summary>
        /// Removes the asynchronous.
        /// </summary>
        /// <param name="processingId">The processing identifier.</param>
        /// <returns>Task.</returns>
        Task RemoveItemAsync(Guid processingId);

        /// <summary>
        /// Incs the asynchronous.
        /// </summary>
        /// <param name="processingId">The processing identifier.</param>
        /// <param name="maxRetry">The maximum retry.</param>
        /// <returns>Task bool.</returns>
        Task<bool> IncrementRetryAndDelayAsync(Guid processingId, int maxRetry);

        /// <summary>
        /// Any the asynchronous.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>Task bool.</returns>
        Task<bool> ContainsAsync(Func<T, bool> user);
    }
}
