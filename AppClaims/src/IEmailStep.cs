namespace App.Claims
{
    /// <summary>
    /// Remittance information interface.
    /// </summary>
    internal interface IEmailStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets remittance value.
        /// </summary>
        string EmailAddress { get; set; }
    }
}
