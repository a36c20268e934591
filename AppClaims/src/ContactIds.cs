namespace App.Claims
{
    using global::Newtonsoft.Json;

    /// <summary>
    /// Model for the postal and residential contact ids.
    /// </summary>
    internal sealed class ContactIds
    {
        /// <summary>
        /// Gets or sets the postal contact ID.
        /// </summary>
        [JsonProperty("postalContactId")]
        public long PostalContactId
        {
            // A non-nullable long, so a missing or null "postalContactId" in the response leaves
            // zero rather than signalling absence.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the residential contact ID.
        /// </summary>
        [JsonProperty("residentialContactId")]
        public long ResidentialContactId
        {
            // Same as the postal id: an absent residential id reads as zero, indistinguishable
            // from a real zero id.
            get;
            set;
        }
    }
}
