/*
 * Builds a Google Maps LatLng from a Position's latitude and longitude.
 */
namespace App.Claims;

using Android.Gms.Maps.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

public static class PositionExtensions
{
    public static LatLng ToLatLng(this Position position) => new LatLng(position.Latitude, position.Longitude);
}
