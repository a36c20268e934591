/*
 * Makes a key of the requested algorithm from bytes produced by the salt generator, sizing the
 * byte count from keySize.
 */
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace App.Claims
{
    sealed class RandomSecretKeyGenerator
    {
        readonly int keySize;
        readonly ISaltGenerator saltGenerator;

        public RandomSecretKeyGenerator(ISaltGenerator saltGenerator, int keySize)
        {
            this.saltGenerator = saltGenerator;
            this.keySize = keySize;
        }

        /// <summary>
        /// keySize is divided by 8 to get a byte count; for example, 256 gives 32 bytes, and
        /// integer division makes 100 give 12.
        /// </summary>
        public ISecretKey Generate(string algorithm) => new SecretKeySpec(saltGenerator.CreateSaltBytes(keySize / 8), algorithm);
    }
}
