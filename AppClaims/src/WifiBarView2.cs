/*
 * Draws a row of bars of rising height, like a signal indicator, with the first ActiveCount bars
 * filled and every bar outlined. Settings come from XML styled attributes in the constructor, and
 * each property setter redraws only when the value actually changes. OnMeasure keeps the measured
 * height but replaces the width with one derived from bar count, width and gap. OnDraw lays out
 * each bar so heights grow linearly from a minimum height to the full view height. The minimum is
 * SegmentHeight converted through DensityExtensions.ToPixels, or the view height divided by the
 * bar count when SegmentHeight is 0.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace App.Claims
{
    [Register("bravavel/mobile/garvarel/droid/controls/wifibar/WifiBarView")]
    public partial class WifiBarView2 : View
    {
        /// <summary>
        /// This is the starting fill and stroke color and also the fallback when the color
        /// attributes are absent.
        /// </summary>
        private static readonly Color DefaultBarColor = Color.Red;

        // Number of bars drawn, default is 4
        private int barCount = 4;

        // The corner radius of every bar
        private float cornerRadius = 4;

        // Width of each bar, default is 50
        private int segmentWidth = 50;

        // Gap between two bars, default is 12
        private int segmentGap = 12;

        // The color that is filled in for active bars
        private Color fillColor = DefaultBarColor;

        // The color of each bar's outline
        private Color strokeColor = DefaultBarColor;

        // Height of the shortest bar in dp, when 0 it is derived from the view height
        private int segmentHeight;

        // Number of filled bars
        private int activeCount;

        public WifiBarView2(Context context) : this(context, null)
        {
        }

        public WifiBarView2(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public WifiBarView2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            ObtainStyledAttributes(context, attrs);
        }

        /// <summary>
        /// This constructor skips attribute reading, so every field keeps its declared default.
        /// </summary>
        public WifiBarView2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The value is not clamped. A value at or above BarCount fills every bar, and zero or a
        /// negative value fills none.
        /// </summary>
        public int ActiveCount
        {
            get => this.activeCount;
            set
            {
                if (this.activeCount != value)
                {
                    this.activeCount = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Total number of bars
        /// </summary>
        public int BarCount
        {
            get => this.barCount;
            set
            {
                if (this.barCount != value)
                {
                    this.barCount = value;
                    this.Invalidate();
                }
            }
        }

        public Color FillColor
        {
            get => this.fillColor;
            set
            {
                if (this.fillColor != value)
                {
                    this.fillColor = value;
                    this.Invalidate();
                }
            }
        }

        public Color StrokeColor
        {
            get => this.strokeColor;
            set
            {
                if (this.strokeColor != value)
                {
                    this.strokeColor = value;
                    this.Invalidate();
                }
            }
        }

        public float CornerRadius
        {
            get { return this.cornerRadius; }
            set
            {
                // The comparison uses a tolerance, so only a real difference in radius triggers a
                // redraw.
                if (Math.Abs(this.cornerRadius - value) > float.Epsilon)
                {
                    this.cornerRadius = value;
                    this.Invalidate();
                }
            }
        }

        public int SegmentWidth
        {
            get => this.segmentWidth;
            set
            {
                if (this.segmentWidth != value)
                {
                    this.segmentWidth = value;
                    this.Invalidate();
                }
            }
        }

        public int SegmentGap
        {
            get => this.segmentGap;
            set
            {
                if (this.segmentGap != value)
                {
                    this.segmentGap = value;
                    this.Invalidate();
                }
            }
        }

        public int SegmentHeight
        {
            get => this.segmentHeight;
            set
            {
                if (this.segmentHeight != value)
                {
                    this.segmentHeight = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Bar heights depend on Height, so a size change needs a fresh draw.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            this.Invalidate();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // The width ignores the width spec. For example, 4 bars of 50 with a gap of 12 give
            // 200 + 36 + 2 = 238 pixels.
            var width = (int)this.CalculateWidth();
            var height = this.MeasuredHeight;

            this.SetMeasuredDimension(width, height);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            for (var i = 0; i < this.BarCount; i++)
            {
                this.DrawWifiBar(canvas, i);
            }
        }

        private float CalculateWidth()
        {
            // The extra 2 pixels leave room for the 2-pixel outline of the last bar. That bar ends
            // at 236 with the defaults.
            return (this.BarCount * this.SegmentWidth) + ((this.BarCount - 1) * this.SegmentGap) + 2;
        }

        private void DrawWifiBar(Canvas canvas, int index)
        {
            // The bar bottom sits 2 pixels above the view's bottom edge so the outline is not
            // clipped.
            var endY = this.Height - 2;
            var startY = endY - this.CalculateBarHeight(index);

            // calculate left and right positions in respect to the total number of bars
            var startX = (index * this.SegmentWidth) + (index * this.SegmentGap);
            // With the defaults, index 2 spans x from 124 to 174.
            var endX = startX + this.SegmentWidth;

            // Clamping keeps the top and left outline inside the view. Only bar 0 has startX below
            // 2, so it is drawn 2 pixels narrower. The tallest bar's top of -2 becomes 2.
            startY = startY < 2 ? 2 : startY;
            startX = startX < 2 ? 2 : startX;

            var paint = new Paint();
            var rect = new Rect(startX, startY, endX, endY);

            // The fill is drawn first and the outline on top, so filled bars still show their
            // stroke color.
            if (index < this.ActiveCount)
            {
                paint.SetStyle(Paint.Style.Fill);
                paint.Color = this.FillColor;

                this.DrawRect(rect, canvas, paint);
            }

            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = 2;
            paint.Color = this.StrokeColor;

            this.DrawRect(rect, canvas, paint);
        }

        private void DrawRect(Rect rect, Canvas canvas, Paint paint)
        {
            // A radius of zero or less draws a plain rectangle.
            if (this.CornerRadius > 0)
            {
                canvas.DrawRoundRect(new RectF(rect), this.CornerRadius, this.CornerRadius, paint);
            }
            else
            {
                canvas.DrawRect(rect, paint);
            }
        }

        private int CalculateBarHeight(int x)
        {
            // When SegmentHeight is 0, the fallback is Height divided by BarCount. For example,
            // 100 and 4 give 25, which yields heights of 25, 50, 75 and 100.
            var minHeight = this.SegmentHeight > 0
                ? (int)DensityExtensions.ToPixels(this.SegmentHeight)
                : this.HighestPoint();

            return this.GetYPositionFromLinearEquation(x, minHeight);
        }

        /// <summary>
        /// Heights grow linearly from yIntercept at index 0 to the full Height at the last index.
        /// Example: Height 100, 4 bars, yIntercept 25 gives a step of 25, so heights 25, 50, 75,
        /// 100. With a single bar the height is yIntercept.
        /// </summary>
        private int GetYPositionFromLinearEquation(int x, int yIntercept)
        {
            if (this.BarCount == 1)
            {
                return yIntercept;
            }

            // The math is done in decimal and then floored. For example, Height 100 with 3 bars
            // and a yIntercept of 33 gives a slope of 33.5, so index 1 becomes 66.5, floored to
            // 66. If the intercept exceeds Height, the slope is negative and the bars shrink.
            // Before layout, Height is 0, so bars collapse.
            var slope = ((decimal)this.Height - yIntercept) / ((decimal)this.BarCount - 1);
            return (int)Math.Floor(yIntercept + (slope * x));
        }

        private int HighestPoint()
        {
            // The result is floored, so with Height 90 and 4 bars it is 22.
            return (int)Math.Floor((decimal)this.Height / this.BarCount);
        }

        private void ObtainStyledAttributes(Context context, IAttributeSet attributeSet)
        {
            // When the view is built from code with no attributes, the field defaults are kept.
            if (attributeSet == null)
            {
                return;
            }

            TypedArray attributes = context.ObtainStyledAttributes(
                attributeSet,
                Bravavel.Mobile.GarvaRel.Droid.Resource.Styleable.WifiBarView);

            // The numeric indexes must match the attribute order of the WifiBarView styleable
            // resource. The fallback values mirror the field defaults. Assigning through the
            // properties means a changed value also calls Invalidate.
            this.ActiveCount = attributes.GetInt(2, 0);
            this.BarCount = attributes.GetInt(7, 4);
            this.FillColor = attributes.GetColor(1, (int)DefaultBarColor);
            this.StrokeColor = attributes.GetColor(6, (int)DefaultBarColor);
            this.CornerRadius = attributes.GetFloat(0, 4);
            this.SegmentWidth = attributes.GetInt(4, 50);
            this.SegmentGap = attributes.GetInt(5, 12);
            this.SegmentHeight = attributes.GetInt(3, 0);

            // Recycle returns the TypedArray to the framework, so it must not be read after this
            // call.
            attributes.Recycle();
        }
    }
}
