/*
 * Binds searchable SuburbInfo results to an Android list that offers a filter. Setting DataSource
 * moves the content-change subscription from the previous results collection to the new one, and
 * Count, the indexer and GetView read those results directly, so a source must be assigned first.
 * The private filter reaches the adapter through a weak reference and, when publishing, triggers
 * NotifyDataSetChanged unless it has been disposed. Disposal detaches the collection by nulling
 * DataSource and disposes the filter before the base runs.
 */
using System;
using Android.Runtime;
using Android.Widget;

namespace App.Claims
{
    public class FilterableItemAdapter : BindableList<SuburbInfo>, IFilterable
    {
        private ISearchableResults<SuburbInfo> items;
        private ItemFilter filter;

        public ISearchableResults<SuburbInfo> DataSource
        {
            get => this.items;
            set
            {
                // Setting the current source again is a no-op, which keeps the subscription
                // single.
                if (this.items == value)
                {
                    return;
                }

                // The old collection's handler is removed before the new one is added.
                if (this.itemsSource != null)
                {
                    this.itemsSource.CollectionChanged -= this.OnContentChanged;
                    this.itemsSource = null;
                }

                this.items = value;
                if (this.items != null)
                {
                    this.itemsSource = this.items.Results;
                }

                if (this.itemsSource != null)
                {
                    this.itemsSource.CollectionChanged += this.OnContentChanged;
                }
            }
        }

        public Filter Filter => this.filter;

        public override int Count => this.DataSource.Results.Count;

        public override SuburbInfo this[int position] => this.DataSource.Results[position];

        public FilterableItemAdapter()
        {
            // The JNI constructor skips this, leaving Filter null for such instances.
            this.filter = new ItemFilter(this);
        }

        public FilterableItemAdapter(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            SuburbInfo view = this.DataSource.Results[position];
            return this.OnGetItem(position, view, convertView);
        }

        protected override void Dispose(bool disposing)
        {
            // Nulling the source through the setter unsubscribes from the results collection.
            this.DataSource = null;
            if (this.filter != null)
            {
                this.filter.Dispose();
                this.filter = null;
            }

            base.Dispose(disposing);
        }

        private class ItemFilter : Filter
        {
            /// <summary>
            /// Weak so that a pending filter does not keep the adapter from being collected.
            /// </summary>
            private readonly WeakReference<FilterableItemAdapter> adapterReference;
            private bool isDisposed;

            public ItemFilter(FilterableItemAdapter adapter)
            {
                this.adapterReference = new WeakReference<FilterableItemAdapter>(adapter);
            }

            public ItemFilter(nint javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            protected override void Dispose(bool disposing)
            {
                this.isDisposed = true;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Ignores the constraint: returns Count equal to the adapter's row count, with an
            /// array of that many null slots, or Count 0 when the adapter is gone.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                if (this.adapterReference == null || !this.adapterReference.TryGetTarget(out var adapter))
                {
                    return new FilterResults
                    {
                        Count = 0,
                        Values = null,
                    };
                }

                Java.Lang.Object[] resultsObj = new Java.Lang.Object[adapter.Count];

                return new FilterResults
                {
                    Values = resultsObj,
                    Count = resultsObj.Length,
                };
            }

            /// <summary>
            /// Android calls this on the UI thread after PerformFiltering.
            /// </summary>
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                if (this.adapterReference == null || !this.adapterReference.TryGetTarget(out var adapter))
                {
                    return;
                }

                // Stops a disposed filter from touching the adapter.
                if (!this.isDisposed)
                {
                    adapter.NotifyDataSetChanged();
                }
            }
        }
    }
}
