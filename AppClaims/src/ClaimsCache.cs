/*
 * Caches a member's claim history headers and individual claim details in a local cache service,
 * loading them from the claims API when an entry is missing or expired. Reads pass through
 * GetClaimsAsync and GetClaimDetailAsync, and a forced refresh expires the relevant keys before
 * the cache is queried. The UpdateCache methods write in the other direction: each header is
 * merged into the member's history list and each detail is stored under its own key. A messenger
 * message cancels in-flight API loads by swapping the shared cancellation token source that the
 * loaders read. Combined claims are split by claimant suffix, and each suffix is mapped to a
 * person id from the membership session.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
    using CommunityToolkit.Mvvm.Messaging;

    internal sealed class ClaimsCache : IClaimCache, IDisposable
    {
        /// <summary>
        /// History lists are keyed by member person id alone, while details are keyed by claim
        /// number plus member person id, so the two kinds of entry never share a key.
        /// </summary>
        private const string CombinedClaimCacheKeyPrefix = "mybupa.history.header.{0}";
        private const string CombinedClaimCacheKeyPrefixWithClaimantSuffix = "mybupa.history.detail.{0}.{1}";
        /// <summary>
        /// Every dependency is lazy, so each service is resolved on first use. The messenger is the
        /// exception, because the constructor touches it.
        /// </summary>
        private readonly Lazy<ICacheService2> localCache;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IClaimApi> legacyClaimApi;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Replaced whenever a clear message arrives. Loaders read the token at call time, so only
        /// loads that are already running see a cancel.
        /// </summary>
        private CancellationTokenSource cacheCancellationTokenSource = new CancellationTokenSource();

        public ClaimsCache(
            Lazy<ICacheService2> localCache,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IClaimApi> legacyClaimApi,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMessenger> messenger)
        {
            this.localCache = localCache;
            this.membershipSession = membershipSession;
            this.legacyClaimApi = legacyClaimApi;
            this.exceptionLogger = exceptionLogger;
            this.messenger = messenger;
            // Registering here means this instance receives clear messages from construction until
            // Dispose unregisters it.
            this.RegisterMessenger();
        }

        /// <summary>
        /// When this is null, both loaders return null without calling the API.
        /// </summary>
        private long? SignedInMemberPersonId => this.membershipSession.Value.MembershipId;

        /// <inheritdoc />
        public void Dispose() => this.messenger.Value.Unregister<PlainWrapper>(this);

        /// <inheritdoc />
        public async Task<List<CachedHeaderClaim>> GetClaimsAsync(long memberPersonId, int year)
        {
            return await this.GetClaimsAsync(memberPersonId, year, false);
        }

        /// <inheritdoc />
        public async Task<List<CachedHeaderClaim>> GetClaimsAsync(long memberPersonId, int year, bool forceRefresh)
        {
            return await this.GetClaimsAsync(memberPersonId, year, forceRefresh, CancellationToken.None);
        }

        /// <inheritdoc />
        public async Task<List<CachedHeaderClaim>> GetClaimsAsync(long memberPersonId, int year, bool forceRefresh, CancellationToken cancellationToken)
        {
            // The token is only checked between steps. It is not passed to the cache or the API,
            // so a load that has started still runs to completion.
            var cachedClaimsArray = await this.RefreshClaimHistoryAsync(memberPersonId, cancellationToken, forceRefresh);
            cancellationToken.ThrowIfCancellationRequested();

            // Null comes back when no member is signed in. A caller then gets an empty list
            // instead.
            if (cachedClaimsArray == null)
            {
                return new List<CachedHeaderClaim>();
            }

            // Only the submission year is compared. For example, a history with claims from two
            // different years returns just the claims from the requested one.
            return cachedClaimsArray.Where(claim => claim.DateSubmitted.Year == year).ToList();
        }

        /// <inheritdoc/>
        public async Task<ClaimHeader> GetClaimDetailAsync(string claimNumber, long memberPersonId, bool forceRefresh = false)
        {
            var claimDetailPrefix = string.Format(CombinedClaimCacheKeyPrefixWithClaimantSuffix, claimNumber, memberPersonId);

            // Expiring first makes the following GetAsync call the loader instead of returning the
            // stale entry.
            if (forceRefresh)
            {
                await this.localCache.Value.SetExpiredAsync(claimDetailPrefix);
            }

            return await this.localCache.Value.GetAsync(claimDetailPrefix, () => this.LoadClaimDetailAsync(memberPersonId, claimNumber));
        }

        public async Task<ClaimHeader> UpdateCacheAsync(ClaimHeader claimDetail, long? accessingMemberPersonId)
        {
            if (claimDetail == null)
            {
                return null;
            }

            // A null accessing id becomes 0, so both the header and the detail are stored under
            // person id 0.
            var memberPersonId = accessingMemberPersonId.GetValueOrDefault();
            // The header is saved before the detail, and the detail is then read back through the
            // cache by the same key it was just written under.
            await this.SaveClaimAsync(claimDetail, memberPersonId);
            await this.SaveClaimDetailAsync(claimDetail, memberPersonId);

            return await this.GetClaimDetailAsync(claimDetail.ClaimNumber, memberPersonId, false);
        }

        public async Task<ClaimHeader> UpdateCacheWithCombinedClaimAsync(ClaimHeader combinedClaimDetail)
        {
            // Distinct is used so that each claimant suffix is split and saved once, however many
            // items share it.
            var claimSuffixes = combinedClaimDetail.Items?.Select(c => c.Suffix).Distinct();

            if (claimSuffixes != null)
            {
                foreach (var claimSuffix in claimSuffixes)
                {
                    var claimDetailBySuffix = this.GetClaimDetailForSuffix(combinedClaimDetail, claimSuffix);
                    // A suffix with no matching member in the session is skipped, so that part of
                    // the combined claim is not cached.
                    var personId = this.GetPersonIdForSuffix(claimSuffix);

                    if (personId.HasValue)
                    {
                        await this.SaveClaimAsync(claimDetailBySuffix, personId.Value);
                        await this.SaveClaimDetailAsync(combinedClaimDetail, personId);
                    }
                }
            }

            return combinedClaimDetail;
        }

        private void RegisterMessenger()
        {
            this.messenger.Value.Register<PlainWrapper>(this, this.OnClearClaimHistoryCache);
        }

        private void OnClearClaimHistoryCache(object recipient, PlainWrapper message)
        {
            // The null-conditional call tolerates a missing source. The replacement created on the
            // next line lets later loads run uncancelled.
            this.cacheCancellationTokenSource?.Cancel();
            this.cacheCancellationTokenSource = new CancellationTokenSource();
        }

        private async Task<List<CachedHeaderClaim>> RefreshClaimHistoryAsync(long memberPersonId, CancellationToken cancellationToken, bool forceRefresh)
        {
            var personPrefix = string.Format(CombinedClaimCacheKeyPrefix, memberPersonId);

            if (forceRefresh)
            {
                await this.localCache.Value.SetExpiredAsync(personPrefix);
            }

            // Checking before GetAsync avoids starting an API load once the caller has already
            // cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            var cachedClaims =
                await this.localCache.Value.GetAsync(personPrefix, () => this.LoadClaimHistoryAsync(memberPersonId));

            cancellationToken.ThrowIfCancellationRequested();
            // Without a forced refresh, the cached detail entries are left as they are.
            if (!forceRefresh)
            {
                return cachedClaims;
            }

            // Every detail key for the returned claims is expired, so later GetClaimDetailAsync
            // calls reload from the API.
            await this.ExpireClaimsAsync(cachedClaims, memberPersonId);
            cancellationToken.ThrowIfCancellationRequested();

            return cachedClaims;
        }

        private async Task<List<CachedHeaderClaim>> LoadClaimHistoryAsync(long memberPersonId)
        {
            // The signed-in member is the accessing person, and memberPersonId is the member whose
            // history is being read. Both are sent to the API.
            var accessingPersonId = this.SignedInMemberPersonId;

            if (!accessingPersonId.HasValue)
            {
                return null;
            }

            var cachedClaims = new List<CachedHeaderClaim>();

            try
            {
                // Reading the token here ties this load to the current source. A clear message
                // that arrives later cancels it, and the cancellation is swallowed below.
                var cancellationToken = this.cacheCancellationTokenSource.Token;
                var combinedClaimsArray = await this.legacyClaimApi.Value.GetClaimHistoryAsync(accessingPersonId.Value, memberPersonId, cancellationToken);
                if (combinedClaimsArray != null)
                {
                    // Each API record is wrapped in a CachedHeaderClaim. A null API result, an API
                    // failure or a cancellation all leave the empty list, so callers get an empty
                    // history rather than null.
                    cachedClaims = combinedClaimsArray.Select(cc => new CachedHeaderClaim(cc)).ToList();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
            }

            return cachedClaims;
        }

        private async Task<ClaimHeader> LoadClaimDetailAsync(long memberPersonId, string claimNumber)
        {
            var accessingPersonId = this.SignedInMemberPersonId;

            if (!accessingPersonId.HasValue)
            {
                return null;
            }

            // The detail stays null on cancellation or failure, and that null is what the cache
            // loader returns.
            ClaimHeader claimDetail = null;

            try
            {
                var cancellationTokenCurrent = this.cacheCancellationTokenSource.Token;
                claimDetail = await this.legacyClaimApi.Value.GetClaimDetailAsync(accessingPersonId.Value, memberPersonId, claimNumber, cancellationTokenCurrent);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
            }

            return claimDetail;
        }

        private async Task SaveClaimAsync(ClaimHeader claimDetail, long memberPersonId)
        {
            var cachedClaim = new CachedHeaderClaim();
            cachedClaim.UpdateFrom(claimDetail);

            // This reads the history through the cache and may load it from the API first, so the
            // new header is appended to the fetched list rather than to an empty one. Any entry
            // with the same claim number is replaced by the new header.
            var cachedClaims = await this.RefreshClaimHistoryAsync(memberPersonId, CancellationToken.None, false) ?? new List<CachedHeaderClaim>();
            // The null-conditional access allows null entries to sit in the cached list without
            // throwing.
            cachedClaims.RemoveAll(claim => claim?.Number == cachedClaim.Number);
            cachedClaims.Add(cachedClaim);

            var personPrefix = string.Format(CombinedClaimCacheKeyPrefix, memberPersonId);
            await this.localCache.Value.SetAsync(personPrefix, cachedClaims);
        }

        private async Task SaveClaimDetailAsync(ClaimHeader claimDetail, long? memberPersonId)
        {
            // A null person id formats as an empty segment, giving a key different from every
            // numbered one.
            var claimDetailPrefix = string.Format(CombinedClaimCacheKeyPrefixWithClaimantSuffix, claimDetail.ClaimNumber, memberPersonId);
            await this.localCache.Value.SetAsync(claimDetailPrefix, claimDetail);
        }

        private async Task ExpireClaimsAsync(List<CachedHeaderClaim> claims, long memberPersonId)
        {
            var tasks = new List<Task>();

            // A null history is treated as empty, so no keys are expired and WhenAll completes
            // immediately.
            foreach (var claim in claims ?? new List<CachedHeaderClaim>())
            {
                if (claim != null)
                {
                    // The keys match the detail entries written by SaveClaimDetailAsync, so a
                    // forced history refresh expires those entries too.
                    tasks.Add(this.localCache.Value.SetExpiredAsync(string.Format(CombinedClaimCacheKeyPrefixWithClaimantSuffix, claim.Number, memberPersonId)));
                }
            }

            // The expirations run concurrently, and the method finishes only once all of them have
            // completed.
            await Task.WhenAll(tasks);
        }

        private ClaimHeader GetClaimDetailForSuffix(ClaimHeader combinedClaimDetail, int claimSuffix)
        {
            var items = new List<ClaimItem3>();
            decimal totalFeeCharged = default(decimal);
            decimal totalBenefitPaid = default(decimal);

            // Items must be non-null here, which the caller ensures through its Items null check.
            // A null BilledAmount or BenefitPaid counts as zero. For example, billed amounts of
            // 100 and null with benefits of 80 and 20 give totals of 100 and 100.
            foreach (var item in combinedClaimDetail.Items.Where(i => i.Suffix == claimSuffix))
            {
                totalFeeCharged += item.BilledAmount.GetValueOrDefault();
                totalBenefitPaid += item.BenefitPaid.GetValueOrDefault();
                items.Add(item);
            }

            // The copy keeps the combined claim's other fields but swaps in this suffix's items
            // and recalculated totals.
            return new ClaimHeader(combinedClaimDetail)
            {
                ClaimantSuffix = claimSuffix,
                Items = items.ToArray(),
                Status = combinedClaimDetail.Status,
                TotalFeeCharged = totalFeeCharged,
                TotalBenefitPaid = totalBenefitPaid,
            };
        }

        private long? GetPersonIdForSuffix(int claimSuffix)
        {
            // The first member with a matching suffix wins. If the authority list is null or
            // nothing matches, the method returns null.
            var person = this.membershipSession.Value.MembersWithClaimsAuthorityFor?.FirstOrDefault(p => p.PersonSuffix == claimSuffix);

            if (person == null)
            {
                return null;
            }

            return person.PersonId;
        }
    }
}
