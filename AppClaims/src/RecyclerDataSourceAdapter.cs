/*
 * Keeps a RecyclerView in step with an observable data source and with property changes on its
 * items. Collection change notices become row-level insert or remove calls, or a full refresh.
 * Each item that implements INotifyPropertyChanged is subscribed to HandlePropertyChanged, so a
 * property edit redraws only its row. Subscriptions are dropped from the old items before a source
 * swap and added to the new items after it, through the Before and After hooks.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class RecyclerDataSourceAdapter<TItem, TViewHolder> : BindingRecyclerAdapter<TItem, TViewHolder>
        where TItem : class
        where TViewHolder : RecyclerView.ViewHolder
    {
        private TItem lastRemovedItem;

        public RecyclerDataSourceAdapter()
        {
        }

        public RecyclerDataSourceAdapter(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The sender is ignored; only the event arguments drive the update.
        /// </summary>
        public override Action<object, NotifyCollectionChangedEventArgs> DataSourceChanged => (sender, e) => HandleDataSourceChanged(e);

        private void HandleDataSourceChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items are read back from the data source by position, so the add must
                    // already be applied: two items added at index 3 hook and insert rows 3 and 4.
                    int count = e.NewItems.Count;
                    for (int index = 0; index < count; index++)
                    {
                        if (GetItemAt(e.NewStartingIndex + index) is INotifyPropertyChanged instance)
                        {
                            instance.PropertyChanged += HandlePropertyChanged;
                        }

                        NotifyItemInserted(e.NewStartingIndex + index);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    int oldCount = e.OldItems.Count;
                    for (int i = 0; i < oldCount; i++)
                    {
                        // Clears the field so it no longer points at an item that has left the
                        // list.
                        if (object.Equals(lastRemovedItem, e.OldItems[i]))
                        {
                            lastRemovedItem = default(TItem);
                        }

                        if (e.OldItems[i] is INotifyPropertyChanged notifyingItem)
                        {
                            notifyingItem.PropertyChanged -= HandlePropertyChanged;
                        }

                        // Each removal is reported at OldStartingIndex, as earlier notices have
                        // already shifted the following rows down.
                        NotifyItemRemoved(e.OldStartingIndex);
                    }

                    break;

                case NotifyCollectionChangedAction.Replace:
                    foreach (object oldItem in e.OldItems)
                    {
                        if (oldItem is INotifyPropertyChanged notifyingItem)
                        {
                            notifyingItem.PropertyChanged -= HandlePropertyChanged;
                        }
                    }

                    foreach (object newItem in e.NewItems)
                    {
                        if (newItem is INotifyPropertyChanged notifyingItem)
                        {
                            notifyingItem.PropertyChanged += HandlePropertyChanged;
                        }
                    }

                    // A replace refreshes every row rather than just the replaced range.
                    NotifyDataSetChanged();

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Removing and then adding the handler leaves exactly one subscription per
                    // item, whether or not that item was already hooked.
                    foreach (object item in DataSource)
                    {
                        if (item is INotifyPropertyChanged notifyingItem)
                        {
                            notifyingItem.PropertyChanged -= HandlePropertyChanged;
                            notifyingItem.PropertyChanged += HandlePropertyChanged;
                        }
                    }

                    NotifyDataSetChanged();

                    break;

                default:
                    NotifyDataSetChanged();
                    break;
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores senders of another type and changes that arrive while there is no data
            // source.
            if (sender is not TItem item || DataSource == null)
            {
                return;
            }

            // The index is taken now, so the posted notice uses the item's position at the time of
            // the change.
            int index = DataSource.IndexOf(item);

            using Handler handler = new Handler(Looper.MainLooper);
            // Posting to the main looper puts the notice on the UI thread; front of queue places
            // it ahead of pending messages.
            handler.PostAtFrontOfQueue(() => NotifyItemChanged(index));
        }

        protected override void BeforeDataSourceChanged()
        {
            base.BeforeDataSourceChanged();
            // DataSource still refers to the old collection here, so those are the items unhooked.
            UnhookFromItemEvents();
        }

        protected override void AfterDataSourceChanged()
        {
            base.AfterDataSourceChanged();
            // The new source is already set here, so its items get subscribed.
            HookToItemEvents();
        }

        private void UnhookFromItemEvents()
        {
            if (DataSource == null)
            {
                return;
            }

            foreach (TItem item in DataSource)
            {
                if (item is INotifyPropertyChanged notifyingItem)
                {
                    notifyingItem.PropertyChanged -= HandlePropertyChanged;
                }
            }
        }

        private void HookToItemEvents()
        {
            if (DataSource == null)
            {
                return;
            }

            foreach (TItem item in DataSource)
            {
                if (item is INotifyPropertyChanged notifyingItem)
                {
                    notifyingItem.PropertyChanged += HandlePropertyChanged;
                }
            }
        }
    }
}
