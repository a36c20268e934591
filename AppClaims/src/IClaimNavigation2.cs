using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Opens claim detail. The claim header is required. claimId is optional and defaults to null,
    /// and openFromDeeplink marks entry through a deep link.
    /// </summary>
    public interface IClaimNavigation2
    {
        /// <summary>
        /// Navigates to claims detail page.
        /// </summary>
        /// <param name="claim"> The claim to show details of. </param>
        /// <param name="claimId"> The claims team ID. </param>
        /// <param name="openFromDeeplink"> Open the page from a deeplink. </param>
        /// <returns> An awaitable task. </returns>
        Task NavigateToClaimDetailAsync(ClaimHeader claim, int? claimId = default, bool openFromDeeplink = false);
    }
}
