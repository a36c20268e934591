using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using AndroidX.AppCompat.Widget;

namespace App.Claims
{
   /// <summary>
   /// Uses a custom shader to present a specific transition effect on text color.
   /// </summary>
    public class ShimmerTextView : AppCompatTextView
    {
        /// <summary>
        /// The paint used to composite the shimmer onto the text.
        /// </summary>
        private Paint maskPaint;

        /// <summary>
        /// The animator moving the shimmer.
        /// </summary>
        private ValueAnimator animator;

        /// <summary>
        /// The drawable holding the shimmer gradient.
        /// </summary>
        private PaintDrawable shimmerDrawable;

        /// <summary>
        /// True when a start was requested before the shimmer colors were set.
        /// </summary>
        private bool isStartPending;

        /// <summary>
        /// True once the view has been disposed.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// True once the shimmer has been stopped on request.
        /// </summary>
        private bool isStopped;

        /// <summary>
        /// True when the view left its window while shimmering, so the sweep resumes on attach.
        /// </summary>
        private bool isResumePending;

        /// <summary>
        /// The current relative position of the shimmer.
        /// </summary>
        private float shimmerOffset = -1f;

        /// <inheritdoc/>
        protected ShimmerTextView(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // The handle constructor also sets up the mask paint, since a wrapped peer can still
            // be drawn.
            this.Initialize();
        }

        /// <inheritdoc/>
        public ShimmerTextView(Context context)
            : this(context, null)
        {
        }

        /// <inheritdoc/>
        public ShimmerTextView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        /// <inheritdoc/>
        public ShimmerTextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.Initialize();
        }

        /// <summary>
        /// Starts the shimmer animation.
        /// </summary>
        public void StartShimmer()
        {
            // Without colors nothing can be drawn, so the start is remembered and replayed by
            // UpdateShimmer.
            if (this.shimmerDrawable == null)
            {
                this.isStartPending = true;
                return;
            }

            if (this.animator != null && this.animator.IsRunning)
            {
                return;
            }

            if (this.animator == null)
            {
                this.isStartPending = false;
                // The value runs from -1 to 1 and is used as the shimmer offset; Draw turns it
                // into a shift of twice the view width.
                this.animator = ValueAnimator.OfFloat(-1, 1);

                if (this.animator == null)
                {
                    return;
                }

                this.animator.SetInterpolator(new AccelerateDecelerateInterpolator());
                // A single run per start; OnAnimationEnd restarts it, giving a pause between
                // sweeps.
                this.animator.RepeatCount = 0;
                this.animator.SetDuration(1800);
                this.animator.StartDelay = 200;
                this.animator.Update += this.OnAnimatorUpdate;
                this.animator.AnimationEnd += this.OnAnimationEnd;
            }

            // Cleared before Start so the end handler of this run restarts the sweep again.
            this.isStopped = false;
            this.animator.Start();
        }

        /// <summary>
        /// Cancel the shimmer animation.
        /// </summary>
        public void StopShimmer()
        {
            this.isStartPending = false;
            this.isResumePending = false;

            var animator = this.animator;
            if (animator == null) return;

            // Set before End, because End raises AnimationEnd at once and the handler must see the
            // stop flag to avoid restarting.
            this.isStopped = true;
            animator.End();
        }

        /// <summary>
        /// Update the shimmer effect with an explicit set of colors and positions.
        /// </summary>
        /// <param name="colors">Specifies the colors on the gradient.</param>
        /// <param name="positions">Specifies the relative positions of each color on the gradient.</param>
        /// <param name="alpha">
        /// Specifies the alpha value from 0.0f (fully transparent) to 1.0f
        /// (fully opaque) that must be used to draw any bitmap pixels.
        /// Values outside of that range will be clamped automatically.
        /// </param>
        public void UpdateShimmer(int[] colors, float[] positions, float alpha = 1.0f)
        {
            this.ApplyShimmerColors(colors, positions, alpha);
            if (this.isStartPending)
            {
                this.StartShimmer();
            }
        }

        /// <summary>
        /// Updates the alpha of the shimmer.
        /// </summary>
        /// <param name="alpha">
        /// Specifies the alpha value from 0.0f (fully transparent) to 1.0f
        /// (fully opaque) that must be used to draw any bitmap pixels.
        /// Values outside of that range will be clamped automatically.
        /// </param>
        public void SetShimmerAlpha(float alpha)
        {
            if (this.shimmerDrawable == null) return;

            // Alpha 0.5 gives 127; values outside 0 to 1 are not clamped here before the cast.
            var alphaValue = 255 * alpha;
            this.shimmerDrawable.Alpha = (int)alphaValue;
        }

        /// <inheritdoc/>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (this.shimmerDrawable == null)
            {
                return;
            }

