/*
 * A pager that sizes its height to its tallest child plus an optional bottom margin. It measures
 * the children first, then passes that height to the base class as an exact spec.
 */
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Content;
using System;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/WrapContentViewPager")]
    public class WrapContentViewPager : AutoScrollViewPager
    {
        public WrapContentViewPager(Context context) : base(context)
        {
        }

        public WrapContentViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WrapContentViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var height = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // An unspecified height lets each child report its natural height rather than one
                // bounded by the parent.
                child.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                var h = child.MeasuredHeight;
                if (h > height) height = h;
            }

            height += ActivityIndicatorBottomMarginHeight;

            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        private int ActivityIndicatorBottomMarginHeight
        {
            get
            {
                // GetIdentifier returns 0 when the android package has no such dimen, and then no
                // margin is added.
                var heightDimen = Resources.GetIdentifier("activity_indicator_margin_bottom", "dimen", "android");
                int height = 0;
                if (heightDimen > 0)
                    height = Resources.GetDimensionPixelSize(heightDimen);

                return height;
            }
        }

        public int DpToPx(int dp)
        {
            var displayMetrics = Context.Resources.DisplayMetrics;
            // Adding 0.5 before the cast rounds to nearest: 10 dp at density 2.75 gives 27.5 + 0.5
            // = 28 px.
            return (int)(dp * displayMetrics.Density + 0.5d);
        }
    }
}
