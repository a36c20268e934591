using System;
using Android.Content;
using Android.Util;
using Convert = System.Convert;

namespace App.Claims
{
    /// <summary>
    /// Provides salt copied from a fixed array of bytes supplied at construction.
    /// </summary>
    internal sealed class FixedSaltSource : ISaltGenerator
    {
        private readonly byte[] bytes;

        /// <summary>
        /// Keeps the supplied bytes as the source of salt.
        /// </summary>
        public FixedSaltSource(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Create up to the number of bytes by extracting some range from existing bytes.
        /// </summary>
        public byte[] CreateSaltBytes(int number)
        {
            // A request larger than the supplied bytes throws. Smaller requests get the leading
            // bytes, so every call returns the same salt.
            if (number > bytes.Length)
            {
                throw new Java.Lang.IndexOutOfBoundsException(
                    "Requested salt size exceeds the available salt.");
            }
            // CopyOf returns a new array, so callers cannot alter the stored bytes.
            return Java.Util.Arrays.CopyOf(bytes, number);
        }
    }
}
