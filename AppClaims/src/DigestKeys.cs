/*
 * Turns content into key material by hashing it with a named MessageDigest algorithm and wrapping
 * the raw digest as a SecretKeySpec of the given key type. The key length equals the digest
 * length; for example, SHA-256 gives 32 bytes. ConcatBytes joins two arrays.
 */
using System;
using System.Text;
using Java.Security;
using Javax.Crypto.Spec;

namespace App.Claims
{
    sealed class DigestKeys
    {
        public static SecretKeySpec HashStringToKey(string content, string digestType, string legacyKeyType)
            => HashBytesToKey(Encoding.UTF8.GetBytes(content), digestType, legacyKeyType);

        public static SecretKeySpec HashBytesToKey(byte[] content, string digestType, string keyType)
        {
            var bytes = MessageDigest.GetInstance(digestType).Digest(content);
            var spec = new SecretKeySpec(bytes, keyType);
            return spec;
        }

        public static byte[] ConcatBytes(byte[] first, byte[] second)
        {
            // Places first at offset 0 and second right after it; for example, 3 bytes and 2 bytes
            // give a 5-byte buffer.
            byte[] buffer = new byte[first.Length + second.Length];
            first.CopyTo(buffer, 0);
            second.CopyTo(buffer, first.Length);
            return buffer;
        }
    }

}
