namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Membership data.
    /// </summary>
    public sealed class MembershipToken
    {
        /// <summary>
        /// Gets or sets the membership suffix.
        /// </summary>
        /// <value>The membership suffix.</value>
        [JsonProperty(PropertyName = "membershipSuffix")]
        public string MembershipSuffix { get; set; }

        /// <summary>
        /// Gets or sets the reference token.
        /// </summary>
        /// <value>The reference token.</value>
        [JsonProperty(PropertyName = "referenceToken")]
        public string ReferenceToken { get; set; }

        /// <summary>
        /// Gets or sets the signature.
        /// </summary>
        /// <value>The signature.</value>
        [JsonProperty(PropertyName = "signature")]
        public string Signature { get; set; }
    }
}
