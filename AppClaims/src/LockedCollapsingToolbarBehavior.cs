using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.AppBar;

namespace App.Claims
{
    /// <summary>
    /// Locks collapsing toolbar scroll on the parent app bar layout.
    /// </summary>
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/LockedCollapsingToolbarBehavior")]    public class LockedCollapsingToolbarBehavior : AppBarLayout.Behavior
    {
        /// <summary>
        /// One instance is kept for the behaviour's lifetime so the same callback object can be
        /// detached and disposed in Dispose.
        /// </summary>
        private readonly LockedDragCallback dragCallback = new LockedDragCallback();

        /// <summary>
        /// Initializes a new instance of the <see cref="LockedCollapsingToolbarBehavior"/> class.
        /// </summary>
        /// <param name="context">Initialization context class.</param>
        /// <param name="attrs">Initializiation parameters.</param>
        public LockedCollapsingToolbarBehavior(Context context, IAttributeSet attrs)
        : base(context, attrs)
        {
            // Installing a callback whose CanDrag is always false stops the user from dragging the
            // app bar itself, which OnStartNestedScroll alone does not block.
            this.SetDragCallback(this.dragCallback);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LockedCollapsingToolbarBehavior"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="ownership">Native Jni Handle.</param>
        public LockedCollapsingToolbarBehavior(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        {
            // The JNI handle constructor is used when the runtime rebuilds the managed peer, so it
            // must install the same lock or the app bar becomes draggable again.
            this.SetDragCallback(this.dragCallback);
        }

        /// <summary>
        /// Helper that returns false in order to avoid inherited scroll behavior.
        /// </summary>
        /// <param name="parent">Parent object.</param>
        /// <param name="child">Child object.</param>
        /// <param name="directTargetChild">Direct target child count.</param>
        /// <param name="target">View object target.</param>
        /// <param name="nestedScrollAxes">Nested scroll axes.</param>
        /// <param name="type">Scroll event type.</param>
        /// <returns>Value for scrolling event.</returns>
        public override bool OnStartNestedScroll(
            CoordinatorLayout parent,
            Java.Lang.Object child,
            Android.Views.View directTargetChild,
            Android.Views.View target,
            int nestedScrollAxes,
            int type)
            => false;

        /// <summary>
        /// Disposes that specified user defined object.
        /// </summary>
        /// <param name="disposing">Release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The callback is detached before it is disposed so the native behaviour never keeps a
            // reference to a disposed peer.
            try
            {
                // During finalization the native peer may already be gone, which surfaces as
                // ObjectDisposedException and is swallowed here.
                this.SetDragCallback(null);
            }
            catch (ObjectDisposedException)
            {
                // Ignore
            }

            try
            {
                // A separate try keeps a failure in detaching from skipping the callback's own
                // disposal.
                this.dragCallback.Dispose();
            }
            catch (ObjectDisposedException)
            {
                // Ignore
            }

            // The base call comes last because SetDragCallback above still needs this object's
            // native handle.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Locks collapsing toolbar scroll on its parent app bar layout.
        /// </summary>
        private class LockedDragCallback : AppBarLayout.Behavior.DragCallback
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="LockedDragCallback"/> class.
            /// </summary>
            public LockedDragCallback()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LockedDragCallback"/> class.
            /// </summary>
            /// <param name="handle">The handle.</param>
            /// <param name="ownership">Native Jni Handle.</param>
            public LockedDragCallback(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership)
                : base(handle, ownership)
            {
            }

            /// <summary>
            /// Helper that returns a value to lock the collapsing tab from scrolling.
            /// </summary>
            /// <param name="toolbar">The app toolbar.</param>
            /// <returns>The lock value.</returns>
            public override bool CanDrag(Java.Lang.Object toolbar)
            {
                // Returning false for every toolbar means drag is refused regardless of how far
                // the app bar has scrolled.
                return false;
            }
        }
    }
}
