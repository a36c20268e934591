using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Handles queued jobs.
    /// </summary>
    public interface IBackgroundJobHandler
    {
        /// <summary>
        /// </summary>
        /// <value>The type of the container lookup.</value>
        Type ContainerLookup { get; }

        /// <summary>
        /// </summary>
        /// <param name="processingId">The processing identifier.</param>
        /// <param name="dataToProcess">The data to process.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task OnBackgroundProcessJobAsync(Guid processingId, string dataToProcess, CancellationToken cancellationToken);

        /// <summary>
        /// </summary>
        /// <param name="dataToProcess">The data to process.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task JobErrorKind.</returns>
        Task<JobErrorKind> OnBackgroundProcessJobErrorAsync(string dataToProcess, CancellationToken cancellationToken);

        /// <summary>
        /// </summary>
        /// <param name="processingId">The processing identifier.</param>
        /// <param name="dataToProcess">The data to process.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task OnForegroundProcessJobAsync(Guid processingId, string dataToProcess, CancellationToken cancellationToken);

        /// <summary>
        /// </summary>
        /// <param name="dataToProcess">The data to process.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task JobErrorKind.</returns>
        Task<JobErrorKind> OnForegroundProcessJobErrorAsync(string dataToProcess, CancellationToken cancellationToken);
    }
}
