using Android.Animation;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Animates popups.
    /// </summary>
    public interface IPopupAnimator
    {
        /// <summary>
        /// Creates the popup animation.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="duration">The duration.</param>
        /// <returns>ObjectAnimator.</returns>
        ObjectAnimator Popup(View view, long duration);

        /// <summary>
        /// Creates the popout animation.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="options">The options.</param>
        /// <returns>ObjectAnimator.</returns>
        ObjectAnimator Popout(View view, long duration, PopoutOptions options);
    }
}
