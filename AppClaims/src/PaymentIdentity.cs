using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Identifies the member and person a payment belongs to.
    /// </summary>
    public sealed class PaymentIdentity
    {
        /// <summary>
        /// Gets or sets membership Id.
        /// </summary>
        /// <value>
        /// Member Id.
        /// </value>
        [JsonProperty(PropertyName = "membershipId")]
        public long MembershipId { get; set; }

        /// <summary>
        /// Gets or sets person Id.
        /// </summary>
        /// <value>
        /// Person Id.
        /// </value>
        [JsonProperty(PropertyName = "personId")]
        public long? PersonId { get; set; }

        /// <summary>
        /// Gets or sets stt Token.
        /// </summary>
        /// <value>
        /// Stt Token.
        /// </value>
        [JsonProperty(PropertyName = "stt_token")]
        public string SttToken { get; set; }

        /// <summary>
        /// Gets or sets the cardHolder name for premium top up transaction.
        /// </summary>
        [JsonProperty("cardHolderName")]
        public string CardHolderName { get; set; }
    }
}
