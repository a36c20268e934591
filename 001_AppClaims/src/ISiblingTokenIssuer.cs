using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal interface ISiblingTokenIssuer
    {
        Task<string> IssueSiblingTokenAsync(SiblingTokenKind kind, CancellationToken cancellationToken);
    }
}
