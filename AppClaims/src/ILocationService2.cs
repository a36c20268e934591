using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    /// <summary>
    /// Interface for accessing the device location.
    /// </summary>
    public interface ILocationService2
    {
        /// <summary>
        /// Event that triggers when location has been updated.
        /// </summary>
        event EventHandler<ResultEventArgs> LocationActivated;

        /// <summary>
        /// Starts listening for location updates.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task StartListeningForLocationAsync();

        /// <summary>
        /// Stops listening for location updates.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task StopListeningForLocationAsync();

        /// <summary>
        /// Retrieves the user's country from the sim.
        /// </summary>
        /// <returns>The country code or empty.</returns>
        string GetUserCountryFromSim();

        /// <summary>
        /// Returns the result to acquire the current user position when the task completes.
        /// </summary>
        /// <returns>An awaitable task with the result of the current position.</returns>
        Task<Position> GetCurrentLocationAsync();

        /// <summary>
        /// Returns the user's country from a given latitude and longitude.
        /// </summary>
        /// <param name="position">The position where user is.</param>
        /// <returns>The country code or empty.</returns>
        Task<string> GetUserCountryFromLocationAsync(Position position);
    }
}
