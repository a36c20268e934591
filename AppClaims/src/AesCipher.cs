using System;
using System.IO;
using System.Security.Cryptography;

namespace App.Claims
{
    /// <summary>
    /// Encryption tool to encrypt and decrypt data with AES (Rijndael).
    /// </summary>
    internal sealed class AesCipher
    {
        /// <summary>
        /// Null means chunks of one AES block; a value passed to the constructor overrides it for
        /// encryption only.
        /// </summary>
        private readonly int? bufferSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="AesCipher" /> class.
        /// </summary>
        /// <remarks>Streams are encrypted in chunks of the AES block size.</remarks>
        public AesCipher()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AesCipher" /> class.
        /// </summary>
        /// <param name="bufferSize">The number of bytes read from the input stream per chunk when encrypting.</param>
        public AesCipher(int bufferSize)
        {
            this.bufferSize = bufferSize;
        }

        /// <summary>
        /// Generates a new encryption key for AES (Rijndael) encryption..
        /// </summary>
        /// <returns>A 32 byte key; which is a 256-bit value.</returns>
        public byte[] GenerateKey()
        {
            // 32 bytes gives a 256-bit key, the largest AES key size.
            return GenerateRandomBytes(32);
        }

        /// <summary>
        /// Generates a new Initialisation Vector for AES (Rijndael) encryption.
        /// </summary>
        /// <returns>A 16 byte key; which is a 128-bit value.</returns>
        public byte[] GenerateIv()
        {
            // 16 bytes matches the 128-bit AES block, which is the length CBC requires for the
            // vector.
            return GenerateRandomBytes(16);
        }

        /// <summary>
        /// Generates a new Initialisation Vector ir Key for AES (Rijndael) encryption.
        /// </summary>
        /// <returns>A byte array of the provided length.</returns>
        private byte[] GenerateRandomBytes(int length)
        {
            var generator = new RNGCryptoServiceProvider();
            try
            {
                var bytes = new byte[length];
                generator.GetBytes(bytes);
                return bytes;
            }
            finally
            {
                generator?.Dispose();
            }
        }

        /// <summary>
        /// Encrypt the given stream using AES (Rijndael) and copies the output to <paramref name="dataOutputStream"/>,
        /// preceded by the length of the initialisation vector and the initialisation vector itself.
        /// </summary>
        /// <param name="plainTextInputStream">The plaintext as a <see cref="Stream"/> to encrypt.</param>
        /// <param name="dataOutputStream">A stream to write the encrypted data to.</param>
        /// <param name="key">The encryption key (<b>SECRET</b>).</param>
        /// <param name="initializationVector">The initialisation vector (<b>SECRET</b>).</param>
        public void EncryptStreamWithIvHeader(Stream plainTextInputStream, Stream dataOutputStream, byte[] key,
            byte[] initializationVector)
        {
            var aes = new AesCryptoServiceProvider();
            try
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = initializationVector;
                // Header layout is a 4-byte length in the platform's byte order (little-endian on
                // Android), then the vector, then ciphertext; DecryptStreamWithIvHeader reads
                // exactly this layout. For a 16-byte vector the ciphertext starts at offset 20.
                var ivLength = initializationVector.Length;
                var ivLengthBytes = BitConverter.GetBytes(ivLength);
                dataOutputStream.Write(ivLengthBytes, 0, 4);
                dataOutputStream.Write(initializationVector, 0, ivLength);
                // Encryption always starts from the beginning of the input whatever its current
                // position, so the input must be seekable.
                plainTextInputStream.Seek(0, SeekOrigin.Begin);

                var encryptor = aes.CreateEncryptor();
                try
                {
                    // The CryptoStream is not disposed, which leaves the output stream open for
                    // the caller.
                    var cryptoStream = new CryptoStream(dataOutputStream, encryptor, CryptoStreamMode.Write);
                    var bytesRead = 0;
                    // The default chunk is BlockSize / 8 = 128 / 8 = 16 bytes; chunk size changes
                    // only the number of reads, not the ciphertext.
                    var chunkSize = bufferSize is null
                        ? aes.BlockSize / 8
                        : bufferSize.Value;
                    var buffer = new byte[chunkSize];
                    while ((bytesRead = plainTextInputStream.Read(buffer, 0, chunkSize)) > 0)
                    {
                        cryptoStream.Write(buffer, 0, bytesRead);
                    }

                    // Writes the final PKCS7-padded block. Output length is the input length
                    // rounded up to the next multiple of 16, so 16 input bytes produce 32.
                    cryptoStream.FlushFinalBlock();
                }
                finally
                {
                    encryptor?.Dispose();
                }
            }
            finally
            {
                aes?.Dispose();
            }
        }

