namespace App.Claims
{
    /// <summary>
    /// Bank information view model step.
    /// </summary>
    internal interface IBankAccountStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the bank name.
        /// </summary>
        string BankName { get; set; }

        /// <summary>
        /// Gets or sets account name.
        /// </summary>
        string AccountName { get; set; }

        /// <summary>
        /// Gets or sets account number.
        /// </summary>
        string AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets account BSB.
        /// </summary>
        string AccountBsb { get; set; }
    }
}
