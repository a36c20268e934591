/*
 * Extends the Android WebView so listeners can tell when vertical scrolling hits the top or bottom
 * edge, and when the scroll position moves. Android's over-scroll and scroll-change callbacks are
 * each mapped to a ScrollPhase value and raised through a single weak event source, which
 * ScrollStateChanged exposes to subscribers.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Java.Lang;
using JetBrains.Annotations;
using WeakEvent;

namespace App.Claims
{
    [Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/webviewactivity/OverScrollableWebView")]
    public class OverScrollableWebView : WebView
    {
        public enum ScrollPhase
        {
            Start,
            End,
            Changed,
        }

        /// <summary>
        /// Handlers are held through WeakEventSource by weak reference, so a subscriber is not kept
        /// alive by this view alone.
        /// </summary>
        private readonly WeakEventSource<ScrollPhase> overScrollByChanged =
            new WeakEventSource<ScrollPhase>();

        protected OverScrollableWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        public OverScrollableWebView([NotNull] Context context) : base(context)
        {
        }

        public OverScrollableWebView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public OverScrollableWebView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
        }

        public OverScrollableWebView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Only the getter is overridden, so reads through this property always report
        /// IfContentScrolls.
        /// </summary>
        public override OverScrollMode OverScrollMode
        {
            get { return OverScrollMode.IfContentScrolls; }
        }

        public event EventHandler<ScrollPhase> ScrollStateChanged
        {
            add { overScrollByChanged.Subscribe(value); }
            remove { overScrollByChanged.Unsubscribe(value); }
        }

        protected override void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY)
        {
            base.OnOverScrolled(scrollX, scrollY, clampedX, clampedY);

            // A vertical clamp at scrollY 0 means the top edge was reached and raises Start; any
            // other clamped vertical position is treated as the bottom and raises End. Horizontal
            // clamps raise nothing.
            if (clampedY)
            {
                overScrollByChanged.Raise(this, scrollY == 0
                    ? ScrollPhase.Start
                    : ScrollPhase.End);
            }
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);

            // Raised on every scroll position change, horizontal or vertical, so subscribers see
            // Changed far more often than Start or End.
            overScrollByChanged.Raise(this, ScrollPhase.Changed);
        }
    }
}
