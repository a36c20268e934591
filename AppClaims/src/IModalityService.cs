using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims
{
    /// <summary>
    /// Lookups of modality data for making a claim. modalityId is nullable on both ID lookups, and
    /// GetClaimFormTypeAsync returns a nullable ClaimFormType. An unknown or null ID therefore
    /// produces no form type rather than an error, and callers must handle that.
    /// </summary>
    public interface IModalityService
    {
        /// <summary>
        /// Gets a list of modality from backup data source that contains a list of pre-prcoessed modalities names.
        /// </summary>
        /// <returns>Collection of modalities from I need to make a claim process data.</returns>
        Task<IEnumerable<ClaimForm>> GetModalitiesAsync();

        /// <summary>
        /// Get modality title by ID.
        /// </summary>
        /// <param name="modalityId"> Modality ID to map title with. </param>
        /// <returns> A task that may yield a modality title.</returns>
        Task<string> GetModalityTitleByIdAsync(int? modalityId);

        /// <summary>
        /// Gets the claim form type by modality id.
        /// </summary>
        /// <param name="modalityId">The modality identifier.</param>
        /// <returns>An awaitable task ClaimFormType.</returns>
        Task<ClaimFormType?> GetClaimFormTypeAsync(int? modalityId);

        /// <summary>
        /// Gets the co payment data.
        /// </summary>
        /// <returns>Returns an awaitable task.</returns>
        Task<CoPaymentSummary> GetCoPaymentAsync();
    }
}
