/*
 * Reads stored token details, answers access-token lookups for a membership and suffix, and turns
 * verification failures or exceptions into logging, dialogs, navigation or logout. GetAccessToken
 * syncs account state first, then works under a lock for that membership pair. It checks login,
 * then either reloads the session or validates it and reloads only when it is invalid. It then
 * reads the policy id from the shared session cache. Cancellation is swallowed, so a lookup still
 * returns whatever the cache holds.
 */
namespace App.Claims
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Constants;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Handlers;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Newtonsoft.Json;
    using Refit;

    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        public async Task<BffApiTokenDetails> GetBffApiTokenDetails()
        {
            var jsonString = await secureKeyStore.Value.GetStringAsync(BFFApiToken);
            // A null or empty stored string yields null rather than a deserialization attempt.
            return string.IsNullOrEmpty(jsonString) ? null : JsonConvert.DeserializeObject<BffApiTokenDetails>(jsonString);
        }

        public async Task<LookupResult> GetAccessToken(long membershipId, int suffix, bool reloadRequested)
        {
            // Account sync runs before the per-session lock is taken.
            await SyncAccountStateAsync();

            // The lock is keyed by membership id and suffix, so concurrent lookups for the same
            // pair run one at a time.
            using (await GetOrCreateSession(membershipId, suffix).LockAsync())
            {
                if (!await loginStateStore.Value.IsLoggedInAsync().ConfigureAwait(false))
                {
                    // When logged out, no fetch or cache read happens and the policy id is null.
                    return new LookupResult(default(Guid?), PermissionStatus2.Fifth);
                }

                // First stays the status when the existing session validates and no fetch runs.
                PermissionStatus2 accessStatus = PermissionStatus2.First;
                CancellationToken cancellation = GetOrCreateCancellationToken(membershipId, suffix);

                // A cancellation anywhere in this block is caught below, and the status keeps its
                // last assigned value. For example, it stays First if cancelled during validation.
                try
                {
                    if (reloadRequested)
                    {
                        accessStatus = await FetchSessionByIdAsync(membershipId, suffix, cancellation);
                        cancellation.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        var hasValidSession = await ValidateSessionAsync(membershipId, suffix, cancellation);
                        cancellation.ThrowIfCancellationRequested();

                        if (!hasValidSession)
                        {
                            accessStatus = await FetchSessionByIdAsync(membershipId, suffix, cancellation);
                            cancellation.ThrowIfCancellationRequested();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }

                // The cache is read even after a cancelled fetch, so an older entry's policy id
                // may be returned.
                if (sessionTokenHolder.TryGetValue(new MembershipKey(membershipId, suffix), out CacheEntry cachedEntry))
                {
                    return new LookupResult(cachedEntry.PolicyId, accessStatus);
                }

                return new LookupResult(default(Guid?), accessStatus);
            }
        }

        private async Task ShowVerificationErrorAsync(VerificationResult verification, bool useRawReason)
        {
            await policyLinker.Value.DismissWaitAsync();

            if (verification == null)
            {
                // A null verification forces logout and skips logging and navigation.
                await ForceLogoutAsync(ServiceCategory.Option14);
                return;
            }

            // Checks run in order and later ones win. With Policies set and status Error, the
            // reason ends as LoadingAccessVerification.
            var reason = OnboardingErrorViewModel.ErrorReason.GetMembershipsApi;
            if (verification.Policies != null)
            {
                reason = OnboardingErrorViewModel.ErrorReason.NoActivePolicies;
            }

            if (verification.VerificationStatus == AccessVerificationStatus.Error
                || verification.VerificationStatus == AccessVerificationStatus.ExceededVerificationAttempts)
            {
                reason = OnboardingErrorViewModel.ErrorReason.LoadingAccessVerification;
            }

            // The raw flag only changes the logged text, and navigation still receives the
            // computed reason.
            var reasonText = useRawReason ? AnalyticsEvents.AccessVerificationError : reason.ToString();
            LogSessionEvent(
                StringTable.Text016,
                reasonText,
                reason == OnboardingErrorViewModel.ErrorReason.NoActivePolicies ? ResourceStrings.GetString(59306) : string.Empty);
            navigationService.Value.NavigateTo(ResourceStrings.GetString(59377), reason);
        }

        private async Task HandleExceptionAsync(Exception exception)
        {
            // These exceptions are neither logged nor shown.
            if (exception is HandledException || exception is OperationCanceledException)
            {
                return;
            }

            await logger.Value.LogHandledExceptionAsync(exception);

            if (exception is ApiException apiException
                && apiException.StatusCode == HttpStatusCode.Unauthorized)
            {
                await policyLinker.Value.ShowMessage(AppResources.SignInErrorDescription, AppResources.SignInErrorTitle, AppResources.OkButton, null);
                // After the sign-in error message, the generic error dialog is skipped.
                await WaitForIdleAsync();
                return;
            }

            // A true result means the error was handled elsewhere, so the generic dialog is
            // skipped.
            if (await TryHandleErrorAsync(exception).ConfigureAwait(false))
            {
                await WaitForIdleAsync();
                return;
            }

            // Tells the generic dialog whether the failure came from something other than an
            // ApiException.
            var isNotApiError = exception is not ApiException;
            await policyLinker.Value.DismissWaitAsync();
            await MessageDialogExtensions.ShowSomethingWentWrongAsync(policyLinker, isNotApiError);
        }
    }
}
