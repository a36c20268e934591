/*
 * Exception type with no fields of its own, offering the usual empty, message and serialization
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Handlers
{
    [Serializable]
    public class HandledException : Exception
    {
        public HandledException()
        {
        }

        public HandledException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Serialization calls this to rebuild the base exception state from the stored data.
        /// </summary>
        protected HandledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
