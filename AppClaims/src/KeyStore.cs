/*
 * Supplies a 32-byte random key kept in encrypted preferences, creating and saving one on first
 * use. GetKeyAsync serialises the read-or-create step behind a static semaphore. The key is stored
 * as comma-separated decimal byte values.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
  internal sealed class KeyStore : IKeyProvider
  {
    /// <summary>
    /// Static, so every KeyStore instance shares it. Without it, two first callers could each
    /// generate and save a different key.
    /// </summary>
    private static readonly SemaphoreSlim SaveLockSemaphore = new SemaphoreSlim(1);
    
    private readonly Lazy<IStorageService> encryptedPreferences;

    public KeyStore(Lazy<IStorageService> encryptedPreferences)
    {
      this.encryptedPreferences = encryptedPreferences;
    }

    public async Task<byte[]> GetKeyAsync()
    {
      byte[] key;

      try
      {
        await SaveLockSemaphore.WaitAsync();

        var byteString = await this.encryptedPreferences.Value.GetStringAsync(StorageKeys.AesKeyKey);

        // A missing or empty stored value triggers a new key. The return inside try still releases
        // the semaphore through finally.
        if (string.IsNullOrEmpty(byteString))
        {
          var newKey = await GenerateNewKeyAsync();

          return newKey;
        }

        key = ConvertStringToByteArray(byteString);
      }
      finally
      {
        SaveLockSemaphore.Release();
      }

      return key;
    }

    private static byte[] GenerateRandomBytes(int length)
    {
      using (var provider = new RNGCryptoServiceProvider())
      {
        var bytes = new byte[length];

        provider.GetBytes(bytes);

        return bytes;
      }
    }

    private async Task<byte[]> GenerateNewKeyAsync()
    {
      // 32 bytes gives a 256-bit key.
      var bytes = GenerateRandomBytes(32);

      await SaveKeyAsync(bytes);

      return bytes;
    }

    private Task SaveKeyAsync(byte[] bytes)
    {
      return this.encryptedPreferences.Value.SaveStringAsync(StorageKeys.AesKeyKey, this.ConvertByteArrayToString(bytes));
    }

    /// <summary>
    /// Reverses ConvertByteArrayToString, so "1,200,3" becomes {1, 200, 3}. byte.Parse throws on
    /// any part that is not a whole number from 0 to 255.
    /// </summary>
    private byte[] ConvertStringToByteArray(string input) => input.Split(',').Select(byte.Parse).ToArray();

    private string ConvertByteArrayToString(byte[] input) => string.Join(",", input);
  }
}
