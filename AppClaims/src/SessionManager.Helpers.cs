/*
 * Helper members of the session manager: membership-keyed lock lookup, teardown of per-membership
 * state, checks on membership responses, a certificate-error handler, analytics logging and
 * idle-timeout settings read from configuration. Lock lookup and teardown share the cacheEntries
 * and cancellationSources collections, so ResetAsync drops every lock and source that
 * GetCacheEntry or other code has added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    internal sealed partial class SessionManager : ISessionService, IPolicyLinking
    {
        /// <summary>
        /// Initial count 1 lets one holder in at a time; being static, the gate is shared by every
        /// SessionManager instance.
        /// </summary>
        private static readonly SemaphoreSlim tokenLock = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim sessionLock = new SemaphoreSlim(1);

        /// <summary>
        /// Reuses an existing key that the filter matches, or builds a new one, so GetOrAdd creates
        /// an AsyncLock only when no entry exists for that membership and suffix.
        /// </summary>
        private AsyncLock GetCacheEntry(long membershipId, int suffix)
        {
            var filter = new KeyFilterAlt { MembershipId = membershipId, Suffix = suffix };
            var key = this.cacheEntries.Keys.FirstOrDefault(filter.MatchesKeyAlt)
                ?? new MembershipKey(filter.MembershipId, filter.Suffix);

            // The ??= stores the delegate in the static field on first use, and later calls reuse
            // it.
            return this.cacheEntries.GetOrAdd(key, DelegateCache.CreateEntry ??= DelegateCache.Instance.CreateHandle);
        }

        private Task ResetAsync()
        {
            this.sessionLock2.Clear();

            // ToList copies the entries first, so the delegate runs over a snapshot; each source
            // reaches it before the Clear below drops it.
            this.cancellationSources
                .ToList()
                .ForEach(DelegateCache.CancelSource ??= DelegateCache.Instance.CancelSource2);

            this.cancellationSources.Clear();
            this.cacheEntries.Clear();

            // All work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        private bool IsUnderAge(MembershipResponse response)
        {
            // A missing response counts as not under age.
            if (response == null)
            {
                return false;
            }

            return response.Status == Status.UnderAge;
        }

        private bool IsActiveMembership(MembershipResponse response, long? membershipId, int? suffix)
        {
            // Every condition must hold; a null suffix or membershipId gives false, e.g. Active
            // and Covered with LoggedInPersonId 0 still fails.
            return response != null
                && response.Status == Status.Active
                && response.Membership != null
                && response.Membership.MembershipStatus == MembershipStatus.Covered
                && response.Membership.LoggedInPersonId > 0
                && suffix.HasValue
                && response.Membership.MembershipId == membershipId
                && response.Membership.MembershipSuffix == suffix.Value;
        }

        private void NavigateToStartup()
        {
            this.lazyPolicyService.Value.NavigateTo(StringTable3.GetString(39075), this.isRegistering);
        }

        private bool TryHandleCertificateError(Exception ex)
        {
            // Only this exception pairing is handled; it shows an error snackbar and returns true,
            // while any other exception returns false with nothing shown.
            if (ex is InvalidOperationException && ex.InnerException is ApiSecurityException)
            {
                var message = AppResources.CertificatePinningError;
                this.lazySyncService.Value.ShowSnackBar(message, SnackBarStyle.Error, null, null, false);
                return true;
            }

            return false;
        }

        private void LogSessionEvent(string eventName, string errorDetail, string reason)
        {
            var attributes = new List<KeyValuePair<string, string>>();
            // Null or empty values add no attribute, so the list holds one to three pairs, the
            // session-kind pair always last.
            if (!string.IsNullOrEmpty(errorDetail))
            {
                attributes.Add(new KeyValuePair<string, string>(StringTable.Text014, errorDetail));
            }

            if (!string.IsNullOrEmpty(reason))
            {
                attributes.Add(new KeyValuePair<string, string>(StringTable.Text019, reason));
            }

            attributes.Add(new KeyValuePair<string, string>(
                StringTable.Text024,
                this.isGuestSession ? StringTable3.GetString(39092) : StringTable3.GetString(39100)));

            this.analyticsService.Value.LogEvent(eventName, attributes, true, false, null);
        }

        private Task<int> GetMaxIdleSecondsAsync()
        {
            return this.configurationService.Value.GetIntAsync(ConfigurationKeys.MaxUserSessionIdleTimeSeconds);
        }

        private Task<int> GetIdleToleranceSecondsAsync()
        {
            return this.configurationService.Value.GetIntAsync(ConfigurationKeys.UserSessionIdleToleranceSeconds);
        }

        private string GetCurrentPageKey()
        {
            return this.lazyPolicyService.Value.CurrentPageKey;
        }

        [Serializable]
        private sealed partial class DelegateCache
        {
            public static Func<MembershipKey, CancellationTokenSource> CreateSource;
            public static Func<MembershipKey, AsyncLock> CreateEntry;
            public static Action<KeyValuePair<MembershipKey, CancellationTokenSource>> CancelSource;
            public static readonly DelegateCache Instance = new DelegateCache();

            /// <summary>
            /// Ignores the key and returns a new source on each call.
            /// </summary>
            internal CancellationTokenSource CreateCancellationSource(MembershipKey key)
            {
                return new CancellationTokenSource();
            }
        }
    }
}
