namespace App.Claims
{
    /// <summary>
    /// The medical treatment list as the other version's treatment screen (TreatmentDetailsFragment) calls it.
    /// </summary>
    public sealed partial class ClaimTreatmentsViewModel3
    {
        /// <summary>
        /// The base address of the policy help page; the first commit sets it nowhere, so the hint loads without one.
        /// </summary>
        public string PolicyHelpBaseUrl { get; }

        public void LogHintShownAnalytics() => this.LogPageHintTapAnalytics();
    }
}
