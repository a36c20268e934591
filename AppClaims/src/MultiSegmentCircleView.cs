/*
 * Draws a square, padded circular gauge on an Android view: a filled disk, a coloured ring with an
 * outer and an inner edge line, and coloured arcs laid end to end around the ring, one for each
 * segment's share of a full turn. Callers add segments and then push new fractions through
 * SetProgresses. Each segment either jumps to its new value or gets its own ObjectAnimator.
 * UpdateAnimations runs the pending animators together as one set. A one-slot semaphore keeps a
 * new set from being built until the previous set has ended or been cancelled. OnSizeChanged
 * rebuilds the rectangles that OnDraw paints into.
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
using Resource = Bravavel.Mobile.MyBravavel.Droid.Resource;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/circularprogress/MultiSegmentCircleView")]
    public class MultiSegmentCircleView : global::Android.Views.View
    {
        /// <summary>
        /// Both sizes are set only in OnSizeChanged and feed UpdateRect; they stay zero until the
        /// first layout.
        /// </summary>
        private int currentHeight = 0;
        private int currentWidth;
        private Animator fullCircleAnimator;
        private readonly Color fullCircleColor = Color.ParseColor("#b4b5b7");
        private readonly List<Segment> segments = new();
        private readonly SemaphoreSlim semaphore = new(1);
        /// <summary>
        /// Angle in degrees where the first arc begins; with Android's clockwise angles from three
        /// o'clock, 270 is twelve o'clock.
        /// </summary>
        private float segmentStartPosition = 270F;
        private RectF segmentsRect = new();
        private RectF segmentStrokeRect = new();
        private RectF strokeRect = new();
        private RectF trackToStrokeRect = new();
        private int trackThickness = 40;
        private Color trackBackgroundColor = Color.ParseColor("#004f69");
        private float trackStrokeThickness = 1;
        private Color circleStrokeColor = Color.ParseColor("#004f69");
        private float circleStrokeThickness = 1;
        private Color trackColor = Color.ParseColor("#D8EDF1");
        private int trackWidthSpace = 40;
        
        public MultiSegmentCircleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            currentHeight = 0;

            // The styled attributes are read by numeric index in Initialise, which also recycles
            // the array.
            var typedArray = context.ObtainStyledAttributes(
                attrs,
                Resource.Styleable.CircleProgressView);
            Initialise(typedArray);

            // The hardware layer is skipped while a layout editor renders the view.
            if (!IsInEditMode)
            {
                SetLayerType(LayerType.Hardware, null);
            }
        }

        /// <summary>
        /// This constructor reads no attributes, so every field keeps its initialiser value.
        /// </summary>
        public MultiSegmentCircleView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            currentHeight = 0;
        }

        /// <summary>
        /// InsetPadding is the stroke width each segment takes when it is created. It also sets the
        /// inset of the filled disk and competes in UpdateRect for how far the ring sits from the
        /// edge.
        /// </summary>
        public int InsetPadding { get => trackThickness; set => trackThickness = value; }

        public Color OuterRingColor { get => trackBackgroundColor; set => trackBackgroundColor = value; }

        public float OuterRingWidth { get => trackStrokeThickness; set => trackStrokeThickness = value; }

        public Color InnerRingColor { get => circleStrokeColor; set => circleStrokeColor = value; }

        public float InnerRingWidth { get => circleStrokeThickness; set => circleStrokeThickness = value; }

        public Color RingColor { get => trackColor; set => trackColor = value; }

        public int RingWidth { get => trackWidthSpace; set => trackWidthSpace = value; }

        /// <summary>
        /// The default enum value draws segments counterclockwise; any other value draws them
        /// clockwise.
        /// </summary>
        public TextAlignment Direction { get; set; }

        public int SegmentCount => this.segments.Count;

        /// <summary>
        /// Adds a segment at zero, which passes the total check unless the existing segments
        /// already exceed one.
        /// </summary>
        public int AddSegment(Color color) => AddSegment(0, color);

        public int AddSegmentFromResource(float value, int colorResource)
        {
            // Resolves the colour resource against the view's context before delegating.
            Color valueColor = new Color(ContextCompat.GetColor(this.Context, colorResource));

            return this.AddSegment(value, valueColor);
        }

        public int AddSegment(float value, Color color)
        {
            Segment newSegment;
            int position;

            // Values are fractions of a full turn and the sum of current progress must stay at or
            // below 1. For example, with segments at 0.6 and 0.3, adding 0.2 gives 1.1 and throws.
            if (this.segments.Select(segment => segment.CurrentProgress).Sum() + value > 1)
            {
                throw new Exception("Segments values add up to more than 100%");
            }
            // The returned index is the segment's position for later SetProgresses calls.
            lock (this.segments)
            {
                newSegment = new Segment(this, value, color);
                this.segments.Add(newSegment);
                position = this.segments.IndexOf(newSegment);
            }
            return position;
        }

        /// <summary>
        /// Values map to segments in insertion order. Fewer values leave the remaining segments
        /// unchanged. Extra values throw after the earlier segments have already been retargeted.
        /// </summary>
        public void SetProgresses(IEnumerable<float> values, bool animate)
        {
            lock (this.segments)
            {
                float total = 0;
                int index = 0;
                foreach (var seg in values)
                {
                    if (index >= this.segments.Count)
                    {
                        throw new IndexOutOfRangeException($"You are trying to update {index} but there are not that many segments");
                    }
                    var segment = this.segments[index];
                    // Clamps so the running total never passes 1. For example, 0.5, 0.7 and 0.2
                    // become 0.5, then 0.5 (1 − 0.5), then 0, because 1 − 1.0 leaves nothing.
                    var clampedValue = total + seg > 1 ? Math.Max(1 - total, 0) : seg;
                    total += clampedValue;
                    segment.AnimateTo(clampedValue, animate);
                    index++;
                }
            }
            // Non-animated segments already hold their final value, so a redraw is enough.
            if (!animate)
            {
                this.Invalidate();
                return;
            }
            // Building the set runs on a pool thread because it may block on the semaphore until a
            // running set finishes.
            Task.Run(this.UpdateAnimations);
        }

        /// <summary>
        /// Cancelling the running set fires its cancel handler and frees the semaphore. Each
        /// segment then jumps straight to its stored target with no animator.
        /// </summary>
        public void ResetSegments()
        {
            this.fullCircleAnimator?.Cancel();
            foreach (Segment segment in this.segments)
            {
                segment.AnimateTo(segment.PercentageFill, false);
            }
        }

        /// <summary>
        /// The animator set is cancelled before the segments are disposed, since it holds their
        /// animators.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.fullCircleAnimator != null)
            {
                this.fullCircleAnimator.Cancel();
                this.fullCircleAnimator.Dispose();
                this.fullCircleAnimator = null;
            }

            foreach (Segment segment in this.segments)
            {
                segment.Dispose();
            }

            this.segments.Clear();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Caches the new size and rebuilds every drawing rectangle before the next draw uses them.
        /// </summary>
        protected override void OnSizeChanged(int width, int height, int oldWidth, int oldHeight)
        {
            base.OnSizeChanged(width, height, oldWidth, oldHeight);
            this.currentWidth = width;
            this.currentHeight = height;
            this.UpdateRect();
            this.Invalidate();
        }

        /// <summary>
        /// Forces a square content area by shrinking the larger side. For example, a 300×200
        /// measure with 10 padding on each side gives 280×180 of content, so min is 180 and the
        /// result is 200×200.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var measuredWidth = this.MeasuredWidth;
            var measuredHeight = this.MeasuredHeight;
            var width = measuredWidth - this.PaddingLeft - this.PaddingRight;
            var height = measuredHeight - this.PaddingTop - this.PaddingBottom;
            var min = width <= height ? width : height;

            SetMeasuredDimension(min + this.PaddingLeft + this.PaddingRight, min + this.PaddingTop + this.PaddingBottom);
        }

        /// <summary>
        /// Paint order sets layering: the disk sits under the ring, the edge lines go over the
        /// ring, and the segments are drawn last on top.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            this.DrawStroke(canvas);
            this.DrawTrack(canvas);
            this.DrawTrackStrokes(canvas);
            this.DrawStrokeCircle(canvas);

            this.DrawSegments(canvas);
        }

        /// <summary>
        /// Centres a square of the smaller side inside the view, then derives four concentric
        /// rectangles from it.
        /// </summary>
        private void UpdateRect()
        {
            var size = Math.Min(this.currentWidth, this.currentHeight);

            var widthDisplace = this.currentWidth - size;
            var heightDisplace = this.currentHeight - size;

            var topPadding = this.PaddingTop + heightDisplace / 2;
            var bottomPadding = this.PaddingBottom + heightDisplace / 2;
            var rightPadding = this.PaddingRight + widthDisplace / 2;
            var leftPadding = this.PaddingLeft + widthDisplace / 2;
            var height = this.Height;
            var width = this.Width;

            var halfInset = this.InsetPadding / 2f;
            var stroke = this.InsetPadding / 2f > (this.RingWidth / 2f) + this.OuterRingWidth ? halfInset : (this.RingWidth / 2f) + this.OuterRingWidth;

            this.segmentsRect = new RectF(leftPadding + stroke, topPadding + stroke, width - rightPadding - stroke, height - bottomPadding - stroke);
            // Pushed outward by half the ring plus half the outer line, so that line sits just
            // outside the ring. With the example above this gives (50.5, 0.5, 349.5, 299.5).
            this.strokeRect = new RectF(this.segmentsRect.Left - (this.RingWidth / 2f) - (this.OuterRingWidth / 2f), this.segmentsRect.Top - (this.RingWidth / 2f) - (this.OuterRingWidth / 2f), this.segmentsRect.Right + (this.RingWidth / 2f) + (this.OuterRingWidth / 2f), this.segmentsRect.Bottom + (this.RingWidth / 2f) + (this.OuterRingWidth / 2f));
            // Pulled inward by the same sums using the inner line width, so that line hugs the
            // ring's inside edge.
            this.segmentStrokeRect = new RectF(this.segmentsRect.Left + (this.RingWidth / 2f) + (this.InnerRingWidth / 2f), this.segmentsRect.Top + (this.RingWidth / 2f) + (this.InnerRingWidth / 2f), this.segmentsRect.Right - (this.RingWidth / 2f) - (this.InnerRingWidth / 2f), this.segmentsRect.Bottom - (this.RingWidth / 2f) - (this.InnerRingWidth / 2f));
            // The filled disk is inset by the full InsetPadding from the padded square.
            this.trackToStrokeRect = new RectF(leftPadding + this.InsetPadding, topPadding + this.InsetPadding, width - rightPadding - this.InsetPadding, height - bottomPadding - this.InsetPadding);
        }

        private void DrawStroke(Canvas canvas)
        {
            if (this.fullCircleColor == Color.Transparent)
            {
                return;
            }

            using var paint = new Paint { AntiAlias = true, Color = this.fullCircleColor };
            paint.SetStyle(Paint.Style.Fill);
            // A 360° sweep draws the whole oval; with a Fill style the result is a solid disk.
            canvas.DrawArc(this.trackToStrokeRect, 360, 360, false, paint);
        }

        private void DrawTrack(Canvas canvas)
        {
            if (this.RingWidth <= 0)
            {
                return;
            }

            using var paint = new Paint { AntiAlias = true, Color = this.RingColor, StrokeWidth = this.RingWidth };
            paint.SetStyle(Paint.Style.Stroke);

            // The ring is a stroke centred on segmentsRect, so it extends RingWidth/2 either side
            // of it.
            canvas.DrawArc(this.segmentsRect, 360, 360, false, paint);
        }

        private void DrawTrackStrokes(Canvas canvas)
        {
            if (this.OuterRingWidth <= 0)
            {
                return;
            }

            using var paint = new Paint { AntiAlias = true, Color = this.OuterRingColor, StrokeWidth = this.OuterRingWidth };
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(this.strokeRect, 360, 360, false, paint);
        }

        private void DrawStrokeCircle(Canvas canvas)
        {
            if (this.InnerRingWidth <= 0)
            {
                return;
            }

            using var paint = new Paint { AntiAlias = true, Color = this.InnerRingColor, StrokeWidth = this.InnerRingWidth };
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(this.segmentStrokeRect, 360, 360, false, paint);
        }

        /// <summary>
        /// Each drawn arc starts where the previous one ended; zero segments are skipped and do not
        /// move the position.
        /// </summary>
        private void DrawSegments(Canvas canvas)
        {
            var position = this.segmentStartPosition;

            foreach (Segment segment in this.segments)
            {
                if (segment.CurrentProgress <= 0)
                {
                    continue;
                }

                // With default Direction, a segment at 0.25 sweeps −90°, drawing from 270° back to
                // 180°.
                var animationSweep = this.Direction == default(TextAlignment)
                    ? -360 * segment.CurrentProgress
                    : 360 * segment.CurrentProgress;

                position += this.DrawSegmentArc(canvas, segment, position, animationSweep);
            }
        }

        /// <summary>
        /// An arc whose end would pass one full turn beyond the start angle is not drawn and
        /// returns 0, so the next segment starts from the same place. For example, with a clockwise
        /// start of 270, a 0.6 segment (216°) is drawn, ending at 486; a following 0.5 segment
        /// would reach 666, which is past 630, so it is skipped.
        /// </summary>
        private float DrawSegmentArc(Canvas canvas, Segment segment, float startPosition, float sweep)
        {
            if (startPosition + sweep > this.segmentStartPosition + 360)
            {
                return 0;
            }

            canvas.DrawArc(this.segmentsRect, startPosition, sweep, false, segment.SegmentPaint);

            return sweep;
        }

        /// <summary>
        /// Each fallback is the current field value, so attributes missing from XML leave the
        /// initialisers in effect.
        /// </summary>
        private void Initialise(TypedArray typedArray)
        {
            try
            {
                this.InsetPadding = (int)typedArray.GetDimension(11, this.InsetPadding);

                this.segmentStartPosition = typedArray.GetFloat(35, 270);

                // The attribute integer is an index into the enum's value array, not a cast of the
                // enum value itself.
                this.Direction = (TextAlignment)Enum.GetValues(typeof(TextAlignment)).GetValue(typedArray.GetInt(15, 0));

                this.InnerRingWidth = typedArray.GetDimension(18, this.InnerRingWidth);

                this.RingColor = typedArray.GetColor(24, (int)this.RingColor);

                this.InnerRingColor = typedArray.GetColor(17, (int)this.InnerRingColor);

                this.OuterRingWidth = typedArray.GetDimension(23, this.OuterRingWidth);

                this.OuterRingColor = typedArray.GetColor(22, (int)this.OuterRingColor);

                this.RingWidth = (int)typedArray.GetDimension(25, this.RingWidth);
            }
            finally
            {
                // Recycling in finally returns the array even when a read throws.
                typedArray.Recycle();
            }
        }

        private async Task UpdateAnimations()
        {
            // The semaphore is released only by ReleaseAnimation, when this set ends or is
            // cancelled; until then a later call waits here.
            await this.semaphore.WaitAsync();
            this.fullCircleAnimator?.Dispose();
            var animationSet = new AnimatorSet();

            // Segments updated without animation have a null Animator and are left out of the set,
            // as are segments whose animator has already run to its end.
            var animations = this.segments.Where(seg => seg.Animator is ValueAnimator animator && animator.AnimatedFraction < 1).Select(seg => seg.Animator).ToArray(); 
            animationSet.PlayTogether(animations);
            // The set's duration and interpolator override whatever the individual segment
            // animators carried.
            animationSet.SetDuration(1500);
            animationSet.SetInterpolator(new AccelerateDecelerateInterpolator());
            animationSet.AnimationCancel += this.AnimationOnCancel;
            animationSet.AnimationEnd += this.AnimationOnEnd;
            this.fullCircleAnimator = animationSet;

            // Animators must start on a looper thread, so Start is posted to the main looper ahead
            // of other queued work.
            new Handler(this.Context.MainLooper).PostAtFrontOfQueue(this.StartAnimation);
        }

        /// <summary>
        /// Unhooks both handlers first so this set cannot release the semaphore a second time.
        /// </summary>
        private void ReleaseAnimation()
        {
            if (this.fullCircleAnimator != null)
            {
                this.fullCircleAnimator.AnimationEnd -= this.AnimationOnEnd;
                this.fullCircleAnimator.AnimationCancel -= this.AnimationOnCancel;
            }

            this.semaphore.Release();
        }

        private void AnimationOnCancel(object sender, EventArgs e)
        {
            this.ReleaseAnimation();
        }

        private void AnimationOnEnd(object sender, EventArgs e)
        {
            this.ReleaseAnimation();
        }


        private void StartAnimation()
        {
            this.fullCircleAnimator.Start();
        }

        /// <summary>
        /// A Java object so that ObjectAnimator can drive it through the exported setter by
        /// property name.
        /// </summary>
        private class Segment : Java.Lang.Object
        {
            /// <summary>
            /// The view is held weakly; if it has been collected, setCurrent still stores the value
            /// but nothing is invalidated.
            /// </summary>
            private readonly WeakReference<MultiSegmentCircleView> _control;
            private readonly float _thickness;
            private Paint _paint;
            private Color _strokeColor;
            private float _percentageFill;
            private float _currentPercentageFill;
            private Animator _animator;

            public Segment(MultiSegmentCircleView control, float value, Color color)
            {
                this._control = new WeakReference<MultiSegmentCircleView>(control);
                // Thickness is captured once, so later InsetPadding changes do not affect existing
                // segments.
                this._thickness = control.InsetPadding;
                this.PercentageFill = value;
                this.CurrentProgress = value;
                this.StrokeColor = color;
            }

            public Segment(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public Color StrokeColor { get => this._strokeColor; set => this._strokeColor = value; }

            /// <summary>
            /// PercentageFill is the target value; CurrentProgress is what is drawn and moves
            /// toward it during animation.
            /// </summary>
            public float PercentageFill { get => this._percentageFill; private set => this._percentageFill = value; }

            public float CurrentProgress
            {
                get => this._currentPercentageFill;

                private set => this._currentPercentageFill = value;
            }

            public Animator Animator
            {
                get => this._animator;

                private set => this._animator = value;
            }

            /// <summary>
            /// The paint is built once on first draw, so colour or thickness changes after that are
            /// not picked up.
            /// </summary>
            public Paint SegmentPaint
            {
                get
                {
                    if (this._paint == null)
                    {
                        this._paint = new Paint { Color = this.StrokeColor, AntiAlias = true, StrokeCap = Paint.Cap.Round, StrokeWidth = this._thickness };
                        this._paint.SetShader(null);
                        this._paint.SetStyle(Paint.Style.Stroke);
                    }

                    return this._paint;
                }
            }

            /// <summary>
            /// ObjectAnimator's "current" property resolves to the Java method setCurrent, which
            /// this export supplies; each frame stores the value and triggers a redraw.
            /// </summary>
            [Java.Interop.Export("setCurrent")]
            public void setCurrent(float value)
            {
                this.CurrentProgress = value;
                if (this._control.TryGetTarget(out var control))
                {
                    control.Invalidate();
                }
            }

            /// <summary>
            /// Any previous animator is cancelled and disposed before being replaced. An animated
            /// segment starts from whatever it currently shows, so a retarget mid-animation
            /// continues smoothly. It only moves once UpdateAnimations starts the set.
            /// </summary>
            public void AnimateTo(float value, bool animate)
            {
                this.PercentageFill = value;
                this.Animator?.Cancel();
                this.Animator?.Dispose();
                if (animate)
                {
                    this.Animator = ObjectAnimator.OfFloat(this, "current", this._currentPercentageFill, this.PercentageFill);
                    return;
                }

                // A null Animator keeps this segment out of the next animation set.
                this.Animator = null;
                this.CurrentProgress = this.PercentageFill;
            }

            protected override void Dispose(bool disposing)
            {
                if (this.Animator != null)
                {
                    this.Animator.Cancel();
                    this.Animator.Dispose();
                    this.Animator = null;
                }

                if (this._paint != null)
                {
                    this._paint.Dispose();
                    this._paint = null;
                }

                base.Dispose(disposing);
            }
        }
    }
}
