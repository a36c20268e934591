/*
 * A TabLayout whose height is fixed from two dimension resources rather than its content. Every
 * constructor, including the JNI one, runs Initialize, which sets the first child's layout height
 * to wrap content when that child is a ViewGroup with layout parameters.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Google.Android.Material.Tabs;
using JetBrains.Annotations;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/WrapContentTabLayout")]
    public class WrapContentTabLayout : TabLayout
    {
        private ViewGroup _tabStrip;

        protected WrapContentTabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
            Initialize();
        }

        public WrapContentTabLayout([NotNullAttribute] Context context) : base(context)
        {
            Initialize();
        }

        public WrapContentTabLayout([NotNullAttribute] Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public WrapContentTabLayout([NotNullAttribute] Context context, IAttributeSet attrs, int defStyleAttr) : base(
            context, attrs, defStyleAttr)
        {
            Initialize();
        }

        private void Initialize()
        {
            _tabStrip = GetChildAt(0) as ViewGroup;
            if (_tabStrip?.LayoutParameters != null)
                _tabStrip.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Two dimension resources looked up by numeric id; with no Resources both fall back to
            // 0, giving a height of 0.
            var top = Resources?.GetDimensionPixelSize(2131165962) ?? 0;
            var bottom = Resources?.GetDimensionPixelSize(2131166187) ?? 0;
            // Example: top 48 px and bottom 8 px give 48 + 16 = 64 px, replacing whatever height
            // the base measure chose, and the layout parameters are updated to match.
            var customTabbarHeight = top + bottom * 2;
            SetMeasuredDimension(MeasuredWidth, customTabbarHeight);
            if (LayoutParameters != null)
                LayoutParameters.Height = customTabbarHeight;
        }
    }
}
