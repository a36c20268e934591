/*
 * Authenticates through an OIDC client. It offers a login that may prompt, builds an authorise
 * state for an account action, reads token details from a callback URL using that state, and runs
 * a cancellable refresh-token exchange.
 */
using System.Threading;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;

namespace App.Claims
{
    internal interface IAuthService
    {
        Task<DownloadResult> AuthenticateAsync(bool promptLogin);

        Task<AuthorizeState> GetAuthorisationStateForActionAsync(AccountManageAction action);

        Task<BffApiTokenDetails> GetTokenDetailsFromCallbackAsync(string callbackUrl, AccountManageAction action, AuthorizeState authorizeState);

        Task<RefreshTokenResult> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken);
    }
}
