/*
 * Runs a two-leg web round trip for account management actions, with the secure key store holding
 * the state between legs. Starting an action saves a pending record and an authorization state,
 * then opens a sign-in page. The callback URL is exchanged for tokens, and the record moves from
 * Authenticating to ActionStarted before a second page opens for the action itself; the next
 * callback clears the record and broadcasts an AccountManageMessage. Failed exchanges fall back to
 * a refresh with the saved refresh token, and an invalid grant forces a logout. Static locks, a
 * reading flag and a cancellation source are shared by every instance.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
    using Bravavel.Mobile.GarvaRel.Core.OidcProvider;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
    using IdentityModel.OidcClient;
    using Newtonsoft.Json;

    internal sealed class AccountSessionManager : IAccountManagementFlow, IAccountManagementService, IAccountSessionService
    {
        /// <summary>
        /// Secure-store key for the serialized PendingAccountAction; while it exists, a callback is
        /// treated as part of an account action.
        /// </summary>
        private const string DataStoreAccountManageCallback = "AccountManageCallback";
        /// <summary>
        /// Secure-store key for the saved BffApiTokenDetails; this class only reads it, and most
        /// paths stop early when it is absent.
        /// </summary>
        private const string DataStoreBffApiToken = "BffApiTokenDetails";

        /// <summary>
        /// Query parameter name checked on the callback URL; only its access_denied value gets
        /// special handling.
        /// </summary>
        private const string CallbackError = "error";
        private const string CallbackErrorAccessDenied = "access_denied";
        /// <summary>
        /// Compared case-insensitively with the refresh result's Error; a match means the refresh
        /// token is unusable and triggers a sign-out.
        /// </summary>
        private const string CallbackErrorInvalidGrant = "invalid_grant";

        /// <summary>
        /// Static, so refreshes from every instance run one at a time.
        /// </summary>
        private static readonly SemaphoreSlim RefreshTokenLock = new SemaphoreSlim(1);
        /// <summary>
        /// Despite its name, this lock only serialises SignOutAsync.
        /// </summary>
        private static readonly SemaphoreSlim CallbackUrlLock = new SemaphoreSlim(1);

        /// <summary>
        /// True while ProcessUrlAsync handles a callback; ForceRefreshAccessTokenAsync skips its
        /// refresh while it is set.
        /// </summary>
        private static bool isReading;
        /// <summary>
        /// Linked source of the latest forced refresh; cancelled by each callback and replaced by
        /// each new forced refresh.
        /// </summary>
        private static CancellationTokenSource? cancellationCallbackSource;

        /// <summary>
        /// Dependencies are Lazy, so each service is resolved on first Value access rather than at
        /// construction.
        /// </summary>
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        private readonly Lazy<IAuthenticationService2> authenticationService;
        private readonly Lazy<ILogoutService> logoutService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IAppLockService> appLockService;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        public AccountSessionManager(
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<IAuthenticationService2> authenticationService,
            Lazy<ILogoutService> logoutService,
            Lazy<ILoggingService> loggingService,
            Lazy<IAppLockService> appLockService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            this.secureKeyStore = secureKeyStore;
            this.deviceCapabilities = deviceCapabilities;
            this.authenticationService = authenticationService;
            this.logoutService = logoutService;
            this.loggingService = loggingService;
            this.appLockService = appLockService;
            this.dialogService = dialogService;
            this.analyticsTracker = analyticsTracker;
            this.sharedMessenger = sharedMessenger;
        }

        /// <inheritdoc />
        public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string>? queryParameters, bool isClosedFromWeb)
        {
            // Stops any forced refresh in flight so it cannot race with the token exchange for
            // this callback.
            cancellationCallbackSource?.Cancel();

            // Error values other than access_denied fall through to normal callback handling.
            if (queryParameters != null &&
                queryParameters.TryGetValue(CallbackError, out var error))
            {
                if (error == CallbackErrorAccessDenied)
                {
                    /*
                     * This error indicates the user cancelled the process (on the web page)
                     * We just delete the request and we return back.
                     */
                    await this.secureKeyStore.Value.DeleteItemAsync(DataStoreAccountManageCallback);
                    // Reports the URL as handled only when the web view closed itself.
                    return isClosedFromWeb;
                }
            }

            try
            {
                // Cleared in the finally block on every path, including early returns and
                // exceptions.
                SetIsReadingTrue();

                // The wait dialog is shown and dismissed under the same condition, so the two
                // calls always pair up.
                if (isClosedFromWeb)
                {
                    await this.dialogService.Value.ShowWaitAsync();
                }

                // Pending covers no saved tokens, no authorize state, a failed refresh, or a
                // foreign account with no action or DeleteAccount; Running means the mismatch
                // dialog was shown.
                var callbackState = await this.HandleCallbackAsync(url);

                // Done means the callback produced valid tokens and the pending action can go
                // on. Any other state ends here, and only Running counts as handled.
                if (callbackState != TaskState.Done)
                {
                    return callbackState == TaskState.Running;
                }

                // With no pending record, a successful exchange is reported as unhandled.
                var pendingAction = await this.GetVarAsync<PendingAccountAction>(DataStoreAccountManageCallback);

                if (pendingAction == null)
                {
                    return false;
                }

                // Second leg: the action page already ran, so the record is removed and
                // subscribers learn which action finished.
                if (pendingAction.Status == PendingActionStatus.ActionStarted)
                {
                    await this.secureKeyStore.Value.DeleteItemAsync(DataStoreAccountManageCallback);
                    this.sharedMessenger.Value.Send(new AccountManageMessage(pendingAction.Action));
                    return true;
                }

                // First leg: sign-in succeeded, so fetch the authorization state for the real
                // action; null ends the action and drops the record.
                var authorizeState = await this.authenticationService.Value.GetAuthorisationStateForActionAsync(pendingAction.Action);

                if (authorizeState == null)
                {
                    await this.secureKeyStore.Value.DeleteItemAsync(DataStoreAccountManageCallback);
                    return false;
                }

                // Saved before the page opens so the next callback takes the second-leg branch
                // above.
                pendingAction.Status = PendingActionStatus.ActionStarted;
                await this.secureKeyStore.Value.SaveStringAsync(DataStoreAccountManageCallback, JsonConvert.SerializeObject(pendingAction));

                // Overwrites the state that HandleCallbackAsync will use to exchange the next
                // callback.
                await this.SaveAuthorizeStateAsync(authorizeState);

                this.deviceCapabilities.Value.ShowWebPage(new Uri(authorizeState.StartUrl), false);
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as unhandled; the finally block still
                // dismisses the dialog and clears the flag.
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
                return false;
            }
            finally
            {
                if (isClosedFromWeb)
                {
                    await this.dialogService.Value.DismissWaitAsync();
                }

                SetIsReadingFalse();
            }

            // Reached only after the action page was opened.
            return true;
        }

        /// <inheritdoc />
        public async Task StartAccountManagementActivityAsync(AccountManageAction targetAction)
        {
            // Only validates the action: it throws for ExternalLogin and shows nothing.
            ShowWaitSingleton(targetAction);

            await this.OpenManageAccountViaWeb(targetAction);
        }

        /// <inheritdoc />
        public async Task AbandonAccountManagementActionAsync()
        {
            // Removing both entries makes any later callback return Pending from
            // HandleCallbackAsync.
            await this.secureKeyStore.Value.DeleteItemAsync(DataStoreAccountManageCallback);
            await this.secureKeyStore.Value.DeleteItemAsync(AuthDetailsHelper.DataStoreAccountManageType);
        }

        public async Task ForceRefreshAccessTokenAsync(CancellationToken cancellationToken)
        {
            // Replaces the shared source, so an earlier forced refresh is cancelled and only the
            // latest invocation continues.
            cancellationToken = CreateCallbackToken(cancellationToken);

            try
            {
                var pendingAction = await this.GetVarAsync<PendingAccountAction>(DataStoreAccountManageCallback);

                // Checked after each await so a superseded call stops before doing more work.
                cancellationToken.ThrowIfCancellationRequested();

                if (pendingAction == null)
                {
                    return;
                }

                var savedTokenDetails = await this.GetVarAsync<BffApiTokenDetails>(DataStoreBffApiToken);

                cancellationToken.ThrowIfCancellationRequested();

                // Skipped when no tokens are saved or while a callback is being processed.
                if (savedTokenDetails == null || isReading)
                {
                    return;
                }

                // Passes the pending action so an invalid grant signs out with the matching
                // category.
                await this.RefreshAccessTokenAsync(savedTokenDetails, pendingAction.Action, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // We're ok with this exception. This service is cancellable by the last invocation
            }
        }

        private static void ShowWaitSingleton(AccountManageAction action)
        {
            // ExternalLogin is the sign-in leg this class starts itself, so callers may not
            // request it directly.
            if (action == AccountManageAction.ExternalLogin)
            {
                throw new ArgumentException($"{action} targetAction is not supported by AccountManagement service. Use Authentication service for external login.", nameof(action));
            }
        }

        /// <summary>
        /// Opens an auth settings web page.
        /// </summary>
        /// <param name="action">The view to open.</param>
        /// <returns>A <see cref="Task"/>.</returns>
        private async Task OpenManageAccountViaWeb(AccountManageAction action)
        {
            // Starts as Authenticating so the first callback is exchanged as an ExternalLogin.
            var pendingAction = new PendingAccountAction
            {
                Action = action,
                Status = PendingActionStatus.Authenticating,
            };

            await this.secureKeyStore.Value.SaveStringAsync(DataStoreAccountManageCallback, JsonConvert.SerializeObject(pendingAction));

            // The first page is always the sign-in, whatever the target; the target waits in the
            // pending record.
            var authorizeState = await this.authenticationService.Value.GetAuthorisationStateForActionAsync(AccountManageAction.ExternalLogin);

            await this.SaveAuthorizeStateAsync(authorizeState);

            this.deviceCapabilities.Value.ShowWebPage(new Uri(authorizeState.StartUrl), false);
        }

        private async Task<TaskState> HandleCallbackAsync(string url)
        {
            // Without saved tokens there is no account to compare against, and no refresh fallback
            // either.
            var savedTokenDetails = await this.GetVarAsync<BffApiTokenDetails>(DataStoreBffApiToken);

            if (savedTokenDetails == null)
            {
                return TaskState.Pending;
            }

            var authorizeState = await this.GetVarAsync<AuthorizeState>(AuthDetailsHelper.DataStoreAccountManageType);

            if (authorizeState == null)
            {
                return TaskState.Pending;
            }

            var pendingAction = await this.GetVarAsync<PendingAccountAction>(DataStoreAccountManageCallback);

            // Picks the exchange action. For example, {DeleteAccount, Authenticating} gives
            // ExternalLogin, {DeleteAccount, ActionStarted} gives DeleteAccount, and no record
            // gives ExternalLogin.
            var action = (pendingAction?.Status == PendingActionStatus.Authenticating
                ? AccountManageAction.ExternalLogin
                : pendingAction?.Action) ?? AccountManageAction.ExternalLogin;

            var tokenDetails = await this.authenticationService.Value.GetTokenDetailsFromCallbackAsync(url, action, authorizeState);

            // No tokens or an empty Oid falls back to a refresh; success counts as Done, so
            // ProcessUrlAsync goes on with the pending action.
            if (tokenDetails == null || tokenDetails.Oid == Guid.Empty)
            {
                return await this.RefreshAccessTokenAsync(savedTokenDetails, pendingAction?.Action, CancellationToken.None)
                    ? TaskState.Done
                    : TaskState.Pending;
            }

            // The callback signed into a different account than the saved one.
            if (tokenDetails.Oid != savedTokenDetails.Oid)
            {
                // With no pending action, or for DeleteAccount, the mismatch ends silently as
                // Pending without a dialog.
                if (pendingAction == null || pendingAction.Action == AccountManageAction.DeleteAccount)
                {
                    return TaskState.Pending;
                }

                // Completed by the dialog's OK handler; the dialog itself runs as the callback
                // passed to the app lock request.
                var callbackCompleted = new TaskCompletionSource<bool>();

                this.appLockService.Value.RequestLockNow(async () => await this.dialogService.Value.ShowMessage(
                    AppResources.SettingsSigninDetailsMismatchMessage,
                    AppResources.SettingsSigninDetailsMismatchTitle,
                    AppResources.OkButton,
                    () => callbackCompleted.TrySetResult(true)));

                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.AccountActionProcessed, new List<KeyValuePair<string, string?>>
                {
                    new KeyValuePair<string, string?>(AnalyticsEvents.ActionAuthorised, pendingAction.Action.ToString()),
                }, false, false, null);

                // Blocks this callback until the user acknowledges the mismatch.
                await callbackCompleted.Task;

                // Running makes ProcessUrlAsync report the URL as handled without continuing the
                // action.
                return TaskState.Running;
            }

            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.AccountActionProcessed, new List<KeyValuePair<string, string?>>
            {
                new KeyValuePair<string, string?>(AnalyticsEvents.ActionAuthorised, pendingAction?.Action.ToString()),
            }, false, false, null);

            // The new tokens are sent over the messenger; this class never writes them to the
            // store itself.
            this.sharedMessenger.Value.Send(ApiTokenMessage.Create(tokenDetails));

            return TaskState.Done;
        }

        private async Task<bool> RefreshAccessTokenAsync(BffApiTokenDetails savedTokenDetails, AccountManageAction? action, CancellationToken cancellationToken)
        {
            var lockTaken = false;
            try
            {
                // lockTaken guards the release, because WaitAsync can throw on cancellation before
                // the lock is held.
                await RefreshTokenLock.WaitAsync(cancellationToken);
                lockTaken = true;

                cancellationToken.ThrowIfCancellationRequested();

                var refreshToken = await this.authenticationService.Value.RefreshAccessTokenAsync(savedTokenDetails.RefreshToken, cancellationToken).ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();

                // A null result or invalid_grant forces a logout; other errors fall through to the
                // conversion below.
                if (refreshToken == null ||
                    (refreshToken.IsError &&
                     CallbackErrorInvalidGrant.Equals(refreshToken.Error, StringComparison.InvariantCultureIgnoreCase)))
                {
                    await this.SignOutAsync(action);
                    return false;
                }

                var tokenDetails = BffApiTokenDetails.FromRefreshResult(refreshToken, out var error);
                // Accepted only when conversion reported no error and the account Oid is
                // unchanged; a different account returns false without signing out.
                if (string.IsNullOrEmpty(error) && savedTokenDetails.Oid == tokenDetails.Oid)
                {
                    this.sharedMessenger.Value.Send(ApiTokenMessage.Create(tokenDetails));

                    return true;
                }

                return false;
            }
            catch (OperationCanceledException)
            {
                // A cancelled or timed-out refresh gave no new tokens, so it fails like any other.
                return false;
            }
            catch (Exception ex)
            {
                // Other failures are logged and fall through to the final return false.
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                if (lockTaken)
                {
                    RefreshTokenLock.Release();
                }
            }

            return false;
        }

        private async Task SignOutAsync(AccountManageAction? action)
        {
            // A second sign-out waits here, then re-reads the saved tokens before acting.
            await CallbackUrlLock.WaitAsync();
            try
            {
                var savedTokenDetails = await this.GetVarAsync<BffApiTokenDetails>(DataStoreBffApiToken);

                // Nothing saved means there is no session to log out of.
                if (savedTokenDetails == null)
                {
                    return;
                }

                // Maps the action to a logout category: null gives Option2, DeleteAccount gives
                // Option12, and any other action gives Option13.
                var category = action switch
                {
                    null => ServiceCategory.Option2,
                    AccountManageAction.DeleteAccount => ServiceCategory.Option12,
                    _ => ServiceCategory.Option13,
                };

                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ExternalLogOut, new List<KeyValuePair<string, string?>>
                {
                    new KeyValuePair<string, string?>(AnalyticsEvents.ActionAuthorised, action?.ToString()),
                }, false, false, null);

                // For example, an invalid grant during a DeleteAccount refresh logs both
                // ExternalLogOut and AccountDeleted.
                if (category == ServiceCategory.Option12)
                {
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.AccountDeleted, null, false, false, null);
                }

                await this.logoutService.Value.ForceLogoutAsync(category);
            }
            finally
            {
                CallbackUrlLock.Release();
            }
        }

        private async Task SaveAuthorizeStateAsync(AuthorizeState authorizeState)
        {
            // Only one authorize state is kept at a time; each save replaces the previous one.
            await this.secureKeyStore.Value.SaveStringAsync(AuthDetailsHelper.DataStoreAccountManageType, JsonConvert.SerializeObject(authorizeState));
        }

        /// <summary>
        /// Sets <see cref="isReading"/> to true.
        /// </summary>
        private static void SetIsReadingTrue()
        {
            isReading = true;
        }

        /// <summary>
        /// Sets <see cref="isReading"/> to false.
        /// </summary>
        private static void SetIsReadingFalse()
        {
            isReading = false;
        }

        private static CancellationToken CreateCallbackToken(CancellationToken cancellationToken)
        {
            // The previous source is cancelled before it is replaced, so at most one linked
            // refresh stays live.
            cancellationCallbackSource?.Cancel();
            // Linked, so either the caller's token or a later cancel stops the refresh.
            cancellationCallbackSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            return cancellationCallbackSource.Token;
        }

        /// <summary>
        /// Attempts to retrieve a var from the secure key store.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="name">The name of the value in the datastore.</param>
        /// <returns>The value.</returns>
        private async Task<T?> GetVarAsync<T>(string name)
        {
            var json = await this.secureKeyStore.Value.GetStringAsync(name);
            // A missing or empty entry yields default, which is null for the reference types read
            // here.
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                // the value may be corrupt or have been stored in a different format
                return default;
            }
        }
    }
}
