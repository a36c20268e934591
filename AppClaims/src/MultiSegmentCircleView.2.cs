/*
 * Draws a square circular chart in an Android view: a filled disc, a progress ring with a thin
 * ring on each edge, and coloured arcs whose fractions of a full turn are laid end to end from a
 * start angle. Callers append segments and then set their values with SetSegmentValues. Each
 * Segment either jumps to its new value or builds an ObjectAnimator that drives its exported
 * setter, and RunAnimation joins those animators into one set that is started on the main looper.
 * A one-permit semaphore lets only one set run at a time, and it is released when the set ends or
 * is cancelled. OnSizeChanged recomputes the four rectangles that OnDraw paints into, and the
 * constructor reads ring sizes, colours, direction and start angle from styled attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.Content;
using Java.Interop;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/circularprogress/MultiSegmentCircleView")]
    public class MultiSegmentCircleView : View
    {
        private int viewHeight;
        private int viewWidth;
        private Animator animator;
        /// <summary>
        /// Only Switch2.CounterClockwise changes drawing: it makes each segment's sweep negative.
        /// </summary>
        private Switch2 sweepDirection;

        private readonly Color contentColor = Color.ParseColor("#39ffffff");
        private readonly List<Segment> segments = new List<Segment>();
        /// <summary>
        /// Holds one permit. RunAnimation takes it before building an animator set, and only
        /// OnAnimationEnd gives it back.
        /// </summary>
        private readonly SemaphoreSlim semaphor = new SemaphoreSlim(1);
        /// <summary>
        /// Start angle in degrees for the first segment. Canvas measures angles clockwise from
        /// three o'clock, so 270 begins at the top; HandleStyleable overwrites it.
        /// </summary>
        private float angleOffset = 270;
        /// <summary>
        /// Placeholders until the first size change, when UpdateBounds replaces all four
        /// rectangles.
        /// </summary>
        private RectF arcRect = new RectF();
        private RectF arcRect2 = new RectF();
        private RectF arcRect3 = new RectF();
        private RectF arcRect4 = new RectF();
        /// <summary>
        /// Widths are in pixels; HandleStyleable may overwrite these widths and colours from
        /// attributes.
        /// </summary>
        private int segmentStrokeWidth = 40;
        private Color innerRingColor = Color.ParseColor("#ffffff");
        private float innerRingWidth = 1f;
        private Color outerRingColor = Color.ParseColor("#ffffff");
        private float outerRingWidth = 1f;
        private Color progressRingColor = Color.ParseColor("#33af00");
        private int progressRingWidth = 40;

        /// <summary>
        /// Styled attributes are read before anything is drawn. The hardware layer is skipped in
        /// the layout editor, where IsInEditMode is true.
        /// </summary>
        public MultiSegmentCircleView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            viewHeight = 0;

            HandleStyleable(context.ObtainStyledAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.CircleProgressView));

            if (!IsInEditMode)
            {
                SetLayerType(LayerType.Hardware, null);
            }
        }

        /// <summary>
        /// Used when the runtime rebuilds the managed wrapper for an existing Java object; no
        /// attributes are read, so the field defaults stay.
        /// </summary>
        public MultiSegmentCircleView(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            viewHeight = 0;
        }

        /// <summary>
        /// The width of the segment strokes.
        /// </summary>
        public int SegmentStrokeWidth
        {
            get => segmentStrokeWidth;
            set => segmentStrokeWidth = value;
        }

        /// <summary>
        /// The color of the inner ring.
        /// </summary>
        public Color InnerRingColor
        {
            get => innerRingColor;
            set => innerRingColor = value;
        }

        /// <summary>
        /// The width of the inner ring.
        /// </summary>
        public float InnerRingWidth
        {
            get => innerRingWidth;
            set => innerRingWidth = value;
        }

        /// <summary>
        /// The color of the outer ring.
        /// </summary>
        public Color OuterRingColor
        {
            get => outerRingColor;
            set => outerRingColor = value;
        }

        /// <summary>
        /// The width of the outer ring.
        /// </summary>
        public float OuterRingWidth
        {
            get => outerRingWidth;
            set => outerRingWidth = value;
        }

        /// <summary>
        /// The color of the progress ring behind the segments.
        /// </summary>
        public Color ProgressRingColor
        {
            get => progressRingColor;
            set => progressRingColor = value;
        }

        /// <summary>
        /// The width of the progress ring behind the segments.
        /// </summary>
        public int ProgressRingWidth
        {
            get => progressRingWidth;
            set => progressRingWidth = value;
        }

        public Switch2 SweepDirection
        {
            get => sweepDirection;
            set => sweepDirection = value;
        }

        // The number of segments currently in the component.
        public int SegmentCount => segments.Count;

        /// <summary>
        /// Add a segment with a value of 0 and a color.
        /// </summary>
        /// <param name="color">The color of the segment.</param>
        /// <returns>The index of the segment.</returns>
        public int AddSegment(Color color) => InsertSegment(0, color);

        /// <summary>
        /// Add a segment with the specified normalized value (0 to 1) and a color-resource.
        /// </summary>
        /// <param name="value">The value of the segment.</param>
        /// <param name="colorResource">The color resource of the segment.</param>
        /// <returns>The index of the segment.</returns>
        public int AddSegmentFromResource(float value, int colorResource)
        {
            // The resource id is resolved to an ARGB int against this view's Context before the
            // segment is appended.
            var color = new Color(ContextCompat.GetColor(Context, colorResource));
            return InsertSegment(value, color);
        }

        /// <summary>
        /// Add a segment with the specified normalized value (0 to 1) and a color.
        /// </summary>
        /// <param name="value">The value of the segment.</param>
        /// <param name="color">The color of the segment.</param>
        /// <returns>The index of the segment.</returns>
        public int InsertSegment(float value, Color color)
        {
            // The limit is checked against CurrentValue, the drawn values, so during an animation
            // it sees in-between values. A total of exactly 1 is accepted: an existing 0.5 plus
            // 0.5 passes, while 0.5 plus 0.6 throws.
            if (segments.Sum(x => x.CurrentValue) + value > 1)
            {
                throw new Exception("Combined value of all segments must be < 1");
            }

            Segment segment;
            int index;

            var locker = segments;
            lock (locker)
            {
                // The segment is always appended at the end, so the returned index equals the
                // count before the call; the segment copies the current SegmentStrokeWidth.
                segment = new Segment(this, value, color);
                segments.Add(segment);
                index = segments.IndexOf(segment);
            }

            return index;
        }

        /// <summary>
        /// Update the segment value of more then one segment.
        /// </summary>
        /// <param name="values">The values for the segments in order. There must not be more values than segments.</param>
        /// <param name="animated">Determines wether to animate the change.</param>
        public void SetSegmentValues(IEnumerable<float> values, bool animated)
        {
            var locker = segments;
            lock (locker)
            {
                var index = 0;
                var total = 0f;

                // Values map to segments by position; segments beyond the last value keep their
                // values.
                foreach (var value in values)
                {
                    // When this throws, segments before the failing index have already received
                    // their new targets.
                    if (index >= segments.Count)
                    {
                        throw new IndexOutOfRangeException($"Tried updating segment at index {index}, but there are only {segments.Count} segments");
                    }

                    var segment = segments[index];
                    // Clamps so the running total never passes 1: values 0.6, 0.7, 0.2 become 0.6,
                    // 0.4 and 0.
                    var calcValue = total + value > 1 ? Math.Max(1 - total, 0) : value;
                    total += calcValue;
                    // With animated true this only prepares each segment's animator; nothing moves
                    // until RunAnimation starts them.
                    segment.AnimateTo(calcValue, animated);

                    index++;
                }
            }

            // RunAnimation may wait on the semaphore, so it runs off the calling thread; the
            // immediate path just redraws with the new CurrentValue.
            if (animated)
            {
                Task.Run(RunAnimation);
            }
            else
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Cancel the running animation and set all segments to their target values.
        /// </summary>
        public void CancelAnimations()
        {
            // If a set is running, cancelling it fires AnimationCancel, whose handler releases the
            // semaphore. AnimateTo with false then writes each target straight into CurrentValue
            // and drops the segment's animator, without invalidating the view.
            animator?.Cancel();

            foreach (var segment in segments)
            {
                segment.AnimateTo(segment.TargetValue, false);
            }
        }
        
        #region Android Methods

        /// <summary>
        /// Stops the shared set before disposing the segments whose animators it holds, then
        /// empties the list so SegmentCount becomes 0.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (animator != null)
            {
                animator.Cancel();
                animator.Dispose();
                animator = null;
            }

            foreach (var segment in segments)
            {
                segment.Dispose();
            }

            segments.Clear();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Size is stored before UpdateBounds because the rectangles are derived from these fields.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            viewWidth = w;
            viewHeight = h;

            UpdateBounds();
            Invalidate();
        }

        /// <summary>
        /// Forces a square: the smaller content side becomes the diameter and padding is added
        /// back. With a measured size of 300×200 and 10 padding per side, the content sides are 280
        /// and 180, so 200×200 is set.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var viewWidth = MeasuredWidth;
            var viewHeight = MeasuredHeight;

            var diameterH = viewWidth - PaddingLeft - PaddingRight;
            var diameterV = viewHeight - PaddingTop - PaddingBottom;

            var diameter = (diameterH <= diameterV) ? diameterH : diameterV;

            SetMeasuredDimension(diameter + PaddingLeft + PaddingRight, diameter + PaddingTop + PaddingBottom);
        }

        /// <summary>
        /// The call order sets the stacking: disc first, then the progress ring, then the two thin
        /// rings on its edges, then the segments on top.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            DrawContent(canvas);
            DrawProgressStroke(canvas);
            DrawInnerCircleStroke(canvas);
            DrawProgressStrokeOverlay(canvas);
            DrawSegments(canvas);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Centres the largest square in the view and derives every rectangle from it. Because
        /// xScaleSize / 2 and yScaleSize / 2 are integer divisions, an odd leftover drops half a
        /// pixel.
        /// </summary>
        private void UpdateBounds()
        {
            var minSize = Math.Min(viewWidth, viewHeight);
            var xScaleSize = viewWidth - minSize;
            var yScaleSize = viewHeight - minSize;
            var horizontalPadding = PaddingLeft + xScaleSize / 2;
            var verticalPadding = PaddingTop + yScaleSize / 2;
            var rightPadding = PaddingRight + xScaleSize / 2;
            var bottomPadding = PaddingBottom + yScaleSize / 2;
            var width = Width;
            var height = Height;
            // Uses the larger of half the segment stroke and half the progress ring plus the inner
            // ring width, so strokes centred on arcRect stay inside the square. At 300×200 with no
            // padding and widths 40, 40 and 1, the margin is 21 and arcRect is (71, 21, 229, 179),
            // a 158 square.
            var strokeMargin = (SegmentStrokeWidth / 2f > ProgressRingWidth / 2f + InnerRingWidth) ?
                SegmentStrokeWidth / 2f :
                ProgressRingWidth / 2f + InnerRingWidth;

            arcRect = new RectF(
                horizontalPadding + strokeMargin,
                verticalPadding + strokeMargin,
                width - rightPadding - strokeMargin,
                height - bottomPadding - strokeMargin);

            // Inset by the full segment stroke; DrawContent fills the disc inside this rectangle.
            arcRect2 = new RectF(
                horizontalPadding + SegmentStrokeWidth,
                verticalPadding + SegmentStrokeWidth,
                width - rightPadding - SegmentStrokeWidth,
                height - bottomPadding - SegmentStrokeWidth);

            // Grown by half the progress ring plus half the inner ring, so the inner ring's stroke
            // lies just outside the progress ring, touching its outer edge.
            arcRect3 = new RectF(
                arcRect.Left - ProgressRingWidth / 2f - InnerRingWidth / 2f,
                arcRect.Top - ProgressRingWidth / 2f - InnerRingWidth / 2f,
                arcRect.Right + ProgressRingWidth / 2f + InnerRingWidth / 2f,
                arcRect.Bottom + ProgressRingWidth / 2f + InnerRingWidth / 2f);

            // Shrunk by the same rule using OuterRingWidth, so that ring sits just inside the
            // progress ring's inner edge.
            arcRect4 = new RectF(
                arcRect.Left + ProgressRingWidth / 2f + OuterRingWidth / 2f,
                arcRect.Top + ProgressRingWidth / 2f + OuterRingWidth / 2f,
                arcRect.Right - ProgressRingWidth / 2f - OuterRingWidth / 2f,
                arcRect.Bottom - ProgressRingWidth / 2f - OuterRingWidth / 2f);
        }

        private void DrawContent(Canvas canvas)
        {
            // Skips drawing when the colour's ARGB value is 0.
            if (contentColor.ToArgb() == 0)
            {
                return;
            }

            using (var paint = new Paint
            {
                AntiAlias = true,
                Color = contentColor
            })
            {
                paint.SetStyle(Paint.Style.Fill);
                // A start of 360 with a sweep of 360 covers the whole oval, and Fill style fills
                // it even though useCenter is false.
                canvas.DrawArc(arcRect2, 360, 360, false, paint);
            }
        }

        private void DrawInnerCircleStroke(Canvas canvas)
        {
            // A zero or negative width hides this ring; the same rule applies to the other two
            // rings.
            if (InnerRingWidth <= 0)
            {
                return;
            }

            using (var paint = new Paint
            {
                AntiAlias = true,
                Color = InnerRingColor,
                StrokeWidth = InnerRingWidth
            })
            {
                paint.SetStyle(Paint.Style.Stroke);
                canvas.DrawArc(arcRect3, 360, 360, false, paint);
            }
        }

        private void DrawProgressStroke(Canvas canvas)
        {
            if (ProgressRingWidth <= 0)
            {
                return;
            }

            using (var paint = new Paint
            {
                AntiAlias = true,
                Color = ProgressRingColor,
                StrokeWidth = ProgressRingWidth
            })
            {
                paint.SetStyle(Paint.Style.Stroke);
                canvas.DrawArc(arcRect, 360, 360, false, paint);
            }
        }

        private void DrawProgressStrokeOverlay(Canvas canvas)
        {
            if (OuterRingWidth <= 0)
            {
                return;
            }

            using (var paint = new Paint
            {
                AntiAlias = true,
                Color = OuterRingColor,
                StrokeWidth = OuterRingWidth
            })
            {
                paint.SetStyle(Paint.Style.Stroke);
                canvas.DrawArc(arcRect4, 360, 360, false, paint);
            }
        }

        /// <summary>
        /// Segments are laid end to end, so each drawn sweep moves the start of the next. Zero or
        /// negative values are skipped and take no angle.
        /// </summary>
        private void DrawSegments(Canvas canvas)
        {
            var start = angleOffset;

            foreach (var segment in segments)
            {
                if (segment.CurrentValue <= 0)
                {
                    continue;
                }

                var degree = DrawSegment(canvas, segment, start);
                start += degree;
            }
        }

        private float DrawSegment(Canvas canvas, Segment segment, float start)
        {
            // The sweep is the value times 360 degrees, negated for CounterClockwise: 0.25 gives
            // 90 or -90.
            var sweep = SweepDirection == Switch2.CounterClockwise ?
                -360 * segment.CurrentValue :
                360 * segment.CurrentValue;

            // A segment that would end more than one full turn past angleOffset is not drawn and
            // returns 0, so the next segment starts at the same angle. With offset 270, start 540
            // and sweep 100, the end is 640 > 630, so it is skipped.
            if (start + sweep > angleOffset + 360)
            {
                return 0;
            }

            canvas.DrawArc(arcRect, start, sweep, false, segment.SegmentPaint);
            return sweep;
        }

        /// <summary>
        /// Attributes are read by position in the styleable array. The defaults passed in are the
        /// current field values, so absent attributes leave them unchanged. GetDimension returns
        /// pixels as a float, truncated for the two int widths.
        /// </summary>
        private void HandleStyleable(TypedArray style)
        {
            try
            {
                SegmentStrokeWidth = (int)style.GetDimension(11, SegmentStrokeWidth);
                ProgressRingWidth = (int)style.GetDimension(25, ProgressRingWidth);
                var direction = style.GetInt(15, 0);
                // The int picks an enum member by its position in the array Enum.GetValues
                // returns, not by its numeric value; a position outside that array throws.
                SweepDirection = (Switch2)Enum.GetValues(typeof(Switch2)).GetValue(direction);
                ProgressRingColor = style.GetColor(24, ProgressRingColor);
                InnerRingColor = style.GetColor(22, InnerRingColor);
                InnerRingWidth = style.GetDimension(23, InnerRingWidth);
                OuterRingColor = style.GetColor(17, OuterRingColor);
                OuterRingWidth = style.GetDimension(18, OuterRingWidth);
                angleOffset = style.GetFloat(35, 270);
            }
            finally
            {
                // Runs even when a read throws, returning the TypedArray to the framework.
                style.Recycle();
            }
        }

        /// <summary>
        /// Runs on a pool thread. It waits for the previous set to end or be cancelled, disposes
        /// it, then groups every prepared segment animator into one 1.5 second set with ease-in-out
        /// timing.
        /// </summary>
        private async Task RunAnimation()
        {
            // We can only run one animation at a time.
            // If we are not waiting with the animation the animating segments might jump around.
            await semaphor.WaitAsync();

            animator?.Dispose();

            // Segments without an animator, such as those set through non-animated AnimateTo, are
            // left out; if none have one, the set is empty.
            var animators = segments.Where(x => x.SegmentAnimator != null).Select(x => x.SegmentAnimator).ToArray();

            AnimatorSet animatorSet = new AnimatorSet();

            animatorSet.PlayTogether(animators);
            animatorSet.SetDuration(1500);
            animatorSet.SetInterpolator(new AccelerateDecelerateInterpolator());

            // Both end and cancel route to OnAnimationEnd, where the permit taken above is given
            // back; until then later calls keep waiting.
            animatorSet.AnimationEnd += OnAnimationEnd;
            animatorSet.AnimationCancel += OnAnimationEnd;

            animator = animatorSet;

            // Android animators must be started on a Looper thread, so the start is posted to the
            // main looper ahead of pending messages. The lambda reads the animator field when it
            // runs.
            new Handler(Context.MainLooper).PostAtFrontOfQueue(() => animator.Start());
        }

        /// <summary>
        /// Detaches itself from the current set's events before releasing the permit, which lets
        /// the next waiting RunAnimation proceed.
        /// </summary>
        private void OnAnimationEnd(object sender, EventArgs e)
        {
            if (animator != null)
            {
                animator.AnimationEnd -= OnAnimationEnd;
                animator.AnimationCancel -= OnAnimationEnd;
            }

            semaphor.Release();
        }
        #endregion

        /// <summary>
        /// Derives from Java.Lang.Object so ObjectAnimator can reach the exported setCurrent setter
        /// by name. The parent is held only weakly, so a segment alone does not keep the view
        /// alive.
        /// </summary>
        private class Segment : Java.Lang.Object
        {
            private readonly WeakReference<MultiSegmentCircleView> weakParent;
            private readonly float initialStroke;
            private Paint paint;
            private Color color;
            private float targetValue;
            private float currentValue;
            private Animator animator;

            public Segment(MultiSegmentCircleView parent, float value, Color color)
            {
                weakParent = new WeakReference<MultiSegmentCircleView>(parent);
                // Stroke width is copied once here; later changes to SegmentStrokeWidth do not
                // reach existing segments.
                initialStroke = parent.SegmentStrokeWidth;
                TargetValue = value;
                CurrentValue = value;
                SegmentColor = color;
            }

            public Segment(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            /// <summary>
            /// The current color of the segment.
            /// </summary>
            public Color SegmentColor
            {
                get => color;
                set => color = value;
            }

            /// <summary>
            /// The actual value of the segment. This might not be the same as the current value while the animation is running.
            /// </summary>
            public float TargetValue
            {
                get => targetValue;
                private set => targetValue = value;
            }

            /// <summary>
            /// The current visuale value of the segment. This might not be the same as the target values while the animation is running.
            /// </summary>
            public float CurrentValue
            {
                get => currentValue;
                private set => currentValue = value;
            }

            /// <summary>
            /// The animator used to animate the change of value. Might be null if no animation is set up.
            /// </summary>
            public Animator SegmentAnimator
            {
                get => animator;
                private set => animator = value;
            }

            /// <summary>
            /// The Paint object used to draw the segment with.
            /// </summary>
            public Paint SegmentPaint
            {
                get
                {
                    // Built lazily on first draw, taking colour and width at that moment, so
                    // changing SegmentColor afterwards leaves the paint unchanged.
                    if (paint == null)
                    {
                        paint = new Paint
                        {
                            Color = SegmentColor,
                            AntiAlias = true,
                            StrokeCap = Paint.Cap.Round,
                            StrokeWidth = initialStroke
                        };

                        paint.SetShader(null);
                        paint.SetStyle(Paint.Style.Stroke);
                    }

                    return paint;
                }
            }

            /// <summary>
            /// Sets the value for the segment. This method is also called by an ObjectAnimator.
            /// </summary>
            /// <param name="value">The value to set to.</param>
            [Export("setCurrent")]
            public void SetCurrentValue(float value)
            {
                // Called by the animator on each frame with the interpolated value; invalidating
                // the parent redraws all segments. If the view has been collected, only the value
                // changes.
                CurrentValue = value;

                if (weakParent.TryGetTarget(out var parent))
                {
                    parent.Invalidate();
                }
            }

            public void AnimateTo(float value, bool animated)
            {
                TargetValue = value;

                // Any earlier animator is stopped and disposed before a new one replaces it.
                SegmentAnimator?.Cancel();
                SegmentAnimator?.Dispose();

                if (animated)
                {
                    // The property name "current" maps to the exported setCurrent. The animation
                    // starts from the value currently drawn, so a change made mid-animation
                    // continues from where the arc is; it is not started here.
                    SegmentAnimator = ObjectAnimator.OfFloat(this, "current", CurrentValue, TargetValue);
                }
                else
                {
                    SegmentAnimator = null;
                    // The value jumps at once, and this path does not invalidate the view itself.
                    CurrentValue = TargetValue;
                }
            }

            /// <summary>
            /// Releases the animator and paint this segment owns before the base call disposes the
            /// Java peer.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (animator != null)
                {
                    animator.Cancel();
                    animator.Dispose();
                    animator = null;
                }

                if (paint != null)
                {
                    paint.Dispose();
                    paint = null;
                }

                base.Dispose(disposing);
            }
        }
    }
}
