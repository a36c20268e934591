using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Extras usage per member, served from the cache unless refreshCache forces a new request.
    /// Each single-member overload has a matching multi-member overload that takes member IDs, and
    /// the multi-member versions return one summary sequence. InvalidateAsync drops the cached
    /// usage so the next get fetches fresh data. The ID type here is int, while other claim
    /// services in this code use long.
    /// </summary>
    public interface IExtrasUsageService
    {
        /// <summary>
        /// Retrieves the extras usage from the cache or does a request.
        /// </summary>
        /// <param name="memberId">The user's ID.</param>
        /// <returns>An awaitable task.</returns>
        Task<ServiceSummary> GetExtrasUsageAsync(int memberId);

        /// <summary>
        /// Retrieves the extras usage from the cache or does a request.
        /// </summary>
        /// <param name="memberId">The user's ID.</param>
        /// <param name="refreshCache"> Irrespective of cache, refresh the data. </param>
        /// <returns>An awaitable task.</returns>
        Task<ServiceSummary> GetExtrasUsageAsync(int memberId, bool refreshCache);

        /// <summary>
        /// Retrieves the extras usage from the cache or does a request.
        /// </summary>
        /// <param name="memberId">The user's ID.</param>
        /// <param name="refreshCache"> Irrespective of cache, refresh the data. </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <returns>An awaitable task.</returns>
        Task<ServiceSummary> GetExtrasUsageAsync(int memberId, bool refreshCache, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the extras usage from the cache or does a request.
        /// </summary>
        /// <param name="memberIds"> The members to get information for. </param>
        /// <returns> An awaitable task. </returns>
        Task<IEnumerable<ServiceSummary>> GetExtrasUsageAsync(IEnumerable<int> memberIds);

        /// <summary>
        /// Retrieves the extras usage from the cache or does a request.
        /// </summary>
        /// <param name="memberIds"> The members to get information for. </param>
        /// <param name="refreshCache"> Irrespective of cache, refresh the data. </param>
        /// <returns> An awaitable task. </returns>
        Task<IEnumerable<ServiceSummary>> GetExtrasUsageAsync(IEnumerable<int> memberIds, bool refreshCache);

        /// <summary>
        /// Retrieves the extras usage from the cache or does a request.
        /// </summary>
        /// <param name="memberIds"> The members to get information for. </param>
        /// <param name="refreshCache"> Irrespective of cache, refresh the data. </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <returns> An awaitable task. </returns>
        Task<IEnumerable<ServiceSummary>> GetExtrasUsageAsync(IEnumerable<int> memberIds, bool refreshCache, CancellationToken cancellationToken);

        /// <summary>
        /// Invalidates cached information.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task InvalidateAsync(int memberId);

        /// <summary>
        /// Invalidates cached information.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task InvalidateAsync(IEnumerable<int> memberIds);
    }
}
