/*
 * Holds the member number and suffix, both long, nested under SecurityDetails.SecureFields.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class MemberIdentity
    {
        [JsonProperty("memberNumber")]
        public long MemberNumber { get; set; }

        [JsonProperty("suffix")]
        public long Suffix { get; set; }
    }
}
