// Stand-in for Android.App.Application and Activity: lifecycle virtuals, content view, intents, results,
// permissions (all granted) and the window; the ActivityThread drives them on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    [Flags]
    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public partial class Application
    {
        private readonly List<IActivityLifecycleCallbacks> lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The device's data folder (shared preferences, secure storage, files); set by the device at start.</summary>
        public static string DataDirectory { get; set; } = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), ".device", "data");

        /// <summary>The server address the device was started with (--server), for the app's configuration.</summary>
        public static string ServerUrl { get; set; }

        /// <summary>The package name from the manifest.</summary>
        public static string PackageNameValue { get; set; } = "app";

        public static Context Context { get; internal set; }

        public static System.Threading.SynchronizationContext SynchronizationContext { get; internal set; }

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public virtual void OnLowMemory() { }

        public virtual void OnTrimMemory(TrimMemory level) { }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (lifecycleCallbacks) lifecycleCallbacks.Add(callback); }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (lifecycleCallbacks) lifecycleCallbacks.Remove(callback); }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] copy;
            lock (lifecycleCallbacks) copy = lifecycleCallbacks.ToArray();
            foreach (var c in copy) call(c);
        }

        public partial interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivityPostCreated(Activity activity, Bundle savedInstanceState) { }
            void OnActivityPostDestroyed(Activity activity) { }
            void OnActivityPostPaused(Activity activity) { }
            void OnActivityPostResumed(Activity activity) { }
            void OnActivityPostSaveInstanceState(Activity activity, Bundle outState) { }
            void OnActivityPostStarted(Activity activity) { }
            void OnActivityPostStopped(Activity activity) { }
            void OnActivityPreCreated(Activity activity, Bundle savedInstanceState) { }
            void OnActivityPreDestroyed(Activity activity) { }
            void OnActivityPrePaused(Activity activity) { }
            void OnActivityPreResumed(Activity activity) { }
            void OnActivityPreSaveInstanceState(Activity activity, Bundle outState) { }
            void OnActivityPreStarted(Activity activity) { }
            void OnActivityPreStopped(Activity activity) { }
        }
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public partial class Activity
    {
        private Window window;
        private string title;

        public virtual Intent Intent { get; set; }

        /// <summary>Where the activity is in its lifecycle.</summary>
        public ActivityState State { get; internal set; }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        /// <summary>
        /// Always false in this stub. On Android it is true while the activity is being destroyed
        /// so it can be recreated for a configuration change.
        /// </summary>
        public bool IsChangingConfigurations => false;

        public bool IsTaskRoot => ActivityThread.Stack.FirstOrDefault() == this;

        public virtual Application Application => ActivityThread.Application;

        public Window Window => window ??= new Window(this);

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public View CurrentFocus => Window.DecorView.Walk().FirstOrDefault(v => v.IsFocused);

        public virtual string Title { get => title; set => title = value; }

        public Java.Lang.ICharSequence TitleFormatted { get => new Android.Text.SpannableString(title); set => title = value?.ToString(); }

        public ComponentName ComponentName => new ComponentName(this, GetType());

        /// <summary>
        /// Always null in this stub; Android returns the parent activity when this activity is
        /// embedded in another.
        /// </summary>
        public Activity Parent => null;

        public virtual Activity CallingActivity => ResultTo;

        public ScreenOrientation RequestedOrientation { get; set; }

        public override Context ApplicationContext => Application.Context;

        internal Activity ResultTo { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
            ActivityThread.Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnStart()
        {
            ActivityThread.Application?.Dispatch(c => c.OnActivityStarted(this));
            AndroidX.Lifecycle.ProcessLifecycleOwner.ActivityStarted();
        }

        protected internal virtual void OnRestart() { }

        protected internal virtual void OnResume() => ActivityThread.Application?.Dispatch(c => c.OnActivityResumed(this));

        protected internal virtual void OnPostResume() { }

        protected internal virtual void OnPause() => ActivityThread.Application?.Dispatch(c => c.OnActivityPaused(this));

        protected internal virtual void OnStop()
        {
            ActivityThread.Application?.Dispatch(c => c.OnActivityStopped(this));
            AndroidX.Lifecycle.ProcessLifecycleOwner.ActivityStopped();
        }

        protected internal virtual void OnDestroy() => ActivityThread.Application?.Dispatch(c => c.OnActivityDestroyed(this));

        protected internal virtual void OnSaveInstanceState(Bundle outState) => ActivityThread.Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));

        protected internal virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }

        protected internal virtual void OnNewIntent(Intent intent) { }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        protected internal virtual void OnUserLeaveHint() { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public virtual void OnUserInteraction() { }

        public virtual void OnAttachedToWindow() { }

        public virtual void OnLowMemory() { }

        public virtual void OnTrimMemory(TrimMemory level) { }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>
        /// Returns false without passing the event anywhere. Android instead dispatches it through
        /// the window's views and then to OnTouchEvent.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;

        /// <summary>
        /// Key events likewise go nowhere here and report false, unlike Android, which dispatches
        /// them through the window.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        public virtual void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
            OnContentChanged();
        }

        public virtual void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view);
            OnContentChanged();
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            SetContentView(view);
        }

        public virtual void OnContentChanged() { }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T RequireViewById<T>(int id) where T : View => FindViewById<T>(id) ?? throw new InvalidOperationException("ID does not reference a View inside this Activity");

        public void SetTitle(int titleId) => Title = GetString(titleId);

        public override void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent, -1, this);

        /// <summary>
        /// The options bundle is dropped here; Android applies it, for example to set transition
        /// animations.
        /// </summary>
        public override void StartActivity(Intent intent, Bundle options) => StartActivity(intent);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivity(this, intent, requestCode, this);

        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) => StartActivityForResult(intent, requestCode);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public virtual void Finish() => ActivityThread.Finish(this);

        public void FinishActivity(int requestCode)
        {
            foreach (var a in ActivityThread.Stack.ToList()) if (a.ResultTo == this && a.RequestCode == requestCode) a.Finish();
        }

        public void FinishAffinity() { foreach (var a in ActivityThread.Stack.ToList()) a.Finish(); }

        // As Android's: the whole task goes only when this activity is its root; else this activity alone finishes.
        public void FinishAndRemoveTask() { if (ActivityThread.Stack.FirstOrDefault() == this) FinishAffinity(); else Finish(); }

        public void FinishAfterTransition() => Finish();

        /// <summary>
        /// Returns true but leaves the activity in place. Android moves the task to the back and
        /// returns whether it did so.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => true;

        public void Recreate() => ActivityThread.Post(() => ActivityThread.Recreate(this));

        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        /// <summary>
        /// Always reports the feature as enabled, where Android returns whether the feature is
        /// supported.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        /// <summary>
        /// Does nothing here. Android has the menu rebuilt through OnCreateOptionsMenu and
        /// OnPrepareOptionsMenu.
        /// </summary>
        public void InvalidateOptionsMenu() { }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action(); else Looper.MainLooper.Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        /// <summary>
        /// Grants every permission without asking, where Android shows the system dialog and
        /// reports the user's answers. As on Android, the result arrives later, posted rather than
        /// called at once.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityThread.Post(() =>
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

        /// <summary>
        /// Always false here; Android returns true when the user has already denied the permission
        /// once.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public override Java.Lang.Object GetSystemService(string name) => name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);
    }

    public partial interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
        WindowMetrics CurrentWindowMetrics { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        public WindowMetrics CurrentWindowMetrics { get; } = new WindowMetrics();
    }
}

