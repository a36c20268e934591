/*
 * Runs OpenID Connect sign-in through one cached IdentityModel OidcClient. It covers interactive
 * login in an in-app browser, preparing and completing authorize requests for account actions and
 * silent token-hint logins, and refreshing tokens. A successful login becomes BffApiTokenDetails,
 * which are serialised into the secure key store together with the hashed oid, an email-domain
 * analytics value and two flags; a failed login deletes the stored token items instead. Incoming
 * URLs go to the account management flow, or to the app launcher when an authorize state is
 * stored, and the launcher's result picks the dialog to show. The client is created on first use
 * and then shared, with each flow resetting its Browser or Authority before use.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using IdentityModel.Client;
    using IdentityModel.OidcClient;
    using IdentityModel.OidcClient.Browser;
    using IdentityModel.OidcClient.Results;
    using Newtonsoft.Json;

    /// <summary>
    /// Implements three interfaces over the same shared client and key store, so state set by one
    /// flow, such as the client's Authority, is still there when another flow runs.
    /// </summary>
    internal sealed class AuthenticationService2 :
        IAuthenticationService2,
        IUrlRouter,
        IAccountSessionService
    {
        public const string AuthResponseType = "auth";
        private const string OidcErrorParameter = "error";
        private const string OidcErrorDescriptionParameter = "error_description";
        private const string OidcParameterFormat = "{0}://{1}";

        /// <summary>
        /// SHA-256 Base64 hashes compared against the lowercased oid of a user who has just signed
        /// in; a match switches on redirection in remote configuration.
        /// </summary>
        private static readonly string[] RedirectionOidHashes = new[]
        {
            ResourceStrings.GetString(44608),
            ResourceStrings.GetString(44662)
        };

        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is resolved only when its Value is first read
        /// by one of the methods below.
        /// </summary>
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IBrowser> appInAppBrowser;
        private readonly Lazy<IOidcClientProvider> oidcClientManager;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<ISiblingTokenIssuer> siblingTokenIssuer;
        private readonly Lazy<IAccountManagementFlow> accountManagementFlow;
        private readonly Lazy<IAuthenticatedAppLauncher> appLauncher;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<MembershipService> membershipService;

        /// <summary>
        /// Passed to the login browser in whole seconds, so the user has 20 × 60 = 1200 seconds
        /// before the browser step times out.
        /// </summary>
        private readonly TimeSpan timeoutUserCanceled = TimeSpan.FromMinutes(20);
        /// <summary>
        /// Stays null until the background load started by the constructor finishes, and stays null
        /// if remote configuration returns nothing; StoreEmailDomainAsync copes with null.
        /// </summary>
        private string[] federatedDomains;
        /// <summary>
        /// Created once by GetOrCreateClientAsync and then reused by every flow in this class.
        /// </summary>
        private OidcClient reusableOidcClient = null;

        public AuthenticationService2(
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IBrowser> appInAppBrowser,
            Lazy<IOidcClientProvider> oidcClientManager,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ILoggingService> loggingService,
            Lazy<ISiblingTokenIssuer> siblingTokenIssuer,
            Lazy<IAccountManagementFlow> accountManagementFlow,
            Lazy<IAuthenticatedAppLauncher> appLauncher,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<MembershipService> membershipService)
        {
            this.secureKeyStore = secureKeyStore;
            this.appInAppBrowser = appInAppBrowser;
            this.oidcClientManager = oidcClientManager;
            this.remoteConfiguration = remoteConfiguration;
            this.loggingService = loggingService;
            this.siblingTokenIssuer = siblingTokenIssuer;
            this.accountManagementFlow = accountManagementFlow;
            this.appLauncher = appLauncher;
            this.dialogService = dialogService;
            this.analyticsTracker = analyticsTracker;
            this.membershipService = membershipService;

            // Starts loading federated domains without awaiting, so the constructor returns before
            // the domain list is known.
            this.InitAuthDomains();
        }

        /// <summary>
        /// Builds one URI from a resource format string and two resource parts; it serves as both
        /// the login redirect and the post-logout redirect of the client.
        /// </summary>
        public static string BuildRedirectUri()
        {
            return string.Format(
                ResourceStrings.GetString(44433),
                ResourceStrings.GetString(44596),
                ResourceStrings.GetString(44607));
        }

        /// <inheritdoc />
        public Task<DownloadResult> AuthenticateAsync(bool interactive)
        {
            return this.AuthenticateAsync(interactive, CancellationToken.None);
        }

        /// <inheritdoc />
        public async Task<DownloadResult> AuthenticateAsync(bool interactive, CancellationToken cancellationToken)
        {
            // The in-app browser has to be set here because GetOrCreateClientAsync clears Browser
            // whenever it reuses the cached client.
            var oidcClient = await this.ConfigureClientAsync(this.appInAppBrowser.Value).ConfigureAwait(false);

            // prompt=login asks the identity provider to request credentials even when a session
            // already exists.
            var parameters = new Parameters
            {
                new KeyValuePair<string, string>("prompt", "login")
            };

            // Only interactive logins add the federated acr_values hint; non-interactive ones send
            // prompt=login alone.
            if (interactive)
            {
                parameters.Add(new KeyValuePair<string, string>("acr_values", "hint:federated"));
            }

            var result = await oidcClient.LoginAsync(
                new LoginRequest
                {
                    BrowserTimeout = (int)this.timeoutUserCanceled.TotalSeconds,
                    BrowserDisplayMode = DisplayMode.Visible,
                    FrontChannelExtraParameters = parameters,
                },
                cancellationToken).ConfigureAwait(false);

            // Protocol errors go through CheckForPolicyResetAsync, which deletes stored token
            // items and turns known error prefixes into the default message.
            if (result.IsError)
            {
                return await this.CheckForPolicyResetAsync(result.Error).ConfigureAwait(false);
            }

            // FromLoginResult reports failure by returning null and putting the reason in error,
            // which then follows the same path as a protocol error.
            var tokenDetails = BffApiTokenDetails.FromLoginResult(result, out var error);
            if (tokenDetails == null)
            {
                return await this.CheckForPolicyResetAsync(error).ConfigureAwait(false);
            }

            // The oid is lowercased before hashing, so a match does not depend on the casing of
            // the GUID string.
            if (RedirectionOidHashes.Any(x => x == StringExtensions2.ToSha256Base64(tokenDetails.Oid.ToString().ToLowerInvariant())))
            {
                await this.remoteConfiguration.Value.EnableRedirectionAsync(true).ConfigureAwait(false);
            }

            // Tokens are saved before cancellation is checked, so a late cancel still leaves the
            // new tokens stored before OperationCanceledException is thrown.
            await this.SaveBffApiTokenDetails(tokenDetails).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();

            // Success is reported as a result carrying zero counts.
            return DownloadResult.FromNumbers(0L, 0);
        }

        /// <inheritdoc />
        public async Task<AuthorizeState> GetAuthorisationStateForActionAsync(AccountManageAction action)
        {
            var oidcClient = await this.GetOrCreateClientAsync().ConfigureAwait(false);

            // Overwrites the Authority on the shared client; the value stays in place for every
            // later call until another action sets it again.
            oidcClient.Options.Authority = AccountMessages.GetAccountActionMessage(action);

            // ExternalLogin uses prompt=none so the provider answers without showing UI; every
            // other action prepares a plain login.
            if (action == AccountManageAction.ExternalLogin)
            {
                var parameters = new Parameters
                {
                    new KeyValuePair<string, string>("prompt", "none")
                };
                return await oidcClient.PrepareLoginAsync(parameters).ConfigureAwait(false);
            }

            return await oidcClient.PrepareLoginAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<BffApiTokenDetails> GetTokenDetailsFromCallbackAsync(string url, AccountManageAction action, AuthorizeState state)
        {
            var oidcClient = await this.GetOrCreateClientAsync().ConfigureAwait(false);
            // Sets the same per-action Authority that was used when the state was prepared, before
            // the response is processed against it.
            oidcClient.Options.Authority = AccountMessages.GetAccountActionMessage(action);

            var result = await oidcClient.ProcessResponseAsync(url, state).ConfigureAwait(false);

            if (result.IsError)
            {
                return null;
            }

            // Returns null both for a protocol error and for a result that FromLoginResult cannot
            // turn into token details.
            var tokenDetails = BffApiTokenDetails.FromLoginResult(result, out var error);
            if (string.IsNullOrEmpty(error))
            {
                return tokenDetails;
            }

            return null;
        }

        public async Task<RefreshTokenResult> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            var oidcClient = await this.GetOrCreateClientAsync()
                .ConfigureAwait(false);

            // No extra parameters and no scope are passed, so the refresh asks for whatever scope
            // the server grants by default.
            return await oidcClient
                .RefreshTokenAsync(refreshToken, null, null, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<RefreshTokenResult> ForceRefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            // Unlike RefreshAccessTokenAsync, this asks for the provider's scopes explicitly, and
            // it checks cancellation after each awaited step.
            var scope = await this.oidcClientManager.Value.GetScopesAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            var oidcClient = await this.GetOrCreateClientAsync()
                .ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            var result = await oidcClient
                .RefreshTokenAsync(refreshToken, null, scope, cancellationToken)
                .ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            return result;
        }

        /// <inheritdoc />
        public async Task<BffApiTokenDetails> GetCurrentBffApiTokenDetailsAsync(CancellationToken cancellationToken)
        {
            var tokenDetailsJson = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(46382)).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            // A missing or empty stored value means no one is signed in and gives null; malformed
            // JSON is logged and also gives null.
            if (string.IsNullOrEmpty(tokenDetailsJson))
            {
                return null;
            }

            try
            {
                var tokenDetails = JsonConvert.DeserializeObject<BffApiTokenDetails>(tokenDetailsJson);
                return tokenDetails;
            }
            catch (Exception e)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(e);
            }

            return null;
        }

        /// <inheritdoc />
        public async Task<AuthorizeState> GetAuthorizeStateWithTokenHintAsync(CancellationToken cancellationToken)
        {
            // The sibling token becomes the id_token_hint; when none is issued, null is returned
            // and no authorize request is prepared.
            var token = await this.siblingTokenIssuer.Value.IssueSiblingTokenAsync(SiblingTokenKind.Option4, cancellationToken).ConfigureAwait(false);

            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            else
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            var oidcClient = await this.GetOrCreateClientAsync()
                .ConfigureAwait(false);

            // prompt=none combined with id_token_hint asks the provider to sign in silently as the
            // user named by the token.
            var options = new Parameters
                {
                    { "prompt", "none" },
                    { "id_token_hint", token }
                };

            cancellationToken.ThrowIfCancellationRequested();
            return await oidcClient.PrepareLoginAsync(options, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<CallbackResult> CanContinueWithAuthStateAsync(AuthorizeState authState, Uri callbackUri)
        {
            // Any exception on this path is logged and reported as Failure, so callers only ever
            // see one of the three CallbackResult values.
            try
            {
                if (authState == null)
                {
                    return CallbackResult.Failure;
                }

                var oidcClient = await this.GetOrCreateClientAsync().ConfigureAwait(false);
                // The original string of the callback URI is processed against the state that was
                // prepared earlier.
                var result = await oidcClient.ProcessResponseAsync(callbackUri.OriginalString, authState).ConfigureAwait(false);

                if (result != null && result.IsError)
                {
                    return CallbackResult.Failure;
                }

                // Read before comparing oids, so the stored user can be checked against the one
                // the provider just signed in.
                var currentTokenDetails = await this.GetCurrentBffApiTokenDetailsAsync(CancellationToken.None).ConfigureAwait(false);
                var tokenDetails = BffApiTokenDetails.FromLoginResult(result, out var error);

                if (!string.IsNullOrEmpty(error))
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(new Exception(error)).ConfigureAwait(false);
                    return CallbackResult.Failure;
                }

                // The null-conditional operators mean that when nothing is stored but the new
                // login has an oid, the values differ and the result is Cancelled; when both are
                // null the login counts as Success.
                if (currentTokenDetails?.Oid != tokenDetails?.Oid)
                {
                    this.analyticsTracker.Value.LogEvent(
                        AnalyticsEvents.SeamlessLoginMismatchEvent,
                        new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.CommunicationKey, AppResources.OIDMismatchExceptionMessage) },
                        false,
                        false,
                        null);

                    return CallbackResult.Cancelled;
                }

                return CallbackResult.Success;
            }
            catch (Exception e)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(e);
                return CallbackResult.Failure;
            }
        }

        /// <inheritdoc />
        public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> urlParameters, bool isSeamlessLogin)
        {
            // Only the presence of the logout parameter is checked; its value is discarded, and a
            // null parameter dictionary counts as no logout.
            var federatedLogoutRequested = urlParameters?.TryGetValue(ResourceStrings.GetString(46769), out _) ?? false;
            var latestAuthState = await this.ReadStoredValueAsync<AuthorizeState>(ResourceStrings.GetString(46801)).ConfigureAwait(false);

            // With no stored authorize state, the URL is not part of a pending login and is handed
            // to the account management flow.
            if (latestAuthState == null)
            {
                return await this.accountManagementFlow.Value.ProcessUrlAsync(url, urlParameters, isSeamlessLogin).ConfigureAwait(false);
            }

            // A logout that comes back with an error is logged, and the stored state is deleted so
            // that later URLs go to the account management flow.
            if (federatedLogoutRequested && urlParameters.TryGetValue("error", out var error))
            {
                await this.loggingService.Value.LogHandledExceptionAsync(new Exception(error)).ConfigureAwait(false);
                await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(46801)).ConfigureAwait(false);
            }

            // The launcher's result decides the dialog; Success shows nothing.
            var callbackResult = await this.appLauncher.Value.CallbackReceivedAsync(url, isSeamlessLogin).ConfigureAwait(false);
            await this.ShowAccountMessageAsync(callbackResult);

            // The membership portal event is logged whatever the callback result was, and the URL
            // is always reported as handled.
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.MembershipPortalEvent, this.GetLocationDictionary(), false, true, null);

            return true;
        }

        /// <summary>
        /// Cancelled here means an oid mismatch, so the mismatch message is shown; Failure shows a
        /// general error; Success shows nothing.
        /// </summary>
        private async Task ShowAccountMessageAsync(CallbackResult result)
        {
            if (result == CallbackResult.Cancelled)
            {
                await this.dialogService.Value.ShowMessage(
                    AppResources.SettingsSigninDetailsMismatchMessage,
                    AppResources.SettingsSigninDetailsMismatchTitle);
            }
            else if (result == CallbackResult.Failure)
            {
                await this.dialogService.Value.ShowMessage(
                    AppResources.BcdGeneralErrorMessage,
                    AppResources.BcdGeneralErrorMessageTitle);
            }
        }

        /// <summary>
        /// Only the first address is used; with no contact information, no addresses or an empty
        /// postcode, the list comes back empty.
        /// </summary>
        private List<KeyValuePair<string, string>> GetLocationDictionary()
        {
            var dimensionLocation = new List<KeyValuePair<string, string>>();
            var postcode = this.membershipService.Value.Membership.ContactInformation?.Addresses?.FirstOrDefault()?.PostCode;

            if (!string.IsNullOrEmpty(postcode))
            {
                dimensionLocation.Add(new KeyValuePair<string, string>(AnalyticsEvents.PostcodeKey, postcode));
            }

            return dimensionLocation;
        }

        private void InitAuthDomains()
        {
            // Fire and forget: the task is not observed, so this method returns at once.
            Task.Run(this.LoadFederatedDomainsAsync);
        }

        private async Task SaveBffApiTokenDetails(BffApiTokenDetails tokenDetails)
        {
            // A null argument clears three stored items and returns early;
            // CheckForPolicyResetAsync uses this to remove the tokens after a failed login.
            if (tokenDetails == null)
            {
                await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(45213)).ConfigureAwait(false);
                await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(45241)).ConfigureAwait(false);
                await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(45387)).ConfigureAwait(false);
                return;
            }

            await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(45213), JsonConvert.SerializeObject(tokenDetails)).ConfigureAwait(false);
            // The hashed oid is written only when present; otherwise whatever value was stored
            // under that key before is left in place.
            if (!string.IsNullOrEmpty(tokenDetails.HashedOid))
            {
                await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(45241), tokenDetails.HashedOid).ConfigureAwait(false);
            }

            await this.StoreEmailDomainAsync(tokenDetails.Email).ConfigureAwait(false);
            // Both flags are set only after the token JSON and email domain are stored.
            await this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(45404), true).ConfigureAwait(false);
            await this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(45713), true).ConfigureAwait(false);
        }

        private async Task StoreEmailDomainAsync(string email)
        {
            var value = AnalyticsEvents.NonFederatedDomain;
            var domain = EmailDomainExtractor.ExtractDomain(email);

            // With no extractable domain nothing is written, so any earlier stored value is kept.
            if (string.IsNullOrEmpty(domain))
            {
                return;
            }

            // Only the domain is lowercased, so configured entries match only if they are
            // lowercase; matching is by substring, not by exact domain.
            if (this.federatedDomains?.Any(x => domain.ToLower().Contains(x)) ?? false)
            {
                // A federated domain is stored wrapped in resource text after the federated
                // prefix; every other domain is stored as the non-federated constant.
                value = AnalyticsEvents.FederatedDomainPrefix + ResourceStrings.GetString(46714) + domain + ResourceStrings.GetString(46737);
            }

            await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(46743), value).ConfigureAwait(false);
        }

        private async Task<DownloadResult> CheckForPolicyResetAsync(string error)
        {
            // Stored token items are cleared before the error is examined, whatever the error
            // turns out to be.
            await this.SaveBffApiTokenDetails(null).ConfigureAwait(false);

            // Three prefixes and one substring map to the default message; any other error text is
            // passed through to the caller as it is.
            if (error.StartsWith(ResourceStrings.GetString(43514)) ||
                error.StartsWith(ResourceStrings.GetString(43586)) ||
                error.StartsWith(ResourceStrings.GetString(43762)) ||
                error.Contains(ResourceStrings.GetString(43800)))
            {
                return DownloadResult.FromDefaultMessage();
            }

            return DownloadResult.FromMessage(error);
        }

        private async Task<OidcClient> GetOrCreateClientAsync()
        {
            // On reuse, Browser is cleared so flows that need no browser never pick up the in-app
            // browser left by an earlier interactive login; Authority is not reset.
            if (this.reusableOidcClient != null)
            {
                this.reusableOidcClient.Options.Browser = null;
                return this.reusableOidcClient;
            }

            var oidcClient = await this.oidcClientManager.Value.GetClientAsync().ConfigureAwait(false);
            // The redirect URIs are set only once, when the client is first created, and are kept
            // for all later reuse.
            this.reusableOidcClient = oidcClient;

            var redirectUri = BuildRedirectUri();
            this.reusableOidcClient.Options.RedirectUri = redirectUri;
            this.reusableOidcClient.Options.PostLogoutRedirectUri = redirectUri;

            return this.reusableOidcClient;
        }

        private async Task<OidcClient> ConfigureClientAsync(IBrowser browser)
        {
            // The order matters: getting the client clears Browser, so the browser must be
            // assigned afterwards.
            var oidcClient = await this.GetOrCreateClientAsync().ConfigureAwait(false);
            oidcClient.Options.Browser = browser;
            return oidcClient;
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when the key is missing or empty
        /// or the JSON cannot be parsed; only JsonException is caught.
        /// </summary>
        private async Task<T> ReadStoredValueAsync<T>(string key)
        {
            var json = await this.secureKeyStore.Value.GetStringAsync(key);

            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }

        private async Task LoadFederatedDomainsAsync()
        {
            var value = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.FederatedDomains).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(value))
            {
                // StringSplitOptions.None keeps empty entries, so "a;;b" gives three entries, and
                // an empty entry is contained in every domain string.
                this.federatedDomains = value.Split(";", StringSplitOptions.None);
            }
        }
    }
}
