/*
 * Keeps an adapter item list in step with an observable data source and with property changes on
 * the items it holds. OnCollectionChanged turns each collection change into an insert, remove or
 * full-refresh notification. It also attaches or detaches OnItemPropertyChanged on items that
 * implement INotifyPropertyChanged. subscribedItems records each attachment so that a reset can
 * detach items no longer in the source. BeforeDataSourceChanged and AfterDataSourceChanged detach
 * from the current source's items and attach to those of the source that replaces it.
 */
using Java.Interop;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.Claims;

/// <summary>
/// The class constraint on h lets OnItemPropertyChanged cast the sender with as, and lets a removal
/// clear SelectedItem to null through default(h).
/// </summary>
public class BindableAdapter<h, p> : RecyclerItemList<h, p> where h : class where p : ItemViewHolder
{
    /// <summary>
    /// Exposes a delegate to OnCollectionChanged as the handler for the data source's
    /// collection-change events.
    /// </summary>
    public override System.Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs> DataSourceChanged => OnCollectionChanged;

    /// <summary>
    /// Holds one entry per handler attachment, so an item attached twice appears twice and each
    /// detach removes one entry. Reset walks this list rather than DataSource to find every item
    /// still carrying the handler.
    /// </summary>
    private readonly System.Collections.Generic.List<System.ComponentModel.INotifyPropertyChanged> subscribedItems = new System.Collections.Generic.List<System.ComponentModel.INotifyPropertyChanged>();

