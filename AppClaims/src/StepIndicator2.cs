/*
 * Draws a horizontal row of rounded line segments, one per step, coloured by whether each step is
 * pending, current or done. BuildSteps turns a step count and a one-based current step into
 * per-step states, and Init reads both from layout attributes. OnMeasure picks a size from the
 * measure specs with 800 by 60 defaults. OnDraw lays the segments out across the view's width,
 * using a paint created on the first draw.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/StepIndicator")]
    public class StepIndicator2 : View
    {
        public StepIndicator2(Context context) : base(context)
        {
            Init(context, null);
        }

        public StepIndicator2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public StepIndicator2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            Init(context, attrs);
        }

        public StepIndicator2(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        /// <summary>
        /// Appends numSteps states to Steps without clearing it, and currentStep is one-based.
        /// Example: numSteps 4 and currentStep 2 give Completed, Current, Pending, Pending. Indices
        /// above 5 that are neither completed nor current become Extended.
        /// </summary>
        public void BuildSteps(int numSteps, int currentStep)
        {
            for (var i = 0; i < numSteps; i++)
            {
                if (i == currentStep - 1)
                    Steps.Add(StepState.Current);
                else if (i < currentStep)
                    Steps.Add(StepState.Completed);
                else if (i > 5)
                    Steps.Add(StepState.Extended);
                else
                    Steps.Add(StepState.Pending);
            }

            RequestLayout();
            Invalidate();
        }

        private Color _primaryColor;
        private Color _secondaryColor;

        /// <summary>
        /// Filled by BuildSteps, and null until Init runs; Init runs only from the Context
        /// constructors.
        /// </summary>
        private List<StepState> Steps;

        private float _stepLength;
        float _gapLength;

        private Color _gapColor;

        private Paint _drawPaint;

        private void Init(Context context, IAttributeSet attributeSet)
        {
            // Must exist before BuildSteps below, which appends to it.
            Steps = new List<StepState>();

            if (attributeSet != null)
            {
                // Attribute indices 0 to 4 hold current step, primary colour, secondary colour,
                // gap colour and step count, and each read has a default for when it is absent.
                var typedArray = context.Theme.ObtainStyledAttributes(attributeSet,
                    Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.StepIndicator, 0, 0);

                _primaryColor = typedArray.GetColor(1, Color.Black);
                _secondaryColor = typedArray.GetColor(2, Color.Gray);
                BuildSteps(typedArray.GetInteger(4, 1), typedArray.GetInteger(0, 1));
                _gapColor = typedArray.GetColor(3, Color.LightGray);

                typedArray.Recycle();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            SetUpPaint();

            // Integer maths: Width 900 and no padding give 600, so steps are 120 px apart, of
            // which 30 is gap and 90 is line.
            var width = Width *2/3 - PaddingLeft; // total width available

            // calculate px for each horizontal section
            _stepLength = width/5f;
            _gapLength =  (_stepLength/4);
            _stepLength -= _gapLength;

            if (Steps.Count == 0 || Steps == null)
                return;

            var y = Convert.ToSingle(Height/2);

            for (var i = 0; i < Steps.Count; i++)
            {
                // Segments start half the view height in from the left, then advance by one step
                // plus one gap.
                var x = i*(_stepLength + _gapLength) + y;

                // Pending uses the gap colour and Current the primary colour; Completed and
                // Extended both fall through to the secondary colour.
                if (Steps[i] == StepState.Pending)
                    _drawPaint.Color = _gapColor;
                else if (Steps[i] == StepState.Current)
                    _drawPaint.Color = _primaryColor;
                else
                    _drawPaint.Color = _secondaryColor;

                canvas.DrawLine(x, y, (x+_stepLength), y, _drawPaint);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var defaultHeight = 60;
            var defaultWidth = 800;

            var widthMode = MeasureSpec.GetMode(widthMeasureSpec);
            var heightMode = MeasureSpec.GetMode(heightMeasureSpec);

            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);
            var heightSize = MeasureSpec.GetSize(heightMeasureSpec);

            // Exactly takes the parent's size; any other mode caps the default at the offered
            // size.
            var width = widthMode == MeasureSpecMode.Exactly
                ? widthSize
                : System.Math.Min(defaultWidth, widthSize);

            var height = heightMode == MeasureSpecMode.Exactly
                ? heightSize
                : System.Math.Min(defaultHeight, heightSize);

            SetMeasuredDimension(width, height);
            Invalidate();
            RequestLayout();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (!(_drawPaint is null))
                {
                    _drawPaint.Dispose();
                    _drawPaint = null;
                }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Created once on the first draw, so the stroke width stays at half the height seen then,
        /// even if the view is later resized.
        /// </summary>
        private void SetUpPaint()
        {
            if (!(_drawPaint is null))
                return;

            _drawPaint = new Paint(PaintFlags.AntiAlias)
            {
                StrokeWidth = Convert.ToSingle(Height/2),
                StrokeCap = Paint.Cap.Round
            };
        }

        private enum StepState
        {
            Pending,
            Completed,
            Current,
            Extended
        }
    }
}
