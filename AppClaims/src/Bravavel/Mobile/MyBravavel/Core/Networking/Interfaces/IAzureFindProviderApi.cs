/*
 * Refit GET client for a search index: each method fills an OData query template with its
 * arguments, then deserializes the JSON reply.
 */
using App.Claims;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  internal interface IAzureFindProviderApi : IExternalApiInterface
  {
    /// <summary>
    /// The trailing * makes a prefix match, so 20 finds every postcode starting with 20; $top caps
    /// the reply at 100 results.
    /// </summary>
    [Get("/postalcode/docs?search={postCodeEscaped}*&searchFields=Postcode&$orderby=LocalityName&$top=100")]
    Task<AddressResponse> GetByPostCodeAsync(string postCodeEscaped, CancellationToken token);

    [Get("/postalcode/docs?search={suburbEscaped}*&searchFields=LocalityName&$orderby=search.score() desc, LocalityName&$top=100")]
    Task<AddressResponse> GetBySuburbNameAsync(string suburbEscaped, CancellationToken token);

    /// <summary>
    /// geo.distance returns kilometres, so radius is in km; the WKT POINT puts longitude before
    /// latitude.
    /// </summary>
    [Get("/oshc/docs?&$filter=geo.distance(LocationPoint, geography'POINT({longitude} {latitude})') le {radius}&$orderby=geo.distance(LocationPoint, geography'POINT({longitude} {latitude})')")]
    Task<GapCoverProviderResponse> GetDoctorsByLocationAsync(
      double longitude,
      double latitude,
      double radius,
      CancellationToken token);

    /// <summary>
    /// Without a distance filter, count 3 returns the three nearest documents however far away they
    /// are.
    /// </summary>
    [Get("/oshc/docs?&$orderby=geo.distance(LocationPoint, geography'POINT({longitude} {latitude})') asc&$top={count}")]
    Task<GapCoverProviderResponse> GetNearestDoctorsAsync(
      double longitude,
      double latitude,
      int count,
      CancellationToken token);

    [Get("/suburbboundary/docs?$filter=PostcodeIds/any(t:t eq '{suburbId}')")]
    Task<GeometryShapeResponse> GetSuburbBoundariesAsync(string suburbId, CancellationToken token);

    /// <summary>
    /// search=* matches every branch, and $top=1 keeps only the closest.
    /// </summary>
    [Get("/branches/docs?&search=*&$orderby=geo.distance(LocationPoint, geography'POINT({longitude} {latitude})')&$top=1")]
    Task<ProviderLocationResponse> GetNearestBranchAsync(double longitude, double latitude, CancellationToken token);
  }
}
