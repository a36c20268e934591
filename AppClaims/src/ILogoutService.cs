/*
 * Registers and logs out, including a forced logout by category. Fetches a session generally or
 * per constituent and server index, and reports whether logout is under way.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface ILogoutService
    {
        Task RegisterAsync();

        Task LogoutAsync();

        Task ForceLogoutAsync(ServiceCategory method);

        Task<LookupResult> GetSessionAsync(bool forceRefresh = false);

        Task<LookupResult> GetSessionAsync(long constituentId, int resourceServerIndex, bool forceRefresh = false);

        bool IsLoggingOut();
    }
}
