/*
 * Draws one string right-aligned and vertically centred, scaling its font size so the text fills
 * the view's padded height and still fits on a single line. Setters for text, typeface and colour
 * update one shared TextPaint and schedule a redraw, and both layout and every draw run the
 * fitting again. Fitting first moves the size in 2-pixel steps until a wrapped StaticLayout's
 * height reaches the available height, then steps down until the text takes one line. Each
 * measurement writes its size into that same paint, so the paint holds the last size tried.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Text;
using Android.Graphics.Drawables;

namespace App.Claims
{
    public class AutoSizeTextView : Android.Views.View
    {
        public AutoSizeTextView(Android.Content.Context context) : this(context, null)
        {
        }

        public AutoSizeTextView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public AutoSizeTextView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>
        /// With right alignment, the x given to DrawText is where the text ends, not where it
        /// starts.
        /// </summary>
        private readonly TextPaint textPaint = new TextPaint {
            TextAlign = Paint.Align.Right,
            AntiAlias = true
        };

        private Android.Graphics.Color textColor;
        private Android.Graphics.Typeface typeface;
        private string text;
        /// <summary>
        /// Set by OnSizeChanged and read by OnLayout, so a size change refits the text even when
        /// the layout reports no change.
        /// </summary>
        private bool sizeChanged;
        /// <summary>
        /// Checked by OnDraw and UpdateTextSize so nothing uses the paint after Dispose has
        /// released it.
        /// </summary>
        private bool disposed;

        public AutoSizeTextView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime to wrap a Java object that already exists.
        /// </summary>
        protected AutoSizeTextView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Equal text returns early and schedules no redraw; the new size is computed on
                // the next draw, not here.
                if (text == value)
                {
                    return;
                }

                text = value;
                PostInvalidate();
            }
        }

        public Android.Graphics.Typeface FontTypeface
        {
            get
            {
                return typeface;
            }

            set
            {
                if (typeface == value)
                {
                    return;
                }

                typeface = value;
                textPaint.SetTypeface(typeface);
                PostInvalidate();
            }
        }

        public Android.Graphics.Color TextColor
        {
            get
            {
                return textColor;
            }

            set
            {
                if (textColor == value)
                {
                    return;
                }

                textColor = value;
                textPaint.Color = textColor;
                PostInvalidate();
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (changed || sizeChanged)
            {
                // Passing changed lets UpdateTextSize schedule a redraw only after a real layout
                // change.
                UpdateTextSize(changed);
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            sizeChanged = oldw != w || oldh != h;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (disposed)
            {
                return;
            }

            base.OnDraw(canvas);
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            // Called without an argument, so changed stays false and drawing never schedules
            // another frame by itself.
            UpdateTextSize();
            Android.Graphics.Rect bounds = new Android.Graphics.Rect();
            textPaint.GetTextBounds(Text, 0, Text.Length, bounds);
            float textHeight = textPaint.Descent() - textPaint.Ascent();
            // With ascent -30 and descent 10, textHeight is 40 and the offset is 10. The baseline
            // then sits at Height/2+10, which places the glyph box from Height/2-20 to
            // Height/2+20.
            float textOffset = textHeight / 2 - textPaint.Descent();
            // Uses the full canvas width, so the right end of the text touches the right edge and
            // the right padding is not applied.
            int x = canvas.Width;
            float y = Height / 2f + textOffset;
            canvas.DrawText(Text, x, y, textPaint);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Releases the paint only on the first call; later calls only pass through to the
                // base class.
                textPaint.Dispose();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        private void UpdateTextSize(bool changed = false)
        {
            if (disposed)
            {
                return;
            }

            // Before the first layout, Height and Width can be 0, so these values can be zero or
            // negative.
            int availableHeight = Height - PaddingBottom - PaddingTop;
            int availableWidth = Width - PaddingLeft - PaddingRight;
            FitText(availableHeight, availableWidth);
            // Skips the redraw while an animation is already running, since that animation redraws
            // anyway.
            if (changed && !(Animation?.HasStarted ?? false))
            {
                PostInvalidateOnAnimation();
            }
        }

        private void FitText(int height, int width)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            string currentText = Text;
            TextPaint paint = textPaint;
            float heightSize = FindSizeForHeight(currentText, paint, width, height);
            float finalSize = ShrinkToSingleLine(currentText, paint, width, heightSize);
            if (textPaint != null)
            {
                textPaint.TextSize = finalSize;
            }
        }

        private float FindSizeForHeight(string value, TextPaint paint, int width, int height)
        {
            // Starts from the paint's current size, so each fit begins from the result of the
            // previous one.
            float size = paint.TextSize;
            int measuredHeight = MeasureHeight(value, paint, width, size);
            if (measuredHeight < height)
            {
                // Stops at the first size whose height reaches or passes the target. If size 20
                // measures 80 and size 22 measures 104 against a target of 100, the result is 22.
                while (measuredHeight < height)
                {
                    size += 2;
                    measuredHeight = MeasureHeight(value, paint, width, size);
                }
            }
            else
            {
                while (measuredHeight > height && size > 0)
                {
                    // The size is clamped at 0. The shrink stops at the first size whose height is
                    // no more than the target, or at 0.
                    size = Math.Max(0, size - 2);
                    measuredHeight = MeasureHeight(value, paint, width, size);
                }
            }

            return size;
        }

        private float ShrinkToSingleLine(string value, TextPaint paint, int width, float startSize)
        {
            // MeasureHeight was last called with startSize, so the paint already holds it. The
            // loop ends at 0 if no size gives one line.
            float size = paint.TextSize;
            bool fits = FitsOnOneLine(value, paint, width, startSize);
            while (!fits && size > 0)
            {
                size = Math.Max(0, size - 2);
                fits = FitsOnOneLine(value, paint, width, size);
            }

            return size;
        }

        private int MeasureHeight(string value, TextPaint paint, int width, float size)
        {
            paint.TextSize = size;
            // Wraps at width with no extra line spacing and includePad true, so the height
            // includes the font's padding.
            StaticLayout layout = new StaticLayout(value, paint, width, Android.Text.Layout.Alignment.AlignNormal, 0f, 0f, true);
            try
            {
                return layout.Height;
            }
            finally
            {
                // Releases the layout's Java object right after its height is read, because a new
                // layout is built on every step.
                layout?.Dispose();
            }
        }

        private bool FitsOnOneLine(string value, TextPaint paint, int width, float size)
        {
            paint.TextSize = size;
            StaticLayout layout = new StaticLayout(value, paint, width, Android.Text.Layout.Alignment.AlignNormal, 0f, 0f, true);
            try
            {
                // A single line means the text did not wrap at this width and size.
                return layout.LineCount == 1;
            }
            finally
            {
                layout?.Dispose();
            }
        }
    }
}
