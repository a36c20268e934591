namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Used to convert Json key value pair collection to C# key value pair.
    /// </summary>
    public sealed class PinningConfiguration
    {
        /// <summary>
        /// Gets or sets the pinning keys.
        /// </summary>
        /// <value>Public key pinning collection
        /// of key value pair collection.</value>
        [JsonProperty("pinningKeys")]
        public PinningKeyEntry[] PinningKeys { get; set; }
    }
}
