using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;

namespace App.Claims
{
    /// <summary>
    /// Claims cache, and the caller who resolves it must dispose it. claimHeaderCount limits how
    /// many headers are returned. Setting clearAll true clears the claims before they are read.
    /// GetClaimDetailAsync can bypass cached detail when refreshCache is true. UpdateCacheAsync
    /// takes a nullable member ID. UpdateCacheWithCombinedClaimAsync overwrites the entry entirely
    /// instead of merging, and returns the claim now stored.
    /// </summary>
    public interface IClaimCache : IDisposable
    {
        /// <summary>
        /// Retrieve a list of claims from cache or synchronous request to the server.
        /// </summary>
        /// <param name="memberId"> The user's member ID. </param>
        /// <param name="claimHeaderCount"> The amount of claims to return. </param>
        /// <returns> Awaitable task of claim headers. </returns>
        Task<List<CachedHeaderClaim>> GetClaimsAsync(long memberId, int claimHeaderCount);

        /// <summary>
        /// Retrieve a list of claims from cache or synchronous request to the server.
        /// </summary>
        /// <param name="memberId"> The user's member ID. </param>
        /// <param name="claimHeaderCount"> The amount of claims to return. </param>
        /// <param name="clearAll"> Clear all claims. </param>
        /// <returns> Awaitable task of claim headers. </returns>
        Task<List<CachedHeaderClaim>> GetClaimsAsync(long memberId, int claimHeaderCount, bool clearAll);

        /// <summary>
        /// Retrieve a list of claims from cache or synchronous request to the server.
        /// </summary>
        /// <param name="memberId"> The user's member ID. </param>
        /// <param name="claimHeaderCount"> The amount of claims to return. </param>
        /// <param name="clearAll"> Clear all claims. </param>
        /// <param name="cancellationToken"> Cancellation token. </param>
        /// <returns> Awaitable task of claim headers. </returns>
        Task<List<CachedHeaderClaim>> GetClaimsAsync(long memberId, int claimHeaderCount, bool clearAll, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieve the claims information from cache use claim ID.
        /// </summary>
        /// <param name="claimId"> The claim's ID. </param>
        /// <param name="memberId"> The user's Member ID. </param>
        /// <param name="refreshCache"> Refresh claim detail cache. </param>
        /// <returns> Awaitable task of claim. </returns>
        Task<ClaimHeader> GetClaimDetailAsync(string claimId, long memberId, bool refreshCache = false);

        /// <summary>
        /// Updates the claim cache.
        /// </summary>
        /// <param name="claim"> The claim to update. </param>
        /// <param name="memberId"> The member ID. </param>
        /// <returns> The awaitable task. </returns>
        Task<ClaimHeader> UpdateCacheAsync(ClaimHeader claim, long? memberId);

        /// <summary>
        /// Replaces the claim cache with a new claim detail object. This is used when kick-starting the cache with
        /// a different object type when a claim is selected from the claim processing page.
        /// </summary>
        /// <param name="claim">The claim to set.</param>
        /// <returns>The overwritten claim cache.</returns>
        Task<ClaimHeader> UpdateCacheWithCombinedClaimAsync(ClaimHeader claim);
    }
}
