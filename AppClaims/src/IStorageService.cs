/*
 * Preference store that adds encrypted get and insert by key, plus a future-expiry check for a
 * member identity.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IStorageService : IPreferenceStore
    {
        Task<bool> IsFutureExpiryDateAsync(string key, IMemberIdentity identity);

        Task<T> GetEncryptedDataAsync<T>(string key);

        Task InsertEncryptedDataAsync(string key, object value);
    }
}
