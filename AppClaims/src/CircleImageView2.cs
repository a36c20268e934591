/*
 * ImageView that, when Circular is on, draws its drawable as a circle. The drawable is turned into
 * a bitmap and painted through a BitmapShader whose matrix scales it to cover a centred square,
 * with an optional fill behind it and a border ring on top. When Circular is off the bitmap stays
 * null and OnDraw falls back to plain ImageView drawing. Setters, image changes, padding and size
 * changes all lead to Setup, directly or through InitializeBitmap, which rebuilds rects, radii,
 * paints and the shader matrix. Setup calls made before Initialize sets ready are remembered in
 * setupPending and replayed once.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    /// <summary>
    /// Java and layout XML see the view under this registered name, not the C# class name.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/CircleImageView")]
    public class CircleImageView2 : ImageView
    {
        /// <summary>
        /// Set to CenterCrop in the static constructor; the only scale type the view accepts.
        /// </summary>
        private static readonly ScaleType DefaultScaleType;
        private static readonly Bitmap.Config BitmapConfig;
        private static readonly Color DefaultBorderColor;
        private static readonly Color DefaultFillColor;
        /// <summary>
        /// Square the picture circle fills; starts as borderRect and shrinks by the border when
        /// overlay is off.
        /// </summary>
        private readonly RectF drawableRect = new RectF();
        /// <summary>
        /// Largest centred square inside the padding, from CalculateBounds; the border ring is
        /// centred in it.
        /// </summary>
        private readonly RectF borderRect = new RectF();
        /// <summary>
        /// Reused on each Setup to scale and place the bitmap inside drawableRect.
        /// </summary>
        private readonly Matrix shaderMatrix = new Matrix();
        private readonly Paint bitmapPaint = new Paint();
        private readonly Paint borderPaint = new Paint();
        private readonly Paint fillPaint = new Paint();
        private Color borderColor = DefaultBorderColor;
        private Color fillColor = DefaultFillColor;
        private int borderWidth;
        /// <summary>
        /// Null when Circular is off or the drawable can't be turned into a bitmap; in circular
        /// mode OnDraw then draws nothing.
        /// </summary>
        private Bitmap bitmap;
        private BitmapShader bitmapShader;
        private int bitmapWidth;
        private int bitmapHeight;
        private float drawableRadius;
        private float borderRadius;
        private ColorFilter colorFilter;
        /// <summary>
        /// False until Initialize runs; Setup calls before that only set setupPending, which
        /// Initialize replays once.
        /// </summary>
        private bool ready;
        private bool setupPending;
        /// <summary>
        /// When true the picture keeps its full size and the border is drawn over its edge.
        /// </summary>
        private bool borderOverlay;
        private bool circular;
        /// <summary>
        /// The four insets narrow only the area the bitmap is scaled into, not the circle, so a
        /// smaller image can sit inside a filled circle.
        /// </summary>
        private int imageLeftInset;
        private int imageRightInset;
        private int imageTopInset;
        private int imageBottomInset;

        public CircleImageView2(Context context) : base(context)
        {
            this.Initialize();
        }
        public CircleImageView2(Context context, IAttributeSet attrs) : this(context,  attrs, 0)
        {
        }
        public CircleImageView2(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Values are read by index from the styleable array: 0 border colour, 1 overlay, 2
            // width, 3 fill, 4 bottom, 5 left, 6 right, 7 top. Fields are set directly, so no
            // Setup runs here; the array is recycled before Initialize.
            global::Android.Content.Res.TypedArray typedArray = context.ObtainStyledAttributes(attrs, global::Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.CircleImageView, defStyle, 0);
            borderWidth = typedArray.GetDimensionPixelSize(2, 0);
            borderColor = new Color(typedArray.GetColor(0, DefaultBorderColor.ToArgb()));
            borderOverlay = typedArray.GetBoolean(1, false);
            fillColor = new Color(typedArray.GetColor(3, DefaultFillColor.ToArgb()));
            imageLeftInset = typedArray.GetDimensionPixelSize(5, 0);
            imageRightInset = typedArray.GetDimensionPixelSize(6, 0);
            imageTopInset = typedArray.GetDimensionPixelSize(7, 0);
            imageBottomInset = typedArray.GetDimensionPixelSize(4, 0);
            typedArray.Recycle();
            this.Initialize();
        }
        public CircleImageView2(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Each geometry setter skips unchanged values and otherwise reruns Setup, since the shader
        /// matrix depends on the insets.
        /// </summary>
        public int ImageLeftInset
        {
            get
            {
                return this.imageLeftInset;
            }
            set
            {
                if (imageLeftInset == value)
                {
                    return;
                }
                imageLeftInset = value;
                Setup();
            }
        }
        public int ImageRightInset
        {
            get
            {
                return this.imageRightInset;
            }
            set
            {
                if (imageRightInset == value)
                {
                    return;
                }
                imageRightInset = value;
                Setup();
            }
        }
        public int ImageTopInset
        {
            get
            {
                return this.imageTopInset;
            }
            set
            {
                if (imageTopInset == value)
                {
                    return;
                }
                imageTopInset = value;
                Setup();
            }
        }
        public int ImageBottomInset
        {
            get
            {
                return this.imageBottomInset;
            }
            set
            {
                if (imageBottomInset == value)
                {
                    return;
                }
                imageBottomInset = value;
                Setup();
            }
        }
        /// <summary>
        /// A colour change leaves the geometry alone, so only the paint is updated and the view
        /// redrawn.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                if (borderColor == value)
                {
                    return;
                }
                borderColor = value;
                borderPaint.Color = borderColor;
                this.Invalidate();
            }
        }
        public Color FillColor
        {
            get
            {
                return this.fillColor;
            }
            set
            {
                if (fillColor == value)
                {
                    return;
                }
                fillColor = value;
                fillPaint.Color = fillColor;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Width feeds borderRadius and the drawable inset, so Setup recomputes both.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                return this.borderWidth;
            }
            set
            {
                if (borderWidth == value)
                {
                    return;
                }
                borderWidth = value;
                Setup();
            }
        }
        public bool BorderOverlay
        {
            get
            {
                return this.borderOverlay;
            }
            set
            {
                if (borderOverlay == value)
                {
                    return;
                }
                borderOverlay = value;
                Setup();
            }
        }
        /// <summary>
        /// The bitmap is only kept in circular mode, so toggling rebuilds or drops it.
        /// </summary>
        public bool Circular
        {
            get
            {
                return this.circular;
            }
            set
            {
                if (circular == value)
                {
                    return;
                }
                circular = value;
                this.InitializeBitmap();
            }
        }
        /// <summary>
        /// Each image setter lets the base store the new drawable first, since InitializeBitmap
        /// reads it back through Drawable.
        /// </summary>
        public override void SetImageBitmap(Bitmap bm)
        {
            base.SetImageBitmap(bm);
            this.InitializeBitmap();
        }
        public override void SetImageDrawable(Drawable drawable)
        {
            base.SetImageDrawable(drawable);
            this.InitializeBitmap();
        }
        public override void SetImageResource(int resId)
        {
            base.SetImageResource(resId);
            this.InitializeBitmap();
        }
        /// <summary>
        /// Returns the filter stored by SetColorFilter, which is applied to bitmapPaint rather than
        /// handed to the base.
        /// </summary>
        public override ColorFilter ColorFilter
        {
            get
            {
                return this.colorFilter;
            }
        }
        /// <summary>
        /// Reference equality: passing the same filter object again does nothing.
        /// </summary>
        public override void SetColorFilter(ColorFilter cf)
        {
            if (colorFilter == cf)
            {
                return;
            }
            colorFilter = cf;
            ApplyColorFilter();
            this.Invalidate();
        }
        public override ScaleType GetScaleType()
        {
            return DefaultScaleType;
        }
        /// <summary>
        /// Any value other than CenterCrop throws; CenterCrop itself is accepted but not forwarded.
        /// </summary>
        public override void SetScaleType(ScaleType scaleType)
        {
            if (scaleType != DefaultScaleType)
            {
                throw new NotSupportedException(ResourceStrings.GetString(493) + scaleType + ResourceStrings.GetString(450));
            }
        }
        /// <summary>
        /// False is accepted without effect; true throws.
        /// </summary>
        public override void SetAdjustViewBounds(bool adjustViewBounds)
        {
            if (adjustViewBounds)
            {
                throw new NotSupportedException(ResourceStrings.GetString(562));
            }
        }
        /// <summary>
        /// Padding shrinks the area CalculateBounds uses, so the geometry is rebuilt.
        /// </summary>
        public override void SetPadding(int left, int top, int right, int bottom)
        {
            base.SetPadding(left, top, right, bottom);
            Setup();
        }
        protected override void OnDraw(Canvas canvas)
        {
            if (!circular)
            {
                base.OnDraw(canvas);
                return;
            }
            if (bitmap == null)
            {
                return;
            }
            // Drawing order is fill, picture, border, so the ring sits on top of the picture.
            float centerX = drawableRect.CenterX();
            float centerY = drawableRect.CenterY();
            if (fillColor != Color.Transparent)
            {
                canvas.DrawCircle(centerX, centerY, drawableRadius, fillPaint);
            }
            canvas.DrawCircle(centerX, centerY, drawableRadius, bitmapPaint);
            if (this.borderWidth > 0)
            {
                // The stroke is centred on borderRadius, so the ring spans half a width on either
                // side of it.
                canvas.DrawCircle(borderRect.CenterX(), borderRect.CenterY(), borderRadius, borderPaint);
            }
        }
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            Setup();
        }
        /// <summary>
        /// Fits the largest square into the padded area and centres it. Example: a 200×120 view
        /// with padding 10 gives 180×100 available, side 100, left 10+40=50, top 10, so the rect is
        /// (50,10,150,110). Virtual so a subclass can supply other bounds.
        /// </summary>
        protected virtual RectF CalculateBounds()
        {
            int availableWidth = base.Width - PaddingLeft - PaddingRight;
            int availableHeight = base.Height - PaddingTop - PaddingBottom;
            int side = Math.Min(availableWidth, availableHeight);
            float left = PaddingLeft + (availableWidth - side) / 2f;
            float top = PaddingTop + (availableHeight - side) / 2f;
            return new RectF(left, top, left + side, top + side);
        }
        private void Initialize()
        {
            // Calls the base because this class's SetScaleType override only validates and never
            // forwards.
            base.SetScaleType(DefaultScaleType);
            ready = true;
            if (setupPending)
            {
                Setup();
                setupPending = false;
            }
        }
        private void ApplyColorFilter()
        {
            if (bitmapPaint != null)
            {
                bitmapPaint.SetColorFilter(colorFilter);
            }
        }
        /// <summary>
        /// Bitmap drawables yield their bitmap directly; others are rendered onto a new ARGB_8888
        /// bitmap at their intrinsic size.
        /// </summary>
        private Bitmap GetBitmapFromDrawable(Drawable drawable)
        {
            if (drawable == null)
            {
                return null;
            }
            if (drawable is BitmapDrawable)
            {
                return ((BitmapDrawable)drawable).Bitmap;
            }
            try {
                Bitmap result;
                if (drawable is ColorDrawable)
                {
                    // A colour drawable has no intrinsic size, so a 2×2 bitmap is enough to carry
                    // its colour.
                    result = Bitmap.CreateBitmap(2, 2, BitmapConfig);
                } else
                {
                    result = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, BitmapConfig);
                }
                Canvas canvas = new Canvas(result);
                drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
                drawable.Draw(canvas);
                return result;
            } catch (Exception)
            {
                return null;
            }
        }
        private void InitializeBitmap()
        {
            if (!circular)
            {
                bitmap = null;
            } else
            {
                bitmap = GetBitmapFromDrawable(Drawable);
            }
            Setup();
        }
        private void Setup()
        {
            if (!this.ready)
            {
                setupPending = true;
                return;
            }
            // Setup is skipped only when both dimensions are zero; OnSizeChanged reruns it once
            // the view has a size.
            if (base.Width == 0)
            {
                if (base.Height == 0)
                {
                    return;
                }
            }
            // Without a bitmap there is nothing to shade, so only a redraw is requested.
            if (bitmap == null)
            {
                this.Invalidate();
                return;
            }
            // Clamp stretches the bitmap's edge pixels over any part of the circle the scaled
            // image doesn't reach, such as the inset margins.
            bitmapShader = new BitmapShader(bitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp);
            bitmapPaint.AntiAlias = true;
            bitmapPaint.SetShader(bitmapShader);
            fillPaint.AntiAlias = true;
            fillPaint.Color = fillColor;
            fillPaint.SetStyle(Paint.Style.Fill);
            borderPaint.AntiAlias = true;
            borderPaint.Color = borderColor;
            borderPaint.SetStyle(Paint.Style.Stroke);
            borderPaint.StrokeWidth = borderWidth;
            bitmapHeight = bitmap.Height;
            this.bitmapWidth = bitmap.Width;
            this.borderRect.Set(CalculateBounds());
            // Halves the shorter side minus one border width, keeping the stroke inside
            // borderRect; a 100 square with width 4 gives 48, so the ring covers 46 to 50.
            borderRadius = Math.Min((borderRect.Height() - borderWidth) / 2f, (borderRect.Width() - borderWidth) / 2f);
            drawableRect.Set(borderRect);
            // With overlay off and a border set, the picture shrinks by width−1 on each side.
            // Example: width 4 on a 100 square gives a 94 square, radius 47.
            if (!borderOverlay)
            {
                if (borderWidth > 0)
                {
                    drawableRect.Inset(borderWidth - 1f, borderWidth - 1f);
                }
            }
            drawableRadius = Math.Min(drawableRect.Height() / 2, drawableRect.Width() / 2);
            ApplyColorFilter();
            // Must follow the bitmap size update above, since the matrix is built from bitmapWidth
            // and bitmapHeight.
            UpdateShaderMatrix();
            this.Invalidate();
        }
        /// <summary>
        /// Scales the bitmap to cover the inset area and centres it. The cross-multiplied test
        /// checks whether the bitmap is wider in ratio than the rect; if so, height sets the scale
        /// and the overflowing width is centred. Example: a 200×100 bitmap in a 100 square with no
        /// insets gives scale 1 and dx −50.
        /// </summary>
        private void UpdateShaderMatrix()
        {
            float scale;
            float dx = 0f;
            float dy = 0f;
            shaderMatrix.Reset();
            if (bitmapWidth * drawableRect.Height() > drawableRect.Width() * bitmapHeight)
            {
                scale = (drawableRect.Height() - ImageTopInset - ImageBottomInset) / bitmapHeight;
                dx = (drawableRect.Width() - ImageLeftInset - ImageRightInset - bitmapWidth * scale) * 0.5f;
            }
            else
            {
                scale = (drawableRect.Width() - ImageLeftInset - ImageRightInset) / bitmapWidth;
                dy = (drawableRect.Height() - ImageTopInset - ImageBottomInset - bitmapHeight * scale) * 0.5f;
            }
            shaderMatrix.SetScale(scale, scale);
            // The centring offset is rounded to whole pixels, then moved to the rect's corner plus
            // the left and top insets.
            shaderMatrix.PostTranslate((int)(dx + 0.5f) + drawableRect.Left + ImageLeftInset, (int)(dy + 0.5f) + drawableRect.Top + ImageTopInset);
            // Relies on bitmapShader existing; Setup, the only caller, creates it just before.
            bitmapShader.SetLocalMatrix(shaderMatrix);
        }

        static CircleImageView2()
        {
            DefaultScaleType = ScaleType.CenterCrop;
            BitmapConfig = Bitmap.Config.Argb8888;
            DefaultBorderColor = Color.Black;
            DefaultFillColor = Color.Transparent;
        }
    }
}
