// Stand-in for Android.Views.InputMethods, Android.Views.Animations, Android.Views.Accessibility, Android.Animation
// and Android.Views.Window: recorded settings, animations end at once.
using System;
using Android.Views;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeFlagNoExtractUi = 268435456,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [Flags]
    public enum ShowSoftInputFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool IsActive => false;
        /// <summary>
        /// Always returns true and shows or hides no keyboard; on Android the result depends on
        /// whether the request was actually handled.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public bool ShowSoftInput(View view, ShowSoftInputFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.OS
{
    public partial interface IBinder : Android.Runtime.IJavaObject
    {
    }
}

namespace Android.Views
{
    public partial class View
    {
        /// <summary>
        /// Always null in this stub, unlike Android, where a view attached to a window has a
        /// non-null window token.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;
        public Android.OS.IBinder ApplicationWindowToken => null;
    }
}

namespace Android.Views.Animations
{
    public partial class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public int RepeatCount { get; set; }
        public IInterpolator Interpolator { get; set; }
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;
        private IAnimationListener listener;
        public void SetAnimationListener(IAnimationListener l) => listener = l;
        public void Cancel() { }
        public void Reset() => HasStarted = false;
        public bool HasStarted { get; private set; }

        /// <summary>
        /// Start fires at once and end fires on the next posted callback, whatever Duration,
        /// StartOffset or RepeatCount say, so AnimationRepeat is never raised; on Android the
        /// animation plays over Duration and can repeat.
        /// </summary>
        internal void RunOn(View view)
        {
            HasStarted = true;
            listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            view.Post(() =>
            {
                listener?.OnAnimationEnd(this);
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            });
        }

        public partial interface IAnimationListener : Android.Runtime.IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public partial class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public partial class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public partial class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    public static partial class AnimationUtils
    {
        /// <summary>
        /// Ignores the resource id and returns a plain Animation, unlike Android, which loads the
        /// animation defined by the id and throws when it does not exist.
        /// </summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id) => new Animation();
    }

    public partial class AlphaAnimation : Animation
    {
        /// <summary>
        /// The from/to arguments of this and the sibling animation constructors are ignored, so no
        /// alpha, position, rotation or scale changes, unlike Android.
        /// </summary>
        public AlphaAnimation(float fromAlpha, float toAlpha) { }
    }

    public partial class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
    }

    public partial class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public partial class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
    }

    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2,
    }

    public partial interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    public partial class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public partial class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public partial class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public DecelerateInterpolator() { }
        /// <summary>
        /// Factor, tension and the interpolator type are ignored; every interpolator falls back to
        /// GetInterpolation returning its input unchanged, so all act as linear, unlike Android's
        /// curves.
        /// </summary>
        public DecelerateInterpolator(float factor) { }
    }

    public partial class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public AccelerateInterpolator() { }
        public AccelerateInterpolator(float factor) { }
    }

    public partial class OvershootInterpolator : Java.Lang.Object, IInterpolator
    {
        public OvershootInterpolator() { }
        public OvershootInterpolator(float tension) { }
    }
}

namespace Android.Views.Accessibility
{
    public enum EventTypes
    {
        ViewClicked = 1,
        ViewFocused = 8,
        WindowStateChanged = 32,
        Announcement = 16384,
        ViewAccessibilityFocused = 32768,
    }

    public partial class AccessibilityDelegate : Java.Lang.Object
    {
    }

    public partial class AccessibilityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always false, unlike Android, which reports whether accessibility and touch exploration
        /// are switched on.
        /// </summary>
        public bool IsEnabled => false;
        public bool IsTouchExplorationEnabled => false;
    }
}

namespace Android.Animation
{
    public partial interface ITimeInterpolator : Android.Runtime.IJavaObject
    {
        float GetInterpolation(float input) => input;
    }

    public partial class PropertyValuesHolder : Java.Lang.Object
    {
        public static PropertyValuesHolder OfFloat(string propertyName, params float[] values) => new PropertyValuesHolder();
        public static PropertyValuesHolder OfInt(string propertyName, params int[] values) => new PropertyValuesHolder();
    }

    public partial class LayoutTransition : Java.Lang.Object
    {
        private readonly System.Collections.Generic.Dictionary<LayoutTransitionType, Animator> animators = new System.Collections.Generic.Dictionary<LayoutTransitionType, Animator>();
        public bool AnimateParentHierarchy { get; private set; } = true;
        /// <summary>
        /// Returns null until SetAnimator is called, whereas Android supplies default animators;
        /// the other setters and the listener methods below are ignored.
        /// </summary>
        public Animator GetAnimator(LayoutTransitionType transitionType) => animators.TryGetValue(transitionType, out var a) ? a : null;
        public void SetAnimator(LayoutTransitionType transitionType, Animator animator) => animators[transitionType] = animator;
        public void SetAnimateParentHierarchy(bool animateParentHierarchy) => AnimateParentHierarchy = animateParentHierarchy;
        public void SetInterpolator(LayoutTransitionType transitionType, ITimeInterpolator interpolator) { }
        public void HideChild(Android.Views.ViewGroup parent, Android.Views.View child, Android.Views.ViewStates newVisibility) { }
        public void ShowChild(Android.Views.ViewGroup parent, Android.Views.View child, Android.Views.ViewStates oldVisibility) { }
        public void EnableTransitionType(LayoutTransitionType transitionType) { }
        public void DisableTransitionType(LayoutTransitionType transitionType) { }
        public void SetDuration(long duration) { }
        public void SetDuration(LayoutTransitionType transitionType, long duration) { }
        public void AddTransitionListener(ITransitionListener listener) { }
        public void RemoveTransitionListener(ITransitionListener listener) { }

