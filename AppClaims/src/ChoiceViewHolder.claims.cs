/*
 * Adds an untyped Item slot and four more lookup names to the row holder; each one passes straight
 * through to the cached FindView.
 */
using Android.Views;

namespace App.Claims
{
    public partial class ChoiceViewHolder
    {
        public object Item { get; set; }

        public T FindViewById<T>(int id)
            where T : View => this.FindView<T>(id);

        public T FindCachedView<T>(int id)
            where T : View => this.FindView<T>(id);

        public T FindCachedViewById<T>(int id)
            where T : View => this.FindView<T>(id);

        public T VisibilityFindViewById<T>(int id)
            where T : View => this.FindView<T>(id);
    }
}
