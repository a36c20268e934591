/*
 * Adds swipe-to-remove to claim cart rows and paints a coloured band with an arrow icon behind a
 * row as it is dragged sideways. SwipeActionCallback holds the context and a SelectableAdapter
 * through weak references. GetSwipeDirs decides for each row whether it may be swiped; OnSwiped
 * checks the claim rules and then asks the adapter to remove the row; OnChildDrawOver loads its
 * drawables on first use and redraws the band on every swipe frame. A removal is refused with a
 * dialog when, among several items, the swiped one is the only one with a Medicare benefit or the
 * only one with a cost. CartItemViewHolder carries two optional views that it releases on
 * disposal.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Math = System.Math;

namespace App.Claims
{
    public class SwipeActionCallback<T, TViewHolder> : ItemTouchHelper.SimpleCallback
        where T : class
        where TViewHolder : CartItemViewHolder
    {
        /// <summary>
        /// Weak references mean the callback keeps neither the context nor the adapter alive. Each
        /// use calls TryGetTarget and skips its work when the target is gone.
        /// </summary>
        private readonly WeakReference<Context>? _context;
        private readonly WeakReference<SelectableAdapter<T, TViewHolder>>? _listAdapterBaseReference;
        /// <summary>
        /// A colour resource id, which Initiate turns into an actual colour.
        /// </summary>
        private readonly int _maskedBackgroundColor;
        /// <summary>
        /// Set only after Initiate has loaded the drawables, so an attempt that returns early is
        /// tried again on the next frame.
        /// </summary>
        private bool _initiated;
        private Drawable? _maskedBackground;
        private Drawable? _maskedDrawable;
        private int _maskedBackgroundMarginLeft;

        /// <summary>
        /// Drag directions are 0 and OnMove returns false, so rows can only be swiped left or
        /// right, never dragged.
        /// </summary>
        public SwipeActionCallback(
            Context context,
            SelectableAdapter<T, TViewHolder> listAdapterBase,
            int maskedBackgroundColor)
            : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
            _context = new WeakReference<Context>(context);
            _listAdapterBaseReference = new WeakReference<SelectableAdapter<T, TViewHolder>>(listAdapterBase);
            _maskedBackgroundColor = maskedBackgroundColor;
        }

        public SwipeActionCallback(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// In this class it only affects drawing: it lets the band be inset to the row's
        /// include_swipe_back_view. It does not decide whether a row can be swiped.
        /// </summary>
        public bool IsSwipeEnabled { get; set; }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            var position = viewHolder.AdapterPosition;
            if (!_listAdapterBaseReference!.TryGetTarget(out var listAdapterBase))
            {
                return base.GetSwipeDirs(recyclerView, viewHolder);
            }

            // Rows excluded by the adapter's filter cannot be swiped.
            if (!listAdapterBase!.PassesFilter(position))
            {
                return 0;
            }

            // Because of the short-circuit, CancelRemovalAt runs only when deferred removal is on.
            // When it returns true, the row gets no swipe directions.
            if (listAdapterBase!.DeferredRemovalEnabled && listAdapterBase!.CancelRemovalAt(position))
            {
                return 0;
            }

            return base.GetSwipeDirs(recyclerView, viewHolder);
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            if (!_listAdapterBaseReference!.TryGetTarget(out var listAdapterBase))
            {
                return;
            }

            if (listAdapterBase!.DataSource == null)
            {
                return;
            }

            var position = viewHolder.AdapterPosition;
            // AdapterPosition can be negative, such as NO_POSITION, or past the end of the data
            // after changes. Such swipes are dropped.
            if (position >= listAdapterBase.DataSource.Count || position < 0)
            {
                return;
            }

            // True means a rule refused the removal: a dialog was shown and the row was rebound,
            // so nothing is removed.
            if (HasSwipePrerequisiteBeenMet(listAdapterBase!, position, viewHolder))
            {
                return;
            }

            listAdapterBase.RequestRemoval(position);
        }

        public override void OnChildDrawOver(
            Canvas? canvas,
            RecyclerView? recyclerView,
            RecyclerView.ViewHolder? viewHolder,
            float dX,
            float dY,
            int actionState,
            bool isCurrentlyActive)
        {
            // Draws only during swipe gestures on rows that still have an adapter position. Any
            // other state returns without drawing and without calling the base method.
            if (viewHolder!.AdapterPosition < 0 || actionState != ItemTouchHelper.ActionStateSwipe)
            {
                return;
            }

            if (!_initiated)
            {
                Initiate();
            }

            var itemView = viewHolder.ItemView;
            var viewByType = itemView.FindViewById<View>(Resource.Id.include_swipe_back_view);
            var isViewTypeIncluded = viewByType != null && IsSwipeEnabled;
            var height = itemView.Bottom - itemView.Top;
            // The icon is placed as a square of its intrinsic width and centred vertically. For
            // example, a 120 px row with a 48 px icon puts the icon's top 36 px below the row's
            // top.
            var maskedDrawableTop = itemView!.Top + (height - _maskedDrawable!.IntrinsicWidth) / 2;
            var maskedDrawableWidth = _maskedDrawable.IntrinsicWidth;
            var maskedDrawableHeight = _maskedDrawable.IntrinsicWidth;

            var maskedDrawableBottom = maskedDrawableTop + maskedDrawableHeight;
            // maskedBottom is the band's top edge and maskedTop its bottom edge, as the SetBounds
            // calls use them. When the include view is present and swiping is enabled, that view's
            // top and bottom margins inset the band.
            var maskedBottom = isViewTypeIncluded ? (int)(itemView.Top + viewByType!.GetTopMargin()) : itemView.Top;
            var maskedTop = isViewTypeIncluded ? (int)(itemView.Bottom - viewByType!.GetBottomMargin()) : itemView.Bottom;

            int maskedDrawableLeft;
            int maskedDrawableRight;
            // A positive dX is a swipe to the right. The band then grows from the left edge by dX,
            // and the icon sits at the left after swipeDeleteMargin plus the left margin.
            if (dX > 0)
            {
                maskedDrawableLeft = itemView.Left + _maskedBackgroundMarginLeft
                    + (isViewTypeIncluded ? (int)viewByType!.GetLeftMargin() : (int)itemView.GetLeftMargin());
                maskedDrawableRight = maskedDrawableLeft + maskedDrawableWidth;
                var maskedLeft = isViewTypeIncluded ? viewByType!.Left : itemView.Left;
                var maskedBackgroundRight = (int)dX + maskedLeft;
                _maskedBackground!.SetBounds(maskedLeft, maskedBottom, maskedBackgroundRight, maskedTop);
            }
            else
            {
                maskedDrawableRight = itemView.Right - _maskedBackgroundMarginLeft
                    - (isViewTypeIncluded ? (int)viewByType!.GetRightMargin() : (int)itemView.GetRightMargin());
                maskedDrawableLeft = maskedDrawableRight - maskedDrawableWidth;
                var maskedBackgroundRight = isViewTypeIncluded ? viewByType!.Right : itemView.Right;
                // dX is zero or negative here, so the band starts dX pixels left of the right
                // edge. For example, a right edge of 1080 and a dX of -200 give a band from 880 to
                // 1080.
                var maskedBackgroundLeft = maskedBackgroundRight + (int)dX;
                _maskedBackground!.SetBounds(maskedBackgroundLeft, maskedBottom, maskedBackgroundRight, maskedTop);
            }

            // Frames where the row is practically at rest skip drawing. The background is drawn
            // first so the icon appears on top of it.
            if (Math.Abs(dX) > 0.5)
            {
                _maskedDrawable.SetBounds(maskedDrawableLeft, maskedDrawableTop, maskedDrawableRight, maskedDrawableBottom);
                _maskedBackground.Draw(canvas!);
                _maskedDrawable.Draw(canvas!);
            }

            base.OnChildDrawOver(canvas, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }

        /// <summary>
        /// Releases both drawables whatever the value of the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_maskedBackground != null)
            {
                _maskedBackground.Dispose();
                _maskedBackground = null;
            }

            if (_maskedDrawable != null)
            {
                _maskedDrawable.Dispose();
                _maskedDrawable = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on the first swipe frame. If the context has been collected it returns early and
        /// leaves _initiated false.
        /// </summary>
        private void Initiate()
        {
            if (!_context!.TryGetTarget(out var context))
            {
                return;
            }

            var colorStoreings = new Color(ContextCompat.GetColor(context, _maskedBackgroundColor));

            _maskedDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.ic_keyboard_arrow_left_black_24dp);
            // SrcAtop with white tints every opaque pixel of the arrow icon white while keeping
            // its shape.
            _maskedDrawable!.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcAtop));
            _maskedBackground = new ColorDrawable(colorStoreings);
            // Gap in pixels between the row edge and the icon, used on both sides in
            // OnChildDrawOver.
            _maskedBackgroundMarginLeft = context.Resources!.GetDimensionPixelSize(Resource.Dimension.swipeDeleteMargin);
            _initiated = true;
        }

        private bool HasSwipePrerequisiteBeenMet(
            BindingRecyclerAdapter<T, TViewHolder> listAdapterBase,
            int position,
            RecyclerView.ViewHolder viewHolder)
        {
            // The rules apply only when every item is a ClaimItemViewModel2; if any other item is
            // present the swipe is allowed. Equal counts also mean claimItems keeps the adapter
            // order, so claimItems[position] is the swiped row.
            var listCount = listAdapterBase.DataSource.Count;
            var claimItemCount = listAdapterBase.DataSource.OfType<ClaimItemViewModel2>().Count();
            if (listCount != claimItemCount)
            {
                return false;
            }

            var claimItems = listAdapterBase.DataSource.OfType<ClaimItemViewModel2>().ToList();
            var medicareBenefitItems = claimItems
                .Where(x => x.MedicareBenefit > 0)
                .ToList();
            var costItems = claimItems
                .Where(x => x.Cost > 0)
                .ToList();

            // First rule: among several items, the swiped one is the only one with a positive
            // Medicare benefit. ReferenceEquals matches that exact instance, not one with equal
            // values.
            if (medicareBenefitItems.Count == 1
                && claimItems.Count > 1
                && ReferenceEquals(medicareBenefitItems.FirstOrDefault(), claimItems[position]))
            {
                if (_context!.TryGetTarget(out var context))
                {
                    if (context.Resources != null)
                    {
                        // The dialog service is resolved from the application container each time
                        // a swipe is refused.
                        var userDialogueService = Autofac.ResolutionExtensions.Resolve<IDialogService>(ContainerBootstrap.Container);
                        // The title and body depend on whether the items other than the swiped one
                        // carry no cost.
                        var swipedItem = claimItems[position];
                        // Example: benefits [30, 0] and costs [0, 0] with row 0 swiped give the
                        // information-only texts; costs [0, 20] give the co-payment texts.
                        var othersHaveNoCost = claimItems.Where(x => !ReferenceEquals(x, swipedItem)).All(x => x.Cost == 0);
                        var messageTitle = othersHaveNoCost
                                           ? context.Resources.GetString(Resource.String.MyBravavel_Benefits_InformationOnly)
                                           : context.Resources.GetString(Resource.String.MyBravavel_Benefits_CoPayment);
                        var messageBody = othersHaveNoCost
                                          ? context.Resources.GetString(Resource.String.MyBravavel_Benefits_InformationOnlyMessage)
                                          : context.Resources.GetString(Resource.String.MyBravavel_Benefits_CoPaymentMessage);

                        userDialogueService.ShowMessage(messageTitle, messageBody);
                        // Rebinds the row so it is shown again rather than left swiped away.
                        listAdapterBase.NotifyItemChanged(viewHolder.AdapterPosition);
                        return true;
                    }
                }
            }

            // Second rule, reached when the first did not refuse: the swiped row is the only one
            // with a positive cost, for example costs [0, 50, 0] with row 1 swiped. If the context
            // or its resources are gone, neither rule refuses and false is returned.
            if (costItems.Count == 1
                && claimItems.Count > 1
                && ReferenceEquals(costItems.FirstOrDefault(), claimItems[position]))
            {
                if (_context!.TryGetTarget(out var context))
                {
                    if (context.Resources != null)
                    {
                        var userDialogueService = Autofac.ResolutionExtensions.Resolve<IDialogService>(ContainerBootstrap.Container);
                        userDialogueService.ShowMessage(
                            context.Resources.GetString(Resource.String.MyBravavel_Benefits_CoPayment),
                            context.Resources.GetString(Resource.String.MyBravavel_Benefits_CoPaymentMessage));
                        listAdapterBase.NotifyItemChanged(viewHolder.AdapterPosition);
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Row holder exposing an optional action button and content layout, both assigned by callers.
    /// </summary>
    public class CartItemViewHolder : ChoiceViewHolder
    {
        private Button? _buttonArrow;
        private RelativeLayout? _swipeBackTextView;

        public CartItemViewHolder(View itemView)
            : base(itemView)
        {
        }

        public CartItemViewHolder(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Button? ActionButton
        {
            get { return _buttonArrow; }

            set { _buttonArrow = value; }
        }

        public RelativeLayout? ContentLayout
        {
            get { return _swipeBackTextView; }

            set { _swipeBackTextView = value; }
        }

        /// <summary>
        /// Click listeners are removed before each view is disposed. The fields are then nulled so
        /// a second Dispose skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_buttonArrow != null)
                {
                    _buttonArrow.SetOnClickListener(null);
                    _buttonArrow.Dispose();
                    _buttonArrow = null;
                }

                if (_swipeBackTextView != null)
                {
                    _swipeBackTextView.SetOnClickListener(null);
                    _swipeBackTextView.Dispose();
                    _swipeBackTextView = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
