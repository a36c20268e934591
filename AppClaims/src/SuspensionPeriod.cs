/*
 * Describes one suspension or ceased interval as a type string with start and end dates, either of
 * which may be null.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class SuspensionPeriod
    {
        [JsonProperty("startDate")]
        public DateTime? StartDate { get; set; }

        [JsonProperty("endDate")]
        public DateTime? EndDate { get; set; }

        [JsonProperty("suspendedCeasedType")]
        public string SuspendedCeasedType { get; set; }
    }
}
