/*
 * Exception type derived from ApplicationException, serializable, with an empty constructor that
 * supplies a default message from string resources.
 */
using System;
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Handlers
{
    [Serializable]
    public class InvalidSessionException : ApplicationException
    {
        /// <summary>
        /// Takes its message from StringResourcesInterop.InvalidSessionText, so callers need not
        /// pass any text.
        /// </summary>
        public InvalidSessionException() : base(StringResourcesInterop.InvalidSessionText)
        {
        }

        public InvalidSessionException(string message) : base(message)
        {
        }

        protected InvalidSessionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
