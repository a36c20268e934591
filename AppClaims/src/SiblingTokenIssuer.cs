/*
 * Issues a token string for one of four token kinds and lets only one request per kind run at a
 * time, using a static semaphore map shared by every instance. IssueSiblingTokenAsync takes the
 * kind's semaphore, dispatches to one of four private fetchers, strips a resource string from the
 * result and releases the semaphore in finally. Cancellation turns into a null result, while Refit
 * ApiExceptions are logged and rethrown. Three fetchers first read the current policy and need
 * both its membership number and suffix.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Refit;

namespace App.Claims
{
    internal sealed class SiblingTokenIssuer : ISiblingTokenIssuer
    {
        /// <summary>
        /// Each dependency is resolved only on first .Value access, so a request touches only the
        /// services its token kind needs.
        /// </summary>
        private readonly Lazy<IIdentityManagementApi> identityManagementApi;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<PolicyService> currentPolicyService;
        private readonly Lazy<ILivePersonApi> livePersonApi;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;

        // One semaphore per token kind, so that concurrent requests for the same kind
        // do not contend with each other
        private static readonly ConcurrentDictionary<SiblingTokenKind, SemaphoreSlim> OverallSemaphores =
            new ConcurrentDictionary<SiblingTokenKind, SemaphoreSlim>();

        public SiblingTokenIssuer(
            Lazy<IIdentityManagementApi> identityManagementApi,
            Lazy<ILoggingService> loggingService,
            Lazy<PolicyService> currentPolicyService,
            Lazy<ILivePersonApi> livePersonApi,
            Lazy<ISecureKeyStore> secureKeyStore)
        {
            this.identityManagementApi = identityManagementApi;
            this.loggingService = loggingService;
            this.currentPolicyService = currentPolicyService;
            this.livePersonApi = livePersonApi;
            this.secureKeyStore = secureKeyStore;
        }

        /// <summary>
        /// Returns null when cancelled. A kind outside the four cases leaves tokenResponse as
        /// string.Empty before the replace.
        /// </summary>
        public async Task<string> IssueSiblingTokenAsync(SiblingTokenKind launchId, CancellationToken cancellationToken)
        {
            var semaphore = GetSemaphore(launchId);
            // WaitAsync can throw before the semaphore is held. Without this flag, finally would
            // release an unheld semaphore, raising its count to 2 and letting two callers of that
            // kind in at once.
            var acquired = false;

            try
            {
                await semaphore.WaitAsync(cancellationToken);
                acquired = true;

                // Cancellation may have arrived while this call waited behind another request of
                // the same kind.
                cancellationToken.ThrowIfCancellationRequested();
                string tokenResponse = string.Empty;

                switch (launchId)
                {
                    case SiblingTokenKind.Option1:
                        tokenResponse = await this.GetPartnerVeritasJwtTokenAsync(cancellationToken);
                        break;
                    case SiblingTokenKind.Option2:
                        tokenResponse = await this.GetLoyaltyJwtTokenAsync(cancellationToken);
                        break;
                    case SiblingTokenKind.Option3:
                        tokenResponse = await this.GetLoyaltyReferenceTokenAsync(cancellationToken);
                        break;
                    case SiblingTokenKind.Option4:
                        tokenResponse = await this.GetLegacyLinkVeritasJwtTokenAsync(cancellationToken);
                        break;
                }

                // A token fetched after cancellation is discarded; the catch below turns this into
                // null.
                cancellationToken.ThrowIfCancellationRequested();
                // The null-conditional keeps a null from a fetcher as null instead of throwing.
                return tokenResponse?.Replace(ResourceStrings.GetString(44707), string.Empty);
            }
            catch (OperationCanceledException)
            {
                // This also catches TaskCanceledException from the fetchers' calls, so callers see
                // null rather than an exception.
                return null;
            }
            catch (ApiException exception)
            {
                // The bare throw keeps the original stack trace, and the finally block still
                // releases the semaphore.
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
                throw;
            }
            finally
            {
                if (acquired)
                {
                    semaphore.Release();
                }
            }
        }

        private static SemaphoreSlim GetSemaphore(SiblingTokenKind launchId)
        {
            // Under a race, GetOrAdd may run the factory twice, but only one semaphore is stored
            // and returned. An initial count of 1 admits one holder per kind.
            return OverallSemaphores.GetOrAdd(launchId, _ => new SemaphoreSlim(1));
        }

        /// <summary>
        /// This is the only kind that does not read the policy.
        /// </summary>
        private async Task<string> GetLegacyLinkVeritasJwtTokenAsync(CancellationToken cancellationToken)
        {
            // Call the API to create a link token.
            var linkTokenResponse =
                await this.identityManagementApi.Value.CreateTokenIdHintAsync(cancellationToken)
                    .ConfigureAwait(false);

            return linkTokenResponse;
        }

        private async Task<string> GetLoyaltyJwtTokenAsync(CancellationToken cancellationToken)
        {
            // The cast reaches the store's bool getter. An unset flag (null) counts as not a
            // visitor.
            var isVisitor =
                await ((IDataStore)this.secureKeyStore.Value).GetBoolAsync("VisitorStatus");

            if (isVisitor.HasValue && isVisitor.Value)
            {
                return await this.livePersonApi.Value.GetAccessJWTForRelyingPartyAsync(cancellationToken);
            }

            var policy = await this.currentPolicyService.Value.GetCurrentPolicyAsync(cancellationToken)
                .ConfigureAwait(false);

            // If the policy or either of its identifiers is missing, this falls back to the same
            // generic token that visitors get.
            if (policy is null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
            {
                return await this.livePersonApi.Value.GetAccessJWTForRelyingPartyAsync(cancellationToken);
            }

            return await this.livePersonApi.Value.GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync(
                policy.MembershipNumber.Value,
                policy.Suffix.Value,
                cancellationToken);
        }

        private async Task<string> GetLoyaltyReferenceTokenAsync(CancellationToken cancellationToken)
        {
            var policy = await this.currentPolicyService.Value.GetCurrentPolicyAsync(cancellationToken)
                .ConfigureAwait(false);

            // Unlike the loyalty JWT path, there is no fallback here: an incomplete policy yields
            // an empty string. The policy gates the request, but the API call does not receive it.
            if (policy is null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
            {
                return string.Empty;
            }

            return await this.identityManagementApi.Value.GetLoyaltyReferenceTokenAsync(cancellationToken);
        }

        private async Task<string> GetPartnerVeritasJwtTokenAsync(CancellationToken cancellationToken)
        {
            var policy = await this.currentPolicyService.Value.GetCurrentPolicyAsync(cancellationToken)
                .ConfigureAwait(false);

            // For example, a policy with a membership number but a null suffix returns an empty
            // string without any API call.
            if (policy is null || !policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
            {
                return string.Empty;
            }

            // Call the API to create a veritas token.
            var partnerVeritasResponse = await this.identityManagementApi.Value.GetWebSsoTokenAsync(
                new MemberIdentifier
                {
                    MembershipNumber = policy.MembershipNumber.Value,
                    Suffix = policy.Suffix.Value,
                },
                cancellationToken);

            return partnerVeritasResponse;
        }
    }
}
