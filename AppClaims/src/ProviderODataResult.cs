namespace App.Claims {
    using Newtonsoft.Json;

    /// <summary>
    /// OData page of ProviderDetails items. OdataCount is the total number of matches across all
    /// pages, not the number of items in Value.
    /// </summary>
    internal sealed class ProviderODataResult {

        /// <summary>
        /// Gets or sets the odata count.
        /// Examples: 3001
        /// </summary>
        [JsonProperty("@odata.count")]
        public long OdataCount { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty("value")]
        public ProviderSearchDetails[] Value { get; set; }
    }
}
