/*
 * Draws a horizontal divider line between RecyclerView items. GetItemOffsets reserves a gap equal
 * to the stroke width below every item except the last. OnDraw draws a line across each visible
 * child, inset by the start and end margins. The line follows the child's translation and fades
 * with its alpha, and the alignment decides whether it sits at the child's bottom or top edge.
 */
using System;
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class LineItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly float dividerStartMargin;
        private readonly float dividerEndMargin;
        /// <summary>
        /// Up places the line below the child; any other value places it at the child's top.
        /// </summary>
        private readonly PopDirection dividerItemAlignment;
        private Paint mPaint = new Paint();
        /// <summary>
        /// Alpha of the configured colour, kept so that per-child fading scales it instead of
        /// replacing it.
        /// </summary>
        private int defaultColourDrawerAlpha;

        public LineItemDecoration(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// height is both the stroke width and the gap reserved under each item.
        /// </summary>
        public LineItemDecoration(Color color, float height = 0, float dividerStartMargin = 0, float dividerEndMargin = 0, PopDirection dividerItemAlignment = PopDirection.Up)
        {
            this.dividerStartMargin = dividerStartMargin;
            this.dividerEndMargin = dividerEndMargin;
            this.dividerItemAlignment = dividerItemAlignment;

            mPaint = new Paint();
            mPaint.Color = color;
            mPaint.StrokeWidth = height;
            defaultColourDrawerAlpha = mPaint.Alpha;
        }

        public override void GetItemOffsets(Rect outRect, global::Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        {
            // Example: with 5 items, positions 0 to 3 get a bottom gap of the stroke width and
            // position 4 gets none.
            if (((RecyclerView.LayoutParams)view.LayoutParameters).ViewAdapterPosition < state.ItemCount - 1)
                outRect.Set(0, 0, 0, (int)mPaint.StrokeWidth);
            else
                outRect.SetEmpty();
        }

        public override void OnDraw(Canvas canvas, RecyclerView parent, RecyclerView.State state)
        {
            var halfDividerHeight = (int)(mPaint.StrokeWidth / 2);

            for (int i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);

                // Children whose adapter position is at or beyond the current item count get no
                // line.
                if (((RecyclerView.LayoutParams)child.LayoutParameters).ViewAdapterPosition >= state.ItemCount)
                    continue;

                // Example: colour alpha 200 and a child at alpha 0.5 give a line alpha of 100.
                mPaint.Alpha = (int)(child.Alpha * defaultColourDrawerAlpha);
                var dividerYPosition = GetDividerYPosition(child, halfDividerHeight);

                // Adding TranslationX keeps the line moving with a child that is shifted
                // horizontally.
                canvas.DrawLine(child.Left + child.TranslationX + dividerStartMargin, dividerYPosition, child.Right + child.TranslationX - dividerEndMargin, dividerYPosition, mPaint);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The Paint is released whether or not disposal is explicit.
            if (mPaint != null)
            {
                mPaint.Dispose();
                mPaint = null;
            }

            base.Dispose(disposing);
        }

        private float GetDividerYPosition(global::Android.Views.View child, int halfDividerHeight)
        {
            // Example: stroke 4 gives half height 2; with Up the line is centred at Bottom+2,
            // filling the 4-pixel gap reserved below the child, and otherwise it is centred at
            // Top+2.
            if (dividerItemAlignment == PopDirection.Up)
                return child.Bottom + halfDividerHeight + child.TranslationY;
            else
                return child.Top + halfDividerHeight + child.TranslationY;
        }
    }
}
