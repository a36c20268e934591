/*
 * Fetches a JWT as raw text, either for a member number and suffix placed in the path or, through
 * the second endpoint, with no arguments.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  internal interface ILivePersonApi : IBffApiClientInterface
  {
    [Get("/api/liveperson/accessJWT/membership/{memberNumber}/suffix/{suffix}")]
    Task<string> GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync(
      long memberNumber,
      int suffix,
      CancellationToken token);

    [Get("/api/liveperson/accessJWT")]
    Task<string> GetAccessJWTForRelyingPartyAsync(CancellationToken token);
  }
}
