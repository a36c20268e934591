/*
 * Claim cache contract keyed by membership number. List reads take a count, an optional
 * forceRefresh flag and an optional cancellation token. Detail reads take a claim id, and the
 * update methods return a ClaimHeader. It extends IDisposable, so whoever owns an instance must
 * dispose it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;

namespace App.Claims
{
    internal interface IClaimsCache : IDisposable
    {
        Task<List<CachedHeaderClaim>> GetClaimsAsync(long membershipNumber, int count);

        Task<List<CachedHeaderClaim>> GetClaimsAsync(long membershipNumber, int count, bool forceRefresh);

        Task<List<CachedHeaderClaim>> GetClaimsAsync(long membershipNumber, int count, bool forceRefresh, CancellationToken cancellationToken);

        Task<ClaimHeader> GetClaimDetailAsync(string claimId, long membershipNumber, bool forceRefresh = false);

        Task<ClaimHeader> UpdateCacheAsync(ClaimHeader claim, long? membershipNumber);

        Task<ClaimHeader> UpdateCacheWithCombinedClaimAsync(ClaimHeader claim);
    }
}
