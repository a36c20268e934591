/*
 * Tracks two completion flags, each with an async check and an async setter.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IOnboardingService
    {
        Task<bool> HasCompletedAsync();

        Task<bool> HasInitialOnboardedAsync();

        Task CompleteAsync();

        Task SetInitialOnboardCompleteAsync();
    }
}
