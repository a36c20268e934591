using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Claim status response trimming.
    /// </summary>
    public sealed class ClaimSummary
    {
        /// <summary>
        /// Gets or sets last estimate date.
        /// </summary>
        [JsonProperty("lastEstimateDate")]
        public DateTime? LastEstimateDate { get; set; }

        /// <summary>
        /// Gets or sets pending claims count.
        /// </summary>
        [JsonProperty("pendingClaimsCount")]
        public int? PendingClaimsCount { get; set; }

        /// <summary>
        /// Gets or sets the last extra claim ID.
        /// </summary>
        [JsonProperty("lastExtraClaimNumber")]
        public long? LastExtraClaimId { get; set; }

        /// <summary>
        /// Gets or sets the value of the last extra claim.
        /// </summary>
        [JsonProperty("lastExtraClaimTotalBenefitPaid")]
        public decimal? LastExtraClaimValue { get; set; }

        /// <summary>
        /// Gets or sets the submitted date of the last extra claim.
        /// </summary>
        [JsonProperty("lastExtraClaimSubmittedDate")]
        public DateTime? LastExtraClaimSubmittedDate { get; set; }
    }
}
