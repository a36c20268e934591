using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Body sent to exchange a secure card token for a stored card. MembershipId is required, so a
    /// default instance sends zero; PersonId serialises as null when unset.
    /// </summary>
    public sealed class SecureTokenRequest
    {
        private long membershipId;
        private long? personId;
        private string sttToken;
        private string cardHolderName;

        /// <summary>
        /// Gets or sets the membership id.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long MembershipId { get => membershipId; set => membershipId = value; }

        /// <summary>
        /// Gets or sets the person id.
        /// </summary>
        [JsonProperty(PropertyName = "personId")]
        public long? PersonId { get => personId; set => personId = value; }

        /// <summary>
        /// Gets or sets the Secure Token token.
        /// </summary>
        [JsonProperty(PropertyName = "stt_token")]
        public string SttToken { get => sttToken; set => sttToken = value; }

        /// <summary>
        /// Gets or sets the card holder name.
        /// </summary>
        [JsonProperty("cardHolderName")]
        public string CardHolderName { get => cardHolderName; set => cardHolderName = value; }
    }
}
