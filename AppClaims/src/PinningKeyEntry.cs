namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Used to deserialize a public key pinning entry.
    /// </summary>
    public sealed class PinningKeyEntry
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
