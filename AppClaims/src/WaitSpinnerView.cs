/*
 * Draws a busy indicator: a full ring in the track color, a 252-degree arc whose gradient runs
 * into the spinner color, and a dot where the arc ends. All three rotate together about the view's
 * center. Size, padding and styled attributes feed UpdateGeometry, which computes the drawing
 * circle and configures the three Paint objects; OnDraw only reads that state. A nested Handler
 * drives the rotation by re-posting a tick message to itself and updating the angle from elapsed
 * time. The loop runs until a stop message removes the queued tick. StartAnimation must be called
 * explicitly, and Dispose stops the loop and releases the handler.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using ObjectDisposedException = System.ObjectDisposedException;

namespace App.Claims
{
    /// <summary>
    /// Binds this managed class to the given Java class name, under which the Android runtime
    /// creates and refers to the view.
    /// </summary>
    [global::Android.Runtime.Register("bravavel/mobile/garvarel/droid/services/dialog/waitspinner/WaitSpinnerView")]
    public class WaitSpinnerView : global::Android.Views.View
    {
        /// <summary>
        /// This field is null for instances made through the JNI constructor and after Dispose.
        /// StartAnimation and StopAnimation check for that and then do nothing.
        /// </summary>
        private WaitSpinnerView.SpinAnimationHandler animationHandler;

        private int strokeWidth;

        /// <summary>
        /// Radius of the circle the stroke is centered on, chosen so the stroke's outer edge stays
        /// inside bounds.
        /// </summary>
        private float radius;

        private float sweepAngle;

        private global::Android.Graphics.Color spinnerColor;

        private global::Android.Graphics.Color trackColor;

        private readonly global::Android.Graphics.RectF bounds = new global::Android.Graphics.RectF();

        private readonly global::Android.Graphics.Paint trackPaint = new global::Android.Graphics.Paint();

        private readonly global::Android.Graphics.Paint arcPaint = new global::Android.Graphics.Paint();

        private readonly global::Android.Graphics.Paint dotPaint = new global::Android.Graphics.Paint();

        /// <summary>
        /// Stays null until UpdateGeometry gets past its zero-size check. OnDraw draws nothing
        /// while it is null.
        /// </summary>
        private global::Android.Graphics.RectF arcBounds;

        /// <summary>
        /// Angle in degrees, written by the handler on each tick and read by OnDraw.
        /// </summary>
        private float rotation;

        private long startTime;

        public WaitSpinnerView(global::Android.Content.Context context)
        : this(context, null)
        {
        }

        public WaitSpinnerView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs)
        : this(context, attrs, 0)
        {
        }

        public WaitSpinnerView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr)
        : base(context, attrs, defStyleAttr)
        {
            // The handler is created before Initialize.
            animationHandler = new WaitSpinnerView.SpinAnimationHandler(this);
            Initialize(context, attrs, defStyleAttr);
        }

        /// <summary>
        /// This path skips Initialize and leaves animationHandler null, so the animation calls have
        /// no effect on such an instance.
        /// </summary>
        public WaitSpinnerView(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
        {
        }

        public void StartAnimation()
        {
            // The handler copies this time when it handles the start message, then schedules the
            // first tick 10 ms later.
            startTime = global::Java.Lang.JavaSystem.CurrentTimeMillis();
            global::Android.OS.Message message = new global::Android.OS.Message
            {
                What = 775
            };
            global::App.Claims.WaitSpinnerView.SpinAnimationHandler androidWaitSpinnerHandler = animationHandler;
            if (androidWaitSpinnerHandler == null)
            {
                return;
            }
            androidWaitSpinnerHandler.SendMessage(message);
        }

        public void StopAnimation()
        {
            global::Android.OS.Message message = new global::Android.OS.Message
            {
                What = 776
            };
            global::App.Claims.WaitSpinnerView.SpinAnimationHandler androidWaitSpinnerHandler = animationHandler;
            if (androidWaitSpinnerHandler == null)
            {
                return;
            }
            androidWaitSpinnerHandler.SendMessage(message);
        }

        /// <summary>
        /// Returns the largest square that fits inside the padding, centered in the leftover space.
        /// Example: a 200×100 view with 10 padding on each side gives width 180, height 80, size
        /// 80, left 10 + 50 = 60 and top 10, so the square runs from (60,10) to (140,90).
        /// </summary>
        protected virtual global::Android.Graphics.RectF CalculateBounds()
        {
            int width = Width - PaddingLeft - PaddingRight;
            int height = Height - PaddingTop - PaddingBottom;
            int size = global::System.Math.Min(width, height);
            float left = PaddingLeft + (width - size) / 2f;
            float top = PaddingTop + (height - size) / 2f;
            return new global::Android.Graphics.RectF(left, top, left + size, top + size);
        }

        public override void SetPadding(int left, int top, int right, int bottom)
        {
            base.SetPadding(left, top, right, bottom);
            UpdateGeometry();
        }

        /// <summary>
        /// Stops the tick loop before disposing the handler. Nulling the field afterwards turns
        /// later Start and Stop calls into no-ops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            StopAnimation();
            if (animationHandler != null)
            {
                animationHandler.Dispose();
                animationHandler = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            UpdateGeometry();
        }

        protected override void OnDraw(global::Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);
            if (arcBounds != null)
            {
                canvas.Save();
                // Rotating the canvas turns the ring, arc, gradient shader and dot as one. Save
                // and Restore keep the rotation out of later drawing.
                canvas.Rotate(rotation, bounds.CenterX(), bounds.CenterY());
                canvas.DrawArc(arcBounds, 360f, 360f, useCenter: false, trackPaint);
                // The arc starts at 360 - 252 = 108 degrees and sweeps to 360.
                canvas.DrawArc(arcBounds, 360f - sweepAngle, sweepAngle, useCenter: false, arcPaint);
                // The dot sits at the circle's rightmost point, angle 0, which is where the arc
                // ends. Its radius uses integer division, so a stroke width of 11 gives 5.
                canvas.DrawCircle(arcBounds.CenterX() + radius, arcBounds.CenterY(), strokeWidth / 2, dotPaint);
                canvas.Restore();
            }
        }

        private void Initialize(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr)
        {
            // Attribute index 2 gives the stroke width in pixels, or 10 if unset. Index 1 gives
            // the spinner color and index 0 the track color, each defaulting to the static colors
            // below. Recycle must come after the last read.
            TypedArray typedArray = context.ObtainStyledAttributes(attrs, global::Bravavel.Mobile.GarvaRel.Droid.Resource.Styleable.WaitSpinner, defStyleAttr, 0);
            strokeWidth = typedArray.GetDimensionPixelSize(2, 10);
            spinnerColor = typedArray.GetColor(1, (int)DefaultSpinnerColor);
            trackColor = typedArray.GetColor(0, (int)DefaultTrackColor);
            typedArray.Recycle();
            UpdateGeometry();
        }

        private void UpdateGeometry()
        {
            // Returns early only when width and height are both zero, as in the constructor before
            // layout.
            if (Width == 0)
            {
                if (Height == 0)
                {
                    return;
                }
            }
            bounds.Set(CalculateBounds());
            // Example: an 80-pixel square and a stroke of 10 give (80 - 10) / 2 = 35. The stroke
            // then spans 30 to 40 pixels from the center, which fits the square.
            radius = global::System.Math.Min((bounds.Height() - strokeWidth) / 2f, (bounds.Width() - strokeWidth) / 2f);
            arcBounds = new global::Android.Graphics.RectF(bounds.CenterX() - radius, bounds.CenterY() - radius, bounds.CenterX() + radius, bounds.CenterY() + radius);
            trackPaint.Color = trackColor;
            trackPaint.AntiAlias = true;
            trackPaint.SetStyle(global::Android.Graphics.Paint.Style.Stroke);
            trackPaint.StrokeWidth = strokeWidth;
            // Gradient stops fall at 0, 0.3 and 1 of a full turn. The track color holds up to 0.3
            // × 360 = 108 degrees, where the arc begins, then blends into the spinner color at
            // 360, where the arc and dot end.
            global::Android.Graphics.SweepGradient sweepGradient = new global::Android.Graphics.SweepGradient(arcBounds.CenterX(), arcBounds.CenterY(), new int[3]
            {
                (int)trackColor,
                (int)trackColor,
                (int)spinnerColor
            }, new float[3] { 0f, 0.3f, 1f });
            arcPaint.Color = spinnerColor;
            arcPaint.AntiAlias = true;
            arcPaint.StrokeWidth = strokeWidth;
            arcPaint.SetStyle(global::Android.Graphics.Paint.Style.Stroke);
            arcPaint.Dither = true;
            arcPaint.SetShader(sweepGradient);
            dotPaint.AntiAlias = true;
            dotPaint.Color = spinnerColor;
            dotPaint.SetStyle(global::Android.Graphics.Paint.Style.Fill);
            sweepAngle = 252f;
            Invalidate();
        }

        private static readonly global::Android.Graphics.Color DefaultTrackColor = global::Android.Graphics.Color.White;

        private static readonly global::Android.Graphics.Color DefaultSpinnerColor = new global::Android.Graphics.Color(0, 121, 200);

        /// <summary>
        /// The implicit parameterless Handler base binds to the looper of the thread that
        /// constructs the view.
        /// </summary>
        private class SpinAnimationHandler : global::Android.OS.Handler
        {
            private readonly global::App.Claims.WaitSpinnerView view;

            private long lastTime;

            /// <summary>
            /// A linear interpolator returns its input unchanged, so progress stays proportional to
            /// elapsed time.
            /// </summary>
            private readonly global::Android.Animation.ITimeInterpolator interpolator = new global::Android.Views.Animations.LinearInterpolator();

            public SpinAnimationHandler(global::App.Claims.WaitSpinnerView view)
            {
                this.view = view;
            }

            public SpinAnimationHandler(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Message 775 starts the loop, 776 stops it and 777 is one tick. A tick first removes
            /// other queued ticks before posting its own successor, which collapses duplicates left
            /// by repeated starts.
            /// </summary>
            public override void HandleMessage(global::Android.OS.Message message)
            {
                // The view field is null only when the handler came through the JNI constructor.
                if (view == null)
                {
                    return;
                }
                int what = message.What;
                if (what == 777)
                {
                    RemoveMessages(777);
                }
                switch (what)
                {
                    case 775:
                        lastTime = view.startTime;
                        SendEmptyMessageDelayed(777, 10L);
                        break;
                    case 776:
                        RemoveMessages(777);
                        break;
                    case 777:
                        try
                        {
                            // One turn takes 1000 ms. Example: 2350 ms elapsed leaves 350, giving
                            // 0.35 and a rotation of 126 degrees.
                            float progress = (global::Java.Lang.JavaSystem.CurrentTimeMillis() - lastTime) % 1000f / 1000f;
                            progress = interpolator.GetInterpolation(progress);
                            if (progress >= 1f)
                            {
                                progress = 0f;
                                lastTime = global::Java.Lang.JavaSystem.CurrentTimeMillis();
                            }
                            view.rotation = progress * 360f;
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                        // The tick is re-posted with no delay, so ticks run back to back on the
                        // looper until a stop message removes the queued one.
                        SendEmptyMessage(777);
                        break;
                }
                // This runs for every message, including start and stop, so each one triggers a
                // redraw.
                view.Invalidate();
            }
        }
    }
}
