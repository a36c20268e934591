/*
 * Extension methods turn a bool into an Android ViewStates value, each choosing which truth value
 * hides the view and whether hiding is Gone or Invisible.
 */
using Android.Views;

namespace App.Claims
{
    public static partial class ViewStateExtensions
    {
        public static ViewStates ToVisibilityGoneWhenFalse(this bool boolean)
        {
            return (boolean) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Invisible hides the view but keeps its layout space, unlike Gone.
        /// </summary>
        public static ViewStates ToVisibilityInvisibleWhenTrue(this bool boolean)
        {
            return (boolean == true) ? ViewStates.Invisible : ViewStates.Visible;
        }

        public static ViewStates ToVisibilityGoneWhenTrue(this bool boolean)
        {
            return (boolean) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
