/*
 * A view pager that ignores touch input, so users cannot swipe between pages and pages change only
 * from code.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

using AndroidX.ViewPager.Widget;
using Object = Java.Lang.Object;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/NonSwipableViewPager")]
    public class FormPager : AnimationCorrectedViewPager
    {
        public FormPager(Context context)
            : base(context)
        {
        }

        public FormPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        public FormPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            // Returning false leaves touches with child views.
            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Not consuming the event means drags never move pages.
            return false;
        }
    }
}
