/*
 * Shows an empty-state screen with a message, an action text and a Lottie animation, optionally
 * followed by a second animation that loops. UpdateView fills the views from constructor values or
 * a saved bundle, sets the end margin, and starts the first animation. When that animation ends, a
 * listener swaps it for the looping one. HideSecondaryAnimation reverses the swap, and
 * OnSaveInstanceState writes the values to the bundle before calling it.
 */
using System;
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Com.Airbnb.Lottie;

namespace App.Claims
{
    public class LottieAnimationPage : BaseLayoutFragment
    {
        private string message;
        private string messageAction;
        /// <summary>
        /// Animation resource ids; a loopAnimation of 0 means there is no looping phase.
        /// </summary>
        private int initialAnimation;
        private int loopAnimation;
        /// <summary>
        /// Float.Epsilon is the "no margin" marker checked in ApplyWidthMargin.
        /// </summary>
        private float width;
        private LottieAnimationView? initialAnimationView;
        private LottieAnimationView? loopAnimationView;

        private AnimationEndListener? animationListener;

        public LottieAnimationPage()
        {
        }

        public LottieAnimationPage(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Chains to the four-argument constructor and then sets the loop animation, which that
        /// constructor leaves at 0.
        /// </summary>
        public LottieAnimationPage(
            string message,
            string messageAction,
            int initialAnimation,
            int loopAnimation,
            float width = float.Epsilon)
            : this(message, messageAction, initialAnimation, width)
        {
            this.loopAnimation = loopAnimation;
        }

        public LottieAnimationPage(
            string message,
            string messageAction,
            int initialAnimation,
            float width = float.Epsilon)
        {
            this.message = message;
            this.initialAnimation = initialAnimation;
            this.messageAction = messageAction;
            this.width = width;
        }

        protected override int LayoutId => Resource.Layout.empty_state_animation_view;

        public void HideSecondaryAnimation()
        {
            // With no loop animation, or before UpdateView has found the views, there is nothing
            // to stop.
            if (loopAnimation == 0 || loopAnimationView is null)
            {
                return;
            }

            // RepeatCount is reset to 0 first so the animation does not keep the infinite repeat
            // set in OnInitialAnimationEnd.
            loopAnimationView.RepeatCount = 0;
            loopAnimationView.CancelAnimation();

            // The visibility is swapped back only when the loop is the visible view, so the
            // initial animation replays in its place.
            if (loopAnimationView.Visibility == ViewStates.Visible && initialAnimationView.Visibility != ViewStates.Visible)
            {
                loopAnimationView.Visibility = ViewStates.Invisible;

                initialAnimationView.Visibility = ViewStates.Visible;

                initialAnimationView.PlayAnimation();
            }
        }

        public void PlayPrimaryAnimation()
        {
            if (initialAnimationView is null)
            {
                return;
            }

            initialAnimationView.PlayAnimation();
        }

        public void StopPrimaryAnimation()
        {
            if (initialAnimationView is null)
            {
                return;
            }

            initialAnimationView.CancelAnimation();
        }

        /// <summary>
        /// Drops the listener and both animation views before the base dispose; each field is
        /// nulled so repeated calls are no-ops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            animationListener?.Dispose();
            animationListener = null;

            initialAnimationView?.Dispose();
            initialAnimationView = null;

            loopAnimationView?.Dispose();
            loopAnimationView = null;

            base.Dispose(disposing);
        }

