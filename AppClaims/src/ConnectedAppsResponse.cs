using Newtonsoft.Json;
using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// Connected app names response.
    /// </summary>
    internal sealed class ConnectedAppsResponse
    {
        /// <summary>
        /// Gets or sets the list of connected app names.
        /// </summary>
        [JsonProperty(PropertyName = "connectedAppName")]
        public List<EPharmaStatus> ConnectedAppNames { get; set; }
    }
}
