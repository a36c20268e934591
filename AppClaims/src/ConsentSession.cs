/*
 * Holds a consent URL and the session id that goes with it, mapped from JSON.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Consent session.
    /// </summary>
    internal sealed class ConsentSession
    {
        [JsonProperty(PropertyName = "consentUrl")]
        public string ConsentUrl { get; set; }

        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; }
    }
}
