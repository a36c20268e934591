using System;

using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;

using AndroidX.AppCompat.Widget;

using Java.Interop;

namespace App.Claims
{
    /// <summary>
    /// Renders a text view that has a shimmering effect.
    /// </summary>
    public class ShimmerTextView : AppCompatTextView
    {
        private Paint shimmerPaint;
        private ValueAnimator? shimmerAnimator;
        private PaintDrawable shimmerDrawable;
        private bool pendingPlay;
        private bool disposed;
        /// <summary>
        /// Set by StopShimmer so the end handler does not restart the loop.
        /// </summary>
        private bool stopped;
        /// <summary>
        /// Set when the view leaves its window while shimmering, so the loop resumes on attach.
        /// </summary>
        private bool resumeOnAttach;
        /// <summary>
        /// Animated from -1 to 1; the drawable is shifted by this fraction of twice the canvas
        /// width.
        /// </summary>
        private float shimmerTranslation = -1.0f;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShimmerTextView"/> class that takes in references to the Java object and the Android handle.
        /// </summary>
        /// <param name="handle">The handle of the native object.</param>
        /// <param name="transfer">The transfer of ownership.</param>
        protected ShimmerTextView(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // Paint and layer must exist before the first Draw, for both construction paths.
            this.SetNewPaintAndLayer();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShimmerTextView"/> class with the specified context.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        public ShimmerTextView(Context context)
            : this(context, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShimmerTextView"/> class with the specified context and attributes.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        /// <param name="attrs">The attributes of the XML tag that is inflating the view.</param>
        public ShimmerTextView(Context context, IAttributeSet? attrs)
            : this(context, attrs, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShimmerTextView"/> class with the specified context and attributes.
        /// </summary>
        /// <param name="context">The context in which the view is running, through which it can access the current theme, resources, etc.</param>
        /// <param name="attrs">The attributes of the XML tag that is inflating the view.</param>
        /// <param name="defStyleAttr">An attribute in the current theme that contains a reference to a style resource that supplies default values for the view. Can be 0 to not look for defaults.</param>
        public ShimmerTextView(Context context, IAttributeSet? attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.SetNewPaintAndLayer();
        }

        /// <summary>
        /// Starts the shimmer animation.
        /// </summary>
        public void StartShimmer()
        {
            this.stopped = false;

            // No gradient yet: the request is remembered and SetShimmerColors starts it once
            // colors arrive.
            if (this.shimmerDrawable == null)
            {
                this.pendingPlay = true;
                return;
            }

            if (this.shimmerAnimator != null && this.shimmerAnimator.IsRunning)
            {
                return;
            }

            // The animator is created once and restarted afterwards, keeping its handlers attached
            // only one time.
            if (this.shimmerAnimator == null)
            {
                this.pendingPlay = false;

                var animator = ValueAnimator.OfFloat(new[] { -1f, 1f });

                if (animator == null)
                {
                    return;
                }

                animator.SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator());
                // It runs once per Start; repetition comes from the end handler, which allows a
                // pause between sweeps.
                animator.RepeatCount = 0;
                animator.SetDuration(1800);
                animator.StartDelay = 200;
                animator.Update += this.ShimmerAnimatorUpdate;
                animator.AnimationEnd += this.ShimmerAnimatorEnd;

                this.shimmerAnimator = animator;
            }

            this.shimmerAnimator.Start();
        }

        /// <summary>
        /// Stops the shimmer animation.
        /// </summary>
        public void StopShimmer()
        {
            this.pendingPlay = false;
            this.resumeOnAttach = false;

            var animator = this.shimmerAnimator;

            if (animator == null)
            {
                return;
            }

            this.stopped = true;
            // End fires AnimationEnd, so stopped must be set first or the handler would restart
            // the sweep.
            animator.End();
        }

        /// <summary>
        /// Sets the gradient colors, their positions and the opaque level.
        /// </summary>
        /// <param name="colors">The colors.</param>
        /// <param name="positions">The positions of the colors.</param>
        /// <param name="alpha">The opaque level.</param>
        public void SetShimmerColors(int[] colors, float[] positions, float alpha = 1.0f)
        {
            this.GradientColorSetup(colors, positions, alpha);

            // Only starts when StartShimmer was called earlier while no gradient existed.
            if (!this.pendingPlay)
            {
                return;
            }

            this.StartShimmer();
        }

        /// <summary>
        /// Sets the opaque level of the shimmer animation.
        /// </summary>
        /// <param name="alpha">The opaque level (0.0 - 1.0).</param>
        public void SetShimmerAlpha(float alpha)
        {
            if (this.shimmerDrawable == null)
            {
                return;
            }

            var scale = 255.0f * alpha;

            // Maps 0.0–1.0 to 0–255; e.g. 0.5 gives 127. Values outside that range are not
            // clamped.
            this.shimmerDrawable.Alpha = (int)scale;
        }

        /// <inheritdoc/>
        public override void Draw(Canvas? canvas)
        {
            base.Draw(canvas);

            if (this.shimmerDrawable == null)
            {
                return;
            }

            try
            {
                // The drawable is twice the canvas width so the sweep spans past the text on both
                // sides.
                this.shimmerDrawable.SetBounds(0, 0, canvas!.Width * 2, canvas.Height);

                var translation = canvas.Width * 2 * this.shimmerTranslation;

                // SrcAtop on this layer paints the gradient only where the text already has
                // pixels, so the shimmer follows the glyphs.
                canvas.SaveLayer(new RectF(0, 0, canvas.Width, canvas.Height), this.shimmerPaint);
                canvas.Translate(translation, 0);
                this.shimmerDrawable.Draw(canvas);
            }
            finally
            {
                // Restore pairs with SaveLayer, popping both the layer and the translation.
                canvas!.Restore();
            }
        }

        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (this.resumeOnAttach)
            {
                this.resumeOnAttach = false;
                this.StartShimmer();
            }
        }

        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            if (this.shimmerAnimator != null && !this.stopped)
            {
                this.StopShimmer();
                this.resumeOnAttach = true;
            }

            base.OnDetachedFromWindow();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Flag set first so an update arriving during teardown does not invalidate a released
            // view.
            this.disposed = true;

            if (this.shimmerAnimator != null)
            {
                this.shimmerAnimator.Update -= this.ShimmerAnimatorUpdate;
                this.shimmerAnimator.AnimationEnd -= this.ShimmerAnimatorEnd;
                this.shimmerAnimator.Cancel();
                this.shimmerAnimator.Dispose();
            }

            this.shimmerPaint?.Dispose();
            this.shimmerPaint = null!;

            this.shimmerDrawable?.Dispose();
            this.shimmerDrawable = null!;

            base.Dispose(disposing);
        }

