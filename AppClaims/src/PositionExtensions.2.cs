/*
 * Builds a Google Maps LatLng from a Position's latitude and longitude.
 */
using Android.Gms.Maps.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public static class PositionExtensions
    {
        public static LatLng ToLatLng(this Position position)
        {
            return new LatLng(position.Latitude, position.Longitude);
        }
    }
}
