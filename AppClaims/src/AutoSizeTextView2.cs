/*
 * Draws a number in bold followed by a one-line label in regular weight, sizing both so the
 * combined content fills the view's usable height. The Value, Text, FontFamily and TextColor
 * setters store a new value only when it differs, then request a redraw through PostInvalidate.
 * Layout and drawing both call UpdateTextSize, which refits only when the usable height has moved
 * by two pixels or more since the last fit. FitTextSize measures with StaticLayout and steps the
 * size by two, then copies the result to both paints so the number and the label share one size.
 * The label is ellipsized to the width left after the number's reserved column.
 */
#nullable disable

using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace App.Claims
{
    public class AutoSizeTextView2 : View
    {
        /// <summary>
        /// Number drawn in bold; while it is null, OnDraw draws only the base view and FitTextSize
        /// does not run.
        /// </summary>
        int? value;
        string text;
        /// <summary>
        /// Set by OnSizeChanged so that OnLayout refits even when the layout pass reports no
        /// change.
        /// </summary>
        bool sizeChanged;
        /// <summary>
        /// Usable height at the last completed fit, and the value UpdateTextSize compares against.
        /// It starts at 0, so the first fit runs once the usable height reaches 2.
        /// </summary>
        int lastHeight;
        bool disposed;

        public AutoSizeTextView2(Context context) : this(context, null)
        {
        }

        AutoSizeTextView2(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        AutoSizeTextView2(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        readonly TextPaint textPaint = new TextPaint
                                           {
                                               AntiAlias = true
                                           };

        readonly TextPaint valuePaint = new TextPaint
                                            {
                                                AntiAlias = true
                                            };

        Color textColor = Color.White;
        string fontFamily = StringTable3.Get(30952);

        /// <summary>
        /// Every other constructor chains here, and InitializePaints then applies the font family
        /// and colour to both paints.
        /// </summary>
        AutoSizeTextView2(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitializePaints();
        }


        /// <summary>
        /// Wrapper constructor for an existing Java peer; it builds its own paints, colour and font
        /// family before calling InitializePaints.
        /// </summary>
        protected AutoSizeTextView2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            textPaint = new TextPaint
                            {
                                AntiAlias = true
                            };

            valuePaint = new TextPaint
                             {
                                 AntiAlias = true
                             };

            textColor = Color.White;
            fontFamily = StringTable3.Get(30791);
            InitializePaints();
        }
        
        public int? Value
        {
            get { return value; }

            set
            {
                // Equality on int? treats two nulls as equal, so assigning null again causes no
                // redraw.
                if (this.value == value)
                {
                    return;
                }

                this.value = value;
                PostInvalidate();
            }
        }

        public string Text
        {
            get { return text; }

            set
            {
                if (text == value)
                {
                    return;
                }

                text = value;
                PostInvalidate();
            }
        }

        public string FontFamily
        {
            get { return fontFamily; }

            set
            {
                if (fontFamily == value)
                {
                    return;
                }

                fontFamily = value;

                // The label paint gets the regular face and the value paint the bold face of the
                // same family.
                textPaint.SetTypeface(Typeface.Create(fontFamily, TypefaceStyle.Normal));
                valuePaint.SetTypeface(Typeface.Create(fontFamily, TypefaceStyle.Bold));
                PostInvalidate();
            }
        }

        public Color TextColor
        {
            get { return textColor; }

            set
            {
                if (textColor == value)
                {
                    return;
                }

                textColor = value;

                textPaint.Color = textColor;
                valuePaint.Color = textColor;
                PostInvalidate();
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            // The paints are disposed at most once; after that the disposed flag makes OnDraw and
            // UpdateTextSize return early.
            if (!disposed)
            {
                textPaint.Dispose();
                valuePaint.Dispose();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            if (!changed && !sizeChanged)
            {
                return;
            }

            UpdateTextSize(changed);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // Only a real change in width or height sets the flag; equal old and new sizes clear
            // it.
            sizeChanged = oldw != w || oldh != h;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (disposed)
            {
                return;
            }

            base.OnDraw(canvas);

            if (!Value.HasValue)
            {
                return;
            }

            // No invalidate is requested here because drawing is already under way.
            UpdateTextSize();

            var bounds = new Rect();
            // Measures the first two characters of a table string with the bold paint. Twice that
            // width becomes the number's column, and the label starts after it.
            valuePaint.GetTextBounds(StringTable3.Get(30812), 0, 2, bounds);
            // Centres the line vertically. Example: ascent -30 and descent 8 give 38/2 - 8 = 11,
            // so the baseline is Height/2 + 11.
            var offset = ((textPaint.Descent() - textPaint.Ascent()) / 2) - textPaint.Descent();
            var baseline = (Height / 2f) + offset;
            canvas.DrawText(Value?.ToString(StringTable3.Get(30812)) ?? string.Empty, 0f, baseline, valuePaint);
            // Uses the full canvas width, so horizontal padding is not subtracted.
            var availableWidth = canvas.Width - (bounds.Width() * 2);
            var label = Ellipsize(Text, availableWidth, textPaint);
            canvas.DrawText(label, bounds.Width() * 2, baseline, textPaint);
        }

        void UpdateTextSize(bool invalidate = false)
        {
            if (disposed)
            {
                return;
            }

            var availableHeight = Height - PaddingBottom - PaddingTop;
            // Example: with lastHeight 100, a usable height of 101 is skipped and 102 triggers a
            // refit.
            if (System.Math.Abs(availableHeight - lastHeight) < 2)
            {
                return;
            }

            FitTextSize(availableHeight);

            if (!invalidate)
            {
                return;
            }

            var animation = Animation;
            // HasStarted != true also covers a null Animation, so the view redraws unless an
            // animation has started.
            if (animation?.HasStarted != true)
            {
                Invalidate();
            }
        }

        void InitializePaints()
        {
            var normalTypeface = Typeface.Create(fontFamily, TypefaceStyle.Normal);

            textPaint.SetTypeface(normalTypeface);
            textPaint.Color = TextColor;
            textPaint.TextAlign = Paint.Align.Left;
            var boldTypeface = Typeface.Create(fontFamily, TypefaceStyle.Bold);
            valuePaint.SetTypeface(boldTypeface);
            valuePaint.Color = TextColor;
            valuePaint.TextAlign = Paint.Align.Left;
        }

        void FitTextSize(int availableHeight)
        {
            // Returning before lastHeight is set means the next call tries the fit again.
            if (string.IsNullOrEmpty(Text) || !Value.HasValue)
            {
                return;
            }

            lastHeight = availableHeight;

            // The formatted value, a separator and the label are measured together, all with the
            // regular paint.
            var content = Value?.ToString(StringTable3.Get(31598)) + StringTable3.Get(31561) + Text;
            var paint = textPaint;
            var size = paint.TextSize;
            // A width of int.MaxValue keeps StaticLayout from wrapping by width.
            var height = MeasureHeight(content, paint, int.MaxValue, size);

            if (height < availableHeight)
            {
                // Growth stops at the first size whose height reaches or passes the available
                // height, so the result can be one step taller than the space.
                while (height < availableHeight)
                {
                    size += 2;
                    height = MeasureHeight(content, paint, int.MaxValue, size);
                }
            }
            else
            {
                // Shrinking stops at the first size that fits, or at 0.
                while (height > availableHeight && size > 0f)
                {
                    size = System.Math.Max(0f, size - 2);
                    height = MeasureHeight(content, paint, int.MaxValue, size);
                }
            }

            if (textPaint == null)
            {
                return;
            }

            textPaint.TextSize = size;
            valuePaint.TextSize = size;
        }

        /// <summary>
        /// Leaves the given size set on the paint as a side effect; FitTextSize sets the final size
        /// on both paints afterwards.
        /// </summary>
        int MeasureHeight(string content, TextPaint paint, int width, float textSize)
        {
            paint.TextSize = textSize;

            var height = 0;
            using (var layout = new StaticLayout(content, paint, width, Android.Text.Layout.Alignment.AlignNormal, 0f, 0f, true))
            {
                height = layout.Height;
            }

            return height;
        }

        string Ellipsize(string content, float availableWidth, Paint paint)
        {
            // TextUtils.Ellipsize takes a TextPaint, so one is built from the given paint's
            // settings.
            var measurePaint = new TextPaint(paint);
            var result = TextUtils.Ellipsize(content, measurePaint, availableWidth, TextUtils.TruncateAt.End);
            return result;
        }
    }
}
