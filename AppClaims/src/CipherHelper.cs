using System;
using System.Text;
using Java.Nio;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;
using Convert = System.Convert;

namespace App.Claims
{
    /// <summary>
    /// Utility class to simplify symmetric encryption and decryption of strings using a
    /// supplied ISecretKey and transformation.
    /// </summary>
    internal sealed class CipherHelper
    {
        private const byte GuidPrefix = 121;

        private const byte MetadataVersion = 1;

        /// <summary>
        /// Encrypts a string using the specified secret key and returns it Base64 encoded.
        /// </summary>
        public static string EncryptToBase64(
            ISecretKey secretKey,
            string text,
            Encoding charset,
            string transformation)
        {
            // A null text returns null without touching the cipher; an empty string is still
            // encrypted and yields a header plus padding.
            if (text == null)
            {
                return null;
            }

            // DecryptFromBase64 must be given the same charset, or the decoded text will differ
            // from the input.
            byte[] bytes = charset.GetBytes(text);
            return Convert.ToBase64String(Encrypt(secretKey, bytes, transformation));
        }

        /// <summary>
        /// Decrypts a Base64 encoded string using the specified secret key.
        /// </summary>
        public static string DecryptFromBase64(
            ISecretKey secretKey,
            string encrypted,
            Encoding charset,
            string transformation)
        {
            if (encrypted == null)
            {
                return null;
            }

            // Only FormatException and Java IllegalArgumentException raised in this block become
            // CryptoException; other failures, such as a wrong key or a bad header, propagate
            // unchanged.
            try
            {
                byte[] bytes = Convert.FromBase64String(encrypted);
                byte[] decrypted = Decrypt(secretKey, bytes, transformation);
                return (decrypted != null) ? charset.GetString(decrypted) : null;
            }
            catch (Exception ex) when (ex is FormatException || ex is Java.Lang.IllegalArgumentException)
            {
                // Couldn't decode the Base64.
                throw new CryptoException("Encrypted data is not valid Base64.", ex);
            }
        }

        /// <summary>
        /// Prefix the IV data with a header byte, a version byte and the size of the IV.
        /// </summary>
        private static byte[] PrefixIvSize(byte[] iv)
        {
            // Six header bytes: one prefix byte, one version byte and a 4-byte int for the IV
            // length. A 16-byte IV gives a 22-byte array.
            ByteBuffer buffer = ByteBuffer.Allocate(iv.Length + 6);
            buffer.Put(new byte[] { GuidPrefix });
            buffer.Put(new byte[] { MetadataVersion });
            buffer.PutInt(iv.Length);
            buffer.Put(iv);
            // After the puts the position is at the end, so rewind it to copy out the header as
            // well.
            buffer.Position(0);
            byte[] prefixed = new byte[buffer.Remaining()];
            buffer.Get(prefixed);
            return prefixed;
        }

        /// <summary>
        /// Unpack a byte array that has been prefixed with IV information metadata into
        /// raw IV data, and encrypted data.
        /// </summary>
        private static Tuple<byte[], byte[]> UnpackIvSize(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }

            ByteBuffer buffer = ByteBuffer.Wrap(bytes);
            // Six bytes hold only the header, so at least one byte must follow it.
            if (bytes.Length <= (6))
            {
                throw new GeneralSecurityException("Encrypted data is too short.");
            }

            // Validate that our bytes are correct.
            if (buffer.Get() != GuidPrefix)
            {
                throw new GeneralSecurityException("Encrypted data has an invalid header.");
            }
            
            if (buffer.Get() != MetadataVersion)
            {
                throw new GeneralSecurityException("Encrypted data has an unsupported version.");
            }

            // Reads the length with the byte order PutInt used. Zero means no IV was stored, and
            // the key alone is used.
            int ivSize = buffer.Int;
            byte[] iv = null;

            if (ivSize > 0)
            {
                // only grab IV if there is one
                iv = new byte[ivSize];
                buffer.Get(iv, 0, ivSize);
            }

            // Everything after the header and IV is ciphertext. For example, 38 bytes with a
            // 16-byte IV leave 16.
            int cryptoSize = bytes.Length - (6 + ivSize);
            byte[] encrypted = new byte[cryptoSize];
            buffer.Get(encrypted, 0, cryptoSize);
            return new Tuple<byte[], byte[]>(iv, encrypted);
        }

        /// <summary>
        /// For the specified transformation, encrypt raw bytes with the supplied
        /// secret key, prefixing the IV data.
        /// </summary>
        /// <returns>Encrypted bytes</returns>
        private static byte[] Encrypt(ISecretKey secretKey, byte[] raw, string transformation)
        {
            using (Cipher cipher = Cipher.GetInstance(transformation))
            {
                cipher.Init(CipherMode.EncryptMode, secretKey);
                byte[] encrypted = cipher.DoFinal(raw);
                // The provider picks the IV during Init, so it is read back from the cipher and
                // stored in front of the ciphertext for Decrypt.
                byte[] prefixed = PrefixIvSize(cipher.GetIV());

                return Concat(prefixed, encrypted);
            }
        }

        /// <summary>
        /// Decrypt bytes that have been encrypted with the specified transformation. If
        /// the metadata in the bytes present a scenario where the IV data is not present,
        /// then we do not apply an IV/IV Spec.
        /// </summary>
        private static byte[] Decrypt(ISecretKey secretKey, byte[] bytes, string transformation)
        {
            using (Cipher cipher = Cipher.GetInstance(transformation))
            {
                // A null input gives a null result rather than an exception.
                Tuple<byte[], byte[]> unpacked = UnpackIvSize(bytes);
                if (unpacked != null)
                {
                    if (unpacked.Item1 == null)
                    {
                        cipher.Init(CipherMode.DecryptMode, secretKey);
                    }
                    else
                    {
                        cipher.Init(
                            CipherMode.DecryptMode,
                            secretKey,
                            new IvParameterSpec(unpacked.Item1));
                    }
                    
                    return cipher.DoFinal(unpacked.Item2);
                }

                return null;
            }
        }

        /// <summary>
        /// Joins two byte arrays into a new array.
        /// </summary>
        public static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }
    }
}
