/*
 * A delegating HTTP handler that adds a bearer access token to outgoing requests that lack one,
 * and refreshes the token when it is close to expiry. On the first send it loads lifetime
 * tolerances from remote configuration, reads a stored flag and registers for messenger
 * notifications; later sends await that same completed task. Token lookup runs under a static
 * semaphore shared by every instance. It uses the cached token details or falls back to JSON in
 * the secure key store, and refreshes through the OIDC service when a tolerance is crossed.
 * Refreshed or pushed tokens are written to both the cache and the store. When no token can be
 * produced, the handler returns 401 without sending and may force a logout.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
    using Bravavel.Mobile.MyBravavel.Core.Services.Authentication;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using IdentityModel.OidcClient.Results;
    using Newtonsoft.Json;
    using Refit;

    internal sealed class TokenRefreshHandler2 : DelegatingHandler
    {
        private const string AuthorizationHeader = "Authorization";
        /// <summary>
        /// Static with a count of 1, so only one token lookup or refresh runs at a time across all
        /// handler instances, not just within this one.
        /// </summary>
        private static readonly SemaphoreSlim CrossProfileSemaphore = new(1);
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<ILogoutService> logoutService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IAuthenticationService2> oidcServiceLazy;
        /// <summary>
        /// Wrapping the init task in a Lazy means only one InitAsync task is ever created, even
        /// under concurrent first sends; if it faults, every later send rethrows when awaiting it.
        /// </summary>
        private readonly Lazy<Task> initTaskLazy;
        private readonly Lazy<ISharedMessenger> messenger;
        /// <summary>
        /// Per-instance lock used only by ClearSessionAsync, independent of the static lookup
        /// semaphore.
        /// </summary>
        private readonly SemaphoreSlim tokenSemaphore = new(1);
        /// <summary>
        /// Null means not yet loaded or cleared by an authority change; the next lookup reloads it
        /// from the store.
        /// </summary>
        private BffApiTokenDetails cachedTokenDetails;
        /// <summary>
        /// Null makes every lookup read the flag from the store, because only InitAsync sets this
        /// value and OnAuthorityChanged clears it.
        /// </summary>
        private bool? cachedIsErrorHandling;
        /// <summary>
        /// Source for the refresh currently in flight; cancelling it makes that refresh return the
        /// cached details instead of failing.
        /// </summary>
        private CancellationTokenSource refreshTokenLifecycleCancellationTokenSource;
        /// <summary>
        /// Defaults used only until InitAsync replaces them with remote configuration values.
        /// </summary>
        private int accessTokenEndLifeTimeSeconds = 180;
        private int idTokenEndLifeTimeSeconds = 300;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenRefreshHandler2"/> class.
        /// </summary>
        /// <param name="secureKeyStore">secureKeyStore.</param>
        /// <param name="remoteConfiguration">remoteConfiguration.</param>
        /// <param name="logoutService">logoutService.</param>
        /// <param name="loggingService">loggingService.</param>
        /// <param name="oidcServiceLazy">oidcServiceLazy.</param>
        /// <param name="messenger">messenger.</param>
        /// <param name="innerHandler"><see cref="HttpMessageHandler"/>.</param>
        public TokenRefreshHandler2(Lazy<ISecureKeyStore> secureKeyStore, Lazy<IRemoteConfiguration> remoteConfiguration, Lazy<ILogoutService> logoutService, Lazy<ILoggingService> loggingService, Lazy<IAuthenticationService2> oidcServiceLazy, Lazy<ISharedMessenger> messenger, HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            this.secureKeyStore = secureKeyStore;
            this.remoteConfiguration = remoteConfiguration;
            this.logoutService = logoutService;
            this.loggingService = loggingService;
            this.oidcServiceLazy = oidcServiceLazy;
            this.messenger = messenger;
            // Deferring InitAsync to the first send keeps the constructor synchronous; the awaits
            // in it run only once.
            this.initTaskLazy = new Lazy<Task>(this.InitAsync);
        }

        /// <summary>
        /// Returns a HttpResponseMessage to the incoming HttpRequestMessage.
        /// </summary>
        /// <param name="request">A HttpRequestMessage for which a response should be returned.</param>
        /// <param name="cancellationToken">A CancellationToken allowing a request to be cancelled.</param>
        /// <returns>A task-wrapped HttpResponseMessage from the service or external API.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Each request waits for init, so the tolerances, the cached flag and the message
            // registrations are in place before any token lookup.
            await this.initTaskLazy.Value.ConfigureAwait(false);

            // return early on already authenticated requests
            if (request.Headers.Contains(AuthorizationHeader))
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }

            // A true result means the marker header was present and has been stripped, and the
            // request goes out without a token from this handler.
            if (!HasAuthorizationHeaderBeenSet(request))
            {
                // Get the current valid accessToken and set header
                var forceRefresh = HasResponseHeader(request);
                var accessTokenDetails = await this.GetTokensLockAsync(false, forceRefresh, cancellationToken).ConfigureAwait(false);

                if (accessTokenDetails is NoTokenDetails)
                {
                    // With token handling disabled the request is not sent, and the caller
                    // receives an unauthorized response rather than an exception.
                    return new HttpResponseMessage(HttpStatusCode.Unauthorized) { RequestMessage = request };
                }

                // Null covers both a missing or unreadable stored token and a refresh whose error
                // was swallowed. In the second case the cache still holds the old token, so
                // ClearSessionAsync will force a logout.
                if (accessTokenDetails is null)
                {
                    await this.ClearSessionAsync().ConfigureAwait(false);
                    return new HttpResponseMessage(HttpStatusCode.Unauthorized) { RequestMessage = request };
                }

                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessTokenDetails.AccessToken);
            }

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Both registrations are removed whether or not disposing is true.
            this.messenger.Value.Unregister<AuthorityChangedMessage>(this);
            this.messenger.Value.Unregister<ApiTokenMessage>(this);

            base.Dispose(disposing);
        }

        private async Task InitAsync()
        {
            this.accessTokenEndLifeTimeSeconds = await this.remoteConfiguration.Value.GetIntAsync(ConfigurationKeys.AccessTokenEndLifeToleranceSeconds).ConfigureAwait(false);
            this.idTokenEndLifeTimeSeconds = await this.remoteConfiguration.Value.GetIntAsync(ConfigurationKeys.IdTokenEndLifeTimeSeconds).ConfigureAwait(false);

            var tmpValue = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(83709)).ConfigureAwait(false);

            this.cachedIsErrorHandling = tmpValue;

            // Registration comes after the awaits above, so messages sent before init finishes are
            // not seen by this instance.
            this.messenger.Value.Register<AuthorityChangedMessage>(this, this.OnAuthorityChanged);
            this.messenger.Value.Register<ApiTokenMessage>(this, this.OnApiTokenReceived);
        }

        private static bool HasAuthorizationHeaderBeenSet(HttpRequestMessage request)
        {
            // The header values are not used; only whether the marker exists matters, and it is
            // removed so it is not forwarded.
            var authorizationHeaderNameIsSet = request.Headers.TryGetValues("X-Swagger-Authorization-Header", out var values);
            if (authorizationHeaderNameIsSet)
            {
                request.Headers.Remove("X-Swagger-Authorization-Header");
            }

            return authorizationHeaderNameIsSet;
        }

        private static bool HasResponseHeader(HttpRequestMessage request)
        {
            // The marker is removed so the server never receives it.
            var hasResponseHeader = request.Headers.Any(x => x.Key == "X-Bravavel-Force-Refresh-Token");
            if (hasResponseHeader)
            {
                request.Headers.Remove("X-Bravavel-Force-Refresh-Token");
            }

            return hasResponseHeader;
        }

        private void OnAuthorityChanged(object recipient, AuthorityChangedMessage message)
        {
            // Clearing both fields makes the next lookup reload the token JSON and the flag from
            // the secure store.
            this.cachedTokenDetails = null;
            this.cachedIsErrorHandling = null;
        }

        private async void OnApiTokenReceived(object recipient, ApiTokenMessage message)
        {
            // The save runs before the cancel so that the cancelled refresh, which returns
            // cachedTokenDetails, hands back this pushed token.
            if (message.TokenDetails != null)
            {
                await this.SaveApiTokenDetailsAsync(message.TokenDetails);

                // cancel refresh token lifecycle.
                this.refreshTokenLifecycleCancellationTokenSource?.Cancel();
            }
        }

        private async Task<BffApiTokenDetails> GetTokensLockAsync(bool forceCheck, bool forceRefresh, CancellationToken cancellationToken)
        {
            // Waiting happens outside the try, so a cancellation while waiting throws without
            // reaching the Release in finally.
            await CrossProfileSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                var isEnabled = this.cachedIsErrorHandling ?? await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(48019)).ConfigureAwait(false);

                // A missing flag counts as false and yields the NoTokenDetails sentinel, which
                // SendAsync answers with 401 without clearing the session.
                if (!isEnabled.GetValueOrDefault())
                {
                    return new NoTokenDetails();
                }

                if (this.cachedTokenDetails == null)
                {
                    // When nothing is stored or the JSON is unreadable, this stays null and the
                    // store is read again on the next call.
                    this.cachedTokenDetails = await this.GetApiTokenDetailsAsync().ConfigureAwait(false);
                }

                var existingTokenDetails = this.cachedTokenDetails;

                if (existingTokenDetails == null)
                {
                    return null;
                }

                // With a tolerance of 180, a token whose ValidTo is 120 seconds away gives 120 <=
                // 180 and triggers a refresh; an already expired token gives a negative value and
                // also triggers one.
                var refreshNeeded = this.IsAccessTokenLifeCloseToExpiring(existingTokenDetails);
                // This counts only when the force header was present; see
                // IsRefreshTokenLifeCloseToExpiring for the window.
                var refreshForce = forceRefresh && this.IsRefreshTokenLifeCloseToExpiring(existingTokenDetails);

                // If we need to refresh the access token
                // or a check has been requested
                if (forceCheck || refreshNeeded || refreshForce)
                {
                    // A null result here flows back to SendAsync and leads to ClearSessionAsync
                    // and a 401.
                    existingTokenDetails =
                        await
                            this.RefreshIfNeededAsync(
                                existingTokenDetails,
                                forceRefresh,
                                cancellationToken).ConfigureAwait(false);
                }

                return existingTokenDetails;
            }
            finally
            {
                CrossProfileSemaphore.Release();
            }
        }

        private bool IsAccessTokenLifeCloseToExpiring(BffApiTokenDetails existingTokenDetails)
        {
            return (existingTokenDetails.ValidTo - DateTime.UtcNow).TotalSeconds <= this.accessTokenEndLifeTimeSeconds;
        }

        /// <summary>
        /// Adds the id-token lifetime to IssuedAt and compares against the access tolerance. With
        /// 300 and 180, IssuedAt + 300 − now &lt;= 180 holds once 120 seconds have passed since
        /// issue.
        /// </summary>
        private bool IsRefreshTokenLifeCloseToExpiring(BffApiTokenDetails existingTokenDetails)
        {
            return (existingTokenDetails.IssuedAt.AddSeconds(this.idTokenEndLifeTimeSeconds) - DateTime.UtcNow).TotalSeconds <= this.accessTokenEndLifeTimeSeconds;
        }

        private async Task<BffApiTokenDetails> RefreshIfNeededAsync(BffApiTokenDetails existingTokenDetails, bool forceRefresh, CancellationToken cancellationToken)
        {
            // The forced path is chosen only when forceRefresh is set and the id token is missing
            // or the stored flag is not true.
            var force = await this.IsSessionInvalidAsync(existingTokenDetails, forceRefresh);

            var tokenDetails = await this.RefreshAccessTokenAsync(existingTokenDetails.RefreshToken, force, cancellationToken).ConfigureAwait(false);

            // A null result is not saved, so the previously cached token remains in memory.
            if (tokenDetails != null)
            {
                await this.SaveApiTokenDetailsAsync(tokenDetails).ConfigureAwait(false);
            }

            return tokenDetails;
        }

        private async Task<bool> IsSessionInvalidAsync(BffApiTokenDetails tokenDetails, bool forceCheck)
        {
            if (!forceCheck)
            {
                return false;
            }

            if (string.IsNullOrEmpty(tokenDetails.IdToken))
            {
                return true;
            }

            var isValid = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(47415));

            // A missing stored value counts as invalid and forces the refresh.
            return !isValid.GetValueOrDefault();
        }

        private async Task<BffApiTokenDetails> RefreshAccessTokenAsync(string refreshToken, bool force, CancellationToken cancellationToken)
        {
            CancellationTokenSource cts = this.refreshTokenLifecycleCancellationTokenSource;

            // Any earlier lifecycle source is cancelled before the field is replaced, so only the
            // newest refresh is reachable through it.
            if (cts is not null)
            {
                cts.Cancel();
            }

            // Linked to the caller's token, so cancellation can come from the caller or from the
            // lifecycle source.
            this.refreshTokenLifecycleCancellationTokenSource =
                CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                var lifecycleToken = this.refreshTokenLifecycleCancellationTokenSource.Token;

                var refreshResult =
                    await
                        this.RefreshTokenAsync(
                            refreshToken,
                            force,
                            lifecycleToken);

                // A cancel that arrives after the OIDC call has returned still discards its result
                // here.
                lifecycleToken.ThrowIfCancellationRequested();

                // Validate response
                if (refreshResult == null)
                {
                    throw new TokenException(null, "Access token refresh failed.");
                }

                if (!string.IsNullOrEmpty(refreshResult.Error))
                {
                    throw new TokenException(refreshResult, $"Access token for the user could not be refreshed. Error: {refreshResult.Error}, Description: {refreshResult.ErrorDescription}");
                }

                var tokenDetails = BffApiTokenDetails.FromRefreshResult(refreshResult, out var error);

                // The details are rejected when either no object came back or an error message was
                // produced.
                if (tokenDetails is null || !string.IsNullOrEmpty(error))
                {
                    throw new TokenException(refreshResult, error);
                }

                return tokenDetails;
            }
            catch (OperationCanceledException operationCanceledException)
            {
                var cancelledToken = operationCanceledException.CancellationToken;
                // The ThrowIfCancellationRequested calls in this method and in RefreshTokenAsync
                // throw with the linked lifecycle token, so they match here whichever source
                // triggered the cancellation.
                var isCancelledByLifecycle =
                    cancelledToken == this.refreshTokenLifecycleCancellationTokenSource?.Token;

                if (isCancelledByLifecycle)
                {
                    // After a pushed token this is the pushed token, and RefreshIfNeededAsync
                    // saves it again.
                    return this.cachedTokenDetails;
                }

                var processedException = await this.LogErrorAsync(operationCanceledException);

                // A null from LogErrorAsync swallows the error, and execution falls through to
                // return null.
                if (processedException != null)
                {
                    throw processedException;
                }
            }
            catch (Exception exception)
            {
                var processedException = await this.LogErrorAsync(exception);

                if (processedException != null)
                {
                    throw processedException;
                }
            }

            // Reached only when an error was swallowed; SendAsync then clears the session and
            // answers with 401.
            return null;
        }

        /// <summary>
        /// Each exception is logged first. Null (swallow) is returned only for an ApiException with
        /// status 401 or a TokenException whose response error is invalid_grant. Every other
        /// exception, including HttpRequestException, a TokenException with no response and
        /// non-lifecycle cancellations, is returned so the caller rethrows it.
        /// </summary>
        private async Task<Exception> LogErrorAsync(Exception exception)
        {
            ILoggingService loggingService = this.loggingService.Value;
            await loggingService.LogHandledExceptionAsync(exception).ConfigureAwait(false);

            if (exception is not HttpRequestException)
            {
                if (exception is ApiException apiException)
                {
                    if (apiException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return null;
                    }

                    // Return exception for any other network issue
                    return apiException;
                }

                if (exception is TokenException tokenException)
                {
                    IdentityModel.OidcClient.Result oidcClientResponse = tokenException.Response;

                    if (oidcClientResponse is not null && oidcClientResponse.Error == "invalid_grant")
                    {
                        return null;
                    }

                    return tokenException;
                }

                return exception;
            }

            return exception;
        }

        private async Task<BffApiTokenDetails> GetApiTokenDetailsAsync()
        {
            var json = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(47949)).ConfigureAwait(false);

            // A missing entry means no session token is stored.
            if (json == null)
            {
                return null;
            }

            try
            {
                // Malformed JSON is treated the same as no stored token.
                var tokenDetails = JsonConvert.DeserializeObject<BffApiTokenDetails>(json);
                return tokenDetails;
            }
            catch (Exception)
            {
                // ignore it
                return null;
            }
        }

        private async Task ClearSessionAsync()
        {
            await this.tokenSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // Logout is forced when a token had been cached or the stored flag is set. With
                // neither, the request just returns an unauthorized response.
                var isEnabled = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(48019)).ConfigureAwait(false);
                // A forced logout needs either a token cached in memory or a stored flag of true;
                // a missing flag counts as false.
                if (this.cachedTokenDetails != null || isEnabled.GetValueOrDefault())
                {
                    await this.logoutService.Value.ForceLogoutAsync(ServiceCategory.Option4).ConfigureAwait(false);
                }
            }
            finally
            {
                this.tokenSemaphore.Release();
            }
        }

        private async Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, bool force, CancellationToken cancellationToken)
        {
            // The force value from IsSessionInvalidAsync selects between the forced and the normal
            // OIDC refresh call.
            if (force)
            {
                var forcedResult = await this.oidcServiceLazy.Value.ForceRefreshAccessTokenAsync(refreshToken, cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return forcedResult;
            }

            var result = await this.oidcServiceLazy.Value.RefreshAccessTokenAsync(refreshToken, cancellationToken).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            return result;
        }

        private async Task SaveApiTokenDetailsAsync(BffApiTokenDetails tokenDetails)
        {
            // The cache is set before the store write so readers, including a cancelled refresh,
            // see the new value at once; a null tokenDetails deletes the stored entry.
            this.cachedTokenDetails = tokenDetails;

            if (tokenDetails == null)
            {
                await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(82060)).ConfigureAwait(false);
            }
            else
            {
                await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(82060), JsonConvert.SerializeObject(tokenDetails)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// An empty sentinel subclass that SendAsync recognises by type, to tell "token handling
        /// disabled" apart from a null "no token".
        /// </summary>
        private sealed class NoTokenDetails : BffApiTokenDetails
        {
        }
    }
}
