namespace App.Claims
{
    /// <summary>
    /// Controls an overlay.
    /// </summary>
    public interface IOverlayController
    {
        /// <summary>
        /// Determines whether an overlay is showing.
        /// </summary>
        bool IsShowingOverlay();

        /// <summary>
        /// Hides the overlay.
        /// </summary>
        void HideOverlay();
    }
}