        public partial interface ITransitionListener : Android.Runtime.IJavaObject
        {
            void EndTransition(LayoutTransition transition, Android.Views.ViewGroup container, Android.Views.View view, LayoutTransitionType transitionType);
            void StartTransition(LayoutTransition transition, Android.Views.ViewGroup container, Android.Views.View view, LayoutTransitionType transitionType);
        }
    }

    public enum LayoutTransitionType
    {
        ChangeAppearing = 0,
        ChangeDisappearing = 1,
        Appearing = 2,
        Disappearing = 3,
        Changing = 4,
    }

    public abstract partial class Animator : Java.Lang.Object
    {
        private readonly System.Collections.Generic.List<IAnimatorListener> listeners = new System.Collections.Generic.List<IAnimatorListener>();
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public virtual long Duration { get; set; }
        public virtual long StartDelay { get; set; }
        public bool IsRunning { get; private set; }
        public void AddListener(IAnimatorListener listener) => listeners.Add(listener);
        public void RemoveAllListeners() => listeners.Clear();
        public virtual Animator SetDuration(long duration) { Duration = duration; return this; }
        public virtual void SetInterpolator(ITimeInterpolator value) { }
        public virtual void SetTarget(Java.Lang.Object target) { }

        /// <summary>
        /// The animator ends on the next main-looper callback regardless of Duration and
        /// StartDelay, and never repeats, unlike Android, which runs it over Duration.
        /// </summary>
        public virtual void Start()
        {
            IsRunning = true;
            foreach (var l in listeners.ToArray()) l.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Android.OS.Looper.MainLooper.Post(End);
        }

        public virtual void Cancel()
        {
            if (!IsRunning) return;
            foreach (var l in listeners.ToArray()) l.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            End();
        }

        public virtual void End()
        {
            if (!IsRunning) return;
            IsRunning = false;
            OnEnd();
            foreach (var l in listeners.ToArray()) l.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnEnd() { }

        public partial interface IAnimatorListener : Android.Runtime.IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    public partial class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public AnimatorListenerAdapter() { }
        protected AnimatorListenerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnAnimationCancel(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
        public virtual void OnAnimationRepeat(Animator animation) { }
        public virtual void OnAnimationStart(Animator animation) { }
    }

    public partial class ValueAnimator : Animator
    {
        private float[] floats = new float[0];
        private int[] ints = new int[0];
        public const int Infinite = -1;
        public Java.Lang.Object AnimatedValue { get; private set; }
        public int RepeatCount { get; set; }
        public float AnimatedFraction { get; private set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        /// <summary>
        /// Update listeners get a single call from OnEnd with fraction 1 and the last value, unlike
        /// Android, which calls them every frame.
        /// </summary>
        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { floats = values };
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { ints = values };
        public static ValueAnimator OfArgb(params int[] values) => new ValueAnimator { ints = values };
        public void AddUpdateListener(IAnimatorUpdateListener listener) => updateListeners.Add(listener);
        private readonly System.Collections.Generic.List<IAnimatorUpdateListener> updateListeners = new System.Collections.Generic.List<IAnimatorUpdateListener>();
        public override Animator SetDuration(long duration) { Duration = duration; return this; }

        internal override void OnEnd()
        {
            AnimatedFraction = 1;
            if (floats.Length > 0) AnimatedValue = new Java.Lang.Float(floats[floats.Length - 1]);
            else if (ints.Length > 0) AnimatedValue = ints[ints.Length - 1];
            foreach (var l in updateListeners.ToArray()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public partial interface IAnimatorUpdateListener : Android.Runtime.IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public partial class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    public partial class ObjectAnimator : ValueAnimator
    {
        /// <summary>
        /// Target, property name and values are ignored, so the target property never changes and
        /// AnimatedValue stays null, unlike Android.
        /// </summary>
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator();
        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) => new ObjectAnimator();
        public static ObjectAnimator OfPropertyValuesHolder(Java.Lang.Object target, params PropertyValuesHolder[] values) => new ObjectAnimator();
        public static ObjectAnimator OfArgb(Java.Lang.Object target, string propertyName, params int[] values) => new ObjectAnimator();
    }

    public partial class AnimatorSet : Animator
    {
        /// <summary>
        /// The items are ignored, so starting the set does not start its children, unlike Android.
        /// </summary>
        public void PlayTogether(params Animator[] items) { }
        public void PlayTogether(System.Collections.Generic.ICollection<Animator> items) { }
        public void PlaySequentially(params Animator[] items) { }
    }
}
