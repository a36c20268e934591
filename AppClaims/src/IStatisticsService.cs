/*
 * Reads a ClaimSnapshot and, separately, triggers an async refresh.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IStatisticsService
    {
        Task<ClaimSnapshot> GetStatisticsAsync();

        Task RefreshStatisticsAsync();
    }
}
