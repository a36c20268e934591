/*
 * Shows a banner page with a description, an action label and a Lottie animation, optionally
 * followed by a second animation that loops. Constructor arguments are kept in fields, written to
 * the saved-state bundle and read back in UpdateView, which sets the texts, applies an end margin
 * and loads the animations. When a second animation id is set, the end of the primary animation
 * hands display over to the second view, which loops until PlayAnimationLoop stops it and brings
 * the primary view back.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile;
using Bravavel.Mobile.Helper;
using Bravavel.Mobile.Model.Resource;
using Com.Airbnb.Lottie;
using AndroidX.ConstraintLayout.Widget;

namespace App.Claims
{
    public class AnimatedBannerFragment : BaseLayoutFragment
    {
        private string description;
        private string action;
        private int lottieViewId;
        private int lottieViewDarkModeId;
        private float margin;
        private LottieAnimationView lottieAnimationView;
        private LottieAnimationView lottieAnimationViewDarkMode;
        private AnimationEndListener animationEndListener;

        public AnimatedBannerFragment() { }
        public AnimatedBannerFragment(IntPtr javaReference, JniHandleOwnership jniHandle) : base(javaReference, jniHandle) { }

        /// <summary>
        /// Chains to the four-argument constructor, then stores the second animation id. An id of 0
        /// means there is no second animation, which UpdateView and PlayAnimationLoop both check.
        /// </summary>
        public AnimatedBannerFragment(string description, string action, int lottieViewId, int lottieViewDarkModeId, float margin = float.Epsilon) : this(description, action, lottieViewId, margin)
        {
            this.lottieViewDarkModeId = lottieViewDarkModeId;
        }

        /// <summary>
        /// margin defaults to float.Epsilon, and ChangeLayout skips any value within float.Epsilon
        /// of it. So both the default and 0 leave the layout's margin unchanged.
        /// </summary>
        public AnimatedBannerFragment(string description, string action, int lottieViewId, float margin = float.Epsilon)
        {
            this.description = description;
            this.margin = margin;
            this.action = action;
            this.lottieViewId = lottieViewId;
        }

        protected override int LayoutId => Resource.Layout.fragment_intro_video;

        /// <summary>
        /// Sets RepeatCount to 0 and cancels the looping second view. If that view is the one
        /// shown, it swaps visibility back to the primary view and replays the primary. It does
        /// nothing unless a second id was set and its view was found.
        /// </summary>
        public void PlayAnimationLoop()
        {
            if (lottieViewDarkModeId != 0 && lottieAnimationViewDarkMode != null)
            {
                lottieAnimationViewDarkMode.RepeatCount = 0;
                lottieAnimationViewDarkMode.CancelAnimation();

                if (lottieAnimationViewDarkMode.Visibility == ViewStates.Visible && lottieAnimationView.Visibility != ViewStates.Visible)
                {
                    lottieAnimationViewDarkMode.Visibility = ViewStates.Invisible;
                    lottieAnimationView.Visibility = ViewStates.Visible;
                    lottieAnimationView.PlayAnimation();
                }
            }
        }

        public void PlayPrimaryAnimation()
        {
            // The null-conditional call makes this a no-op before UpdateView has found the view,
            // and after Dispose has cleared it.
            lottieAnimationView?.PlayAnimation();
        }

        public void StopPrimaryAnimation()
        {
            lottieAnimationView?.CancelAnimation();
        }

        /// <summary>
        /// Disposes the managed wrappers held in fields and nulls them, so later Play and Stop
        /// calls do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            animationEndListener?.Dispose();
            animationEndListener = null;

            lottieAnimationView?.Dispose();
            lottieAnimationView = null;

            lottieAnimationViewDarkMode?.Dispose();
            lottieAnimationViewDarkMode = null;

            base.Dispose(disposing);
        }

        protected override void UpdateView(View view, Bundle savedInstanceState)
        {
            base.UpdateView(view, savedInstanceState);

            // Becomes true only when restoring from a bundle. In that case the primary animation
            // starts at once; otherwise it waits for PlayPrimaryAnimation.
            bool playWithLoop = false;
            if (savedInstanceState != null)
            {
                description = savedInstanceState.GetString(Constants.ARGUMENT_INTRO_VIDEO_DESCRIPTION);
                lottieViewId = savedInstanceState.GetInt(Constants.ARGUMENT_INTRO_VIDEO_LOTTIE);
                lottieViewDarkModeId = savedInstanceState.GetInt(Constants.ARGUMENT_INTRO_VIDEO_LOTTIE_DARK_MODE);
                action = savedInstanceState.GetString(Constants.ARGUMENT_INTRO_VIDEO_ACTION);
                margin = savedInstanceState.GetFloat(Constants.ARGUMENT_INTRO_VIDEO_MARGIN);
                playWithLoop = true;
            }

            // Every lookup tolerates a null view. If the primary Lottie view is missing, setup
            // ends once the texts are set.
            var constraintLayout = view?.FindViewById<ConstraintLayout>(Resource.Id.motionLayoutIntroVideo);
            var textView = view?.FindViewById<TextView>(Resource.Id.textGettingStarted);
            var externalAction = view?.FindViewById<TextView>(Resource.Id.buttonGoToExternalScreen);
            lottieAnimationView = view?.FindViewById<LottieAnimationView>(Resource.Id.mLottieAnimationView);
            lottieAnimationViewDarkMode = view?.FindViewById<LottieAnimationView>(Resource.Id.mLottieAnimationViewDarkMode);

            if (textView != null)
            {
                textView.Text = description;
            }

            if (externalAction != null)
            {
                externalAction.Text = action;
            }

            if (lottieAnimationView == null)
            {
                return;
            }

            ChangeLayout(constraintLayout);
            lottieAnimationView.SetAnimation(lottieViewId);

            if (playWithLoop)
            {
                lottieAnimationView.PlayAnimation();
            }

            if (lottieViewDarkModeId != 0)
            {
                if (lottieAnimationViewDarkMode != null)
                {
                    // The second view copies the primary's layout parameters so that it occupies
                    // the same place and size when swapped in.
                    lottieAnimationViewDarkMode.LayoutParameters = lottieAnimationView.LayoutParameters;
                    lottieAnimationViewDarkMode.SetAnimation(lottieViewDarkModeId);

                    // Each time the primary animation ends, ActiveLoopDarkMode swaps to the second
                    // view and starts it looping.
                    animationEndListener = new AnimationEndListener(ActiveLoopDarkMode);
                    lottieAnimationView.AddAnimatorListener(animationEndListener);
                }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt(Constants.ARGUMENT_INTRO_VIDEO_LOTTIE, lottieViewId);
            outState.PutInt(Constants.ARGUMENT_INTRO_VIDEO_LOTTIE_DARK_MODE, lottieViewDarkModeId);
            outState.PutString(Constants.ARGUMENT_INTRO_VIDEO_ACTION, action);
            outState.PutFloat(Constants.ARGUMENT_INTRO_VIDEO_MARGIN, margin);
            // Ends any second-view loop and returns display to the primary view as state is saved.
            PlayAnimationLoop();
            outState.PutString(Constants.ARGUMENT_INTRO_VIDEO_DESCRIPTION, description);
        }

        private void ChangeLayout(ConstraintLayout layout)
        {
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(layout);

            // Example: a margin of 16 sets the end margin of the primary view to DpToPixels(16)
            // pixels. A margin of 0 or float.Epsilon returns without applying anything.
            if (Math.Abs(margin - float.Epsilon) <= float.Epsilon)
            {
                return;
            }

            constraintSet.SetMargin(lottieAnimationView.Id, ConstraintSet.End, (int)DisplayExtensions.DpToPixels(margin));
            constraintSet.ApplyTo(layout);
        }

        /// <summary>
        /// Swaps visibility only when the primary view is shown and the second is not. A
        /// RepeatCount of -1 makes the second animation repeat until PlayAnimationLoop resets it to
        /// 0.
        /// </summary>
        private void ActiveLoopDarkMode()
        {
            if (lottieAnimationViewDarkMode.Visibility != ViewStates.Visible && lottieAnimationView.Visibility == ViewStates.Visible)
            {
                lottieAnimationViewDarkMode.Visibility = ViewStates.Visible;
                lottieAnimationView.Visibility = ViewStates.Invisible;
            }

            lottieAnimationViewDarkMode.RepeatCount = -1;
            lottieAnimationViewDarkMode.PlayAnimation();
        }

        /// <summary>
        /// Forwards only OnAnimationEnd to the given delegate. The IntPtr constructor leaves onEnd
        /// unset.
        /// </summary>
        private class AnimationEndListener : Android.Animation.AnimatorListenerAdapter
        {
            private readonly Action onEnd;

            public AnimationEndListener(IntPtr javaReference, JniHandleOwnership jniHandle) : base(javaReference, jniHandle) { }

            public AnimationEndListener(Action onEnd)
            {
                this.onEnd = onEnd;
            }

            public override void OnAnimationEnd(Android.Animation.Animator animation)
            {
                onEnd();
            }
        }
    }
}
