/*
 * Builds a horizontal pager strip of a left arrow button, one dot per page and a right arrow
 * button, all sized by equal layout weights. Initialize creates the views and must run before
 * ApplyPosition or the color setters, since those use the buttons and dot list it fills.
 * ApplyPosition is the single redraw path: it stores the position, shows or hides the arrows, then
 * swaps each dot's drawable. Arrow clicks step the position by one and raise
 * SelectedPositionChanged, and Dispose detaches the click handlers and releases the views.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// Defines a generic list to keeping track of the <see cref="ImageView"/>.
    /// </summary>
    public class OnboardingPager : IDisposable
    {
        /// <summary>
        /// These defaults also serve as sentinels: ApplyPosition tints a dot only when the chosen
        /// color differs from them, so setting black as the active color leaves the drawable's own
        /// color untouched.
        /// </summary>
        private static readonly Color DefaultSelectedQuestionColor = Color.Black;
        private static readonly Color DefaultQuestionColor = Color.Gray;

        private readonly List<ImageView> imageViews = new List<ImageView>();
        /// <summary>
        /// Handlers are kept in a WeakEventSource rather than a plain delegate field, and the
        /// event's add and remove forward to it.
        /// </summary>
        private readonly WeakEventSource<EventArgs> selectedPositionChanged = new WeakEventSource<EventArgs>();

        /// <summary>
        /// Held weakly; if the context has been collected, ApplyPosition still updates the position
        /// and arrows but skips redrawing the dots.
        /// </summary>
        private WeakReference<Context> networkContext = null;

        private int currentPosition;
        private int itemsCount;

        private LinearLayout layout;
        private ImageButton leftButton;
        private ImageButton rightButton;

        private Color selectedColor = DefaultSelectedQuestionColor;
        private Color unselectedColor = DefaultQuestionColor;

        /// <summary>
        /// Defines a generic handler for the <see cref="SelectedPositionChanged"/> event.
        /// </summary>
        public event EventHandler<EventArgs> SelectedPositionChanged
        {
            add => this.selectedPositionChanged.Subscribe(value);
            remove => this.selectedPositionChanged.Unsubscribe(value);
        }

        /// <summary>
        /// Gets a view group that contains the pages indicator.
        /// </summary>
        public global::Android.Views.View RootView => this.layout;

        /// <summary>
        /// Gets the current page selection.
        /// </summary>
        public int CurrentPosition => this.currentPosition;

        /// <summary>
        /// Initializes the pages indicator with its previous and next buttons.
        /// </summary>
        /// <param name="viewItemsCount">Indicator count for views.</param>
        /// <param name="context">General app context class.</param>
        public void Initialize(int viewItemsCount, Context context)
        {
            this.networkContext = new WeakReference<Context>(context);
            this.itemsCount = viewItemsCount;
            // Re-initializing resets any tint set earlier through SetActiveColor or
            // SetInactiveColor.
            this.selectedColor = DefaultSelectedQuestionColor;
            this.unselectedColor = DefaultQuestionColor;

            var internalLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            {
                Gravity = GravityFlags.Center,
            };

            this.layout = new LinearLayout(context) { Orientation = Orientation.Horizontal };

            this.layout.LayoutParameters = internalLayout;
            this.layout.SetGravity(GravityFlags.Center);

            {
                // Each arrow slot gets weight 1, like each dot, so with 4 pages the row splits
                // into 6 equal shares before margins.
                var layoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
                {
                    Weight = 1,
                    MarginEnd = context.Resources.GetDimensionPixelSize(Resource.Dimension.bravavel_large_spacing),
                };

                // Starts invisible because the first page has no previous page; Invisible rather
                // than Gone keeps its space, so the dots don't shift when it appears.
                this.leftButton = new ImageButton(context)
                {
                    Visibility = ViewStates.Invisible,
                };

                this.leftButton.SetBackgroundColor(Color.Transparent);
                this.leftButton.SetImageResource(Resource.Drawable.left_icon);
                // The arrows are excluded from accessibility.
                this.leftButton.ImportantForAccessibility = ImportantForAccessibility.No;

                this.rightButton = new ImageButton(context);
                this.rightButton.SetBackgroundColor(Color.Transparent);
                this.rightButton.SetImageResource(Resource.Drawable.right_icon);
                this.rightButton.ImportantForAccessibility = ImportantForAccessibility.No;

                // Only the left button is added here; the right one is added after the dots so the
                // child order is left, dots, right.
                this.layout.AddView(this.leftButton, layoutParams);
            }

            {
                // With a count of zero no dots are created, and clicks then never move the
                // position because every step fails the bounds check.
                for (int i = 0; i < this.itemsCount; i++)
                {
                    var dot = new ImageView(context);

                    dot.SetImageDrawable(ContextCompat.GetDrawable(context, Resource.Drawable.page_indicator_unselected));

                    var layoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                    {
                        Weight = 1,
                    };

                    this.layout.AddView(dot, layoutParams);
                    this.imageViews.Add(dot);
                }
            }

            {
                var layoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
                {
                    Weight = 1,
                    MarginStart = context.Resources.GetDimensionPixelSize(Resource.Dimension.bravavel_large_spacing),
                };

                this.layout.AddView(this.rightButton, layoutParams);
            }

            // Runs before the click handlers are attached and raises no event; it only sets up the
            // first page's arrows and dots.
            this.ApplyPosition(0);

            this.leftButton.Click += this.PageButton_Click;
            this.rightButton.Click += this.PageButton_Click;
        }

        /// <summary>
        /// Sets the current page selection.
        /// </summary>
        /// <param name="position">The current page selection.</param>
        public void ApplyPosition(int position)
        {
            this.currentPosition = position;
            // For 3 pages, position 2 hides the right arrow and position 0 hides the left one; a
            // single page hides both.
            this.rightButton.Visibility = this.currentPosition == this.itemsCount - 1 ? ViewStates.Invisible : ViewStates.Visible;
            this.leftButton.Visibility = this.currentPosition == 0 ? ViewStates.Invisible : ViewStates.Visible;

            // The arrow visibility above is updated even when the context is gone.
            if (!this.networkContext.TryGetTarget(out Context context))
            {
                return;
            }

            for (int i = 0; i < this.itemsCount; i++)
            {
                // A position outside 0 to itemsCount - 1 matches no index, so every dot is drawn
                // unselected.
                int drawableResource = i == position
                    ? Resource.Drawable.page_indicator_selected
                    : Resource.Drawable.page_indicator_unselected;

                var drawable = ContextCompat.GetDrawable(context, drawableResource);

                // Mutate gives this drawable its own state, so the color filter does not spread to
                // other drawables loaded from the same resource.
                if (this.selectedColor != DefaultSelectedQuestionColor && i == position)
                {
                    drawable.Mutate()
                        .SetColorFilter(new PorterDuffColorFilter(this.selectedColor, PorterDuff.Mode.SrcIn));
                }

                if (this.unselectedColor != DefaultQuestionColor && i != position)
                {
                    drawable.Mutate()
                        .SetColorFilter(new PorterDuffColorFilter(this.unselectedColor, PorterDuff.Mode.SrcIn));
                }

                // Indexes the list by itemsCount, relying on Initialize having added exactly that
                // many dots.
                this.imageViews[i].SetImageDrawable(drawable);
            }
        }

        /// <summary>
        /// Sets the color of the page indicator.
        /// </summary>
        /// <param name="color">The color to use for the selected item.</param>
        public void SetActiveColor(int color)
        {
            this.selectedColor = new Color(color);
            // Redraws at the current position so the new color shows at once; the position and
            // arrows stay the same.
            this.ApplyPosition(this.currentPosition);
        }

        /// <summary>
        /// Sets the color of the page indicator.
        /// </summary>
        /// <param name="color">The color to use for the non-selected item.</param>
        public void SetInactiveColor(int color)
        {
            this.unselectedColor = new Color(color);
            this.ApplyPosition(this.currentPosition);
        }

        /// <summary>
        /// Releases managed resources.
        /// </summary>
        public void Dispose()
        {
            foreach (ImageView imageView in this.imageViews)
            {
                imageView.Dispose();
            }

            this.imageViews.Clear();

            if (this.layout is not null)
            {
                this.layout.Dispose();
            }

            this.layout = null;

            if (this.rightButton is not null)
            {
                // The handler is detached before disposing, so the button no longer refers back to
                // this pager.
                this.rightButton.Click -= this.PageButton_Click;
                this.rightButton.Dispose();
            }

            this.rightButton = null;

            if (this.leftButton is not null)
            {
                this.leftButton.Click -= this.PageButton_Click;
                this.leftButton.Dispose();
            }

            this.leftButton = null;
        }

        /// <summary>
        /// Performs a left-right action for the pages indicator.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The sender event arguments.</param>
        private void PageButton_Click(object sender, EventArgs e)
        {
            // The sender is compared by reference; any sender other than the right button steps
            // back. From position 1, the left button gives 0.
            int position = this.currentPosition + (sender == this.rightButton ? 1 : -1);
            // Out-of-range steps return early with no redraw and no event.
            if (position < 0)
            {
                return;
            }
            else if (position >= this.itemsCount)
            {
                return;
            }

            this.ApplyPosition(position);
            // Raised after the redraw, so handlers reading CurrentPosition see the new page;
            // calling ApplyPosition directly never raises this event.
            this.selectedPositionChanged.Raise(this, EventArgs.Empty);
        }
    }
}
