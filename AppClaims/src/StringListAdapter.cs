/*
 * Supplies a list of strings to a list view, building each row through a factory set by the caller
 * and checking the row whose position equals SelectedIndex. Its filter never removes items: it
 * reports as many results as the adapter has items, then asks the adapter to redraw. Filtering
 * therefore only refreshes the list while all items stay visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace App.Claims
{
    /// <summary>
    /// Adapter for a list of strings.
    /// </summary>
    public class StringListAdapter : BaseAdapter<string>, IFilterable
    {
        /// <summary>
        /// The filter holds only a weak reference back to this adapter, so it does not keep the
        /// adapter alive.
        /// </summary>
        WeakAdapterFilter filter;
        Func<int, string, View, View> viewFactory;

        /// <summary>
        /// The factory receives the position, the string and the recycled view, and returns the row
        /// view. It must be set before any row is requested.
        /// </summary>
        public Func<int, string, View, View> ViewFactory
        {
            get { return this.viewFactory;  }
            set { this.viewFactory = value; }
        }

        /// <summary>
        /// This is the position shown as checked. The default of -1 matches no position, so no row
        /// starts checked.
        /// </summary>
        public int SelectedIndex = -1;

        public StringListAdapter()
        {
            this.IsDisposed = false;
            this.filter = new WeakAdapterFilter(this);
        }

        public StringListAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public IList<string> Items { get; set; }

        public bool IsDisposed { get; private set; }

        public override int Count
        {
            get
            {
                // Items must be assigned before the count is read.
                return this.Items.Count;
            }
        }

        public Filter Filter
        {
            get
            {
                return this.filter;
            }
        }

        public override string this[int position]
        {
            get
            {
                return this.Items.ElementAt(position);
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            string item = this.Items[position];
            // The factory decides whether convertView is reused or a new view is built.
            View view = this.ViewFactory(position, item, convertView);
            CheckedTextView textView = view as CheckedTextView;
            if (textView != null)
            {
                // Only CheckedTextView rows show the selection; other views are returned
                // unchanged.
                textView.Checked = this.SelectedIndex == position;
            }

            return view;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag is set before the base call, so a filter pass still running on its worker
            // thread sees the adapter as gone and skips it.
            this.IsDisposed = true;
            base.Dispose(disposing);
        }

        private class WeakAdapterFilter : Filter
        {
            private readonly System.WeakReference<StringListAdapter> weakRef;

            public WeakAdapterFilter(StringListAdapter adapter)
            {
                this.weakRef = new System.WeakReference<StringListAdapter>(adapter);            
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                StringListAdapter adapter;
                if (!this.weakRef.TryGetTarget(out adapter) || adapter.IsDisposed)
                {
                    // Returns empty results when the adapter has been collected or disposed.
                    return new FilterResults();
                }

                // The array holds only nulls and just its length matters. For example, five items
                // give a result count of 5.
                Java.Lang.Object[] values = new Java.Lang.Object[adapter.Count];
                return new FilterResults { Values = values, Count = values.Length };
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                StringListAdapter adapter;
                if (this.weakRef.TryGetTarget(out adapter) && !adapter.IsDisposed)
                {
                    // Redraws the list from the unchanged Items.
                    adapter.NotifyDataSetChanged();
                }
            }
        }
    }
}