    /// <summary>
    /// Attaches OnItemPropertyChanged to each item of the current DataSource that raises property
    /// changes. Null entries and items without INotifyPropertyChanged fail the as cast and are
    /// skipped. No check is made for an existing attachment, so two calls without an unsubscribe in
    /// between attach the handler twice.
    /// </summary>
    private void SubscribeToItems()
    {
        if (DataSource == null)
        {
            return;
        }
        System.Collections.Generic.IEnumerator<h> enumerator = DataSource.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                System.ComponentModel.INotifyPropertyChanged item = enumerator.Current as System.ComponentModel.INotifyPropertyChanged;
                if (item != null)
                {
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                    subscribedItems.Add(item);
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    protected override void BeforeDataSourceChanged()
    {
        // The base step runs first, then the items DataSource holds at this point are detached, so
        // the handlers leave the same items they were attached to.
        base.BeforeDataSourceChanged();
        UnsubscribeFromItems();
    }

    protected override void AfterDataSourceChanged()
    {
        // Mirrors BeforeDataSourceChanged: the base step runs first, then every item DataSource
        // now holds is attached.
        base.AfterDataSourceChanged();
        SubscribeToItems();
    }

    /// <summary>
    /// Reverse of SubscribeToItems. It walks DataSource rather than subscribedItems, so an item
    /// that left the source without a collection event keeps its handler and its list entry.
    /// </summary>
    private void UnsubscribeFromItems()
    {
        if (DataSource == null)
        {
            return;
        }
        System.Collections.Generic.IEnumerator<h> enumerator = DataSource.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                System.ComponentModel.INotifyPropertyChanged item = enumerator.Current as System.ComponentModel.INotifyPropertyChanged;
                if (item != null)
                {
                    item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                    subscribedItems.Remove(item);
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        // The local function is wrapped in an Action and invoked at once, so the change is applied
        // synchronously on the thread that raised the event.
        new System.Action(ApplyCollectionChange).Invoke();
        void ApplyCollectionChange()
        {
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Each new item is announced at its own position, NewStartingIndex plus its
                    // offset; for example, 2 items added at 5 notify rows 5 and 6.
                    int newCount = args.NewItems.Count;
                    for (int index = 0; index < newCount; index++)
                    {
                        NotifyItemInserted(args.NewStartingIndex + index);
                        // The item is read back through GetItemAt at that position rather than
                        // taken from NewItems, so the subscription follows what the list now holds
                        // there.
                        System.ComponentModel.INotifyPropertyChanged added = GetItemAt(args.NewStartingIndex + index) as System.ComponentModel.INotifyPropertyChanged;
                        if (added != null)
                        {
                            added.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                            subscribedItems.Add(added);
                        }
                    }
                    return;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    int oldCount = args.OldItems.Count;
                    for (int index = 0; index < oldCount; index++)
                    {
                        // Every removed row is announced at OldStartingIndex, as later rows shift up.
                        // For example, 3 items removed at 4 notify row 4 three times.
                        NotifyItemRemoved(args.OldStartingIndex);
                        // The removed item is taken from OldItems because it is no longer in
                        // DataSource.
                        object removedItem = args.OldItems[index];
                        // A selected item that is removed is cleared to null, so SelectedItem does
                        // not keep pointing at the removed item.
                        if (object.Equals(SelectedItem, removedItem))
                        {
                            SelectedItem = default(h);
                        }
                        System.ComponentModel.INotifyPropertyChanged removed = removedItem as System.ComponentModel.INotifyPropertyChanged;
                        if (removed != null)
                        {
                            removed.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                            subscribedItems.Remove(removed);
                        }
                    }
                    return;
                // Old items are detached and new ones attached, then the whole list is refreshed
                // instead of notifying only the replaced rows.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    System.Collections.IEnumerator enumerator = args.OldItems.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.ComponentModel.INotifyPropertyChanged oldItem = enumerator.Current as System.ComponentModel.INotifyPropertyChanged;
                            if (oldItem != null)
                            {
                                oldItem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                                subscribedItems.Remove(oldItem);
                            }
                        }
                    }
                    finally
                    {
                        // The non-generic IEnumerator need not implement IDisposable, so it is
                        // disposed only when it does.
                        System.IDisposable disposable = enumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    enumerator = args.NewItems.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.ComponentModel.INotifyPropertyChanged newItem = enumerator.Current as System.ComponentModel.INotifyPropertyChanged;
                            if (newItem != null)
                            {
                                newItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                                subscribedItems.Add(newItem);
                            }
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = enumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    NotifyDataSetChanged();
                    return;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // This walks every item that holds the handler, including items the reset took
                    // out, and then subscribes DataSource as it stands when the event arrives.
                    System.Collections.Generic.IEnumerator<System.ComponentModel.INotifyPropertyChanged> items = subscribedItems.GetEnumerator();
                    try
                    {
                        while (items.MoveNext())
                        {
                            System.ComponentModel.INotifyPropertyChanged item = items.Current;
                            if (item != null)
                            {
                                item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnItemPropertyChanged);
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            items.Dispose();
                        }
                    }
                    // Clearing after the loop keeps the list from being changed while it is
                    // enumerated; SubscribeToItems then refills it.
                    subscribedItems.Clear();
                    SubscribeToItems();
                    NotifyDataSetChanged();
                    return;
                // Move and any other action fall back to a full refresh and leave subscriptions as
                // they are.
                default:
                    NotifyDataSetChanged();
                    return;
            }
        }
    }

    /// <summary>
    /// Turns a property change on one item into a change notification for that item's row. A sender
    /// that is not an h, or an event that arrives while DataSource is null, is ignored.
    /// </summary>
    private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        h item = sender as h;
        if (item == null || DataSource == null)
        {
            return;
        }
        // The row is looked up when the event arrives and is captured by the local function; the
        // posted callback does not look it up again.
        int index = DataSource.IndexOf(item);
        using (Android.OS.Handler handler = new Android.OS.Handler(Android.OS.Looper.MainLooper))
        {
            // Posting through a handler on the main looper moves the notification onto the UI
            // thread even when the property changed on another thread. PostAtFrontOfQueue runs it
            // ahead of the messages already waiting.
            handler.PostAtFrontOfQueue(InvokeNotifyItemChanged);
        }
        void InvokeNotifyItemChanged()
        {
            NotifyItemChanged(index);
        }
    }

    public BindableAdapter()
    {
    }

    /// <summary>
    /// Constructor the Java interop layer uses to create a managed wrapper around an existing Java
    /// object from its JNI handle.
    /// </summary>
    public BindableAdapter(nint handle, Android.Runtime.JniHandleOwnership transfer) :
        base(handle, transfer)
    {
    }
}