        protected override void UpdateView(View? view, Bundle? savedInstanceState)
        {
            base.UpdateView(view, savedInstanceState);

            bool hasAppeared = false;

            // A restored bundle overrides the constructor values, which are unset when the
            // fragment is recreated through a parameterless constructor.
            if (savedInstanceState != null)
            {
                message = savedInstanceState.GetString(StringTable3.GetString(13799));
                messageAction = savedInstanceState.GetString(StringTable3.GetString(13772));
                loopAnimation = savedInstanceState.GetInt(StringTable3.GetString(13784));
                initialAnimation = savedInstanceState.GetInt(StringTable3.GetString(13731));
                width = savedInstanceState.GetFloat(StringTable3.GetString(13822));
                // Marks a restored page so the initial animation is not auto-played again below.
                hasAppeared = true;
            }

            var container = view?.FindViewById<ConstraintLayout>(Resource.Id.emptyStateConstraintLayout);
            var mainTextView = view?.FindViewById<TextView>(Resource.Id.emptyStateMainTextView);
            var actionTextView = view?.FindViewById<TextView>(Resource.Id.emptyStateActionTextView);
            initialAnimationView = view?.FindViewById<LottieAnimationView>(Resource.Id.emptyStateInitialLottieAnimation);
            loopAnimationView = view?.FindViewById<LottieAnimationView>(Resource.Id.emptyStateLoopLottieAnimation);

            if (mainTextView != null)
            {
                mainTextView.Text = message;
            }

            if (actionTextView != null)
            {
                actionTextView.Text = messageAction;
            }

            // Without the initial view there is nothing to size or animate, so the margin and
            // animation setup is skipped.
            if (initialAnimationView is null)
            {
                return;
            }

            ApplyWidthMargin(container);

            initialAnimationView.SetAnimation(initialAnimation);
            if (!hasAppeared)
            {
                initialAnimationView.PlayAnimation();
            }

            if (loopAnimation != 0)
            {
                if (loopAnimationView != null)
                {
                    // Giving the loop view the same layout parameters makes it take the initial
                    // view's place when the two swap.
                    loopAnimationView.LayoutParameters = initialAnimationView.LayoutParameters;
                    loopAnimationView.SetAnimation(loopAnimation);

                    // The listener calls OnInitialAnimationEnd when the initial animation
                    // finishes, which starts the loop phase.
                    animationListener = new AnimationEndListener(OnInitialAnimationEnd);

                    initialAnimationView.AddAnimatorListener(animationListener);
                }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString(StringTable3.GetString(13516), message);
            outState.PutString(StringTable3.GetString(13349), messageAction);
            outState.PutInt(StringTable3.GetString(13562), initialAnimation);
            outState.PutInt(StringTable3.GetString(13376), loopAnimation);
            outState.PutFloat(StringTable3.GetString(13488), width);

            // Resets the views to the initial animation before the state is saved.
            HideSecondaryAnimation();
        }

        private void ApplyWidthMargin(ConstraintLayout? topLevelEmptyStateLayout)
        {
            var constraintSet = new ConstraintSet();

            // The clone is taken from the layout's current constraints, so applying the set later
            // changes only the margin set here.
            constraintSet.Clone(topLevelEmptyStateLayout);

            // Skips the margin when width is 0 or the Epsilon default: |0 − ε| = ε ≤ ε. A width of
            // 16 gives 16 − ε, which is larger, so the margin is applied.
            if (Math.Abs(width - float.Epsilon) <= float.Epsilon)
            {
                return;
            }

            // Sets the initial view's end margin to the width after conversion by
            // DensityExtensions.ToPixels, truncated to an int.
            constraintSet.SetMargin(initialAnimationView.Id, ConstraintSet.End, (int)DensityExtensions.ToPixels(width));
            constraintSet.ApplyTo(topLevelEmptyStateLayout);
        }

        private void OnInitialAnimationEnd()
        {
            // Hands the screen over to the loop view only when the initial view is showing. A
            // second end event therefore leaves the visibility unchanged.
            if (loopAnimationView.Visibility != ViewStates.Visible && initialAnimationView.Visibility == ViewStates.Visible)
            {
                loopAnimationView.Visibility = ViewStates.Visible;

                initialAnimationView.Visibility = ViewStates.Invisible;
            }

            // LottieDrawable.Infinite makes the loop play until HideSecondaryAnimation sets
            // RepeatCount back to 0.
            loopAnimationView.RepeatCount = LottieDrawable.Infinite;
            loopAnimationView.PlayAnimation();
        }

        /// <summary>
        /// Adapts the Java animator callback to a managed Action. Only the animation-end event is
        /// overridden.
        /// </summary>
        private class AnimationEndListener : AnimatorListenerAdapter
        {
            private readonly Action onEnd;

            /// <summary>
            /// The handle-based constructor leaves onEnd null.
            /// </summary>
            public AnimationEndListener(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public AnimationEndListener(Action handle)
            {
                onEnd = handle;
            }

            public override void OnAnimationEnd(Animator? animation)
            {
                onEnd();
            }
        }
    }
}
