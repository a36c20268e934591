namespace App.Claims {
    using Newtonsoft.Json;

    /// <summary>
    /// One node in a category tree. SubTypes holds child nodes of the same type, so the tree can
    /// nest to any depth. Code that walks it should expect SubTypes to be null or empty at leaf
    /// nodes, because nothing here sets a default.
    /// </summary>
    internal sealed class ProviderCategory2 {

        /// <summary>
        /// Gets or sets the code.
        /// Examples: 01-GP01
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// Examples: 01-Health Professionals
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// Examples: Health Professional
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the sub types.
        /// </summary>
        [JsonProperty("subTypes")]
        public ProviderCategory2[] SubTypes { get; set; }
    }
}
