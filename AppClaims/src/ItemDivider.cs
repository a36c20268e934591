/*
 * Draws one horizontal divider drawable beneath each visible child of a RecyclerView, spanning the
 * list's width inside its left and right padding. The drawable is loaded once in the context
 * constructor and reused for every child, with its bounds reset before each draw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class ItemDivider : RecyclerView.ItemDecoration
    {
        private Drawable divider;

        public ItemDivider(Context context)
        {
            divider = ContextCompat.GetDrawable(context, 2131231239);
        }

        public ItemDivider(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Runs after the children are drawn, so dividers paint over item content. Only children
        /// currently attached to the RecyclerView are walked, not every adapter item.
        /// </summary>
        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            var left = parent.PaddingLeft;
            var right = parent.Width - parent.PaddingRight;
            var childCount = parent.ChildCount;

            for (var i = 0; i < childCount; i++)
            {
                var child = parent.GetChildAt(i);
                var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
                // The divider starts below the child's bottom margin and is as tall as the
                // drawable's intrinsic height; e.g. a child bottom of 200, a margin of 8 and a
                // height of 2 give a divider from 208 to 210.
                var top = child.Bottom + layoutParams.BottomMargin;
                var bottom = top + divider.IntrinsicHeight;
                divider.SetBounds(left, top, right, bottom);
                divider.Draw(c);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (divider != null)
                {
                    divider.Dispose();
                    divider = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
