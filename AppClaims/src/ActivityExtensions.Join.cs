global using ActivityUtils = App.Claims.ActivityExtensions;

namespace App.Claims
{
    using Android.App;
    using Android.Views;

    /// <summary>
    /// The other version's names (its ActivityUtils) for the activity's content view.
    /// </summary>
    public static partial class ActivityExtensions
    {
        public static ViewGroup GetRootView(this Activity context) => GetContentView(context);

        public static ViewGroup GetBubbleRootView(this Activity context) => GetContentView(context);
    }
}
