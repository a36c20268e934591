using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// Class for issuing messaging platform tokens
    /// </summary>
    internal sealed class ChatTokenService : IMessagingTokenProvider
    {
        /// <summary>
        /// Dependencies are lazy, so each is resolved on first use in a call, not at construction.
        /// </summary>
        private readonly Lazy<IChatApi> chatApi;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<PolicyService> policyService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatTokenService"/> class.
        /// </summary>
        /// <param name="loggingService">Instance of <see cref="ILoggingService"/> through lazy to declare it</param>
        /// <param name="policyService">Instance of <see cref="PolicyService"/> through lazy to declare it</param>
        /// <param name="secureKeyStore">Instance of <see cref="ISecureKeyStore"/> through lazy to declare it</param>
        /// <param name="chatApi">The chat API</param>
        public ChatTokenService(Lazy<ILoggingService> loggingService, Lazy<PolicyService> policyService, Lazy<ISecureKeyStore> secureKeyStore, Lazy<IChatApi> chatApi)
        {
            this.loggingService = loggingService;
            this.policyService = policyService;
            this.secureKeyStore = secureKeyStore;
            this.chatApi = chatApi;
        }

        /// <summary>
        /// Issues the messaging platform token
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Token for messaging platform</returns>
        public async Task<MembershipToken> IssueMessagingTokenAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Fails fast before any store or network work; the resulting exception is turned
                // into a null token below.
                cancellationToken.ThrowIfCancellationRequested();

                // Checked before the policy lookup so that the policy service is only resolved and
                // called when the newer chat option is on.
                var isChatPolicy2Available = await this.secureKeyStore.Value.GetBoolAsync("IsChatPolicy2Available");

                // Only an explicit true selects the membership-scoped request; false and null
                // (flag never stored) both fall back to the plain request.
                if (isChatPolicy2Available != true)
                {
                    return await this.chatApi.Value.GetAccessForMessagingPlatformAsync(cancellationToken);
                }

                var policy = await this.policyService.Value.GetCurrentPolicyAsync(cancellationToken).ConfigureAwait(false);

                // Both parts are required together; if the policy, its number or its suffix is
                // missing, the token is requested without a membership rather than with a partial
                // one.
                if (policy == null || policy.MembershipNumber == null || policy.Suffix == null)
                {
                    return await this.chatApi.Value.GetAccessForMessagingPlatformAsync(cancellationToken);
                }

                var membershipNumber = policy.MembershipNumber.Value;
                var policySuffix = policy.Suffix.Value;

                // V2 - Pass in the policy suffix as a membership suffix
                return await this.chatApi.Value.GetAccessForMessagingPlatformAsync(membershipNumber, policySuffix, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // The call was canceled - do nothing
                return null;
            }
            catch (ApiException apiEx)
            {
                // Only Refit API errors are logged; they are still rethrown so callers see the
                // failure, while cancellation alone yields null.
                await this.loggingService.Value.LogHandledExceptionAsync(apiEx);
                throw;
            }
        }
    }
}
