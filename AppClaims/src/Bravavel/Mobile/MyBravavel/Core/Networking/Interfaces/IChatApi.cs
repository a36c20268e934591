using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    /// <summary>
    /// BFF Api Client.
    /// </summary>
    internal interface IChatApi:IBffApiClientInterface
    {
        /// <summary>
        /// Gets the access for messaging platform asynchronous.
        /// </summary>
        /// <param name="memberNumber">The member number.</param>
        /// <param name="suffix">The suffix.</param>
        /// <param name="token">The token.</param>
        /// <returns>Task MembershipToken.</returns>
        [Get("/api/messagingPlatform/access/membership/{memberNumber}/suffix/{suffix}")]
        public Task<MembershipToken> GetAccessForMessagingPlatformAsync(long memberNumber, int suffix,  CancellationToken token);
        
        /// <summary>
        /// Gets the access for messaging platform.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>Task MembershipToken.</returns>
        [Get("/api/messagingPlatform/access")]
        public Task<MembershipToken> GetAccessForMessagingPlatformAsync(CancellationToken token);
    }
}
