/*
 * Adapter over a list of strings whose row views come from a caller-supplied factory; when a row
 * is a CheckedTextView, the selected row is marked. Its filter never narrows the list: it reports
 * the full item count and asks the adapter to refresh, so a view filtering through it keeps every
 * item. The filter holds the adapter weakly and stops acting once the adapter is disposed.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Claims
{
    public class SpinnerAdapter : BaseAdapter<string>, IFilterable
    {
        private Filter filter;
        /// <summary>
        /// Receives the position, the item text and the view to reuse, and returns the row view; it
        /// must be set before any call to GetView.
        /// </summary>
        private Func<int, string, View, View> viewFactory;
        private IList<string> items;
        private bool isDisposed;
        public Func<int, string, View, View> ViewFactory
        {
            get { return this.viewFactory; }
            set
            {
                this.viewFactory = value;
            }
        }

        /// <summary>
        /// -1 means no selection, so no row is checked.
        /// </summary>
        public int SelectedPosition = -1;
        public SpinnerAdapter()
        {
            this.IsDisposed = false;
            // Only this constructor creates the filter; an adapter built from a Java handle has
            // none.
            this.filter = new SpinnerAdapter.SpinnerAdapterFilter(this);
        }

        public SpinnerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public IList<string> Items
        {
            get { return this.items; }
            set
            {
                this.items = value;
            }
        }

        public bool IsDisposed
        {
            get { return this.isDisposed; }
            private set
            {
                this.isDisposed = value;
            }
        }

        public override int Count
        {
            get
            {
                // Items must be assigned before the count is read.
                return this.Items.Count;
            }
        }

        public Filter Filter => this.filter;

        /// <summary>
        /// ElementAt looks the item up by index and throws for a position outside the list.
        /// </summary>
        public override string this[int position] => System.Linq.Enumerable.ElementAt<string>(
                this.Items,
                position);

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var itemValue = this.Items[position];
            var view = this.ViewFactory(position, itemValue, convertView);
            if (view is CheckedTextView checkedTextView)
            {
                checkedTextView.Checked = this.SelectedPosition == position;
            }

            return view;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag is set before the base dispose, so later filter callbacks skip this
            // adapter.
            this.IsDisposed = true;
            base.Dispose(disposing);
        }

        private class SpinnerAdapterFilter : Filter
        {
            private readonly System.WeakReference<SpinnerAdapter> adapterReference;
            public SpinnerAdapterFilter(SpinnerAdapter adapter)
            {
                // A weak reference, so the filter does not keep the adapter alive.
                this.adapterReference = new System.WeakReference<SpinnerAdapter>(adapter);
            }

            protected override FilterResults PerformFiltering(
            Java.Lang.ICharSequence constraint)
            {
                SpinnerAdapter target;
                if (!(this.adapterReference.TryGetTarget(out target) && !target.IsDisposed))
                {
                    // Empty results when the adapter is gone or disposed.
                    return new FilterResults();
                }

                // The constraint is ignored; the array holds no items, and only its length carries
                // the item count.
                var values = new Java.Lang.Object[target.Count];
                return new FilterResults()
                {
                    Values = (Java.Lang.Object)values,

                    Count = values.Length
                };
            }

            protected override void PublishResults(
            Java.Lang.ICharSequence constraint,
            FilterResults results)
            {
                SpinnerAdapter target;
                if (this.adapterReference.TryGetTarget(out target) && !target.IsDisposed)
                {
                    target.NotifyDataSetChanged();
                }
            }
        }
    }
}
