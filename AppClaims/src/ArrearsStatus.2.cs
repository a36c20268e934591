/*
 * Pairs a membership id with an arrears date that is typed as a string, not a DateTime.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class ArrearsStatus
{
    [JsonProperty(PropertyName = "membershipId")]
    public long MembershipId { get; set; }

    [JsonProperty(PropertyName = "arrearsUptoDate")]
    public string ArrearsUptoDate { get; set; }
}
