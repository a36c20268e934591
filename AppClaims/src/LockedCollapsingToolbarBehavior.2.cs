/*
 * App bar behavior that keeps the collapsing toolbar from moving under user gestures. Drags that
 * start on the app bar are refused through a callback that both constructors install. Nested
 * scrolls from sibling scrolling views are also declined, so neither dragging the bar nor
 * scrolling the content moves it.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.AppBar;

namespace App.Claims
{
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/LockedCollapsingToolbarBehavior")]
    public class LockedCollapsingToolbarBehavior : global::Google.Android.Material.AppBar.AppBarLayout.Behavior
    {
        /// <summary>
        /// One callback instance per behavior; Dispose detaches it and then disposes it.
        /// </summary>
        private readonly NoDragCallback dragCallback = new NoDragCallback();

        public LockedCollapsingToolbarBehavior(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            SetDragCallback(dragCallback);
        }

        /// <summary>
        /// The JNI constructor installs the callback as well, so a behavior created from the Java
        /// side is locked too.
        /// </summary>
        public LockedCollapsingToolbarBehavior(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            SetDragCallback(dragCallback);
        }

        /// <summary>
        /// Declining every nested scroll start keeps scrolling content from collapsing or expanding
        /// the bar.
        /// </summary>
        public override bool OnStartNestedScroll(CoordinatorLayout p0, Java.Lang.Object p1, View p2, View p3, int p4, int p5)
        {
            return false;
        }

        /// <summary>
        /// Each step swallows ObjectDisposedException, so disposal carries on when the wrapped Java
        /// object or the callback is already gone. The callback is unhooked before it is disposed,
        /// so the behavior is not left pointing at a disposed callback.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                SetDragCallback(null);
            }
            catch (ObjectDisposedException)
            {
            }

            try
            {
                dragCallback.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
            base.Dispose(disposing);
        }

        private class NoDragCallback : AppBarLayout.Behavior.DragCallback
        {
            public NoDragCallback()
            {
            }

            public NoDragCallback(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            /// <summary>
            /// Returns false for every view, which blocks drags that start on the app bar itself.
            /// </summary>
            public override bool CanDrag(Java.Lang.Object view)
            {
                return false;
            }
        }
    }
}
