using System;
using System.IO;
using System.Security.Cryptography;

namespace App.Claims
{
    /// <summary>
    /// Helper for AES-CBC with PKCS7 padding. Output from EncryptStreamWithLength is read back by
    /// DecryptFile(Stream, Stream, byte[]). Output from WriteToStream is read back by
    /// DecryptStream, where the caller supplies the same IV.
    /// </summary>
    internal sealed class CryptoHelper
    {
        private readonly int? blockSizeInBytes;

        public CryptoHelper()
        {
            // Without a value here, the helper uses the cipher's own block size.
        }

        public CryptoHelper(int blockSize)
        {
            // This only sets how many bytes are read from the source per write, so it must be
            // positive. The ciphertext is the same whatever the value. With zero, the first read
            // returns 0 and only the padding block is written.
            this.blockSizeInBytes = blockSize;
        }

        /// <summary>
        /// Generates an initial key.
        /// </summary>
        /// <returns>The key bytes.</returns>
        public byte[] GenerateKey() => this.GenerateRandomBytes(32);

        /// <summary>
        /// Generates an initial IV.
        /// </summary>
        /// <returns>The IV bytes.</returns>
        public byte[] GenerateIV() => this.GenerateRandomBytes(16);

        /// <summary>
        /// Keys and IVs come from the cryptographic random generator. Each call returns a new
        /// array.
        /// </summary>
        private byte[] GenerateRandomBytes(int length)
        {
            byte[] result;

            using (var provider = new RNGCryptoServiceProvider())
            {
                var bytes = new byte[length];
                provider.GetBytes(bytes);

                result = bytes;
            }

            return result;
        }

        /// <summary>
        /// Encrypt a file to a destination file.
        /// </summary>
        /// <param name="sourceFileStream">The stream of bytes to be encrypted.</param>
        /// <param name="destinationFileStream">The stream of bytes to which OutputFile should be encrypted.</param>
        /// <param name="key">key.</param>
        /// <param name="iv">iv.</param>
        public void EncryptStreamWithLength(Stream sourceFileStream, Stream destinationFileStream, byte[] key, byte[] iv)
        {
            using (var rijndael = new AesCryptoServiceProvider())
            {
                // Set parameters for the encryption.
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;

                // The header length is taken from the IV itself, so the header always matches what
                // was written. The AES IV setter accepts only 16 bytes.
                int blockSize = iv.Length;

                // Store the size of the block in the first four bytes.
                byte[] blockSizeInByteArray = BitConverter.GetBytes(blockSize);

                // Header layout is 4 length bytes followed by the IV bytes. The length uses
                // BitConverter's machine byte order, and DecryptFile reads it back the same way. A
                // 16-byte IV gives a 20-byte header before the ciphertext.
                destinationFileStream.Write(blockSizeInByteArray, 0, 4);

                // Store the IV.
                sourceFileStream.Seek(0, SeekOrigin.Begin);
                // The IV is written in plain form ahead of the ciphertext so that decryption needs
                // only the key.
                destinationFileStream.Write(iv, 0, blockSize);

                rijndael.Key = key;
                rijndael.IV = iv;

                // Create a CryptoStream using the FileStream and the passed key and initialization vector (IV).
                using (var transform = rijndael.CreateEncryptor())
                {
                    var cryptoStream = new CryptoStream(destinationFileStream, transform, CryptoStreamMode.Write);

                    // if this is null we know that the user has not overriden the default block size to be used here.
                    int size = this.blockSizeInBytes == null 
                        ? rijndael.BlockSize / 8 
                        : this.blockSizeInBytes.Value;

                    // The default is 128 / 8 = 16 bytes per read.
                    var buffer = new byte[size];
                    int bytesRead;

                    do
                    {
                        // Read data from the sourceFileStream and write it to the cryptoStream.
                        bytesRead = sourceFileStream.Read(buffer, 0, size);

                        // A read of 0 marks the end of the source. Any positive count is passed on
                        // as is, even if it is shorter than the buffer.
                        if (bytesRead > 0)
                        {
                            cryptoStream.Write(buffer, 0, bytesRead);
                        }
                        else
                        {
                            // FlushFinalBlock adds the PKCS7 padding and writes the last block.
                            // Without it, the output is missing its final block. Empty input still
                            // yields one 16-byte padding block.
                            cryptoStream.FlushFinalBlock();
                            break;
                        }
                    }
                    while (true);
                    // The CryptoStream is not disposed, so the destination stream stays open and
                    // remains owned by the caller.
                    return;
                }
            }
        }

