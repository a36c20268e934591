/*
 * An image view that lets the user pan and pinch-zoom its picture by editing one Matrix, and that
 * works with an enclosing ViewPager2 so page swipes don't take over these gestures. OnMeasure fits
 * the drawable, centred, into the view and records that fitted size; the scale field then tracks
 * zoom relative to it. OnTouchEvent passes each event to the ScaleGestureDetector first, whose
 * OnScale callback changes the zoom, and then handles drags itself. Both paths finish in FixTrans,
 * which clamps the translation. The pager is found by walking up the parent chain and is held by
 * weak reference.
 */
namespace App.Claims
{
    using System;
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using AndroidX.ViewPager2.Widget;

    [Register("bravavel/mobile/mybupa/droid/controls/ZoomableImageView")]
    public class ZoomableImageView2 : ImageView, ScaleGestureDetector.IOnScaleGestureListener
    {
        /// <summary>
        /// Last touch point of a drag; it is reset on every Move, so each delta covers only the
        /// latest movement.
        /// </summary>
        private readonly PointF start = new PointF();
        private readonly PointF mid = new PointF();
        /// <summary>
        /// The one matrix that every pan and zoom builds on; it is reassigned to ImageMatrix so the
        /// view draws it.
        /// </summary>
        private readonly Matrix matrix = new Matrix();
        private readonly ScaleGestureDetector scaleGestureDetector;

        /// <summary>
        /// Multiplier on the fit scale in OnMeasure; the default 1 makes the image exactly fill one
        /// dimension.
        /// </summary>
        private float minScale = 1f;
        /// <summary>
        /// OnScale uses this as the lowest allowed scale, so by default the image can shrink to 0.8
        /// of its fitted size.
        /// </summary>
        private float maxScale = 0.8f;
        private float maxZoom = 10f;
        /// <summary>
        /// Zoom relative to the fitted size; 1 means not zoomed, which is the only state in which
        /// OnMeasure refits.
        /// </summary>
        private float scale = 1f;

        private WeakReference<ViewPager2> viewPagerRef;
        private Mode mode;

        private int viewWidth = 0;
        private int viewHeight = 0;
        /// <summary>
        /// Last size that was measured, so OnMeasure can skip refitting when the size has not
        /// changed.
        /// </summary>
        private int prevViewWidth = 0;
        private int prevViewHeight;

        /// <summary>
        /// Image size in view pixels at scale 1; multiplied by scale it gives the current content
        /// size for clamping.
        /// </summary>
        private float origWidth;
        private float origHeight;

        public ZoomableImageView2(Context context) : base(context)
        {
            // The detector is created before Init so it exists before any touch event can arrive.
            this.scaleGestureDetector = new ScaleGestureDetector(Context, this);
            this.Init(context, null);
        }

        public ZoomableImageView2(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            this.scaleGestureDetector = new ScaleGestureDetector(Context, this);
            this.Init(context, attrs);
        }

        public ZoomableImageView2(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.scaleGestureDetector = new ScaleGestureDetector(Context, this);
            this.Init(context, attrs);
        }

        public ZoomableImageView2(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.scaleGestureDetector = new ScaleGestureDetector(Context!, this);
            this.Init(context, attrs);
        }

        public ZoomableImageView2(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.scaleGestureDetector = new ScaleGestureDetector(Context, this);
            this.Init(Context, null);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            viewWidth = MeasureSpec.GetSize(widthMeasureSpec);
            viewHeight = MeasureSpec.GetSize(heightMeasureSpec);

            // An unchanged size keeps the current matrix, so remeasuring never discards a user's
            // zoom.
            if (prevViewWidth == viewWidth && prevViewHeight == viewHeight)
            {
                return;
            }

            // Zero sizes return before prev is stored, so a later pass with a real size still does
            // the fit.
            if (viewWidth == 0 || viewHeight == 0)
            {
                return;
            }

            prevViewHeight = viewHeight;
            prevViewWidth = viewWidth;

            // Only a view that is not zoomed is refitted; a zoomed one keeps its matrix and is
            // only clamped below.
            if (Math.Abs(this.scale - 1f) < float.Epsilon)
            {
                var drawable = Drawable;
                if (drawable == null || drawable.IntrinsicWidth == 0 || drawable.IntrinsicHeight == 0)
                {
                    // Clearing prev makes the next measure try again once a drawable with a size
                    // is present.
                    prevViewWidth = 0;
                    prevViewHeight = 0;
                    return;
                }

                var bmWidth = drawable.IntrinsicWidth;
                var bmHeight = drawable.IntrinsicHeight;

                var scaleX = (float)viewWidth / bmWidth;
                var scaleY = (float)viewHeight / bmHeight;
                // Example: view 1080x1920 and bitmap 2000x1000 give scaleX 0.54 and scaleY 1.92,
                // so scaleNew is 0.54 and the image is drawn 1080x540, with redundantYSpace
                // (1920-540)/2 = 690 centring it vertically.
                var scaleNew = Math.Min(scaleX, scaleY) * this.minScale;

                this.matrix.SetScale(scaleNew, scaleNew);

                var redundantXSpace = viewWidth - (scaleNew * bmWidth);
                var redundantYSpace = viewHeight - (scaleNew * bmHeight);

                redundantXSpace /= 2;
                redundantYSpace /= 2;

                this.matrix.PostTranslate(redundantXSpace, redundantYSpace);

                // This equals the scaled image size, 1080x540 in the example above.
                this.origWidth = viewWidth - (2 * redundantXSpace);
                this.origHeight = viewHeight - (2 * redundantYSpace);

                this.ImageMatrix = this.matrix;
            }

            this.FixTrans();
        }

