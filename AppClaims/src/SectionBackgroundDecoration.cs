/*
 * Paints a solid-colour band across the full width of a RecyclerView in the gap that opens while
 * item animations shift rows vertically. On each OnDraw pass it looks for one child moved up and
 * one child moved down by TranslationY. It takes the band's top and bottom from their layout and
 * translated edges, then draws a ColorDrawable there before the base call. Outside animations
 * nothing is drawn.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class SectionBackgroundDecoration : RecyclerView.ItemDecoration
    {
        /// <summary>
        /// Only the colour constructor creates this; the JNI constructor leaves it null. Dispose
        /// releases it and sets it back to null.
        /// </summary>
        private Drawable? _divider;

        public SectionBackgroundDecoration(Color color)
        {
            _divider = new ColorDrawable(color);
        }

        public SectionBackgroundDecoration(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnDraw(Canvas? canvas, RecyclerView recyclerView, RecyclerView.State state)
        {
            // The band is computed only while the item animator runs. The base OnDraw call below
            // happens either way.
            if (recyclerView.GetItemAnimator().IsRunning)
            {
                View? previousHeader = null;
                View? tmpParentView = null;

                int top;
                int bottom;
                var left = 0;
                var right = recyclerView.Width;

                var childCount = recyclerView.GetLayoutManager().ChildCount;

                for (var i = 0; i < childCount; i++)
                {
                    var child = recyclerView.GetLayoutManager().GetChildAt(i);

                    // Because children are scanned in order, the last child moved up is kept as
                    // the header, while only the first child moved down is kept.
                    if (child.TranslationY < 0f)
                    {
                        previousHeader = child;
                    }
                    else if (child.TranslationY > 0f)
                    {
                        if (tmpParentView == null)
                        {
                            tmpParentView = child;
                        }
                    }
                }

                if (previousHeader != null)
                {
                    if (tmpParentView != null)
                    {
                        // Example: a header with Bottom 300 and TranslationY -50, and a next view
                        // with Top 400 and TranslationY 30, give a band from 250 to 430.
                        top = previousHeader.Bottom + (int)previousHeader.TranslationY;
                        bottom = tmpParentView.Top + (int)tmpParentView.TranslationY;
                    }
                    else
                    {
                        // With nothing moving down, the band fills the space the header has left,
                        // from its drawn bottom to its layout bottom.
                        top = previousHeader.Bottom + (int)previousHeader.TranslationY;
                        bottom = previousHeader.Bottom;
                    }
                }
                else
                {
                    if (tmpParentView != null)
                    {
                        top = tmpParentView.Top;
                        bottom = tmpParentView.Top + (int)tmpParentView.TranslationY;
                    }
                    else
                    {
                        // Zero-height bounds make the draw below paint nothing.
                        bottom = 0;
                        top = 0;
                    }
                }

                _divider!.SetBounds(left, top, right, bottom);
                _divider.Draw(canvas!);
            }

            base.OnDraw(canvas, recyclerView, state);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_divider != null)
                {
                    _divider.Dispose();
                    _divider = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
