namespace App.Claims {
    using Newtonsoft.Json;

    /// <summary>
    /// OData page of HospitalRecord items. OdataCount is the total number of matches on the server,
    /// which can be larger than Value.Length on a single page.
    /// </summary>
    internal sealed class CategoryODataResult {

        /// <summary>
        /// Gets or sets the odata count.
        /// Examples: 4785
        /// </summary>
        [JsonProperty("@odata.count")]
        public long OdataCount { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty("value")]
        public HospitalRecord[] Value { get; set; }
    }
}
