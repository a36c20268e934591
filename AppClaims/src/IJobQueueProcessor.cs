/*
 * Runs the job queues on demand, and is told when items are queued or when the queue empties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IJobQueueProcessor
    {
        TimeSpan PendingItemsInterval { get; }
        void NotifyItemQueued();
        void NotifyQueueEmpty();
        Task<ProcessResult> ProcessBackgroundQueueNowAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Each process call comes with and without a cancellation token, and reports Completed,
        /// Pending or Failed.
        /// </summary>
        Task<ProcessResult> ProcessBackgroundQueueNowAsync();
        Task<ProcessResult> ProcessForegroundQueueNowAsync(CancellationToken cancellationToken);
        Task<ProcessResult> ProcessForegroundQueueNowAsync();
    }
}
