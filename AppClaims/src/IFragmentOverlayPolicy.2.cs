using Android.App;
using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// Determines whether this instance can show fragment over the specified fragment and activity.
    /// </summary>
    public interface IFragmentOverlayPolicy
    {
        /// <summary>
        /// Determines whether this instance can show fragment over the specified fragment and activity.
        /// </summary>
        /// <param name="fragment">The fragment.</param>
        /// <param name="activity">The activity.</param>
        /// <returns><c>true</c> can the fragment show over other fragment; otherwise, <c>false</c>.</returns>
        bool CanShowFragmentOver(AndroidX.Fragment.App.Fragment fragment, Activity activity);
    }
}
