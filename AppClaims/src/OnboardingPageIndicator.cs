using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace App.Claims
{
    /// <summary>
    /// Manages the list of <see cref="ImageView"/> for pages indicator.
    /// </summary>
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/OnboardingPageIndicator")]    public class OnboardingPageIndicator : IDisposable
    {
        /// <summary>
        /// These defaults double as markers: a colour equal to them means no tint is applied and
        /// the drawable's own colour shows.
        /// </summary>
        private static readonly Color DefaultSelectedQuestionColor = Color.Black;
        private static readonly Color DefaultQuestionColor = Color.Gray;
        private readonly List<ImageView> imageViews = new List<ImageView>();
        /// <summary>
        /// Held weakly so the indicator does not keep an activity alive; once it is collected,
        /// refreshes become no-ops.
        /// </summary>
        private WeakReference<Context> networkContext = null;
        private LinearLayout layout;
        private int currentPosition;
        private int count;
        private Color selectedColor = DefaultSelectedQuestionColor;
        private Color defaultColor = DefaultQuestionColor;

        /// <summary>
        /// Initializes pages indicators.
        /// </summary>
        /// <param name="viewItemsCount">Indicator count for views.</param>
        /// <param name="context">General app context class.</param>
        public void Initialize(int viewItemsCount, Context context)
        {
            // Initialize does not clear imageViews, so calling it twice appends a second set of
            // dots while count covers only the first.
            this.networkContext = new WeakReference<Context>(context);

            this.count = viewItemsCount;
            // Colours are reset on each Initialize, so custom colours must be set again after it.
            this.selectedColor = DefaultSelectedQuestionColor;
            this.defaultColor = DefaultQuestionColor;
            this.layout = (LinearLayout)View.Inflate(context, Resource.Layout.onboarding_page_indicator, null);

            for (int i = 0; i < this.count; i++)
            {
                var dot = new ImageView(context);

                // Zero width with weight 1 splits the row evenly, e.g. 4 dots each take a quarter
                // of the width.
                var lp = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1,
                };

                dot.SetImageDrawable(ContextCompat.GetDrawable(context, Resource.Drawable.page_indicator_unselected));

                this.layout.AddView(dot, lp);
                this.imageViews.Add(dot);
            }

            // Page 0 is selected at start; with a count of 0 no dot is drawn.
            this.RefreshDots(0);
        }

        /// <summary>
        /// Sets the selection value.
        /// </summary>
        /// <param name="position">The current page selection.</param>
        public void RefreshDots(int position)
        {
            // The position is stored before the context check so later colour changes reapply it
            // even if this refresh is skipped.
            this.currentPosition = position;

            if (!this.networkContext.TryGetTarget(out Context context))
            {
                return;
            }

            // A position outside 0..count-1 leaves every dot unselected rather than failing.
            for (int i = 0; i < this.count; i++)
            {
                int drawableResource = i == position
                    ? Resource.Drawable.page_indicator_selected
                    : Resource.Drawable.page_indicator_unselected;

                // A fresh drawable is fetched per dot because Mutate below must not tint the
                // shared resource state of other dots.
                var drawable = ContextCompat.GetDrawable(context, drawableResource);

                // A custom colour equal to the default (e.g. black for selected) is treated as no
                // tint.
                if (this.selectedColor != DefaultSelectedQuestionColor && i == position)
                {
                    drawable.Mutate().SetColorFilter(new PorterDuffColorFilter(this.selectedColor, PorterDuff.Mode.SrcIn));
                }

                if (this.defaultColor != DefaultQuestionColor && i != position)
                {
                    drawable.Mutate().SetColorFilter(new PorterDuffColorFilter(this.defaultColor, PorterDuff.Mode.SrcIn));
                }

                this.imageViews[i].SetImageDrawable(drawable);
            }
        }

        /// <summary>
        /// Sets the color of the page indicator.
        /// </summary>
        /// <param name="color">The color to use for the selected item.</param>
        public void SetActiveColor(int color)
        {
            // The int is read as packed ARGB, e.g. 0xFF0000FF is opaque blue.
            this.selectedColor = new Color(color);
            this.RefreshDots(this.currentPosition);
        }

        /// <summary>
        /// Sets the color of the page indicator.
        /// </summary>
        /// <param name="color">The color to use for the unselected item.</param>
        public void SetInactiveColor(int color)
        {
            this.defaultColor = new Color(color);
            this.RefreshDots(this.currentPosition);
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

            // Disposing is idempotent: a second call finds an empty list and a null layout.
            if (this.layout is not null)
            {
                this.layout.Dispose();
            }

            this.layout = null;
        }

        /// <summary>
        /// Gets a view group that contains the pages indicator.
        /// </summary>
        public global::Android.Views.View IndicatorLayout => this.layout;
    }
}
