/*
 * Provider record read through Newtonsoft.Json, holding identity, three address lines, location,
 * flags and related arrays.
 */
using Newtonsoft.Json;

namespace App.Claims;

public class ProviderDetails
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
    /// Nullable, so a missing value stays null, distinct from an explicit false.
    /// </summary>
    [JsonProperty("isMemberFirst")]
    public bool? IsMemberFirst { get; set; }

    [JsonProperty("modalityIds")]
    public long[] ModalityIds { get; set; }

    [JsonProperty("initials")]
    public string Initials { get; set; }

    /// <summary>
    /// Array of SuspensionHistoryEntry items; it stays null when the key is absent, not an empty
    /// array.
    /// </summary>
    [JsonProperty("suspendedCeasedHistory")]
    public SuspensionHistoryEntry[] SuspendedCeasedHistory { get; set; }
}
