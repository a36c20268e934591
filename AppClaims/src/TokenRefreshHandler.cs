/*
 * Attaches a bearer access token to each outgoing HTTP request and refreshes the token when it is
 * close to expiry. On the first send, a lazily started task loads the expiry tolerance and login
 * flag and subscribes to session and token messages. Each send then gets a token through
 * GetAccessTokenAsync under a process-wide lock, using the cached token, the stored token or a
 * refresh. A signed-out user gets an unauthorized response without a network call, and a missing
 * or failed token triggers a forced logout. Token messages arriving from elsewhere replace the
 * cached token and cancel any refresh in flight.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Authentication;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.Storage;
using CommunityToolkit.Mvvm.Messaging;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// Custom HttpMessageHandler for building authenticated calls.
    /// Attaches the access token to requests and handles token refreshes.
    /// </summary>
    internal sealed class TokenRefreshHandler : DelegatingHandler
    {
        /// <summary>
        /// Static, so token reads and refreshes are serialized across every handler instance in the
        /// process, not just this one.
        /// </summary>
        private static readonly SemaphoreSlim HandlerLock = new(1);

        /// <summary>
        /// Per instance, so concurrent failing sends on this handler run the logout check one at a
        /// time.
        /// </summary>
        private readonly SemaphoreSlim _logoutLock = new(1);
        private readonly Lazy<IStorageService> _settingsStorageService;
        private readonly Lazy<IConfigurationService> _configurationService;
        private readonly Lazy<ISessionService> _sessionService;
        private readonly Lazy<IMessenger> _messenger;
        private readonly Lazy<IExceptionLogger> _loggingService;
        private readonly Lazy<IAuthService> _authenticationService;
        /// <summary>
        /// Wrapping the startup work in a Lazy makes it run once, on the first send, and lets later
        /// sends await the same task.
        /// </summary>
        private readonly Lazy<Task> _startupTask;

        /// <summary>
        /// Cached logged-in flag; null until it is read from storage.
        /// </summary>
        private bool? _isLoggedIn;

        /// <summary>
        /// THe local stored token.
        /// </summary>
        private BffApiTokenDetails _accessTokenDetails;

        /// <summary>
        /// Session local cancellation token used to interrupt a token refresh.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Shared tolerance in seconds to control how close the access-token life can get to expiring without being refreshed.
        /// </summary>
        private int _accessTokenLifeExpiryToleranceSeconds = 180;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenRefreshHandler" /> class.
        /// </summary>
        /// <param name="settingsStorageService">Use to retrieve where the token is stored.</param>
        /// <param name="configurationService">Used to determine the app configuration.</param>
        /// <param name="sessionService">Used to force a logout.</param>
        /// <param name="loggingService">Use to log suppressed exceptions for diagnostics.</param>
        /// <param name="authenticationService">Used to refresh the access token.</param>
        /// <param name="messenger">Use to messaging.</param>
        /// <param name="innerHandler">The inner HttpMessageHandler to use.</param>
        public TokenRefreshHandler(Lazy<IStorageService> settingsStorageService,
            Lazy<IConfigurationService> configurationService,
            Lazy<ISessionService> sessionService,
            Lazy<IExceptionLogger> loggingService,
            Lazy<IAuthService> authenticationService,
            Lazy<IMessenger> messenger,
            HttpMessageHandler innerHandler) : base(innerHandler)
        {
            _settingsStorageService = settingsStorageService;
            _configurationService = configurationService;
            _sessionService = sessionService;
            _loggingService = loggingService;
            _authenticationService = authenticationService;
            _messenger = messenger;
            // Message registration happens inside this task, so this handler receives no session
            // or token messages until its first request.
            _startupTask = new Lazy<Task>(StartupTaskAsync);
        }

        /// <inheritdoc/>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await _startupTask.Value.ConfigureAwait(false); // Ensure the task has completed when this call is awaited.

            // Requests carrying the skip header are sent as they are, with no token lookup; the
            // header is removed first so it never reaches the inner handler.
            if (RemoveSkipTokenHeader(request))
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }

            var token = await GetAccessTokenAsync(false, cancellationToken).ConfigureAwait(false);

            // The anonymous marker means the login flag is not true; null instead means the user
            // is signed in but no usable token could be found or refreshed.
            if (token is AnonymousTokenDetails)
            {
                // Requests from signed-out users are not sent, and the caller receives an
                // unauthorized response rather than an exception.
                return new HttpResponseMessage(HttpStatusCode.Unauthorized) { RequestMessage = request };
            }

            if (token == null)
            {
                // A null token here comes from a missing or unreadable stored token or from a
                // refresh whose error was suppressed by HandleExceptionAsync.
                await LogoutAsync().ConfigureAwait(false);
                return new HttpResponseMessage(HttpStatusCode.Unauthorized) { RequestMessage = request };
            }

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            _messenger.Value.UnregisterAll(this);
            base.Dispose(disposing);
        }

        private async Task<BffApiTokenDetails> GetAccessTokenAsync(bool forcedRefresh, CancellationToken cancellationToken)
        {
            // The lock is taken before the cancellation check, so a request cancelled while
            // waiting throws without reading or refreshing anything.
            await HandlerLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // When the cached flag is null, storage is read on each call, and a null stored
                // value counts as signed out.
                var isLoggedIn = _isLoggedIn ?? await _settingsStorageService.Value
                    .GetBoolAsync(StringTable3.GetString(55418)).ConfigureAwait(false);
                if (!isLoggedIn.GetValueOrDefault(false))
                {
                    return new AnonymousTokenDetails();
                }

                var accessTokenDetails = _accessTokenDetails;
                if (accessTokenDetails == null)
                {
                    // Both the local variable and the field are set, so later calls reuse the
                    // deserialized token without reading storage again.
                    accessTokenDetails = _accessTokenDetails = await GetStoredAccessTokenAsync().ConfigureAwait(false);
                }

                if (accessTokenDetails == null)
                {
                    return null;
                }

                var tokenTooClose = HasTokenLifeExpired(accessTokenDetails);
                // A forced refresh skips the expiry check and always calls the refresh path.
                if (!forcedRefresh && !tokenTooClose)
                {
                    return accessTokenDetails;
                }

                // Returns null when the refresh failed with an error that HandleExceptionAsync
                // suppresses; other errors propagate out of SendAsync.
                return await RefreshAccessTokenDetailsAsync(accessTokenDetails.RefreshToken, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                HandlerLock.Release();
            }
        }

        private async Task<BffApiTokenDetails> GetStoredAccessTokenAsync()
        {
            var tokenString = await _settingsStorageService.Value
                .GetStringAsync(CoreConstants.MemoryKeys.BffApiResult).ConfigureAwait(false);
            if (tokenString == null)
            {
                return null;
            }

            try
            {
                // Malformed JSON is treated like a missing token, which leads SendAsync to force a
                // logout.
                return JsonConvert.DeserializeObject<BffApiTokenDetails>(tokenString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// With a tolerance of 180 seconds, a token valid for another 120 seconds counts as expired
        /// and is refreshed, while one valid for 600 seconds is used as is.
        /// </summary>
        private bool HasTokenLifeExpired(BffApiTokenDetails accessTokenDetails) => (accessTokenDetails.ValidTo - DateTime.UtcNow).TotalSeconds <= _accessTokenLifeExpiryToleranceSeconds;

        private async Task<BffApiTokenDetails> RefreshAccessTokenDetailsAsync(string refreshToken, CancellationToken cancellationToken)
        {
            // Only a successful refresh is persisted; a null result leaves the cached and stored
            // token unchanged.
            var accessTokenDetails = await RefreshTokenAsync(refreshToken, cancellationToken).ConfigureAwait(false);
            if (accessTokenDetails != null)
            {
                await SaveAccessTokenDetailsAsync(accessTokenDetails).ConfigureAwait(false);
            }

            return accessTokenDetails;
        }

        private async Task<BffApiTokenDetails> RefreshTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            try
            {
                // Cancelling the previous source stops any earlier refresh still running on this
                // instance before a new linked source replaces it.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                var refreshCancellationToken = _cancellationTokenSource.Token;
                var result = await _authenticationService.Value.RefreshAccessTokenAsync(refreshToken, _cancellationTokenSource.Token).ConfigureAwait(false);
                // This check discards a result that finished after a token message cancelled the
                // refresh, so the delivered token wins.
                refreshCancellationToken.ThrowIfCancellationRequested();

                if (result is null)
                {
                    // Each failure is raised as a TokenException so that it reaches
                    // HandleExceptionAsync and is classified there with the other errors.
                    throw new TokenException(response: null, message: "Refresh Token Error: Refresh result is null!");
                }

                if (!string.IsNullOrEmpty(result.Error))
                {
                    throw new TokenException(response: result, message: $"Refresh Token Error: {result.Error}. More error information: {result.ErrorDescription}");
                }

                var accessTokenDetails = BffApiTokenDetails.FromRefreshResult(result, out var errorMessage);
                if (accessTokenDetails is null || !string.IsNullOrEmpty(errorMessage))
                {
                    throw new TokenException(result, errorMessage);
                }

                return accessTokenDetails;
            }
            catch (OperationCanceledException ex)
            {
                // A cancellation carrying the current linked token returns the cached details,
                // which OnTokenDetailsReceived has just replaced. The caller's own cancellation
                // also raises it through the linked token.
                if (ex.CancellationToken == _cancellationTokenSource?.Token)
                {
                    // Handle the scenario where the refresh token call has been cancelled because another refresh token call has been made
                    return _accessTokenDetails;
                }

                // A cancellation from any other token falls to the default case of
                // HandleExceptionAsync and is rethrown.
                var forceLogoutException = await HandleExceptionAsync(ex);
                if (forceLogoutException is not null)
                {
                    throw forceLogoutException;
                }
            }
            catch (Exception ex)
            {
                var forceLogoutException = await HandleExceptionAsync(ex);
                if (forceLogoutException is not null)
                {
                    throw forceLogoutException;
                }
            }

            // Reached only when HandleExceptionAsync suppressed the error; the null result leads
            // SendAsync to log out.
            return null;
        }

        /// <summary>
        /// Every exception is logged. A null result means the error shows the session is no longer
        /// valid and the caller should log out; a non-null result is the exception to rethrow.
        /// </summary>
        private async Task<Exception> HandleExceptionAsync(Exception exception)
        {
            await _loggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);

            switch (exception)
            {
                case HttpRequestException:
                    return exception;
                case ApiException apiException:
                    // An unauthorized API response is suppressed so that it leads to logout; any
                    // other status is rethrown.
                    return apiException.StatusCode == HttpStatusCode.Unauthorized ? null : apiException;
                case TokenException tokenException:
                    // Only a token error whose error code matches this specific value is
                    // suppressed; other token errors, including those with no response, are
                    // rethrown.
                    return tokenException.Response?.Error == StringTable3.GetString(56069) ? null : tokenException;
                default:
                    return exception;
            }
        }

        private async Task SaveAccessTokenDetailsAsync(BffApiTokenDetails accessTokenDetails)
        {
            // The in-memory cache is updated before the storage call, so later sends see the new
            // token even while the write is still pending.
            _accessTokenDetails = accessTokenDetails;
            if (accessTokenDetails == null)
            {
                await _settingsStorageService.Value
                    .DeleteItemAsync(StringTable3.GetString(57165)).ConfigureAwait(false);
                return;
            }

            await _settingsStorageService.Value
                .SaveStringAsync(StringTable3.GetString(57165), JsonConvert.SerializeObject(accessTokenDetails)).ConfigureAwait(false);
        }

        private async Task LogoutAsync()
        {
            await _logoutLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // With no cached token and no stored login flag there is no session to end, which
                // also keeps a burst of failing requests from forcing logout repeatedly.
                var isLoggedIn = await _settingsStorageService.Value
                    .GetBoolAsync(StringTable3.GetString(55418)).ConfigureAwait(false);
                // With no cached token and a login flag that is not true there is no session to
                // end, which also keeps a burst of failing requests from forcing logout
                // repeatedly.
                if (_accessTokenDetails == null && !isLoggedIn.GetValueOrDefault(false))
                {
                    return;
                }

                await _sessionService.Value.ForceLogoutAsync(BenefitType.Optical).ConfigureAwait(false);
            }
            finally
            {
                _logoutLock.Release();
            }
        }

        private async Task StartupTaskAsync()
        {
            // The configured value replaces the default of 180 seconds before any token is
            // checked, because every send awaits this task first.
            _accessTokenLifeExpiryToleranceSeconds = await _configurationService.Value
                .GetIntAsync(ConfigurationKeys.AccessTokenEndLifeToleranceSeconds).ConfigureAwait(false);
            _isLoggedIn = await _settingsStorageService.Value
                .GetBoolAsync(StringTable3.GetString(55418)).ConfigureAwait(false);
            // A session-cleared message resets the cached state, and a token message supplies new
            // token details.
            _messenger.Value.Register<PlainWrapper>(this, OnSessionCleared);
            _messenger.Value.Register<TokenDetailsMessage>(this, OnTokenDetailsReceived);
        }

        private bool RemoveSkipTokenHeader(HttpRequestMessage request)
        {
            var hasHeader = request.Headers.TryGetValues(StringTable3.GetString(54446), out _);
            if (hasHeader)
            {
                request.Headers.Remove(StringTable3.GetString(54446));
            }

            return hasHeader;
        }

        private void OnSessionCleared(object recipient, PlainWrapper message)
        {
            // Clearing both fields makes the next send read the login flag and the stored token
            // from storage again.
            _accessTokenDetails = null;
            _isLoggedIn = null;
        }

        private async void OnTokenDetailsReceived(object recipient, TokenDetailsMessage message)
        {
            if (message.TokenDetails == null)
            {
                return;
            }

            // The token is saved before the in-flight refresh is cancelled, so the cancelled
            // refresh returns these new details from its catch block.
            await SaveAccessTokenDetailsAsync(message.TokenDetails);
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// An empty subclass used only as a type marker for signed-out users; it carries no token
        /// and is never sent.
        /// </summary>
        private sealed class AnonymousTokenDetails : BffApiTokenDetails
        {
        }
    }
}
