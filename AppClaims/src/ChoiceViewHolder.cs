/*
 * A recycler row holder that looks up each child view by id once, caches it, and forwards row
 * clicks together with the row's adapter position. Every click property of the partial class reads
 * and writes the single ItemClicked delegate, and every lookup method goes through FindView.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    /// <summary>
    /// Row holder that finds its child views by id and reports a click on the row with its position.
    /// </summary>
    public partial class ChoiceViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Caches lookups per id, including misses, so a missing id is searched only once.
        /// </summary>
        private readonly Dictionary<int, View> views = new Dictionary<int, View>();

        public ChoiceViewHolder(View itemView)
            : base(itemView)
        {
            itemView.Click += this.OnItemViewClick;
        }

        /// <summary>
        /// The Android runtime uses this constructor when it rewraps a Java object; on this path no
        /// click handler is attached.
        /// </summary>
        protected ChoiceViewHolder(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Action<int, View> ItemClicked { get; set; }

        public Action<int, View> ClickAction
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public T FindView<T>(int id)
            where T : View
        {
            if (!this.views.TryGetValue(id, out View view))
            {
                view = this.ItemView.FindViewById<View>(id);
                this.views[id] = view;
            }

            // Returns null when the view is absent or is not a T.
            return view as T;
        }

        public T GetView<T>(int id)
            where T : View => this.FindView<T>(id);

        public T Get<T>(int id)
            where T : View => this.FindView<T>(id);

        protected override void Dispose(bool disposing)
        {
            // Detaching the handler and clearing the cache happen only on explicit disposal.
            if (disposing && this.ItemView != null)
            {
                this.ItemView.Click -= this.OnItemViewClick;
                this.views.Clear();
            }

            base.Dispose(disposing);
        }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            // AdapterPosition can be -1, meaning no position, while the row is being removed.
            this.ItemClicked?.Invoke(this.AdapterPosition, this.ItemView);
        }
    }
}
