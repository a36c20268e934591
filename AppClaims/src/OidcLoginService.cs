/*
 * Signs a user in through an OpenID Connect client, either with an interactive browser login or
 * with an authorise state prepared now whose callback URL is processed later, and it also
 * refreshes access tokens. Every public operation goes through InitialiseClientIfNeededAsync,
 * which builds one shared OidcClient on first use and sets its redirect URIs. The browser login
 * path then attaches the browser, while later calls through the plain path set it back to null. A
 * successful browser login becomes BffApiTokenDetails and is saved to secure storage with an email
 * login hint and flags, while any failure clears the stored login and maps the error code to a
 * DownloadResult. Federated domains load in the background from construction onward and are read
 * when the login hint is built.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using Bravavel.Mobile.MyBravavel.Core.Services.Analytics;
using Bravavel.Mobile.MyBravavel.Core.Services.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.FeatureFlag;
using Bravavel.Mobile.MyBravavel.Core.Services.Storage;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Keeps one OidcClient for its lifetime and changes its Options (Authority, Browser) on each
    /// call, so each call sees whatever the previous call left unless it overwrites it.
    /// </summary>
    internal sealed class OidcLoginService : IAuthService
    {
        public const string AuthSegment = "auth";
        private const string AppPathFormat = "{0}://{1}";

        /// <summary>
        /// Base64 SHA-256 hashes compared against the lower-cased OID of the signed-in user; a
        /// match turns on redirection in the configuration service.
        /// </summary>
        private static readonly string[] HashedOids = { StringTable3.Get(49393), StringTable3.Get(49324) };

        private readonly Lazy<IStorageService> securePreferencesStorage;
        private readonly Lazy<IBrowser> browser;
        private readonly Lazy<IOidcClientProvider> oidcClientProvider;
        /// <summary>
        /// Assigned by the background GetFederatedDomains after construction; it stays null until
        /// then or when configuration has no value, and SetLoginEmailAsync treats null as no
        /// federated domains.
        /// </summary>
        private string[] federatedDomains;
        private readonly Lazy<IConfigurationService> configurationManagerService;
        /// <summary>
        /// Passed to LoginRequest as whole seconds, so 20 minutes becomes 1200.
        /// </summary>
        private readonly TimeSpan browserTimeout = TimeSpan.FromMinutes(20);
        /// <summary>
        /// Created once by InitialiseClientIfNeededAsync and reused by every later call.
        /// </summary>
        private OidcClient client;

        public OidcLoginService(
            Lazy<IStorageService> securePreferencesLazy,
            Lazy<IBrowser> browserLazy,
            Lazy<IOidcClientProvider> oidcClientProviderLazy,
            Lazy<IConfigurationService> configurationManagerService)
        {
            this.securePreferencesStorage = securePreferencesLazy;
            this.browser = browserLazy;
            this.oidcClientProvider = oidcClientProviderLazy;
            this.configurationManagerService = configurationManagerService;
            // Starts the federated-domain load without awaiting it, so the constructor returns
            // before the domains are known.
            this.InitialiseFederatedDomains();
        }

        public static string BuildRedirectUri()
        {
            return string.Format(AppPathFormat, AuthSegment, CoreConstants.Base.DeepLinkingCallback);
        }

        public Task<DownloadResult> AuthenticateAsync(bool promptLogin)
        {
            return this.AuthenticateAsync(promptLogin, CancellationToken.None);
        }

        /// <summary>
        /// Authenticates the asynchronous.
        /// </summary>
        /// <returns>The asynchronous.</returns>
        public async Task<DownloadResult> AuthenticateAsync(bool promptLogin, CancellationToken cancellationToken)
        {
            // Only this path drives an interactive login, so only it attaches the browser to the
            // shared client.
            var client = await this.InitialiseClientWithBrowserIfNeededAsync(this.browser.Value).ConfigureAwait(false);

            // The identity-provider hint is sent on every login; the signup category is added only
            // when promptLogin is true.
            var extraParameters = new Parameters
            {
                { Constants.BffUserClaims.IdpHint, StringTable3.Get(49176) }
            };

            if (promptLogin)
            {
                extraParameters.Add(Constants.BffUserClaims.SignupCategory, StringTable3.Get(50129));
            }

            var request = new LoginRequest
            {
                BrowserTimeout = (int)this.browserTimeout.TotalSeconds,
                BrowserDisplayMode = DisplayMode.Visible,
                FrontChannelExtraParameters = extraParameters
            };

            var loginResult = await client
                .LoginAsync(request, cancellationToken)
                .ConfigureAwait(false);

            // Failures do not throw: the stored login is wiped and the error code becomes the
            // returned result.
            if (loginResult.IsError)
            {
                return await this.HandleOidcClientErrorAsync(loginResult.Error).ConfigureAwait(false);
            }

            // FromLoginResult reports problems through handleTokenError; here a null token, not
            // the error string, selects the error branch.
            var bffApiToken = BffApiTokenDetails.FromLoginResult(
                loginResult,
                out var handleTokenError);

            if (bffApiToken == null)
            {
                return await this.HandleOidcClientErrorAsync(handleTokenError).ConfigureAwait(false);
            }

            // The OID is lower-cased before hashing so letter case in the token does not affect
            // the match.
            if (HashedOids.Any(hashedOid =>
                    hashedOid == StringExtensions.ComputeSha256Base64(bffApiToken.Oid.ToString().ToLowerInvariant())))
            {
                await this.configurationManagerService.Value.EnableRedirectionAsync(true)
                    .ConfigureAwait(false);
            }

            // The login is stored before the cancellation check, so a cancel arriving late still
            // leaves the user stored and then throws.
            await this.StoreLoginResultAsync(bffApiToken).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();

            // Zero counts are what this method returns on success.
            return DownloadResult.FromNumbers(0L, 0);
        }

        /// <summary>
        /// Gets the authorisation state for action asynchronous.
        /// </summary>
        /// <returns>The authorisation state for action asynchronous.</returns>
        /// <param name="action">Manage action.</param>
        public async Task<AuthorizeState> GetAuthorisationStateForActionAsync(AccountManageAction action)
        {
            // The plain path clears any browser left on a reused client, since the caller drives
            // the browser using the returned state.
            var client = await this.InitialiseClientIfNeededAsync()
                .ConfigureAwait(false);

            // Authority on the shared client is overwritten per action and keeps this value until
            // another call sets it.
            client.Options.Authority = AccountMessages.GetAccountActionMessage(action);

            if (action == AccountManageAction.ExternalLogin)
            {
                // Only ExternalLogin adds an identity-provider hint; every other action prepares a
                // login with no extra parameters.
                var extraParameters = new Parameters { { Constants.BffUserClaims.IdpHint, StringTable3.Get(50283) } };

                return await client.PrepareLoginAsync(extraParameters).ConfigureAwait(false);
            }
            else
            {
                return await client.PrepareLoginAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets the token details from callback asynchronous.
        /// </summary>
        /// <returns>The token details from callback asynchronous.</returns>
        /// <param name="callbackUrl">URL.</param>
        /// <param name="action">Manage action.</param>
        /// <param name="authorizeState">State.</param>
        public async Task<BffApiTokenDetails> GetTokenDetailsFromCallbackAsync(string callbackUrl, AccountManageAction action, AuthorizeState authorizeState)
        {
            var client = await this.InitialiseClientIfNeededAsync()
                .ConfigureAwait(false);

            // Sets the same authority that GetAuthorisationStateForActionAsync uses for this
            // action before the callback is processed.
            client.Options.Authority = AccountMessages.GetAccountActionMessage(action);

            var loginResult = await client.ProcessResponseAsync(callbackUrl, authorizeState).ConfigureAwait(false);

            // Unlike AuthenticateAsync, failures here return null and leave stored login data
            // untouched.
            if (loginResult.IsError)
            {
                return null;
            }

            var bffApiToken = BffApiTokenDetails.FromLoginResult(loginResult, out var handleTokenError);

            // Here the error string, not a null token, decides failure.
            if (!string.IsNullOrEmpty(handleTokenError))
            {
                return null;
            }

            return bffApiToken;
        }

        /// <summary>
        /// Refreshs the access token asynchronous.
        /// </summary>
        /// <returns>The access token asynchronous.</returns>
        /// <param name="refreshToken">Refresh token.</param>
        /// <param name="cancellationToken">cancellation token</param>
        public async Task<RefreshTokenResult> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            var client = await this.InitialiseClientIfNeededAsync()
                .ConfigureAwait(false);

            // Passes null for both optional arguments between the refresh token and the
            // cancellation token.
            return await client.RefreshTokenAsync(refreshToken, null, null, cancellationToken)
                .ConfigureAwait(false);
        }

        private void InitialiseFederatedDomains()
        {
            // Runs the load on the thread pool so construction does not wait on configuration.
            Task.Run(this.GetFederatedDomains);
        }

        private async Task StoreLoginResultAsync(BffApiTokenDetails details)
        {
            // A null argument is the sign-out path used by HandleOidcClientErrorAsync: it removes
            // the stored result, OID claim and refresh token, and leaves the login hint and flags
            // as they are.
            if (details == null)
            {
                await this.securePreferencesStorage.Value.DeleteItemAsync(CoreConstants.MemoryKeys.BffApiResult)
                    .ConfigureAwait(false);

                await this.securePreferencesStorage.Value.DeleteItemAsync(CoreConstants.StorageKeys.OidClaim)
                    .ConfigureAwait(false);

                await this.securePreferencesStorage.Value.DeleteItemAsync(CoreConstants.StorageKeys.BffApiRefreshToken)
                    .ConfigureAwait(false);

                return;
            }

            // The whole token details object is kept as JSON under BffApiResult.
            await this.securePreferencesStorage.Value.SaveStringAsync(
                CoreConstants.MemoryKeys.BffApiResult,
                JsonConvert.SerializeObject(details)).ConfigureAwait(false);

            // The OID claim is written only when a hashed OID exists; otherwise any earlier value
            // stays.
            if (!string.IsNullOrEmpty(details.HashedOid))
            {
                await this.securePreferencesStorage.Value.SaveStringAsync(
                    CoreConstants.StorageKeys.OidClaim,
                    details.HashedOid).ConfigureAwait(false);
            }

            await this.SetLoginEmailAsync(details.Email)
                .ConfigureAwait(false);

            // Redirection is enabled in storage on every successful login, separately from the
            // hashed-OID check in AuthenticateAsync.
            await this.securePreferencesStorage.Value.SaveBoolAsync(
                CoreConstants.StorageKeys.OIDCEnableRedirection,
                true).ConfigureAwait(false);

            // The logged-in flag that TokenRefreshHandler reads before it sends a request.
            await this.securePreferencesStorage.Value.SaveBoolAsync(StringTable3.GetString(55418), true).ConfigureAwait(false);
        }

        /// <summary>
        /// Picks the login hint from the email domain: a domain matching a federated entry gets a
        /// hint built around that domain, otherwise the default text is saved; with no domain
        /// nothing is saved.
        /// </summary>
        private async Task SetLoginEmailAsync(string email)
        {
            var loginHint = StringTable.Text028;
            var domain = EmailDomainParser.GetDomain(email);

            if (string.IsNullOrEmpty(domain))
            {
                return;
            }

            // Read once into a local so the null check and the search use the same array even if
            // the background load assigns the field meanwhile.
            var domains = this.federatedDomains;
            // Matching is a substring test on the lower-cased domain, so an entry "corp.com"
            // matches "mail.corp.com"; the entries themselves are not lower-cased.
            if (domains != null && domains.Any(fd => domain.ToLower().Contains(fd)))
            {
                loginHint = StringTable.Text027 + StringTable3.Get(50198) + domain + StringTable3.Get(51082);
            }

            await this.securePreferencesStorage.Value.SaveStringAsync(StringTable3.Get(51100), loginHint)
                .ConfigureAwait(false);
        }

        private async Task<OidcClient> InitialiseClientIfNeededAsync()
        {
            // On the first call the client comes from the provider and both redirect URIs point at
            // the app's deep-link callback.
            if (this.client == null)
            {
                var client = await this.oidcClientProvider.Value.GetClientAsync()
                    .ConfigureAwait(false);

                this.client = client;
                var redirectUri = BuildRedirectUri();
                this.client.Options.RedirectUri = redirectUri;
                this.client.Options.PostLogoutRedirectUri = redirectUri;

                return this.client;
            }

            // On reuse the browser is cleared, so the browser login path must set it again after
            // this call.
            this.client.Options.Browser = null;

            return this.client;
        }

        private async Task<OidcClient> InitialiseClientWithBrowserIfNeededAsync(IBrowser browser)
        {
            var client = await this.InitialiseClientIfNeededAsync()
                .ConfigureAwait(false);

            client.Options.Browser = browser;

            return client;
        }

        /// <summary>
        /// Reads a stored string by key and deserialises it; a missing, empty or malformed value
        /// gives default(T) instead of throwing.
        /// </summary>
        private async Task<T> GetStoredValueAsync<T>(string json)
        {
            var result = await this.securePreferencesStorage.Value.GetStringAsync(json);

            if (string.IsNullOrEmpty(result))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(result);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// Splits the configured comma-separated list as is; an empty or missing value leaves
        /// federatedDomains null.
        /// </summary>
        private async Task GetFederatedDomains()
        {
            var federatedMsDomains =
                await this.configurationManagerService.Value.GetStringAsync(ConfigurationKeys.FederatedDomains)
                    .ConfigureAwait(false);
            if (string.IsNullOrEmpty(federatedMsDomains))
            {
                return;
            }

            this.federatedDomains = federatedMsDomains.Split(",", StringSplitOptions.None);
        }

        private async Task<DownloadResult> HandleOidcClientErrorAsync(string errorCode)
        {
            // The stored result, OID claim and refresh token are removed before the error is
            // mapped.
            await this.StoreLoginResultAsync(null).ConfigureAwait(false);

            // Blocked, expired-password and reset-required codes match by prefix, invalid-tenant
            // anywhere in the code; these return the default message, and any other code is passed
            // through as the message.
            if (errorCode.StartsWith(AuthenticationConstants.ErrorCodes.ErrorBlockedAccess) ||
                errorCode.StartsWith(AuthenticationConstants.ErrorCodes.ErrorExpiredPassword) ||
                errorCode.StartsWith(AuthenticationConstants.ErrorCodes.ErrorPasswordResetRequired) ||
                errorCode.Contains(AuthenticationConstants.ErrorCodes.ErrorInvalidTenant))
            {
                return DownloadResult.FromDefaultMessage();
            }
            else
            {
                return DownloadResult.FromMessage(errorCode);
            }
        }
    }
}
