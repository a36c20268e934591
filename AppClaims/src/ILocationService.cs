using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    /// <summary>
    /// Gets the linear boundary from a country or a defined enumeration.
    /// </summary>
    public interface ILocationService
    {
        /// <summary>
        /// Gets a value indicating whether the device is located in Australia.
        /// </summary>
        /// <param name="position">The optional geographical position.</param>
        /// <returns>Returns true if device is located in Australia; otherwise false.</returns>
        bool IsLocatedInAustralia(Position position);
    }
}
