namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// Terms and consent view model.
    /// </summary>
    internal interface ITermsStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets the terms and conditions of use.
        /// </summary>
        string TermsAndConditions { get; }

        /// <summary>
        /// Confirms agreement with the terms and conditions.
        /// </summary>
        /// <returns><c>true</c> when agreed to the terms and conditions.</returns>
        Task<bool> ConfirmAgreementWithTermsAndConditionsAsync();
    }
}
