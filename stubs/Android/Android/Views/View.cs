// Stand-in for Android.Views.View and ViewGroup: a view keeps its id, visibility, enabled/selected state, tag,
// listeners and children in memory; nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        NoHideDescendants = 4,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }

    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
        Start = 8388611,
        End = 8388613,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119,
    }

    public partial interface ISurfaceHolder : Android.Runtime.IJavaObject
    {
    }

    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException() { }
        public InflateException(string message) : base(message) { }
    }

    public partial interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent => (this as View)?.Parent;
    }

    public partial class View
    {
        private readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        private IOnClickListener clickListener;
        private ViewStates visibility;

        public View(Context context, IAttributeSet attrs) : this(context) { Attributes = attrs as AttributeSet; }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        /// <summary>The layout attributes this view was inflated from, if any.</summary>
        internal AttributeSet Attributes { get; set; }

        public const int NoId = -1;

        public virtual int Id { get; set; } = NoId;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasFocus => IsFocused;
        public virtual float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float TranslationZ { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float Rotation { get; set; }
        public float Elevation { get; set; }
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        /// <summary>
        /// Returns only TranslationX, and SetX stores x there; on Android X is Left plus
        /// TranslationX.
        /// </summary>
        public float GetX() => TranslationX;
        public float GetY() => TranslationY;
        public virtual void SetX(float x) => TranslationX = x;
        public virtual void SetY(float y) => TranslationY = y;
        public Java.Lang.Object Tag { get; set; }
        public virtual string ContentDescription { get; set; }
        public ImportantForAccessibility ImportantForAccessibility { get; set; }
        public bool ClipToOutline { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        public int MinimumHeight { get; set; }
        public int MinimumWidth { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        /// <summary>
        /// Always maps to left and right padding, unlike Android, which swaps them in right-to-left
        /// layouts.
        /// </summary>
        public int PaddingStart => PaddingLeft;
        public int PaddingEnd => PaddingRight;
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public Drawable Background { get; set; }
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
        public Drawable Foreground { get; set; }
        public GravityFlags ForegroundGravity { get; set; }
        public void SetForegroundGravity(GravityFlags gravity) => ForegroundGravity = gravity;
        public TextAlignment TextAlignment { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public string TransitionName { get; set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public bool SoundEffectsEnabled { get; set; } = true;
        public bool HapticFeedbackEnabled { get; set; } = true;
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public bool FitsSystemWindows { get; set; }
        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;
        public bool IsAttachedToWindow => RootView is ViewGroup root && root.IsWindowRoot;
        public virtual bool IsShown => Visibility == ViewStates.Visible && (Parent is not View p || p.IsShown);
        public bool IsLaidOut => IsAttachedToWindow;
        public bool HasOnClickListeners => clickListener != null || ClickHandlers != null;
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public IOnApplyWindowInsetsListener ApplyWindowInsetsListener { get; set; }
        public Android.Views.Accessibility.AccessibilityDelegate AccessibilityDelegate { get; set; }

        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p) v = p;
                return v;
            }
        }

        private EventHandler ClickHandlers;

        public event EventHandler Click
        {
            add { ClickHandlers += value; Clickable = true; }
            remove { ClickHandlers -= value; }
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler ViewAttachedToWindow;

        public event EventHandler ViewDetachedFromWindow;

        public void SetOnClickListener(IOnClickListener listener) { clickListener = listener; Clickable = listener != null || Clickable; }

        /// <summary>
        /// Long-click and touch listeners are dropped; PerformLongClick only raises the LongClick
        /// event, and DispatchTouchEvent never reaches a touch listener.
        /// </summary>
        public void SetOnLongClickListener(IOnLongClickListener listener) { }

        public void SetOnTouchListener(IOnTouchListener listener) { }

        public virtual bool PerformClick()
        {
            if (clickListener == null && ClickHandlers == null) return false;
            clickListener?.OnClick(this);
            ClickHandlers?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool CallOnClick() => PerformClick();

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null;
        }

        /// <summary>
        /// Takes focus even when the view is not focusable and leaves other views focused, unlike
        /// Android, which checks focusability and moves focus.
        /// </summary>
        public bool RequestFocus()
        {
            if (IsFocused) return true;
            IsFocused = true;
            focusListener?.OnFocusChange(this, true);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            focusListener?.OnFocusChange(this, false);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var v) ? v : null;

        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        public T RequireViewById<T>(int id) where T : View => FindViewById<T>(id) ?? throw new InvalidOperationException("ID does not reference a View inside this View");

        public View FindViewWithTag(Java.Lang.Object tag) => Walk().FirstOrDefault(v => Equals(v.Tag, tag));

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>This view and all its descendants, depth first.</summary>
        public virtual IEnumerable<View> Walk()
        {
            yield return this;
        }

        public bool Post(Action action) { Android.OS.Looper.MainLooper.Post(action); return true; }

        public bool Post(Java.Lang.IRunnable action) => Post(action.Run);

        public bool PostDelayed(Action action, long delayMillis) { Android.OS.Looper.MainLooper.PostDelayed(action, delayMillis, action); return true; }

        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { Android.OS.Looper.MainLooper.PostDelayed(action.Run, delayMillis, action); return true; }

        public bool RemoveCallbacks(Action action) { Android.OS.Looper.MainLooper.RemoveDelayed((w, t) => Equals(t, action)); return true; }

        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

        public void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = new ColorDrawable { ResourceId = resid };

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;

        public void SetMinimumHeight(int height) => MinimumHeight = height;

        public void SetMinimumWidth(int width) => MinimumWidth = width;

        public void Invalidate() { }

        public void PostInvalidate() { }

        public void PostInvalidateOnAnimation() { }

        public bool GetLocalVisibleRect(Android.Graphics.Rect r) { r.Set(0, 0, Width, Height); return IsShown; }

        /// <summary>
        /// Reports a fixed frame whatever the device or window, unlike Android.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Android.Graphics.Rect outRect) => outRect.Set(0, 0, 1080, 2340);

        public void GetDrawingRect(Android.Graphics.Rect outRect) => outRect.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);

        public View FindFocus() => Walk().FirstOrDefault(v => v.IsFocused);

        public IList<View> Touchables => Walk().Where(v => v.Clickable || v.HasOnClickListeners).ToList();

        public bool ScreenReaderFocusable { get; set; }

        public void SetFitsSystemWindows(bool fitSystemWindows) => FitsSystemWindows = fitSystemWindows;

        public void SetOnFocusChangeListener(IOnFocusChangeListener listener) => focusListener = listener;

        private IOnFocusChangeListener focusListener;

        public void RequestLayout() { }

        public void ForceLayout() { }

        /// <summary>
        /// Measure does not call OnMeasure and Layout does not call OnLayout or OnSizeChanged,
        /// unlike Android; Layout only stores the bounds.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }

        public void Layout(int l, int t, int r, int b) { Left = l; Top = t; Width = r - l; Height = b - t; }

        public void BringToFront() { }

        public void SendAccessibilityEvent(Android.Views.Accessibility.EventTypes eventType) { }

        public void AnnounceForAccessibility(string text) { }

        public void PerformHapticFeedback(FeedbackConstants feedbackConstant) { }

        /// <summary>
        /// Uses this view's Left and Top only, without its ancestors' offsets that Android adds.
        /// </summary>
        public void GetLocationOnScreen(int[] location) { location[0] = Left; location[1] = Top; }

        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

        public bool GetGlobalVisibleRect(Android.Graphics.Rect r) { r.Set(Left, Top, Right, Bottom); return IsShown; }

        public void GetHitRect(Android.Graphics.Rect r) => r.Set(Left, Top, Right, Bottom);

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public void ClearAnimation() => Animation = null;

        public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; animation?.RunOn(this); }

        public WindowInsets DispatchApplyWindowInsets(WindowInsets insets) => insets;

        public WindowInsets OnApplyWindowInsets(WindowInsets insets) => insets;

        public void RequestApplyInsets() { }

        public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener) => ApplyWindowInsetsListener = listener;

        public virtual void OnViewAdded() { }

        internal void NotifyAttached(bool attached)
        {
            if (attached)
            {
                OnAttachedToWindow();
                ViewAttachedToWindow?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnDetachedFromWindow();
                ViewDetachedFromWindow?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnAttachedToWindow() { }

        protected virtual void OnDetachedFromWindow() { }

        protected internal virtual void OnFinishInflate() { }

        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }

        /// <summary>
        /// Only calls OnDraw; Android also draws the background, children and foreground.
        /// </summary>
        public virtual void Draw(Android.Graphics.Canvas canvas) => OnDraw(canvas);

        public virtual void OnDrawForeground(Android.Graphics.Canvas canvas) { }

        protected virtual void DispatchDraw(Android.Graphics.Canvas canvas) { }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { Width = measuredWidth; Height = measuredHeight; }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }

        protected virtual void OnFocusChanged(bool gainFocus, Android.Widget.FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect) { }

        public virtual void OnWindowFocusChanged(bool hasWindowFocus) { }

        public partial interface IOnClickListener : Android.Runtime.IJavaObject
        {
            void OnClick(View v);
        }

        public partial interface IOnApplyWindowInsetsListener : Android.Runtime.IJavaObject
        {
            WindowInsets OnApplyWindowInsets(View v, WindowInsets insets);
        }

        public static View Inflate(Android.Content.Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public partial interface IOnLongClickListener : Android.Runtime.IJavaObject
        {
            bool OnLongClick(View v);
        }

        public partial interface IOnTouchListener : Android.Runtime.IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public partial interface IOnFocusChangeListener : Android.Runtime.IJavaObject
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public partial class LayoutChangeEventArgs : EventArgs
        {
        }

        public static int GenerateViewId() => Android.Content.Res.ResourceTable.NewId();

        public partial class MeasureSpec
        {
            /// <summary>
            /// The mode is dropped and GetMode always answers Exactly, unlike Android, which packs
            /// the mode into the spec's top bits.
            /// </summary>
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size;
            public static int GetSize(int measureSpec) => measureSpec;
            public static MeasureSpecMode GetMode(int measureSpec) => MeasureSpecMode.Exactly;
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public enum FeedbackConstants
    {
        LongPress = 0,
        VirtualKey = 1,
        KeyboardTap = 3,
        ContextClick = 6,
        Confirm = 16,
        Reject = 17,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LightNavigationBar = 16,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096,
        LightStatusBar = 8192,
    }


    public partial class WindowInsets : Java.Lang.Object
    {
        /// <summary>
        /// Insets are always zero here.
        /// </summary>
        public int SystemWindowInsetTop => 0;
        public int SystemWindowInsetBottom => 0;
        public int SystemWindowInsetLeft => 0;
        public int SystemWindowInsetRight => 0;
    }

    public partial class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        public float GetX() => 0;
        public float GetY() => 0;
        public float RawX => 0;
        public float RawY => 0;
        public long EventTime => Environment.TickCount64;
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Pointer2Down = 261,
        Pointer2Up = 262,
        Mask = 255,
    }

    public partial class ViewTreeObserver : Java.Lang.Object
    {
        public bool IsAlive => true;

        public event EventHandler GlobalLayout;

        public event EventHandler<PreDrawEventArgs> PreDraw;

        public event EventHandler ScrollChanged;

        /// <summary>
        /// Listeners are ignored and none of these events is ever raised, unlike Android.
        /// </summary>
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) { }

        public void AddOnPreDrawListener(IOnPreDrawListener listener) { }

        public void RemoveOnPreDrawListener(IOnPreDrawListener listener) { }

        public partial interface IOnGlobalLayoutListener : Android.Runtime.IJavaObject
        {
            void OnGlobalLayout();
        }

        public partial interface IOnPreDrawListener : Android.Runtime.IJavaObject
        {
            bool OnPreDraw();
        }

        public partial class PreDrawEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }
    }

    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;
        private Action endAction;
        private Action startAction;

        private bool ran;

        /// <summary>
        /// Property setters below apply their values at once, and the start and end actions run
        /// together on the next posted callback; the ran flag keeps a later Start from running them
        /// again, unlike Android, which animates over the duration.
        /// </summary>
        internal ViewPropertyAnimator(View view) { this.view = view; view.Post(Run); }

        private void Run()
        {
            if (ran) return;
            ran = true;
            startAction?.Invoke();
            endAction?.Invoke();
        }

        public ViewPropertyAnimator Alpha(float value) { view.Alpha = value; return this; }
        public ViewPropertyAnimator AlphaBy(float value) { view.Alpha += value; return this; }
        public ViewPropertyAnimator TranslationX(float value) { view.TranslationX = value; return this; }
        public ViewPropertyAnimator TranslationY(float value) { view.TranslationY = value; return this; }
        public ViewPropertyAnimator TranslationYBy(float value) { view.TranslationY += value; return this; }
        public ViewPropertyAnimator TranslationXBy(float value) { view.TranslationX += value; return this; }
        public ViewPropertyAnimator ScaleX(float value) { view.ScaleX = value; return this; }
        public ViewPropertyAnimator ScaleY(float value) { view.ScaleY = value; return this; }
        public ViewPropertyAnimator Rotation(float value) { view.Rotation = value; return this; }
        public ViewPropertyAnimator X(float value) { view.TranslationX = value; return this; }
        public ViewPropertyAnimator Y(float value) { view.TranslationY = value; return this; }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetStartDelay(long delay) => this;
        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;
        /// <summary>
        /// Calls OnAnimationEnd immediately with a null animator and never OnAnimationStart, unlike
        /// Android.
        /// </summary>
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener) { listener?.OnAnimationEnd(null); return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { endAction = runnable.Run; return this; }
        public ViewPropertyAnimator WithEndAction(Action action) { endAction = action; return this; }
        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable) { startAction = runnable.Run; return this; }
        public void Start() => view.Post(Run);
        public void Cancel() { }
    }
}
