/*
 * Lets users swipe items of a RecyclerItemList left or right to request their removal, and draws a
 * coloured background with a white delete icon behind the swiped item. GetSwipeDirs turns swiping
 * off for some positions, and OnSwiped range-checks the position, then lets IsOutOfScreenLimit
 * veto the removal with a dialog and rebind the item. Context and adapter are held by weak
 * references, so each use first checks they are still alive. Drawables load lazily on the first
 * swipe frame and are released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Autofac;

namespace App.Claims
{
    public class SwipeDeleteCallback<TItem, TViewHolder> : ItemTouchHelper.SimpleCallback
        where TItem : class
        where TViewHolder : ItemViewHolder
    {
        /// <summary>
        /// Weak references keep the callback from holding the context and adapter alive; when one
        /// is collected, methods fall back or return early.
        /// </summary>
        private readonly WeakReference<Context> context;

        private readonly WeakReference<RecyclerItemList<TItem, TViewHolder>> adapter;
        /// <summary>
        /// A colour resource id, resolved to a colour only in InitiateProperties.
        /// </summary>
        private readonly int backgroundColorId;
        /// <summary>
        /// Set only after InitiateProperties succeeds, so a missing context makes the next frame
        /// try again.
        /// </summary>
        private bool initiated;

        private Drawable background;
        private Drawable deleteIcon;
        private int deleteIconMargin;
        /// <summary>
        /// Backing field for AllowMedicareSwipe; when true and the item contains the card image
        /// view, the background and icon align to that view's margins.
        /// </summary>
        private bool swipeBack;

        /// <summary>
        /// The base call passes 0 drag directions and allows swiping both left and right.
        /// </summary>
        public SwipeDeleteCallback(
            Context context,
            RecyclerItemList<TItem, TViewHolder> adapter,
            int backgroundColorId)
            : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
            this.context = new WeakReference<Context>(context);
            this.adapter = new WeakReference<RecyclerItemList<TItem, TViewHolder>>(adapter);
            this.backgroundColorId = backgroundColorId;
        }

        public SwipeDeleteCallback(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool AllowMedicareSwipe
        {
            get { return this.swipeBack; }
            set { this.swipeBack = value; }
        }

        /// <inheritdoc />
        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Drag reordering is never performed.
            return false;
        }

        /// <summary>
        /// Determine whether can be able to move or swipe or drag the card.
        /// </summary>
        /// <param name="recyclerView">The recycler view.</param>
        /// <param name="viewHolder">The view holder.</param>
        /// <returns>moves defined value.</returns>
        public override int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            int position = viewHolder.AdapterPosition;
            if (!this.adapter.TryGetTarget(out var adapter))
            {
                // If the adapter has been collected, the default directions from the constructor
                // apply.
                return base.GetSwipeDirs(recyclerView, viewHolder);
            }

            if (!adapter.PassesFilter(position))
            {
                // Returning 0 disables swiping for this position.
                return 0;
            }

            // Under delayed removal, a position for which ReleaseCompletedItem returns true cannot
            // be swiped.
            if (adapter.UseDelayedRemoval && adapter.ReleaseCompletedItem(position))
            {
                return 0;
            }

            return base.GetSwipeDirs(recyclerView, viewHolder);
        }

        /// <summary>
        /// Called when card delete.
        /// </summary>
        /// <param name="viewHolder">The View holder.</param>
        /// <param name="swipeDirection">The swipe direction.</param>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int swipeDirection)
        {
            if (!this.adapter.TryGetTarget(out var adapter))
            {
                // view holder has been disposed which means RecyclerView has been disposed too.
                return;
            }

            if (adapter.DataSource == null)
            {
                return;
            }

            // AdapterPosition can be negative while the holder is being removed or a layout is
            // pending. The loop body returns at once, so it acts as a single range check.
            int swipedPosition = viewHolder.AdapterPosition;
            while (swipedPosition < 0 || swipedPosition >= adapter.DataSource.Count)
            {
                return;
            }

            // A true result means the removal was refused, and the item has already been rebound.
            if (this.IsOutOfScreenLimit(adapter, swipedPosition, viewHolder))
            {
                return;
            }

            adapter.RequestRemoval(swipedPosition);
        }

        /// <inheritdoc />
        public override void OnChildDrawOver(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // Drawing happens only for swipe gestures on holders still bound to a position; the
            // base is not called otherwise.
            if (viewHolder.AdapterPosition < 0 || actionState != ItemTouchHelper.ActionStateSwipe)
            {
                return;
            }

            if (!this.initiated)
            {
                this.InitiateProperties();
            }

            View itemView = viewHolder.ItemView;
            // This is null when the item layout lacks that view, which turns off the card-aligned
            // layout.
            View cardImageView = itemView.FindViewById(2131363982);

            bool isRightSwiping = cardImageView != null && this.AllowMedicareSwipe;
            // Centres the icon vertically, using its intrinsic width as its height. E.g. Top 100,
            // Bottom 300 and width 48 give iconTop 176 and iconBottom 224.
            int iconTop = itemView.Top + (itemView.Bottom - itemView.Top - this.deleteIcon.IntrinsicWidth) / 2;
            int iconBottom = iconTop + this.deleteIcon.IntrinsicWidth;
            int iconRight;
            int iconLeft;

            // As the item view can be greater than the icon, based on whether top, bottom or all position has to make dynamic top or bottom for item view.
            int top = isRightSwiping ? (int)(itemView.Top + ViewMarginExtensions.GetTopMargin(cardImageView)) : itemView.Top;
            int bottom = isRightSwiping ? (int)(itemView.Bottom - ViewMarginExtensions.GetBottomMargin(cardImageView)) : itemView.Bottom;

            // Dynamically calculate the top and bottom for Background using the vertical dimension.
            bool isSwipeToLeftAndCardView = dX > 0;
            // A positive dX means the item moves right, so the background grows from the left
            // edge. E.g. left 16 and dX 120 give 16..136, and the icon sits deleteIconMargin past
            // the left margin.
            if (isSwipeToLeftAndCardView)
            {
                iconLeft = itemView.Left + this.deleteIconMargin + (isRightSwiping ? (int)ViewMarginExtensions.GetLeftMargin(cardImageView) : (int)ViewMarginExtensions.GetLeftMargin(itemView));
                iconRight = iconLeft + this.deleteIcon.IntrinsicWidth;
                int left = isRightSwiping ? cardImageView.Left : itemView.Left;
                int right = left + (int)dX;
                this.background.SetBounds(left, top, right, bottom);
            }
            else
            {
                // A negative dX means the item moves left: e.g. right 1064 and dX -120 give a
                // background from 944 to 1064, and the icon hugs the right edge.
                iconRight = itemView.Right - this.deleteIconMargin - (isRightSwiping ? (int)ViewMarginExtensions.GetRightMargin(cardImageView) : (int)ViewMarginExtensions.GetRightMargin(itemView));
                iconLeft = iconRight - this.deleteIcon.IntrinsicWidth;
                int right = isRightSwiping ? cardImageView.Right : itemView.Right;
                int left = right + (int)dX;
                this.background.SetBounds(left, top, right, bottom);
            }

            // Draw the delete background.
            if (Math.Abs(dX) > 0.5f)
            {
                this.background.Draw(c);
                // The icon is drawn after the background so it sits on top.
                this.deleteIcon.SetBounds(iconLeft, iconTop, iconRight, iconBottom);
                this.deleteIcon.Draw(c);
            }

            base.OnChildDrawOver(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Runs whatever the disposing flag is. The null checks cover drawables that were never
            // created because no swipe frame happened.
            if (this.background != null)
            {
                this.background.Dispose();
                this.background = null;
            }

            if (this.deleteIcon != null)
            {
                this.deleteIcon.Dispose();
                this.deleteIcon = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called to initiate all the swipe properties.
        /// </summary>
        private void InitiateProperties()
        {
            if (!this.context.TryGetTarget(out Context targetContext))
            {
                return;
            }

            // GetColor returns a packed ARGB int, which is wrapped in a Color for the
            // ColorDrawable.
            Color backgroundColor = new Color(ContextCompat.GetColor(targetContext, this.backgroundColorId));

            this.background = new ColorDrawable(backgroundColor);
            this.deleteIcon = ContextCompat.GetDrawable(targetContext, 2131231076);
            // SrcAtop with white tints the icon's opaque pixels white and keeps its transparency.
            this.deleteIcon.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcAtop));
            // The icon's inset from the item edge, in pixels.
            this.deleteIconMargin = targetContext.Resources.GetDimensionPixelSize(2131166252);
            this.initiated = true;
        }

        /// <summary>
        /// Check if the swiped item is the only item with a Medicare benefit, or the only item with a cost.
        /// If so, show a message and keep the item.
        /// </summary>
        /// <param name="apaptermessageboxdetailsrecyclerviewadapter">The adapter.</param>
        /// <param name="position">The item position.</param>
        /// <param name="viewHolder">The view holder.</param>
        /// <returns>Boolean value to indicate item is out of screen limit.</returns>
        private bool IsOutOfScreenLimit(BindingAdapter<TItem, TViewHolder> apaptermessageboxdetailsrecyclerviewadapter, int position, RecyclerView.ViewHolder viewHolder)
        {
            // The rules apply only when every item is a BillableItem; a mixed list allows removal
            // at once.
            int totalCount = apaptermessageboxdetailsrecyclerviewadapter.DataSource.Count;
            int billableCount = apaptermessageboxdetailsrecyclerviewadapter.DataSource.OfType<BillableItem>().Count();
            if (totalCount != billableCount)
            {
                return false;
            }

            // The list keeps DataSource order, so items[position] is the swiped item.
            List<BillableItem> items = new List<BillableItem>();
            foreach (TItem item in apaptermessageboxdetailsrecyclerviewadapter.DataSource)
            {
                if (item is BillableItem billableItem)
                {
                    items.Add(billableItem);
                }
            }

            List<BillableItem> medicareItems = items.Where(item => item.MedicareBenefit > decimal.Zero).ToList();
            List<BillableItem> costItems = items.Where(item => item.Cost > decimal.Zero).ToList();

            // This blocks removal of the single benefit item while other items remain. The title
            // and message depend on whether the other items carry no cost.
            if (medicareItems.Count == 1
                && items.Count > 1
                && medicareItems.FirstOrDefault() == items[position]
                && this.context.TryGetTarget(out Context medicareContext)
                && medicareContext.Resources != null)
            {
                IDialogService dialogService = ContainerBootstrap.Container.Resolve<IDialogService>();
                // The comparison is by reference, so only the swiped instance is excluded. E.g. if
                // the remaining items all cost 0, the first string pair is chosen; otherwise the
                // pair shared with the cost rule is used.
                bool othersHaveNoCost = items.Where(item => !ReferenceEquals(item, items[position])).All(item => item.Cost == decimal.Zero);
                string title = othersHaveNoCost ? medicareContext.Resources.GetString(2131952520) : medicareContext.Resources.GetString(2131952526);
                string message = othersHaveNoCost ? medicareContext.Resources.GetString(2131952519) : medicareContext.Resources.GetString(2131952527);
                dialogService.ShowMessage(title, message);
                // Rebinding the item returns its swiped-away view to place, and returning true
                // stops OnSwiped before RequestRemoval.
                apaptermessageboxdetailsrecyclerviewadapter.NotifyItemChanged(viewHolder.AdapterPosition);
                return true;
            }

            // Same rule for the only item with a cost. E.g. costs 0, 50, 0: swiping position 1 is
            // blocked, while position 0 passes this rule.
            if (costItems.Count == 1
                && items.Count > 1
                && costItems.FirstOrDefault() == items[position]
                && this.context.TryGetTarget(out Context costContext)
                && costContext.Resources != null)
            {
                ContainerBootstrap.Container.Resolve<IDialogService>().ShowMessage(costContext.Resources.GetString(2131952526), costContext.Resources.GetString(2131952527));
                apaptermessageboxdetailsrecyclerviewadapter.NotifyItemChanged(viewHolder.AdapterPosition);
                return true;
            }

            // Removal also proceeds when the list has one item or the context is gone, since both
            // rules then fail.
            return false;
        }
    }
}
