/*
 * A custom Android view that draws a number and a text on a single line, with both scaled to fit
 * the view's height. The bold paint draws MaxTextSize, formatted, at the left edge. The normal
 * paint draws Text after it, cut off with an ellipsis where it runs out of room. Layout and draw
 * passes call RunOnLayoutChange, which reruns the font-size search when the usable height has
 * changed. That search sets the size on both paints, so the number and the text always share one
 * size.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
namespace App.Claims
{
    /// <summary>
    /// Setters compare with the current value before calling PostInvalidate, so assigning an
    /// unchanged value triggers no redraw; PostInvalidate may be called from a non-UI thread.
    /// </summary>
    public class AutoSizeTextView2 : View
    {
        /// <summary>
        /// Chains through the private overloads to the four-argument base constructor, which runs
        /// InitializeTextView.
        /// </summary>
        public AutoSizeTextView2 (Android.Content.Context context) : this(context, null)
        {
        }

        private AutoSizeTextView2 (Android.Content.Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        
        }

        private AutoSizeTextView2 (Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        
        }

        private int? maxTextSize;
        private string text;
        private bool hasBeenLaidOut;
        private int componentHeight;
        /// <summary>
        /// Guards Dispose so the paints are released once, and stops drawing and measuring after
        /// disposal.
        /// </summary>
        private bool hasBeenDisposed;

        public int? MaxTextSize {
            get => maxTextSize;
            set
            {
                if (this.maxTextSize == value)
                {
                    return;
                }

                this.maxTextSize = value;
                PostInvalidate();
            }
        }

        public string Text
        {
            get => text;
            set
            {
                if (this.text == value)
                {
                    return;
                }

                text = value;
                PostInvalidate();
            }
        }

        readonly TextPaint leftRightPaint = new TextPaint { AntiAlias = true };
        readonly TextPaint rightLeftPaint = new TextPaint { AntiAlias = true };

        private Color textColor = Color.White;

        public Color TextColor
        {
            get => textColor;
            set
            {
                if (this.textColor == value)
                {
                    return;
                }

                textColor = value;
                leftRightPaint.Color = textColor;
                rightLeftPaint.Color = textColor;
                PostInvalidate();
            }
        }
        
        private string fontFamily = ResourceStrings.GetString(2694);
        
        public string FontFamily
        {
            get => fontFamily;
            set
            {
                if (this.fontFamily == value)
                {
                    return;
                }

                fontFamily = value;
                leftRightPaint.SetTypeface(Typeface.Create(fontFamily, TypefaceStyle.Normal));
                rightLeftPaint.SetTypeface(Typeface.Create(fontFamily, TypefaceStyle.Bold));
                PostInvalidate();
            }
        }
        
        private AutoSizeTextView2 (Android.Content.Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitializeTextView();
        }

        /// <summary>
        /// Constructor used when the runtime wraps an existing Java object; it needs the same paint
        /// setup as the managed path.
        /// </summary>
        protected AutoSizeTextView2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            InitializeTextView();
        }

        /// <summary>
        /// The paints are disposed only on the first call; later calls still reach the base
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!hasBeenDisposed)
            {
                leftRightPaint.Dispose();
                rightLeftPaint.Dispose();
            }

            hasBeenDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Skips the size check when the layout did not change and the last size change left
            // the dimensions equal.
            if (!changed && !hasBeenLaidOut)
            {
                return;
            }

            RunOnLayoutChange(changed);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // True only when the new size differs from the old one, which lets OnLayout rerun
            // sizing after a layout pass reported unchanged.
            hasBeenLaidOut = w != oldw || h != oldh;
        }
        
        protected override void OnDraw(Canvas canvas)
        {
            if (hasBeenDisposed) {return;}

            base.OnDraw(canvas);

            // Without MaxTextSize nothing is drawn, not even Text.
            if (!MaxTextSize.HasValue) { return; }

            // Passes false so a draw pass only resizes the paints and never calls Invalidate from
            // inside OnDraw.
            RunOnLayoutChange(false);

            var numberFormat = ResourceStrings.GetString(2858);
            var rectangle = new Rect();
            rightLeftPaint.GetTextBounds(numberFormat, 0, 2, rectangle);
            // Moves the baseline so the middle of the ascent–descent span sits at the view's
            // vertical centre.
            float textOffset = ((leftRightPaint.Descent() - leftRightPaint.Ascent()) / 2f) - leftRightPaint.Descent();
            float middleOfComponent = Height / 2f + textOffset;
            canvas.DrawText(MaxTextSize?.ToString(numberFormat) ?? string.Empty, 0, middleOfComponent, rightLeftPaint);
            // The text begins at twice the bounds width of the first two characters of the format
            // string. For example, a bounds width of 10 px puts the text at x = 20 and leaves
            // canvas.Width − 20 px for it.
            var rightwidth = canvas.Width - (rectangle.Width() * 2);
            string displayText = EllipsizeText(Text ?? string.Empty, rightwidth, leftRightPaint);
            canvas.DrawText(displayText, (rectangle.Width() * 2), middleOfComponent, leftRightPaint);
        }
        
        private void RunOnLayoutChange(bool invalidate = false)
        {
            if (hasBeenDisposed)
            {
                return;
            }
            
            var height = Height - PaddingBottom - PaddingTop;

            // Height changes under 2 px keep the current font size. This matches the 2-unit step
            // of the size search.
            if (Math.Abs(height - componentHeight) < 2)
            {
                return;
            }

            BeginMeasureText(height);

            if (!invalidate)
            {
                return;
            }

            var animation = this.Animation;
            // A running animation suppresses the extra Invalidate.
            if (animation == null || !animation.HasStarted)
            {
                Invalidate();
            }
        }

        void InitializeTextView()
        {
            var typefaceNormal = Typeface.Create(fontFamily, TypefaceStyle.Normal);
            this.leftRightPaint.SetTypeface(typefaceNormal);
            this.leftRightPaint.Color = TextColor;
            this.leftRightPaint.TextAlign = Paint.Align.Left;
            var typefaceBold = Typeface.Create(fontFamily, TypefaceStyle.Bold);
            this.rightLeftPaint.SetTypeface(typefaceBold);
            this.rightLeftPaint.Color = TextColor;
            this.rightLeftPaint.TextAlign = Paint.Align.Left;
        }

        void BeginMeasureText(int height)
        {
            if(string.IsNullOrEmpty(Text) || !MaxTextSize.HasValue)
            {
                return;
            }

            // Stored only once both texts are set, so a later call at the same height returns early
            // and skips the size search.
            componentHeight = height;

            var measuredText = MaxTextSize?.ToString(ResourceStrings.GetString(2945)) + ResourceStrings.GetString(2948) + Text;

            TextPaint textPaint = leftRightPaint;
            float textSize = textPaint.TextSize;
            var measuredHeight = MeasureTextHeight(measuredText, textPaint, int.MaxValue, textSize);
            // Steps the size in units of 2 from the paint's current size. For example, suppose
            // size 14 gives a 20 px layout and the target is 40. Then 16, 18, … are tried, and the
            // loop stops at the first size whose layout is at least 40 px, which may slightly
            // exceed the height. The shrink branch stops at the first size at or below the height,
            // or at 0.
            if (measuredHeight < height)
            {
                while (measuredHeight < height)
                {
                    textSize += 2;
                    measuredHeight = MeasureTextHeight(measuredText, textPaint, int.MaxValue, textSize);
                }
            }
            else
            {
                while (measuredHeight > height && textSize > 0)
                {
                    textSize = Math.Max(0, textSize - 2);
                    measuredHeight = MeasureTextHeight(measuredText, textPaint, int.MaxValue, textSize);
                }
            }

            if (leftRightPaint != null)
            {
                leftRightPaint.TextSize = textSize;
                rightLeftPaint.TextSize = textSize;
            }
        }

        int MeasureTextHeight(string text, TextPaint paint, int width, float textSize)
        {
            // Changes the passed paint's size as a side effect, so the search leaves
            // leftRightPaint at the last size tried until the final assignment.
            paint.TextSize = textSize;
            // Width int.MaxValue prevents wrapping, so the height is set by font size and explicit
            // line breaks only.
            using (var layout = new StaticLayout(text, paint, width, Layout.Alignment.AlignNormal, 0f, 0f, true))
            {
                return layout.Height;
            }
        }

        string EllipsizeText(string text, float width, Paint paint)
        {
            // Copies the paint into a TextPaint for TextUtils.Ellipsize, which truncates at the
            // end to fit within width pixels.
            var textPaint = new TextPaint(paint);
            return TextUtils.Ellipsize(text, textPaint, width, TextUtils.TruncateAt.End);
        }
    }
}
