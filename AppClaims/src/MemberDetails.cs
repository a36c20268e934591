/*
 * Carries a member's name, arrears flag and nested JSON objects: Protected leads to
 * SecurityDetails and its MemberIdentity, and OpticalEntitlementInformation leads to
 * OpticalEntitlement and its EntitlementPeriod.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class MemberDetails
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("protected")]
        public SecurityDetails Protected { get; set; }

        [JsonProperty("isInArrears")]
        public bool IsInArrears { get; set; }

        [JsonProperty("opticalEntitlementInformation")]
        public OpticalEntitlement OpticalEntitlementInformation { get; set; }
    }
}
