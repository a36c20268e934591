using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.Messages;

namespace App.Claims
{
    /// <summary>
    /// Extends the <see cref="BindingRecyclerAdapter{TItem,TViewHolder}" /> class with the ability to safe delete items from a recycler view.
    /// </summary>
    /// <typeparam name="TItem">The type of item that is stored in the data source.</typeparam>
    /// <typeparam name="TViewHolder">The type of view holder that will display the items.</typeparam>
    public class SelectableAdapter<TItem, TViewHolder> : BindingRecyclerAdapter<TItem, TViewHolder>
        where TItem : class
        where TViewHolder : CartItemViewHolder
    {
        private readonly List<TItem> pendingItems = new();

        private readonly ConcurrentDictionary<TItem, CancellationTokenSource> cancellationSources = new();

        private WeakReference<RecyclerView>? recyclerView;
        private Func<int, bool>? selectionFilter;
        private bool deferredRemovalEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableAdapter{TItem,TViewHolder}"/> class.
        /// </summary>
        public SelectableAdapter()
        {
            // Only this constructor turns deferral on. The Java-handle constructor leaves it at
            // the bool default of false, so removals made through that instance are immediate.
            this.DeferredRemovalEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableAdapter{TItem,TViewHolder}"/> class. Called from the native Java environment.
        /// </summary>
        /// <param name="handle">Java handle.</param>
        /// <param name="transfer">How  reference count should be handled in the Java environment.</param>
        public SelectableAdapter(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Gets or sets a delegate that should be called when an item is swiped to determine whether or not the safe-delete
        /// functionality should apply.
        /// </summary>
        public Func<int, bool>? SelectionFilter
        {
            get
            {
                return this.selectionFilter;
            }

            set
            {
                this.selectionFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not removals are delayed so that they can be undone.
        /// </summary>
        public bool DeferredRemovalEnabled
        {
            get
            {
                return this.deferredRemovalEnabled;
            }

            set
            {
                this.deferredRemovalEnabled = value;
            }
        }

        /// <summary>
        /// Gets the number of items to be removed.
        /// </summary>
        public int PendingCount
        {
            get
            {
                return (this.pendingItems.Count);
            }
        }

        /// <summary>
        /// Returns a value indicating whether or not a given item has been swiped away.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>True if the item has been swiped away, false otherwise.</returns>
        public bool IsPending(TItem item)
        {
            return (this.pendingItems.Contains(item));
        }

        /// <summary>
        /// Returns a value that indicates whether or not the item at a given index can be removed.
        /// </summary>
        /// <param name="index">The index of the item to check.</param>
        /// <returns>True if the item at the given index can be safedeleted, false otherwise.</returns>
        public bool PassesFilter(int index)
        {
            // With no filter set, every index passes.
            return (this.SelectionFilter?.Invoke(index) ?? true);
        }

        /// <summary>
        /// Removes all of the items that are pending removal from the data source.
        /// </summary>
        public void RemoveAllPending()
        {
            // Iterates over a copy, so changes to the data source or pending list during the loop
            // do not break enumeration. A failure on one item is swallowed so the rest are still
            // removed.
            foreach (TItem item in this.pendingItems.ToList())
            {
                try
                {
                    this.DataSource.Remove(item);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Attempts to cancel a remove operation at the given index.
        /// </summary>
        /// <param name="index">The index of the item to that is pending removal that should be cancelled.</param>
        /// <returns>False if the index is out of range or the removal was cancelled, otherwise whether the item is pending removal.</returns>
        public bool CancelRemovalAt(int index)
        {
            if (index < 0 || index >= this.DataSource.Count)
            {
                return (false);
            }

            TItem item = this.DataSource[index];

            // Only completed uploads can have their removal cancelled here. This path always
            // returns false after cancelling. Any other item just reports whether it is still
            // pending.
            if (item is UploadItem message && message.UploadStatus == UploadStatus.Complete)
            {
                if (this.cancellationSources.ContainsKey(item))
                {
                    if (this.cancellationSources.TryRemove(item, out CancellationTokenSource? cts))
                    {
                        cts.Cancel();
                    }
                }
                
                this.pendingItems.Remove(item);
                // The index is looked up again rather than reusing the argument. The rebind then
                // shows the normal view instead of the undo view.
                this.NotifyItemChanged(this.DataSource.IndexOf(item));

                return (false);
            }

            return (this.IsPending(item));
        }

        /// <summary>
        /// Performs the safe-removal of the item at the specified index.
        /// </summary>
        /// <param name="index">The index in the adapter of the item to safe delete.</param>
        public void RequestRemoval(int index)
        {
            TItem item = this.DataSource[index];

            if (this.DeferredRemovalEnabled)
            {
                this.BeginDeferredRemoval(item);
            }
            else
            {
                // Without deferral the item is removed at once, with no undo window.
                this.RemoveNow(item);
            }
        }

        /// <inheritdoc />
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder = base.OnCreateViewHolder(parent, viewType);

            if (this.recyclerView == null)
            {
                // Only the first parent is kept, and weakly, so the adapter does not keep the
                // RecyclerView alive.
                this.recyclerView = new WeakReference<RecyclerView>((RecyclerView)parent);
            }

            return (viewHolder);
        }

        /// <inheritdoc />
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            if (holder is not CartItemViewHolder swipableViewHolder || swipableViewHolder.ItemView == null)
            {
                return;
            }

            TItem item = this.DataSource[position];

            swipableViewHolder.ContentLayout = swipableViewHolder.ItemView.FindViewById<RelativeLayout>(Resource.Id.undo_root_container)!;
            swipableViewHolder.ActionButton = swipableViewHolder.ItemView.FindViewById<Button>(Resource.Id.undo_button)!;

            RelativeLayout undoHost = swipableViewHolder.ItemView.FindViewById<RelativeLayout>(Resource.Id.undo_root)!;

            // A pending item shows the undo container and hides the normal host. Otherwise the
            // listener is cleared, so a recycled holder cannot undo an item it no longer shows.
            if (this.IsPending(item))
            {
                undoHost.Visibility = ViewStates.Gone;

                // The listener captures the item, not the position, so undo still finds the right
                // item after other rows move.
                swipableViewHolder.ActionButton.SetOnClickListener(new ItemClickListener(this, this.DataSource[position]));
                swipableViewHolder.ContentLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                undoHost.Visibility = ViewStates.Visible;

                swipableViewHolder.ActionButton.SetOnClickListener(null);
                swipableViewHolder.ContentLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Cancelling and disposing every source here stops any pending timer from removing
            // items after the adapter is gone.
            this.pendingItems?.Clear();

            if (this.cancellationSources != null)
            {
                foreach (KeyValuePair<TItem, CancellationTokenSource?> item in this.cancellationSources)
                {
                    item.Value?.Cancel();
                    item.Value?.Dispose();
                }

                this.cancellationSources.Clear();
            }

            base.Dispose(disposing);
        }

        private void BeginDeferredRemoval(TItem item)
        {
            // Swiping an item that is already pending does nothing, so its 2.5 second timer is not
            // restarted.
            if (!this.IsPending(item))
            {
                this.pendingItems.Add(item);

                if (item is UploadItem message)
                {
                    message.IsPendingRemoval = true;
                }

                using var handler = new Handler(Looper.MainLooper!);
                // Puts the rebind ahead of other queued main-thread work, so the undo view appears
                // right after the swipe.
                handler.PostAtFrontOfQueue(() =>
                {
                    this.NotifyItemChanged(this.DataSource.IndexOf(item));
                });
                var cancellationTokenSource = new CancellationTokenSource();

                // The timer runs on a pool thread, so RemoveNow can run off the UI thread. That is
                // why the data source change is posted back to the main thread.
                _ = Task.Run(async () =>
                {
                    await this.RemoveAfterDelayAsync(item, cancellationTokenSource.Token);
                });
                // Replacing an existing source cancels the older timer, so at most one delayed
                // removal stays live per item. The token was taken from the new source before
                // Task.Run, so cancelling the stored source stops this timer.
                this.cancellationSources.AddOrUpdate(item, cancellationTokenSource, (key, existing) =>
                {
                    existing.Cancel();

                    return (cancellationTokenSource);
                });
            }
        }

        private async Task RemoveAfterDelayAsync(TItem item, CancellationToken cancellationToken)
        {
            try
            {
                // Cancelling the token makes Task.Delay throw OperationCanceledException, which
                // the catch below swallows. An undone item therefore ends quietly instead of
                // faulting the fire-and-forget task.
                await Task.Delay(TimeSpan.FromMilliseconds(2500), cancellationToken);
                // Covers a cancel that arrives after the 2500 ms delay has finished but before the
                // removal starts.
                if (!cancellationToken.IsCancellationRequested)
                {
                    this.RemoveNow(item);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void RemoveNow(TItem item)
        {
            if (this.IsPending(item))
            {
                this.pendingItems.Remove(item);
            }
            // The data source is only changed on the main thread, which RecyclerView needs for its
            // change notifications.
            this.PostToMainThread(this.RemoveFromDataSource, item);
        }

        private void PostToMainThread(Action<TItem> action, TItem item)
        {
            Application.SynchronizationContext.Post((state) =>
            {
                action((TItem)state!);
            }, item);
        }

        private void RemoveFromDataSource(TItem item)
        {
            this.DataSource.Remove(item);
        }
        
        private class ItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly SelectableAdapter<TItem, TViewHolder> adapter;
            private readonly TItem item;

            public ItemClickListener(SelectableAdapter<TItem,TViewHolder> adapter, TItem item)
            {
                this.adapter = adapter;
                this.item = item;
            }

            public void OnClick(View? v)
            {
                if (this.adapter.cancellationSources.ContainsKey(this.item))
                {
                    if (this.adapter.cancellationSources.TryRemove(this.item, out CancellationTokenSource? cts))
                    {
                        cts.Cancel();
                    }
                }

                // Undo mirrors CancelRemovalAt but works for any item type, and it also clears the
                // upload's IsPendingRemoval flag set when the removal began.
                this.adapter.pendingItems.Remove(this.item);
                this.adapter.NotifyItemChanged(this.adapter.DataSource.IndexOf(this.item));

                if (this.item is UploadItem message)
                {
                    message.IsPendingRemoval = false;
                }
            }
        }
    }
}
