namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Postal and residential confirmations.
    /// </summary>
    public sealed class ConfirmationSet
    {
        /// <summary>
        /// Gets or sets the postal response.
        /// </summary>
        [JsonProperty("postal")]
        public OfflineConfirmationDetails Postal { get; set; }

        /// <summary>
        /// Gets or sets the residential response.
        /// </summary>
        [JsonProperty("residential")]
        public OfflineConfirmationDetails Residential { get; set; }
    }
}
