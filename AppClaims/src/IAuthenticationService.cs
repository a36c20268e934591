/*
 * Links policies, optionally refreshing rules first, and logs the member out.
 */
namespace App.Claims
{
    using System.Threading.Tasks;

    public interface IAuthenticationService
    {
        Task DoPolicyLinkingAsync(bool refreshRules = false);

        Task LogoutAsync();
    }
}