        /// <summary>
        /// Encrypt the given stream using AES (Rijndael) and stores the output in the <paramref name="dataOutputStream"/> .
        /// </summary>
        /// <param name="dataInputStream">The plaintext stream to encrypt.</param>
        /// <param name="dataOutputStream">A stream to write the encrypted data to.</param>
        /// <param name="key">The encryption key (<b>SECRET</b>).</param>
        /// <param name="initializationVector">The initialisation vector (<b>SECRET</b>).</param>
        public void EncryptStream(Stream dataInputStream, Stream dataOutputStream, byte[] key,
            byte[] initializationVector)
        {
            var aes = new AesCryptoServiceProvider();
            try
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = initializationVector;
                // Rewinds the input, so non-seekable streams are not supported and any data before
                // the current position is encrypted too.
                dataInputStream.Seek(0, SeekOrigin.Begin);

                var encryptor = aes.CreateEncryptor();
                try
                {
                    var cryptoStream = new CryptoStream(dataOutputStream, encryptor, CryptoStreamMode.Write);
                    var bytesRead = 0;
                    var chunkSize = bufferSize is null
                        ? aes.BlockSize / 8
                        : bufferSize.Value;
                    var buffer = new byte[chunkSize];
                    while ((bytesRead = dataInputStream.Read(buffer, 0, chunkSize)) > 0)
                    {
                        cryptoStream.Write(buffer, 0, bytesRead);
                    }

                    cryptoStream.FlushFinalBlock();
                }
                finally
                {
                    encryptor?.Dispose();
                }
            }
            finally
            {
                aes?.Dispose();
            }
        }

        /// <summary>
        /// Encrypt the given bytes using AES (Rijndael).
        /// </summary>
        /// <param name="plainText">The bytes to encrypt.</param>
        /// <param name="key">The encryption key (<b>SECRET</b>).</param>
        /// <param name="initializationVector">The initialisation vector (<b>SECRET</b>).</param>
        /// <returns>The encrypted bytes.</returns>
        public byte[] EncryptBytes(byte[] plainText, byte[] key, byte[] initializationVector)
        {
            var aes = new AesCryptoServiceProvider();
            try
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = initializationVector;

                var memoryStream = new MemoryStream();
                try
                {
                    // The encryptor here is released only by the garbage collector.
                    var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                    cryptoStream.Write(plainText, 0, plainText.Length);
                    // PKCS7 always adds padding, so an empty input still yields one 16-byte block.
                    cryptoStream.FlushFinalBlock();
                    return memoryStream.ToArray();
                }
                finally
                {
                    memoryStream?.Dispose();
                }
            }
            finally
            {
                aes?.Dispose();
            }
        }

        /// <summary>
        /// Decrypt the given stream using AES (Rijndael), reading the initialisation vector from its header,
        /// and copies the output to <paramref name="dataOutputStream"/>.
        /// </summary>
        /// <param name="encryptedInputStream">The encrypted stream, starting with the initialisation vector length and value.</param>
        /// <param name="dataOutputStream">A stream to write the decrypted data to.</param>
        /// <param name="key">The encryption key (<b>SECRET</b>).</param>
        public void DecryptStreamWithIvHeader(Stream encryptedInputStream, Stream dataOutputStream, byte[] key)
        {
            var aes = new AesCryptoServiceProvider();
            try
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                var ivLengthBytes = new byte[4];
                // Reading starts from position 0, so the header must be at the very start of the
                // stream.
                encryptedInputStream.Seek(0, SeekOrigin.Begin);
                encryptedInputStream.Read(ivLengthBytes, 0, 4);
                // Must be decoded in the byte order used by EncryptStreamWithIvHeader. A negative
                // length makes the array allocation throw, and a length other than 16 makes the IV
                // assignment throw.
                var ivLength = BitConverter.ToInt32(ivLengthBytes, 0);
                var initializationVector = new byte[ivLength];
                // The returned byte count is not checked; a truncated header leaves the vector
                // partly zero and the first block decrypts wrongly.
                encryptedInputStream.Read(initializationVector, 0, ivLength);
                aes.IV = initializationVector;

                var decryptor = aes.CreateDecryptor();
                try
                {
                    // The decryption chunk is always one block and ignores bufferSize;
                    // CryptoStream handles reads that fall short of a full block.
                    var chunkSize = aes.BlockSize / 8;
                    var buffer = new byte[chunkSize];
                    var cryptoStream = new CryptoStream(dataOutputStream, decryptor, CryptoStreamMode.Write);
                    var bytesRead = 0;
                    while ((bytesRead = encryptedInputStream.Read(buffer, 0, chunkSize)) > 0)
                    {
                        cryptoStream.Write(buffer, 0, bytesRead);
                    }

                    // Removes the padding here; a wrong key, a wrong vector or a truncated input
                    // usually throws a CryptographicException at this point.
                    cryptoStream.FlushFinalBlock();
                }
                finally
                {
                    decryptor?.Dispose();
                }
            }
            finally
            {
                aes?.Dispose();
            }
        }

        /// <summary>
        /// Decrypt the given stream using AES (Rijndael) and copies the output to <paramref name="dataOutputStream"/>.
        /// </summary>
        /// <param name="encryptedInputStream">The encrypted stream.</param>
        /// <param name="dataOutputStream">A stream to write the decrypted data to.</param>
        /// <param name="key">The encryption key (<b>SECRET</b>).</param>
        /// <param name="initializationVector">The initialisation vector (<b>SECRET</b>).</param>
        public void DecryptStream(Stream encryptedInputStream, Stream dataOutputStream, byte[] key,
            byte[] initializationVector)
        {
            var aes = new AesCryptoServiceProvider();
            try
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = initializationVector;
                // The whole stream is taken as ciphertext, so it must not carry the header written
                // by EncryptStreamWithIvHeader.
                encryptedInputStream.Seek(0, SeekOrigin.Begin);

                var decryptor = aes.CreateDecryptor();
                try
                {
                    var chunkSize = aes.BlockSize / 8;
                    var buffer = new byte[chunkSize];
                    var cryptoStream = new CryptoStream(dataOutputStream, decryptor, CryptoStreamMode.Write);
                    var bytesRead = 0;
                    while ((bytesRead = encryptedInputStream.Read(buffer, 0, chunkSize)) > 0)
                    {
                        cryptoStream.Write(buffer, 0, bytesRead);
                    }

                    cryptoStream.FlushFinalBlock();
                }
                finally
                {
                    decryptor?.Dispose();
                }
            }
            finally
            {
                aes?.Dispose();
            }
        }

        /// <summary>
        /// Decrypt the given bytes using AES (Rijndael).
        /// </summary>
        /// <param name="cipherText">The bytes to decrypt.</param>
        /// <param name="key">The encryption key (<b>SECRET</b>).</param>
        /// <param name="initializationVector">The initialisation vector (<b>SECRET</b>).</param>
        /// <returns>The decrypted bytes.</returns>
        public byte[] DecryptBytes(byte[] cipherText, byte[] key, byte[] initializationVector)
        {
            var aes = new AesCryptoServiceProvider();
            try
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = initializationVector;

                var memoryStream = new MemoryStream();
                try
                {
                    var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write);
                    cryptoStream.Write(cipherText, 0, cipherText.Length);
                    // Throws when the padding is invalid, for example when the input length is not
                    // a multiple of 16 or the key is wrong.
                    cryptoStream.FlushFinalBlock();
                    return memoryStream.ToArray();
                }
                finally
                {
                    memoryStream?.Dispose();
                }
            }
            finally
            {
                aes?.Dispose();
            }
        }
    }
}
