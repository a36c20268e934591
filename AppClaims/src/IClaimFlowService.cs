/*
 * StartClaimAsync takes a ClaimFlowType, a form and an optional person id, and the step, cancel
 * and close members sit alongside the IClaimFlow that CurrentFlow exposes.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IClaimFlowService
    {
        IClaimFlow CurrentFlow { get; }

        void CloseClaim();

        Task StartClaimAsync(
            ClaimFlowType flowType,
            ClaimForm claimForm,
            long? personId);

        Task PreviousStepAsync();

        Task NextStepAsync();

        Task CancelAsync();

        /// <summary>
        /// SaveClaim is synchronous, while DiscardSavedClaimAsync must be awaited.
        /// </summary>
        void SaveClaim(PersistentClaim claim);

        Task DiscardSavedClaimAsync();
    }
}
