/*
 * Looks up claim modalities, a modality's title or claim form type by nullable id, and the
 * co-payment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims
{
    public interface IClaimsLookupService
    {
        Task<IEnumerable<ClaimModality>> GetModalitiesAsync();

        Task<string> GetModalityTitleByIdAsync(int? modalityId);

        Task<ClaimFormType?> GetClaimFormTypeAsync(int? modalityId);

        Task<CoPayment2> GetCoPaymentAsync();
    }
}
