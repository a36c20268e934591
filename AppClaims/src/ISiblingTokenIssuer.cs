/*
 * Issues a token of a given kind, cancellably; UtcNow defaults to the system UTC clock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface ISiblingTokenIssuer
    {
        Task<string> IssueSiblingTokenAsync(SiblingTokenKind kind, CancellationToken cancellationToken);

        DateTime UtcNow => DateTime.UtcNow;
    }
}
