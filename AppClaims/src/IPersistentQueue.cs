/*
 * A persistent job queue: jobs are added with a handler or a job type name and an optional
 * payload, and each one gets a Guid.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IPersistentQueue
    {
        Task<bool> IsEmptyAsync();
        Task<TimeSpan?> TimeToNextItemAsync();
        /// <summary>
        /// In both QueueAsync overloads the payload defaults to null, so a job may be queued
        /// without one.
        /// </summary>
        Task<Guid> QueueAsync(IBackgroundJobHandler handler, string payload = null);
        Task<Guid> QueueAsync(string jobType, string payload = null);
        Task RemoveAsync(Guid id);
        /// <summary>
        /// ignoreDelay defaults to false; TimeToNextItemAsync returns a nullable TimeSpan, so
        /// callers must handle null.
        /// </summary>
        Task<TypeReference> PopItemAsync(bool ignoreDelay = false);
        Task<TypeReference> PeekItemAsync();
        Task<bool> ContainsAsync(Guid id);
        Task<bool> ContainsAsync(Func<TypeReference, bool> predicate);
    }
}
