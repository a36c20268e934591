namespace App.Claims
{
    /// <summary>
    /// Provider class.
    /// </summary>
    internal sealed class ProviderRecord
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
        /// Gets or sets the provider number.
        /// </summary>
        /// <value>The provider number.</value>
        public string ProviderNumber { get; set; }

        /// <summary>
        /// Gets or sets the provider name.
        /// </summary>
        /// <value>The provider name.</value>
        public string ProviderName { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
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
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public string StateFull { get; set; }

        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        /// <value>The phone.</value>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the state abbreviation.
        /// </summary>
        /// <value>The state abbreviation.</value>
        public string StateAbbr { get; set; }

        /// <summary>
        /// Gets or sets the web.
        /// </summary>
        /// <value>The web.</value>
        public string Web { get; set; }

        /// <summary>
        /// Gets or sets the suburb.
        /// </summary>
        /// <value>The suburb.</value>
        public string Suburb { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the name of the branch.
        /// </summary>
        /// <value>The name of the branch.</value>
        public string BranchName { get; set; }

        /// <summary>
        /// Gets or sets the location point.
        /// </summary>
        /// <value>The location point.</value>
        public GeoPoint LocationPoint { get; set; }
    }
}
