using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Claim submit response.
    /// </summary>
    public sealed class ClaimEnvelope : IRequestTracked
    {
        /// <summary>
        /// Gets or sets claim response.
        /// </summary>
        [JsonProperty(PropertyName = "response")]
        public ClaimResponse2 RawClaimResponseStatus { get; set; }

        /// <summary>
        /// Gets or sets claim header.
        /// </summary>
        [JsonProperty(PropertyName = "header")]
        public ClaimHeader RawClaimResponseBody { get; set; }

        /// <summary>
        /// Gets or sets request ID.
        /// </summary>
        [JsonIgnore]
        public Guid RequestId { get; set; }
    }
}
