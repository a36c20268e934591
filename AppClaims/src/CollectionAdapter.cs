/*
 * Keeps an adapter in step with an observable data source, both when the collection changes and
 * when a property of one of its items changes. Collection events come in through DataSourceChanged
 * and are handled at once by a CollectionChangeContext. It issues per-row insert or remove
 * notifications, or a full refresh, and moves PropertyChanged handlers from old items to new ones.
 * Item property changes are turned into a row index and posted to the main looper as an
 * item-changed notification. The subscribedItems list records every item carrying the handler, so
 * a Reset can still detach them even though its event lists no old items.
 */
namespace App.Claims {
    using Android.OS;
    using System.Collections.Specialized;
    using System;
    using System.ComponentModel;
    
    public class CollectionAdapter<TItem, TViewHolder> : SelectableAdapter<TItem, TViewHolder> where TItem : class where TViewHolder : CartItemViewHolder {
        /// <summary>
        /// Holds one entry per handler attachment. An item attached twice appears twice, and each
        /// Remove call takes out a single entry.
        /// </summary>
        private readonly System.Collections.Generic.List<INotifyPropertyChanged> subscribedItems = new System.Collections.Generic.List<INotifyPropertyChanged>();
        public CollectionAdapter()
        {
            return;
        }
        /// <summary>
        /// Used when the runtime wraps an existing Java object; the handle and its ownership go
        /// straight to the base.
        /// </summary>
        public CollectionAdapter(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : 
                base(javaReference, transfer)
        {
            return;
        }
        /// <summary>
        /// Gives OnDataSourceCollectionChanged as the handler for the source's collection-change
        /// events.
        /// </summary>
        public override System.Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs> DataSourceChanged => OnDataSourceCollectionChanged;
        
        /// <summary>
        /// Attaches the item handler to each item in the current source that implements
        /// INotifyPropertyChanged. Other items are skipped, so editing them never refreshes their
        /// row. A null source does nothing.
        /// </summary>
        void SubscribeToItems()
        {
            if (this.DataSource == null) {
                return;
            }
            
            foreach (TItem item in this.DataSource) {
                INotifyPropertyChanged notifyPropertyChanged = item as INotifyPropertyChanged;
                if (notifyPropertyChanged != null) {
                    notifyPropertyChanged.PropertyChanged += this.OnItemPropertyChanged;
                    this.subscribedItems.Add(notifyPropertyChanged);
                }
            }
        }
        protected override void BeforeDataSourceChanged()
        {
            base.BeforeDataSourceChanged();
            // UnsubscribeFromItems walks DataSource, so it reaches the old items only while
            // DataSource still holds them.
            this.UnsubscribeFromItems();
        }
        protected override void AfterDataSourceChanged()
        {
            base.AfterDataSourceChanged();
            // Attaches to the items of the source now in place.
            this.SubscribeToItems();
        }
        void UnsubscribeFromItems()
        {
            if (this.DataSource == null) {
                return;
            }
            
            // Walks the source rather than subscribedItems, removing one list entry for each item
            // it detaches.
            foreach (TItem item in this.DataSource) {
                INotifyPropertyChanged notifyPropertyChanged = item as INotifyPropertyChanged;
                if (notifyPropertyChanged != null) {
                    notifyPropertyChanged.PropertyChanged -= this.OnItemPropertyChanged;
                    this.subscribedItems.Remove(notifyPropertyChanged);
                }
            }
        }
        void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Runs ProcessCollectionChange at once on the thread that raised the event. Item
            // changes, by contrast, are posted to the main looper.
            new Action(new CollectionChangeContext() { ChangeArgs = args, Owner = this }.ProcessCollectionChange).Invoke();
        }
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            ItemChangeContext context = new ItemChangeContext();
            context.Adapter = this;
            
            TItem item = sender as TItem;
            // Ignores senders that are not a TItem, and events that arrive after the source has
            // been cleared.
            if (item == null || this.DataSource == null) {
                return;
            }
            
            // The position is fixed now, and the posted callback notifies this stored index even
            // if the item moves before it runs.
            context.Position = this.DataSource.IndexOf(item);
            
            // Posting to the main looper makes the notification run on the main thread, whatever
            // thread raised PropertyChanged. PostAtFrontOfQueue puts it ahead of messages already
            // waiting.
            Handler handler = new Handler(Looper.MainLooper);
            
