using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using AndroidX.ViewPager.Widget;
using System;

namespace App.Claims
{
    /// <summary>
    /// LockViewPager.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/views/lock/LockViewPager")]
    public class LockViewPager : AnimationCorrectedViewPager
    {
        /// <summary>
        /// The listener.
        /// </summary>
        private AndroidX.Core.View.IOnApplyWindowInsetsListener? listener;

        /// <summary>
        /// The initial inset.
        /// </summary>
        private WindowInsetsCompat? initialInsets;

        /// <summary>
        /// Initializes a new instance of the <see cref="LockViewPager" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public LockViewPager(Context context)
            : base(context)
        {
            // Every constructor wires up inset handling, including the one used when the runtime
            // re-creates the managed peer.
            SetUpWindowInsets();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LockViewPager" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attrs.</param>
        public LockViewPager(Context context, IAttributeSet? attrs)
            : base(context, attrs)
        {
            SetUpWindowInsets();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LockViewPager"/> class.
        /// </summary>
        public LockViewPager(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            SetUpWindowInsets();
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Release the held insets and listener before the base view is disposed.
            initialInsets?.Dispose();
            initialInsets = null;
            listener?.Dispose();
            listener = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The set up window insets.
        /// </summary>
        private void SetUpWindowInsets()
        {
            // Insets are only handled when fitsSystemWindows is set. Otherwise any previously set
            // listener is cleared, so a stale one never runs.
            if (ViewCompat.GetFitsSystemWindows(this))
            {
                if (listener is null)
                {
                    // The listener is created once and reused when setup runs again.
                    listener = new WindowInsetsListener(this);
                }

                ViewCompat.SetOnApplyWindowInsetsListener(this, listener);
                // Stable, fullscreen layout lets the pages draw behind the status bar while the
                // insets stay constant as system bars show or hide.
                this.SystemUiVisibility = (StatusBarVisibility)(
                    SystemUiFlags.LayoutStable
                    | SystemUiFlags.LayoutFullscreen);
            }
            else
            {
                ViewCompat.SetOnApplyWindowInsetsListener(this, null);
            }
        }

        /// <summary>
        /// The on apply window insets.
        /// </summary>
        /// <param name="insets">The insets.</param>
        /// <returns>A WindowInsetsCompat.</returns>
        private WindowInsetsCompat? ApplyWindowInsets(WindowInsetsCompat? insets)
        {
            // Equal insets skip the child dispatch and the relayout, so repeated identical passes
            // do no work. ObjectsCompat.Equals also treats two nulls as equal.
            if (!ObjectsCompat.Equals(initialInsets, insets))
            {
                initialInsets = insets;

                if (insets is null)
                {
                    // The null is still recorded, so a following null is recognised as unchanged
                    // and returns at the end instead.
                    return null;
                }

                // Dispatch the insets to every child View, which will in turn enqueue a
                // layout request since they will have changed...
                for (int i = 0; i < ChildCount; i++)
                {
                    View child = this.GetChildAt(i);
                    // Each child receives its own conversion of the same insets, and null children
                    // are skipped.
                    child?.DispatchApplyWindowInsets(insets.ToWindowInsets());
                }

                // One layout request for the pager after all children have been updated.
                RequestLayout();
            }

            // Insets are returned unconsumed, so the default handling still sees them.
            return insets;
        }

        /// <summary>
        /// WindowInsetsListener.
        /// </summary>
        private class WindowInsetsListener : Java.Lang.Object, AndroidX.Core.View.IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// The container.
            /// </summary>
            private readonly WeakReference<LockViewPager> container;

            /// <summary>
            /// Initializes a new instance of the <see cref="WindowInsetsListener"/> class.
            /// </summary>
            /// <param name="container">The container.</param>
            public WindowInsetsListener(LockViewPager container)
            {
                // Held weakly so the listener, which the Java view keeps, does not keep the pager
                // alive.
                this.container = new WeakReference<LockViewPager>(container);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="WindowInsetsListener"/> class.
            /// </summary>
            public WindowInsetsListener(nint javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Called when apply window insets.
            /// </summary>
            /// <param name="v">The view.</param>
            /// <param name="insets">The insets.</param>
            /// <returns>A WindowInsetsCompat.</returns>
            public WindowInsetsCompat? OnApplyWindowInsets(View? v, WindowInsetsCompat? insets)
            {
                // If the pager has been collected, the insets pass through untouched.
                if (container is null || !container.TryGetTarget(out LockViewPager? pager))
                {
                    return insets;
                }

                return pager.ApplyWindowInsets(insets);
            }
        }
    }
}
