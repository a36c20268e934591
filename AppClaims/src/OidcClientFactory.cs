/*
 * Builds Blue key OIDC clients from configuration. It reads the authority, client id and scope
 * list, joins the scopes into one string, and passes in an HTTP client factory from the injected
 * provider. Both dependencies are lazy, and each GetClientAsync call builds a new client.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using IdentityModel.OidcClient;

    /// <summary>
    /// Service to wrap OIDC client object.
    /// </summary>
    internal sealed class OidcClientFactory : IOidcClientProvider
    {
        private readonly Lazy<IConfigurationService> lazyConfig;
        private readonly Lazy<IOidcHttpClientProvider> lazyHttpClientFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="OidcClientFactory"/> class.
        /// </summary>
        /// <param name="lazyConfig">Lazy configuration service.</param>
        /// <param name="lazyHttpClientFactory">Lazy http client provider.</param>
        public OidcClientFactory(
            Lazy<IConfigurationService> lazyConfig,
            Lazy<IOidcHttpClientProvider> lazyHttpClientFactory)
        {
            this.lazyConfig = lazyConfig;
            this.lazyHttpClientFactory = lazyHttpClientFactory;
        }

        /// <inheritdoc/>
        public async Task<string> GetScopesAsync()
        {
            var scopesArray = await lazyConfig.Value.GetStringArrayAsync(ConfigurationKeys.BlueKeyScopes).ConfigureAwait(false);

            // For example, ["openid", "profile"] becomes "openid profile", and Trim drops the
            // outer spaces left by empty first or last entries.
            return string.Join(" ", scopesArray).Trim();
        }

        /// <inheritdoc/>
        public async Task<OidcClient> GetClientAsync()
        {
            var authority = await lazyConfig.Value.GetStringAsync(ConfigurationKeys.BlueKeyAuthority).ConfigureAwait(false);
            var clientId = await lazyConfig.Value.GetStringAsync(ConfigurationKeys.BlueKeyClientId).ConfigureAwait(false);

            // Only the client id is checked; a missing id throws before the scopes are read.
            if (string.IsNullOrEmpty(clientId))
            {
                throw new Exception("Unable to load client id for Blue key authentication");
            }

            var scope = await GetScopesAsync().ConfigureAwait(false);

            // The provider is resolved here, but GetClient is passed as a method group for the
            // OIDC client to invoke.
            var options = new OidcClientOptions
            {
                Authority = authority,
                ClientId = clientId,
                Scope = scope,
                HttpClientFactory = lazyHttpClientFactory.Value.GetClient,
            };

            // Discovery checks on the issuer name and endpoint locations are turned off.
            options.Policy.Discovery.ValidateIssuerName = false;
            options.Policy.Discovery.ValidateEndpoints = false;
            // The user info endpoint is not queried after login, and identity tokens must carry an
            // access token hash.
            options.LoadProfile = false;
            options.Policy.RequireAccessTokenHash = true;

            var client = new OidcClient(options);

            return client;
        }
    }
}
