/*
 * Supplies key bytes from the secure key store, creating 32 random bytes and saving them as text
 * when no key is stored. GetKeyAsync is the entry point; the private helpers generate, serialize,
 * save and parse the key while it holds a static semaphore.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed class SecureKeyProvider : KeyProvider
    {
        /// <summary>
        /// Static, so only one get-or-create runs at a time across all instances, which keeps
        /// concurrent first calls from each generating and saving a different key.
        /// </summary>
        private static readonly SemaphoreSlim KeyLock = new SemaphoreSlim(1);
        private readonly Lazy<ISecureKeyStore> keyStore;

        public SecureKeyProvider(Lazy<ISecureKeyStore> keyStore) => this.keyStore = keyStore;

        public async Task<byte[]> GetKeyAsync() {
            await KeyLock.WaitAsync();
            try
            {
                var storedKey = await ((IDataStore)keyStore.Value).GetStringAsync(ResourceStrings.GetString(5866));
                if (!string.IsNullOrEmpty(storedKey))
                    return ParseKey(storedKey);
                return await GenerateKeyAsync();
            }
            finally
            {
                // Released in finally so a failed read or save does not leave later callers
                // waiting forever.
                KeyLock.Release();
            }
        }

        private static byte[] GenerateRandomBytes(int length) {
            byte[] bytes;
            using (var generator = new RNGCryptoServiceProvider()) {
                bytes = new byte[length];
                generator.GetBytes(bytes);
            }
            return bytes;
        }

        private async Task<byte[]> GenerateKeyAsync() {
            var key = GenerateRandomBytes(32);
            await SaveKeyAsync(key);
            return key;
        }

        private async Task SaveKeyAsync(byte[] key) {
            await ((IDataStore)keyStore.Value).SaveStringAsync(ResourceStrings.GetString(5942), SerializeKey(key));
        }

        /// <summary>
        /// Each part must be decimal text from 0 to 255, so "1,2,255" gives {1, 2, 255}; anything
        /// else makes byte.Parse throw.
        /// </summary>
        private byte[] ParseKey(string key) => key.Split(',').Select(part => byte.Parse(part)).ToArray();

        private string SerializeKey(byte[] key) => string.Join(ResourceStrings.GetString(5860), key);
    }
}
