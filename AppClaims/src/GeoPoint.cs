/*
 * Holds a latitude and longitude pair read from and written to JSON under the keys "latitude" and
 * "longitude", and converts it to and from the device Position type by copying both coordinates;
 * null converts to null in each direction.
 */
namespace App.Claims {
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
    using Newtonsoft.Json;

    internal sealed class GeoPoint
    {
        /// <summary>
        /// Gets or sets the latitude.
        /// Examples: 27.581437, -29.7116, -26.170967, -36.746178, -37.691837, ...
        /// </summary>
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude.
        /// Examples: 153.11682, 152.79596, 138.619906, 145.100708, 145.043618, ...
        /// </summary>
        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Turning a Position into a GeoPoint needs an explicit cast.
        /// </summary>
        public static explicit operator GeoPoint(Position position)
        {
            if (position is null)
            {
                return null;
            }

            return new GeoPoint
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude
            };
        }

        /// <summary>
        /// Implicit, so a GeoPoint can be passed wherever a Position is expected; a null GeoPoint
        /// gives a null Position rather than a point at 0,0.
        /// </summary>
        public static implicit operator Position(GeoPoint position)
        {
            if (position is null)
            {
                return null;
            }

            return new Position
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude
            };
        }
    }
}
