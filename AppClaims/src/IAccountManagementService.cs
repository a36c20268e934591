/*
 * Starts or abandons an account management action and forces an access token refresh. Every member
 * is asynchronous, and the refresh can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

namespace App.Claims
{
    public interface IAccountManagementService : IAccountActions
    {
        Task StartAccountManagementActivityAsync(AccountManageAction actionToPerform);

        Task AbandonAccountManagementActionAsync();

        Task ForceRefreshAccessTokenAsync(CancellationToken cancellationToken);
    }
}
