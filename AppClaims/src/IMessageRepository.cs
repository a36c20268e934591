using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Contract for the home banner messages; the shown implementation may return null rather than
    /// an empty list when the member's identity is unknown.
    /// </summary>
    public interface IMessageRepository
    {
        /// <summary>
        /// Gets all messages configured for home page banner.
        /// </summary>
        /// <returns>Banner messages.</returns>
        Task<System.Collections.Generic.IList<AppNotification>> GetMessagesAsync();

        /// <summary>
        /// Gets all messages configured for home page banner.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Banner messages.</returns>
        Task<System.Collections.Generic.IList<AppNotification>> GetMessagesAsync(CancellationToken cancellationToken);
    }
}
