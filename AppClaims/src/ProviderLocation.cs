namespace App.Claims
{
    /// <summary>
    /// DentistAndTherapist class.
    /// </summary>
    public sealed class ProviderLocation
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the org.
        /// </summary>
        /// <value>The name of the org.</value>
        public string OrgName { get; set; }

        /// <summary>
        /// Gets or sets the address 1.
        /// </summary>
        /// <value>The address 1.</value>
        public string Address1 { get; set; }

        /// <summary>
        /// Gets or sets the address 2.
        /// </summary>
        /// <value>The address 2.</value>
        public string Address2 { get; set; }

        /// <summary>
        /// Gets or sets the post code.
        /// </summary>
        /// <value>The post code.</value>
        public string PostCode { get; set; }

        /// <summary>
        /// Gets or sets the state full.
        /// </summary>
        /// <value>The state full.</value>
        public string StateFull { get; set; }

        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        /// <value>The phone.</value>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the state abbr.
        /// </summary>
        /// <value>The state abbr.</value>
        public string StateAbbr { get; set; }

        /// <summary>
        /// Gets or sets the suburb.
        /// </summary>
        /// <value>The suburb.</value>
        public string Suburb { get; set; }

        /// <summary>
        /// Gets or sets the type of the gap.
        /// </summary>
        /// <value>The type of the gap.</value>
        public string GapType { get; set; }

        /// <summary>
        /// Gets or sets the location point.
        /// </summary>
        /// <value>The location point.</value>
        public GeoPoint LocationPoint { get; set; }

        /// <summary>
        /// Gets or sets the web.
        /// </summary>
        /// <value>The web.</value>
        public string Web { get; set; }
    }
}
