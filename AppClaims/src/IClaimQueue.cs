using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Offline claim queue. Each push returns a Guid that identifies the queued item. PopAsync
    /// takes the top item and PeekAsync only reads it. RemoveAsync removes a specific item.
    /// forceRetry lets the caller ask for a retry on pop.
    /// </summary>
    public interface IClaimQueue
    {
        /// <summary>
        /// Pushes the specified claim onto the queue of claims.
        /// </summary>
        /// <param name="claim">The claim.</param>
        /// <returns>The id of the queued claim.</returns>
        Task<Guid> PushAsync(ModalityBase claim);

        /// <summary>
        /// Push a queued claim onto the offline queue.
        /// </summary>
        /// <param name="value"> The queued claim. </param>
        /// <returns> An awaitable task returning queue ID. </returns>
        Task<Guid> PushAsync(ClaimQueue.QueuedClaim value);

        /// <summary>
        /// Pops the specified claim off the queue.
        /// </summary>
        /// <param name="forceRetry">Whether to force a retry.</param>
        /// <returns>The claim.</returns>
        Task<ClaimQueue.QueuedClaim> PopAsync(bool forceRetry = false);

        /// <summary>
        /// Removes the claim off the queue.
        /// </summary>
        /// <param name="value">The claim.</param>
        /// <returns>An awaitable task.</returns>
        Task RemoveAsync(ClaimQueue.QueuedClaim value);

        /// <summary>
        /// Reads the top claim off the queue.
        /// </summary>
        /// <returns>The claim.</returns>
        Task<ClaimQueue.QueuedClaim> PeekAsync();
    }
}
