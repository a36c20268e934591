namespace App.Claims
{
    /// <summary>
    /// GeoShape Class used to hold Geo Code information
    /// </summary>
    internal sealed class ShapeItem
    {
        /// <summary>
        /// Gets or sets the Geo code GeoShape.
        /// </summary>
        /// <value>GeoShape.</value>
        public string Shape { get; set; }
    }
}
