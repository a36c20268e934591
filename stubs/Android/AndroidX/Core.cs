// Stand-in for AndroidX.Core (ContextCompat, ActivityCompat, ViewCompat, WindowInsetsCompat, TextViewCompat,
// DrawableCompat, ImageViewCompat, ObjectsCompat, notifications, FileProvider, NestedScrollView) and Android.App's
// ActivityManager and KeyguardManager: thin helpers over the framework stand-in.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Content
{
    public static partial class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, null).ToArgb();
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, null);
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id, null);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => new MainExecutor();
        /// <summary>
        /// Unlike the real ContextCompat, which starts a foreground service on newer platform
        /// levels, this stub always calls StartService.
        /// </summary>
        public static void StartForegroundService(Context context, Intent intent) => context.StartService(intent);
        /// <summary>
        /// The options bundle is ignored here, while the real helper passes it on to the activity
        /// launch.
        /// </summary>
        public static void StartActivity(Context context, Intent intent, Bundle options) => context.StartActivity(intent);

        private sealed class MainExecutor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
        {
            public void Execute(Java.Lang.IRunnable command) => Looper.MainLooper.Post(command.Run);
        }
    }

    public partial class FileProvider : ContentProvider
    {
        /// <summary>
        /// The real FileProvider maps the file through the path roots configured for the authority
        /// and throws when the file lies outside them. This stub never checks and just appends the
        /// escaped absolute path to the authority.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(file.AbsolutePath));
    }
}

namespace Android.Content
{
    public abstract partial class ContentProvider : Java.Lang.Object
    {
    }
}

namespace AndroidX.Core.App
{
    public static partial class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        /// <summary>
        /// The real call answers from the user's earlier denials of the permission; this stub
        /// always returns false.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
        public static void FinishAffinity(Activity activity) => activity.FinishAffinity();
        public static void StartActivityForResult(Activity activity, Intent intent, int requestCode, Bundle options) => activity.StartActivityForResult(intent, requestCode);
    }

    public partial class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const int DefaultAll = -1;
        public const int BadgeIconSmall = 1;
        public const int BadgeIconNone = 0;

        public partial class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            /// <summary>
            /// Only the title, text, auto-cancel, content intent and channel reach the
            /// notification. This setter and the other setters that just return this drop their
            /// values, unlike the real builder, which stores them.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetStyle(Style style) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            public Builder SetDefaults(int defaults) => this;
            public Builder SetBadgeIconType(int icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetNumber(int number) => this;
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => this;
            public Builder SetVibrate(long[] pattern) => this;
            /// <summary>
            /// Every Build call hands back the same Notification instance, so later setter calls
            /// still change notifications built earlier; the real builder creates a new
            /// notification on each build.
            /// </summary>
            public Notification Build() => notification;
        }

        public abstract partial class Style : Java.Lang.Object
        {
        }

        public partial class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
            public BigTextStyle SetBigContentTitle(string title) => this;
        }
    }

    public partial class NotificationManagerCompat : Java.Lang.Object
    {
        public const int ImportanceDefault = 3;
        public const int ImportanceHigh = 4;

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        /// <summary>
        /// The real call reflects the user's notification settings; this stub always reports true.
        /// </summary>
        public bool AreNotificationsEnabled() => true;

        public void Notify(int id, Notification notification) => ActivityThread.Notify(id, notification);

        public void Notify(string tag, int id, Notification notification) => ActivityThread.Notify(id, notification, tag);

        public void Cancel(int id) => ActivityThread.Cancel(id);

        public void CancelAll() => ActivityThread.Cancel(null);

        /// <summary>
        /// Channels are not recorded anywhere, while the real call registers them on platform
        /// levels that support channels.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    public partial class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context context;
        private readonly System.Collections.Generic.List<Intent> intents = new System.Collections.Generic.List<Intent>();

        private TaskStackBuilder(Context context) { this.context = context; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);
        public TaskStackBuilder AddNextIntent(Intent nextIntent) { intents.Add(nextIntent); return this; }
        /// <summary>
        /// Parent activities declared for the target are not added, unlike the real method, which
        /// pushes them ahead of the intent.
        /// </summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent) => AddNextIntent(nextIntent);
        /// <summary>
        /// Only the last intent added, or null if none, goes into the pending intent. The real
        /// builder wraps the whole stack, so going back does not pass through the earlier intents
        /// here.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags) => PendingIntent.GetActivity(context, requestCode, intents.LastOrDefault(), flags);
        public void StartActivities() { foreach (var i in intents) context.StartActivity(i); }
    }
}

