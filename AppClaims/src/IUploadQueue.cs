/*
 * An upload queue that starts and stops, reports pending items, and queues or removes ClaimItem2
 * entries. One overload builds the entry from a membership id, suffix, reference and items and
 * returns it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IUploadQueue
    {
        bool IsRunning { get; }

        void Start();

        void Stop(bool force = false);

        Task<bool> HasItemsInQueueAsync();

        Task<ClaimItem2> QueueForUploadAsync(
            long? membershipId,
            int? suffix,
            string reference,
            List<UploadItem> items);

        Task QueueForUploadAsync(ClaimItem2 item);

        Task RemoveAsync(ClaimItem2 item);
    }
}
