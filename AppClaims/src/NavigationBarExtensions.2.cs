/*
 * Pads an activity's navigationBarView at the bottom by the system navigation bar height, or hides
 * that view on the login screen. After the early exits, the view is made visible, then the height
 * is looked up, and finally the background and padding are applied.
 */
using Android.App;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Application = Android.App.Application;

namespace App.Claims
{
    public static class NavigationBarExtensions
    {
        private const string navigation_bar_height = "navigation_bar_height";
        private const string dimen = "dimen";
        private const string android = "android";

        public static void ApplyBottomInset(this Activity activity)
        {
            if (!(activity.FindViewById<RelativeLayout>(Resource.Id.navigationBarView) is { } navigationBarView))
                return;

            if (activity is LoginActivity)
            {
                navigationBarView.Visibility = Android.Views.ViewStates.Gone;
                return;
            }

            // Existing bottom padding is taken to mean the inset was already applied, so repeated
            // calls do not pad twice.
            if (navigationBarView.PaddingBottom > 0)
                return;

            var context = activity.ApplicationContext;
            if (context == null)
                return;

            if (navigationBarView.Visibility == Android.Views.ViewStates.Gone ||
                navigationBarView.Visibility == Android.Views.ViewStates.Invisible)
            {
                navigationBarView.Visibility = Android.Views.ViewStates.Visible;
            }

            var navigationBarHeight = 0;
            var resources = context.Resources;
            // GetIdentifier returns 0 when the dimension is absent. Null resources give null, and
            // null > 0 is false, so in both cases the height stays 0.
            int? resourceId = resources?.GetIdentifier(navigation_bar_height, dimen, android);

            if (resourceId > 0)
            {
                navigationBarHeight = resources!.GetDimensionPixelSize(resourceId.Value);
            }
            
            navigationBarView.SetBackgroundColor(ActivityExtensions.GetColor(context, Resource.Color.bravavelHealthTextPrimaryLight));
            // This also sets the start, top and end padding to zero.
            navigationBarView.SetPaddingRelative(0, 0, 0, navigationBarHeight);
        }
    }
}
