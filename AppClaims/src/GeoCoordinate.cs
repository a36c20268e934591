/*
 * Immutable latitude and longitude pair set once by the constructor; ToString passes latitude then
 * longitude to string.Format with a looked-up format string.
 */
namespace App.Claims {

  internal sealed class GeoCoordinate {
    private readonly double latitude;
    public double Latitude {get {return latitude;}}
    private readonly double longitude;
    public double Longitude {get {return longitude;}}
    public GeoCoordinate(double latitudeValue, double longitudeValue) {
      latitude = latitudeValue;
      longitude = longitudeValue;
    }
    public override string ToString() {
      return string.Format(StringTable3.Get(74591), Latitude, Longitude); }
  }
}
