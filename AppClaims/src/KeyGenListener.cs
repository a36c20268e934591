using Java.Security;
using Java.Util;

namespace App.Claims
{
    /// <summary>
    /// Something that can generate salt bytes from a cryptographically strong
    /// source (<c>SecureRandom</c>).
    /// </summary>
    /// <seealso cref="http://android-developers.blogspot.co.uk/2013/08/some-securerandom-thoughts.html"/>
    internal sealed class KeyGenListener : ISaltGenerator
    {
        private readonly SecureRandom random;

        /// <summary>
        /// Constructor.
        /// </summary>
        public KeyGenListener()
        {
            // One SecureRandom per instance, reused for every call.
            random = new SecureRandom();
        }

        /// <summary>
        /// Create up to the number of bytes by generating a new code value.
        /// </summary>
        public byte[] CreateSaltBytes(int number)
        {
            // Each call returns fresh bytes, so repeated calls differ. Zero gives an empty array,
            // and a negative number throws OverflowException.
            var bytes = new byte[number];
            random.NextBytes(bytes);
            return bytes;
        }
    }
}
