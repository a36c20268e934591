namespace App.Claims
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Threading;
    using Android.Content;
    using Android.Views;
    using AndroidX.RecyclerView.Widget;

    /// <summary>
    /// <see cref="RecyclerView.Adapter"/> for list data sources.
    /// </summary>
    /// <typeparam name="TDataSource">List data item type.</typeparam>
    /// <typeparam name="TViewHolder">View holder type.</typeparam>
    public class BindingAdapter<TDataSource, TViewHolder>
        : RecyclerView.Adapter, INotifyPropertyChanged
        where TViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Raised through PropertyChanged and must match the SelectedItem property name, or
        /// listeners bound to that name miss the change.
        /// </summary>
        private const string SelectedItemPropertyName = "SelectedItem";

        private IList<TDataSource> dataSource;
        /// <summary>
        /// Cached cast of the current list so the DataSource setter can unsubscribe from the
        /// previous one. It is null when the list does not raise CollectionChanged.
        /// </summary>
        private INotifyCollectionChanged dataSourceNotifyCollectionChanged;

        private View selectedView;
        private TDataSource selectedItem;

        /// <summary>
        /// Keep track of view holders in order to dispose.
        /// </summary>
        private readonly LinkedList<RecyclerView.ViewHolder> viewHolders = new LinkedList<RecyclerView.ViewHolder>();
        /// <summary>
        /// -1 means nothing has been clicked yet. It is passed to ItemSelectedAction as the
        /// previous position on the first click.
        /// </summary>
        private int selectedPosition = -1;

        private PropertyChangedEventHandler propertyChangedEventHandler;
        private EventHandler selectionChangedEventHandler;
        private readonly Action<object, NotifyCollectionChangedEventArgs> dataSourceChangedEventHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingAdapter{TDataSource, TViewHolder}"/> class.
        /// </summary>
        public BindingAdapter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingAdapter{TDataSource, TViewHolder}"/> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        /// <param name="transfer">Transfer.</param>
        public BindingAdapter(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: the delegate is rebuilt from a snapshot and swapped in only if no
                // other thread changed the field meanwhile, otherwise it retries, so concurrent
                // subscriptions are never lost.
                for (;;)
                {
                    var comparand = this.propertyChangedEventHandler;
                    var value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    if (Interlocked.CompareExchange(ref this.propertyChangedEventHandler, value2, comparand) == comparand)
                    {
                        break;
                    }
                }
            }

            remove
            {
                // Same retry loop for removal. Removing a handler that was never added leaves the
                // field as it was.
                for (;;)
                {
                    var comparand = this.propertyChangedEventHandler;
                    var value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    if (Interlocked.CompareExchange(ref this.propertyChangedEventHandler, value2, comparand) == comparand)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when selection changes.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                // Same compare-and-swap pattern as PropertyChanged.
                for (;;)
                {
                    var comparand = this.selectionChangedEventHandler;
                    var value2 = (EventHandler)Delegate.Combine(comparand, value);
                    if (Interlocked.CompareExchange(ref this.selectionChangedEventHandler, value2, comparand) == comparand)
                    {
                        break;
                    }
                }
            }

            remove
            {
                for (;;)
                {
                    var comparand = this.selectionChangedEventHandler;
                    var value2 = (EventHandler)Delegate.Remove(comparand, value);
                    if (Interlocked.CompareExchange(ref this.selectionChangedEventHandler, value2, comparand) == comparand)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets action called when the data source changes.
        /// </summary>
        public virtual Action<object, NotifyCollectionChangedEventArgs> DataSourceChanged
        {
            get
            {
                return this.dataSourceChangedEventHandler;
            }
        }

        /// <summary>
        /// Gets or sets bindable action for binding TViewHolder to TDataSource.
        /// </summary>
        public Action<TViewHolder, TDataSource, int> BindViewHolderAction { get; set; }

        /// <summary>
        /// Gets or sets the view resource identifier for <see cref="RecyclerView.ViewHolder"/> creation.
        /// </summary>
        public int ItemLayoutResource { get; set; }

        /// <summary>
        /// Gets or sets bindable action for view holder selection.
        /// </summary>
        public Action<int, View, int, View> ItemSelectedAction { get; set; }

        /// <summary>
        /// Gets or sets bindable action to handle view holder disposing.
        /// </summary>
        public Action<RecyclerView.ViewHolder> ViewHolderDisposingAction { get; set; }

        /// <summary>
        /// Gets or sets function called when a new view is needed.
        /// </summary>
        public Func<ViewGroup, int, TViewHolder> ViewHolderFactory { get; set; }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>Data source.</value>
        public virtual IList<TDataSource> DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                // Assigning the same list again, or null over null, does nothing: no
                // resubscription, no hooks and no refresh.
                if (Equals(this.dataSource, value))
                {
                    return;
                }

                // Unsubscribe from the old list first, or it keeps raising changes into this
                // adapter and keeps it reachable.
                if (this.dataSourceNotifyCollectionChanged != null)
                {
                    this.dataSourceNotifyCollectionChanged.CollectionChanged -= this.OnDataSourceCollectionChanged;
                }

                // The hook runs while dataSource still holds the old list. AfterDataSourceChanged
                // runs once the new list is stored and subscribed.
                this.BeforeDataSourceChanged();
                this.dataSource = value;
                this.dataSourceNotifyCollectionChanged = value as INotifyCollectionChanged;
                if (this.dataSourceNotifyCollectionChanged != null)
                {
                    this.dataSourceNotifyCollectionChanged.CollectionChanged += this.OnDataSourceCollectionChanged;
                }

                this.AfterDataSourceChanged();

                // No refresh is posted when the list is set to null, as Dispose does. ItemCount
                // then reports 0 without a notification.
                if (value != null)
                {
                    try
                    {
                        // On the main thread MAUI runs this immediately, which is when the catch
                        // can see a disposed adapter. From other threads the call is queued.
                        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(this.NotifyDataSetChanged);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gets the total number of items in the data source.
        /// </summary>
        /// <value>The number of items.</value>
        public override int ItemCount
        {
            // A null list counts as empty, so the RecyclerView shows nothing rather than failing.
            get { return this.DataSource?.Count ?? 0; }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public TDataSource SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // Equal values raise nothing. Setting default clears the selection and does raise
                // both events.
                if (Equals(this.selectedItem, value))
                {
                    return;
                }

                this.selectedItem = value;
                // PropertyChanged is raised before SelectionChanged, so SelectionChanged handlers
                // already read the new SelectedItem.
                this.RaisePropertyChanged(SelectedItemPropertyName);
                this.OnSelectionChanged();
            }
        }

        /// <summary>
        /// Gets item at index.
        /// </summary>
        /// <param name="index">Index.</param>
        public TDataSource GetItemAt(int index)
        {
            // No bounds or null check. An index outside the list, or a null list, throws.
            return this.dataSource[index];
        }

        /// <summary>
        /// Binds the view holder.
        /// </summary>
        /// <param name="viewHolder">View holder to bind.</param>
        /// <param name="position">Index of the element.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // The check runs on every bind, so a missing action shows up when the first row is
            // displayed, not when the adapter is set.
            if (this.BindViewHolderAction == null)
            {
                throw new InvalidOperationException("Need to pass BindActionFunction to Constructor if BindModel is to be used.");
            }

            // position indexes the list directly, so the list must hold what the RecyclerView was
            // last notified about.
            this.BindViewHolderAction((TViewHolder)viewHolder, this.dataSource[position], position);
        }

        /// <summary>
        /// Creates a view for the element at the specified position.
        /// </summary>
        /// <param name="parent">Parent View.</param>
        /// <param name="viewType">Type of View.</param>
        /// <returns>View holder.</returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            TViewHolder viewHolder;
            // A non-zero layout resource takes priority over ViewHolderFactory. 0 means no
            // resource is set.
            if (this.ItemLayoutResource != 0)
            {
                var type = typeof(TViewHolder);
                // Only a public constructor taking exactly one View parameter is found.
                var constructor = type.GetConstructor(new Type[] { typeof(View) });
                if (constructor == null)
                {
                    throw new InvalidOperationException("ViewHolder must have a constructor with a view parameter. " + type.FullName);
                }

                // attachToRoot is false because the RecyclerView attaches item views itself.
                // parent only supplies the layout parameters.
                var itemView = LayoutInflater.From(parent.Context).Inflate(this.ItemLayoutResource, parent, false);
                viewHolder = constructor.Invoke(new object[] { itemView }) as TViewHolder;
                // Clicks on these holders are routed to OnItemClicked so the adapter tracks the
                // selection.
                if (viewHolder is ItemViewHolder2 observableVH)
                {
                    // set the selection changed actions.
                    observableVH.BoundViewSelectionChangedAction = this.OnItemClicked;
                }
            }
            else
            {
                if (this.ViewHolderFactory == null)
                {
                    throw new InvalidOperationException("Can't call OnCreateViewHolder because there is no ViewResource or OnCreateViewHolder function defined. Make sure to set one of these on the adapter to use RecyclerView.");
                }

                viewHolder = this.ViewHolderFactory(parent, viewType);
            }

            // A null holder is returned as it is but is never tracked for disposal.
            if (viewHolder != null)
            {
                // Every created holder is kept here until Dispose. Holders the RecyclerView
                // recycles are not removed.
                this.viewHolders.AddLast(viewHolder);
            }

            return viewHolder;
        }

        /// <summary>
        /// Raises the selection changed event.
        /// </summary>
        private void OnSelectionChanged()
        {
            var handler = this.selectionChangedEventHandler;

            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = this.propertyChangedEventHandler;

            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the data source collection changed event.
        /// </summary>
        [SuppressMessage("MyBravavel", "RS0030 : Do not used banned APIs", Justification = "Overriden symbol intercepted by RS0030")]
        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            void OnCollectionChanged()
            {
                try
                {
                    // Queued to the main thread, so it runs after the handler returns and the
                    // indices in e are applied at that later point.
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            // One insert notification per new item, counting up from
                            // NewStartingIndex. For example, 3 items at index 5 notify 5, 6 and 7.
                            var newItemsCount = e.NewItems.Count;
                            for (var currentNewItemIndex = 0; currentNewItemIndex < newItemsCount; currentNewItemIndex++)
                            {
                                this.NotifyItemInserted(e.NewStartingIndex + currentNewItemIndex);
                            }

                            break;

                        case NotifyCollectionChangedAction.Remove:
                            var oldItemsCount = e.OldItems.Count;
                            TDataSource oldItem;
                            for (var currentOldItemIndex = 0; currentOldItemIndex < oldItemsCount; currentOldItemIndex++)
                            {
                                oldItem = (TDataSource)e.OldItems[currentOldItemIndex];
                                this.NotifyItemRemoved(e.OldStartingIndex);

                                // if the selected item was removed, then remove it from the selected item.
                                var isSelectedItemAtIndex = object.Equals(this.SelectedItem, oldItem);
                                // Only SelectedItem is cleared. selectedPosition and selectedView
                                // keep their values.
                                if (isSelectedItemAtIndex)
                                {
                                    this.SelectedItem = default(TDataSource);
                                }
                            }

                            break;

                        // Replace, Move and Reset fall back to a full refresh.
                        default:
                            this.NotifyDataSetChanged();
                            break;
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            }

            // A derived class that returns a non-null action takes over completely: no item
            // notifications are queued and a removed selection is not cleared.
            if (this.DataSourceChanged != null)
            {
                this.DataSourceChanged(sender, e);
                return;
            }

            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(OnCollectionChanged);
        }

        /// <summary>
        /// Raises the selection changed events.
        /// </summary>
        /// <param name="viewHolderPosition">View Holder position.</param>
        /// <param name="selectedView">Selected view.</param>
        public void OnItemClicked(int viewHolderPosition, View selectedView)
        {
            // The previous position and view are passed before being replaced. Without
            // ItemSelectedAction they are never updated and selectedPosition stays -1.
            if (this.ItemSelectedAction != null)
            {
                this.ItemSelectedAction(
                    this.selectedPosition,
                    this.selectedView,
                    viewHolderPosition,
                    selectedView);
                this.selectedPosition = viewHolderPosition;
                this.selectedView = selectedView;
            }

            if (this.dataSource != null)
            {
                // SelectedItem is updated whether or not ItemSelectedAction is set. Positions at
                // or past Count are ignored.
                if (this.dataSource.Count > viewHolderPosition)
                {
                    this.SelectedItem = this.dataSource[viewHolderPosition];
                }
            }
        }

        /// <summary>
        /// Disposes the specified disposing flag.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // remove the handler.
            this.DataSource = null;

            // Dispose of any remaining viewholders.
            foreach (var holder in this.viewHolders)
            {
                // The hook runs before the holder is disposed, so it can still reach the holder's
                // views.
                this.OnViewHolderDisposing(holder);
                if (holder != null)
                {
                    holder.Dispose();
                }
            }

            // The holders are released whatever the value of disposing. Setting DataSource to null
            // above has already unsubscribed from the list without posting a refresh.
            this.viewHolders.Clear();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Allows derivations to handle disposing of viewholders.
        /// </summary>
        /// <param name="viewHolder">View Holder being disposed.</param>
        protected virtual void OnViewHolderDisposing(RecyclerView.ViewHolder viewHolder)
        {
            // Derived types that override this without calling base skip
            // ViewHolderDisposingAction.
            this.ViewHolderDisposingAction?.Invoke(viewHolder);
        }

        /// <summary>
        /// Notifies when the data source is about to change.
        /// </summary>
        protected virtual void BeforeDataSourceChanged()
        {
        }

        /// <summary>
        /// Notifies after the data source changes.
        /// </summary>
        protected virtual void AfterDataSourceChanged()
        {
        }
    }
}
