/*
 * Builds an IdentityModel OidcClient from remote configuration values. The configuration service
 * and HTTP client provider are lazy, so they are resolved only on first use. GetClientAsync reads
 * the authority and client id, then calls GetScopesAsync. Each call reads the configuration again
 * and builds a new client.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using IdentityModel.OidcClient;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class OidcClientProvider : IOidcClientProvider
    {
        private readonly Lazy<IRemoteConfiguration> configurationService;
        private readonly Lazy<IOidcHttpClientProvider> httpClientFactory;

        public OidcClientProvider(
            Lazy<IRemoteConfiguration> configurationService,
            Lazy<IOidcHttpClientProvider> httpClientFactory)
        {
            this.configurationService = configurationService;
            this.httpClientFactory = httpClientFactory;
        }

        public async Task<string> GetScopesAsync()
        {
            var scopes = await this.configurationService.Value.GetStringArrayAsync(
                ConfigurationKeys.BlueKeyScopes)
                .ConfigureAwait(false);

            // Scope entries are joined with single spaces, and Trim strips the outer spaces. For
            // example, ["openid", "profile", ""] gives "openid profile " and then "openid
            // profile".
            return string.Join(" ", scopes).Trim();
        }

        public async Task<OidcClient> GetClientAsync()
        {
            var authority = await this.configurationService.Value.GetStringAsync(
                ConfigurationKeys.BlueKeyAuthority).ConfigureAwait(false);

            var clientId = await this.configurationService.Value.GetStringAsync(
                ConfigurationKeys.BlueKeyClientId).ConfigureAwait(false);

            // Only the client id is checked. It fails here before scopes are fetched, while the
            // authority passes through as read.
            if (string.IsNullOrEmpty(clientId))
            {
                throw new Exception(@"BLUEKEY_CLIENT_ID is null/empty. Please provide the correct value.");
            }

            var scopes = await this.GetScopesAsync().ConfigureAwait(false);

            // The factory is the provider's GetClient method group, which forces the lazy provider
            // to resolve while the options are built.
            var options = new OidcClientOptions
            {
                Authority = authority,
                ClientId = clientId,
                Scope = scopes,
                HttpClientFactory = this.httpClientFactory.Value.GetClient,
            };

            // Issuer name and endpoint checks on the discovery document are turned off, so the
            // discovery document is accepted even where its issuer or endpoints differ from the
            // authority.
            options.Policy.Discovery.ValidateIssuerName = false;
            options.Policy.Discovery.ValidateEndpoints = false;
            options.LoadProfile = false;
            // Identity tokens must carry an access token hash.
            options.Policy.RequireAccessTokenHash = true;

            var client = new OidcClient(options);

            return client;
        }
    }
}
