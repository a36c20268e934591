/*
 * An exception for cryptographic failures, built only from a message and the exception that caused
 * it.
 */
using System;

namespace App.Claims
{
    public sealed class CryptoException : Exception
    {
        public CryptoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
