// JSON shapes of the app's user models (ClientInfo, MembershipResponse, MembershipRecord), by their JSON names.
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class ClientInfo
    {
        [JsonProperty("memberNumber")]
        public long? MemberNumber { get; set; }

        [JsonProperty("suffix")]
        public int? Suffix { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }
    }

    public sealed class MembershipResponse
    {
        [JsonProperty("membershipSnapshot")]
        public MembershipInfo Membership { get; set; }

        // Active, UnderAge or NotInterestedParty.
        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public sealed class MembershipRecord
    {
        [JsonProperty("packageName")]
        public string ProductName { get; set; }

        [JsonProperty("memberNumber")]
        public long? MembershipNumber { get; set; }

        [JsonProperty("suffix")]
        public int? Suffix { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        // Active or Pending.
        [JsonProperty("personRelationshipStatus")]
        public string Status { get; set; }
    }
}
