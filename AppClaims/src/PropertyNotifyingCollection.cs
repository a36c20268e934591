namespace App.Claims
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// Observable collection that reports property changes of its items.
    /// </summary>
    /// <typeparam name="T">Template type parameter.</typeparam>
    public sealed class PropertyNotifyingCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Event queue for all listeners interested in ItemPropertyChanged events.
        /// </summary>
        public event EventHandler<CollectionItemChangedEventArgs> ItemPropertyChanged;

        /// <summary>
        /// Inserts the item.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item" /> should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        protected override void InsertItem(int index, T item)
        {
            // The item is added before subscribing, so a change raised during insertion is not
            // reported with a stale index.
            base.InsertItem(index, item);
            this.RegisterPropertyChanged(item);
        }

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            // Unsubscribe while the item is still reachable at this index; after the base removal
            // the index refers to another item.
            this.UnRegisterPropertyChanged(this.Items[index]);
            base.RemoveItem(index);
        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        protected override void ClearItems()
        {
            // Handlers must be detached before the base clear empties Items, otherwise cleared
            // items would keep raising events into this collection.
            foreach (T item in this.Items)
            {
                this.UnRegisterPropertyChanged(item);
            }

            base.ClearItems();
        }

        /// <summary>
        /// Sets the item.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, T item)
        {
            // The replaced item is unsubscribed first, then the new one subscribed, so only
            // current items report changes.
            this.UnRegisterPropertyChanged(this.Items[index]);
            base.SetItem(index, item);
            this.RegisterPropertyChanged(item);
        }

        /// <summary>
        /// Registers the property changed.
        /// </summary>
        /// <param name="item">Item.</param>
        private void RegisterPropertyChanged(T item)
        {
            if (item == null)
            {
                return;
            }

            // Each insertion adds one subscription; an item held twice is subscribed twice and
            // reports each change twice.
            item.PropertyChanged += new PropertyChangedEventHandler(this.HandlePropertyChanged);
        }

        /// <summary>
        /// Uns the register property changed.
        /// </summary>
        /// <param name="item">Item.</param>
        private void UnRegisterPropertyChanged(T item)
        {
            if (item == null)
            {
                return;
            }

            // A new delegate to the same method compares equal, so this removes one earlier
            // subscription.
            item.PropertyChanged -= new PropertyChangedEventHandler(this.HandlePropertyChanged);
        }

        /// <summary>
        /// Handles the property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IndexOf returns the first match, so with duplicate items the index points at the
            // first copy, and -1 if the sender is no longer held.
            int index = this.IndexOf((T)sender);
            CollectionItemChangedEventArgs childEvent = new CollectionItemChangedEventArgs(e.PropertyName, index);
            // Copy the handler to a local so a listener detaching between the check and the call
            // cannot cause a null invocation.
            EventHandler<CollectionItemChangedEventArgs> childChanged = this.ItemPropertyChanged;
            if (childChanged == null)
            {
                return;
            }

            childChanged(sender, childEvent);
        }
    }

    /// <summary>
    /// Collection item changed event arguments.
    /// </summary>
    public sealed class CollectionItemChangedEventArgs : PropertyChangedEventArgs
    {
        private readonly int childIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionItemChangedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="childIndex">Child index.</param>
        public CollectionItemChangedEventArgs(string propertyName, int childIndex)
            : base(propertyName) => this.childIndex = childIndex;

        /// <summary>
        /// Index of the changed item at the time of the event, or -1 if it was not found.
        /// </summary>
        public int ItemIndex => this.childIndex;
    }
}
