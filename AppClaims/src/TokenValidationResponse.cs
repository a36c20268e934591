/*
 * Envelope pairing a token status with an EmailValidation payload under the key response. If the
 * response key is absent from the JSON, the payload stays null, so check it before reading its
 * flags.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class TokenValidationResponse
    {
        private TokenStatus tokenStatus;
        private EmailValidation response;

        [JsonProperty(PropertyName = "tokenStatus")]
        public TokenStatus TokenStatus
        {
            get
            {
                return this.tokenStatus;
            }
            set
            {
                this.tokenStatus = value;
            }
        }

        [JsonProperty(PropertyName = "response")]
        public EmailValidation Response
        {
            get
            {
                return this.response;
            }
            set
            {
                this.response = value;
            }
        }
    }
}
