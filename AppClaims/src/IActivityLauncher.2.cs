using Android.Content;

namespace App.Claims
{
    /// <summary>
    /// Launches activities.
    /// </summary>
    public interface IActivityLauncher
    {
        /// <summary>
        /// Shows the activity.
        /// </summary>
        /// <param name="intent">The intent.</param>
        void ShowActivity(Intent intent);
    }
}
