using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using IdentityModel.OidcClient;
using Polly;
using Polly.Retry;
using Refit;
using Policy = Polly.Policy;
using MyBravavelConfigurationKeys = Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys;
using MyBravavelApiSecurityException = Bravavel.Mobile.MyBravavel.Core.Networking.ApiSecurityException;
using MyBravavelTokenException = Bravavel.Mobile.MyBravavel.Core.Services.Authentication.TokenException;

namespace App.Claims
{
    /// <summary>
    /// Base class for clients that call web services.
    /// </summary>
    internal abstract class BaseApiClient
    {
        private readonly HttpMessageHandler _httpHandler;
        private readonly Func<Task<Uri>> _getBaseUrl;
        private HttpClient _httpClient;
        /// <summary>
        /// Buffered makes Refit serialize the request body into memory before sending. This gives
        /// the content a known length.
        /// </summary>
        private readonly RefitSettings _refitSettings = new RefitSettings
        {
            ContentSerializer = new NewtonsoftJsonContentSerializer(),
            Buffered = true,
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseApiClient"/> class.
        /// </summary>
        /// <param name="getBaseUrl">URI of the endpoint.</param>
        /// <param name="httpHandler">HTTP handler.</param>
        protected BaseApiClient(Func<Task<Uri>> getBaseUrl, HttpMessageHandler httpHandler)
        {
            _getBaseUrl = getBaseUrl;
            _httpHandler = httpHandler;
        }

        /// <summary>
        /// Gets the configured Refit settings.
        /// </summary>
        protected RefitSettings Settings => _refitSettings;

        /// <summary>
        /// Gets the configured HTTP client for Refit.
        /// </summary>
        /// <returns>The client.</returns>
        protected HttpClient GetHttpClient()
        {
            // The client is created once, on first use, and reused after that. All Refit clients
            // from this instance share it, along with its handler and base address. The null check
            // has no lock, so two threads calling at the same time can each create a client.
            if (_httpClient == null)
            {
                _httpClient = new HttpClient(_httpHandler);
                this.ConfigureHttpClient(_httpClient);
            }

            return _httpClient;
        }

        /// <summary>
        /// Configures the HTTP Client.
        /// </summary>
        /// <param name="httpClient">Client to configure.</param>
        private void ConfigureHttpClient(HttpClient httpClient)
        {
            // With no base URL delegate, the client keeps no BaseAddress. Callers then have to
            // send absolute URIs.
            if (_getBaseUrl == null)
            {
                return;
            }

            // Blocks the calling thread until the base URL resolves. Task.Run runs the delegate on
            // the thread pool, so its awaits do not need the caller's synchronization context to
            // finish.
            var result = Task.Run(_getBaseUrl).GetAwaiter().GetResult();
            // A null result leaves BaseAddress unset and does not throw.
            if (result != null)
            {
                httpClient.BaseAddress = result;
            }
        }
    }

    /// <summary>
    /// Refit Client Factory for the aggregate endpoint in the BFF (Backend For Frontend).
    /// </summary>
    internal sealed class RefitApiClientFactory : BaseApiClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RefitApiClientFactory" /> class.
        /// </summary>
        /// <param name="configurationService">Configuration service.</param>
        /// <param name="handler">HTTP message handler.</param>
        public RefitApiClientFactory(
            Lazy<IConfigurationService> configurationService,
            [KeyFilter(RetryOutcome.Failed)] HttpMessageHandler handler)
            : base(
                async () =>
                {
                    // The configuration service is only resolved here, when the first client is
                    // built, not when the factory is constructed.
                    var baseUrl = await configurationService.Value.GetUriAsync(MyBravavelConfigurationKeys.BffApiBaseUrl).ConfigureAwait(false);

                    return baseUrl;
                },
                handler)
        {
        }

