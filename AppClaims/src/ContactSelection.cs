namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Standard and alternate contact selection.
    /// </summary>
    public sealed class ContactSelection
    {
        /// <summary>
        /// Gets or sets the standard request.
        /// </summary>
        [JsonProperty("standard")]
        public StandardAddressSet Standard { get; set; }

        /// <summary>
        /// Gets or sets the alternate request.
        /// </summary>
        [JsonProperty("alternate")]
        public PostalAddress2 Alternate { get; set; }
    }
}
