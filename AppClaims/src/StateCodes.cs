using Android.Util;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace App.Claims
{
    /// <summary>
    /// Entry points that derive 256 bit keys from text with PBKDF2, asking the salt generator for
    /// 512 salt bytes.
    /// </summary>
    sealed class StateCodes
    {

        /// <summary>
        /// Derives a 256 bit key from the text using PBKDF2 and the default salt generator
        /// </summary>
        /// <param name="plainText">The text key to be hashed</param>
        /// <param name="iterations">The number of PBKDF2 iterations</param>
        /// <returns></returns>
        public static ISecretKey DeriveKey(string plainText, int iterations)
        {
            // The salt is not returned, so the same text yields the same key again only if the
            // generator repeats its bytes.
            return DeriveKeyWith(plainText, iterations, new KeyGenListener());
        }

        /// <summary>
        /// Derives a 256 bit key from the text using PBKDF2 and the given salt generator
        /// </summary>
        /// <param name="plainText">The text to be hashed</param>
        /// <param name="iterations">The number of PBKDF2 iterations</param>
        /// <param name="saltGenerator">Creates the salt bytes</param>
        /// <returns></returns>
        public static ISecretKey DeriveKeyWith(string plainText, int iterations, ISaltGenerator saltGenerator)
        {
            // Key length is given in bits. The result may be null when derivation fails.
            var generator = new Pbkdf2KeyDeriver(iterations, 256, saltGenerator, 512);
            return generator.Generate(plainText);
        }
    }
}
