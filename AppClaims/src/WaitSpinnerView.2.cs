/*
 * Draws a circular wait spinner and converts dates to and from text through Java's date
 * formatters. The view reads two colours and a stroke width from styled attributes. Once it has a
 * size, it fits a square ring inside its padding and draws it rotated by an angle. A nested
 * handler owns that angle: StartAnimation stamps a start time and posts a begin message, each
 * refresh message recomputes the angle from the elapsed time and queues the next, and
 * StopAnimation removes queued refreshes. The formatter builds Java date and time formats from the
 * format enums, rewriting the locale's short patterns, and returns null instead of throwing when
 * input or format is missing.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Java.Text;
using Java.Util;

namespace App.Claims
{
	[Register("bravavel/mobile/mybupa/droid/services/dialog/waitspinner/WaitSpinnerView")]
	public class WaitSpinnerView : View
	{
		private static readonly Color ToparcColor = Color.White;
		private static readonly Color BotarcColor = new Color(0, 121, 200);

		/// <summary>
		/// Message codes understood by SpinnerHandler; the refresh code is the repeating tick that
		/// begin starts and end cancels.
		/// </summary>
		private const int HandlerWhatBegin = 775;
		private const int HandlerWhatEnd = 776;
		private const int HandlerWhatRefreshProgress = 777;

		public WaitSpinnerView(Context context) : this(context, null)
		{

		}

		public WaitSpinnerView(Context context, IAttributeSet set) : this(context, set, 0)
		{

		}

		/// <summary>
		/// Created only by the attribute constructor and cleared in Dispose; StartAnimation and
		/// StopAnimation check it, so calls after disposal or on a wrapped Java instance send
		/// nothing.
		/// </summary>
		Handler mHandler;

		private readonly RectF mBounds = new RectF();
		private readonly Paint mPaint = new Paint();
		private readonly Paint mPaintCircle = new Paint();
		private readonly Paint mPaintEnd = new Paint();

		private float mCircleXOffset;
		private float mDegree;
		private float MDegrees;
		private Color MRingColor;

		private Color MRingProgressColor;
		private RectF MRingRectF;
		private int MRingWidth;
		private long refreshProgressTime;

		public WaitSpinnerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			mHandler = new SpinnerHandler(this);
			Init(context, attrs, defStyleAttr);


		}

		public WaitSpinnerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public void StartAnimation()
		{
			// Stored before the begin message is sent because the handler copies it on begin as
			// the zero point of the rotation.
			refreshProgressTime = Java.Lang.JavaSystem.CurrentTimeMillis();
			var msg = new Message { What = HandlerWhatBegin };
			if (mHandler == null) return;
			mHandler.SendMessage(msg);
		}

		public void StopAnimation()
		{
			var msg = new Message { What = HandlerWhatEnd };
			if (mHandler == null) return;
			mHandler.SendMessage(msg);
		}

		/// <summary>
		/// Largest centred square inside the padding, e.g. a 300x200 view with padding 10 gives
		/// 280x180 available, side 180, and the square (60,10)-(240,190).
		/// </summary>
		protected virtual RectF CalculateBounds()
		{
			var availableWidth = Width - PaddingLeft - PaddingRight;
			var availableHeight = Height - PaddingTop - PaddingBottom;

			var joyOuterSize = Math.Min(availableWidth, availableHeight);
			var joyX = PaddingLeft + (availableWidth - joyOuterSize) / 2f;
			var joyY = PaddingTop + (availableHeight - joyOuterSize) / 2f;
			return new RectF(joyX, joyY, joyX + joyOuterSize, joyY + joyOuterSize);
		}

		public override void SetPadding(int left, int top, int right, int bottom)
		{
			base.SetPadding(left, top, right, bottom);
			UpdateBounds();
		}

        protected override void Dispose(bool disposing)
		{
			// Stopping first removes queued refresh messages while the handler still exists;
			// afterwards the null handler makes later start or stop calls return early.
			StopAnimation();
			if (mHandler != null)
			{
				mHandler.Dispose();
				mHandler = null;
			}

			base.Dispose(disposing);
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			UpdateBounds();
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// MRingRectF stays null until UpdateBounds has run with a real size, so nothing is
			// drawn before layout.
			if (MRingRectF != null)
			{
				canvas.Save();

				// Rotating the whole canvas about the centre turns ring, arc and dot together;
				// Save and Restore keep the rotation from leaking into later drawing.
				canvas.Rotate(mDegree, mBounds.CenterX(), mBounds.CenterY());
				canvas.DrawArc(MRingRectF, 360, 360, false, mPaint);
				// With MDegrees at 252 the arc starts at 108 degrees and ends at 360, the point
				// where the dot is drawn.
				canvas.DrawArc(MRingRectF, 360 - MDegrees, MDegrees, false, mPaintEnd);
				// The dot sits at the ring's rightmost point (angle 0), with a radius of half the
				// stroke so it caps the arc's end.
				canvas.DrawCircle(MRingRectF.CenterX() + mCircleXOffset, MRingRectF.CenterY(), MRingWidth / 2, mPaintCircle);

				canvas.Restore();
			}

		}

		private void Init(Context context, IAttributeSet attrs, int def)
		{
			// Attribute indexes 0, 1 and 2 are ring colour, progress colour and stroke width,
			// falling back to white, the blue constant and 10 pixels.
			var typedArray = context.ObtainStyledAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.WaitSpinner, def, 0);
			MRingColor = typedArray.GetColor(0, (int)ToparcColor);
			MRingProgressColor = typedArray.GetColor(1, (int)BotarcColor);
			MRingWidth = typedArray.GetDimensionPixelSize(2, 10);

			// The typed array must be recycled once its values are read.
			typedArray.Recycle();
			UpdateBounds();
		}

		private void UpdateBounds()
		{

			// Init runs before layout when the size is still zero, so the real setup waits for
			// OnSizeChanged.
			if (Width == 0 && Height == 0) return;
			mBounds.Set(CalculateBounds());

			mPaintCircle.AntiAlias = true;
			// Radius of the stroke's centre line, kept half a stroke inside the bounds: a
			// 180-pixel square with width 10 gives (180-10)/2 = 85.
			mCircleXOffset = Math.Min((mBounds.Height() - MRingWidth) / 2f, (mBounds.Width() - MRingWidth) / 2f);
			MRingRectF = new RectF(
					mBounds.CenterX() - mCircleXOffset, mBounds.CenterY() - mCircleXOffset,
					mBounds.CenterX() + mCircleXOffset, mBounds.CenterY() + mCircleXOffset
				);
			mPaintCircle.Color = MRingProgressColor;
			mPaintCircle.SetStyle(Paint.Style.Fill);
			mPaint.AntiAlias = true;
			mPaint.SetStyle(Paint.Style.Stroke);
			mPaint.StrokeWidth = MRingWidth;
			mPaint.Color = MRingColor;

			mPaintEnd.AntiAlias = true;
			mPaintEnd.Dither = true;
			mPaintEnd.SetStyle(Paint.Style.Stroke);
			mPaintEnd.StrokeWidth = MRingWidth;
			mPaintEnd.Color = MRingProgressColor;
			MDegrees = 252;

			// The sweep gradient keeps the ring colour up to 0.3 of the turn (108 degrees, where
			// the arc begins) and blends to the progress colour at 360, so the arc fades in
			// towards the dot.
			var sweepGradient = new SweepGradient(
					MRingRectF.CenterX(), MRingRectF.CenterY(),
					new[] { (int)MRingColor, (int)MRingColor, (int)MRingProgressColor },
					new float[] { 0, 0.3f, 1 }
				);

			mPaintEnd.SetShader(sweepGradient);
			Invalidate();

		}
		/// <summary>
		/// Runs on the looper of the thread that built the view and writes the view's rotation
		/// angle directly before redrawing.
		/// </summary>
		private class SpinnerHandler : Handler
		{
			private readonly WaitSpinnerView mWaitSpinnerView;
			long mRefreshTime;
			private readonly ITimeInterpolator mTimeInterpolator = new LinearInterpolator();

			public SpinnerHandler(WaitSpinnerView view)
			{
				mWaitSpinnerView = view;
			}

			public SpinnerHandler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public override void HandleMessage(Message msg)
			{
				if (mWaitSpinnerView == null) return;
				// Clearing queued refreshes before handling one keeps a single tick chain alive
				// even if begin was sent more than once.
				if (msg.What == HandlerWhatRefreshProgress)
				{
					try
					{
						RemoveMessages(HandlerWhatRefreshProgress);
					}
					catch (ObjectDisposedException)
					{
					}
				}
				switch (msg.What)
				{
					case HandlerWhatBegin:
						mRefreshTime = mWaitSpinnerView.refreshProgressTime;
						// The first tick comes after 10 ms; later ticks are queued with no delay.
						SendEmptyMessageDelayed(HandlerWhatRefreshProgress, 10);
						break;
					case HandlerWhatEnd:
						try
						{
							RemoveMessages(HandlerWhatRefreshProgress);
						}
						catch (ObjectDisposedException)
						{
						}
						break;
					case HandlerWhatRefreshProgress:
						try
						{
							// Elapsed time wraps each second, so 2350 ms elapsed gives 350, an
							// interpolation of 0.35 and an angle of 126 degrees.
							var time = (Java.Lang.JavaSystem.CurrentTimeMillis() - mRefreshTime) % 1000;
							var interpolation = time / 1000f;
							interpolation = mTimeInterpolator.GetInterpolation(interpolation);
							if (interpolation >= 1)
							{
								interpolation = 0;
								mRefreshTime = Java.Lang.JavaSystem.CurrentTimeMillis();
							}

							mWaitSpinnerView.mDegree = interpolation * 360;
						}
						catch (ObjectDisposedException)
						{
						}
						// Queued even after a caught disposal error, so the loop runs until an end
						// message or Dispose removes it.
						SendEmptyMessage(HandlerWhatRefreshProgress);
						break;
				}
				// Redraws after every message, including begin and end, so the view shows the
				// current angle.
				mWaitSpinnerView.Invalidate();
			}
		}
	}

	public class AndroidDateFormatter : DateFormatterBase
	{
		protected override string NativeDateFormat
		{
			get
			{
				// The device's user-selected date format for the application context, returned as
				// its localized pattern.
				using (var java = (SimpleDateFormat)Android.Text.Format.DateFormat.GetDateFormat(Android.App.Application.Context))
				{
					return java?.ToLocalizedPattern();
				}
			}
		}

		public override DateTime? ToDateTime(string input, DateFormat2 dateFormat = DateFormat2.Default)
		{
			if (string.IsNullOrEmpty(input))
			{
				return null;
			}

			// Format construction happens outside the try, so only parse and conversion failures
			// are turned into null.
			using (var format = GetJavaDateFormat(dateFormat))
			{
				try
				{
					using (var parsedDate = format.Parse(input))
					{
						var result = DateConverter.ToDateTime(parsedDate);
						// The parsed local midnight comes back as its UTC time, the day before in
						// the users' zone (east of UTC), so one day is added before the time part
						// is dropped: callers get the parsed calendar date.
						result = result.AddDays(1);

						return result.Date;
					}
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		public override string FormatDate(DateTime date, DateFormat2 dateFormat = DateFormat2.Default)
		{
			using (var formatDate = DateConverter.ToJavaDate(date))
			{
				// A date the converter cannot map yields null instead of formatted text.
				if (formatDate == null)
				{
					return null;
				}

				using (var format = GetJavaDateFormat(dateFormat))
				{
					// Formats for enum values GetJavaDateFormat does not handle come back null,
					// and the null-conditional call then returns null.
					return format?.Format(formatDate);
				}
			}
		}

		public override string FormatTime(DateTime date, TimeFormat timeFormat)
		{
			using (var formatDate = DateConverter.ToJavaDate(date))
			{
				if (formatDate == null)
				{
					return null;
				}

				using (var format = GetJavaTimeFormat(timeFormat))
				{
					return (format?.Format(formatDate));
				}
			}
		}

		private Java.Text.DateFormat GetJavaDateFormat(DateFormat2 dateFormat)
		{
			Java.Text.DateFormat result = null;
			// Each named format builds a pattern-based formatter; any other non-default value
			// returns null.
			if (dateFormat != DateFormat2.Default)
			{
				switch (dateFormat)
				{
					case DateFormat2.Day:
					case DateFormat2.DateMonthAbbreviated:
					case DateFormat2.DateMonthYear:
					case DateFormat2.DayDateMonthAbbreviated:
					case DateFormat2.HospitalVisitDate:
					case DateFormat2.MonthYear:
					case DateFormat2.MonthYearFull:
						result = new SimpleDateFormat(GetDateFormat(dateFormat));
						break;
				}

				return result;
			}

			result = Java.Text.DateFormat.GetDateInstance(Java.Text.DateFormat.Short);
			// A short date format that is not pattern-based is returned unchanged.
			if (!(result is SimpleDateFormat javaFormat))
			{
				return result;
			}

			var pattern = javaFormat.ToLocalizedPattern();
			// Each swap runs only when the target token is missing, so a pattern that already has
			// it is left as it is.
			if (!pattern.Contains(ResourceStrings.GetString(1064)))
			{
				pattern = pattern.Replace(ResourceStrings.GetString(1088), ResourceStrings.GetString(1064));
			}
			if (!pattern.Contains(ResourceStrings.GetString(1094)))
			{
				pattern = pattern.Replace(ResourceStrings.GetString(1093), ResourceStrings.GetString(1094));
			}
			// Applying the edited pattern changes the same object that result refers to, so the
			// returned format uses it.
			javaFormat.ApplyLocalizedPattern(pattern);

			return result;
		}

		private Java.Text.DateFormat GetJavaTimeFormat(TimeFormat timeFormat)
		{
			Java.Text.DateFormat result = null;
			switch (timeFormat)
			{
				case TimeFormat.Default:
					result = Java.Text.DateFormat.GetTimeInstance(Java.Text.DateFormat.Short);
					if (!(result is SimpleDateFormat timeFormatInstance))
					{
						break;
					}
					var pattern = timeFormatInstance.ToLocalizedPattern();
					// This replacement is unconditional and runs before the checks below, which
					// then test the rewritten pattern.
					pattern = pattern.Replace(ResourceStrings.GetString(1235), ResourceStrings.GetString(1233));
					if (!pattern.Contains(ResourceStrings.GetString(1239)))
					{
						pattern = pattern.Replace(ResourceStrings.GetString(1233), ResourceStrings.GetString(1239));
					}
					if (!pattern.Contains(ResourceStrings.GetString(1242)))
					{
						pattern = pattern.Replace(ResourceStrings.GetString(1248), ResourceStrings.GetString(1242));
					}
					if (!pattern.Contains(ResourceStrings.GetString(1502)))
					{
						pattern = pattern.Replace(ResourceStrings.GetString(1501), ResourceStrings.GetString(1502));
					}
					// If the earlier replacement could not add this token, a suffix is appended
					// instead.
					if (!pattern.Contains(ResourceStrings.GetString(1502)))
					{
						pattern += ResourceStrings.GetString(1519);
					}
					timeFormatInstance.ApplyLocalizedPattern(pattern);
					break;
				case TimeFormat.TwelveHour:
					result = Java.Text.DateFormat.GetTimeInstance(Java.Text.DateFormat.Short);
					if (!(result is SimpleDateFormat javaFormat))
					{
						break;
					}

					var localPattern = javaFormat.ToLocalizedPattern();

					// The reverse of the default branch's first replacement, turning the same
					// tokens the other way.
					localPattern = localPattern.Replace(ResourceStrings.GetString(1233), ResourceStrings.GetString(1235));

					if (!localPattern.Contains(ResourceStrings.GetString(1740)))
					{
						localPattern = localPattern.Replace(ResourceStrings.GetString(1235), ResourceStrings.GetString(1740));
					}

					if (!localPattern.Contains(ResourceStrings.GetString(1242)))
					{
						localPattern = localPattern.Replace(ResourceStrings.GetString(1248), ResourceStrings.GetString(1242));
					}

					// Removes this token entirely rather than swapping it.
					localPattern = localPattern.Replace(ResourceStrings.GetString(1501), "");

					javaFormat.ApplyLocalizedPattern(localPattern);
					break;
				default:
					// Unsupported time formats give null, which FormatTime passes on as a null
					// result.
					result = null;
					break;
			}

			return result;
		}
	}
}
