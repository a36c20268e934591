using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Session connection object.
    /// </summary>
    public sealed class ConnectionSession
    {
        /// <summary>
        /// Gets or sets the connection token.
        /// </summary>
        [JsonProperty("connectionToken")]
        public string ConnectionToken { get; set; }

        /// <summary>
        /// Gets or sets the session ID.
        /// </summary>
        [JsonProperty("sessionId")]
        public long SessionId { get; set; }
    }
}
