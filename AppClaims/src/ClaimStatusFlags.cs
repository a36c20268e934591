using System;

namespace App.Claims
{
    /// <summary>
    /// Claim status flags.
    /// </summary>
    [Flags]
    public enum ClaimStatusFlags
    {
        /// <summary>
        /// Combined status.
        /// </summary>
        Combined = 7,

        /// <summary>
        /// Submitted status.
        /// </summary>
        Submitted = 2,

        /// <summary>
        /// Rejected status.
        /// </summary>
        Rejected = 5,

        /// <summary>
        /// Approved status.
        /// </summary>
        Approved = 4,

        /// <summary>
        /// Paid status.
        /// </summary>
        Paid = 6,

        /// <summary>
        /// Pending status.
        /// </summary>
        Pending = 3,

        /// <summary>
        /// All statuses.
        /// </summary>
        All = -1,
    }

    /// <summary>
    /// The stage of a claim.
    /// </summary>
    public enum ClaimStage
    {
        /// <summary>
        /// No stage.
        /// </summary>
        None = 0,

        /// <summary>
        /// The claim has been submitted.
        /// </summary>
        Submitted = 1,

        /// <summary>
        /// The claim is being processed.
        /// </summary>
        Processing = 2,

        /// <summary>
        /// The claim has been completed.
        /// </summary>
        Completed = 3,

        Pending = 4,

        Failed = 5,

        Cancelled = 6,
    }
}
