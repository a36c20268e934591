namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;

    /// <summary>
    /// Claim accident details view model.
    /// </summary>
    internal interface IAccidentStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets a value indicating whether the treatment was received as a result of an accident.
        /// </summary>
        bool? IsAccident { get; set; }

        /// <summary>
        /// Gets or sets the type of accident.
        /// </summary>
        AccidentType? AccidentType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how the claimant should be notified for response.
        /// </summary>
        string ClaimManagerDetails { get; set; }
    }
}
