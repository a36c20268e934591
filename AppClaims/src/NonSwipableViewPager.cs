/*
 * View pager that neither intercepts nor consumes any touch, so the user cannot swipe between
 * pages.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace App.Claims
{
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/NonSwipableViewPager")]
    public class NonSwipableViewPager : BaseViewPager
    {
        public NonSwipableViewPager(Context context)
            : base(context)
        {
        }

        public NonSwipableViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public NonSwipableViewPager(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Not intercepting leaves touches to the current page's own child views.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent? e)
        {
            return false;
        }

        /// <summary>
        /// Returning false consumes nothing, so the pager tracks no swipe gesture.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent? e)
        {
            return false;
        }
    }
}
