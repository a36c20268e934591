namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Used to deserialize member feature flags.
    /// </summary>
    public sealed class CodeSet
    {
        /// <summary>
        /// Gets or sets the codes.
        /// </summary>
        [JsonProperty("codes")]
        public string[] Codes { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
