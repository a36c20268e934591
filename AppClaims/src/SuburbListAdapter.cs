namespace App.Claims
{
    using Android.Views;
    using Android.Widget;
    using System;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Maui.ApplicationModel;

    /// <summary>
    /// Base adapter that supports spinner view. This now exists to support derived types with
    /// types other than just string.
    /// </summary>
    /// <typeparam name="T">The data source type.</typeparam>
    public abstract class SuburbListAdapter<T> : BaseAdapter<T>
    {
        /// <summary>
        /// Gets or sets the sender object of the event.
        /// </summary>
        protected INotifyCollectionChanged CollectionSource { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuburbListAdapter{T}"/> class.
        /// </summary>
        protected SuburbListAdapter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuburbListAdapter{T}"/> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        /// <param name="transfer">Transfer.</param>
        protected SuburbListAdapter(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
        : base(handle, transfer)
        {
        }

        /// <summary>
        /// Fires when the list changes.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        [SuppressMessage("MyBravavel", "RS0030 : Do not used banned APIs", Justification = "Overriden symbol intercepted by RS0030")]
        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change, including single adds and removes, triggers a full refresh
            // routed through the override below.
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Tells the spinner that the view needs to refresh and update what data it displays.
        /// </summary>
        [SuppressMessage("MyBravavel", "RS0030 : Do not used banned APIs", Justification = "Overriden symbol intercepted by RS0030")]
        public override void NotifyDataSetChanged()
        {
            // Called on the main thread, MAUI runs this at once. From other threads it is queued.
            // Calling base inside the lambda avoids re-entering this override.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => base.NotifyDataSetChanged());
        }

        /// <summary>
        /// Gets or sets a function to be called after the item has been selected.
        /// </summary>
        /// <value>The get item list event function.</value>
        public Func<int, T, View, View> DropDownViewFactory { get; set; }

        /// <summary>
        /// Gets the ID of the row as defined by the index.
        /// </summary>
        /// <returns>The item identifier.</returns>
        /// <param name="position">The index of the item.</param>
        public override long GetItemId(int position)
        {
            // Ids equal positions, so they shift when items are inserted or removed. For example,
            // the item at 3 gets id 4 after an insert before it.
            return position;
        }

        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        /// <param name="disposing">Is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Clears the factory so whatever its delegate captures is not held by a disposed
            // adapter.
            this.DropDownViewFactory = null;
            base.Dispose(disposing);
        }
    }
}
