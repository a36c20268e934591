namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// Orthodentics view model.
    /// </summary>
    public interface IOrthodonticClaimStep : ITreatmentStep<ToothItemRecord>, IClaimFlowStep
    {
        /// <summary>
        /// Gets the list of orthodontic treatment codes.
        /// </summary>
        /// <returns>An array containing the list of item codes for orthodontic treatments.</returns>
        Task<int[]> GetOrthodonticItemCodesAsync();
    }
}