        /*
         * OnTouchEvent override handles all touch-based actions, allowing the user to do two things:
         * 1. Scroll the canvas (given that the image is now larger than the area it's displayed in)
         * 2. Zoom the image in and out using the pinch gesture
         */
        public override bool OnTouchEvent(MotionEvent? e)
        {
            // The detector runs first so OnScaleBegin can switch mode to Zooming before the switch
            // below handles a Move.
            this.scaleGestureDetector.OnTouchEvent(e);

            var current = new PointF(e.GetX(), e.GetY());
            var viewPager = this.GetViewPager(base.Parent);
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    this.start.Set(current);
                    this.mid.Set(current);
                    // A drag starts on every first touch; a pinch later replaces it through
                    // OnScaleBegin.
                    this.mode = Mode.Dragging;

                    if (viewPager != null)
                    {
                        viewPager.RequestDisallowInterceptTouchEvent(true);
                    }

                    break;
                case MotionEventActions.Pointer2Down:
                    if (viewPager != null)
                    {
                        viewPager.RequestDisallowInterceptTouchEvent(true);
                        viewPager.UserInputEnabled = false;
                    }

                    break;
                case MotionEventActions.Pointer2Up:
                    if (viewPager != null)
                    {
                        viewPager.RequestDisallowInterceptTouchEvent(false);
                        viewPager.UserInputEnabled = true;
                    }

                    break;
                case MotionEventActions.Move:
                    // Panning happens only in Dragging mode; after a pinch ends the mode stays
                    // Idle until the next Down.
                    if (this.mode != Mode.Dragging)
                    {
                        break;
                    }

                    var x = current.X - this.start.X;
                    var y = current.Y - this.start.Y;

                    // On an axis where the content fits inside the view the delta becomes 0, so
                    // there is nothing to pan there.
                    float transformedXSpace = this.GetFixDragTrans(x, this.viewWidth, this.origWidth * this.scale);
                    float transformedYSpace = this.GetFixDragTrans(y, this.viewHeight, this.origHeight * this.scale);

                    // Only real movement turns off paging; if the content fits both axes the pager
                    // stays enabled and a swipe changes the page.
                    var dragged = Math.Abs(transformedXSpace) > 0f || Math.Abs(transformedYSpace) > 0f;

                    this.matrix.PostTranslate(transformedXSpace, transformedYSpace);
                    this.FixTrans();
                    this.start.Set(current.X, current.Y);
                    if (viewPager == null)
                    {
                        break;
                    }

                    viewPager.RequestDisallowInterceptTouchEvent(true);
                    viewPager.UserInputEnabled = !dragged;

                    break;
                case MotionEventActions.Up:
                case MotionEventActions.PointerUp:
                    this.mode = Mode.Idle;
                    if (viewPager != null)
                    {
                        viewPager.RequestDisallowInterceptTouchEvent(false);
                        viewPager.UserInputEnabled = true;
                    }

                    break;
                case MotionEventActions.Cancel:
                    this.mode = Mode.Idle;
                    if (viewPager != null)
                    {
                        viewPager.RequestDisallowInterceptTouchEvent(false);
                        viewPager.UserInputEnabled = true;
                    }

                    break;
                default:
                    break;
            }

            // The matrix is reapplied for every event, and returning true consumes it so the view
            // keeps receiving the rest of the gesture.
            this.ImageMatrix = this.matrix;
            this.Invalidate();
            return true;
        }

        // Handles scaling gesture
        public bool OnScale(ScaleGestureDetector? detector)
        {
            var mScaleFactor = detector.ScaleFactor;
            var origScale = this.scale;
            var isScaling = true;

            // Scale is cumulative. Example: scale 9 and factor 1.2 give 10.8, which is over
            // maxZoom 10, so scale becomes 10 and the factor becomes 10/9, which brings the matrix
            // exactly to the limit.
            this.scale *= mScaleFactor;

            if (this.scale > this.maxZoom)
            {
                this.scale = this.maxZoom;
                mScaleFactor = this.maxZoom / origScale;
                // Returning false tells the detector the event was not handled, so it keeps
                // accumulating the span change instead of resetting it.
                isScaling = false;
            }
            else if (this.scale < this.maxScale)
            {
                this.scale = this.maxScale;
                mScaleFactor = this.maxScale / origScale;
                isScaling = false;
            }

            // While either dimension still fits inside the view, zoom about the view centre to
            // keep the image centred; otherwise zoom about the fingers' focus point.
            if (this.origWidth * this.scale <= this.viewWidth ||
                this.origHeight * this.scale <= this.viewHeight)
            {
                this.matrix.PostScale(mScaleFactor, mScaleFactor, this.viewWidth / 2, this.viewHeight / 2);
            }
            else
            {
                this.matrix.PostScale(
                    mScaleFactor,
                    mScaleFactor,
                    detector.FocusX,
                    detector.FocusY);
            }

            this.FixTrans();

            return isScaling;
        }