        private void SetNewPaintAndLayer()
        {
            this.shimmerPaint = new Paint()
            {
                AntiAlias = true,
            };

            this.shimmerPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcAtop));
            // Software layer so the SrcAtop blending works against the drawn text.
            this.SetLayerType(LayerType.Software, null);
        }

        private void ShimmerAnimatorUpdate(object? sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            if (this.disposed || e.Animation == null)
            {
                return;
            }

            this.shimmerTranslation = (float)e.Animation.AnimatedValue;
            this.PostInvalidate();
        }

        private void ShimmerAnimatorEnd(object? sender, EventArgs e)
        {
            if (this.stopped)
            {
                return;
            }

            // After the first sweep every repeat waits five seconds, instead of the initial 200
            // ms.
            this.shimmerAnimator!.StartDelay = 5000;
            this.shimmerAnimator.Start();
        }

        private void GradientColorSetup(int[] colors, float[] positions, float alpha)
        {
            if (this.shimmerDrawable != null)
            {
                // The old drawable is released before a new one replaces it, so repeated color
                // changes do not hold earlier ones.
                this.shimmerDrawable.Dispose();
            }

            var factory = new GradientShaderFactory(colors, positions, true);

            this.shimmerDrawable = new PaintDrawable();
            this.shimmerDrawable.Shape = new RectShape();
            this.shimmerDrawable.SetShaderFactory(factory);

            this.shimmerDrawable.Alpha = (int)(255f * alpha);
        }

        private class GradientShaderFactory : ShapeDrawable.ShaderFactory
        {
            private readonly int[] shimmerColors;
            private readonly float[] shimmerPositions;
            private readonly bool isDirectional;

            public GradientShaderFactory(int[] colors, float[] positions, bool isDirectional = false)
            {
                this.shimmerColors = colors;
                this.shimmerPositions = positions;
                this.isDirectional = isDirectional;
            }

            public override Shader Resize(int width, int height)
            {
                // With the directional flag the gradient runs from bottom-left to top-right;
                // otherwise from top-right to bottom-left.
                var xStart = this.isDirectional ? 0 : width;
                var yStart = this.isDirectional ? height : 0;
                var xEnd = this.isDirectional ? width : 0;
                var yEnd = this.isDirectional ? 0 : height;

                return new LinearGradient(xStart, yStart, xEnd, yEnd, this.shimmerColors, this.shimmerPositions, Shader.TileMode.Clamp);
            }
        }
    }
}
