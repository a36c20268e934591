/*
 * Derives a secret key from text using PBKDF2 with HMAC-SHA1. Each call asks the salt generator
 * for fresh salt and never returns that salt, so the same text gives the same key only if the
 * generator repeats its bytes. An invalid key spec or a missing algorithm is logged and turned
 * into a null result.
 */
using Android.Util;
using Java.Security;
using Java.Security.Spec;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace App.Claims
{
    sealed class Pbkdf2KeyDeriver
    {
        const string Tag = "Bravavel.Mobile.Droid.Vault.Keys.Generator.PbkdfKeyGenerator";
        const string Algo = "PBKDF2WithHmacSHA1";

        readonly int iterations;
        readonly int length;
        readonly ISaltGenerator saltFactory;
        readonly int saltLength;

        /// <summary>
        /// length is the PBKDF2 key length in bits, as PBEKeySpec expects; saltLength is passed
        /// unchanged to the salt generator.
        /// </summary>
        public Pbkdf2KeyDeriver(int iterations, int length, ISaltGenerator saltFactory, int saltLength)
        {
            this.length = length;
            this.iterations = iterations;
            this.saltFactory = saltFactory;
            this.saltLength = saltLength;
        }

        public ISecretKey Generate(string text) => GenerateKeyInternal(text);

        private ISecretKey GenerateKeyInternal(string text)
        {
            // A new salt is made on every call, so two calls with the same text can give different
            // keys.
            var salt = saltFactory.CreateSaltBytes(saltLength);
            var key = new PBEKeySpec(text.ToCharArray(), salt, iterations, length);

            try
            {
                var data = SecretKeyFactory.GetInstance(Algo).GenerateSecret(key);
                return data;
            }
            catch (InvalidKeySpecException invalidKeySpecException)
            {
                Log.Error(Tag, LogMessages.UanbleToGenerateSecret, invalidKeySpecException);
            }
            catch (NoSuchAlgorithmException noSuchAlgorithmException)
            {
                Log.Error(Tag, LogMessages.UanbleToGenerateSecret, noSuchAlgorithmException);
            }

            // Only the two caught exception types reach this point; callers must handle a null
            // key, and other exceptions propagate.
            return null;
        }
    }
}