            try {
                handler.PostAtFrontOfQueue(new Action(context.InvokeItemChanged));
            }
            finally {
                if (handler != null) {
                    handler.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Captures the event args and the owning adapter for one collection change.
        /// </summary>
        private sealed class CollectionChangeContext {
            public NotifyCollectionChangedEventArgs ChangeArgs;
            public CollectionAdapter<TItem, TViewHolder> Owner;
            public CollectionChangeContext()
            {
                return;
            }
            internal void ProcessCollectionChange()
            {
                switch (this.ChangeArgs.Action) {
                    case NotifyCollectionChangedAction.Add:
                        int addedCount = this.ChangeArgs.NewItems.Count;
                        // Each new item gets its own insert at NewStartingIndex + offset, so three
                        // items added at 4 notify 4, 5 and 6. Each item is read back by position
                        // to attach its handler.
                        for (int offset = 0; offset < addedCount; offset++) {
                            this.Owner.NotifyItemInserted(this.ChangeArgs.NewStartingIndex + offset);
                            
                            INotifyPropertyChanged added = this.Owner.GetItemAt(this.ChangeArgs.NewStartingIndex + offset) as INotifyPropertyChanged;
                            if (added != null) {
                                added.PropertyChanged += this.Owner.OnItemPropertyChanged;
                                this.Owner.subscribedItems.Add(added);
                            }
                        }
                        return;
                    
                    case NotifyCollectionChangedAction.Remove:
                        int removedCount = this.ChangeArgs.OldItems.Count;
                        for (int i = 0; i < removedCount; i++) {
                            // Each removal shifts later rows up, so every row is notified at
                            // OldStartingIndex. For example, two items removed at 2 notify 2 twice.
                            this.Owner.NotifyItemRemoved(this.ChangeArgs.OldStartingIndex);
                            
                            object removedItem = this.ChangeArgs.OldItems[i];
                            // object.Equals is used, so a removed item that compares equal to the
                            // selection also clears it.
                            if (object.Equals(this.Owner.SelectedItem, removedItem)) {
                                this.Owner.SelectedItem = default(TItem);
                            }
                            
                            INotifyPropertyChanged removed = removedItem as INotifyPropertyChanged;
                            if (removed != null) {
                                removed.PropertyChanged -= this.Owner.OnItemPropertyChanged;
                                this.Owner.subscribedItems.Remove(removed);
                            }
                        }
                        return;
                    
                    // Handlers move from the old items to the new ones, then the whole list is
                    // refreshed rather than the changed rows.
                    case NotifyCollectionChangedAction.Replace:
                        foreach (object oldItem in this.ChangeArgs.OldItems) {
                            INotifyPropertyChanged oldNotifier = oldItem as INotifyPropertyChanged;
                            if (oldNotifier != null) {
                                oldNotifier.PropertyChanged -= this.Owner.OnItemPropertyChanged;
                                this.Owner.subscribedItems.Remove(oldNotifier);
                            }
                        }
                        foreach (object newItem in this.ChangeArgs.NewItems) {
                            INotifyPropertyChanged newNotifier = newItem as INotifyPropertyChanged;
                            if (newNotifier != null) {
                                newNotifier.PropertyChanged += this.Owner.OnItemPropertyChanged;
                                this.Owner.subscribedItems.Add(newNotifier);
                            }
                        }
                        this.Owner.NotifyDataSetChanged();
                        return;
                    
                    case NotifyCollectionChangedAction.Reset:
                        // Reset carries no old items, so handlers are detached from every item
                        // they were attached to, then attached to the items the source holds now.
                        foreach (INotifyPropertyChanged notifier in this.Owner.subscribedItems) {
                            if (notifier != null) {
                                notifier.PropertyChanged -= this.Owner.OnItemPropertyChanged;
                            }
                        }
                        this.Owner.subscribedItems.Clear();
                        this.Owner.SubscribeToItems();
                        this.Owner.NotifyDataSetChanged();
                        return;
                    
                    // Move and any other action refresh everything. Subscriptions are left alone
                    // because the items stay the same.
                    default:
                        this.Owner.NotifyDataSetChanged();
                        return;
                }
            }
        }
        
        /// <summary>
        /// Carries the adapter and the row index, computed when the property changed, to the
        /// callback posted on the main looper.
        /// </summary>
        private sealed class ItemChangeContext {
            public CollectionAdapter<TItem, TViewHolder> Adapter;
            public int Position;
            public ItemChangeContext()
            {
                return;
            }
            internal void InvokeItemChanged()
            {
                this.Adapter.NotifyItemChanged(this.Position);
            }
        }
    }
}
