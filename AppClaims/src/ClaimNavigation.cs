namespace App.Claims
{
    /// <summary>
    /// Claim history details navigation parameter.
    /// </summary>
    internal sealed class ClaimNavigation
    {
        /// <summary>
        /// Gets or sets the claim.
        /// </summary>
        /// <value>The claim.</value>
        public ClaimHeader Claim { get; set; }

        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        /// <value>The suffix.</value>
        public int? Suffix { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether navigated from history.
        /// </summary>
        /// <value>Boolean <c>true</c> if navigated from history; otherwise, <c>false</c>.</value>
        public bool NavigatedFromHistory { get; set; }
    }
}
