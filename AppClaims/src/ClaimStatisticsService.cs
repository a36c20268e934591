/*
 * Serves the current membership's claim statistics through a shared cache and broadcasts them over
 * the messenger when the cache changes. GetStatisticsAsync asks the cache for a keyed snapshot and
 * passes LoadStatisticsAsync as the loader, which reads the membership session and calls the claim
 * API. RefreshStatisticsAsync does not load anything itself; it only marks a cache key expired.
 * The constructor subscribes to the cache's change event, so a ClaimSnapshot stored under the
 * watched key is sent as a DestinationHolder message.
 */
namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using CommunityToolkit.Mvvm.Messaging;

    /// <summary>
    ///     Loads, caches and publishes the claim statistics of the current membership.
    /// </summary>
    internal sealed class ClaimStatisticsService : IStatisticsService
    {
        private readonly Lazy<ICacheService2> cacheService;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IMessenger> messenger;

        public ClaimStatisticsService(Lazy<ICacheService2> cacheService, Lazy<IMembershipSession> membershipSession, Lazy<IClaimApi> claimApi, Lazy<IMessenger> messenger)
        {
            this.cacheService = cacheService;
            this.membershipSession = membershipSession;
            this.claimApi = claimApi;
            this.messenger = messenger;
            // Reading Value here resolves the cache during construction, while the other lazy
            // dependencies stay unresolved until first use.
            this.cacheService.Value.ValueChanged += this.OnCacheValueChanged;
        }

        public async Task<ClaimSnapshot> GetStatisticsAsync()
        {
            return await this.cacheService.Value.GetAsync<ClaimSnapshot>(StringTable3.Get(59892), this.LoadStatisticsAsync);
        }

        public async Task RefreshStatisticsAsync()
        {
            await this.cacheService.Value.SetExpiredAsync(new string[] { StringTable3.Get(59844) });
        }

        private async Task<ClaimSnapshot> LoadStatisticsAsync()
        {
            var membershipId = this.membershipSession.Value.MembershipId;
            var loggedInPersonId = this.membershipSession.Value.Membership?.LoggedInPersonId;
            // Without both a membership id and a logged-in person id there is nothing to query, so
            // null is returned and the claim API is not called.
            if (!membershipId.HasValue || !loggedInPersonId.HasValue)
            {
                return null;
            }

            var summary = await this.claimApi.Value.GetClaimsStatisticsAsync(membershipId.Value, loggedInPersonId.Value, CancellationToken.None);
            // A null API summary also yields a null snapshot instead of an empty one.
            return summary != null ? new ClaimSnapshot(summary) : null;
        }

        private void OnCacheValueChanged(object sender, CacheChangedEventArgs e)
        {
            // The pattern match skips null values and values of other types stored under the
            // matching key.
            if (e.Key == StringTable3.Get(59876) && e.NewValue is ClaimSnapshot snapshot)
            {
                this.messenger.Value.Send(new DestinationHolder(this, snapshot));
            }
        }
    }
}
