/*
 * Envelope read from JSON, holding a token status and a payload under the key response, which maps
 * to a MembershipInfo. The same shape recurs in the validation and verify responses, each with its
 * own payload type.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class TokenMembershipResponse
    {
        private TokenStatus tokenStatus;
        private MembershipInfo membership;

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
        public MembershipInfo Membership
        {
            get
            {
                return this.membership;
            }
            set
            {
                this.membership = value;
            }
        }
    }
}
