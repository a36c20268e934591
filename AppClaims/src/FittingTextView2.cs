using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Interop;

namespace App.Claims
{
    /// <summary>
    /// A text view that resizes its own text to fit within a height limit.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/digitalcard/FittingTextView")]
    public class FittingTextView2 : TextView
    {
        /// <summary>
        /// Kept apart from the base text so that setting the same string again returns early
        /// without a relayout.
        /// </summary>
        private string mText;
        /// <summary>
        /// Defaults to one line; it caps the lines of the measuring layout, so height is judged
        /// only over that many lines.
        /// </summary>
        private int mLineLimit = 1;
        /// <summary>
        /// Zero means no minimum height is applied in OnMeasure.
        /// </summary>
        private int mMinimumHeight;
        private int mBaseTextSize;
        /// <summary>
        /// Zero turns fitting off: OnMeasure then defers wholly to the base measurement.
        /// </summary>
        private int mHeightLimit;

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingTextView2"/> class that takes Java references.
        /// </summary>
        /// <param name="handle">The handle of the native text view instance.</param>
        /// <param name="transfer">The transfer ownership.</param>
        protected FittingTextView2(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingTextView2"/> class with the specified context.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        public FittingTextView2(Context context)
            : this(context, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingTextView2"/> class with the specified context and attributes.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        /// <param name="attrs">The attributes of the XML tag that is inflating the view.</param>
        public FittingTextView2(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingTextView2"/> class with the specified context and attributes.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        /// <param name="attrs">The attributes of the XML tag that is inflating the view.</param>
        /// <param name="defStyleAttr">An attribute in the current theme that contains a reference to a style resource that supplies default values for the view. Can be 0 to not look for defaults.</param>
        public FittingTextView2(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingTextView2"/> class with the specified context and attributes.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        /// <param name="attrs">The attributes of the XML tag that is inflating the view.</param>
        /// <param name="defStyleAttr">An attribute in the current theme that contains a reference to a style resource that supplies default values for the view. Can be 0 to not look for defaults.</param>
        /// <param name="defStyleRes">A resource identifier of a style resource that supplies default values for the view, used only if defStyleAttr is 0 or can not be found in the theme. Can be 0 to not look for defaults.</param>
        public FittingTextView2(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Runs after the base constructor has applied the XML styles, so values read here
            // override them.
            this.Init(attrs);
            this.SetMaxLines(this.mLineLimit);
        }

        /// <summary>
        /// Gets or sets the maximum number of lines the text view should have.
        /// </summary>
        public int LineLimit
        {
            get => this.mLineLimit;

            set
            {
                if (this.mLineLimit == value)
                {
                    return;
                }

                this.mLineLimit = value;
                this.SetMaxLines(value);
                this.PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the text to be displayed in the text view.
        /// </summary>
        public string FittingText
        {
            get => this.mText;

            set
            {
                if (this.mText == value)
                {
                    return;
                }

                this.mText = value;
                base.SetText(value, BufferType.Normal);
                this.PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the text size the fitting starts from.
        /// </summary>
        public int BaseTextSize
        {
            get => this.mBaseTextSize;

            set
            {
                if (this.mBaseTextSize == value)
                {
                    return;
                }

                // Multi-line mode is required because the height calculation wraps the text over
                // up to LineLimit lines.
                this.SetSingleLine(false);
                this.mBaseTextSize = value;
                this.SetTextSize(ComplexUnitType.Px, value);
                this.PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the maximum height the text can take.
        /// </summary>
        public int HeightLimit
        {
            get => this.mHeightLimit;

            set
            {
                if (this.mHeightLimit == value)
                {
                    return;
                }

                this.mHeightLimit = value;
                this.PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the minimum height the text view can have.
        /// </summary>
        public int MinimumHeight
        {
            get => this.mMinimumHeight;

            set
            {
                if (this.mMinimumHeight == value)
                {
                    return;
                }

                this.mMinimumHeight = value;
                this.PostInvalidate();
            }
        }

        /// <inheritdoc/>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // With no text or no height limit there is nothing to fit, so the standard TextView
            // measurement is used.
            if (string.IsNullOrEmpty(this.FittingText) || this.HeightLimit == 0)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // The width size is used even when the mode is unspecified, so a zero width here
            // yields a zero-width layout.
            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);

            // Fit text height
            var textHeight = this.CalculateHeight(this.FittingText, widthSize);

            // Apply minimum height
            var viewWidth = this.MinimumHeight == 0 ? textHeight : Math.Max(this.MinimumHeight, textHeight);

            // Fit text size
            if (this.HeightLimit != 0 && viewWidth > this.HeightLimit)
            {
                var textSize = this.CalculateFontSizeForFittingText(this.FittingText, widthSize, this.HeightLimit, this.BaseTextSize);

                // The size is set in pixels, matching BaseTextSize, which is read as a pixel
                // dimension.
                this.SetTextSize(ComplexUnitType.Px, textSize);
                viewWidth = this.CalculateHeight(this.FittingText, widthSize, textSize);
            }
            else if (this.BaseTextSize != 0)
            {
                this.SetTextSize(ComplexUnitType.Px, this.BaseTextSize);
            }

            // Measure the Text View with updated measure spec
            base.OnMeasure(
                MeasureSpec.MakeMeasureSpec(widthSize, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(viewWidth, MeasureSpecMode.Exactly));
        }

        private void Init(IAttributeSet attrs)
        {
            // Views created from code have no attributes, so every property keeps its default
            // until set.
            if (attrs == null)
            {
                return;
            }

            TypedArray attributes = null;

            try
            {
                attributes = this.Resources?.ObtainAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.FittingTextView);

                // The indexes follow the order of the FittingTextView styleable entries;
                // reordering that declaration changes which value lands here.
                this.HeightLimit = attributes?.GetDimensionPixelSize(1, 0) ?? 0;
                this.MinimumHeight = attributes?.GetDimensionPixelSize(3, 0) ?? 0;
                // BaseTextSize is set after the limits so its own text-size change comes last.
                this.BaseTextSize = attributes?.GetDimensionPixelSize(0, 0) ?? 0;
                this.LineLimit = attributes?.GetInt(2, 1) ?? 1;
            }
            finally
            {
                // Recycle returns the array to the pool before the managed wrapper is released.
                if (attributes != null)
                {
                    attributes.Recycle();
                }

                if (attributes != null)
                {
                    attributes.Dispose();
                }
            }
        }

        private int CalculateHeight(string text, int widthSize, int? textSize = null)
        {
            // A copy of the view's paint keeps the measuring sizes from changing the paint used to
            // draw.
            using (var textPaint = new TextPaint(Paint))
            {
                textPaint.TextSize = textSize ?? this.BaseTextSize;
                // Falls back to BaseTextSize, so with no base size set a zero text size is
                // measured.
                return this.CalculateHeight(text, textPaint, widthSize, textSize ?? this.BaseTextSize);
            }
        }

        private int CalculateFontSizeForFittingText(string text, int widthSize, int maxHeight, int startSize)
        {
            using (var textPaint = new TextPaint(Paint))
            {
                textPaint.TextSize = startSize;

                var currentSize = startSize;
                var fittedHeight = this.CalculateHeight(text, textPaint, widthSize, currentSize);

                // When the text is under the limit the size grows; the loop leaves it at the first
                // size whose height reaches or passes maxHeight.
                if (fittedHeight < maxHeight)
                {
                    while (fittedHeight < maxHeight)
                    {
                        // Increase two units at a time
                        currentSize += 2;
                        fittedHeight = this.CalculateHeight(text, textPaint, widthSize, currentSize);
                    }
                }
                else
                {
                    // Shrinks until the height fits; e.g. starting at 30px it tries 28, 26, ...
                    // until the layout is no taller than maxHeight, or the size reaches 0.
                    while (fittedHeight > maxHeight && currentSize > 0)
                    {
                        // Reduce two units at a time
                        currentSize = Math.Max(0, currentSize - 2);
                        fittedHeight = this.CalculateHeight(text, textPaint, widthSize, currentSize);
                    }
                }

                return currentSize;
            }
        }

        /// <summary>
        /// The paint's size is reset on every call, so callers may reuse one paint across repeated
        /// measurements.
        /// </summary>
        private int CalculateHeight(string text, TextPaint textPaint, int widthSize, float textSize)
        {
            textPaint.TextSize = textSize;
            using (var sizingLayout = StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, widthSize)
                 .SetAlignment(Android.Text.Layout.Alignment.AlignNormal)
                 .SetBreakStrategy(BreakStrategy.Balanced)
                 .SetIncludePad(true)
                 .SetMaxLines(this.LineLimit)
                 .Build())
            {
                return sizingLayout.Height;
            }
        }
    }
}
