/*
 * Location contract: start and stop listening, a LocationActivated event, the current position,
 * and the user's country from the SIM or from a position.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public interface ILocationService
    {
        event EventHandler<ResultEventArgs> LocationActivated;

        Task StartListeningForLocationAsync();

        Task StopListeningForLocationAsync();

        string GetUserCountryFromSim();

        Task<Position> GetCurrentLocationAsync();

        Task<string> GetUserCountryFromLocationAsync(Position position);
    }
}
