/*
 * Opens a server session for a chosen policy and turns the outcome into a login status.
 * ResolveLoginAsync checks the member's identifiers, gets an API token, calls CreateSessionAsync
 * and then classifies the response. FetchSessionAsync moves forward through the available policies
 * while the status is Second, and stores the policy it stops on as current. ShowLoadingAsync wraps
 * cache clearing in a wait indicator.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace App.Claims
{
    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        /// <summary>
        /// A null response and an ApiException both call StoreSessionAsync with the same
        /// identifiers. A null response then returns null, while the ApiException is rethrown. Any
        /// other exception is logged and rethrown without storing anything.
        /// </summary>
        public async Task<PolicyRecord> CreateSessionAsync(long? membershipNumber, int? suffix, CancellationToken cancellationToken)
        {
            try
            {
                var request = new ClientInfo
                {
                    MemberNumber = membershipNumber,
                    Suffix = suffix,
                    Platform = this.loginCoordinator.Value.PlatformString,
                    Version = this.loginCoordinator.Value.AppVersion
                };
                // The same id goes to the session request and to TrackSessionCreatedAsync, so the
                // tracked event can be matched to the call.
                var correlationId = Guid.NewGuid();

                var sessionResponse = await this.identityApi.Value.CreateSessionAsync(request, correlationId, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                if (sessionResponse == null)
                {
                    await this.StoreSessionAsync(membershipNumber, suffix);
                    return null;
                }

                await this.TrackSessionCreatedAsync(membershipNumber, suffix, correlationId);
                return sessionResponse;

            }
            catch (ApiException apiException)
            {
                await this.logger.Value.LogHandledExceptionAsync(apiException);

                await this.StoreSessionAsync(membershipNumber, suffix);
                // A bare throw keeps the original stack trace for callers.
                throw;
            }
            catch (Exception ex)
            {
                await this.logger.Value.LogHandledExceptionAsync(ex);

                throw;
            }
        }

        public async Task<PermissionStatus2> ResolveLoginAsync(Policy2 selectedMember, CancellationToken cancellationToken)
        {
            // Both values are needed to build the session request, so a missing one yields Third
            // before any token or network call.
            if (!selectedMember.MembershipNumber.HasValue || !selectedMember.Suffix.HasValue)
            {
                return PermissionStatus2.Third;
            }

            var authToken = await this.RequestApiTokenAsync();

            if (authToken == null)
            {
                return PermissionStatus2.Fourth;
            }

            var membershipNumber = selectedMember.MembershipNumber;
            var suffix = selectedMember.Suffix;

            var sessionResponse = await this.CreateSessionAsync(membershipNumber, suffix, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            if (this.IsUnderAgeMember(sessionResponse))
            {
                return PermissionStatus2.Second;
            }

            if (!this.MatchesMembership(sessionResponse, membershipNumber, suffix))
            {
                return PermissionStatus2.Third;
            }

            await this.HandleMembershipAsync(sessionResponse.Membership);
            return PermissionStatus2.First;
        }

        public async Task<PermissionStatus2> FetchSessionAsync(Policy2[] availablePolicies, Policy2 policy, CancellationToken cancellationToken)
        {
            var status = await this.ResolveLoginAsync(policy, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            if (status == PermissionStatus2.Second)
            {
                // With policies [A, B, C] where A gives Second, B is tried next. If C also gives
                // Second, ElementAtOrDefault(3) is null, so C is stored and Second is returned.
                var index = Array.IndexOf(availablePolicies, policy);
                var nextPolicy = availablePolicies.ElementAtOrDefault(index + 1);

                if (nextPolicy is null)
                {
                    await this.loginStateStore.Value.SetCurrentPolicyAsync(policy, true);
                    return status;
                }

                return await this.FetchSessionAsync(availablePolicies, nextPolicy, cancellationToken);
            }

            // Any status other than Second stores the policy that produced it.
            await this.loginStateStore.Value.SetCurrentPolicyAsync(policy, true);
            return status;
        }

        public async Task ShowLoadingAsync(bool showSpinner)
        {
            try
            {
                await this.policyLinker.Value.ShowWaitAsync();
                await this.ClearCachedSessionsAsync(showSpinner);
            }
            catch (Exception e)
            {
                await this.HandleErrorAsync(e);
            }
            finally
            {
                // Runs even when clearing fails and HandleErrorAsync has handled the error, so the
                // wait indicator is always dismissed.
                await this.policyLinker.Value.DismissWaitAsync();
            }
        }
    }
}
