/*
 * Consent flag for one named application, one entry of ConsentResponse.ConsentApplications.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Consent application.
    /// </summary>
    internal sealed class ConsentApplication
    {
        [JsonProperty(PropertyName = "application")]
        public string Application { get; set; }

        /// <summary>
        /// Not nullable, so a missing JSON value reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "consentValue")]
        public bool ConsentValue { get; set; }
    }
}
