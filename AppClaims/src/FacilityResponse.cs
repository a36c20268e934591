namespace App.Claims {
    using Newtonsoft.Json;

    /// <summary>
    /// Wrapper for facility search results. Results may be null if the key is missing.
    /// </summary>
    internal sealed class FacilityResponse {

        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        [JsonProperty("results")]
        public FacilityLocation[] Results { get; set; }
    }
}
