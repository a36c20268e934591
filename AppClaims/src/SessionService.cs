/*
 * Keeps string values in the platform's secure storage, and adds JSON-typed reads and writes and
 * an expiry check on top of them.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The encrypted store: values are kept in the platform's secure storage.
    /// </summary>
    internal sealed class SessionService : KeyValueStore, IStorageService
    {
        public override Task ClearAsync()
        {
            // RemoveAll erases every secure-storage entry the app has, not only the keys written
            // here.
            SecureStorage.Default.RemoveAll();
            return Task.CompletedTask;
        }

        public override Task DeleteItemAsync(string key)
        {
            SecureStorage.Default.Remove(key);
            return Task.CompletedTask;
        }

        public override Task<string> GetStringAsync(string key)
        {
            return SecureStorage.Default.GetAsync(key);
        }

        public override Task SaveStringAsync(string key, string value)
        {
            // A null value deletes the key, so a later read finds nothing stored.
            if (value == null)
            {
                return this.DeleteItemAsync(key);
            }

            return SecureStorage.Default.SetAsync(key, value);
        }

        public async Task<bool> IsFutureExpiryDateAsync(string key, IMemberIdentity identity)
        {
            DateTime? expiry = await this.GetDateTimeAsync(key, identity).ConfigureAwait(false);
            // True only when a date is stored and it is later than the current UTC time; a missing
            // date gives false.
            return expiry.HasValue && expiry.Value > DateTime.UtcNow;
        }

        public async Task<T> GetEncryptedDataAsync<T>(string key)
        {
            string json = await this.GetStringAsync(key).ConfigureAwait(false);
            // A missing or empty entry yields default(T), which is null for reference types.
            return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }

        public Task InsertEncryptedDataAsync(string key, object value)
        {
            // A null value serializes to the text "null", which is stored rather than deleted and
            // reads back as default(T).
            return this.SaveStringAsync(key, JsonConvert.SerializeObject(value));
        }
    }
}
