using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;

namespace App.Claims
{
    /// <summary>
    /// Holds a saved claim in progress. Save, get and delete work on one saved claim.
    /// DeleteAllSavedClaimAsync clears every saved claim. CheckExistingClaimAsync takes a nullable
    /// member ID and returns no result, so any outcome happens as a side effect.
    /// </summary>
    public interface ISavedClaimStore
    {
        /// <summary>
        /// Checks if there is an existing claim.
        /// </summary>
        /// <param name="memberId"> The user's memberId. </param>
        /// <returns> An awaitable task. </returns>
        Task CheckExistingClaimAsync(long? memberId);

        /// <summary>
        /// Retrieves saved claim data.
        /// </summary>
        /// <returns>An awaitable task that retrieves the saved claim.</returns>
        Task<PersistentClaim> GetSavedClaimDataAsync();

        /// <summary>
        /// Saves the claim data.
        /// </summary>
        /// <param name="persistentClaim">The claim.</param>
        /// <returns>An asynchronous task.</returns>
        Task SaveClaimAsync(PersistentClaim persistentClaim);

        /// <summary>
        /// Deletes the saved claim.
        /// </summary>
        /// <returns>An asynchronous task.</returns>
        Task DeleteSavedClaimAsync();

        /// <summary>
        /// Deletes all saved claims.
        /// </summary>
        /// <returns>An asynchronous task.</returns>
        Task DeleteAllSavedClaimAsync();
    }
}
