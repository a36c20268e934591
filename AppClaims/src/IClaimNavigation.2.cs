/*
 * Navigates to a claim's detail, optionally for a member or from a notification.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IClaimNavigation
    {
        Task NavigateToClaimDetailAsync(ClaimDetail claim, int? memberId = null, bool isFromNotification = false);
    }
}
