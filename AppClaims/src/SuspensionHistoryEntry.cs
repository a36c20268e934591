/*
 * A typed entry whose start and end dates are nullable, so they stay null when JSON omits them.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class SuspensionHistoryEntry
{
    [JsonProperty("startDate")]
    public DateTime? StartDate { get; set; }

    [JsonProperty("endDate")]
    public DateTime? EndDate { get; set; }

    [JsonProperty("suspendedCeasedType")]
    public string SuspendedCeasedType { get; set; }
}
