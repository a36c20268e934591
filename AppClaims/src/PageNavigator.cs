/*
 * Builds a horizontal strip with a previous button, a row of page dots and a next button, and
 * tracks the selected page. Initialize creates every view in code, selects page 0 through
 * UpdateState and then wires both buttons to one click handler. UpdateState and the color setters
 * need Initialize to have run first. A button click moves the position by one, within 0 to count
 * minus 1, redraws the strip and raises SelectedPositionChanged. A direct call to UpdateState
 * redraws without raising the event.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WeakEvent;
using Color = Android.Graphics.Color;

namespace App.Claims
{
    public class PageNavigator : IDisposable
    {
        private static readonly Color DefaultSelectedColor = Color.Black;
        private static readonly Color DefaultUnselectedColor = Color.Gray;
        private readonly List<ImageView> indicators = new List<ImageView>();
        /// <summary>
        /// Handlers are held weakly, so a subscription alone does not keep the subscriber alive.
        /// </summary>
        private readonly WeakEventSource<EventArgs> selectedPositionChanged = new WeakEventSource<EventArgs>();
        private Color selectedColor = DefaultSelectedColor;
        private Color unselectedColor = DefaultUnselectedColor;
        private WeakReference<Context> contextReference;
        /// <summary>
        /// Index of the selected page; button clicks keep it within 0 to count minus 1.
        /// </summary>
        private int position;
        private int count;
        private LinearLayout container;
        private ImageButton previousButton;
        private ImageButton nextButton;

        public View ContainerView => container;

        public event EventHandler<EventArgs> SelectedPositionChanged
        {
            add => selectedPositionChanged.Subscribe(value);
            remove => selectedPositionChanged.Unsubscribe(value);
        }

        public int Position => position;

        public void Initialize(int count, Context context)
        {
            contextReference = new WeakReference<Context>(context);

            this.count = count;
            selectedColor = DefaultSelectedColor;
            unselectedColor = DefaultUnselectedColor;

            // outer container
            container = new LinearLayout(context)
            {
                Orientation = Orientation.Horizontal
            };

            // The strip fills its parent frame and centers its content.
            var frameLayoutParameters = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            {
                Gravity = GravityFlags.Center
            };
            container.LayoutParameters = frameLayoutParameters;
            container.SetGravity(GravityFlags.Center);

            // Starts hidden because the first page has no previous page; the UpdateState(0) call
            // below keeps it hidden.
            previousButton = new ImageButton(context)
            {
                Visibility = ViewStates.Invisible
            };
            previousButton.SetBackgroundColor(Color.Transparent);
            previousButton.SetImageResource(2131231175);
            previousButton.ImportantForAccessibility = ImportantForAccessibility.No;

            nextButton = new ImageButton(context);
            nextButton.SetBackgroundColor(Color.Transparent);
            nextButton.SetImageResource(2131231156);
            nextButton.ImportantForAccessibility = ImportantForAccessibility.No;

            // Each button takes one weight share like each dot, plus a margin from a dimension
            // resource on the side facing the dots. For example, with three pages the row splits
            // into five equal shares before margins.
            var previousLayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 1,
                MarginEnd = context.Resources.GetDimensionPixelSize(2131165899)
            };
            container.AddView(previousButton, previousLayoutParameters);

            for (var i = 0; i < this.count; i++)
            {
                var imageView = new ImageView(context);
                imageView.SetImageDrawable(ContextCompat.GetDrawable(context, 2131231213));

                var lightLayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1
                };
                container.AddView(imageView, lightLayoutParameters);

                indicators.Add(imageView);
            }

            var nextLayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 1,
                MarginStart = context.Resources.GetDimensionPixelSize(2131165899)
            };
            container.AddView(nextButton, nextLayoutParameters);

            // Selecting page 0 sets the button visibility and the dot drawables; it raises no
            // event.
            UpdateState(0);

            previousButton.Click += OnNavigationButtonClick;
            nextButton.Click += OnNavigationButtonClick;
        }

        /// <summary>
        /// Sets the position and redraws without range checks and without raising
        /// SelectedPositionChanged. Button visibility is set before the context check, so it still
        /// updates after the context has been collected. With a count of 1, both buttons are hidden
        /// at position 0.
        /// </summary>
        public void UpdateState(int position)
        {
            this.position = position;
            nextButton.Visibility = this.position == count - 1 ? ViewStates.Invisible : ViewStates.Visible;
            previousButton.Visibility = this.position == 0 ? ViewStates.Invisible : ViewStates.Visible;

            if (!contextReference.TryGetTarget(out var context))
            {
                return;
            }

            for (var i = 0; i < count; i++)
            {
                var redResource = i == position ? 2131231212 : 2131231213;

                var imageViewDrawable = ContextCompat.GetDrawable(context, redResource);

                // A custom tint is applied only when it differs from the default color. Mutate
                // gives this drawable its own state, so the filter does not spread to other
                // drawables from the same resource.
                if (selectedColor != DefaultSelectedColor && i == position)
                {
                    imageViewDrawable.Mutate()
                        .SetColorFilter(new PorterDuffColorFilter(selectedColor, PorterDuff.Mode.SrcIn));
                }

                if (unselectedColor != DefaultUnselectedColor && i != position)
                {
                    imageViewDrawable.Mutate()
                        .SetColorFilter(new PorterDuffColorFilter(unselectedColor, PorterDuff.Mode.SrcIn));
                }

                indicators[i].SetImageDrawable(imageViewDrawable);
            }
        }

        public void SetSelectedColor(int color)
        {
            selectedColor = new Color(color);
            UpdateState(position);
        }

        public void SetUnselectedColor(int color)
        {
            unselectedColor = new Color(color);
            UpdateState(position);
        }

        /// <summary>
        /// Unhooks the click handler from each button before disposing it. Initialize must run
        /// again before UpdateState, because the views and indicators are released.
        /// </summary>
        public void Dispose()
        {
            foreach (var image in indicators)
            {
                image.Dispose();
            }

            indicators.Clear();

            container?.Dispose();
            container = null;

            if (nextButton != null)
            {
                nextButton.Click -= OnNavigationButtonClick;
                nextButton.Dispose();
                nextButton = null;
            }

            if (previousButton != null)
            {
                previousButton.Click -= OnNavigationButtonClick;
                previousButton.Dispose();
                previousButton = null;
            }
        }

        /// <summary>
        /// Tells the buttons apart by comparing the sender by reference, and any other sender
        /// counts as previous. For example, with position 1 and count 3, next gives 2 and raises
        /// the event, while next at position 2 gives 3 and is ignored.
        /// </summary>
        private void OnNavigationButtonClick(object sender, EventArgs e)
        {
            var nextPosition = position + (sender == nextButton ? 1 : -1);

            // These bounds guards keep the position within 0 to count minus 1 even if a click
            // arrives while the button is hidden.
            if (nextPosition >= count)
            {
                return;
            }

            if (nextPosition < 0)
            {
                return;
            }

            // The state is updated before the event, so handlers read the new Position.
            UpdateState(nextPosition);
            selectedPositionChanged.Raise(this, EventArgs.Empty);
        }
    }
}
