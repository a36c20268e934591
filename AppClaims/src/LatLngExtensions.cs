/*
 * Converts a Google Maps LatLng into a Position by copying its latitude and longitude.
 */
namespace App.Claims;

using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Android.Content;

public static class LatLngExtensions
{
    public static Position ToPosition(this Android.Gms.Maps.Model.LatLng latLng) => new Position { Latitude = latLng.Latitude, Longitude = latLng.Longitude };
}
