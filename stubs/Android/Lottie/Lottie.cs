// Stand-in for Com.Airbnb.Lottie's LottieAnimationView: it keeps the animation it was given, its repeat count
// and whether it is playing; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Com.Airbnb.Lottie
{
    public static class LottieDrawable
    {
        public const int Infinite = -1;
    }

    [Register("com/airbnb/lottie/LottieAnimationView", DoNotGenerateAcw = true)]
    public partial class LottieAnimationView : AndroidX.AppCompat.Widget.AppCompatImageView
    {
        private readonly List<Java.Lang.Object> animatorListeners = new List<Java.Lang.Object>();

        public LottieAnimationView(Context context) : base(context) { }
        public LottieAnimationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected LottieAnimationView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public int AnimationResId { get; private set; }

        public int RepeatCount { get; set; }

        public float Progress { get; set; }

        public bool IsAnimating { get; private set; }

        public void SetAnimation(int rawRes) => this.AnimationResId = rawRes;

        public void PlayAnimation() => this.IsAnimating = true;

        public void CancelAnimation() => this.IsAnimating = false;

        /// <summary>
        /// Listeners are only kept: this stub never calls them, unlike Lottie, whose view notifies
        /// them as an animation starts, repeats, ends or is cancelled.
        /// </summary>
        public void AddAnimatorListener(Java.Lang.Object listener) => this.animatorListeners.Add(listener);
    }
}
