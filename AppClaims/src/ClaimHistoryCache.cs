namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Essentials.Enums;
    using Bravavel.Mobile.MyBravavel.Core.Helpers;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
    using Bravavel.Mobile.MyBravavel.Core.Services.Common;
    using Bravavel.Mobile.MyBravavel.Core.Services.Implementations.Common;
    using Bravavel.Mobile.MyBravavel.Core.Services.Interfaces.Claims;
    using Bravavel.Mobile.MyBravavel.Core.Services.MembershipKey;
    using Bravavel.Mobile.MyBravavel.Core.Services.Payment;

    internal sealed class ClaimHistoryCache : IClaimsCache, IDisposable
    {
        /// <summary>
        /// Placeholder {0} is the person ID, so each member has a separate list of claim summaries.
        /// </summary>
        private const string ClaimHeaderKey = "mybupa.history.header.{0}";
        /// <summary>
        /// Placeholders are the claim number and then the person ID, so one claim number is cached
        /// once per person.
        /// </summary>
        private const string ClaimDetailKey = "mybupa.history.detail.{0}.{1}";

        private readonly Lazy<ICacheService> myBravavelCacheService;
        private readonly Lazy<MembershipService> libSessionManager;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<ILoggingService> logger;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        /// <summary>
        /// Every request takes this source's token when it starts. The message handler replaces the
        /// source, so only requests already running are cancelled.
        /// </summary>
        private CancellationTokenSource claimsCancellationTokenSource = new CancellationTokenSource();

        public ClaimHistoryCache(
            Lazy<ICacheService> myBravavelCacheService,
            Lazy<MembershipService> libSessionManager,
            Lazy<IClaimApi> claimApi,
            Lazy<ILoggingService> logger,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            this.myBravavelCacheService = myBravavelCacheService;
            this.libSessionManager = libSessionManager;
            this.claimApi = claimApi;
            this.logger = logger;
            this.sharedMessenger = sharedMessenger;

            // Registers for the message in the constructor. Dispose removes the registration.
            this.RegisterLogoutEvent();
        }

        /// <summary>
        /// Read on every call, so a change to the session is seen straight away. When this is null,
        /// no request is made.
        /// </summary>
        private long? MembershipId => this.libSessionManager.Value.MembershipId;

        /// <summary>
        /// Gets a list of claims stored in our cache that matches a given year.
        /// </summary>
        /// <param name="personId">Unique ID for the member.</param>
        /// <param name="year">The year of which has to be searched against the date submitted.</param>
        /// <returns>Taks.</returns>
        public Task<List<CachedHeaderClaim>> GetClaimsAsync(long personId, int year)
        {
            return this.GetClaimsAsync(personId, year, false);
        }

        /// <summary>
        /// Gets a list of claims stored in our cache that matches a given year.
        /// </summary>
        /// <param name="personId">Unique ID for the member.</param>
        /// <param name="year">The year of which has to be searched against the date submitted.</param>
        /// <param name="includeCreatedFromDocument">Flag value true if you need include created from document.</param>
        /// <returns>Taks.</returns>
        public Task<List<CachedHeaderClaim>> GetClaimsAsync(long personId, int year, bool includeCreatedFromDocument)
        {
            return this.GetClaimsAsync(personId, year, includeCreatedFromDocument, CancellationToken.None);
        }

        /// <summary>
        /// Gets a list of claims stored in our cache that matches a given year.
        /// </summary>
        /// <param name="personId">Unique ID for the member.</param>
        /// <param name="year">The year of which has to be searched against the date submitted.</param>
        /// <param name="includeCreatedFromDocument">Flag value true if you need include created from document.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Taks.</returns>
        public async Task<List<CachedHeaderClaim>> GetClaimsAsync(long personId, int year, bool includeCreatedFromDocument, CancellationToken cancellationToken)
        {
            // With includeCreatedFromDocument set, the summary list is expired and fetched again,
            // and the cached assessing statuses are expired too.
            var cachedHeaderClaims = await this.GetCachedHeaderClaimsAsync(personId, cancellationToken, includeCreatedFromDocument);
            // Checked again after the await, so a token cancelled during the load throws instead
            // of returning data.
            cancellationToken.ThrowIfCancellationRequested();

            // A null list, which happens when there is no membership ID, becomes an empty list.
            // The year is compared with DateSubmitted only.
            return cachedHeaderClaims?.Where(claim => claim.DateSubmitted.Year == year).ToList() ?? new List<CachedHeaderClaim>();
        }

        /// <summary>
        /// Gets a specific claim detail.
        /// </summary>
        /// <param name="claimNumber">The claim number.</param>
        /// <param name="personId">The person identifier.</param>
        /// <param name="forceRefresh">if set to <c>true</c> the cached detail is expired first.</param>
        /// <returns>A task.</returns>
        public async Task<ClaimHeader> GetClaimDetailAsync(string claimNumber, long personId, bool forceRefresh = false)
        {
            var cacheKey = string.Format(ClaimDetailKey, claimNumber, personId);

            // Expiring first makes the GetAsync call below run the loader instead of returning the
            // stored detail.
            if (forceRefresh)
            {
                await this.myBravavelCacheService.Value.SetExpiredAsync(cacheKey);
            }

            return await this.myBravavelCacheService.Value.GetAsync(cacheKey, () => this.LoadClaimDetailAsync(personId, claimNumber));
        }

        /// <summary>
        /// Updates the cache with a given claim detail.
        /// </summary>
        /// <param name="cachedDetailClaim">The cached detail claim to update.</param>
        /// <param name="personId">The person identifier.</param>
        /// <returns>A task.</returns>
        public async Task<ClaimHeader> UpdateCacheAsync(ClaimHeader cachedDetailClaim, long? personId)
        {
            if (cachedDetailClaim is null)
            {
                return null;
            }

            // A null person ID becomes 0, so the header and detail are stored under person 0.
            var personIdValue = personId ?? default;

            await this.UpdateClaimsHeaderCacheAsync(cachedDetailClaim, personIdValue);
            await this.UpdateClaimDetailCacheAsync(cachedDetailClaim, personIdValue);

            // Reads back through the cache so the caller gets what the cache now holds for that
            // key.
            return await this.GetClaimDetailAsync(cachedDetailClaim.ClaimNumber, personIdValue);
        }

        /// <summary>
        /// Updates the cache with a given claim detail.
        /// </summary>
        /// <param name="cachedDetailClaim">The cached detail claim to update.</param>
        /// <returns>A task.</returns>
        public async Task<ClaimHeader> UpdateCacheWithCombinedClaimAsync(ClaimHeader cachedDetailClaim)
        {
            // One entry per distinct member suffix. A null Items list skips the loop and returns
            // the input unchanged.
            var eachClaimMembers = cachedDetailClaim.Items?.Select(eachClaim => eachClaim.Suffix).Distinct();

            if (eachClaimMembers != null)
            {
                foreach (var claimMemberId in eachClaimMembers)
                {
                    // Builds a copy that holds only this member's items, with totals summed from
                    // those items.
                    var memberClaim = this.UpdateClaimDetailWithClaimAuthorisedFee(cachedDetailClaim, claimMemberId);
                    var personId = this.GetPersonIdByMemberSuffix(claimMemberId);

                    // Suffixes that match no member with claims authority are skipped, and nothing
                    // is cached for them.
                    if (personId != null)
                    {
                        await this.UpdateClaimsHeaderCacheAsync(memberClaim, personId.Value);
                        // The detail key stores the whole combined claim. Only the header entry
                        // uses the per-member copy.
                        await this.UpdateClaimDetailCacheAsync(cachedDetailClaim, personId);
                    }
                }
            }

            return cachedDetailClaim;
        }

        /// <summary>
        /// This will dispose the registered messages.
        /// </summary>
        public void Dispose()
        {
            this.sharedMessenger.Value.Unregister<AuthorityChangedMessage>(this);
        }

        private async Task<List<CachedHeaderClaim>> GetCachedHeaderClaimsAsync(long personId, CancellationToken cancellationToken, bool includeCreatedFromDocument)
        {
            var cacheKey = string.Format(ClaimHeaderKey, personId);

            // Expired before the read, so GetAsync below calls FetchClaimsHistoryAsync again.
            if (includeCreatedFromDocument)
            {
                await this.myBravavelCacheService.Value.SetExpiredAsync(cacheKey);
            }

            // Checked before the load, because expiring the entry is not cancellable.
            cancellationToken.ThrowIfCancellationRequested();

            var cachedHeaderClaims = await this.myBravavelCacheService.Value.GetAsync(cacheKey, () => this.FetchClaimsHistoryAsync(personId));
            cancellationToken.ThrowIfCancellationRequested();

            if (includeCreatedFromDocument)
            {
                // Runs only on the refresh path. It expires the assessing status for every claim
                // in the list, not just cancelled or denied ones.
                await this.FilterCancelledOrDeniedClaimsWithDocumentStatus(cachedHeaderClaims, personId);
                cancellationToken.ThrowIfCancellationRequested();
            }

            return cachedHeaderClaims;
        }

        private async Task<List<CachedHeaderClaim>> FetchClaimsHistoryAsync(long personId)
        {
            // Returns null, not an empty list. GetClaimsAsync turns that into an empty result.
            if (this.MembershipId is null)
            {
                return null;
            }

            var newClaimHistory = new List<CachedHeaderClaim>();

            try
            {
                // Takes the current token. A later message cancels this request but not requests
                // that start after it.
                var cancellationToken = this.claimsCancellationTokenSource.Token;
                var result = await this.claimApi.Value.GetClaimHistoryAsync(this.MembershipId.Value, personId, cancellationToken);
                // A null response leaves the list empty.
                if (result is not null)
                {
                    newClaimHistory = result.Select(claimHistory => new CachedHeaderClaim(claimHistory)).ToList();
                }
            }
            catch (OperationCanceledException)
            {
                // Pending calls are cancelled when the registered message arrives.
            }
            catch (Exception exception)
            {
                await this.logger.Value.LogHandledExceptionAsync(exception);
            }

            return newClaimHistory;
        }

        private async Task<ClaimHeader> LoadClaimDetailAsync(long personId, string claimNumber)
        {
            if (this.MembershipId is null)
            {
                return null;
            }

            // Stays null on cancellation or failure.
            ClaimHeader result = null;

            try
            {
                var cancellationToken = this.claimsCancellationTokenSource.Token;
                result = await this.claimApi.Value.GetClaimDetailAsync(
                   this.MembershipId.Value,
                   personId,
                   claimNumber,
                   cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Pending calls are cancelled when the registered message arrives.
            }
            catch (Exception exception)
            {
                await this.logger.Value.LogHandledExceptionAsync(exception);
            }

            return result;
        }

        private async Task UpdateClaimsHeaderCacheAsync(ClaimHeader cachedDetailClaim, long personId)
        {
            // The new summary is built from the detail through UpdateFrom.
            var cachedHeaderClaim = new CachedHeaderClaim();
            cachedHeaderClaim.UpdateFrom(cachedDetailClaim);

            // Uses CancellationToken.None and no refresh. A missing list starts empty.
            var cachedHeaderClaims = await this.GetCachedHeaderClaimsAsync(personId, CancellationToken.None, false) ?? new List<CachedHeaderClaim>();
            // Any entry with the same claim number is replaced by the new summary.
            cachedHeaderClaims.RemoveAll(claim => claim?.Number == cachedHeaderClaim.Number);
            cachedHeaderClaims.Add(cachedHeaderClaim);

            var cacheKey = string.Format(ClaimHeaderKey, personId);

            await this.myBravavelCacheService.Value.SetAsync(cacheKey, cachedHeaderClaims);
        }

        private Task UpdateClaimDetailCacheAsync(ClaimHeader cachedDetailClaim, long? personId)
        {
            // A null person ID formats as an empty string in the key. This differs from the 0 used
            // for the header key.
            var cacheKey = string.Format(ClaimDetailKey, cachedDetailClaim.ClaimNumber, personId);

            return this.myBravavelCacheService.Value.SetAsync(cacheKey, cachedDetailClaim);
        }

        private ClaimHeader UpdateClaimDetailWithClaimAuthorisedFee(ClaimHeader cachedDetailClaim, int suffix)
        {
            var selectedClaims = cachedDetailClaim.Items.Where(x => x.Suffix == suffix).ToList();
            // Null amounts count as 0. For example, billed amounts 10, null and 5 give a total of
            // 15.
            decimal billedAmount = 0, benefitPaid = 0;

            foreach (var item in selectedClaims)
            {
                billedAmount += item.BilledAmount ?? 0;
                benefitPaid += item.BenefitPaid ?? 0;
            }

            // The copy keeps the parent status but replaces the claimant suffix, the items and
            // both totals.
            return new ClaimHeader(cachedDetailClaim)
            {
                ClaimantSuffix = suffix,
                Items = selectedClaims.ToArray(),
                Status = cachedDetailClaim.Status,
                TotalFeeCharged = billedAmount,
                TotalBenefitPaid = benefitPaid
            };
        }

        private long? GetPersonIdByMemberSuffix(int suffix)
        {
            // A null member list or no matching suffix both give null.
            var selectedClaim = this.libSessionManager.Value.MembersWithClaimsAuthorityFor?.FirstOrDefault(f => f.PersonSuffix == suffix);
            if (selectedClaim is null)
            {
                return null;
            }

            return selectedClaim?.PersonId;
        }

        /// <summary>
        /// Cancels pending claim requests whenever the registered message is received.
        /// </summary>
        private void RegisterLogoutEvent()
        {
            this.sharedMessenger.Value.Register<AuthorityChangedMessage>(
                this,
                (r, m) =>
                {
                    // Cancel runs before the swap, so requests that hold the old token stop.
                    // Requests made afterwards get the new source.
                    this.claimsCancellationTokenSource?.Cancel();
                    this.claimsCancellationTokenSource = new CancellationTokenSource();
                });
        }

        // Expires the cached assessing status of each claim in the list.
        private async Task FilterCancelledOrDeniedClaimsWithDocumentStatus(List<CachedHeaderClaim> cachedHeaderClaims, long personId)
        {
            // The expiries run at the same time, and the method waits for all of them.
            var expireTasks = new List<Task>();

            foreach (var claim in cachedHeaderClaims ?? new List<CachedHeaderClaim>())
            {
                // Null entries in the list are skipped.
                if (claim != null)
                {
                    // The key comes from ApiPath.ClaimAssessingStatus, with the claim number and
                    // then the person ID.
                    var cacheClaimAssessingStatusKey = string.Format(ApiPath.ClaimAssessingStatus, claim.Number, personId);
                    expireTasks.Add(this.myBravavelCacheService.Value.SetExpiredAsync(cacheClaimAssessingStatusKey));
                }
            }

            await Task.WhenAll(expireTasks);
        }
    }
}
