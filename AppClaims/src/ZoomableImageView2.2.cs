/*
 * An ImageView that zooms with a pinch and pans with a drag, and keeps the image inside the view.
 * OnMeasure fits the drawable, centred, into the view and records its fitted size in originalWidth
 * and originalHeight. The scale callbacks and the touch handler then change the shared matrix and
 * the cumulative scaleFactor, and FixTrans pulls the translation back within bounds after each
 * change. While a gesture is running, an enclosing ViewPager2 is stopped from intercepting touches
 * or paging, so pans and pinches stay with the image.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    /// <summary>
    /// An image view that can be zoomed with a pinch gesture and moved by dragging.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/ZoomableImageView")]
    public class ZoomableImageView2 : ImageView, ScaleGestureDetector.IOnScaleGestureListener
    {
        /// <summary>
        /// Every touch event goes to this detector first, and it calls back into OnScaleBegin,
        /// OnScale and OnScaleEnd.
        /// </summary>
        private readonly ScaleGestureDetector scaleDetector;
        /// <summary>
        /// The single transform that zoom and pan build on step by step; it is pushed to
        /// ImageMatrix after each change.
        /// </summary>
        private readonly Matrix matrix = new();
        /// <summary>
        /// After each drag move this holds the previous touch point, not the first one, so drag
        /// deltas are measured per event.
        /// </summary>
        private readonly PointF initialTouch = new();
        private readonly PointF last = new();
        /// <summary>
        /// Bounds on the cumulative scaleFactor; Initialize can replace them from layout
        /// attributes.
        /// </summary>
        private float minScaleFactor = 0.8f;
        private float maxScaleFactor = 10f;

        private int viewWidth;
        private int viewHeight;
        /// <summary>
        /// The on-screen image size at scaleFactor 1 after fitting; multiplied by scaleFactor it
        /// gives the current content size.
        /// </summary>
        private float originalWidth;
        private float originalHeight;
        /// <summary>
        /// The last view size that was fitted, so repeated layout passes with the same size leave
        /// the matrix alone.
        /// </summary>
        private int oldMeasuredWidth;
        private int oldMeasuredHeight;
        /// <summary>
        /// A weak cache of the ViewPager2 that was found, so this view does not keep the pager
        /// alive.
        /// </summary>
        private WeakReference<ViewPager2> parentViewPager2;

        /// <summary>
        /// Cumulative zoom relative to the fitted size; 1 means not zoomed.
        /// </summary>
        private float scaleFactor = 1f;
        /// <summary>
        /// A multiplier on the fit scale, read from attribute index 0.
        /// </summary>
        private float originalScale = 1f;

        private enum TouchState { Idle, Dragging, Scaling }
        private TouchState state = TouchState.Idle;

        public ZoomableImageView2(Context context)
            : base(context)
        {
            // The detector field is readonly, so each constructor creates it itself.
            scaleDetector = new ScaleGestureDetector(Context, this);
            Initialize(context);
        }

        public ZoomableImageView2(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            scaleDetector = new ScaleGestureDetector(Context, this);
            Initialize(context, attrs);
        }

        public ZoomableImageView2(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            scaleDetector = new ScaleGestureDetector(Context, this);
            Initialize(context, attrs);
        }

        public ZoomableImageView2(Context context, IAttributeSet attrs, int defStyle, int defStyleRes)
            : base(context, attrs, defStyle, defStyleRes)
        {
            scaleDetector = new ScaleGestureDetector(Context, this);
            Initialize(context, attrs);
        }

        /// <summary>
        /// This is used when the runtime wraps an existing Java object. The detector is created
        /// here too, so touch handling works for the wrapped view.
        /// </summary>
        public ZoomableImageView2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            scaleDetector = new ScaleGestureDetector(Context, this);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Uses the sizes from the measure specs, not the measured dimensions.
            viewWidth = MeasureSpec.GetSize(widthMeasureSpec);
            viewHeight = MeasureSpec.GetSize(heightMeasureSpec);

            // Skips refitting when the size is unchanged or either side is zero.
            if ((oldMeasuredWidth == viewWidth && oldMeasuredHeight == viewHeight)
                || viewWidth == 0
                || viewHeight == 0)
            {
                return;
            }

            oldMeasuredHeight = viewHeight;
            oldMeasuredWidth = viewWidth;

            // Refits only when not zoomed; a zoomed image is just clamped again below.
            if (Math.Abs(scaleFactor - 1f) < float.Epsilon)
            {
                if (Drawable is not { } drawable || drawable.IntrinsicWidth == 0 || drawable.IntrinsicHeight == 0)
                {
                    // Clearing the remembered width makes the next measure retry even if the size
                    // is the same, for example once a drawable is set.
                    oldMeasuredWidth = 0;
                    return;
                }

                var tempImageWidth = drawable.IntrinsicWidth;
                var tempImageHeight = drawable.IntrinsicHeight;

                var scaleX = (float)viewWidth / (float)tempImageWidth;
                var scaleY = (float)viewHeight / (float)tempImageHeight;

                // Example: a 1000x800 view and a 500x500 image give scaleX 2 and scaleY 1.6, so
                // scale is 1.6 (with originalScale 1), which fits the tighter axis.
                var scale = Math.Min(scaleX, scaleY) * originalScale;

                matrix.SetScale(scale, scale);

                var redundantXSpace = viewWidth - scale * tempImageWidth;
                var redundantYSpace = viewHeight - scale * tempImageHeight;

                // Half the leftover space on each side centres the image: X is (1000 - 800) / 2 =
                // 100, and Y is 0.
                redundantXSpace /= 2;
                redundantYSpace /= 2;

                matrix.PostTranslate(redundantXSpace, redundantYSpace);

                // These equal the scaled image size, 800x800 in the example.
                originalWidth = viewWidth - 2 * redundantXSpace;
                originalHeight = viewHeight - 2 * redundantYSpace;

                ImageMatrix = matrix;
            }

            FixTrans();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // The detector runs before the switch so that OnScaleBegin can set Scaling first; a
            // Move while Scaling then does no dragging.
            scaleDetector.OnTouchEvent(e);

            var isScaling = false;
            var curr = new PointF(e.GetX(), e.GetY());
            var parentViewPager = FindParentViewPager2(Parent);

            // The action value is compared with its pointer-index bits included, so Pointer2Down
            // and Pointer2Up match the second finger specifically.
            switch (e.Action)
            {
                case MotionEventActions.Pointer2Down:
                    if (parentViewPager is not null)
                    {
                        parentViewPager.RequestDisallowInterceptTouchEvent(true);
                        // A second finger means a pinch is starting, so the pager stops paging.
                        parentViewPager.UserInputEnabled = false;
                    }
                    break;
                case MotionEventActions.Pointer2Up:
                    if (parentViewPager is not null)
                    {
                        parentViewPager.RequestDisallowInterceptTouchEvent(false);
                        parentViewPager.UserInputEnabled = true;
                    }
                    break;
                case MotionEventActions.Down:
                    initialTouch.Set(curr);
                    last.Set(curr);
                    state = TouchState.Dragging;

                    if (parentViewPager is not null)
                        parentViewPager.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Move when state == TouchState.Dragging:
                {
                    // The movement since the previous event, because initialTouch is updated after
                    // each move.
                    var deltaX = curr.X - initialTouch.X;
                    var deltaY = curr.Y - initialTouch.Y;

                    // Gives zero on an axis where the content fits, so the image cannot be dragged
                    // along that axis.
                    var fixTransX = GetFixDragTrans(deltaX, viewWidth, originalWidth * scaleFactor);
                    var fixTransY = GetFixDragTrans(deltaY, viewHeight, originalHeight * scaleFactor);

                    // When the drag actually moves the image, pager input is turned off so the
                    // drag pans the image. When nothing moved, for example at zoom 1, the pager
                    // stays enabled and a swipe still pages.
                    isScaling = Math.Abs(fixTransX) > 0f || Math.Abs(fixTransY) > 0f;

                    matrix.PostTranslate(fixTransX, fixTransY);
                    // The raw delta may push the image past its edge, so the translation is
                    // clamped right away.
                    FixTrans();

                    initialTouch.Set(curr.X, curr.Y);

                    if (parentViewPager is not null)
                    {
                        parentViewPager.RequestDisallowInterceptTouchEvent(true);
                        parentViewPager.UserInputEnabled = !isScaling;
                    }
                    break;
                }
                // All release and cancel cases put the state back to Idle and hand touches back to
                // the pager.
                case MotionEventActions.Up:
                    state = TouchState.Idle;

                    if (parentViewPager is not null)
                    {
                        parentViewPager.RequestDisallowInterceptTouchEvent(false);
                        parentViewPager.UserInputEnabled = true;
                    }
                    break;
                case MotionEventActions.PointerUp:
                    state = TouchState.Idle;

                    if (parentViewPager is not null)
                    {
                        parentViewPager.RequestDisallowInterceptTouchEvent(false);
                        parentViewPager.UserInputEnabled = true;
                    }
                    break;
                case MotionEventActions.Cancel:
                    state = TouchState.Idle;

                    if (parentViewPager is not null)
                    {
                        parentViewPager.RequestDisallowInterceptTouchEvent(false);
                        parentViewPager.UserInputEnabled = true;
                    }
                    break;
            }

            // Applied after every event; returning true keeps the rest of the gesture coming to
            // this view.
            ImageMatrix = matrix;
            Invalidate();

            return true;
        }

        public bool OnScale(ScaleGestureDetector scaleSize)
        {
            // A local copy of the per-event factor; it shadows the cumulative field, which is
            // reached through this.
            var scaleFactor = scaleSize.ScaleFactor;
            var previousScale = this.scaleFactor;
            var doDrag = false;

            this.scaleFactor *= scaleFactor;

            // When clamping, the applied factor is recomputed so the matrix matches the clamped
            // total. Example: previous 9, event 1.5 gives 13.5; this is clamped to 10 and the
            // applied factor becomes 10/9.
            if (this.scaleFactor < minScaleFactor)
            {
                this.scaleFactor = minScaleFactor;
                scaleFactor = minScaleFactor / previousScale;
            }
            else if (this.scaleFactor > maxScaleFactor)
            {
                this.scaleFactor = maxScaleFactor;
                scaleFactor = maxScaleFactor / previousScale;
            }
            else
            {
                // Returns true only when the factor was not clamped; otherwise the detector treats
                // the event as not handled and keeps adding up movement.
                doDrag = true;
            }

            // While either side still fits in the view, zoom around the view centre. Once the
            // content overflows both sides, zoom around the pinch focus.
            if (originalWidth * this.scaleFactor <= viewWidth || originalHeight * this.scaleFactor <= viewHeight)
            {
                matrix.PostScale(
                    scaleFactor,
                    scaleFactor,
                    viewWidth / 2,
                    viewHeight / 2);
            }
            else
            {
                matrix.PostScale(
                    scaleFactor,
                    scaleFactor,
                    scaleSize.FocusX,
                    scaleSize.FocusY);
            }

            FixTrans();

            return doDrag;
        }

        public bool OnScaleBegin(ScaleGestureDetector scaleSize)
        {
            // The Scaling state stops Move events from dragging during the pinch.
            state = TouchState.Scaling;

            if (FindParentViewPager2(Parent) is { } parentViewGroup)
                parentViewGroup.RequestDisallowInterceptTouchEvent(true);

            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector scaleSize)
        {
            // Drag does not resume until a new Down sets Dragging.
            state = TouchState.Idle;

            if (FindParentViewPager2(Parent) is { } parentViewGroup)
                parentViewGroup.RequestDisallowInterceptTouchEvent(false);
        }

        private void FixTrans()
        {
            var data = new float[9];
            matrix.GetValues(data);

            // Indices 2 and 5 of the Android 3x3 matrix hold the X and Y translation.
            var startX = data[2];
            var startY = data[5];

            // Content size comes from originalWidth times scaleFactor, not from the matrix scale.
            var fixTransX = GetFixTrans(startX, viewWidth, originalWidth * scaleFactor);
            var fixTransY = GetFixTrans(startY, viewHeight, originalHeight * scaleFactor);

            if (fixTransX != 0f
                || fixTransY != 0f)
            {
                matrix.PostTranslate(fixTransX, fixTransY);
            }
        }

        /// <summary>
        /// Passes the delta through only when the content is larger than the view on that axis.
        /// </summary>
        private float GetFixDragTrans(float start, float viewSize, float contentSize)
        {
            if (contentSize <= viewSize)
            {
                return 0f;
            }
            
            return start;
        }

        /// <summary>
        /// Returns the shift that brings start back into the allowed range. Content that fits must
        /// stay inside the view; content that overflows must cover it. Example with a 1000 view and
        /// 1600 content: the range is -600..0, so start 50 returns -50 and start -700 returns 100.
        /// With 800 content the range is 0..200, so start 250 returns -50.
        /// </summary>
        private float GetFixTrans(float start, float viewSize, float contentSize)
        {
            float minTrans;
            float maxTrans;

            if (contentSize <= viewSize)
            {
                minTrans = 0f;
                maxTrans = viewSize - contentSize;
            }
            else
            {
                minTrans = viewSize - contentSize;
                maxTrans = 0f;
            }

            if (start < minTrans)
            {
                return -start + minTrans;
            }

            if (start > maxTrans)
            {
                return -start + maxTrans;
            }

            return 0f;
        }

        private void Initialize(Context context, IAttributeSet attrs = null)
        {
            // Begins from the view's current image matrix.
            matrix.Set(ImageMatrix);

            if (context is not null)
            {
                // The Matrix scale type makes the view draw with ImageMatrix.
                SetScaleType(ScaleType.Matrix);
            }

            if (attrs is null
                || context?.Theme?.ObtainStyledAttributes(attrs, Resource.Styleable.ZoomableImageView, 0, 0) is not { } attributes)
            {
                return;
            }

            try
            {
                // Attribute index 2 is the maximum, 1 the minimum and 0 originalScale; the current
                // values act as defaults, and the finally block recycles the array.
                maxScaleFactor = attributes?.GetFloat(2, maxScaleFactor) ?? maxScaleFactor;
                minScaleFactor = attributes?.GetFloat(1, minScaleFactor) ?? minScaleFactor;
                originalScale = attributes?.GetFloat(0, originalScale) ?? originalScale;
            }
            finally
            {
                attributes?.Recycle();
            }
        }

        private ViewPager2 FindParentViewPager2(IViewParent parent)
        {
            // A cached pager that is still alive is returned whatever parent is passed in.
            if (parentViewPager2 is not null && parentViewPager2.TryGetTarget(out var targetViewPager2))
            {
                return targetViewPager2;
            }

            if (parent is null)
            {
                return null;
            }
            else if (parent is ViewPager2 parentViewPager2)
            {
                this.parentViewPager2 = new WeakReference<ViewPager2>(parentViewPager2);

                return parentViewPager2;
            }
            else
            {
                // Walks up the parent chain recursively and returns null at the top if no
                // ViewPager2 is found.
                return FindParentViewPager2(parent.Parent);
            }
        }
    }
}
