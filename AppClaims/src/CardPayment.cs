namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Parameters for making a payment.
    /// </summary>
    internal sealed class CardPayment
    {
        /// <summary>
        /// Gets or sets Contributor Id.
        /// </summary>
        [JsonProperty(PropertyName = "contributorId")]
        public long ContributorId { get; set; }

        /// <summary>
        /// Gets or sets Membership Id.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long MembershipId { get; set; }

        /// <summary>
        /// Gets or sets Amount.
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Gets or sets Masked Card Number.
        /// </summary>
        [JsonProperty(PropertyName = "maskedCardNumber")]
        public string MaskedCardNumber { get; set; }

        /// <summary>
        /// Gets or sets Card Holder Name.
        /// </summary>
        [JsonProperty(PropertyName = "cardHolderName")]
        public string CardHolderName { get; set; }

        /// <summary>
        /// Gets or sets Token.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets Expiry Month.
        /// </summary>
        [JsonProperty(PropertyName = "expiryMonth")]
        public int ExpiryMonth { get; set; }

        /// <summary>
        /// Gets or sets Expiry Year.
        /// </summary>
        [JsonProperty(PropertyName = "expiryYear")]
        public int ExpiryYear { get; set; }
    }
}