namespace Android.App
{
    public partial class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public bool AutoCancel { get; set; }
        internal (string Tag, int Id) Key { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
        Mutable = 33554432,
    }

    public partial class PendingIntent : Java.Lang.Object
    {
        private bool broadcast;
        public Intent Intent { get; private set; }
        /// <summary>
        /// The request code and flags are ignored and a new object comes back on every call. The
        /// real method can return null for NoCreate and updates or replaces a matching pending
        /// intent for UpdateCurrent or CancelCurrent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent, broadcast = true };
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
        public void Send() => Send(Application.Context, Result.Ok, null);

        public void Send(Context context, Result code, Intent intent)
        {
            if (broadcast) (context ?? Application.Context).SendBroadcast(Intent);
            else ActivityThread.StartActivity(Application.Context, Intent, -1, null);
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1,
    }

    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Cached = 400,
        Gone = 1000,
    }

    public partial class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// The app is in the foreground while one of its activities is started or resumed, visible while one is only
        /// paused, and cached when all are stopped (the home key, another app) or none runs.
        /// </summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            var states = ActivityThread.Stack.ToArray().Select(a => a.State).ToList();
            outState.Importance = states.Any(s => s == ActivityState.Started || s == ActivityState.Resumed) ? Importance.Foreground
                : states.Contains(ActivityState.Paused) ? Importance.Visible : Importance.Cached;
        }

        public partial class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    public partial class KeyguardManager : Java.Lang.Object
    {
        /// <summary>
        /// Always true here, whatever lock is set; the real property depends on the device's lock
        /// screen setup.
        /// </summary>
        public bool IsKeyguardSecure => true;
        public Intent CreateConfirmDeviceCredentialIntent(string title, string description) => new Intent("android.app.action.CONFIRM_DEVICE_CREDENTIAL").PutExtra("android.app.extra.TITLE", title).PutExtra("android.app.extra.DESCRIPTION", description);
    }

    public enum PopBackStackFlags
    {
        None = 0,
        Inclusive = 1,
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public int LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool CanBypassDnd { get; private set; }
        public long[] VibrationPattern { get; private set; }
        public Android.Net.Uri Sound { get; private set; }
        public void SetBypassDnd(bool bypassDnd) => CanBypassDnd = bypassDnd;
        public void SetVibrationPattern(long[] vibrationPattern) => VibrationPattern = vibrationPattern;
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
        public void EnableLights(bool lights) { }
        public void EnableVibration(bool vibration) { }
        public void SetShowBadge(bool showBadge) { }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) => ActivityThread.Notify(id, notification);
        public void Cancel(int id) => ActivityThread.Cancel(id);
        public void CancelAll() => ActivityThread.Cancel(null);
        public bool AreNotificationsEnabled() => true;
    }

    public static partial class ActivityThread
    {
        /// <summary>The notifications shown, oldest first: one posted under the tag and id of another takes its place.</summary>
        public static readonly System.Collections.Generic.List<Notification> Notifications = new System.Collections.Generic.List<Notification>();

        internal static void Notify(int id, Notification notification, string tag = null)
        {
            notification.Key = (tag, id);
            lock (Notifications)
            {
                Notifications.RemoveAll(n => n.Key == notification.Key);
                Notifications.Add(notification);
            }
        }

        /// <summary>Takes away the app's notification with this id (no tag), or all of them.</summary>
        internal static void Cancel(int? id)
        {
            lock (Notifications) Notifications.RemoveAll(n => id == null || n.Key == (null, id.Value));
        }

        /// <summary>A tap on a shown notification: its content intent is sent, and an auto-cancel one goes away.</summary>
        public static void Tap(Notification notification)
        {
            if (notification.AutoCancel) lock (Notifications) Notifications.Remove(notification);
            notification.ContentIntent?.Send();
        }
    }
}

