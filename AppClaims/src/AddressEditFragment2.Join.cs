namespace App.Claims
{
    /// <summary>
    /// The other version's names, on this running step base (<see cref="FormStepFragment{TViewModel}"/>),
    /// of the claim flow and the invalid-field highlight.
    /// </summary>
    public partial class AddressEditFragment2
    {
        /// <summary>
        /// The page name the screen is shown under.
        /// </summary>
        private string Title { get; set; }

        private IClaimFlow NavigationClaimFlow => this.ActiveFlow;

        private void HighlightField(bool isValid, bool showError, global::Android.Views.View view) => this.ScrollWhenLaidOut(isValid, showError, view);
    }
}
