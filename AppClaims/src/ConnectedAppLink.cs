/*
 * Pairs a connected app name with a return URL, serialized under these JSON keys.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Connected app consent request.
    /// </summary>
    internal sealed class ConnectedAppLink
    {
        /// <summary>
        /// Typed as the EPharmaStatus enum, not a string.
        /// </summary>
        [JsonProperty(PropertyName = "connectedAppName")]
        public EPharmaStatus ConnectedAppName { get; set; }

        [JsonProperty(PropertyName = "returnUrl")]
        public string ReturnUrl { get; set; }
    }
}
