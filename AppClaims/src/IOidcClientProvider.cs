/*
 * Supplies the OIDC client and its scope string, both asynchronously.
 */
using System.Threading.Tasks;
using IdentityModel.OidcClient;

namespace App.Claims
{
    internal interface IOidcClientProvider
    {
        Task<string> GetScopesAsync();

        Task<OidcClient> GetClientAsync();
    }
}
