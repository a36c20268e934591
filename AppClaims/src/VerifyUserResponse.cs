/*
 * Envelope pairing a token status with VerifiedUserDetails under the key response. The two are
 * read independently, so a body with no response key leaves Response null whatever the token
 * status is.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class VerifyUserResponse
    {
        private TokenStatus tokenStatus;
        private VerifiedUserDetails response;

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
        public VerifiedUserDetails Response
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
