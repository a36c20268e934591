/*
 * Saved claim store: check for an existing claim by optional membership number, and get, save,
 * delete or delete all saved claims.
 */
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;

namespace App.Claims
{
    public interface ISavedClaimStore
    {
        Task CheckExistingClaimAsync(long? membershipNumber);

        Task<PersistentClaim> GetSavedClaimDataAsync();

        Task SaveClaimAsync(PersistentClaim claim);

        Task DeleteSavedClaimAsync();

        Task DeleteAllSavedClaimAsync();
    }
}