        /// <summary>
        /// Encrypt a file to a destination file.
        /// </summary>
        /// <param name="sourceFileStream">The stream of bytes to be encrypted.</param>
        /// <param name="destinationFileStream">The stream of bytes to which OutputFile should be encrypted.</param>
        /// <param name="key">The key number used to encrypt the file.</param>
        /// <param name="iv">This is the IV as generated by the IV method.</param>
        public void WriteToStream(Stream sourceFileStream, Stream destinationFileStream, byte[] key, byte[] iv)
        {
            // Same encryption as EncryptStreamWithLength but without a header. The caller must
            // keep the IV to decrypt with DecryptStream.
            using (var rijndael = new AesCryptoServiceProvider())
            {
                // Set parameters for the encryption.
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.IV = iv;
                rijndael.Key = key;

                // The source must be seekable. Encryption always starts from byte 0, whatever the
                // current position.
                sourceFileStream.Seek(0, SeekOrigin.Begin);

                // Create a CryptoStream using the FileStream and the passed key and initialization vector (IV).
                using (var transform = rijndael.CreateEncryptor())
                {
                    var destinationStream = new CryptoStream(destinationFileStream, transform, CryptoStreamMode.Write);

                    // if this is null we know that the user has not overriden the default block size to be used here.
                    int size = this.blockSizeInBytes == null
                        ? rijndael.BlockSize / 8
                        : this.blockSizeInBytes.Value;

                    var source = new byte[size];
                    int bytesRead;

                    do
                    {
                        // Read data from the sourceFileStream and write it to the cryptoStream.
                        bytesRead = sourceFileStream.Read(source, 0, size);

                        if (bytesRead > 0)
                        {
                            destinationStream.Write(source, 0, bytesRead);
                        }
                        else
                        {
                            destinationStream.FlushFinalBlock();
                            break;
                        }
                    }
                    while (true);
                    return;
                }
            }
        }

