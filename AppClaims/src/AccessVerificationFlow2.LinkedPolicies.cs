/*
 * Reads the user's linked policies through a settings cache under one resource-string key, and can
 * expire that entry and wait for a fresh fetch. On the forced path a TaskCompletionSource is
 * passed to the cache's fetch delegate, FetchMatchingUsersAsync, which completes it with the API
 * result or its exception. When the device is online, the caller waits on it for up to one minute
 * and then falls back to the value GetAsync returned. The file also maps a policy to a session
 * lookup, waits on the policy-switch lock and reads an access token from the secure key store.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Connectivity;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Newtonsoft.Json;
using Refit;
using Microsoft.Maui.Networking;

namespace App.Claims
{
    /// <summary>
    /// AccessVerificationFlow2.
    /// </summary>
    public abstract partial class AccessVerificationFlow2 : PolicyService, IDisposable, CacheSettings
    {
        /// <summary>
        /// GetAllLinkedPoliciesAsync.
        /// </summary>
        /// <param name="forceNetworkCall">forceNetworkCall.</param>
        /// <param name="cancellationToken">cancellationToken.</param>
        /// <returns>holds array of all linked polocies.</returns>
        public async Task<Policy2[]> GetAllLinkedPoliciesAsync(bool forceNetworkCall, CancellationToken cancellationToken)
        {
            TaskCompletionSource<Policy2[]> completion = null;
            if (forceNetworkCall)
            {
                // The entry is marked expired before it is read, and only this path creates a
                // completion source for the fetch delegate to complete.
                await this.settingsCache.Value.SetExpiredAsync(new string[] { ResourceStrings.GetString(64707) }).ConfigureAwait(false);
                completion = new TaskCompletionSource<Policy2[]>();
            }

            // The completion source goes to the delegate as its state; when it is null,
            // FetchMatchingUsersAsync completes nothing.
            Policy2[] linkedPolicies = await this.settingsCache.Value.GetAsync<TaskCompletionSource<Policy2[]>, Policy2[]>(
                ResourceStrings.GetString(64707),
                completion,
                this.FetchMatchingUsersAsync,
                cancellationToken).ConfigureAwait(false);

            // Only a forced call made while internet access is reported waits on the completion;
            // any other call returns GetAsync's value directly, even if that value is null.
            if (completion != null && this.connectivity.Value.Current == NetworkAccess.Internet)
            {
                using (var timeoutSource = new CancellationTokenSource(TimeSpan.FromMinutes(1d)))
                {
                    // After one minute the source is completed with linkedPolicies; TrySetResult
                    // has no effect if the fetch already completed it, and if the fetch faulted
                    // it, the await rethrows that exception.
                    timeoutSource.Token.Register(() => completion.TrySetResult(linkedPolicies), false);
                    return await completion.Task.ConfigureAwait(false);
                }
            }

            return linkedPolicies;
        }

        /// <summary>
        /// GetAllLinkedPoliciesAsync without forcing a network call.
        /// </summary>
        /// <param name="cancellationToken">cancellationToken.</param>
        /// <returns>holds array of all linked polocies.</returns>
        public async Task<Policy2[]> GetAllLinkedPoliciesAsync(CancellationToken cancellationToken)
        {
            return await this.GetAllLinkedPoliciesAsync(false, cancellationToken);
        }

        /// <summary>
        /// GetSessionAsync.
        /// </summary>
        /// <param name="policy">policy.</param>
        /// <returns>LookupResult.</returns>
        public async Task<LookupResult> GetSessionAsync(Policy2 policy)
        {
            try
            {
                // A null policy, or one without a membership number or suffix, yields null rather
                // than a LookupResult.
                if (policy == null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
                {
                    return null;
                }

                return await this.policyAccessService.Value.GetSessionAsync(
                    policy.MembershipNumber.Value,
                    policy.Suffix.Value,
                    true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // An ApiException maps to status Fourth; any other exception falls through to
                // status Fifth below.
                if(ex is ApiException hexc)
                {
                    return new LookupResult(null, PermissionStatus2.Fourth);
                }
            }

            return new LookupResult(null, PermissionStatus2.Fifth);
        }

        /// <summary>
        /// Waits until a pending policy switch has finished.
        /// </summary>
        public async Task WaitForPolicySwitchAsync()
        {
            // Taking and at once releasing switchLock blocks only while another holder has it, so
            // the method returns once that holder lets go.
            await this.switchLock.WaitAsync().ConfigureAwait(false);
            this.switchLock.Release();
        }

        /// <summary>
        /// Gets token from timeout to refresh.
        /// </summary>
        /// <returns>string of session token.</returns>
        public async Task<string> GetTokenAtTimeoutToRefresh()
        {
            var data = await ((IDataStore)this.secureKeyStore.Value).GetStringAsync(ResourceStrings.GetString(64849)).ConfigureAwait(false);
            if (data != null)
            {
                try
                {
                    // A stored value that fails to parse, or one with no token, gives null.
                    return JsonConvert.DeserializeObject<BffApiTokenDetails>(data)?.AccessToken;
                }
                catch (Exception e)
                {
                    return null;
                }
            }

            return null;
        }

        private async Task<Policy2[]> FetchMatchingUsersAsync(TaskCompletionSource<Policy2[]> completion, CancellationToken cancellationToken)
        {
            Policy2[] memberships = null;
            try
            {
                // The call uses CancellationToken.None, so the caller's token does not cancel it.
                memberships = await this.identityApi.Value.GetMembershipsAsync(CancellationToken.None).ConfigureAwait(false);
                completion?.TrySetResult(memberships);
            }
            catch (Exception ex)
            {
                // A failure faults the completion, so a forced caller's await rethrows it, while
                // the cache still receives null.
                completion?.TrySetException(ex);
            }

            return memberships;
        }
    }
}
