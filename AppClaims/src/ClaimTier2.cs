namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Tier-two benefit grouping, holding its tier-one benefits plus its own limits and usage.
    /// </summary>
    public sealed class ClaimTier2
    {
        /// <summary>
        /// Gets or sets the tier1 object.
        /// </summary>
        [JsonProperty("tier1s")]
        public ClaimTier1[] Tier1s { get; set; }

        /// <summary>
        /// Gets or sets the service code.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name of the Service.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the limit.
        /// </summary>
        [JsonProperty("limits")]
        public ClaimLimit2[] Limits { get; set; }

        /// <summary>
        /// Gets or sets the service usage details.
        /// </summary>
        [JsonProperty("usage")]
        public ClaimUsage Usage { get; set; }
    }
}
