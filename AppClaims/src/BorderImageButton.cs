/*
 * Adds a border of its own width and colour to each side of an image button, on top of the image
 * and background the base ImageButton draws. Per-side widths and colours sit in fields. They are
 * changed through properties or paired setters, and they are read from layout attributes by Init
 * when attributes are supplied. On each Draw, every side with a positive width is stroked as a
 * trapezoid whose slanted ends depend on the adjacent sides' widths. Init allocates the Paint and
 * Path that Draw reuses, and Dispose releases them.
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
    /// Registers the class with the Java side under this name for use in layouts.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/borderbutton/BorderImageButton")]
    public class BorderImageButton : ImageButton
    {
        /// <summary>
        /// Reused for every side; colour and stroke width are reassigned per side inside Draw.
        /// </summary>
        private Paint paint;
        /// <summary>
        /// Replaced on each Draw with a Rect covering the view's current size from 0,0.
        /// </summary>
        private Rect rect;
        /// <summary>
        /// Reset before each side's outline so earlier sides do not carry over.
        /// </summary>
        private Path path;
        /// <summary>
        /// Pixel widths that start at 0, which means no border on that side.
        /// </summary>
        private int leftWidth;
        private int rightWidth;
        private int topWidth;
        private int bottomWidth;
        /// <summary>
        /// Default to black from Init until attributes or setters change them.
        /// </summary>
        private Color leftColor;
        private Color rightColor;
        private Color topColor;
        private Color bottomColor;

        /// <summary>
        /// Runtime wrapping constructor; it skips Init.
        /// </summary>
        public BorderImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Code-created instance without attributes, so all borders stay at width 0.
        /// </summary>
        public BorderImageButton(Context context) : base(context)
        {
            Init(null);
        }
        /// <summary>
        /// XML inflation path; attrs supplies the border values.
        /// </summary>
        public BorderImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }
        public BorderImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(attrs);
        }
        public BorderImageButton(Context context, IAttributeSet attrs, int defStyleAttr,
                int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }

        /// <summary>
        /// Assignment alone does not trigger a redraw; the value is used the next time Draw runs.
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
        /// Stores one side's width and colour together; the change is visible only after the next
        /// Draw.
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
        /// Disposes the Path, Rect and Paint wrappers when called with disposing true, then defers
        /// to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Release unmanaged resource.
            if (disposing)
            {
                // Nulling after disposal makes a second Dispose call a no-op for these fields.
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

            // Defaults are set before the attribute check, so every path through Init leaves black
            // colours.
            TopColor = Color.Black;
            BottomColor = Color.Black;
            LeftColor = Color.Black;
            RightColor = Color.Black;
            paint = new Paint();
            rect = new Rect();
            path = new Path();
            // With no attributes the method ends here, leaving all widths at 0.
            if (attrs == null)
            {
                return;
            }

            // Same index pairs as the text button: left 3 and 2, top 7 and 6, right 5 and 4,
            // bottom 1 and 0, each as width then colour.
            TypedArray typedArray = Resources.ObtainAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.BorderFrameLayout);
            // The float pixel size is truncated by the cast, so 1.5 becomes 1; an absent width
            // reads as 0 and turns the side off.
            colorWidth = (int)typedArray.GetDimension(3, 0f);
            // An absent colour reads as black.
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
            // Image and background are rendered first; the borders are drawn on top.
            base.Draw(canvas);
            // Offsets are subtracted so the rectangle starts at 0,0, e.g. Left 20 and Right 80
            // give a width of 60.
            rect = new Rect(0, 0, Right - Left, Bottom - Top);
            // Each side is outlined with a stroke as wide as the side, not filled.
            paint.SetStyle(Paint.Style.Stroke);
            paint.AntiAlias = true;
            canvas.Save();

            //Left
            if (LeftWidth > 0)
            {
                // Left outline for a 60x60 view with every width 3: (0,0), (3,3), (3,57), (0,60).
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
                // Right outline in the same example: (60,0), (57,3), (57,57), (60,60).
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
                // Inset by the left and right widths at the inner edge: (0,0), (3,3), (57,3),
                // (60,0); drawn after the sides, so it covers them at the top corners.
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
                // Final side drawn: (0,60), (3,57), (57,57), (60,60), painting over earlier
                // strokes at the bottom corners.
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

            // Restores the canvas state saved before the borders were drawn.
            canvas.Restore();
        }
    }
}
