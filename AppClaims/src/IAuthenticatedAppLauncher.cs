/*
 * Launches an authenticated app from an OIDC authorize state and redirect URI, then handles the
 * returned callback URL, noting whether the app started cold.
 */
using System;
using System.Threading.Tasks;
using IdentityModel.OidcClient;

namespace App.Claims
{
    public interface IAuthenticatedAppLauncher
    {
        Task LaunchAuthenticatedAppAsync(AuthorizeState state, Uri redirectUri);

        Task<CallbackResult> CallbackReceivedAsync(string callbackUrl, bool isColdStart);
    }
}
