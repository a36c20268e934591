/*
 * Decides whether a fragment may be shown over the given activity.
 */
using AndroidX.Fragment.App;

namespace App.Claims
{
    public interface IFragmentOverlayPolicy
    {
        bool CanShowFragmentOver(AndroidX.Fragment.App.Fragment fragment, Android.App.Activity activity);
    }
}
