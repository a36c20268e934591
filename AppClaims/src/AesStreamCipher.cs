/*
 * Encrypts and decrypts whole streams with AES in CBC mode with PKCS7 padding, holding results in
 * memory. EncryptAsync writes a framed layout: a four-byte IV length from BitConverter, the random
 * IV, then the ciphertext. DecryptAsync reads that same prefix back before decrypting the rest of
 * the input. Both fetch the key from the provider on each call and return a MemoryStream rewound
 * to position zero.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace App.Claims;

internal sealed class AesStreamCipher : ICipherService
{
    /// <summary>
    /// The provider is not created until the first call reads Value.
    /// </summary>
    private readonly Lazy<IKeyProvider> _keyProvider;

    public AesStreamCipher(Lazy<IKeyProvider> keyProvider)
    {
        this._keyProvider = keyProvider;
    }

    public async Task<Stream> EncryptAsync(Stream input)
    {
        var key = await this._keyProvider.Value.GetKeyAsync();

        using (var aes = new AesCryptoServiceProvider())
        {
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            // A fresh IV on each call makes two encryptions of the same input differ; the IV
            // travels in the header so decryption can recover it.
            aes.GenerateIV();
            byte[] iv = aes.IV;

            // BitConverter uses machine byte order, so the header is only read back correctly on a
            // platform of the same endianness; for AES the value is 16.
            byte[] buffer = BitConverter.GetBytes(iv.Length);
            var output = new MemoryStream();
            
            await output
                .WriteAsync(buffer, 0, 4);
            await output
                .WriteAsync(iv, 0, iv.Length);

            using (var encrypted = new MemoryStream())
            using (var encryptor = aes.CreateEncryptor(key, iv))
            using (var cryptoStream = new CryptoStream(encrypted, encryptor, CryptoStreamMode.Write))
            {
                await input
                    .CopyToAsync(cryptoStream);
                
                // Writes the final padded block; without it the last block would be missing when
                // encrypted is copied into output.
                cryptoStream.FlushFinalBlock();
                encrypted.Seek(0, SeekOrigin.Begin);
                
                await encrypted
                    .CopyToAsync(output);
                
                await output
                    .FlushAsync();
            }
            
            output.Seek(0, SeekOrigin.Begin);

            return output;
        }
    }

    public async Task<Stream> DecryptAsync(Stream input)
    {
        var key = await this._keyProvider.Value.GetKeyAsync();
        
        using (var aes = new AesCryptoServiceProvider())
        {
            var buffer = new byte[4];
            // Consuming the header leaves input at the first ciphertext byte, where the
            // CryptoStream below starts reading.
            await input.ReadAsync(buffer,
                                    0,
                                    4);
            int ivLength = BitConverter.ToInt32(buffer, 0);
            var iv = new byte[ivLength];

            await input.ReadAsync(iv,
                                    0,
                                    ivLength);

            var output = new MemoryStream();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            using (var decryptor = aes.CreateDecryptor(key, iv))
            using (var cryptoStream = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
            {
                await cryptoStream
                    .CopyToAsync(output);
            }
            output.Seek(0,
                                SeekOrigin.Begin);

            return output;
        }
    }
}
