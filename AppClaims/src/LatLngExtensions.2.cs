/*
 * Copies latitude and longitude from a Google Maps LatLng into a new Position.
 */
using Android.Gms.Maps.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public static class LatLngExtensions
    {
        public static Position ToPosition(this LatLng latlng)
        {
            return new Position { Latitude = latlng.Latitude, Longitude = latlng.Longitude };
        }
    }
}
