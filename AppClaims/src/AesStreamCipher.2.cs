/*
 * Encrypts and decrypts whole streams with AES in CBC mode with PKCS7 padding, returning a new
 * memory stream rewound to its start. Each call fetches the key from the lazily created provider.
 * Encryption writes the IV length as four bytes, then a random IV, then the ciphertext. Decryption
 * reads that same layout back, so the two methods must change together.
 */
namespace App.Claims
{
    internal sealed class AesStreamCipher : IStreamCipher
    {
        /// <summary>
        /// Built on the first read of Value, then shared by later calls.
        /// </summary>
        private readonly System.Lazy<KeyProvider> keyProvider;

        public AesStreamCipher(
            System.Lazy<KeyProvider> keyProvider)
        {
            this.keyProvider = keyProvider;
        }

        /// <inheritdoc cref="IStreamCipher.EncryptAsync(System.IO.Stream)" />
        public async System.Threading.Tasks.Task<System.IO.Stream> EncryptAsync(System.IO.Stream input)
        {
            byte[] key = await keyProvider.Value.GetKeyAsync();

            using (var aes = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;

                // A fresh random IV on each call, so equal inputs give different ciphertexts.
                aes.GenerateIV();

                // Four bytes in machine byte order; with a 16-byte AES IV the header is 20 bytes.
                var ivLengthBytes = System.BitConverter.GetBytes(aes.IV.Length);
                System.IO.MemoryStream output = new System.IO.MemoryStream();
                System.IO.MemoryStream encrypted = new System.IO.MemoryStream();

                aes.Key = key;

                using (encrypted)
                using (var encryptor = aes.CreateEncryptor(key, aes.IV))
                using (var memory = new System.Security.Cryptography.CryptoStream(encrypted, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    await output.WriteAsync(ivLengthBytes, 0, ivLengthBytes.Length);
                    await output.WriteAsync(aes.IV, 0, aes.IV.Length);
                    await input.CopyToAsync(memory);

                    // Emits the padded last block before the buffer is rewound; with PKCS7 a
                    // 20-byte input becomes 32 bytes of ciphertext, and an empty one becomes 16.
                    memory.FlushFinalBlock();
                    encrypted.Seek(0, System.IO.SeekOrigin.Begin);
                    await encrypted.CopyToAsync(output);
                    await output.FlushAsync();
                }

                output.Seek(0, System.IO.SeekOrigin.Begin);
                return output;
            }
        }

        /// <inheritdoc cref="IStreamCipher.DecryptAsync(System.IO.Stream)" />
        public async System.Threading.Tasks.Task<System.IO.Stream> DecryptAsync(
            System.IO.Stream input)
        {
            byte[] key = await keyProvider.Value.GetKeyAsync();

            using (var aes = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                byte[] ivLengthBytes = new byte[4];
                // Reads the header in the order EncryptAsync wrote it; what follows in input is
                // ciphertext.
                await input.ReadAsync(ivLengthBytes, 0, 4);

                int ivLength = System.BitConverter.ToInt32(ivLengthBytes, 0);
                byte[] iv = new byte[ivLength];

                await input.ReadAsync(iv, 0, ivLength);

                // Must match the encryption settings, or the last block cannot be unpadded.
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;

                System.IO.MemoryStream output = new System.IO.MemoryStream();
                using (var decryptor = aes.CreateDecryptor(key, iv))
                using (var cryptoStream = new System.Security.Cryptography.CryptoStream(
                    input,
                    decryptor,
                    System.Security.Cryptography.CryptoStreamMode.Read))
                {
                    await cryptoStream.CopyToAsync(output);
                }

                // Rewound so callers read the plaintext from the start.
                output.Seek(0, System.IO.SeekOrigin.Begin);
                return output;
            }
        }
    }
}