namespace Android.Views
{
    public partial class WindowMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These bounds are fixed at 1080 by 2340 rather than taken from a real window. Display
        /// below reports the same fixed numbers, where Android reports the device's.
        /// </summary>
        public Android.Graphics.Rect Bounds { get; } = new Android.Graphics.Rect(0, 0, 1080, 2340);
    }

    public partial class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { outMetrics.WidthPixels = 1080; outMetrics.HeightPixels = 2340; }
        public void GetSize(Android.Graphics.Point outSize) { outSize.X = 1080; outSize.Y = 2340; }
        public int Width => 1080;
        public int Height => 2340;
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 2,
        NotFocusable = 8,
        NotTouchable = 16,
        KeepScreenOn = 128,
        LayoutNoLimits = 512,
        Fullscreen = 1024,
        Secure = 8192,
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        DrawsSystemBarBackgrounds = -2147483648,
    }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags { get; set; }
        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public float ScreenBrightness { get; set; } = -1f;
        public SoftInput SoftInputMode { get; set; }
        public int WindowAnimations { get; set; }
    }

    /// <summary>An activity's or dialog's window: a decor view holding the content frame.</summary>
    public partial class Window : Java.Lang.Object
    {
        public Window(Android.Content.Context context)
        {
            Context = context;
            Content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            var decor = new FrameLayout(context) { IsWindowRoot = true };
            decor.AddView(Content);
            DecorView = decor;
        }

        public Android.Content.Context Context { get; }
        public View DecorView { get; }
        internal FrameLayout Content { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public Android.Graphics.Color StatusBarColor { get; set; }
        public Android.Graphics.Color NavigationBarColor { get; set; }
        public View CurrentFocus => DecorView.Walk().FirstOrDefault(v => v.IsFocused);
        public IWindowInsetsController InsetsController { get; } = new WindowInsetsController();
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        /// <summary>
        /// Backgrounds are ignored here, where Android draws them behind the window's content.
        /// </summary>
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
        public void SetBackgroundDrawableResource(int resId) { }
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetDimAmount(float amount) => Attributes.DimAmount = amount;
        public void SetWindowAnimations(int resId) => Attributes.WindowAnimations = resId;
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }
        /// <summary>
        /// Ignored here, where Android enables the feature and throws if content has already been
        /// added.
        /// </summary>
        public void RequestFeature(WindowFeatures featureId) { }
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public void SetContentView(int layoutResID) { Content.RemoveAllViews(); LayoutInflater.From(Context).Inflate(layoutResID, Content, true); }
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
        ActionBar = 8,
        ContentTransitions = 12,
    }

    public partial interface IWindowInsetsController : Android.Runtime.IJavaObject
    {
        void SetSystemBarsAppearance(int appearance, int mask);
        void Hide(int types);
        void Show(int types);
    }

    internal sealed class WindowInsetsController : Java.Lang.Object, IWindowInsetsController
    {
        /// <summary>
        /// All three do nothing here, where Android changes the appearance or visibility of the
        /// system bars.
        /// </summary>
        public void SetSystemBarsAppearance(int appearance, int mask) { }
        public void Hide(int types) { }
        public void Show(int types) { }
    }
}

namespace Android.Graphics
{
    public partial class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
