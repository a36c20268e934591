/*
 * Pairs a list of ServiceSetting items with a numeric member number, both mapped by JSON key.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class ServiceCommunicationPreferences
{
    [JsonProperty("serviceSettings")]
    public List<ServiceSetting> ServiceSettings { get; set; }

    [JsonProperty("memberNumber")]
    public long MemberNumber { get; set; }
}
