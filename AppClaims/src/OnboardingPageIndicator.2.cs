/*
 * Builds a row of dot images for onboarding pages and highlights the dot of the current page.
 * Initialize inflates the row layout, adds count equally weighted dots and then calls
 * RefreshDots(0). RefreshDots and the color setters must come after Initialize, because they read
 * the context reference and the dot list it sets. Each refresh loads fresh drawables and tints one
 * only when the matching color differs from its default. The context is held weakly, and refreshes
 * silently stop once it has been collected.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Color = Android.Graphics.Color;
using View = Android.Views.View;    
namespace App.Claims
{
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/OnboardingPageIndicator")]
    public class OnboardingPageIndicator : IDisposable
    {
        private readonly List<ImageView> dots = new List<ImageView>();
        /// <summary>
        /// Held weakly so the indicator does not keep the context alive; RefreshDots returns early
        /// once it is gone.
        /// </summary>
        private WeakReference<Context> contextReference;
        private LinearLayout container;
        private Color selectedColor = DefaultSelectedColor;
        private Color unselectedColor = DefaultUnselectedColor;
        private int currentPosition;
        private int count;

        public View ContainerView => container;

        /// <summary>
        /// Calling this again replaces the previous set of dots in the list.
        /// </summary>
        public void Initialize(int count, Context context)
        {
            contextReference = new WeakReference<Context>(context);

            this.count = count;
            selectedColor = DefaultSelectedColor;
            unselectedColor = DefaultUnselectedColor;

            container = (LinearLayout)View.Inflate(context, 2131558753, null);
            dots.Clear();

            for (var i = 0; i < this.count; i++)
            {
                var imageView = new ImageView(context);
                imageView.SetImageDrawable(ContextCompat.GetDrawable(context, 2131231213));

                // A width of 0 with a weight of 1 splits the row evenly; e.g. four dots each take
                // a quarter of the width.
                var layoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1
                };
                container.AddView(imageView, layoutParams);

                dots.Add(imageView);
            }

            RefreshDots(0);
        }

        public void RefreshDots(int position)
        {
            // The position is stored before the context check, so a later color change refreshes
            // the same dot.
            currentPosition = position;

            if (!contextReference.TryGetTarget(out var context))
            {
                return;
            }

            for (var i = 0; i < count; i++)
            {
                // The selected dot uses one drawable resource, and every other dot uses the other.
                var redResource = i == position ? 2131231212 : 2131231213;

                var oldImageViewDrawable = ContextCompat.GetDrawable(context, redResource);

                // The tint is applied only when the color differs from the default, so setting
                // black as the selected color leaves the drawable untinted. Mutate gives this
                // drawable its own state, so the filter does not carry over to other drawables
                // from the same resource.
                if (selectedColor != DefaultSelectedColor && i == position)
                {
                    oldImageViewDrawable.Mutate()
                        .SetColorFilter(new PorterDuffColorFilter(selectedColor, PorterDuff.Mode.SrcIn));
                }

                if (unselectedColor != DefaultUnselectedColor && i != position)
                {
                    oldImageViewDrawable.Mutate()
                        .SetColorFilter(new PorterDuffColorFilter(unselectedColor, PorterDuff.Mode.SrcIn));
                }

                dots[i].SetImageDrawable(oldImageViewDrawable);
            }
        }

        public void SetSelectedColor(int color)
        {
            selectedColor = new Color(color);
            RefreshDots(currentPosition);
        }

        public void SetUnselectedColor(int color)
        {
            unselectedColor = new Color(color);
            RefreshDots(currentPosition);
        }

        /// <summary>
        /// Disposes the dot wrappers and the container. Initialize must run again before any
        /// further refresh, because count is kept while the dot list is emptied.
        /// </summary>
        public void Dispose()
        {
            foreach (var image in dots)
            {
                image.Dispose();
            }

            dots.Clear();

            container?.Dispose();
            container = null;
        }

        private static readonly Color DefaultSelectedColor = Color.Black;

        private static readonly Color DefaultUnselectedColor = Color.Gray;
    }
}
