/*
 * Bottom sheet behavior that declines every touch event, so the user cannot drag the sheet.
 */
using System;
using AndroidX.CoordinatorLayout.Widget;
using Android.Util;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.BottomSheet;

namespace App.Claims
{
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/LockedBottomSheetBehavior")]
    public class LockedBottomSheetBehavior : BottomSheetBehavior
    {
        public LockedBottomSheetBehavior()
        {
        }

        public LockedBottomSheetBehavior(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public LockedBottomSheetBehavior(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Returning false leaves touches to the sheet's children instead of the behavior taking
        /// them over to start a drag.
        /// </summary>
        public override bool OnInterceptTouchEvent(CoordinatorLayout parent, Java.Lang.Object child, MotionEvent? ev)
        {
            return false;
        }

        /// <summary>
        /// Returning false means the behavior consumes no touch, so the base class's drag handling
        /// is skipped.
        /// </summary>
        public override bool OnTouchEvent(CoordinatorLayout parent, Java.Lang.Object child, MotionEvent? ev)
        {
            return false;
        }
    }
}
