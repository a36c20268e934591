namespace App.Claims
{
    using Android.App;
    using Android.Views;

    /// <summary>
    /// Extension methods for activities.
    /// </summary>
    public static partial class ActivityExtensions
    {
        /// <summary>
        /// Gets the content view.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>Root view content layout.</returns>
        public static ViewGroup GetContentView(this Activity context)
        {
            // This looks up the window's content frame, which holds the layout set by
            // SetContentView; it can be null before a layout is set.
            return context.FindViewById<ViewGroup>(Android.Resource.Id.Content);
        }
    }
}