namespace AndroidX.Core.View
{
    public partial interface IOnApplyWindowInsetsListener : Android.Runtime.IJavaObject
    {
        WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets);
    }

    public partial class WindowInsetsCompat : Java.Lang.Object
    {
        public static readonly WindowInsetsCompat Consumed = new WindowInsetsCompat();

        /// <summary>
        /// All four system window insets are zero in this stub, unlike real insets, which carry the
        /// sizes of the system bars.
        /// </summary>
        public int SystemWindowInsetTop => 0;
        public int SystemWindowInsetBottom => 0;
        public int SystemWindowInsetLeft => 0;
        public int SystemWindowInsetRight => 0;
        public bool IsConsumed => this == Consumed;
        public AndroidX.Core.Graphics.Insets GetInsets(int typeMask) => AndroidX.Core.Graphics.Insets.None;
        public AndroidX.Core.Graphics.Insets GetInsetsIgnoringVisibility(int typeMask) => AndroidX.Core.Graphics.Insets.None;
        /// <summary>
        /// The keyboard is always treated as hidden and every other inset type as shown, whatever
        /// the real window state would be.
        /// </summary>
        public bool IsVisible(int typeMask) => (typeMask & Type.Ime()) == 0;
        public WindowInsets ToWindowInsets() => new WindowInsets();
        public WindowInsetsCompat ConsumeSystemWindowInsets() => Consumed;
        public WindowInsetsCompat ReplaceSystemWindowInsets(int left, int top, int right, int bottom) => this;
        public static WindowInsetsCompat ToWindowInsetsCompat(WindowInsets insets) => new WindowInsetsCompat();
        public static WindowInsetsCompat ToWindowInsetsCompat(WindowInsets insets, Android.Views.View view) => new WindowInsetsCompat();

        public static partial class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int CaptionBar() => 4;
            public static int Ime() => 8;
            public static int SystemGestures() => 16;
            public static int DisplayCutout() => 128;
            public static int SystemBars() => 7;
        }
    }

    public static partial class ViewCompat
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.View, IOnApplyWindowInsetsListener> Listeners = new System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.View, IOnApplyWindowInsetsListener>();

        public static void SetOnApplyWindowInsetsListener(Android.Views.View v, IOnApplyWindowInsetsListener listener)
        {
            Listeners.Remove(v);
            if (listener != null) Listeners.Add(v, listener);
        }

        public static WindowInsetsCompat DispatchApplyWindowInsets(Android.Views.View view, WindowInsetsCompat insets) =>
            Listeners.TryGetValue(view, out var l) ? l.OnApplyWindowInsets(view, insets) : insets;

        /// <summary>
        /// Nothing is dispatched here. A listener set above runs only when
        /// DispatchApplyWindowInsets is called, whereas the real call triggers a new inset pass.
        /// </summary>
        public static void RequestApplyInsets(Android.Views.View view) { }
        public static int GenerateViewId() => Android.Views.View.GenerateViewId();
        public static bool IsLaidOut(Android.Views.View view) => view.IsLaidOut;
        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;
        public static string GetTransitionName(Android.Views.View view) => view.TransitionName;
        public static void SetTransitionName(Android.Views.View view, string transitionName) => view.TransitionName = transitionName;
        public static bool GetFitsSystemWindows(Android.Views.View view) => view.FitsSystemWindows;
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
        public static void SetAccessibilityDelegate(Android.Views.View v, AccessibilityDelegateCompat d) { }
        public static void SetImportantForAccessibility(Android.Views.View view, int mode) => view.ImportantForAccessibility = (ImportantForAccessibility)mode;
        public static void SetAccessibilityHeading(Android.Views.View view, bool isHeading) { }
        public static void SetBackgroundTintList(Android.Views.View view, Android.Content.Res.ColorStateList tintList) => view.BackgroundTintList = tintList;
        public static void SetNestedScrollingEnabled(Android.Views.View view, bool enabled) { }
        public static WindowInsetsCompat GetRootWindowInsets(Android.Views.View view) => new WindowInsetsCompat();
    }

    public partial class AccessibilityDelegateCompat : Java.Lang.Object
    {
        public virtual void OnInitializeAccessibilityNodeInfo(Android.Views.View host, AndroidX.Core.View.Accessibility.AccessibilityNodeInfoCompat info) { }
    }

    public static partial class WindowCompat
    {
        public static void SetDecorFitsSystemWindows(Window window, bool decorFitsSystemWindows) { }
        public static WindowInsetsControllerCompat GetInsetsController(Window window, Android.Views.View view) => new WindowInsetsControllerCompat();
    }

    public partial class WindowInsetsControllerCompat : Java.Lang.Object
    {
        public const int BehaviorShowBarsBySwipe = 1;
        public const int BehaviorShowTransientBarsBySwipe = 2;
        public bool AppearanceLightStatusBars { get; set; }
        public bool AppearanceLightNavigationBars { get; set; }
        public int SystemBarsBehavior { get; set; }
        public void Hide(int types) { }
        public void Show(int types) { }
    }
}