        /// <summary>
        /// Gets the client for a particular group.
        /// </summary>
        /// <typeparam name="TClient">Type of the client.</typeparam>
        /// <returns>The Refit client.</returns>
        public TClient CreateClient<TClient>()
            where TClient : IBffApiClientInterface
        {
            // Each call builds a new Refit proxy over the same shared HttpClient and settings.
            return RestService.For<TClient>(this.GetHttpClient(), this.Settings);
        }
    }

    /// <summary>
    /// Returns an <see cref="IAsyncPolicy{TResult}"/> initialized with options read from the configuration service.
    /// </summary>
    internal sealed class RetryPolicyFactory : IRetryPolicyFactory
    {
        private readonly Lazy<IConfigurationService> _configurationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetryPolicyFactory"/> class.
        /// </summary>
        /// <param name="configurationService">Configuration service.</param>
        public RetryPolicyFactory(Lazy<IConfigurationService> configurationService)
        {
            _configurationService = configurationService;
        }

        /// <summary>
        /// Creates a Polly HTTP Response retry policy for retrying transient errors,
        /// including issues such as network connection interruptions.
        /// The default wait time between attempts is 2 seconds.
        /// These settings can be changed by setting configuration keys.
        /// </summary>
        public async Task<IAsyncPolicy<HttpResponseMessage>> CreateAsync()
        {
            // This is the number of retries after the first call, so the total calls made are this
            // value plus one. Zero means the call is made once and never retried.
            var additionalAttempts = await _configurationService.Value.GetIntAsync(MyBravavelConfigurationKeys.PollyHttpRequestExtraAttempts).ConfigureAwait(false);

            var delaySeconds = await this.GetDelaySecondsAsync().ConfigureAwait(false);

            // http://www.thepollyproject.org/
            return Policy.Handle<Exception>(this.IsTransientHttpException)
                .WaitAndRetryAsync(additionalAttempts, attempt => TimeSpan.FromSeconds((Math.Pow(2, attempt) / 2) * delaySeconds))
                .AsAsyncPolicy<HttpResponseMessage>();
        }

        /// <summary>
        /// Determines if an exception type is eligible for transient retry.
        /// </summary>
        /// <param name="exception">Exception that occurred.</param>
        /// <returns>Whether it is transient and can be retried.</returns>
        private bool IsTransientHttpException(Exception exception)
        {
            // Security and token failures, cancellation and 401 responses are not retried, because
            // repeating the same request would fail the same way. Every other exception counts as
            // transient and is retried.
            if (exception is MyBravavelApiSecurityException
                || exception is OperationCanceledException
                || (exception is ApiException apiException && apiException.StatusCode == HttpStatusCode.Unauthorized)
                || exception is MyBravavelTokenException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the seconds to wait for transient errors.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task<float> GetDelaySecondsAsync()
        {
            var seconds = await _configurationService.Value.GetStringAsync(MyBravavelConfigurationKeys.PollyHttpRequestAttemptDelaySeconds).ConfigureAwait(false);
            // If the value is missing or cannot be parsed, the 2 second default is used. The parse
            // uses the invariant culture, so the decimal separator is a point on every device.
            if (!string.IsNullOrEmpty(seconds) && float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
            {
                return f;
            }

            return 2f;
        }
    }

    /// <summary>
    /// Provides the HTTP client used by the OIDC client.
    /// </summary>
    internal sealed class AuthenticatedHttpClientProvider : BaseApiClient, IOidcHttpClientProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticatedHttpClientProvider" /> class.
        /// </summary>
        /// <param name="handler">HTTP message handler.</param>
        public AuthenticatedHttpClientProvider(
            [KeyFilter(RetryOutcome.Succeeded)] HttpMessageHandler handler)
            : base(null, handler)
        {
        }

        /// <summary>
        /// Gets the HTTP client.
        /// </summary>
        /// <param name="options">The options passed to the OIDC client.</param>
        /// <returns>The client.</returns>
        public HttpClient GetClient(OidcClientOptions options)
        {
            // The options are ignored. Every OIDC request uses the same shared client, which has
            // no base address.
            return this.GetHttpClient();
        }
    }
}
