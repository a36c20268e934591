namespace App.Claims
{
    /// <summary>
    /// HospitalSearchResult class.
    /// </summary>
    public sealed class Locality
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the postcode.
        /// </summary>
        /// <value>The postcode.</value>
        public string Postcode { get; set; }

        /// <summary>
        /// Gets or sets the name of the locality.
        /// </summary>
        /// <value>The name of the locality.</value>
        public string LocalityName { get; set; }

        /// <summary>
        /// Gets or sets the location point.
        /// </summary>
        /// <value>The location point.</value>
        public GeoPoint2 LocationPoint { get; set; }
    }
}
