/*
 * Refit client that POSTs JSON search and suggestion requests to two index endpoints and
 * deserializes each reply, with the token cancelling the HTTP call.
 */
using App.Claims;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  public interface IAzurePharmacySearchApi : IExternalApiInterface
  {
    [Post("/mybupapharmacysearch/pharmacy-items/docs/search")]
    Task<SearchResultResponse> GetSearchResultsAsync(
      [Body] SearchRequest request,
      CancellationToken token);

    [Post("/mybupapharmacysearch/pharmacy-terms/docs/suggest")]
    Task<SuggestionResponse> GetSuggestionsResultsAsync(
      [Body] SuggestRequest request,
      CancellationToken token);
  }
}
