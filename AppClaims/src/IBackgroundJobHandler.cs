/*
 * Handles queued jobs in the background or the foreground, each call getting the job's id, its
 * payload string and a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IBackgroundJobHandler
    {
        Type ContainerLookup { get; }
        Task OnBackgroundProcessJobAsync(Guid jobId, string payload, CancellationToken cancellationToken);
        /// <summary>
        /// The error callbacks get only the payload, not the job id, and return a JobErrorAction:
        /// Retry, Discard or Defer.
        /// </summary>
        Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string payload, CancellationToken cancellationToken);
        Task OnForegroundProcessJobAsync(Guid jobId, string payload, CancellationToken cancellationToken);
        Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string payload, CancellationToken cancellationToken);
    }
}
