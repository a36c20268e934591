/*
 * Shows a circular image with up to three rings that expand outward from the circle's edge and
 * fade as they go. StartAnimation creates a nested Handler and sends it a start message. The
 * handler then runs a self-repeating frame message. On each frame it writes ring radii and alphas
 * into the view's shared arrays and invalidates the view, and OnDraw paints every ring larger than
 * the circle. The handler holds only a weak reference to the view, and both objects check their
 * disposed flags, so frames stop once the view is gone or disposed.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using System;

namespace App.Claims
{
	[Register ("bravavel/mobile/mybupa/droid/controls/PulsingCircleImageView")]
	public class PulsingCircleImageView2 : CircleImageView {
		internal bool isDisposed;
		internal Color pulseColor;
		internal static readonly Color DefaultPulseColor = Color.White;
		internal int pulseWidth;
		/// <summary>
		/// Milliseconds between the start message and the first frame; later frames are queued
		/// without delay.
		/// </summary>
		internal int frameDelay = 10;
		RectF circleBounds = new RectF ();
		Paint pulsePaint = new Paint ();
		/// <summary>
		/// Written by the handler for each ring index and read by OnDraw; zero means a ring has not
		/// started.
		/// </summary>
		internal float[] pulseRadii = new float[3];
		internal int[] pulseAlphas = new int[3];
		bool isAnimating;
		internal long animationStartTime;
		PulseHandler? pulseHandler;
		internal float innerRadius;
		float outerRadius;

		class PulseHandler : Android.OS.Handler
		{
			readonly WeakReference<PulsingCircleImageView2> view;
			readonly float pulseInterval = 1f / 3f;
			ITimeInterpolator? interpolator = new DecelerateInterpolator ();
			bool isDisposed;
			long startTime;
			long[] pulseStartTimes = new long[3];
			float[] pulseProgress = new float[3];

			public PulseHandler(PulsingCircleImageView2 owner)
			{
				view = new WeakReference<PulsingCircleImageView2>(owner);
				for (var b = 0; b < 3; b++)
				{
					pulseStartTimes[b] = 0L;
				}
			}

			public PulseHandler(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
			{
			}

			/// <summary>
			/// Message 102 starts the cycle, 101 advances one frame, and any other code only
			/// triggers a redraw.
			/// </summary>
			public override void HandleMessage(Android.OS.Message? msg)
			{
				if (isDisposed || view == null || !view.TryGetTarget(out PulsingCircleImageView2? b) || b.isDisposed)
				{
					return;
				}

				try
				{
					var c = msg == null ? (int?)null : msg.What;
					if (c == 101)
					{
						// Drops any frame already queued, so only one 101 is pending at a time.
						base.RemoveMessages(101);
					}

					if (c.HasValue)
					{
						switch (c.Value)
						{
							case 102:
								startTime = b.animationStartTime;
								pulseStartTimes[0] = startTime;
								base.SendEmptyMessageDelayed(101, (long)b.frameDelay);
								break;

							case 101:
								for (var h = 0; h < 3; h++)
								{
									// Rings are staggered by a third of the 6000 ms cycle: ring 0
									// starts at once, ring 1 after 2000 ms and ring 2 after 4000
									// ms.
									if (pulseStartTimes[h] == 0L && (float)((Java.Lang.JavaSystem.CurrentTimeMillis() - startTime) / 6000d) >= pulseInterval * h)
									{
										pulseStartTimes[h] = Java.Lang.JavaSystem.CurrentTimeMillis();
									}

									if (pulseStartTimes[h] != 0L)
									{
										pulseProgress[h] = (float)((Java.Lang.JavaSystem.CurrentTimeMillis() - pulseStartTimes[h]) / 6000d);
										// A ring that completes its 6000 ms cycle restarts from
										// the circle's edge.
										if (pulseProgress[h] >= 1f)
										{
											pulseProgress[h] = 0f;
											pulseStartTimes[h] = Java.Lang.JavaSystem.CurrentTimeMillis();
										}

										UpdatePulse(h, pulseProgress[h]);
									}
								}

								base.SendEmptyMessage(101);
								break;
						}
					}

					b.Invalidate();
				}
				catch (System.ObjectDisposedException)
				{
				}
			}

			protected override void Dispose(bool disposing)
			{
				interpolator?.Dispose();
				isDisposed = true;
				base.Dispose(disposing);
			}

			void UpdatePulse(int index, float fraction)
			{
				if (view == null || !view.TryGetTarget(out PulsingCircleImageView2? b))
				{
					return;
				}

				try
				{
					var c = interpolator!.GetInterpolation(fraction);
					// With the decelerate curve, progress 0.5 maps to 1 − 0.5² = 0.75. With
					// pulseWidth 20 and innerRadius 50 that gives a radius of 65 and an alpha of
					// 0.25 × 255 ≈ 64.
					b.pulseRadii[index] = b.pulseWidth * c + b.innerRadius;
					b.pulseAlphas[index] = Convert.ToInt32((1f - c) * 255f);
				}
				catch (System.ObjectDisposedException)
				{
				}
			}
		}

		public PulsingCircleImageView2(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		public PulsingCircleImageView2(Context context) : base (context)
		{
		}

		public PulsingCircleImageView2(Context context, IAttributeSet attrs) : this (context, attrs, 0)
		{
		}

		public PulsingCircleImageView2(Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
			Initialize (context, attrs, defStyleAttr);
		}

		public bool IsAnimating {
			get {
				return isAnimating;
			}
		}

		public Color PulseColor {
			get {
				return pulseColor;
			}

			set {
				if (pulseColor == value)
					return;

				pulseColor = value;
				pulsePaint.Color = pulseColor;
				this.Invalidate();
			}
		}

		public void StartAnimation()
		{
			if (IsAnimating)
			{
				return;
			}

			isAnimating = true;
			animationStartTime = Java.Lang.JavaSystem.CurrentTimeMillis();
			if (pulseHandler == null)
			{
				// The handler is reused while it exists; StopAnimation discards it, so the next
				// start creates a new one.
				pulseHandler = new PulseHandler(this);
			}

			var b = new Android.OS.Message { What = 102 };
			pulseHandler.SendMessage(b);
		}

		public void StopAnimation()
		{
			isAnimating = false;
			if (pulseHandler != null)
			{
				var b = new Android.OS.Message { What = 103 };
				pulseHandler.SendMessage(b);
				// Disposing sets the handler's own flag, so any frame still queued returns without
				// drawing.
				pulseHandler.Dispose();
				pulseHandler = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (isDisposed)
			{
				return;
			}

			if (pulsePaint != null)
			{
				pulsePaint.Dispose();
				pulsePaint = null!;
			}

			if (circleBounds != null)
			{
				circleBounds.Dispose();
				circleBounds = null!;
			}

			if (pulseHandler != null)
			{
				// Pending frames are removed before disposal, so no queued message runs against
				// the released paint or bounds.
				pulseHandler.RemoveCallbacksAndMessages(null);
				pulseHandler.Dispose();
				pulseHandler = null;
			}

			isDisposed = true;
			base.Dispose(disposing);
		}

		protected override RectF CalculateBounds()
		{
			var b = base.CalculateBounds();
			if (pulseWidth > 0)
			{
				// Shrinks the image circle by pulseWidth on every side, leaving room for the rings
				// to expand into the view's original bounds.
				b.Inset(pulseWidth, pulseWidth);
			}

			circleBounds.Set(b);
			innerRadius = Math.Min(circleBounds.Height() / 2f, circleBounds.Width() / 2f);
			outerRadius = innerRadius + pulseWidth;
			return b;
		}

		protected override void OnDraw(Canvas? canvas)
		{
			base.OnDraw(canvas);
			// Rings are stroked with BorderWidth, so a zero border hides them.
			if (!IsAnimating || BorderWidth <= 0)
			{
				return;
			}

			for (var b = 0; b < 3; b++)
			{
				float c = pulseRadii[b];
				// A ring at progress 0, or one that has not started with radius 0, is not drawn.
				if (c > innerRadius)
				{
					pulsePaint.Alpha = pulseAlphas[b];
					canvas!.DrawCircle(circleBounds.CenterX(), circleBounds.CenterY(), c, pulsePaint);
				}
			}
		}

		void Initialize(Android.Content.Context context, Android.Util.IAttributeSet? attrs, int defStyleAttr)
		{
			var b = context.ObtainStyledAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.PulsingCircleImageView, defStyleAttr, 0);
			// Index 1 is the ring width in pixels, default 0; index 0 is the ring colour, default
			// white.
			pulseWidth = b.GetDimensionPixelSize(1, 0);
			pulseColor = b.GetColor(0, DefaultPulseColor.ToArgb());
			b.Recycle();
			pulsePaint.SetStyle(Paint.Style.Stroke);
			pulsePaint.AntiAlias = true;
			pulsePaint.Color = PulseColor;
			pulsePaint.StrokeWidth = BorderWidth;
		}
	}
}
