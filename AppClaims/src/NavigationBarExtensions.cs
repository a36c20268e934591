namespace App.Claims;

using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Android.Graphics;
using Android.Widget;
using Android.Content;
using Android.Content.Res;

public static class NavigationBarExtensions
{
    /*Class constants to get device navigation bar height*/
    private const string NavigationBarHeightName = "navigation_bar_height";
    private const string DimenResourceType = "dimen";
    private const string AndroidPackageName = "android";

    public static void ApplyBottomInset(this Activity activity) => activity.UpdateNavigationBarPadding();

    /// <summary>
    /// Sets the app navigation bar background color to your-custom-color.
    /// Sets relative layout bottom padding equal to device system default navigation bar height to prevent issue with
    /// devices with edge-edge navigation bar
    /// </summary>
    /// <param name="activity">Activity</param>
    public static void UpdateNavigationBarPadding(this Activity activity)
    {
        // Nothing happens unless the layout contains a view with this id, so activities without
        // one are left untouched.
        RelativeLayout? navBarLayout = activity.FindViewById<RelativeLayout>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.navBarLayout);

        if (navBarLayout == null)
        {
            return;
        }

        // ActivityHost hides the padded bar entirely instead of padding it.
        if (activity is ActivityHost)
        {
            navBarLayout.Visibility = Android.Views.ViewStates.Gone;
            return;
        }

        // Existing bottom padding means the bar was already set up; returning keeps repeat calls
        // from stacking the inset.
        if (navBarLayout.PaddingBottom > 0)
        {
            return;
        }

        // Get application context
        Context? context = activity.ApplicationContext;
        if (context == null)
        {
            return;
        }

        // A hidden bar is made visible again before it is coloured and padded.
        if (navBarLayout.Visibility == Android.Views.ViewStates.Gone || navBarLayout.Visibility == Android.Views.ViewStates.Invisible)
        {
            navBarLayout.Visibility = Android.Views.ViewStates.Visible;
        }

        int navigationBarHeight = 0; Resources? resources = context.Resources;
        int? resourceId = resources?.GetIdentifier(StringTable3.Get(27281), StringTable3.Get(28146), StringTable3.Get(28148));

        // GetIdentifier returns 0 when the resource is not found, and a null Resources gives a
        // null id; either way the height stays 0.
        if (resourceId > 0)
        {
            navigationBarHeight = resources!.GetDimensionPixelSize(resourceId.Value);
        }

        navBarLayout.SetBackgroundColor(DisplayExtensions.GetColor(context, Bravavel.Mobile.MyBravavel.Droid.Resource.Color.core_theme_red));

        // The bottom padding equals the system navigation bar height in pixels, so content sits
        // above an edge-to-edge bar.
        navBarLayout.SetPaddingRelative(0, 0, 0, navigationBarHeight);
    }
}
