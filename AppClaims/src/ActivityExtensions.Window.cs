namespace App.Claims
{
    using Android.App;
    using Android.Views;

    public static partial class ActivityExtensions
    {
        /// <summary>
        /// Keeps the screen's content out of screenshots and the recent-apps preview, as the app's other screens do.
        /// </summary>
        public static void ConfigureWindow(this Activity activity) => activity.Window?.AddFlags(WindowManagerFlags.Secure);
    }
}
