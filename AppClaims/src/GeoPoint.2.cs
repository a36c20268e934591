namespace App.Claims
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Geographic point holding its coordinates.
    /// </summary>
    public sealed class GeoPoint
    {
        /// <summary>
        /// Gets or sets the coordinates.
        /// </summary>
        /// <value>The coordinates.</value>
        [JsonProperty("coordinates")]
        public IList<double> Coordinates { get; set; }
    }
}
