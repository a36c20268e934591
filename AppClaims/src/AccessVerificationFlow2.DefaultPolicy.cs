/*
 * Resolves the default policy for the current session. Without a stored session id it returns
 * null, first calling SwitchToFirstActivePolicyOnLaunchAsync if a policy is still held. With a
 * session it loads state, reads the last chosen policy as JSON from the secure key store when none
 * is in memory, and awaits the linked-policy refresh before returning currentPolicy. Membership
 * change messages reload the cached linked policies and merge them when one matches the message,
 * with pendingCount letting only one handler run at a time.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents a plugin that handles default policies verification.
    /// </summary>
    public abstract partial class AccessVerificationFlow2 :
        PolicyService,
        IDisposable,
        CacheSettings
    {
        /// <inheritdoc/>
        public async Task<Policy2?> GetDefaultPolicyAsync(CancellationToken cancellationToken)
        {
            try
            {
                bool isLoggedIn = await this.HasSessionIdAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                if (isLoggedIn == false)
                {
                    // The switch runs only when a policy is still held, and null is returned
                    // either way.
                    if (this.currentPolicy != null)
                    {
                        await this.SwitchToFirstActivePolicyOnLaunchAsync();
                    }

                    return null;
                }

                await this.LoadStateAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // The store is read only when no policy is in memory, so one already set,
                // including by LoadStateAsync, takes precedence.
                if (this.currentPolicy == null)
                {
                    this.currentPolicy = await this.LoadCurrentPolicyAsync(cancellationToken).ConfigureAwait(false);
                }

                cancellationToken.ThrowIfCancellationRequested();

                // This call is awaited before returning; its result is not used here.
                await this.GetAllLinkedPoliciesAsync(cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                return this.currentPolicy;
            }
            catch (OperationCanceledException)
            {
                // Cancellation at any checkpoint yields null instead of an exception, while other
                // exceptions still propagate to the caller.
                return null;
            }
        }

        /// <summary>
        /// Search internally for default policy (the last one being chosen).
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task that represents the internal searching.</returns>
        private async Task<Policy2?> LoadCurrentPolicyAsync(CancellationToken cancellationToken)
        {
            try
            {
                var data = await ((IDataStore)secureKeyStore.Value)
                    .GetStringAsync(ResourceStrings.GetString(65084))
                    .ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // A null or empty stored string means no policy was chosen yet.
                return string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<Policy2>(data);
            }
            catch (JsonException)
            {
                // Malformed stored JSON is treated the same as no stored policy.
                return null;
            }
        }

        /// <summary>
        /// Gets all member policies.
        /// </summary>
        /// <returns>A task contains all member policies.</returns>
        private async Task<Policy2[]?> LoadLinkedPoliciesAsync()
        {
            // This may return null when nothing is cached, which the membership handler checks
            // for.
            var cache = await settingsCache.Value.GetCachedValueAsync<Policy2[]>(
                ResourceStrings.GetString(65183));

            return cache;
        }

        /// <summary>
        /// Indicates whether a stored session exists.
        /// </summary>
        /// <returns><c>true</c> if a session exists; otherwise <c>false</c>.</returns>
        private async Task<bool> HasSessionIdAsync()
        {
            var sessionId = await GetSessionIdAsync().ConfigureAwait(false);
            return string.IsNullOrEmpty(sessionId) == false;
        }

        /// <summary>
        /// Switches policies when the membership has changed.
        /// </summary>
        /// <param name="message">The membership change message.</param>
        private async void OnMembershipChanged(MembershipChangedMessage message)
        {
            // CompareExchange sets pendingCount from 0 to 1 only if it was 0. A second message
            // arriving while the first runs sees 1 and returns, as does any message once
            // isPolicyLoaded is true.
            if (isPolicyLoaded || Interlocked.CompareExchange(ref pendingCount, 1, 0) != 0)
            {
                return;
            }

            try
            {
                var allPolicies = await LoadLinkedPoliciesAsync();

                if (allPolicies == null)
                {
                    return;
                }

                // The merge runs only when the changed membership id is among the cached policies,
                // passing an empty array as the first argument.
                if (allPolicies.Any(policy => policy.MembershipId == message.MembershipId))
                {
                    await MergePoliciesAsync(Array.Empty<Policy2>(), allPolicies);
                }
            }
            finally
            {
                // The reset sits in finally so a failing load or merge cannot leave pendingCount
                // at 1 and block later messages.
                Interlocked.Exchange(ref pendingCount, 0);
            }
        }
    }
}
