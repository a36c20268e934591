/*
 * Declares one awaitable operation that takes a force flag and a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface ClaimStatusService
    {
        Task ShowPreRatingDialogAsync(bool force, CancellationToken cancellationToken);
    }
}
