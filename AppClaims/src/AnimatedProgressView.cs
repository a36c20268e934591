/*
 * A progress view whose setters store the new value and request a redraw, alongside a state
 * machine of Idle, Loading and Completed that notifies listeners on each change. Many of the
 * methods are alternate names that end in SetProgress or SetAnimationState, so every path updates
 * Progress and AnimationState the same way.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace App.Claims
{
    public enum ProgressAnimationState
    {
        Idle,
        Loading,
        Completed,
    }

    /// <summary>
    /// Progress bar of the claim and benefit screens. Animations end at once: a new value is
    /// applied when it is set.
    /// </summary>
    public class AnimatedProgressView : View
    {
        public AnimatedProgressView(Context context)
            : base(context)
        {
        }

        public AnimatedProgressView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected AnimatedProgressView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Raised on every SetAnimationState call, including when the state does not actually
        /// change.
        /// </summary>
        public event EventHandler<ProgressAnimationState> AnimationStateChanged;

        public ProgressAnimationState AnimationState { get; private set; }

        public float Progress { get; private set; }

        public float AdditionalClaimsPercentage { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null, so readers can iterate it without a null
        /// check.
        /// </summary>
        public Color[] ProgressColors { get; private set; } = Array.Empty<Color>();

        public void SetProgress(float progress)
        {
            this.Progress = progress;
            // Invalidate asks Android to redraw the view, so the new value shows on the next
            // frame.
            this.Invalidate();
        }

        public void UpdateProgress(float progress, long duration)
        {
            this.SetProgress(progress);
        }

        /// <summary>
        /// Stores the extra percentage before the progress and only then moves to Idle, so
        /// AnimationStateChanged listeners already see the new values.
        /// </summary>
        public void ResetProgress(float progress, float additionalPercentage, long duration)
        {
            this.AdditionalClaimsPercentage = additionalPercentage;
            this.SetProgress(progress);
            this.SetAnimationState(ProgressAnimationState.Idle);
        }

        public void BeginLoading()
        {
            this.SetAnimationState(ProgressAnimationState.Loading);
        }

        public void CompleteLoading()
        {
            // 100 is the full mark, so progress values run on a 0 to 100 scale.
            this.SetProgress(100);
            this.SetAnimationState(ProgressAnimationState.Completed);
        }

        // The other version's names of the calls above (its upload item view).
        public void AnimateProgress(float progress, float additionalPercentage, long duration) => this.ResetProgress(progress, additionalPercentage, duration);

        public void AnimateProgressTo(float progress, long duration) => this.UpdateProgress(progress, duration);

        public void StartSpinning() => this.BeginLoading();

        public void StopSpinning() => this.CompleteLoading();

        public void SetPercentageViewed(float percentage)
        {
            this.SetProgress(percentage);
        }

        /// <summary>
        /// Only toPercentage is applied; the view jumps straight there from whatever it showed
        /// before.
        /// </summary>
        public void SetViewPercentage(float fromPercentage, float toPercentage, long duration)
        {
            this.SetProgress(toPercentage);
        }

        public void SetProgressColors(Color[] colors)
        {
            this.ProgressColors = colors;
            this.Invalidate();
        }

        private void SetAnimationState(ProgressAnimationState state)
        {
            this.AnimationState = state;
            this.AnimationStateChanged?.Invoke(this, state);
        }
    }
}
