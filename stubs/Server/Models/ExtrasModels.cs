// JSON shapes of the app's extras models (ServiceBenefits, Service2, CoverDetail, ClaimLimit, ClaimBenefit), by their
// JSON names. Enum values are written as the app's StringEnumConverter reads them (names).
using System;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    /// <summary>
    /// Enum-valued fields here are plain strings, so this stub sends any text. The app's
    /// StringEnumConverter throws on a name its enum does not define.
    /// </summary>
    public sealed class ServiceBenefits
    {
        [JsonProperty("services")]
        public ExtrasService[] Services { get; set; }
    }

    public sealed class ExtrasService
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        // Hospital, Extras, Servicegroup, ...
        [JsonProperty("serviceType")]
        public string ServiceType { get; set; }

        [JsonProperty("isWaitPeriodService")]
        public bool? IsWaitPeriodService { get; set; }

        [JsonProperty("isLimitService")]
        public bool? IsLimitService { get; set; }

        [JsonProperty("isUsageService")]
        public bool? IsUsageService { get; set; }

        [JsonProperty("isDisplayService")]
        public bool? IsDisplayService { get; set; }

        [JsonProperty("isChildNode")]
        public bool? IsChildNode { get; set; }

        [JsonProperty("services")]
        public ExtrasService[] Services { get; set; }

        [JsonProperty("periods")]
        public CoverPeriod[] Periods { get; set; }
    }

    public sealed class CoverPeriod
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        // None or General.
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        // Day, Week, Month or Year.
        [JsonProperty("unit")]
        public string Unit { get; set; }

        [JsonProperty("startDate")]
        public DateTime? StartDate { get; set; }

        [JsonProperty("endDate")]
        public DateTime? EndDate { get; set; }

        // BenefitsApply, InWaitingPeriodNoBenefitsApply, NotCoveredYet, ...
        [JsonProperty("levelOfCoverType")]
        public string LevelOfCover { get; set; }

        [JsonProperty("currentProductOptId")]
        public string CurrentProductOptId { get; set; }

        [JsonProperty("currentProductName")]
        public string CurrentProductName { get; set; }

        [JsonProperty("limits")]
        public ExtrasLimit[] Limits { get; set; }
    }

    public sealed class ExtrasLimit
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        // All, MemberFirst, NonMemberFirst or SingleMembership.
        [JsonProperty("applicabilityType")]
        public string ApplicabilityType { get; set; }

        [JsonProperty("loyaltyYear")]
        public int? LoyaltyYear { get; set; }

        // Person, Combined, Sublimit or Lifetime.
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("unitType")]
        public string UnitType { get; set; }

        [JsonProperty("value")]
        public decimal? Value { get; set; }

        [JsonProperty("duration")]
        public int? Duration { get; set; }

        [JsonProperty("durationUnitType")]
        public string DurationUnitType { get; set; }

        [JsonProperty("amountUsed")]
        public decimal? AmountUsed { get; set; }

        [JsonProperty("amountRemaining")]
        public decimal? AmountRemaining { get; set; }

        [JsonProperty("suppressLimit")]
        public bool? SuppressLimit { get; set; }

        [JsonProperty("isSubLimit")]
        public bool? IsSubLimit { get; set; }
    }

    public sealed class ClaimBenefit
    {
        [JsonProperty("codes")]
        public string[] Codes { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
