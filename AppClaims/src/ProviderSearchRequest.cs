namespace App.Claims {
    using Newtonsoft.Json;

    /// <summary>
    /// Body of a location search. SearchPoint is the centre of the search and Radius is the
    /// distance around it, in the units the service uses. MaxResults caps how many results come
    /// back; the examples range from 10 to 10000.
    /// </summary>
    internal sealed class ProviderSearchRequest {

        /// <summary>
        /// Gets or sets the type.
        /// Examples: HealthPro, Facility, Provider
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the sub type.
        /// Examples: DIE028, AME038, ICU057, HPR086, PHY128, ...
        /// </summary>
        [JsonProperty("subType")]
        public string SubType { get; set; }

        /// <summary>
        /// Gets or sets the search point.
        /// </summary>
        [JsonProperty("searchPoint")]
        public GeoPoint SearchPoint { get; set; }

        /// <summary>
        /// Gets or sets the radius.
        /// Examples: 50, 5, 10, 30
        /// </summary>
        [JsonProperty("radius")]
        public double Radius { get; set; }

        /// <summary>
        /// Gets or sets the max results.
        /// Examples: 10000, 10
        /// </summary>
        [JsonProperty("maxResults")]
        public int MaxResults { get; set; }
    }
}