            try
            {
                var width = canvas.Width;
                var height = canvas.Height;
                // The gradient is twice the view width so it can slide fully across the text.
                this.shimmerDrawable.SetBounds(0, 0, width * 2, height);

                // An offset of -1 puts the gradient fully left of the view and 1 fully right; at
                // 0.5 with a width of 100 it shifts by 100.
                var translateX = width * 2 * this.shimmerOffset;
                // SaveLayer with the SrcAtop paint keeps the gradient only where text pixels are
                // already drawn; Restore in finally merges it back.
                canvas.SaveLayer(new RectF(0, 0, width, height), this.maskPaint);
                canvas.Translate(translateX, 0);

                this.shimmerDrawable.Draw(canvas);
            }
            finally
            {
                canvas.Restore();
            }
        }

        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (this.isResumePending)
            {
                this.isResumePending = false;
                this.StartShimmer();
            }
        }

        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            if (this.animator != null && !this.isStopped)
            {
                this.StopShimmer();
                this.isResumePending = true;
            }

            base.OnDetachedFromWindow();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Set first so an update already queued on the animator does not invalidate a disposed
            // view.
            this.isDisposed = true;

            if (this.animator != null)
            {
                // Handlers are removed before Cancel, since Cancel also ends the animation and
                // would otherwise run the restart handler.
                this.animator.Update -= this.OnAnimatorUpdate;
                this.animator.AnimationEnd -= this.OnAnimationEnd;
                this.animator.Cancel();
                this.animator.Dispose();
            }

            this.maskPaint?.Dispose();
            this.maskPaint = null;

            this.shimmerDrawable?.Dispose();
            this.shimmerDrawable = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialises view object.
        /// </summary>
        private void Initialize()
        {
            this.maskPaint = new Paint { AntiAlias = true };
            this.maskPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcAtop));
            // Software layer type keeps the Xfermode compositing on the saved layer working.
            this.SetLayerType(LayerType.Software, null);
        }

        /// <summary>
        /// Update the shimmer layer.
        /// </summary>
        /// <param name="sender">Sender object of change event.</param>
        /// <param name="args">Animator update event arguments.</param>
        private void OnAnimatorUpdate(object sender, ValueAnimator.AnimatorUpdateEventArgs args)
        {
            if (args.Animation == null || this.isDisposed)
            {
                return;
            }

            // The animator is built with OfFloat, so the boxed value is a float.
            this.shimmerOffset = (float)args.Animation.AnimatedValue;
            this.PostInvalidate();
        }

        /// <summary>
        /// Repeat the animation.
        /// </summary>
        /// <param name="sender">Sender object of change event.</param>
        /// <param name="args">Animator event arguments.</param>
        private void OnAnimationEnd(object sender, EventArgs args)
        {
            if (this.isStopped)
            {
                return;
            }

            var animator = this.animator;
            // From the second sweep on, the delay between sweeps is 5 seconds instead of the first
            // 200 ms.
            animator.StartDelay = 5000; // Wait for 5 seconds before restarting
            animator.Start();
        }

        /// <summary>
        /// Initialises specific parameter for color update.
        /// </summary>
        /// <param name="colors">Specifies the colors on the gradient.</param>
        /// <param name="positions">Specifies the relative positions of each color on the gradient.</param>
        /// <param name="alpha">
        /// Specifies the alpha value from 0.0f (fully transparent) to 1.0f
        /// (fully opaque) that must be used to draw any bitmap pixels.
        /// Values outside of that range will be clamped automatically.
        /// </param>
        private void ApplyShimmerColors(int[] colors, float[] positions, float alpha)
        {
            // Each update replaces the drawable, so colors, positions and alpha all restart from
            // the new values.
            if (this.shimmerDrawable != null) this.shimmerDrawable.Dispose();

            // True selects a gradient running from bottom-left to top-right.
            var shaderFactory = new GradientShaderFactory(colors, positions, true);

            this.shimmerDrawable = new PaintDrawable();
            this.shimmerDrawable.Shape = new RectShape();

            var alphaValue = 255 * alpha;
            this.shimmerDrawable.Alpha = (int)alphaValue;
            this.shimmerDrawable.SetShaderFactory(shaderFactory);
        }

        /// <summary>
        /// Custom shader factory that resizes to match view size.
        /// </summary>
        private class GradientShaderFactory : ShapeDrawable.ShaderFactory
        {
            /// <summary>
            /// Specifies the colors on the gradient.
            /// </summary>
            private readonly int[] colors;

            /// <summary>
            /// Specifies the relative positions of each color on the gradient.
            /// </summary>
            private readonly float[] positions;

            /// <summary>
            /// True to keep gradient positive; false to preserve opposite quadrant color ordering.
            /// </summary>
            private readonly bool shallBePositive;

            /// <summary>
            /// Initializes a new instance of the <see cref="GradientShaderFactory"/> class.
            /// </summary>
            /// <param name="colors">Specifies the colors on the gradient.</param>
            /// <param name="positions">Specifies the relative positions of each color on the gradient.</param>
            /// <param name="shallBePositive">True to keep gradient positive; false to preserve opposite quadrant color ordering.</param>
            public GradientShaderFactory(int[] colors, float[] positions, bool shallBePositive = false)
            {
                this.colors = colors;
                this.positions = positions;
                this.shallBePositive = shallBePositive;
            }

            /// <inheritdoc/>
            public override Shader Resize(int width, int height)
            {
                // Positive gives a diagonal from (0, height) to (width, 0); otherwise it runs from
                // (width, 0) to (0, height).
                var x1 = this.shallBePositive ? 0 : width;
                var y1 = this.shallBePositive ? height : 0;
                var x2 = this.shallBePositive ? width : 0;
                var y2 = this.shallBePositive ? 0 : height;
                return new LinearGradient(
                    x1,
                    y1,
                    x2,
                    y2,
                    this.colors,
                    this.positions,
                    Shader.TileMode.Clamp);
            }
        }
    }
}
