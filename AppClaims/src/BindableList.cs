/*
 * Base for Android list adapters over items of type T. Each row view comes from a delegate that
 * derived adapters call through OnGetItem, and a collection-change handler tells the list to
 * redraw.
 */
using System;
using System.Collections.Specialized;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// List adapter whose rows come from a view factory and which refreshes on every change of its
    /// source collection.
    /// </summary>
    public abstract class BindableList<T> : BaseAdapter<T>
    {
        protected INotifyCollectionChanged itemsSource;

        protected BindableList()
        {
        }

        protected BindableList(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Takes the position, the item and the recycled view, and returns the row to show.
        /// </summary>
        public Func<int, T, View, View> ItemViewFactory { get; set; }

        /// <summary>
        /// This property and _getView read and write the same delegate as ItemViewFactory, so
        /// setting any one of them replaces it for all three.
        /// </summary>
        public Func<int, T, View, View> PlainTextItemTemplateSelector
        {
            get => this.ItemViewFactory;
            set => this.ItemViewFactory = value;
        }

        public Func<int, T, View, View> _getView
        {
            get => this.ItemViewFactory;
            set => this.ItemViewFactory = value;
        }

        /// <summary>
        /// The id is the position, so an item's id changes when items before it are inserted or
        /// removed.
        /// </summary>
        public override long GetItemId(int position) => position;

        /// <summary>
        /// Returns null when no factory has been set.
        /// </summary>
        protected View OnGetItem(int position, T item, View convertView) => this.ItemViewFactory?.Invoke(position, item, convertView);

        /// <summary>
        /// Matches the CollectionChanged handler signature so derived adapters can attach it. Any
        /// kind of change, even one item, redraws the whole list.
        /// </summary>
        protected void OnContentChanged(object sender, NotifyCollectionChangedEventArgs e) => this.NotifyDataSetChanged();
    }
}
