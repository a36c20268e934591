/*
 * Android list adapter whose rows are drawn by caller-supplied delegates, not by a subclass.
 * Collection, Items and DataSource are one property under three names. Setting any of them swaps
 * the backing list, moves the change subscription from the old observable list to the new one, and
 * refreshes the view. After that, every change raised by an observable list triggers a full
 * refresh, and disposing the adapter detaches it from the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// List adapter over a collection: Generator builds each row, Regeneration each drop-down row; an
    /// observable collection's changes refresh the list.
    /// </summary>
    public class ManagedList<TItem> : BaseAdapter<TItem>
    {
        private IList<TItem> collection;

        public IList<TItem> Collection
        {
            get => this.collection;
            set
            {
                // Unsubscribing first stops a replaced list from refreshing this adapter later.
                if (this.collection is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= this.OnCollectionChanged;
                }

                this.collection = value;
                if (this.collection is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += this.OnCollectionChanged;
                }

                // Refreshes even when the new list is null or not observable, so the view matches
                // Count at once.
                this.NotifyDataSetChanged();
            }
        }

        public IList<TItem> Items
        {
            get => this.Collection;
            set => this.Collection = value;
        }

        public IList<TItem> DataSource
        {
            get => this.Collection;
            set => this.Collection = value;
        }

        /// <summary>
        /// Called with the position, the item and the recycled view, which may be null. It must be
        /// set before the list draws rows, because GetView calls it directly.
        /// </summary>
        public Func<int, TItem, View, View> Generator { get; set; }

        /// <summary>
        /// Optional: drop-down rows fall back to Generator when this is null.
        /// </summary>
        public Func<int, TItem, View, View> Regeneration { get; set; }

        public Action<TItem> ItemSelected { get; set; }

        /// <summary>
        /// A null collection counts as zero rows.
        /// </summary>
        public override int Count => this.collection?.Count ?? 0;

        public override TItem this[int position] => this.collection[position];

        /// <summary>
        /// Ids are positions, so an item's id changes when it moves.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
            => this.Generator(position, this.collection[position], convertView);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            => (this.Regeneration ?? this.Generator)(position, this.collection[position], convertView);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the setter unsubscribes from an observable list, so that list no
                // longer holds a delegate pointing back at this adapter.
                this.Collection = null;
            }

            base.Dispose(disposing);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => this.NotifyDataSetChanged();
    }
}
