/*
 * Issues one of three sibling token kinds, taking a web SSO token or loyalty reference token from
 * the identity management API, or a relying-party JWT from the live person API.
 * IssueSiblingTokenAsync takes a per-kind lock, dispatches to a private fetcher, strips a fixed
 * substring from the result and releases the lock. The fetchers read the current policy and mostly
 * need its membership number and suffix. Locks live in a static dictionary, so every instance
 * shares them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Refit;

namespace App.Claims
{
    internal sealed class IdentityTokenService : ISiblingTokenIssuer
    {
        /// <summary>
        /// Holds one single-slot semaphore per kind, created on first use. Requests of the same
        /// kind run one at a time across all instances, while different kinds can run in parallel.
        /// </summary>
        private static readonly ConcurrentDictionary<SiblingTokenKind, SemaphoreSlim> semaphores = new ConcurrentDictionary<SiblingTokenKind, SemaphoreSlim>();

        /// <summary>
        /// Each dependency is wrapped in Lazy, so a service is resolved only when a path first
        /// reads its Value.
        /// </summary>
        private readonly Lazy<IIdentityManagementApi> identityManagementApi;

        private readonly Lazy<IExceptionLogger> exceptionLogger;

        private readonly Lazy<IPolicyService> policyService;

        private readonly Lazy<ILivePersonApi> livePersonApi;

        private readonly Lazy<IStorageService> storageService;

        public IdentityTokenService(Lazy<IIdentityManagementApi> identityManagementApi, Lazy<IExceptionLogger> exceptionLogger, Lazy<IPolicyService> policyService, Lazy<ILivePersonApi> livePersonApi, Lazy<IStorageService> storageService)
        {
            this.identityManagementApi = identityManagementApi;
            this.exceptionLogger = exceptionLogger;
            this.policyService = policyService;
            this.livePersonApi = livePersonApi;
            this.storageService = storageService;
        }

        public async Task<string> IssueSiblingTokenAsync(SiblingTokenKind kind, CancellationToken cancellationToken)
        {
            var semaphore = GetSemaphore(kind);
            // Set only after WaitAsync succeeds, so a wait cancelled before entry does not release
            // a slot this call never held.
            var acquired = false;
            try
            {
                try
                {
                    await semaphore.WaitAsync(cancellationToken);
                    acquired = true;
                    cancellationToken.ThrowIfCancellationRequested();

                    var token = string.Empty;
                    // A kind with no case leaves the token as an empty string.
                    switch (kind)
                    {
                        case SiblingTokenKind.Primary:
                            token = await GetWebSsoTokenAsync(cancellationToken);
                            break;
                        case SiblingTokenKind.Secondary:
                            token = await GetAccessTokenForRelyingPartyAsync(cancellationToken);
                            break;
                        case SiblingTokenKind.Tertiary:
                            token = await GetLoyaltyTokenAsync(cancellationToken);
                            break;
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                    // Removes every occurrence of a fixed substring. A null token stays null.
                    return token?.Replace(StringTable3.Get(51720), string.Empty);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation during the wait or a fetch yields null instead of an exception,
                    // so callers must treat null as no token.
                    return null;
                }
                catch (ApiException ex)
                {
                    // API failures are logged and then rethrown unchanged. Other exceptions
                    // propagate without logging.
                    await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                    throw;
                }
            }
            finally
            {
                if (acquired)
                {
                    semaphore.Release();
                }
            }
        }

        private async Task<string> GetWebSsoTokenAsync(CancellationToken cancellationToken)
        {
            var policy = await policyService.Value.GetCurrentPolicyAsync(cancellationToken).ConfigureAwait(false);
            // The identity needs both the number and the suffix. Missing policy data gives an
            // empty token rather than an API call.
            if (policy == null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
            {
                return string.Empty;
            }

            var identity = new MembershipIdentity
            {
                MembershipNumber = policy.MembershipNumber.Value,
                Suffix = policy.Suffix.Value
            };
            return await identityManagementApi.Value.GetWebSsoTokenAsync(identity, cancellationToken);
        }

        private async Task<string> GetLoyaltyTokenAsync(CancellationToken cancellationToken)
        {
            var policy = await policyService.Value.GetCurrentPolicyAsync(cancellationToken).ConfigureAwait(false);
            // The policy acts only as a gate here: the loyalty call itself takes no member data.
            if (policy == null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
            {
                return string.Empty;
            }

            return await identityManagementApi.Value.GetLoyaltyReferenceTokenAsync(cancellationToken);
        }

        private async Task<string> GetAccessTokenForRelyingPartyAsync(CancellationToken cancellationToken)
        {
            var useRelyingPartyApi = await storageService.Value.GetBoolAsync("INFO-142-useEncandaV4RelyingPartyAPI");
            // A missing stored flag counts as false. When the flag is true, the member-less call
            // is used even if policy data exists.
            if (useRelyingPartyApi.GetValueOrDefault())
            {
                return await livePersonApi.Value.GetAccessJWTForRelyingPartyAsync(cancellationToken);
            }

            var policy = await policyService.Value.GetCurrentPolicyAsync(cancellationToken).ConfigureAwait(false);
            if (policy == null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
            {
                // Incomplete policy data falls back to the member-less call instead of returning
                // an empty token, unlike the other two kinds.
                return await livePersonApi.Value.GetAccessJWTForRelyingPartyAsync(cancellationToken);
            }

            return await livePersonApi.Value.GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync(policy.MembershipNumber.Value, policy.Suffix.Value, cancellationToken);
        }

        private static SemaphoreSlim GetSemaphore(SiblingTokenKind kind)
        {
            // Under a race GetOrAdd may run the factory more than once, but every caller receives
            // the one stored semaphore.
            return semaphores.GetOrAdd(kind, _ => new SemaphoreSlim(1));
        }
    }
}
