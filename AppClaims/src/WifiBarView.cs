/*
 * Draws a row of bars that rise in height from left to right, with the first ActiveBarIndex bars
 * filled and every bar outlined. Layout attributes are read once in the three-argument
 * constructor, and each property setter invalidates only when its value changes, so the next
 * OnDraw repaints. OnMeasure computes the width from the bar count, bar width and gap, while bar
 * heights are derived from the current Height at draw time. ImageEventArgs is a separate event
 * payload holding either a loaded bitmap with a progress value or a failure reason for a file key.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace App.Claims
{
    [Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/wifibar/WifiBarView")]
    public class WifiBarView2 : View
    {
        /// <summary>
        /// Serves as both the outline and fill color until attributes or setters replace it.
        /// </summary>
        private static readonly Color DEFAULT_COLOR = Color.Red;

        private int barHeight;

        private int barLimit;

        /// <summary>
        /// Drawn as the gap between bars; BarSpacing reads and writes this field.
        /// </summary>
        private int barWidth = 12;

        private float cornerRadius = 4;

        /// <summary>
        /// Drawn as the width of each bar; BarWidth reads and writes this field.
        /// </summary>
        private int spacing = 50;

        private int totalBars = 4;

        /// <summary>
        /// Passes null attributes, so DrawWifi returns early and the field defaults stay in place.
        /// </summary>
        public WifiBarView2(Context context) : this(context, null)
        {
        }

        public WifiBarView2(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        private Color mColor = DEFAULT_COLOR;
        private Color mFilledBarColor = DEFAULT_COLOR;

        public WifiBarView2(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Field initializers have already run, and DrawWifi passes the same values as
            // defaults, so any missing attribute leaves the view as constructed.
            DrawWifi(context, attrs);
        }

        /// <summary>
        /// Used by the Xamarin runtime when wrapping an existing Java object; no attributes are
        /// read on this path.
        /// </summary>
        public WifiBarView2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /**
         * Total number of bars.
         */
        public int BarCount
        {
            get
            {
                return totalBars;
            }
            set
            {
                if (totalBars != value)
                {
                    totalBars = value;
                    Invalidate();
                }
            }
        }

        /**
         * Number of filled bars.
         */
        public int ActiveBarIndex
        {
            get
            {
                return barLimit;
            }
            // Acts as a count: DrawBar fills bars 0 through value minus 1, so 2 fills the first
            // two bars and 0 fills none.
            set
            {
                if (barLimit != value)
                {
                    barLimit = value;
                    Invalidate();
                }
            }
        }

        /**
         * Outline color of the bars.
         */
        public Color OutlineColor
        {
            get
            {
                return mColor;
            }
            set
            {
                if (mColor != value)
                {
                    mColor = value;
                    Invalidate();
                }
            }
        }

        /**
         * Color of the filled bars.
         */
        public Color ActiveColor
        {
            get
            {
                return mFilledBarColor;
            }
            set
            {
                if (mFilledBarColor != value)
                {
                    mFilledBarColor = value;
                    Invalidate();
                }
            }
        }

        /**
         * Corner radius of the bar item.
         */
        public float CornerRadius
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                // Only a difference larger than float.Epsilon counts as a change and triggers a
                // redraw.
                if (Math.Abs(cornerRadius - value) > float.Epsilon)
                {
                    cornerRadius = value;
                    Invalidate();
                }
            }
        }

        /**
         * The width of each bar.
         */
        public int BarWidth
        {
            get
            {
                return spacing;
            }
            set
            {
                if (spacing != value)
                {
                    spacing = value;
                    Invalidate();
                }
            }
        }

        /**
         * The spacing(padding) between 2 bars.
         */
        public int BarSpacing
        {
            get
            {
                return barWidth;
            }
            set
            {
                if (barWidth != value)
                {
                    barWidth = value;
                    Invalidate();
                }
            }
        }

        /**
         * The height value of the first bar.
         */
        public int MaxValue
        {
            get
            {
                return barHeight;
            }
            set
            {
                if (barHeight != value)
                {
                    barHeight = value;
                    Invalidate();
                }
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Bar heights are computed from Height, so a resize must repaint them.
            Invalidate();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int chosenHeight, chosenWidth;

            // The base call sets MeasuredHeight from the height spec; the width spec is then
            // overridden by the computed bar width.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            chosenWidth = (int)GetDesiredWidth();
            chosenHeight = MeasuredHeight;

            SetMeasuredDimension(chosenWidth, chosenHeight);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            for (var i = 0; i < BarCount; i++)
            {
                DrawBar(canvas, i);
            }
        }

        private float GetDesiredWidth()
        {
            // With the defaults, four bars 50 wide and three gaps of 12 give 4*50 + 3*12 + 2 = 238
            // pixels; the extra 2 matches the 2-pixel margin DrawBar keeps.
            return BarCount * spacing + (BarCount - 1) * barWidth + 2;
        }

        /**
         * Draw an individual bar on canvas. 
         */
        private void DrawBar(Canvas canvas, int barNumber)
        {
            // Bars share a baseline 2 pixels above the bottom edge, and top and left are clamped
            // to at least 2, leaving room for the 2-pixel outline stroke.
            var bottom = Height - 2;
            var top = bottom - GetBarHeight(barNumber);
            var start = barNumber * spacing + barNumber * barWidth;
            // end is taken before start is clamped, so with the defaults bar 0 spans 2 to 50 and
            // bar 1 spans 62 to 112.
            var end = start + spacing;

            top = top < 2 ? 2 : top;
            start = start < 2 ? 2 : start;
            var rect = new Rect(start, top, end, bottom);

            // One Paint is built per bar and reused for both passes: fill first, then outline, so
            // the outline is drawn over the fill.
            var paint = new Paint();
            paint.Color = ActiveColor;
            paint.SetStyle(Paint.Style.Fill);

            // Only bars below ActiveBarIndex are filled; every bar gets the outline.
            if (barNumber <= ActiveBarIndex - 1)
            {
                DrawCanvasRect(rect, canvas, paint);
            }
            paint.SetStyle(Paint.Style.Stroke);

            paint.Color = OutlineColor;
            paint.StrokeWidth = 2f;
            DrawCanvasRect(rect, canvas, paint);
        }

        private void DrawCanvasRect(Rect drawRect, Canvas canvas, Paint paintDetails)
        {
            // A radius of zero or below draws square corners.
            if (cornerRadius > 0)
            {
                canvas.DrawRoundRect(new RectF(drawRect), cornerRadius, cornerRadius, paintDetails);
            }
            else
            {
                canvas.DrawRect(drawRect, paintDetails);
            }
        }

        private int GetBarHeight(int numBar)
        {
            // A positive MaxValue is treated as dp and converted to pixels for the first bar's
            // height; otherwise the first bar gets Height divided by BarCount.
            var barHeight = MaxValue > 0 ? (int)DisplayExtensions.DpToPixels(MaxValue) : GetMaxBarHeight();
            return GetRandomBarHeight(numBar, barHeight);
        }

        private int GetRandomBarHeight(int num, int maxBarHeight)
        {
            // The first bar gets maxBarHeight and each later bar grows by an equal step, so the
            // last bar reaches the full Height. For example, Height 100, BarCount 4 and MaxValue 0
            // give 25, 50, 75, 100. A BarCount of 1 has no step.
            var dif = BarCount > 1 ? (Height - maxBarHeight) / (BarCount - 1.0M) : 0M;
            // With Height 100, BarCount 3 and a first height of 33, dif is 33.5 and the bars are
            // 33, 66 and 100.
            return (int)Math.Floor(maxBarHeight + dif * num);
        }

        private int GetMaxBarHeight()
        {
            // Floors Height divided by BarCount, so Height 100 with 3 bars gives 33. Only reached
            // from inside OnDraw's loop, so BarCount is at least 1 here.
            return (int)Math.Floor((Height) / (decimal)BarCount);
        }

        private void DrawWifi(Context context, IAttributeSet attrs)
        {
            // Without an attribute set, the field defaults are kept.
            if (attrs == null)
            {
                return;
            }
            var ta = context.ObtainStyledAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.WifiBarView);
            try
            {
                // Populate default attribute values.
                OutlineColor = new Color(ta.GetColor(6, DEFAULT_COLOR));
                // Each setter invalidates only on change, and these defaults equal the field
                // initializers.
                BarWidth = ta.GetInt(4, 50);
                BarCount = ta.GetInt(7, 4);
                CornerRadius = ta.GetFloat(0, 4f);
                MaxValue = ta.GetInt(3, 0);
                ActiveColor = new Color(ta.GetColor(1, DEFAULT_COLOR));
                BarSpacing = ta.GetInt(5, 12);
                ActiveBarIndex = ta.GetInt(2, 0);
            }
            finally
            {
                // Recycle runs in finally so the TypedArray is released even if a read throws.
                ta.Recycle();
            }
        }
    }
    /// <summary>
    /// Carries the outcome of an image load for one file key.
    /// </summary>
    public class ImageEventArgs : EventArgs
    {
        private readonly string mFilename;
        private readonly string mReason;
        private readonly Bitmap mImage;
        private readonly int mProgress;

        /// <summary>
        /// Success form: Message is null and Quality holds the given progress value.
        /// </summary>
        public ImageEventArgs(string filename, Bitmap image, int apiProgress)
        {
            mFilename = filename;
            mReason = null;
            mImage = image;
            mProgress = apiProgress;
        }

        /// <summary>
        /// Failure form: Image is null and Quality is fixed at 100, so progress reads as complete.
        /// </summary>
        public ImageEventArgs(string filename, string reason)
        {
            mFilename = filename;
            mReason = reason;
            mImage = null;
            mProgress = 100;
        }

        public string Key
        {
            get { return mFilename; }
        }

        public string Message
        {
            get { return mReason; }
        }

        public Bitmap Image
        {
            get { return mImage; }
        }

        /// <summary>
        /// Returns the progress value passed to the constructor.
        /// </summary>
        public int Quality
        {
            get { return mProgress; }
        }
    }
}
