/*
 * Helpers for the authentication service's per-membership session state and analytics. Sessions
 * are keyed by membership id plus person suffix, and each key maps to one lock provider in
 * sessionCache. ClearAllAsync tears all of that down: it clears the held token, cancels every open
 * cancellation source and empties both dictionaries. The other helpers check policy responses, log
 * session events, read idle-time settings and navigate home.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        /// <summary>
        /// Static, so every instance shares these two semaphores; an initial count of 1 lets only
        /// one caller hold each at a time.
        /// </summary>
        private static readonly SemaphoreSlim loginLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim refreshLock = new SemaphoreSlim(1);

        private AsyncLockProvider GetOrCreateSession(long membershipId, int personId)
        {
            // Reuses an existing key whose membership id and suffix match, so that for (100, 2)
            // the stored key is found again instead of a new one being built.
            var parameters = sessionCache.Keys.FirstOrDefault(r => r.MembershipId == membershipId && r.Suffix == personId)
                             ?? new MembershipKey(membershipId, personId);

            // GetOrAdd returns the stored provider if present; only a missing key gets a new one.
            return sessionCache.GetOrAdd(parameters, _ => new AsyncLockProvider());
        }

        private Task ClearAllAsync()
        {
            sessionTokenHolder.Clear();

            // Copies the entries, so cancelling runs over the copy rather than the live
            // collection.
            List<KeyValuePair<MembershipKey, CancellationTokenSource>> openTokens = cancellationSources.ToList();

            openTokens.ForEach(kvp => kvp.Value.Cancel());

            cancellationSources.Clear();
            sessionCache.Clear();

            return Task.CompletedTask;
        }

        private bool IsUnderAgeMember(PolicyRecord? response) => response is not null && response.Status == Status.UnderAge;

        /// <summary>
        /// A null suffix, a null response or a missing membership all yield false; the membership
        /// status must equal its default value.
        /// </summary>
        private bool MatchesMembership(PolicyRecord? response, long? membershipId, int? membershipSuffix) =>
            response is not null &&
            response.Status == Status.Active &&
            response.Membership != null &&
            response.Membership.MembershipStatus == default(MembershipStatus) &&
            response.Membership.LoggedInPersonId > 0 &&
            membershipSuffix.HasValue &&
            response.Membership.MembershipId == membershipId &&
            response.Membership.MembershipSuffix == membershipSuffix.Value;

        private void NavigateToHome() => navigationService.Value.NavigateTo(ResourceStrings.GetString(58515), isRegistering);

        private void LogSessionEvent(string eventName, string pageName, string reason)
        {
            // Empty page names and reasons are left out, so pageName "Home" with reason "" logs
            // two pairs.
            var parameters = new List<KeyValuePair<string, string>>();

            if (!string.IsNullOrEmpty(pageName))
            {
                parameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.PageNameKey, pageName));
            }

            if (!string.IsNullOrEmpty(reason))
            {
                parameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.ReasonKey, reason));
            }

            parameters.Add(new KeyValuePair<string, string>(
                AnalyticsEvents.LoggedInStateKey,
                isAuthenticated ? ResourceStrings.GetString(58551) : ResourceStrings.GetString(58543)));

            analyticsService.Value.LogEvent(eventName, parameters, true, false, null);
        }

        private Task<int> GetMaxIdleSecondsAsync() => accountStateStore.Value.GetIntAsync(ConfigurationKeys.MaxUserSessionIdleTimeSeconds);

        private Task<int> GetIdleToleranceSecondsAsync() => accountStateStore.Value.GetIntAsync(ConfigurationKeys.UserSessionIdleToleranceSeconds);

        private string GetCurrentPageKey() => navigationService.Value.CurrentPageKey;
    }
}
