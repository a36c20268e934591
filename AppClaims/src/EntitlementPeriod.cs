/*
 * Describes one entitlement period with its type, level of cover and a ClaimLimit;
 * OpticalEntitlement.Period holds an instance.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    public sealed class EntitlementPeriod
    {
        /// <summary>
        /// Both dates are non-nullable, so an absent key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("endDate")]
        public DateTime EndDate { get; set; }

        [JsonProperty("levelOfCover")]
        public string LevelOfCover { get; set; }

        [JsonProperty("limit")]
        public ClaimLimit Limit { get; set; }
    }
}
