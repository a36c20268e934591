namespace App.Claims
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Source of search results.
    /// </summary>
    public interface ISearchResultsSource
    {
        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <param name="requestId">Request identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The results.</returns>
        Task<OperationResult> GetResultsAsync(long requestId, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Receives the start and end of a search.
    /// </summary>
    public interface ISearchLifecycle
    {
        /// <summary>
        /// Called when a search started.
        /// </summary>
        /// <returns>A task representing the asynchronous task.</returns>
        Task SearchStartedAsync();

        /// <summary>
        /// Called when a search ended.
        /// </summary>
        /// <param name="source">The results source.</param>
        /// <param name="pages">The pages.</param>
        /// <returns>A task representing the asynchronous task.</returns>
        Task SearchEndedAsync(ISearchResultsSource source, int? pages);
    }
}