namespace AndroidX.Core.View.Accessibility
{
    public partial class AccessibilityNodeInfoCompat : Java.Lang.Object
    {
        public string ContentDescription { get; set; }
        public string ClassName { get; set; }
        public bool Heading { get; set; }
        public bool Clickable { get; set; }
        public void AddAction(AccessibilityActionCompat action) { }

        public partial class AccessibilityActionCompat : Java.Lang.Object
        {
            public AccessibilityActionCompat(int actionId, string label) { }
        }
    }
}

namespace AndroidX.Core.Graphics
{
    public partial class Insets : Java.Lang.Object
    {
        public static readonly Insets None = new Insets();
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public static Insets Of(int left, int top, int right, int bottom) => new Insets { Left = left, Top = top, Right = right, Bottom = bottom };
    }

    public static partial class ColorUtils
    {
        /// <summary>
        /// The real helper throws for an alpha outside 0 to 255. Here a larger alpha is shifted
        /// past bit 31 without any check.
        /// </summary>
        public static int SetAlphaComponent(int color, int alpha) => (color & 0x00ffffff) | (alpha << 24);
        /// <summary>
        /// The real helper first linearizes each sRGB component before weighting it. This stub
        /// weights the raw 0 to 255 values, so pure mid-grey 128 gives about 0.50 rather than about
        /// 0.22.
        /// </summary>
        public static double CalculateLuminance(int color) => (Android.Graphics.Color.GetRedComponent(color) * 0.2126 + Android.Graphics.Color.GetGreenComponent(color) * 0.7152 + Android.Graphics.Color.GetBlueComponent(color) * 0.0722) / 255.0;
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static partial class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable?.SetTint(tint);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, Android.Content.Res.ColorStateList tint) => drawable?.SetTintList(tint);
    }
}

namespace AndroidX.Core.Util
{
    public static partial class ObjectsCompat
    {
        public static bool Equals(Java.Lang.Object a, Java.Lang.Object b) => object.Equals(a, b);
        /// <summary>
        /// Seeding with 17 gives values that differ from Java's array hash, which starts at 1. For
        /// example, a single null gives 527 here but 31 in Java.
        /// </summary>
        public static int Hash(params Java.Lang.Object[] values) => values.Aggregate(17, (h, v) => h * 31 + (v?.GetHashCode() ?? 0));
    }
}

namespace AndroidX.Core.Text
{
    public static partial class HtmlCompat
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;
        public static Android.Text.ISpanned FromHtml(string source, int flags) => Android.Text.Html.FromHtml(source, (Android.Text.FromHtmlOptions)flags);
    }
}

namespace AndroidX.Core.Widget
{
    public static partial class TextViewCompat
    {
        public static void SetTextAppearance(TextView textView, int resId) => textView.SetTextAppearance(resId);
        public static void SetAutoSizeTextTypeWithDefaults(TextView textView, int autoSizeTextType) { }
        public static void SetCompoundDrawableTintList(TextView textView, Android.Content.Res.ColorStateList tint) { }
    }

    public static partial class ImageViewCompat
    {
        public static void SetImageTintList(ImageView view, Android.Content.Res.ColorStateList tintList) => view.ImageTintList = tintList;
    }

    public static partial class CompoundButtonCompat
    {
        public static void SetButtonTintList(CompoundButton button, Android.Content.Res.ColorStateList tint) => button.ButtonTintList = tint;
    }

