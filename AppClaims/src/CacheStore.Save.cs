using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims
{
    #nullable enable
    /// <summary>
    /// Represents a <see cref="ICacheService2"/> instance to persist and retrieve the values using iOS/Android storage
    /// </summary>
    internal sealed partial class CacheStore : ICacheService2
    {
        /// <summary>
        /// Saves the value for the current member
        /// </summary>
        /// <typeparam name="T">Type of the value to be stored</typeparam>
        /// <param name="key">The key to be used for the value to be saved</param>
        /// <param name="value">The value to be stored</param>
        /// <param name="expiryTime">The time after which the saved item gets expired</param>
        public async Task SetAsync<T>(string key, T value, TimeSpan expiryTime)
        {
            await this.SetAsync<T>(key, value, expiryTime, await this.logger.Value.GetCurrentAsync());
        }
        /// <summary>
        /// Saves the value for the given member
        /// </summary>
        /// <typeparam name="T">Type of the value to be stored</typeparam>
        /// <param name="key">The key to be used for the value to be saved</param>
        /// <param name="value">The value to be stored</param>
        /// <param name="expiryTime">The time after which the saved item gets expired</param>
        /// <param name="identity">The member the value belongs to</param>
        public async Task SetAsync<T>(string key, T value, TimeSpan expiryTime, IMemberIdentity identity)
        {
            string localCopyKey = this.BuildKey(key, identity);
            if (!string.IsNullOrEmpty(localCopyKey))
            {
                await this.StoreAsync<T>(localCopyKey, value, expiryTime);
            }
        }
        /// <summary>
        /// Sets all the items in the cache which matches the keys passed as expired
        /// </summary>
        /// <param name="keys">Array of keys to be marked expired</param>
        public async Task SetExpiredAsync(params string[] keys)
        {
            await this.SetExpiredAsync(await this.logger.Value.GetCurrentAsync().ConfigureAwait(false), keys).ConfigureAwait(false);
        }
        /// <summary>
        /// Sets all the items in the cache which matches the keys passed as expired
        /// </summary>
        /// <param name="identity">The member the items belong to</param>
        /// <param name="keys">Array of keys to be marked expired</param>
        public async Task SetExpiredAsync(IMemberIdentity identity, params string[] keys)
        {
            if (!EnumerableExtensions.IsNullOrEmpty<string>(keys))
            {
                string[] fullKeys = this.BuildKeys(keys, identity);
                foreach(string key in fullKeys)
                {
                    string localCopyKey = this.WithVersionSuffix(key);
                    await this.keyBuilder.Value.DeleteItemAsync(localCopyKey).ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// Saves the value in the storage
        /// </summary>
        /// <typeparam name="T">Type of the value to be stored</typeparam>
        /// <param name="key">The key to be used for the value to be saved</param>
        /// <param name="value">The value to be stored in the storage</param>
        /// <param name="expiryTime">The time after which the saved item gets expired</param>
        private async Task StoreAsync<T>(string key, T value, TimeSpan expiryTime)
        {
            T cachedValue = await this.GetAsync2<T>(key, null);
            DateTime expiryDate;
            string localCopyKey;
            string data = JsonConvert.SerializeObject(value);
            expiryDate = DateTime.UtcNow + expiryTime;
            localCopyKey = this.WithVersionSuffix(key);
            await this.keyBuilder.Value.SaveStringAsync(key, data);
            await this.keyBuilder.Value.SaveDateTimeAsync(localCopyKey, expiryDate);
            this.valueChangedSource.Raise(this, new CacheChangedEventArgs(key, cachedValue, value));
        }
    }
    #nullable restore
}
