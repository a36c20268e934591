namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;

    /// <summary>
    /// Summary view model.
    /// </summary>
    internal interface IPaymentStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets a initial state value specifying if has paid the treatment in full or not.
        /// </summary>
        bool? HasPaidInFull { get; set; }

        /// <summary>
        /// Gets or sets a initial state value specifying will this submission is the final claim.
        /// </summary>
        bool? IsThisFinalClaim { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the final gross cost of the cliam.
        /// </summary>
        decimal? FinalCost { get; set; }
    }
}
