/*
 * Exception with a single constructor that passes its message to Exception.
 */
using System;

namespace Bravavel.Core.Exceptions
{
    public class BravavelException : Exception
    {
        public BravavelException(string message)
            : base(message)
        {
        }
    }
}
