/*
 * Groups topic settings into essential and marketing lists plus a service-settings object; the
 * lists stay null when their JSON keys are absent.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class CommunicationPreferences
{
    [JsonProperty("essentialInformation")]
    public List<CommunicationPreference> EssentialInformation { get; set; }

    [JsonProperty("marketingTopics")]
    public List<CommunicationPreference> MarketingTopics { get; set; }

    [JsonProperty("serviceCommunications")]
    public ServiceCommunicationPreferences ServiceCommunications { get; set; }
}
