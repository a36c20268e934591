/*
 * A RecyclerView item decoration that reserves a gap below each item and draws a horizontal line
 * in it, coloured per adapter position. GetItemOffsets sets the gap to the paint's stroke width.
 * OnDrawOver then draws a line of that thickness under each visible child, inset by the left and
 * right margins. ColorSelector must be assigned before the list is first drawn.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
	public class ColorfulDividerDecoration : RecyclerView.ItemDecoration
	{
		private readonly float leftOfMargin;
		private readonly float rightOfMargin;
		private readonly PopDirection paintAlignment;
		private Paint paint = new Paint();
		private int originalPaintAlpha;
		/// <summary>
		/// Maps an adapter position to the line colour and is called once per visible child on
		/// every draw.
		/// </summary>
		public Func<int, global::Android.Graphics.Color> ColorSelector;

        public ColorfulDividerDecoration(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        public ColorfulDividerDecoration(Context context, float width = 0, float leftOfMargin = 0, float rightOfMargin = 0, PopDirection paintAlignment = PopDirection.Up)
		{
			paint = new Paint();
			paint.StrokeWidth = width;
			this.leftOfMargin = leftOfMargin;
			this.rightOfMargin = rightOfMargin;
			this.originalPaintAlpha = this.paint.Alpha;
			this.paintAlignment = paintAlignment;
		}

		public override void OnDrawOver(global::Android.Graphics.Canvas c, RecyclerView parent, RecyclerView.State state)
		{
			// Drawing throws when no selector is assigned.
			if (this.ColorSelector == null)
			{
				throw new ArgumentNullException(nameof(this.ColorSelector));
			}

			// The stroke width is also the divider thickness, truncated to whole pixels, so 3.5
			// becomes 3.
			var dividerSize = (int)paint.StrokeWidth;

			for (var i = 0; i < parent.ChildCount; i++)
			{
				var child = parent.GetChildAt(i);

				var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
				var layoutChildAdapterPosition = layoutParams.ViewAdapterPosition;

				// Skips children without a valid adapter position, such as -1 for a view being
				// removed, or positions past the current item count.
				if (layoutChildAdapterPosition < 0 || layoutChildAdapterPosition >= state.ItemCount)
				{
					continue;
				}

				paint.Color = this.ColorSelector(layoutChildAdapterPosition);

				// Centres the line in the gap below the margin: with bottom 200, bottom margin 8
				// and width 4, y is 210, so the stroke covers 208 to 212.
				var top = child.Bottom + layoutParams.BottomMargin + (dividerSize / 2);

				c.DrawLine(
					this.leftOfMargin,
					top,
					parent.Width - rightOfMargin,
					top,
					paint);
			}
		}

		public override void GetItemOffsets(global::Android.Graphics.Rect outRect, global::Android.Views.View view, RecyclerView parent, RecyclerView.State state)
		{
			var layoutChildAdapterPosition = parent.GetChildAdapterPosition(view);
			// Reserves the divider thickness below every item, including the last one.
			outRect.Bottom = (int)paint.StrokeWidth;
		}

        protected override void Dispose(bool disposing)
        {
            // The native Paint is released only on explicit disposal.
            if (disposing)
            {
                if (paint != null)
                {
                    paint.Dispose();
                    paint = null!;
                }
            }

            base.Dispose(disposing);
        }
    }
}
