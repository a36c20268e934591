/*
 * Relays property changes of the items in an observable collection as one collection-level event
 * that also carries the item's position. The overridden insert, remove, clear and replace hooks
 * subscribe each incoming item and unsubscribe each outgoing one, so removed items stop reporting
 * through the collection.
 */
namespace App.Claims
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    ///     Extension for ObservableCollection to also add listeners on the child items of the collection.
    /// </summary>
    /// <typeparam name="T">Child type. Must implement <see cref="INotifyPropertyChanged" />.</typeparam>
    public sealed class NotifyingCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            RegisterPropertyChanged(item);
        }

        protected override void RemoveItem(int index)
        {
            // Unsubscribe before removal, while Items[index] still refers to the outgoing item.
            UnRegisterPropertyChanged(this.Items[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // This must run before base.ClearItems empties Items, or the old items could no longer
            // be reached to detach the handler.
            foreach (T item in this.Items)
            {
                UnRegisterPropertyChanged(item);
            }

            base.ClearItems();
        }

        protected override void SetItem(int index, T item)
        {
            UnRegisterPropertyChanged(this.Items[index]);
            base.SetItem(index, item);
            RegisterPropertyChanged(item);
        }

        private void RegisterPropertyChanged(T item)
        {
            if (item == null)
            {
                return;
            }
            
            item.PropertyChanged += ItemOnPropertyChanged;
        }

        private void UnRegisterPropertyChanged(T item)
        {
            if (item == null)
            {
                return;
            }

            item.PropertyChanged -= ItemOnPropertyChanged;
        }

        private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The index is looked up when the event fires, so it reflects moves since insertion.
            // IndexOf finds the first match, so the same object held at 0 and 3 reports 0.
            int index = this.IndexOf((T)sender);
            ItemPropertyChangedEventArgs args = new ItemPropertyChangedEventArgs(e.PropertyName, index);
            // The handler is copied to a local so that one detached after the null check is not
            // invoked as null.
            EventHandler<ItemPropertyChangedEventArgs> eventHandler = this.ItemPropertyChanged;
            if (eventHandler == null)
            {
                return;
            }

            eventHandler(sender, args);
        }
    }
}
