/*
 * Sizes a text view so its text fits under a height cap, searching for a text size in 2-pixel
 * steps. The cap, a lower bound on height, a starting text size and a line limit come from styled
 * attributes in the constructor or from the properties, and each change posts an invalidate. On
 * each measure pass, the text is laid out off-screen at the starting size. When that height,
 * raised to the lower bound, passes the cap, a fitted size is searched for and applied to the
 * view; otherwise the starting size is restored. The view is then measured at exactly the spec
 * width and the computed height.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// Registered under this Java name so Android can create it by that name; the attribute-set
    /// constructors read the FittingTextView styleable, while the handle constructor reads nothing.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/digitalcard/FittingTextView")]
    public class FittingTextView2 : TextView
    {
        /// <summary>
        /// Starts at 1, so a view without a line attribute lays out one line; the constructor
        /// pushes this value to the base view.
        /// </summary>
        private int maxLines = 1;

        /// <summary>
        /// The text to display on the view.
        /// </summary>
        private string text;

        /// <summary>
        /// The text size the fitting starts from.
        /// </summary>
        private int baseTextSize;

        /// <summary>
        /// The largest height the text may take.
        /// </summary>
        private int maxHeight;

        /// <summary>
        /// The lower bound applied to the measured height.
        /// </summary>
        private int minWidth;

        /// <summary>
        /// Used when the runtime wraps an existing Java object; no attributes are read, so
        /// MaxHeight stays 0 and OnMeasure falls back to plain TextView measuring until the
        /// properties are set.
        /// </summary>
        protected FittingTextView2(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public FittingTextView2(Context context)
            : this(context, null)
        {
        }

        public FittingTextView2(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public FittingTextView2(Context context, IAttributeSet attrs, int defStyle)
            : this(context, attrs, defStyle, 0)
        {
        }

        public FittingTextView2(Context context, IAttributeSet attrs, int defStyle, int defStyleRes)
            : base(context, attrs, defStyle, defStyleRes)
        {
            InitializeAttributes(attrs);
            // Needed because the MaxLines setter returns early when the value equals the field's
            // starting 1, and never runs when attrs is null, so the base view would otherwise keep
            // its own line limit.
            this.SetMaxLines(this.maxLines);
        }

        public new int MaxLines
        {
            get
            {
                return this.maxLines;
            }

            set
            {
                if (this.maxLines == value)
                {
                    return;
                }

                this.maxLines = value;
                this.SetMaxLines(value);
                this.PostInvalidate();
            }
        }

        public new string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                if (this.text == value)
                {
                    return;
                }

                // Only text set through this property lands in the field OnMeasure reads; text put
                // on the base TextView another way leaves it null, so fitting is skipped.
                this.text = value;
                base.SetText(value, BufferType.Normal);
                this.PostInvalidate();
            }
        }

        public int BaseTextSize
        {
            get
            {
                return this.baseTextSize;
            }

            set
            {
                if (this.baseTextSize == value)
                {
                    return;
                }

                // Clears single-line mode so the view can wrap onto several lines; the size is in
                // raw pixels, matching the pixel values read from attributes.
                this.SetSingleLine(false);
                this.baseTextSize = value;
                this.SetTextSize(ComplexUnitType.Px, this.BaseTextSize);
                this.PostInvalidate();
            }
        }

        public new int MaxHeight
        {
            get
            {
                return this.maxHeight;
            }

            set
            {
                if (this.maxHeight == value)
                {
                    return;
                }

                this.maxHeight = value;
                this.PostInvalidate();
            }
        }

        public new int MinWidth
        {
            get
            {
                return this.minWidth;
            }

            set
            {
                if (this.minWidth == value)
                {
                    return;
                }

                // OnMeasure uses this value as a lower bound on the measured height, in pixels.
                this.minWidth = value;
                this.PostInvalidate();
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // With no text or a zero cap, the base TextView measures normally and any fitted size
            // set by an earlier pass stays in place.
            if (string.IsNullOrEmpty(this.Text) || this.MaxHeight == 0)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // Only the size of the width spec is used and its mode is ignored; the same width is
            // later passed on as EXACTLY.
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            var textHeight = this.GetTextHeight(this.Text, width);
            var expectedHeight = textHeight;

            if (this.MinWidth != 0)
            {
                // Example: text 40 px tall with MinWidth 60 gives 60; with MaxHeight 50 this
                // enters the fitting branch, where the search starts below the cap and grows the
                // size.
                expectedHeight = Math.Max(this.MinWidth, textHeight);
            }

            if (this.MaxHeight != 0 && expectedHeight > this.MaxHeight)
            {
                var textSize = this.FindFittingTextSize(this.Text, width, this.MaxHeight, this.BaseTextSize);
                // The fitted size stays on the view until a later pass finds the text fits at the
                // base size.
                this.SetTextSize(ComplexUnitType.Px, textSize);
                // The height at the fitted size replaces the floored value, so the MinWidth bound
                // no longer applies, and the result can sit a little above MaxHeight when the
                // search grew the size.
                expectedHeight = this.GetTextHeight(this.Text, width, textSize);
            }
            else if (this.BaseTextSize != 0)
            {
                // Restores the starting size when the text fits, undoing a smaller size left by an
                // earlier pass; skipped when BaseTextSize is 0.
                this.SetTextSize(ComplexUnitType.Px, this.BaseTextSize);
            }

            base.OnMeasure(
                MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(expectedHeight, MeasureSpecMode.Exactly));
        }

        private void InitializeAttributes(IAttributeSet attrs)
        {
            if (attrs == null)
            {
                return;
            }

            TypedArray typedArray = null;
            try
            {
                // obtains the styled attributes.
                var resources = this.Resources;
                // With no resources every property below takes its fallback: 0, or 1 for MaxLines.
                typedArray = resources == null
                    ? null
                    : resources.ObtainAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.FittingTextView);

                // the maximum height.
                this.MaxHeight = typedArray != null ? typedArray.GetDimensionPixelSize(1, 0) : 0;

                // the minimum height.
                this.MinWidth = typedArray != null ? typedArray.GetDimensionPixelSize(3, 0) : 0;

                // the base text size.
                this.BaseTextSize = typedArray != null ? typedArray.GetDimensionPixelSize(0, 0) : 0;

                // the maximum number of lines.
                this.MaxLines = typedArray != null ? typedArray.GetInt(2, 1) : 1;
            }
            finally
            {
                // The array is recycled to the framework and then its managed wrapper is disposed;
                // both run even if reading an attribute throws.
                if (typedArray != null)
                {
                    typedArray.Recycle();
                }

                if (typedArray != null)
                {
                    typedArray.Dispose();
                }
            }
        }

        private int GetTextHeight(string source, int width, int? textSize = default)
        {
            TextPaint paint = null;
            try
            {
                paint = new TextPaint(this.Paint);

                // A null size falls back to BaseTextSize; the paint is a copy of the view's paint,
                // so measuring does not change the size the view draws with.
                var textSizeValue = textSize ?? this.BaseTextSize;
                paint.TextSize = textSizeValue;
                return this.GetTextHeight(source, paint, width, textSizeValue);
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }
        }

        /// <summary>
        /// Finds the text size whose height reaches the maximum height.
        /// </summary>
        /// <returns>The fitting text size.</returns>
        /// <param name="source">The text to render.</param>
        /// <param name="width">The width of the text.</param>
        /// <param name="maxHeight">The maximum height.</param>
        /// <param name="baseTextSize">The text size to start from.</param>
        private int FindFittingTextSize(string source, int width, int maxHeight, int baseTextSize)
        {
            int result;

            TextPaint paint = null;
            try
            {
                paint = new TextPaint(this.Paint);
                paint.TextSize = baseTextSize;

                var fittedTextSize = baseTextSize;
                var fittedTextHeight = this.GetTextHeight(source, paint, width, fittedTextSize);

                // The direction is chosen once from the starting height. Below the cap, the size
                // rises in steps of 2 until the height reaches or passes the cap, so the result
                // can be one step past it. Otherwise it falls in steps of 2 until the height is at
                // or below the cap.
                if (fittedTextHeight < maxHeight)
                {
                    while (fittedTextHeight < maxHeight)
                    {
                        fittedTextSize += 2;
                        fittedTextHeight = this.GetTextHeight(source, paint, width, fittedTextSize);
                    }
                }
                else
                {
                    while (fittedTextHeight > maxHeight)
                    {
                        // Floored at 0 so the size never goes negative. Example: if size 30
                        // measures 120 px against a cap of 100, the loop tries 28, then 26, and
                        // stops at the first size measuring 100 px or less.
                        fittedTextSize = Math.Max(0, fittedTextSize - 2);
                        fittedTextHeight = this.GetTextHeight(source, paint, width, fittedTextSize);
                    }
                }

                result = fittedTextSize;
            }
            finally
            {
                if (paint != null)
                {
                    paint.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Get the text height.
        /// </summary>
        /// <returns>The text height.</returns>
        /// <param name="source">The text to render.</param>
        /// <param name="paint">The paint.</param>
        /// <param name="width">The width of the text.</param>
        /// <param name="textSize">The text size.</param>
        private int GetTextHeight(string source, TextPaint paint, int width, float textSize)
        {
            paint.TextSize = textSize;
            // Heights come from an off-screen StaticLayout with balanced line breaks and font
            // padding included, limited to MaxLines lines, so text past that limit adds no height.
            var builder = StaticLayout.Builder
                .Obtain(source, 0, source.Length, paint, width)
                .SetAlignment(Android.Text.Layout.Alignment.AlignNormal)
                .SetBreakStrategy(Android.Text.BreakStrategy.Balanced)
                .SetIncludePad(true)
                .SetMaxLines(this.MaxLines);
            var staticLayout = builder.Build();
            try
            {
                var height = staticLayout.Height;
                return height;
            }
            finally
            {
                if (staticLayout != null)
                {
                    staticLayout.Dispose();
                }
            }
        }
    }
}
