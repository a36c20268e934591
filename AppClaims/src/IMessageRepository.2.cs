/*
 * Fetches app notifications as a list, with or without a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IMessageRepository
    {
        Task<IList<AppNotification>> GetMessagesAsync();

        Task<IList<AppNotification>> GetMessagesAsync(CancellationToken cancellationToken);
    }
}
