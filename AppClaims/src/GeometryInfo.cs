/*
 * Defines three small JSON shapes for location data, each mapping lowercase keys to properties
 * through JsonProperty. None of them refers to the others, and none has any logic.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class GeometryInfo
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    internal sealed class Coordinate
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Bound to the single-letter key "m". Like Z, it stays 0 when the key is absent, because
        /// doubles are not nullable.
        /// </summary>
        [JsonProperty("m")]
        public double M { get; set; }

        [JsonProperty("z")]
        public double Z { get; set; }
    }

    internal sealed class Position2
    {
        [JsonProperty("altitude")]
        public double Altitude { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }
}
