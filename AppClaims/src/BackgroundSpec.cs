/*
 * Holds the settings of a tip attached to an anchor view. The constructor creates the tip's text
 * view once from the message, and Dispose only drops that reference.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// An info tip anchored to a view: its text, colours, and the edge and side its pointer sits on.
    /// </summary>
    public sealed partial class BackgroundSpec : IDisposable
    {
        public BackgroundSpec(Context context, View anchorView, View parentView, string message, BackgroundEdge edge)
        {
            AnchorView = anchorView;
            ParentView = parentView;
            Message = message;
            Edge = edge;
            TipView = new TextView(context) { Text = message };
        }

        public enum BackgroundEdge
        {
            Top,
            Bottom,
            Start,
            End,
        }

        public enum BackgroundSide
        {
            Center,
            Start,
            End,
        }

        public View AnchorView { get; }

        public View ParentView { get; }

        public TextView TipView { get; private set; }

        public string Message { get; }

        public BackgroundEdge Edge { get; }

        /// <summary>
        /// Defaults to Center, the enum's first value.
        /// </summary>
        public BackgroundSide Side { get; set; }

        public int TextColor { get; set; }

        public int BackgroundColor { get; set; }

        public float CornerRadius { get; set; }

        /// <summary>
        /// True when no anchor view was given.
        /// </summary>
        public bool HasNoAnchor() => AnchorView == null;

        public void Dispose()
        {
            // Only the reference is cleared; the text view is not removed from any parent, and
            // TipView reads null afterwards.
            TipView = null;
        }
    }
}
