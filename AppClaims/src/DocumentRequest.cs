namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Document download.
    /// </summary>
    internal sealed class DocumentRequest
    {
        /// <summary>
        /// Gets or sets the membership number.
        /// </summary>
        [JsonProperty("membershipNumber")]
        public long MembershipNumber { get; set; }

        /// <summary>
        /// Gets or sets the person id.
        /// </summary>
        [JsonProperty("personId")]
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        [JsonProperty("docId")]
        public long DocumentId { get; set; }
    }
}
