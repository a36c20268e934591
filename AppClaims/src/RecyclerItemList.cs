/*
 * Adds delayed removal with undo to a binding adapter. A removal request either removes the item
 * at once or marks it pending, shows an undo layout in its row, and starts a 2500 ms timer that
 * later removes it from the data source. Pending items and their cancellation sources are kept in
 * two collections shared by the scheduling code, the bound undo listener and the completion check.
 * Undo and completion each cancel and drop the item's source and clear its pending mark.
 * Data-source removals are posted through the main thread's synchronization context, and each
 * NotifyItemChanged rebinds the row so it switches between the diagnostics view and the undo
 * layout.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public class RecyclerItemList<TItem, TViewHolder>: BindingAdapter<TItem, TViewHolder>
    where TItem : class
    where TViewHolder : ItemViewHolder
    {
        /// <summary>
        /// Items awaiting removal. IsPending and binding read this list, and undo, completion and
        /// removal take items out of it.
        /// </summary>
        private readonly List<TItem> pendingItems = new();
        /// <summary>
        /// One cancellation source per scheduled item. Cancelling a source stops that item's
        /// delayed removal.
        /// </summary>
        private readonly ConcurrentDictionary<TItem, CancellationTokenSource> cancellationSources = new();
        /// <summary>
        /// Set from the parent passed to the first view holder creation, and held weakly.
        /// </summary>
        private WeakReference<RecyclerView> recyclerView;
        private Func<int, bool> itemFilter;
        private bool useDelayedRemoval;

        public RecyclerItemList()
        {
            // Instances created from managed code default to delayed removal. The JNI handle
            // constructor leaves the flag false.
            this.UseDelayedRemoval = true;
        }

        public RecyclerItemList(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public Func<int, bool> ItemFilter
        {
            get => this.itemFilter;
            set => this.itemFilter = value;
        }

        public bool UseDelayedRemoval
        {
            get => this.useDelayedRemoval;
            set => this.useDelayedRemoval = value;
        }

        public int PendingCount => this.pendingItems.Count;

        public bool IsPending(TItem item)
        {
            return this.pendingItems.Contains(item);
        }

        public bool PassesFilter(int position)
        {
            // A null filter admits every position.
            return this.ItemFilter == null || this.ItemFilter(position);
        }

        /// <summary>
        /// Iterates a snapshot of the pending list, so an exception from one removal is swallowed
        /// and the rest still run. The items stay in pendingItems and their timers are not
        /// cancelled here.
        /// </summary>
        public void RemoveAllPending()
        {
            foreach (var item in this.pendingItems.ToList())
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
        /// Returns whether the item at this position is still pending, and false for an
        /// out-of-range position. A completed attachment has its timer cancelled, loses its pending
        /// mark and has its row rebound, and false is returned.
        /// </summary>
        public bool ReleaseCompletedItem(int position)
        {
            if (position < 0 || position >= this.DataSource.Count)
            {
                return false;
            }

            var item = this.DataSource[position];

            if (item is AttachmentItem attachmentItem)
            {
                if (attachmentItem.UploadStatus == UploadStatus.Complete)
                {
                    if (this.cancellationSources.ContainsKey(item))
                    {
                        if (this.cancellationSources.TryRemove(item, out var cancellationTokenSource))
                        {
                            cancellationTokenSource.Cancel();
                        }
                    }

                    this.pendingItems.Remove(item);
                    // The rebind shows diagnostics and hides the undo layout for this row.
                    this.NotifyItemChanged(this.DataSource.IndexOf(item));
                    return false;
                }
            }

            return this.IsPending(item);
        }

        public void RequestRemoval(int position)
        {
            // There is no range check, so the position must be valid in DataSource.
            var item = this.DataSource[position];

            if (this.UseDelayedRemoval)
            {
                this.ScheduleRemoval(item);
            }
            else
            {
                this.RemoveItem(item);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewHolder = base.OnCreateViewHolder(parent, viewType);

            if (this.recyclerView == null)
            {
                // Casts the parent to RecyclerView, and keeps only the first parent seen.
                this.recyclerView = new WeakReference<RecyclerView>((RecyclerView)parent);
            }

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // A holder that is not an ItemViewHolder, or that has no item view, gets only the base
            // binding.
            ItemViewHolder itemViewHolder = holder as ItemViewHolder;
            if (itemViewHolder?.ItemView == null)
            {
                return;
            }

            var item = this.DataSource[position];

            // The undo layout and button are looked up on every bind and stored on the holder.
            itemViewHolder.ContentLayout = itemViewHolder.ItemView.FindViewById<RelativeLayout>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.message_undo_layout);
            itemViewHolder.ActionButton = itemViewHolder.ItemView.FindViewById<Button>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.message_undo_btn);
            var diagnosticsView = itemViewHolder.ItemView.FindViewById<RelativeLayout>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.diagnostics_view);

            if (this.IsPending(item))
            {
                diagnosticsView.Visibility = ViewStates.Invisible;
                itemViewHolder.ContentLayout.Visibility = ViewStates.Visible;
                // The listener captures the item rather than the position, so undo still targets
                // the same item if rows shift before the click.
                itemViewHolder.ActionButton.SetOnClickListener(new RecyclerItemList<TItem, TViewHolder>.ClickListener(this, this.DataSource[position]));
            }
            else
            {
                diagnosticsView.Visibility = ViewStates.Visible;
                // Removes any listener left over from a pending item this recycled holder showed
                // earlier.
                itemViewHolder.ActionButton.SetOnClickListener(null);
                itemViewHolder.ContentLayout.Visibility = ViewStates.Invisible;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Outstanding timers are cancelled and disposed before the map is cleared.
            this.pendingItems?.Clear();

            if (this.cancellationSources != null)
            {
                foreach (var keyValuePair in this.cancellationSources)
                {
                    if (keyValuePair.Value == null)
                    {
                        continue;
                    }

                    keyValuePair.Value.Cancel();

                    if (keyValuePair.Value == null)
                    {
                        continue;
                    }

                    keyValuePair.Value.Dispose();
                }

                this.cancellationSources.Clear();
            }

            base.Dispose(disposing);
        }

        private void ScheduleRemoval(TItem item)
        {
            // A repeated request for an item that is already pending is ignored.
            if (this.IsPending(item))
            {
                return;
            }

            this.pendingItems.Add(item);
            
            if (item is AttachmentItem attachmentItem)
            {
                attachmentItem.IsPendingRemoval = true;
            }

            // Posted to the front of the main looper's queue. The row index is looked up only when
            // the callback runs, so it reflects the list at that moment.
            using (var handler = new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper))
            {
                handler.PostAtFrontOfQueue(() =>
                {
                    this.NotifyItemChanged(this.DataSource.IndexOf(item));
                });
            }

            var cancellationTokenSource = new CancellationTokenSource();
            // The timer runs on the thread pool. Its token comes from the source that is
            // registered in the map below, so undo and completion can cancel it.
            Task.Run(async () =>
            {
                await this.RemoveAfterDelay(item, cancellationTokenSource.Token);
            });

            // If the item already has an entry, the older source is cancelled and replaced, so
            // only the newest timer can remove the item.
            this.cancellationSources.AddOrUpdate(
                item,
                (obj) => { return cancellationTokenSource; },
                (obj, existing) => {
                    existing.Cancel();
                    return cancellationTokenSource;
                });
        }

        private async Task RemoveAfterDelay(TItem item, CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation during the delay throws OperationCanceledException, which is caught
                // and ignored below.
                await Task.Delay(TimeSpan.FromMilliseconds(2500), cancellationToken);
                if (!cancellationToken.IsCancellationRequested)
                {
                    Android.App.Application.SynchronizationContext.Post(_ =>
                    {
                        // The token is checked again on the main thread, because undo may cancel
                        // it between the post and its execution.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            this.RemoveItem(item);
                        }
                    }, null);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Used both for immediate removal and when the timer expires. The pending mark is dropped
        /// at once, while the data-source removal happens later, on the main thread.
        /// </summary>
        private void RemoveItem(TItem item)
        {
            if (this.IsPending(item))
            {
                this.pendingItems.Remove(item);
            }

            // The data-source change is always posted to the main thread's synchronization
            // context.
            this.PostToMainThread(new Action<TItem>(this.RemoveFromDataSource), item);
        }

        private void PostToMainThread(Action<TItem> callback, TItem item)
        {
            // The item is passed as the post's state object and cast back inside the callback.
            Android.App.Application.SynchronizationContext.Post(obj => callback((TItem)obj), item);
        }

        private void RemoveFromDataSource(TItem item)
        {
            this.DataSource.Remove(item);
        }

        /// <summary>
        /// Undo handler bound to the button of one pending row.
        /// </summary>
        private class ClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly RecyclerItemList<TItem, TViewHolder> owner;
            private readonly TItem item;

            public ClickListener(RecyclerItemList<TItem, TViewHolder> owner, TItem item)
            {
                this.owner = owner;
                this.item = item;
            }

            /// <summary>
            /// Cancels and drops the item's timer, removes its pending mark, rebinds its row, and
            /// resets the attachment's pending-removal flag. After this, a later request can
            /// schedule the item again.
            /// </summary>
            public void OnClick(View view)
            {
                if (this.owner.cancellationSources.ContainsKey(this.item))
                {
                    if (this.owner.cancellationSources.TryRemove(this.item, out var cancellationTokenSource))
                    {
                        cancellationTokenSource.Cancel();
                    }
                }

                this.owner.pendingItems.Remove(this.item);
                this.owner.NotifyItemChanged(this.owner.DataSource.IndexOf(this.item));

                var attachmentItem = this.item as AttachmentItem;
                if (attachmentItem != null)
                {
                    attachmentItem.IsPendingRemoval = false;
                }
            }
        }
    }
}
