/*
 * Paints a solid-colour band across the full width of the RecyclerView while its item animator is
 * running, filling the vertical gap left as children slide. OnDraw scans the layout manager's
 * children and uses the last one translated upward and the first one translated downward to set
 * the band's top and bottom. When only one of these exists, the band covers just that child's
 * displaced distance. The drawable comes from the colour constructor and is released in Dispose.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class ColorDividerDecoration : RecyclerView.ItemDecoration
    {
        private Drawable dividerVertical;

        public ColorDividerDecoration(Color dividerColor)
        {
            this.dividerVertical = new ColorDrawable(dividerColor);
        }

        public ColorDividerDecoration(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc />
        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            // Only draws during item animations; otherwise only the base decoration runs.
            if (parent.GetItemAnimator().IsRunning)
            {
                View fab = null;
                View movingDownChild = null;
                int left = 0;
                // The band always spans the full parent width; only top and bottom vary with the
                // moving children.
                int right = parent.Width;
                int bottom = 0;
                int top = 0;

                int childCount = parent.GetLayoutManager().ChildCount;
                for (int i = 0; i < childCount; i++)
                {
                    View child = parent.GetLayoutManager().GetChildAt(i);
                    if (child.TranslationY < 0)
                    {
                        // Later upward-moving children overwrite earlier ones, so fab ends up as
                        // the last child with negative translation.
                        fab = child;
                    }
                    else if (child.TranslationY > 0)
                    {
                        if (movingDownChild == null)
                        {
                            movingDownChild = child;
                        }
                    }
                }

                if (fab != null && movingDownChild != null)
                {
                    // Both moving: e.g. fab.Bottom 300 with TranslationY -100 gives top 200, and
                    // movingDownChild.Top 400 with TranslationY 50 gives bottom 450.
                    top = fab.Bottom + (int)fab.TranslationY;
                    bottom = movingDownChild.Top + (int)movingDownChild.TranslationY;
                }
                else if (fab != null)
                {
                    // Only an upward mover: the band is the strip uncovered below it, e.g. Bottom
                    // 300 and TranslationY -100 give 200..300.
                    top = fab.Bottom + (int)fab.TranslationY;
                    bottom = fab.Bottom;
                }
                else if (movingDownChild != null)
                {
                    // Only a downward mover: the band is the strip uncovered above it, from its
                    // laid-out Top to its translated Top.
                    top = movingDownChild.Top;
                    bottom = movingDownChild.Top + (int)movingDownChild.TranslationY;
                }

                // With no translated child, all bounds stay 0 and the band has zero height.
                this.dividerVertical.SetBounds(left, top, right, bottom);
                this.dividerVertical.Draw(c);
            }

            // ItemDecoration.OnDraw runs before the children draw, so the band appears beneath the
            // sliding items.
            base.OnDraw(c, parent, state);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is cleared after release, so a second Dispose skips it.
                if (this.dividerVertical != null)
                {
                    this.dividerVertical.Dispose();
                    this.dividerVertical = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
