// JSON shapes of the app's home and cover models (MembershipNotice, MembershipIdentity), by their JSON names.
using System;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class MembershipNotice
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("actionText")]
        public string ActionText { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("showInfoIcon")]
        public bool ShowInfoIcon { get; set; }

        [JsonProperty("isUpdateOnly")]
        public bool IsUpdateOnly { get; set; }

        [JsonProperty("startDate")]
        public DateTime? StartDate { get; set; }

        [JsonProperty("endDate")]
        public DateTime? EndDate { get; set; }
    }

    public sealed class MembershipIdentity
    {
        [JsonProperty("memberNumber")]
        public long MembershipNumber { get; set; }

        [JsonProperty("suffix")]
        public int Suffix { get; set; }
    }

    public sealed class DigitalCardDetails
    {
        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("expiryDate")]
        public DateTime ExpiryDate { get; set; }

        [JsonProperty("customLogoUrl")]
        public string CustomLogoUrl { get; set; }
    }
}
