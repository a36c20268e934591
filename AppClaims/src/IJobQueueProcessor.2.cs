using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Processes the job queue.
    /// </summary>
    public interface IJobQueueProcessor
    {
        /// <summary>
        /// Processes the foreground queue now.
        /// </summary>
        /// <returns>Task.</returns>
        Task<QueueResult> ProcessForegroundQueueNowAsync();

        /// <summary>
        /// Processes the foreground queue now, with cancellation.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task<QueueResult> ProcessForegroundQueueNowAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Notifies the queue empty.
        /// </summary>
        void NotifyQueueEmpty();

        /// <summary>
        /// Processes the queue now asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        Task<QueueResult> ProcessBackgroundQueueNowAsync();
        
        /// <summary>
        /// Processes the background queue now, with cancellation.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task<QueueResult> ProcessBackgroundQueueNowAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Notify when a item has been queued.
        /// </summary>
        void NotifyItemQueued();

        /// <summary>
        /// Gets the pending items interval.
        /// </summary>
        /// <value>The pending items interval.</value>
        TimeSpan PendingItemsInterval { get; }
    }
}
