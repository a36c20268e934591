/*
 * Carries an OidcClient Result alongside a failure message, so code that catches token failures
 * can inspect the response; a shared constant supplies the message used when no identity token is
 * found.
 */
using System;
using System.Runtime.Serialization;
using IdentityModel.OidcClient;

namespace Bravavel.Mobile.MyBravavel.Core.Services.Authentication
{
    [Serializable]
    public class TokenException : ApplicationException
    {
        public const string IdTokenNotFoundExceptionMessage = "No id token was found.";

        private readonly Result response;

        public TokenException(Result response, string message)
            : base(message)
        {
            this.response = response;
        }

        /// <summary>
        /// Restores only the base exception data; the response field is not assigned here, so
        /// Response is null on a deserialized instance.
        /// </summary>
        protected TokenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Result Response => response;
    }
}
