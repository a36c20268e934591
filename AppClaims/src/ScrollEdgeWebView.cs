/*
 * A WebView that reports vertical scroll activity to subscribers through one weakly held event.
 * Every scroll position change raises Changed. When an overscroll is clamped vertically, it raises
 * Start if the clamp is at the top (scrollY 0) and End otherwise. Handlers are kept in a
 * WeakEventSource, so subscribing does not hold subscribers strongly.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using JetBrains.Annotations;
using WeakEvent;

namespace App.Claims
{
    [Register("bravavel/mobile/garvarel/droid/controls/webviewactivity/OverScrollableWebView")]
    public class ScrollEdgeWebView : WebView
    {
        /// <summary>
        /// This backs ScrollEdgeReached. Its add and remove accessors forward directly to Subscribe
        /// and Unsubscribe, and Raise notifies every live handler.
        /// </summary>
        private readonly WeakEventSource<ScrollEdge> onScrollChangedEventSource =
            new WeakEventSource<ScrollEdge>();

        public ScrollEdgeWebView([NotNull] Context context) : base(context)
        {
        }

        public ScrollEdgeWebView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollEdgeWebView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(
            context,
            attrs,
            defStyleAttr)
        {
        }

        public ScrollEdgeWebView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ScrollEdgeWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        public enum ScrollEdge : int
        {
            Start = 0,
            End = 1,
            Changed = 2
        }

        public event EventHandler<ScrollEdge> ScrollEdgeReached
        {
            add { this.onScrollChangedEventSource.Subscribe(value); }
            remove { this.onScrollChangedEventSource.Unsubscribe(value); }
        }

        /// <summary>
        /// Reads always return IfContentScrolls. The setter is inherited, so any value assigned to
        /// the property is not reflected by this getter.
        /// </summary>
        public override OverScrollMode OverScrollMode
        {
            get => OverScrollMode.IfContentScrolls;
        }

        protected override void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY)
        {
            base.OnOverScrolled(scrollX, scrollY, clampedX, clampedY);

            // Only a clamped vertical overscroll signals an edge. Overscrolls where Y was not
            // clamped, including purely horizontal ones, raise nothing here.
            if (!clampedY)
            {
                return;
            }

            // A clamped scrollY of 0 means the top. Any other clamped value is treated as the
            // bottom.
            this.onScrollChangedEventSource.Raise(
                this,
                scrollY == 0
                    ? ScrollEdge.Start
                    : ScrollEdge.End);
        }

        protected override void OnScrollChanged(int left, int top, int oldLeft, int oldTop)
        {
            base.OnScrollChanged(left, top, oldLeft, oldTop);
            // This is raised for every scroll change, horizontal ones included, and carries no
            // position. Handlers must read the view's scroll offsets themselves.
            this.onScrollChangedEventSource.Raise(this, ScrollEdge.Changed);
        }
    }
}
