namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The other version's job errors (JobErrorKind) answered as the running job queue's JobErrorAction:
    /// a permanent error is discarded, as QueuedClaimJobProcessor does; a transient one is retried.
    /// </summary>
    internal sealed partial class ClaimSubmitJob
    {
        async Task<JobErrorAction> IBackgroundJobHandler.OnBackgroundProcessJobErrorAsync(string payload, CancellationToken cancellationToken)
            => ToAction(await this.OnBackgroundProcessJobErrorAsync(payload, cancellationToken));

        async Task<JobErrorAction> IBackgroundJobHandler.OnForegroundProcessJobErrorAsync(string payload, CancellationToken cancellationToken)
            => ToAction(await this.OnForegroundProcessJobErrorAsync(payload, cancellationToken));

        private static JobErrorAction ToAction(JobErrorKind kind)
            => kind == JobErrorKind.Transient ? JobErrorAction.Retry : kind == JobErrorKind.Permanent ? JobErrorAction.Discard : JobErrorAction.Defer;
    }

    /// <summary>
    /// The other version's names for a queued claim's parts, as QueuedClaimJobProcessor reads them: the claim's
    /// file parts, its next retry (DeletedAt), its last attempt (ModifiedAt) and the id its failure notice names.
    /// </summary>
    internal static class ClaimSubmitJobJoin
    {
        public static Refit.FileInfoPart[] ToJson(this ClaimSubmissionPayload payload) => payload.ToFileParts();

        extension(ClaimQueue.QueuedClaim claim)
        {
            public DateTime NextRetryDate { get => claim.DeletedAt.GetValueOrDefault(); set => claim.DeletedAt = value; }

            public DateTime LastAttemptDate { get => claim.ModifiedAt.GetValueOrDefault(); set => claim.ModifiedAt = value; }

            public Guid RequestDateTimeOffset => claim.Id;
        }
    }
}
