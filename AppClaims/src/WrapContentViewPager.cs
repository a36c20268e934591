/*
 * Sizes a view pager to fit its tallest page rather than filling its parent. OnMeasure measures
 * every child with no height limit, keeps the largest height, adds a system dimension read through
 * PagerTabStripHeight, and passes that total as an exact height to the base measure.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/WrapContentViewPager")]
    public class WrapContentViewPager : AnimationCorrectedViewPager
    {
        public WrapContentViewPager(Context context) : base(context)
        {
        }

        public WrapContentViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WrapContentViewPager(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        private int PagerTabStripHeight
        {
            get
            {
                // Both values start at zero, so the property yields 0 when the lookup finds no
                // resource.
                int heightResourceId = 0;
                int height = 0;
                heightResourceId = Resources.GetIdentifier("height", "dimen", "android");
                if (heightResourceId > 0)
                {
                    height = Resources.GetDimensionPixelSize(heightResourceId);
                }

                return height;
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int height = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // An unspecified height spec lets each page report its natural height instead of
                // being clipped to the parent.
                child.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                var h = child.MeasuredHeight;
                if (h > height)
                {
                    height = h;
                }
            }

            height += PagerTabStripHeight;

            // Example: pages of 120 and 200 px plus 48 px give exactly 248 px.
            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        public int ConvertDpToPx(int dp)
        {
            var displayMetrics = this.Context.Resources.DisplayMetrics;
            // Adding 0.5 before truncating rounds positive values, so 3 dp at density 1.5 gives
            // 4.5 + 0.5, which is 5 px.
            var px = (int)((dp * displayMetrics.Density) + 0.5);
            return px;
        }
    }
}
