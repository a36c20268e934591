namespace App.Claims
{
    /// <summary>
    /// Claims type view model.
    /// </summary>
    internal interface IInpatientStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets a value indicating if the treatment was received as an in patient.
        /// </summary>
        bool? IsInpatient { get; set; }
    }
}
