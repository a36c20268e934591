/*
 * Shows a circular image that, while pulsing, draws up to three expanding, fading ring outlines in
 * the margin around it. CalculateBounds shrinks the image by pulseWidth and records the inner
 * radius, which leaves room for the rings. StartPulse creates a PulseHandler, which holds only a
 * weak reference to the view. Message 102 seeds the timing, and repeated 101 messages advance the
 * waves. Each wave's radius and alpha are written into arrays that OnDraw reads. StopPulse clears
 * the flag, sends 103 and disposes the handler.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/PulsingCircleImageView")]
    public class PulsingCircleImageView2 : CircleImageView2
    {
        private static readonly Color DefaultCircleColor = Color.White;

        private bool isDisposed;

        private int pulseWidth;

        /// <summary>
        /// Delay in milliseconds, used only before the first frame after a start; later frames are
        /// queued with no delay.
        /// </summary>
        private int frameDelay = 10;

        private bool isPulsing;

        private long pulseStartTime;

        private Color circleColor;

        private RectF circleBounds = new RectF();

        private Paint circlePaint = new Paint();

        private float innerRadius;

        private float outerRadius;

        /// <summary>
        /// One radius and one alpha per wave, written by PulseHandler.UpdateCircle and read by
        /// OnDraw. Both arrays start at zero.
        /// </summary>
        private float[] circleRadii = new float[3];

        private int[] circleAlphas = new int[3];

        private PulseHandler pulseHandler;

        public PulsingCircleImageView2(Context context)
            : base(context)
        {
        }

        public PulsingCircleImageView2(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public PulsingCircleImageView2(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        public PulsingCircleImageView2(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool IsPulsing => isPulsing;

        public Color CircleColor
        {
            get => circleColor;

            set
            {
                // Skips the repaint when the colour is unchanged.
                if (circleColor == value)
                {
                    return;
                }

                circleColor = value;
                circlePaint.Color = circleColor;
                this.Invalidate();
            }
        }

        public void StartPulse()
        {
            // Calling StartPulse again while already pulsing does nothing, so the frame loop is
            // never doubled.
            if (IsPulsing)
            {
                return;
            }

            isPulsing = true;
            pulseStartTime = Java.Lang.JavaSystem.CurrentTimeMillis();
            // A handler is only missing here on the first start or after StopPulse, and a new one
            // begins with every wave unstarted.
            if (pulseHandler == null)
            {
                pulseHandler = new PulseHandler(this);
            }

            var StartMessage = new Android.OS.Message
            {
                What = 102
            };

            pulseHandler.SendMessage(StartMessage);
        }

        public void StopPulse()
        {
            // Clearing the flag first makes the next OnDraw skip the rings even before the handler
            // reacts.
            isPulsing = false;
            if (pulseHandler != null)
            {
                var StopMessage = new Android.OS.Message
                {
                    What = 103
                };

                pulseHandler.SendMessage(StopMessage);
                // Disposing sets the handler's isDisposed flag, so HandleMessage returns before it
                // can re-post 101, which ends the frame loop.
                pulseHandler.Dispose();
                pulseHandler = null;
            }

            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against running the cleanup twice.
            if (isDisposed)
            {
                return;
            }

            if (circlePaint != null)
            {
                circlePaint.Dispose();
                circlePaint = null;
            }

            if (circleBounds != null)
            {
                circleBounds.Dispose();
                circleBounds = null;
            }

            if (pulseHandler != null)
            {
                // Passing null drops every pending callback and message, including the queued 101
                // frame.
                pulseHandler.RemoveCallbacksAndMessages(null);
                pulseHandler.Dispose();
                pulseHandler = null;
            }

            isDisposed = true;
            base.Dispose(disposing);
        }

        protected override RectF CalculateBounds()
        {
            // With 200x200 bounds and pulseWidth 20, Inset shrinks each side by 20, giving
            // 160x160. innerRadius is then 80 and outerRadius 100, the original half width.
            var bounds = base.CalculateBounds();
            if (pulseWidth > 0)
            {
                bounds.Inset(pulseWidth, pulseWidth);
            }

            circleBounds.Set(bounds);
            innerRadius = System.Math.Min(circleBounds.Height() / 2, circleBounds.Width() / 2);
            outerRadius = innerRadius + pulseWidth;
            return bounds;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Rings are drawn only while pulsing and only with a positive border width, which is
            // also their stroke width.
            if (!isPulsing || (BorderWidth <= 0))
            {
                return;
            }

            for (var index = 0; index < 3; index++)
            {
                var radius = circleRadii[index];
                // Waves not yet started keep radius 0 and are skipped. Only rings extending past
                // the image edge are drawn.
                if (radius > innerRadius)
                {
                    circlePaint.Alpha = circleAlphas[index];
                    canvas.DrawCircle(circleBounds.CenterX(), circleBounds.CenterY(), radius, circlePaint);
                }
            }
        }

        private void Initialize(Context context, IAttributeSet attrs, int defStyle)
        {
            var declaredAttributes =
                context.ObtainStyledAttributes(
                    attrs,
                    Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.PulsingCircleImageView,
                    defStyle,
                    0);

            // Index 1 of the styleable is the pulse width in pixels (default 0) and index 0 the
            // ring colour. The typed array is recycled once both are read.
            pulseWidth =
                declaredAttributes.GetDimensionPixelSize(1, 0);
            circleColor = declaredAttributes.GetColor(0, (int)DefaultCircleColor);
            declaredAttributes.Recycle();

            circlePaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            circlePaint.AntiAlias = true;
            circlePaint.Color = CircleColor;
            // The stroke width is captured from BorderWidth once, at construction.
            circlePaint.StrokeWidth = BorderWidth;
        }

        private class PulseHandler : Android.OS.Handler
        {
            private readonly System.WeakReference<PulsingCircleImageView2> viewReference;
            /// <summary>
            /// Each wave starts one third of the 6000 ms cycle after the previous one, so at
            /// roughly 0, 2000 and 4000 ms.
            /// </summary>
            private readonly float waveDelay = 0.33333334f;
            private Android.Animation.ITimeInterpolator interpolator = new Android.Views.Animations.DecelerateInterpolator();
            private long[] waveStartTimes = new long[3];
            private float[] waveProgress = new float[3];
            private long startTime;
            private bool isDisposed;

            public PulseHandler(PulsingCircleImageView2 outer)
            {
                viewReference = new System.WeakReference<PulsingCircleImageView2>(outer);
                for (var index = 0; index < 3; index++)
                {
                    waveStartTimes[index] = 0;
                }
            }

            public PulseHandler(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public override void HandleMessage(Android.OS.Message msg)
            {
                // Does nothing once the handler is disposed or the view has been collected or
                // disposed.
                if (isDisposed || viewReference == null || !viewReference.TryGetTarget(out var outer) || outer.isDisposed)
                {
                    return;
                }

                try
                {
                    int? message = msg?.What;

                    if (message == 101)
                    {
                        // Drops any other queued frame messages so that only one chain of 101
                        // messages stays alive.
                        RemoveMessages(101);
                    }

                    if (message.HasValue)
                    {
                        switch (message.Value)
                        {
                            case 103:
                                break;
                            case 102:
                                // Wave 0 starts at the view's recorded start time, while the
                                // others wait for their offsets in the 101 loop.
                                startTime = outer.pulseStartTime;
                                waveStartTimes[0] = startTime;
                                SendEmptyMessageDelayed(101, outer.frameDelay);
                                break;
                            case 101:
                                for (var index = 0; index < 3; index++)
                                {
                                    // An unstarted wave starts once elapsed / 6000 reaches index /
                                    // 3. At 2500 ms, 0.417 ≥ 0.333 starts wave 1, while wave 2
                                    // waits until 4000 ms.
                                    if (waveStartTimes[index] == 0 &&
                                        (float)((Java.Lang.JavaSystem.CurrentTimeMillis() - startTime) / 6000d) >=
                                        waveDelay * index)
                                    {
                                        waveStartTimes[index] = Java.Lang.JavaSystem.CurrentTimeMillis();
                                    }

                                    if (waveStartTimes[index] != 0)
                                    {
                                        // Progress runs from 0 to 1 over 6000 ms, then resets to 0
                                        // with a new start time, so each wave repeats.
                                        waveProgress[index] = (float)((Java.Lang.JavaSystem.CurrentTimeMillis() - waveStartTimes[index]) / 6000d);
                                        if (waveProgress[index] >= 1)
                                        {
                                            waveProgress[index] = 0;
                                            waveStartTimes[index] = Java.Lang.JavaSystem.CurrentTimeMillis();
                                        }

                                        UpdateCircle(index, waveProgress[index]);
                                    }
                                }

                                // Queues the next frame straight away, so frames run as fast as
                                // the message queue allows.
                                SendEmptyMessage(101);
                                break;
                        }
                    }

                    // Every handled message, including 102 and 103, triggers a redraw.
                    outer.Invalidate();
                }
                catch (System.ObjectDisposedException)
                {
                }
            }

            protected override void Dispose(bool disposing)
            {
                (interpolator as System.IDisposable)?.Dispose();

                isDisposed = true;
                base.Dispose(disposing);
            }

            private void UpdateCircle(int index, float interpolation)
            {
                if (viewReference == null || !viewReference.TryGetTarget(out var outer))
                {
                    return;
                }

                try
                {
                    // DecelerateInterpolator maps progress x to 1 − (1 − x)². At x = 0.5 this
                    // gives 0.75, so the radius is innerRadius + 0.75 × pulseWidth and the alpha
                    // is Convert.ToInt32(63.75) = 64. The ring grows quickly at first and fades
                    // from 255 to 0.
                    var interpolatedValue = interpolator.GetInterpolation(interpolation);
                    outer.circleRadii[index] = (outer.pulseWidth * interpolatedValue) + outer.innerRadius;
                    outer.circleAlphas[index] = System.Convert.ToInt32(255 * (1.0f - interpolatedValue));
                }
                catch (System.ObjectDisposedException)
                {
                }
            }
        }
    }
}