        /// <summary>
        /// Encrypts the file.
        /// </summary>
        /// <param name="data">The unencrypted data.</param>
        /// <param name="key">The key number used to encrypt the file.</param>
        /// <param name="iv">This is the IV as generated by the IV method.</param>
        /// <returns>Returns the encrypted data from the supplied unencrypted data.</returns>
        public byte[] EncryptBytes(byte[] data, byte[] key, byte[] iv)
        {
            using (var rijndael = new AesCryptoServiceProvider())
            {
                // Set parameters for the encryption.
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.IV = iv;
                rijndael.Key = key;

                using (var stream = new MemoryStream())
                {
                    // Output is the input rounded up to the next multiple of 16, always adding at
                    // least one byte. For example, 20 bytes becomes 32 and 16 bytes becomes 32.
                    var transform = new CryptoStream(stream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
                    transform.Write(data, 0, data.Length);
                    transform.FlushFinalBlock();

                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypt a file to a destination file.
        /// </summary>
        /// <param name="sourceStream">The file to be decrypted.</param>
        /// <param name="destinationStream">The file to which the output file should be decrypted.</param>
        /// <param name="key">The key used to encrypt the file, </param>
        public void DecryptFile(Stream sourceStream, Stream destinationStream, byte[] key)
        {
            byte[] blockSize = new byte[4];

            // The header is always read from position 0 of the source, so the source must be
            // seekable.
            sourceStream.Seek(0, SeekOrigin.Begin);

            sourceStream.Read(blockSize, 0, 4);
            // The header gives the IV length. Any value other than 16 makes the IV setter below
            // throw.
            int size = BitConverter.ToInt32(blockSize, 0);

            byte[] iv = new byte[size];
            // After this read the stream sits at the start of the ciphertext, which the loop below
            // consumes.
            sourceStream.Read(iv, 0, size);

            using (var rijndael = new AesCryptoServiceProvider())
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.IV = iv;
                rijndael.Key = key;

                using (var transform = rijndael.CreateDecryptor())
                {
                    // Ciphertext from this class is a multiple of 16 bytes, so reads are sized to
                    // one AES block.
                    int numBytesToRead = rijndael.BlockSize / 8;
                    int bytesRead = 0;

                    var buffer = new byte[numBytesToRead];

                    // stream to decrypt to.
                    var decryptStream = new CryptoStream(destinationStream, transform, CryptoStreamMode.Write);

                    do
                    {
                        bytesRead = sourceStream.Read(buffer, 0, numBytesToRead);

                        if (bytesRead > 0)
                        {
                            decryptStream.Write(buffer, 0, bytesRead);
                        }
                        else
                        {
                            // The padding is checked and removed here. A wrong key or IV, or
                            // truncated data, usually fails at this point rather than during the
                            // writes.
                            decryptStream.FlushFinalBlock();
                            return;
                        }
                    }
                    while (true);
                }
            }
        }

        /// <summary>
        /// Decrypts the file to a destination file.
        /// </summary>
        /// <param name="inputStream">The file to be decrypted.</param>
        /// <param name="outputStream">The file to which the output file should be decrypted.</param>
        /// <param name="key">The key number used to encrypt the file.</param>
        /// <param name="iv">This is the IV as generated by the IV method.</param>
        public void DecryptStream(Stream inputStream, Stream outputStream, byte[] key, byte[] iv)
        {
            // Set parameters for the encryption
            using (var rijndael = new AesCryptoServiceProvider())
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.IV = iv;
                rijndael.Key = key;
                // Decryption always starts from byte 0, so the input must hold only ciphertext
                // with no header.
                inputStream.Seek(0, SeekOrigin.Begin);

                using (var transform = rijndael.CreateDecryptor())
                {
                    int numBytesToRead = rijndael.BlockSize / 8;
                    int bytesRead = 0;

                    var buffer = new byte[numBytesToRead];

                    // stream to decrypt to.
                    var decryptStream = new CryptoStream(outputStream, transform, CryptoStreamMode.Write);

                    do
                    {
                        bytesRead = inputStream.Read(buffer, 0, numBytesToRead);

                        if (bytesRead > 0)
                        {
                            decryptStream.Write(buffer, 0, bytesRead);
                        }
                        else
                        {
                            decryptStream.FlushFinalBlock();
                            return;
                        }
                    }
                    while (true);
                }
            }
        }

        /// <summary>
        /// Decrypts the file.
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <param name="key">The key number used to encrypt the file.</param>
        /// <param name="iv">This is the IV as generated by the IV method.</param>
        /// <returns>Returns the decrypted data from the supplied encrypted data.</returns>
        public byte[] DecryptFile(byte[] encryptedData, byte[] key, byte[] iv)
        {
            using (var rijndael = new AesCryptoServiceProvider())
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.IV = iv;
                rijndael.Key = key;

                using (var stream = new MemoryStream())
                {
                    var transform = new CryptoStream(stream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);
                    transform.Write(encryptedData, 0, encryptedData.Length);
                    // FlushFinalBlock strips the PKCS7 padding, so the result is shorter than the
                    // input by 1 to 16 bytes.
                    transform.FlushFinalBlock();

                    return stream.ToArray();
                }
            }
        }
    }
}
