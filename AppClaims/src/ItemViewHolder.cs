/*
 * A view holder that adds an action button and a content layout to ItemViewHolder2; callers assign
 * both properties after construction. On Dispose, each view's click listener is cleared before the
 * view itself is disposed.
 */
using Android.Widget;

namespace App.Claims
{
    public class ItemViewHolder : ItemViewHolder2
    {
        public ItemViewHolder(Android.Views.View itemView)
            : base(itemView)
        {
        }

        public ItemViewHolder(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Button ActionButton { get; set; }

        public RelativeLayout ContentLayout { get; set; }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.ActionButton != null)
                {
                    this.ActionButton.SetOnClickListener(null);
                }

                if (this.ActionButton != null)
                {
                    this.ActionButton.Dispose();
                }

                // The properties are nulled even when already null, so a repeated Dispose finds
                // nothing to release.
                this.ActionButton = null;
                if (this.ContentLayout != null)
                {
                    this.ContentLayout.SetOnClickListener(null);
                }

                if (this.ContentLayout != null)
                {
                    this.ContentLayout.Dispose();
                }

                this.ContentLayout = null;
            }

            base.Dispose(disposing);
        }
    }
}
