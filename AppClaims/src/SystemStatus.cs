namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Payment system status result.
    /// </summary>
    public sealed class SystemStatus
    {
        /// <summary>
        /// Gets or sets wether the payment system status is available.
        /// </summary>
        [JsonProperty("systemAvailable")]
        public bool SystemAvailable { get; set; }
    }
}
