/*
 * Pairs a membership id with an arrears date kept as a raw string, so deserialization does no date
 * parsing.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ArrearsStatus
    {
        [JsonProperty(PropertyName = "membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty(PropertyName = "arrearsUptoDate")]
        public string ArrearsUptoDate { get; set; }
    }
}
