/*
 * Adapts a searchable set of TreatmentItem2 results to an Android list that supports filtering.
 * Assigning DataSource subscribes the adapter's change handler to the results collection, so edits
 * to that collection reach the base list. Count, the indexer and GetView all read
 * DataSource.Results, so DataSource must be set before they are used. The nested filter holds the
 * adapter only weakly and, after a filter pass, asks it to redraw unless the filter was disposed.
 * Dispose clears DataSource to detach the handler, then disposes the filter before the base
 * cleanup.
 */
using System;
using Android.Runtime;
using Android.Widget;

namespace App.Claims
{
    public partial class FilterableCollectionAdapter : BindableList<TreatmentItem2>, IFilterable
    {
        private ISearchableResults<TreatmentItem2> items;
        private CollectionItemFilter filter;

        public ISearchableResults<TreatmentItem2> DataSource
        {
            get => this.items;
            set
            {
                // Assigning the same source again returns early, so the handler is never attached
                // twice to one collection.
                if (this.items == value)
                {
                    return;
                }

                // Detach from the old collection first; otherwise its changes would keep reaching
                // this adapter.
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

        public override TreatmentItem2 this[int position] => this.DataSource.Results[position];

        public FilterableCollectionAdapter()
        {
            // Only this constructor creates the filter, so an adapter built through the JNI
            // constructor has a null Filter.
            this.filter = new CollectionItemFilter(this);
        }

        public FilterableCollectionAdapter(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            TreatmentItem2 view = this.DataSource.Results[position];
            return this.OnGetItem(position, view, convertView);
        }

        protected override void Dispose(bool disposing)
        {
            // Goes through the setter so the CollectionChanged handler comes off the results
            // collection.
            this.DataSource = null;
            if (this.filter != null)
            {
                this.filter.Dispose();
                this.filter = null;
            }

            base.Dispose(disposing);
        }

        private class CollectionItemFilter : Filter
        {
            /// <summary>
            /// Held weakly so the filter does not keep the adapter alive.
            /// </summary>
            private readonly WeakReference<FilterableCollectionAdapter> adapterReference;
            private bool isDisposed;

            public CollectionItemFilter(FilterableCollectionAdapter adapter)
            {
                this.adapterReference = new WeakReference<FilterableCollectionAdapter>(adapter);
            }

            public CollectionItemFilter(nint javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            protected override void Dispose(bool disposing)
            {
                this.isDisposed = true;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Android runs this on a worker thread. The constraint is not read, and the result is
            /// an array of empty slots sized to the adapter's Count: five rows give Count 5 and
            /// five null entries.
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

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                if (this.adapterReference == null || !this.adapterReference.TryGetTarget(out var adapter))
                {
                    return;
                }

                // No redraw once the filter has been disposed, even if a pass was still in flight.
                if (!this.isDisposed)
                {
                    adapter.NotifyDataSetChanged();
                }
            }
        }
    }
}
