/*
 * Converts a boolean into an Android view visibility state with bool extension methods, hiding
 * with either Gone or Invisible depending on the method chosen.
 */
using Android.Views;

namespace App.Claims
{
    public static partial class ViewStateExtensions
    {
        public static ViewStates ToGoneIfFalse(this bool value)
        {
            return value == false ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Invisible still reserves the view's layout space, while Gone removes it.
        /// </summary>
        public static ViewStates ToInvisibleIfTrue(this bool value)
        {
            return value == false ? ViewStates.Visible : ViewStates.Invisible;
        }

        public static ViewStates ToGoneIfTrue(this bool value)
        {
            return value == false ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
