/*
 * Maps the names used by AuthenticationService3's other parts onto the members that do the work.
 * Most are one-line forwards that pass their arguments through unchanged. TrackSessionCreatedAsync
 * reorders its arguments, and SaveUserAsync runs its own two steps.
 */
namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;

    /// <summary>
    /// The members the pieces of AuthenticationService3 call under the names the running SessionManager's
    /// steps have in this class.
    /// </summary>
    internal sealed partial class AuthenticationService3
    {
        /// <summary>
        /// Key of the BffApiResult memory entry, read once at type initialisation.
        /// </summary>
        private static readonly string BFFApiToken = CoreConstants.MemoryKeys.BffApiResult;

        private Task WaitForIdleAsync() => this.ClearAllAsync();

        /// <summary>
        /// Passes the membership id and suffix on to ClearSessionAsync.
        /// </summary>
        private Task StoreSessionAsync(long? membershipId, int? suffix) => this.ClearSessionAsync(membershipId, suffix);

        /// <summary>
        /// The session id moves from the last argument to the first for RegisterSessionAsync.
        /// </summary>
        private Task TrackSessionCreatedAsync(long? membershipId, int? suffix, Guid sessionId) => this.RegisterSessionAsync(sessionId, membershipId, suffix);

        private Task SaveSessionTokensAsync() => this.SaveSession();

        private Task HandleErrorAsync(Exception exception) => this.HandleExceptionAsync(exception);

        /// <summary>
        /// Its bool result comes from CheckSecureConnectionAsync.
        /// </summary>
        private Task<bool> TryHandleErrorAsync(Exception exception) => this.CheckSecureConnectionAsync(exception);

        private Task<BffApiTokenDetails> RequestApiTokenAsync() => this.GetBffApiTokenDetails();

        private Task<AuthResult> GetPendingUserAsync(bool isForced) => this.AuthenticateAsync(isForced);

        private Task ApplyUserAsync(AuthResult session) => this.ApplyUserStateAsync(session);

        private Task<VerificationResult> GetCurrentUserAsync(CancellationToken cancellationToken) => this.GetAllLinkedPoliciesAsync(cancellationToken);

        private Task ProcessUserAsync(PermissionStatus2 outcome) => this.ProcessUserStateAsync(outcome);

        private Task SyncMembershipAsync() => this.LoadExistingSession();

        private Task<PolicyRecord> FetchPolicyRecordAsync(long customerId, int suffix, CancellationToken cancellationToken) => this.CreateSessionAsync(customerId, suffix, cancellationToken);

        /// <summary>
        /// As the running SessionManager's SaveUserAsync: no active policy leaves the wait and opens the start page.
        /// </summary>
        private async Task SaveUserAsync(VerificationResult verification, bool forceReset)
        {
            // The wait is dismissed before the start page opens; neither verification nor
            // forceReset is read.
            await this.policyLinker.Value.DismissWaitAsync();
            this.NavigateToHome();
        }
    }
}
