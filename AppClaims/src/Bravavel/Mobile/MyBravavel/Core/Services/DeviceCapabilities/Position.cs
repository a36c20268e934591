using System;
using App.Claims;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities
{
    /// <summary>
    /// This class represents a geographical position (longitude & latitude).
    /// </summary>
    public sealed class Position : IEquatable<Position>
    {
        /// <summary>
        /// Reads the "lat" and "long" keys set by the JsonProperty attributes; a missing key leaves
        /// that coordinate at 0.
        /// </summary>
        public static Position FromJson(string json)
        {
            return JsonConvert.DeserializeObject<Position>(json);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Position()
            : this(0, 0)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="latitude">Degrees latitude</param>
        /// <param name="longitude">Degrees longitude</param>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Gets or sets the latitude
        /// </summary>
        [JsonProperty(PropertyName = "lat")]
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude
        /// </summary>
        [JsonProperty(PropertyName = "long")]
        public double Longitude { get; set; }

        /// <summary>
        /// Haversine
        /// </summary>
        /// <param name="other">not null</param>
        public double DistanceTo(Position other)
        {
            if (other is null)
            {
                // A null point yields 0, the same as a point at zero distance, so callers cannot
                // tell the two cases apart.
                return 0;
            }

            // Absolute differences are safe here because each one is halved and squared through
            // sine, so the sign of the difference does not change the result.
            double vertDist = DegreesToRadians(Math.Abs(other.Latitude - Latitude));
            double horzDist = DegreesToRadians(Math.Abs(other.Longitude - Longitude));

            double valInter = Math.Pow(Math.Sin(vertDist / 2), 2) +
                              (Math.Cos(DegreesToRadians(Latitude)) * Math.Cos(DegreesToRadians(other.Latitude)) *
                               Math.Pow(Math.Sin(horzDist / 2), 2));
            // Atan2 with the square roots of valInter and 1 - valInter stays numerically stable
            // for both nearly identical and nearly antipodal points; valInter runs from 0 to 1.
            double valAngular = 2 * Math.Atan2(Math.Sqrt(valInter), Math.Sqrt(1 - valInter));
            // The result is in kilometres on a sphere of radius 6371 km; for example, points one
            // degree of latitude apart give about 111.2 km.
            return 6371 * valAngular;
        }

        private static double DegreesToRadians(double val)
        {
            // This is pi / 180.
            const double DEG_TO_RAD = 0.017453292519943295d;
            return val * DEG_TO_RAD;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
            => obj is Position d && Equals(d);

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal positions hash alike.
            return HashCode.Combine(Latitude, Longitude);
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            return $"{StringTable3.Get(63684)}{Latitude}{StringTable3.Get(63680)}{Longitude}{StringTable3.Get(63686)}";
        }

        /// <summary>
        /// Converts this position to it's JSON representation
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Position"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="Position"/> to compare with this instance.</param>
        /// <returns>true if the specified <see cref="Position"/> is equal to this
        /// instance; otherwise, false.</returns>
        public bool Equals(Position other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Uses exact double equality, so positions that differ only by rounding are not equal;
            // NaN equals NaN through double.Equals.
            return Latitude.Equals(other.Latitude) &&
                   Longitude.Equals(other.Longitude);
        }
    }
}
