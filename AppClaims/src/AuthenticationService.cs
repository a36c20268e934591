using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Contracts.EventLogging;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Locking;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Navigation;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Progress;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Security;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Services.Api;
using Bravavel.Mobile.MyBravavel.Core.Contracts.Storage;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using CommunityToolkit.Mvvm.Messaging;
using IdentityModel.OidcClient;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The android implementation of <see cref="IAccountManagementService"/>.
    /// </summary>
    internal sealed class AuthenticationService : IAccountManagementService, IUrlRouter, IAccountActions
    {
        /// <summary>
        /// Defines the content key in the callback data to indicate that an error occurred during external login.
        /// </summary>
        private const string ErrorContentKey = "error";

        /// <summary>
        /// Defines the content value to indicate access denied, used in the callback data when an external login is cancelled.
        /// </summary>
        private const string AccessDeniedContentValue = "access_denied";

        /// <summary>
        /// Defines the content value to indicate an invalid refresh token, used in the callback data when the
        /// refresh fails because the refresh token is no longer valid.
        /// </summary>
        private const string InvalidGrantContentValue = "invalid_grant";

        private static bool isShowAuthenticationInProgressSession;
        private static CancellationTokenSource? inProgressTokenRefreshCancellationTokenSource;

        private static readonly SemaphoreSlim ReauthorisationSemaphore = new (1);
        private static readonly SemaphoreSlim LogoutSemaphore = new (1);

        private readonly Lazy<IStorageService> securePreferencesStorageManager;
        private readonly Lazy<IDeviceService> browserService;
        private readonly Lazy<IAuthService> myBravavelAccountManager;
        private readonly Lazy<ISessionService> sessionService;
        private readonly Lazy<IExceptionLogger> eventLoggingService;
        private readonly Lazy<IAppLockService> securityManager;
        private readonly Lazy<IUserFeedbackService> progressIndicatorService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationService" /> class.
        /// </summary>
        /// <param name="securePreferencesStorageManager">A lazy instance of an object for changing internal secure user preferences.</param>
        /// <param name="browserService">A lazy instance of an object to use when opening external links.</param>
        /// <param name="myBravavelAccountManager">A lazy instance of an object to use for managing authentication to authenticated backend APIs.</param>
        /// <param name="sessionService">A lazy instance of an object for ending the user session.</param>
        /// <param name="eventLoggingService">A lazy instance of an object for logging handled exceptions.</param>
        /// <param name="securityManager">A lazy instance of an object for managing the lock state.</param>
        /// <param name="progressIndicatorService">A lazy instance of an object to use when indicating progress to the user.</param>
        /// <param name="analyticsService">A lazy instance of an object for analytics.</param>
        /// <param name="messenger">A lazy instance of a messenger.</param>
        public AuthenticationService(Lazy<IStorageService> securePreferencesStorageManager, Lazy<IDeviceService> browserService, Lazy<IAuthService> myBravavelAccountManager, Lazy<ISessionService> sessionService, Lazy<IExceptionLogger> eventLoggingService, Lazy<IAppLockService> securityManager, Lazy<IUserFeedbackService> progressIndicatorService, Lazy<IAnalyticsService> analyticsService, Lazy<IMessenger> messenger)
        {
            this.securePreferencesStorageManager = securePreferencesStorageManager;
            this.browserService = browserService;
            this.myBravavelAccountManager = myBravavelAccountManager;
            this.sessionService = sessionService;
            this.eventLoggingService = eventLoggingService;
            this.securityManager = securityManager;
            this.progressIndicatorService = progressIndicatorService;
            this.analyticsService = analyticsService;
            this.messenger = messenger;
        }

        /// <inheritdoc />
        public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string>? data, bool isUrlSentToApp)
        {
            // Cancels any token refresh already running, so it cannot race the callback processing
            // below for the same stored tokens.
            inProgressTokenRefreshCancellationTokenSource?.Cancel();

            // Check if the automatic processing of the url should be aborted.
            var calledDomain = string.Empty;
            // The called-domain entry is only read when callback data is present. A missing key
            // leaves the URL to be processed normally.
            var isCalledDomain = data != null && data.TryGetValue(IdentityProviderAppLinkConstants.CallbackIsCalledDomainKey, out calledDomain);

            // On a matching called domain the pending request is dropped and nothing further is
            // processed. The caller only gets true back when the URL was sent to the app.
            if (isCalledDomain && calledDomain == IdentityProviderAppLinkConstants.MatchedValueForCalledDomain)
            {
                await this.securePreferencesStorageManager.Value.DeleteItemAsync(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
                return isUrlSentToApp;
            }

            try
            {
                // This static flag is shared by all instances. While it is set,
                // ForceRefreshAccessTokenAsync skips refreshing. The finally block clears it on
                // every exit path, including early returns and exceptions.
                ShowWaitDialogHelper();
                if (isUrlSentToApp)
                {
                    // The wait indicator is shown only when the URL was sent to the app. The
                    // finally block dismisses it under the same condition, so the two calls stay
                    // paired.
                    await this.progressIndicatorService.Value.ShowWaitAsync();
                }

                // Running counts as handled (true), for example after a different-account sign-in.
                // Pending counts as not handled (false).
                var tokenState = await this.GetTokenDetailsAsync(url);
                if (tokenState != TaskState.Done)
                {
                    return tokenState == TaskState.Running;
                }

                // A missing or unreadable request gives false, even though the token step has
                // already finished.
                var currentRequest = await this.ReadStoredValueAsync<AccountManageRequest>(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
                if (currentRequest == null)
                {
                    return false;
                }

                // Secondary means the second leg has come back. The stored request is removed
                // first, so a repeated callback cannot replay the action, and then the action is
                // reported through the messenger.
                if (currentRequest.Mode == AccountManageRequest.ManageMode.Secondary)
                {
                    await this.securePreferencesStorageManager.Value.DeleteItemAsync(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
                    this.messenger.Value.Send(new AccountActionMessage(currentRequest.ManageAction));
                    return true;
                }

                // Getting here means the Primary leg, an external login, has completed. The
                // requested action itself now needs its own authorisation state.
                var authorisationStateToPersist = await this.myBravavelAccountManager.Value.GetAuthorisationStateForActionAsync(currentRequest.ManageAction);

                if (authorisationStateToPersist == null)
                {
                    await this.securePreferencesStorageManager.Value.DeleteItemAsync(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
                    return false;
                }

                // The request must be saved as Secondary before the browser opens. Otherwise the
                // callback from the second leg would be handled as Primary again and start another
                // round.
                currentRequest.Mode = AccountManageRequest.ManageMode.Secondary;
                await this.securePreferencesStorageManager.Value.SaveStringAsync(StorageKeys.CurrentAccountManagementActionAndResultFilePath, JsonConvert.SerializeObject(currentRequest));
                // The new authorisation state must be persisted before the browser opens, because
                // GetTokenDetailsAsync reads it back to validate the next callback.
                await this.UpdateCurrentExternalLoginActionAndPersist(authorisationStateToPersist);
                this.browserService.Value.ShowWebPage(new Uri(authorisationStateToPersist.StartUrl), false);
            }
            catch (Exception exception)
            {
                // Log and continue silently.
                await eventLoggingService.Value.LogHandledExceptionAsync(exception);
                // Any failure gives false. The finally block still dismisses the indicator and
                // clears the in-progress flag.
                return false;
            }
            finally
            {
                if (isUrlSentToApp)
                {
                    await this.progressIndicatorService.Value.DismissWaitAsync();
                }

                HideWaitDialogHelper();
            }

            return true;
        }

        /// <inheritdoc/>
        public async Task StartAccountManagementActivityAsync(AccountManageAction actionToPerform)
        {
            // Rejects ExternalLogin before anything is stored.
            ValidateAccountManageAction(actionToPerform);
            await this.GetCurrentAuthorisationStateAndStartProcessAsync(actionToPerform);
        }

        /// <inheritdoc />
        public async Task AbandonAccountManagementActionAsync()
        {
            await this.securePreferencesStorageManager.Value.DeleteItemAsync(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
            await this.securePreferencesStorageManager.Value.DeleteItemAsync(StorageKeys.ExternalLoginActionProgressCancellationToken);
        }

        /// <inheritdoc/>
        public async Task ForceRefreshAccessTokenAsync(CancellationToken cancellationToken)
        {
            var inRefreshProgressToken = RestartTokenRefreshCancellation(cancellationToken);

            try
            {
                var currentRequest = await this.ReadStoredValueAsync<AccountManageRequest>(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
                inRefreshProgressToken.ThrowIfCancellationRequested();

                if (currentRequest == null)
                {
                    return;
                }

                var token = await this.ReadStoredValueAsync<BffApiTokenDetails>(StorageKeys.TokenDetails);
                inRefreshProgressToken.ThrowIfCancellationRequested();

                // Guard against trying to reload when not signed in or while a url is being processed.
                if (token == null || isShowAuthenticationInProgressSession)
                {
                    return;
                }

                await this.RefreshSessionAsync(token, currentRequest.ManageAction, inRefreshProgressToken);
            }
            catch (OperationCanceledException)
            {
                // Gracefully cease the attempt to reauthenticate when token refresh is cancelled.
            }
        }

        /// <summary>
        /// Ensures that the account management action to be performed is supported.
        /// </summary>
        /// <param name="actionToPerform">The action to be performed.</param>
        /// <exception cref="ArgumentException">Expects a valid action to be given otherwise throws.</exception>
        private static void ValidateAccountManageAction(AccountManageAction actionToPerform)
        {
            // ExternalLogin is used internally as the first leg of every action, so callers may
            // not request it directly.
            if (actionToPerform == AccountManageAction.ExternalLogin)
            {
                throw new ArgumentException($"Unsupported account manage action specified (specifically {actionToPerform}).", nameof(actionToPerform));
            }
        }

        /// <summary>
        /// Stores the requested action, obtains the authorisation state for the external login and
        /// shows the web page for its starting URL.
        /// </summary>
        /// <param name="actionToUse">The account management action to use.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        private async Task GetCurrentAuthorisationStateAndStartProcessAsync(AccountManageAction actionToUse)
        {
            // The request is stored as Primary before the browser opens, so that the returning
            // callback is validated against ExternalLogin and then moves on to the requested
            // action.
            var currentRequest = new AccountManageRequest { ManageAction = actionToUse, Mode = AccountManageRequest.ManageMode.Primary };
            await this.securePreferencesStorageManager.Value.SaveStringAsync(StorageKeys.CurrentAccountManagementActionAndResultFilePath, JsonConvert.SerializeObject(currentRequest));
            // The first leg always uses ExternalLogin, whatever action was requested. The
            // requested action runs afterwards, once ProcessUrlAsync handles the callback.
            var currentAuthorisationState = await this.myBravavelAccountManager.Value.GetAuthorisationStateForActionAsync(AccountManageAction.ExternalLogin);
            await this.UpdateCurrentExternalLoginActionAndPersist(currentAuthorisationState);
            this.browserService.Value.ShowWebPage(new Uri(currentAuthorisationState.StartUrl), false);
        }

        /// <summary>
        /// Obtains the token details from the callback url and compares them with the stored token details.
        /// </summary>
        /// <param name="callbackUrl">The url that launched the app.</param>
        /// <returns>The state of the token processing.</returns>
        private async Task<TaskState> GetTokenDetailsAsync(string callbackUrl)
        {
            var storedTokenDetails = await this.ReadStoredValueAsync<BffApiTokenDetails>(StorageKeys.TokenDetails);
            if (storedTokenDetails == null)
            {
                // Without stored tokens (not signed in) or without a saved authorisation state,
                // the callback cannot be checked and is reported as Pending.
                return TaskState.Pending;
            }

            var authorizeState = await this.ReadStoredValueAsync<AuthorizeState>(StorageKeys.ExternalLoginActionProgressCancellationToken);
            if (authorizeState == null)
            {
                return TaskState.Pending;
            }

            var currentRequest = await this.ReadStoredValueAsync<AccountManageRequest>(StorageKeys.CurrentAccountManagementActionAndResultFilePath);
            // A Primary callback answers the ExternalLogin leg, so it is validated as
            // ExternalLogin. Any other mode uses the stored action. With no stored request this is
            // null and falls back to None.
            var actionToUse = currentRequest?.Mode == AccountManageRequest.ManageMode.Primary ? AccountManageAction.ExternalLogin : currentRequest?.ManageAction;

            var tokenDetails = await this.myBravavelAccountManager.Value.GetTokenDetailsFromCallbackAsync(callbackUrl, actionToUse ?? AccountManageAction.None, authorizeState);

            // When the callback gives no usable identity (null, or an empty Oid), the stored
            // tokens are refreshed instead. Only a successful refresh lets processing continue.
            if (tokenDetails == null || tokenDetails.Oid == Guid.Empty)
            {
                // Passes None as the cancellation token, so this refresh cannot be cancelled
                // through that token.
                var refreshed = await this.RefreshSessionAsync(storedTokenDetails, currentRequest?.ManageAction, CancellationToken.None);
                return refreshed ? TaskState.Done : TaskState.Pending;
            }

            // The same account signed in again: the new tokens are published and processing
            // continues.
            if (tokenDetails.Oid == storedTokenDetails.Oid)
            {
                this.analyticsService.Value.LogEvent(StringTable.Text222, new List<KeyValuePair<string, string?>>
                                                                          {
                                                                              new (StringTable.Text019, currentRequest?.ManageAction.ToString())
                                                                          });

                this.messenger.Value.Send(TokenDetailsMessage.From(tokenDetails));
                return TaskState.Done;
            }

            // A different account with no meaningful stored action is not treated as a mismatch.
            // It is reported as Pending, so nothing is locked and the URL is not handled.
            if (currentRequest == null || currentRequest.ManageAction == default)
            {
                return TaskState.Pending;
            }

            // A different account signed in, so lock the app and tell the user before continuing.
            var completion = new TaskCompletionSource<bool>();
            // The message is shown from the lock callback. The completion is set only when the
            // user presses OK.
            this.securityManager.Value.RequestLockNow(async () => await this.progressIndicatorService.Value.ShowMessage(
                                                                      AppResources.SettingsSigninDetailsMismatchMessage,
                                                                      AppResources.SettingsSigninDetailsMismatchTitle,
                                                                      AppResources.OkButton,
                                                                      () => completion.TrySetResult(true)));

            this.analyticsService.Value.LogEvent(StringTable.Text222, new List<KeyValuePair<string, string?>>
                                                                      {
                                                                          new (StringTable.Text019, currentRequest.ManageAction.ToString())
                                                                      });

            // Holds the call until the user confirms. Running then tells ProcessUrlAsync that the
            // URL was handled but the flow must not continue.
            await completion.Task;
            return TaskState.Running;
        }

        /// <summary>
        /// Refreshes the access token and logs the user out when the refresh token is no longer valid.
        /// </summary>
        /// <param name="tokenDetails">The current token details.</param>
        /// <param name="manageAction">The current account management action, if any.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Whether the token was refreshed successfully.</returns>
        private async Task<bool> RefreshSessionAsync(BffApiTokenDetails tokenDetails, AccountManageAction? manageAction, CancellationToken cancellationToken)
        {
            var semaphoreAcquired = false;

            try
            {
                // The flag records whether the wait actually succeeded. If WaitAsync is cancelled,
                // the finally block must not release a slot it never took.
                await ReauthorisationSemaphore.WaitAsync(cancellationToken);
                semaphoreAcquired = true;
                // Cancellation is checked after each await, so a superseded refresh stops before
                // it acts on stale results.
                cancellationToken.ThrowIfCancellationRequested();

                var refreshResult = await this.myBravavelAccountManager.Value.RefreshAccessTokenAsync(tokenDetails.RefreshToken, cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // Only a null result or an invalid_grant error forces a sign-out. Any other error
                // falls through: FromRefreshResult reports it, and the method returns false with
                // the user still signed in.
                if (refreshResult == null || (refreshResult.IsError && InvalidGrantContentValue.Equals(refreshResult.Error, StringComparison.InvariantCultureIgnoreCase)))
                {
                    await this.LogoutAsync(manageAction);
                    return false;
                }

                var refreshedTokenDetails = BffApiTokenDetails.FromRefreshResult(refreshResult, out var error);

                // Refreshed tokens are published only when they belong to the same account
                // (matching Oid). A refresh that returns another identity is rejected without a
                // sign-out.
                if (string.IsNullOrEmpty(error) && tokenDetails.Oid == refreshedTokenDetails.Oid)
                {
                    this.messenger.Value.Send(TokenDetailsMessage.From(refreshedTokenDetails));
                    return true;
                }

                return false;
            }
            catch (OperationCanceledException)
            {
                // A cancelled or timed-out refresh gave no new tokens, so it fails like any other.
                return false;
            }
            catch (Exception exception)
            {
                // Log and continue silently.
                await eventLoggingService.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    ReauthorisationSemaphore.Release();
                }
            }

            // Reached only after a logged exception.
            return false;
        }

        /// <summary>
        /// Forces the user to be logged out when signed in.
        /// </summary>
        /// <param name="manageAction">The current account management action, if any.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task LogoutAsync(AccountManageAction? manageAction)
        {
            // Serialises sign-outs, so concurrent rejected refreshes do not overlap.
            await LogoutSemaphore.WaitAsync();

            try
            {
                // Token details are re-read under the lock. When none are stored there is nothing
                // to sign out of, and no event is logged.
                var tokenDetails = await this.ReadStoredValueAsync<BffApiTokenDetails>(StorageKeys.TokenDetails);
                if (tokenDetails == null)
                {
                    return;
                }

                BenefitType logoutReason;
                // The reason depends on the action: null (no stored request) gives Extras, default
                // gives Pharmacy, and any other action gives Travel.
                if (!manageAction.HasValue)
                {
                    logoutReason = BenefitType.Extras;
                }
                else if (manageAction.Value == default)
                {
                    logoutReason = BenefitType.Pharmacy;
                }
                else
                {
                    logoutReason = BenefitType.Travel;
                }

                this.analyticsService.Value.LogEvent(StringTable.Text224, new List<KeyValuePair<string, string?>>
                                                                          {
                                                                              new (StringTable.Text019, manageAction?.ToString())
                                                                          });

                // The Pharmacy case, a default action, also logs an extra analytics event.
                if (logoutReason == BenefitType.Pharmacy)
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text227);
                }

                await this.sessionService.Value.ForceLogoutAsync(logoutReason);
            }
            finally
            {
                LogoutSemaphore.Release();
            }
        }

        /// <summary>
        /// Persists the authorisation state of the current external login.
        /// </summary>
        /// <param name="externalLoginResult">The authorisation state to persist.</param>
        /// <returns>A Task.</returns>
        private async Task UpdateCurrentExternalLoginActionAndPersist(AuthorizeState? externalLoginResult)
        {
            // A null state is still serialised and saved, overwriting any earlier state.
            await this.securePreferencesStorageManager.Value.SaveStringAsync(StorageKeys.ExternalLoginActionProgressCancellationToken, JsonConvert.SerializeObject(externalLoginResult));
        }

        /// <summary>
        /// Marks that a url is being processed, so that token refreshes are skipped meanwhile.
        /// </summary>
        private static void ShowWaitDialogHelper()
        {
            isShowAuthenticationInProgressSession = true;
        }

        /// <summary>
        /// Marks that a url is no longer being processed.
        /// </summary>
        private static void HideWaitDialogHelper()
        {
            isShowAuthenticationInProgressSession = false;
        }

        /// <summary>
        /// Cancels any token refresh in progress and starts a new cancellation scope linked to the given token.
        /// </summary>
        /// <param name="cancellationToken">The token to link to.</param>
        /// <returns>The token of the new cancellation scope.</returns>
        private static CancellationToken RestartTokenRefreshCancellation(CancellationToken cancellationToken)
        {
            // Each new refresh cancels the previous one, so only the latest runs to completion.
            inProgressTokenRefreshCancellationTokenSource?.Cancel();
            // The linked source is cancelled either by the caller's token or by the next restart
            // or callback.
            inProgressTokenRefreshCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            return inProgressTokenRefreshCancellationTokenSource.Token;
        }

        /// <summary>
        /// Reads a stored value and deserialises it if successfully read, otherwise null.
        /// </summary>
        /// <typeparam name="T">The type to read.</typeparam>
        /// <param name="key">The storage key of the value.</param>
        /// <returns>The deserialised value if found, otherwise the default value.</returns>
        private async Task<T?> ReadStoredValueAsync<T>(string key)
        {
            var serialisedContent = await this.securePreferencesStorageManager.Value.GetStringAsync(key);

            // A missing or empty value gives default without attempting deserialisation.
            if (string.IsNullOrEmpty(serialisedContent))
            {
                return default;
            }

            try
            {
                // Malformed JSON gives default rather than throwing. Exceptions thrown by the
                // storage read itself still reach the caller.
                return JsonConvert.DeserializeObject<T>(serialisedContent);
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}