        public bool OnScaleBegin(ScaleGestureDetector? detector)
        {
            // Zooming mode stops Move from panning during the pinch, and returning true accepts
            // the gesture.
            this.mode = Mode.Zooming;
            var viewGroup = this.GetViewPager(base.Parent);
            if (viewGroup != null)
            {
                viewGroup.RequestDisallowInterceptTouchEvent(true);
            }

            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector? detector)
        {
            // Idle mode means a finger left on the screen does not pan until a new Down.
            this.mode = Mode.Idle;
            var viewGroup = this.GetViewPager(base.Parent);
            if (viewGroup == null)
            {
                return;
            }

            viewGroup.RequestDisallowInterceptTouchEvent(false);
        }

        private void FixTrans()
        {
            var values = new float[9];

            this.matrix.GetValues(values);

            var imageX = values[Matrix.MtransX];
            var imageY = values[Matrix.MtransY];

            // The offsets are read back from the matrix after each change and corrected by the
            // amount GetFixTrans returns.
            var redundantXSpace = this.GetFixTrans(imageX, this.viewWidth, this.origWidth * this.scale);
            var redundantYSpace = this.GetFixTrans(imageY, this.viewHeight, this.origHeight * this.scale);

            if (redundantXSpace != 0 || redundantYSpace != 0)
            {
                this.matrix.PostTranslate(redundantXSpace, redundantYSpace);
            }
        }

        private float GetFixDragTrans(float delta, float viewSize, float contentSize)
        {
            if (contentSize <= viewSize)
            {
                return 0;
            }

            return delta;
        }

        /// <summary>
        /// Returns the shift that brings trans into the allowed range. Example: content 2160 in
        /// view 1080 allows -1080..0, so trans -1200 returns 120; content 540 in view 1920 allows
        /// 0..1380, so smaller content may sit anywhere inside the view.
        /// </summary>
        private float GetFixTrans(float trans, float viewSize, float contentSize)
        {
            float minTrans, maxTrans;

            if (contentSize <= viewSize)
            {
                maxTrans = viewSize - contentSize;
                minTrans = 0;
            }
            else
            {
                minTrans = viewSize - contentSize;
                maxTrans = 0;
            }

            if (trans < minTrans)
            {
                return (-trans + minTrans);
            }

            if (trans > maxTrans)
            {
                return (-trans + maxTrans);
            }

            return 0;
        }

        private void Init(Context? context, IAttributeSet? attrs)
        {
            // Starts from the view's existing image matrix; ScaleType.Matrix is required for
            // ImageMatrix to take effect.
            this.matrix.Set(this.ImageMatrix);
            this.ImageMatrix = this.matrix;
            this.SetScaleType(ScaleType.Matrix);

            if (context == null || attrs == null)
            {
                return;
            }

            using var typedArray = context.Theme?.ObtainStyledAttributes(
                attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.ZoomableImageView, 0, 0);

            try
            {
                // Styled attribute indices 2, 1 and 0 set maxScale, maxZoom and minScale; a
                // missing attribute keeps the field default.
                this.maxScale = typedArray?.GetFloat(2, this.maxScale) ?? this.maxScale;
                this.maxZoom = typedArray?.GetFloat(1, this.maxZoom) ?? this.maxZoom;
                this.minScale = typedArray?.GetFloat(0, this.minScale) ?? this.minScale;
            }
            finally
            {
                // The typed array is recycled in finally, so this happens even if reading an
                // attribute throws.
                typedArray?.Recycle();
            }
        }

        private ViewPager2? GetViewPager(IViewParent? parent)
        {
            // A cached pager that is still alive is returned without walking the tree again.
            if (this.viewPagerRef != null)
            {
                if (this.viewPagerRef.TryGetTarget(out var existingPager))
                {
                    return existingPager;
                }
            }

            if (parent != null)
            {
                if (parent is ViewPager2 viewPager)
                {
                    this.viewPagerRef = new WeakReference<ViewPager2>(viewPager);
                    return viewPager;
                }

                // Recurses up the parent chain and returns null when no ancestor is a ViewPager2;
                // the weak reference lets the pager be collected without this view holding it.
                return this.GetViewPager(parent.Parent);
            }

            return null;
        }

        /// <summary>
        /// Gesture state shared by OnTouchEvent and the scale callbacks; only Dragging lets Move
        /// pan.
        /// </summary>
        private enum Mode
        {
            Idle = 0,
            Dragging = 1,
            Zooming = 2,
        }
    }
}
