/*
 * Asks the directions service for a route between two points, each given latitude before
 * longitude, with the key in the query; no CancellationToken is taken, so callers cannot cancel it
 * through this method.
 */
using App.Claims;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  public interface IGoogleDirectionsApi : IExternalApiInterface
  {
    [Get("/maps/api/directions/json?origin={statLatitude},{startLongitude}&destination={endLatitude},{endLongitude}&key={apiKey}")]
    Task<RouteResponse> GetDistanceInfoAsync(
      double statLatitude,
      double startLongitude,
      double endLatitude,
      double endLongitude,
      string apiKey);
  }
}
