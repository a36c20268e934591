/*
 * Refit client that fetches provider type codes and runs provider searches; both POST searches
 * send the same request type and return the same response type, differing only by endpoint.
 */
using App.Claims;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  internal interface IFindProviderApi : IBffApiClientInterface
  {
    [Get("/api/FindProvider/TypeCodes")]
    Task<ProviderCategory2[]> GetTypeCodesAsync(CancellationToken token);

    [Post("/api/FindProvider/Location")]
    Task<FacilityResponse> GetSearchResultsAsync(
      [Body] ProviderSearchRequest request,
      CancellationToken token);

    [Post("/api/FindProvider/PersonAtLocation")]
    Task<FacilityResponse> GetSearchResultsAtLocationAsync(
      [Body] ProviderSearchRequest request,
      CancellationToken token);
  }
}
