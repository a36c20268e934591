/*
 * Issues a messaging membership token; the call takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IMessagingTokenProvider
    {
        Task<MembershipToken> IssueMessagingTokenAsync(CancellationToken cancellationToken);
    }
}
