/*
 * Hides an overlay and reports whether one is showing.
 */
namespace App.Claims
{
    public interface IOverlayController
    {
        void HideOverlay();
        bool IsShowingOverlay();
    }
}
