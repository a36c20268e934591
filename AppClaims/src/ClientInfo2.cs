using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Client info response body trimming.
    /// </summary>
    public sealed class ClientInfo2
    {
        /// <summary>
        /// Gets or sets client type.
        /// </summary>
        [JsonProperty("clientType")]
        public string ClientType { get; set; }

        /// <summary>
        /// Gets or sets Version number.
        /// </summary>
        [JsonProperty("versionNumber")]
        public string VersionNumber { get; set; }
    }
}
