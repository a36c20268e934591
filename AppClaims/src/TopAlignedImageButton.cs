/*
 * Draws the button's image pinned to the top edge and centred horizontally, in place of
 * ImageButton's own image placement. SetImageDrawable keeps a reference to the drawable, which
 * OnDraw repositions and paints.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/TopAlignedImageButton")]
    public class TopAlignedImageButton : ImageButton
    {
        private Drawable _imageDrawable;

        public TopAlignedImageButton(Context context) : base(context)
        {
        }

        public TopAlignedImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TopAlignedImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public TopAlignedImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected TopAlignedImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        /// <summary>
        /// Base OnDraw is not called, so nothing is drawn here until a drawable has been set
        /// through SetImageDrawable.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (_imageDrawable is null)
                return;

            // Example: Width 200 and image width 40 give offset 100 - 20 = 80, so the image is
            // centred horizontally.
            var viewWidth = Width / 2;
            var imageWidth = _imageDrawable.Bounds.Width();
            var imageBottom = _imageDrawable.Bounds.Bottom;
            var newOffset = viewWidth - imageWidth / 2;
            // Keeps the drawable's current width and bottom, moving only its left edge and setting
            // its top to 0, so the image sits at the top.
            _imageDrawable.SetBounds(newOffset, 0, newOffset + imageWidth, imageBottom);
            _imageDrawable.Draw(canvas);
        }

        protected override void Dispose(bool disposing)
        {
            _imageDrawable?.Dispose();
            _imageDrawable = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base call lets ImageButton keep its own state. The stored reference is what OnDraw
        /// uses, and a null drawable stops drawing.
        /// </summary>
        public override void SetImageDrawable(Drawable drawable)
        {
            base.SetImageDrawable(drawable);
            Invalidate();
            _imageDrawable = drawable;
        }
    }
}
