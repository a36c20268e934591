/*
 * Wraps the per-application consent flags as a JSON list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// Consent response.
    /// </summary>
    internal sealed class ConsentResponse
    {
        /// <summary>
        /// Stays null when the JSON omits this key.
        /// </summary>
        [JsonProperty(PropertyName = "consentApplications")]
        public List<ConsentApplication> ConsentApplications { get; set; }
    }
}
