/*
 * Copies a ClaimSummary into a settable snapshot. A missing pending count becomes zero, and the
 * snapshot records the UTC time it was made.
 */
using System;

namespace App.Claims
{
    public sealed class ClaimSnapshot
    {
        public ClaimSnapshot()
        {
        }

        public ClaimSnapshot(ClaimSummary summary)
        {
            // A null count is stored as 0, so the snapshot cannot distinguish "none pending" from
            // "not reported".
            this.PendingClaimsCount = summary.PendingClaimsCount.GetValueOrDefault();
            this.LastEstimateDate = summary.LastEstimateDate;
            this.LastExtraClaimId = summary.LastExtraClaimId;
            this.LastExtraClaimValue = summary.LastExtraClaimValue;
            this.LastExtraClaimSubmittedDate = summary.LastExtraClaimSubmittedDate;
            // This time comes from the copy, not the summary. The parameterless constructor leaves
            // it null.
            this.LastSyncedUtc = DateTime.UtcNow;
        }

        public int PendingClaimsCount { get; set; }

        public DateTime? LastEstimateDate { get; set; }

        public DateTime? LastSyncedUtc { get; set; }

        public long? LastExtraClaimId { get; set; }

        public decimal? LastExtraClaimValue { get; set; }

        public DateTime? LastExtraClaimSubmittedDate { get; set; }
    }
}
