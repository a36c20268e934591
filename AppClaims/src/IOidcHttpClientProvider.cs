/*
 * Supplies an HttpClient for the given OIDC client options.
 */
using System.Net.Http;
using IdentityModel.OidcClient;

namespace App.Claims
{
    internal interface IOidcHttpClientProvider
    {
        HttpClient GetClient(OidcClientOptions options);
    }
}
