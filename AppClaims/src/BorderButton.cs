/*
 * Draws a button with a separate border width and colour on each of its four sides. The widths and
 * colours live in fields. They can be set through the properties or the per-side setter pairs, and
 * Init seeds them from XML attributes when a constructor receives any. Draw lets the base Button
 * render first. It then strokes one trapezoid for each side whose width is above zero, and the
 * neighbouring sides' widths decide where the inner corners sit. The Paint and Path created in
 * Init are reused for every side and released in Dispose.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Path = Android.Graphics.Path;

namespace App.Claims
{
    /// <summary>
    /// Exposes the class to Java under this name so layouts can refer to it.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/borderbutton/BorderButton")]
    public class BorderButton : Button
    {
        /// <summary>
        /// Single Paint shared by all sides; Draw overwrites its colour and stroke width before
        /// each side.
        /// </summary>
        private Paint paint;
        /// <summary>
        /// Holds the view's local bounds; Draw replaces it with a Rect sized from the current
        /// layout on every pass.
        /// </summary>
        private Rect rect;
        /// <summary>
        /// Reused for each side's outline and reset before the next one is built.
        /// </summary>
        private Path path;
        /// <summary>
        /// Thickness in pixels; the field default of 0 keeps a side undrawn until a positive width
        /// is set.
        /// </summary>
        private int leftWidth;
        private int rightWidth;
        private int topWidth;
        private int bottomWidth;
        /// <summary>
        /// Init sets all four colours to black before any attributes are read.
        /// </summary>
        private Color leftColor;
        private Color rightColor;
        private Color topColor;
        private Color bottomColor;

        /// <summary>
        /// Used when the runtime wraps an existing Java object; Init is not called on this path.
        /// </summary>
        public BorderButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,transfer) { }
        /// <summary>
        /// Created from code with no attributes, so the widths stay 0 and no border shows.
        /// </summary>
        public BorderButton(Context context) : base(context)
        {
            Init(null);
        }
        /// <summary>
        /// Inflation from XML; Init reads the border attributes from attrs.
        /// </summary>
        public BorderButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }
        public BorderButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(attrs);
        }
        public BorderButton(Context context, IAttributeSet attrs, int defStyleAttr,
                int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }

        /// <summary>
        /// Only stores the value; the view is not redrawn here, so a new width appears at the next
        /// Draw.
        /// </summary>
        public int LeftWidth
        {
            get { return leftWidth; }
            set { this.leftWidth = value; }
        }
        public int RightWidth
        {
            get { return rightWidth; }
            set { this.rightWidth = value; }
        }
        public int TopWidth
        {
            get { return topWidth; }
            set { this.topWidth = value; }
        }

        public int BottomWidth
        {
            get { return bottomWidth; }
            set { this.bottomWidth = value; }
        }
        public Color LeftColor
        {
            get { return leftColor; }
            set { this.leftColor = value; }
        }
        public Color RightColor
        {
            get { return rightColor; }
            set { this.rightColor = value; }
        }
        public Color TopColor
        {
            get { return topColor; }
            set { this.topColor = value; }
        }
        public Color BottomColor
        {
            get { return bottomColor; }
            set { this.bottomColor = value; }
        }

        /// <summary>
        /// Sets width and colour together for one side and, like the properties, waits for the next
        /// Draw to show.
        /// </summary>
        public void SetLeftBorder(int width, Color colorBorder)
        {
            LeftWidth = width;
            LeftColor = colorBorder;
        }
        public void SetTopBorder(int width, Color colorBorder)
        {
            TopWidth = width;
            TopColor = colorBorder;
        }
        public void SetRightBorder(int width, Color colorBorder)
        {
            RightWidth = width;
            RightColor = colorBorder;
        }
        public void SetBottomBorder(int width, Color colorBorder)
        {
            BottomWidth = width;
            BottomColor = colorBorder;
        }

        /// <summary>
        /// Frees the Java-backed drawing objects owned by this view when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Release unmanaged resource.
            if (disposing)
            {
                // Each field is nulled after disposal, so a repeated Dispose call skips it.
                if (path != null)
                {
                    path.Dispose();
                    path = null;
                }
                if (rect != null)
                {
                    rect.Dispose();
                    rect = null;
                }
                if (paint != null)
                {
                    paint.Dispose();
                    paint = null;
                }
            }
            base.Dispose(disposing);
        }

        private void Init(IAttributeSet attrs)
        {
            int colorWidth;
            Color color;

            // Colours are set before the null check, so buttons made from code also default to
            // black.
            TopColor = Color.Black;
            BottomColor = Color.Black;
            LeftColor = Color.Black;
            RightColor = Color.Black;
            paint = new Paint();
            rect = new Rect();
            path = new Path();
            if (attrs == null)
                return;

            // Each side reads a width index and a colour index from the styleable array: left 3
            // and 2, top 7 and 6, right 5 and 4, bottom 1 and 0.
            TypedArray typedArray = Resources.ObtainAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.BorderFrameLayout);
            // GetDimension returns pixels as a float, and the cast truncates, so 2.75 becomes 2; a
            // missing attribute gives 0, which disables that side.
            colorWidth = (int)typedArray.GetDimension(3, 0f);
            // A missing colour falls back to opaque black.
            color = typedArray.GetColor(2, Color.Black.ToArgb());
            SetLeftBorder(colorWidth, color);
            colorWidth = (int)typedArray.GetDimension(7, 0f);
            color = typedArray.GetColor(6, Color.Black.ToArgb());
            SetTopBorder(colorWidth, color);
            colorWidth = (int)typedArray.GetDimension(5, 0f);
            color = typedArray.GetColor(4, Color.Black.ToArgb());
            SetRightBorder(colorWidth, color);
            colorWidth = (int)typedArray.GetDimension(1, 0f);
            color = typedArray.GetColor(0, Color.Black.ToArgb());
            SetBottomBorder(colorWidth, color);
        }

        public override void Draw(Canvas canvas)
        {
            // The button's background and text are drawn first, so the borders paint over them.
            base.Draw(canvas);
            // View-local coordinates: a view laid out from Left 10 to Right 110 and Top 5 to
            // Bottom 45 gives a rectangle of 0,0,100,40.
            rect = new Rect(0, 0, Right - Left, Bottom - Top);
            // Stroke style outlines each trapezoid with a line as thick as that side's width
            // instead of filling it.
            paint.SetStyle(Paint.Style.Stroke);
            paint.AntiAlias = true;
            canvas.Save();

            //Left
            if (LeftWidth > 0)
            {
                // With a 100x40 view and all widths 4, the left outline runs (0,0), (4,4), (4,36),
                // (0,40); the slanted ends meet the top and bottom pieces.
                path.Reset();
                paint.StrokeWidth = LeftWidth;
                paint.Color = LeftColor;
                path.MoveTo(rect.Left, rect.Top);
                path.LineTo(rect.Left + LeftWidth, rect.Top + TopWidth);
                path.LineTo(rect.Left + LeftWidth, rect.Bottom - BottomWidth);
                path.LineTo(rect.Left, rect.Bottom);
                path.Close();
                canvas.DrawPath(path, paint);
            }


            //Right
            if (RightWidth > 0)
            {
                // Mirror of the left side: (100,0), (96,4), (96,36), (100,40) in the same example.
                path.Reset();
                paint.Color = RightColor;
                paint.StrokeWidth = RightWidth;
                path.MoveTo(rect.Right, rect.Top);
                path.LineTo(rect.Right - RightWidth, rect.Top + TopWidth);
                path.LineTo(rect.Right - RightWidth, rect.Bottom - BottomWidth);
                path.LineTo(rect.Right, rect.Bottom);
                path.Close();
                canvas.DrawPath(path, paint);
            }


            //Top
            if (TopWidth > 0)
            {
                // The inner corners are inset by the left and right widths: (0,0), (4,4), (96,4),
                // (100,0). It is drawn after the sides, so it covers them where strokes overlap.
                path.Reset();
                paint.Color = TopColor;
                paint.StrokeWidth = TopWidth;
                path.MoveTo(rect.Left, rect.Top);
                path.LineTo(rect.Left + LeftWidth, rect.Top + TopWidth);
                path.LineTo(rect.Right - RightWidth, rect.Top + TopWidth);
                path.LineTo(rect.Right, rect.Top);
                path.Close();
                canvas.DrawPath(path, paint);
            }


            //Bottom
            if (BottomWidth > 0)
            {
                // Drawn last, so it paints over every earlier side at the bottom corners: (0,40),
                // (4,36), (96,36), (100,40).
                path.Reset();
                paint.Color = BottomColor;
                paint.StrokeWidth = BottomWidth;
                path.MoveTo(rect.Left, rect.Bottom);
                path.LineTo(rect.Left + LeftWidth, rect.Bottom - BottomWidth);
                path.LineTo(rect.Right - RightWidth, rect.Bottom - BottomWidth);
                path.LineTo(rect.Right, rect.Bottom);
                path.Close();
                canvas.DrawPath(path, paint);
            }

            // Matches the earlier Save, so the canvas state returns to what the caller passed in.
            canvas.Restore();
        }
    }
}
