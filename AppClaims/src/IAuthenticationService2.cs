/*
 * A broader authentication contract. It covers interactive or silent login, an authorise state per
 * account action, and token details from a callback URL. It also has normal and forced
 * refresh-token exchanges, the current API token details, and an authorise state carrying a token
 * hint. A final member checks whether a callback URI can continue a given authorise state.
 */
namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
    using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
    using IdentityModel.OidcClient;
    using IdentityModel.OidcClient.Results;

    /// <summary>
    /// IAccountSessionService is a global alias for the empty IAccountActions marker, so this adds
    /// no inherited members.
    /// </summary>
    internal interface IAuthenticationService2 : IAccountSessionService
    {
        Task<DownloadResult> AuthenticateAsync(bool interactive);

        Task<AuthorizeState> GetAuthorisationStateForActionAsync(AccountManageAction action);

        Task<BffApiTokenDetails> GetTokenDetailsFromCallbackAsync(string url, AccountManageAction action, AuthorizeState state);

        Task<RefreshTokenResult> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken);

        Task<RefreshTokenResult> ForceRefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken);

        Task<BffApiTokenDetails> GetCurrentBffApiTokenDetailsAsync(CancellationToken cancellationToken);

        Task<AuthorizeState> GetAuthorizeStateWithTokenHintAsync(CancellationToken cancellationToken);

        Task<CallbackResult> CanContinueWithAuthStateAsync(AuthorizeState authState, Uri callbackUri);
    }
}
