/*
 * Carries a provider's id, name, three address lines, postcode and state, plus modality ids and a
 * suspension or ceased history as SuspensionPeriod entries, all mapped to JSON by explicit names.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public class HealthProvider
    {
        [JsonProperty("providerId")]
        public string ProviderId { get; set; }

        [JsonProperty("providerName")]
        public string ProviderName { get; set; }

        [JsonProperty("address1")]
        public string Address1 { get; set; }

        [JsonProperty("address2")]
        public string Address2 { get; set; }

        [JsonProperty("address3")]
        public string Address3 { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Nullable, so an absent or null flag stays distinct from false.
        /// </summary>
        [JsonProperty("isMemberFirst")]
        public bool? IsMemberFirst { get; set; }

        /// <summary>
        /// Stays null, not empty, when the key is missing from the JSON.
        /// </summary>
        [JsonProperty("modalityIds")]
        public long[] ModalityIds { get; set; }

        [JsonProperty("initials")]
        public string Initials { get; set; }

        [JsonProperty("suspendedCeasedHistory")]
        public SuspensionPeriod[] SuspendedCeasedHistory { get; set; }
    }
}