    public partial class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected NestedScrollView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public bool SmoothScrollingEnabled { get; set; }
        public bool FillViewport { get; set; }
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        public void SetOnScrollChangeListener(IOnScrollChangeListener listener) => scrollListener = listener;
        private IOnScrollChangeListener scrollListener;

        /// <summary>
        /// The real NestedScrollView clamps the target to its content's scroll range; this stub
        /// stores any x and y as given. Both the listener and the event fire even when the position
        /// does not change.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            scrollListener?.OnScrollChange(this, x, y, oldX, oldY);
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, x, y, oldX, oldY));
        }

        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        /// <summary>
        /// The view does not move, unlike the real method, which scrolls to the top or bottom, and
        /// the result is always true.
        /// </summary>
        public bool FullScroll(int direction) => true;

        public partial interface IOnScrollChangeListener : Android.Runtime.IJavaObject
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }

        public partial class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY) { V = v; ScrollX = scrollX; ScrollY = scrollY; OldScrollX = oldScrollX; OldScrollY = oldScrollY; }
            public NestedScrollView V { get; }
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
        }
    }
}

namespace AndroidX.Core.App
{
    /// <summary>Runs enqueued work on the thread pool, one job after another.</summary>
    public abstract partial class JobIntentService : Android.App.Service
    {
        private static readonly object Gate = new object();

        protected JobIntentService() { }
        protected JobIntentService(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected abstract void OnHandleWork(Intent intent);

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) => EnqueueWork(context, cls.Type, jobId, work);

        /// <summary>
        /// The real class feeds queued work to one service instance on a background thread and lets
        /// failures surface. Here each job gets a fresh instance with its own OnCreate and
        /// OnDestroy calls, one shared lock runs jobs of all service types one at a time, and
        /// exceptions are only written to the error stream.
        /// </summary>
        public static void EnqueueWork(Context context, Type type, int jobId, Intent work) => System.Threading.Tasks.Task.Run(() =>
        {
            lock (Gate)
            {
                try
                {
                    var service = (JobIntentService)Activator.CreateInstance(type, true);
                    service.Attach(context.ApplicationContext ?? context);
                    service.OnCreate();
                    service.OnHandleWork(work);
                    service.OnDestroy();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("JobIntentService " + type.Name + " failed: " + e);
                }
            }
        });
    }

    public abstract partial class SharedElementCallback : Java.Lang.Object
    {
        protected SharedElementCallback() { }
        protected SharedElementCallback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnMapSharedElements(System.Collections.Generic.IList<string> names, System.Collections.Generic.IDictionary<string, Android.Views.View> sharedElements) { }
        public virtual void OnSharedElementStart(System.Collections.Generic.IList<string> sharedElementNames, System.Collections.Generic.IList<Android.Views.View> sharedElements, System.Collections.Generic.IList<Android.Views.View> sharedElementSnapshots) { }
        public virtual void OnSharedElementEnd(System.Collections.Generic.IList<string> sharedElementNames, System.Collections.Generic.IList<Android.Views.View> sharedElements, System.Collections.Generic.IList<Android.Views.View> sharedElementSnapshots) { }
    }
}

namespace Android.App
{
    public abstract partial class Service : Android.Content.ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;
        public virtual Android.OS.IBinder OnBind(Intent intent) => null;
        public void StopSelf() { }
        /// <summary>
        /// Foreground state and its notification are not recorded, and StopSelf above does nothing
        /// either, unlike the real service calls.
        /// </summary>
        public void StartForeground(int id, Notification notification) { }
        public void StopForeground(bool removeNotification) { }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static partial class ResourcesCompat
    {
        /// <summary>
        /// The font resource id is ignored and the default typeface is returned, while the real
        /// call loads the font resource.
        /// </summary>
        public static Android.Graphics.Typeface GetFont(Context context, int id) => Android.Graphics.Typeface.Default;
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id, theme).ToArgb();
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);
    }
}

namespace AndroidX.Core.Content.PM
{
    public static partial class PackageInfoCompat
    {
        public static long GetLongVersionCode(PackageInfo info) => info.LongVersionCode;
    }
}

namespace AndroidX.Core.Location
{
    public static partial class LocationManagerCompat
    {
        public static bool IsLocationEnabled(Android.Locations.LocationManager locationManager) => locationManager.IsLocationEnabled;
    }
}
