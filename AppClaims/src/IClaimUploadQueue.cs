/*
 * Queue of claims to upload: pushing a request or a queued claim returns a Guid, and popping,
 * peeking and removing work on QueuedClaim entries.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IClaimUploadQueue
    {
        Task<Guid> PushAsync(BaseClaimRequest claim);

        Task<Guid> PushAsync(QueuedClaim2.QueuedClaim queuedClaim);

        Task<QueuedClaim2.QueuedClaim> PopAsync(bool remove = false);

        Task RemoveAsync(QueuedClaim2.QueuedClaim queuedClaim);

        Task<QueuedClaim2.QueuedClaim> PeekAsync();
    }
}
