namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Postal and residential contact ids.
    /// </summary>
    internal sealed class ContactIdPair
    {
        /// <summary>
        /// Gets or sets the postal contact id.
        /// </summary>
        [JsonProperty("postalContactId")]
        public long PostalContactId { get; set; }

        /// <summary>
        /// Gets or sets the residential contact id.
        /// </summary>
        [JsonProperty("residentialContactId")]
        public long ResidentialContactId { get; set; }
    }
}
