// Stand-in for the smaller AndroidX libraries the app calls: Work (jobs run at once on the thread pool),
// Browser custom tabs (open in the device's browser), Biometric (a fingerprint sensor with a finger enrolled; the
// prompt is a system dialog waiting for that finger: back cancels it, its button2 is the negative button),
// Transitions (changes apply at once), Interpolator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.Work
{
    public enum NetworkType
    {
        NotRequired = 0,
        Connected = 1,
        Unmetered = 2,
        NotRoaming = 3,
        Metered = 4,
    }

    public enum ExistingWorkPolicy
    {
        Replace = 0,
        Keep = 1,
        Append = 2,
        AppendOrReplace = 3,
    }

    public enum ExistingPeriodicWorkPolicy
    {
        Replace = 0,
        Keep = 1,
        Update = 2,
    }

    public partial class Constraints : Java.Lang.Object
    {
        public NetworkType RequiredNetworkType { get; private set; }

        public partial class Builder : Java.Lang.Object
        {
            private readonly Constraints constraints = new Constraints();
            public Builder SetRequiredNetworkType(NetworkType networkType) { constraints.RequiredNetworkType = networkType; return this; }
            /// <summary>
            /// Unlike AndroidX, which stores these battery and charging constraints on the request,
            /// this builder drops both values, so nothing waits for them.
            /// </summary>
            public Builder SetRequiresBatteryNotLow(bool value) => this;
            public Builder SetRequiresCharging(bool value) => this;
            public Constraints Build() => constraints;
        }
    }

    public abstract partial class WorkRequest : Java.Lang.Object
    {
        internal Type WorkerType { get; set; }
        internal HashSet<string> Tags { get; } = new HashSet<string>();
        internal TimeSpan Delay { get; set; }
        internal TimeSpan? Period { get; set; }
        public Guid Id { get; } = Guid.NewGuid();
    }

    public partial class OneTimeWorkRequest : WorkRequest
    {
        public static OneTimeWorkRequest From(Type workerType) => new OneTimeWorkRequest { WorkerType = workerType };

        public partial class Builder : Java.Lang.Object
        {
            private readonly OneTimeWorkRequest request = new OneTimeWorkRequest();
            public Builder(Type workerType) { request.WorkerType = workerType; }
            public static Builder From<T>() where T : ListenableWorker => new Builder(typeof(T));
            /// <summary>
            /// The constraints are dropped. AndroidX holds the work until its constraints are met,
            /// but here it runs after its delay whatever the network state.
            /// </summary>
            public Builder SetConstraints(Constraints constraints) => this;
            public Builder AddTag(string tag) { request.Tags.Add(tag); return this; }
            public Builder SetInitialDelay(TimeSpan delay) { request.Delay = delay; return this; }
            public Builder SetInputData(Data data) { request.Input = data; return this; }
            public OneTimeWorkRequest Build() => request;
        }
    }

    public abstract partial class WorkRequest
    {
        internal Data Input { get; set; }
    }

    public partial class PeriodicWorkRequest : WorkRequest
    {
        public partial class Builder : Java.Lang.Object
        {
            private readonly PeriodicWorkRequest request = new PeriodicWorkRequest();
            /// <summary>
            /// The interval is kept as given. AndroidX clamps a periodic interval to at least
            /// fifteen minutes, so a shorter one here repeats much faster than on a device.
            /// </summary>
            public Builder(Type workerType, TimeSpan repeatInterval) { request.WorkerType = workerType; request.Period = repeatInterval; }
            public static Builder From<T>(TimeSpan repeatInterval) where T : ListenableWorker => new Builder(typeof(T), repeatInterval);
            public Builder SetConstraints(Constraints constraints) => this;
            public Builder AddTag(string tag) { request.Tags.Add(tag); return this; }
            public Builder SetInitialDelay(TimeSpan delay) { request.Delay = delay; return this; }
            public PeriodicWorkRequest Build() => request;
        }
    }

    public enum BackoffPolicy
    {
        Exponential = 0,
        Linear = 1,
    }

    public partial class Data : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static readonly Data Empty = new Data();
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        public partial class Builder : Java.Lang.Object
        {
            private readonly Data data = new Data();
            public Builder PutString(string key, string value) { data.values[key] = value; return this; }
            public Builder PutInt(string key, int value) { data.values[key] = value; return this; }
            public Builder PutBoolean(string key, bool value) { data.values[key] = value; return this; }
            public Data Build() => data;
        }
    }

    public partial class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(WorkRequest request) { Id = request.Id; InputData = request.Input ?? Data.Empty; Tags = request.Tags; }
        public Guid Id { get; }
        public Data InputData { get; }
        public ICollection<string> Tags { get; }
    }

    public abstract partial class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context context, WorkerParameters workerParams) { ApplicationContext = context; Parameters = workerParams; }
        protected ListenableWorker(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context ApplicationContext { get; }
        internal WorkerParameters Parameters { get; }
        public Data InputData => Parameters.InputData;
        public Guid Id => Parameters.Id;
        public bool IsStopped { get; internal set; }
        public virtual void OnStopped() { }

        public abstract partial class Result : Java.Lang.Object
        {
            public static Result InvokeSuccess() => new Outcome("success");
            public static Result InvokeFailure() => new Outcome("failure");
            public static Result InvokeRetry() => new Outcome("retry");
            public static Result Success() => InvokeSuccess();
            public static Result Failure() => InvokeFailure();
            public static Result Retry() => InvokeRetry();

            private sealed class Outcome : Result
            {
                private readonly string name;
                public Outcome(string name) { this.name = name; }
                public override string ToString() => name;
            }
        }
    }

    public abstract partial class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        protected Worker(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract Result DoWork();
    }

    public partial class Operation : Java.Lang.Object
    {
    }

    /// <summary>Runs enqueued work on the thread pool after its delay (periodic work once per period while the device runs).</summary>
    public partial class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager Instance = new WorkManager();
        private readonly Dictionary<string, WorkRequest> unique = new Dictionary<string, WorkRequest>();
        private readonly HashSet<WorkRequest> cancelled = new HashSet<WorkRequest>();
        private readonly List<WorkRequest> pending = new List<WorkRequest>();

        public static WorkManager GetInstance(Context context) => Instance;

        public Operation Enqueue(WorkRequest request) { Run(request); return new Operation(); }

        public Operation Enqueue(IList<WorkRequest> requests) { foreach (var r in requests) Run(r); return new Operation(); }

        /// <summary>
        /// Only Keep is honoured. Append and AppendOrReplace replace the existing work here, unlike
        /// AndroidX, where they chain the new work after it.
        /// </summary>
        public Operation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy policy, OneTimeWorkRequest work) => Unique(uniqueWorkName, policy == ExistingWorkPolicy.Keep, work);

        /// <summary>
        /// Update acts as Replace here: the old request is cancelled and the new one starts at
        /// once. In AndroidX, Update changes the enqueued work in place.
        /// </summary>
        public Operation EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy policy, PeriodicWorkRequest work) => Unique(uniqueWorkName, policy == ExistingPeriodicWorkPolicy.Keep, work);

        /// <summary>
        /// Cancelling only marks the requests, and the mark is read before each run. A DoWork
        /// already running goes on, IsStopped stays false and OnStopped is not called, whereas
        /// AndroidX stops the worker and calls onStopped.
        /// </summary>
        public Operation CancelAllWork() { lock (pending) foreach (var r in pending) cancelled.Add(r); return new Operation(); }

        public Operation CancelAllWorkByTag(string tag) { lock (pending) foreach (var r in pending.Where(r => r.Tags.Contains(tag))) cancelled.Add(r); return new Operation(); }

        public Operation CancelUniqueWork(string uniqueWorkName) { lock (pending) if (unique.TryGetValue(uniqueWorkName, out var r)) cancelled.Add(r); return new Operation(); }

        private Operation Unique(string name, bool keep, WorkRequest work)
        {
            lock (pending)
            {
                if (unique.TryGetValue(name, out var existing) && pending.Contains(existing) && !cancelled.Contains(existing))
                {
                    if (keep) return new Operation();
                    cancelled.Add(existing);
                }

                unique[name] = work;
            }

            Run(work);
            return new Operation();
        }

        private void Run(WorkRequest request)
        {
            lock (pending) pending.Add(request);
            Task.Run(async () =>
            {
                do
                {
                    if (request.Delay > TimeSpan.Zero) await Task.Delay(request.Delay).ConfigureAwait(false);
                    lock (pending) if (cancelled.Contains(request)) break;
                    try
                    {
                        var worker = (ListenableWorker)Activator.CreateInstance(request.WorkerType, Application.Context, new WorkerParameters(request));
                        // The Result from DoWork is thrown away, so Retry is not rescheduled with
                        // backoff as in AndroidX, and Failure does not end periodic work. A
                        // ListenableWorker that is not a Worker is only constructed here, while
                        // AndroidX would call its startWork.
                        if (worker is Worker w) w.DoWork();
                    }
                    catch (Exception e)
                    {
                        // An exception is logged and swallowed. Periodic work still runs again
                        // next period, while AndroidX records the run as failed.
                        Console.Error.WriteLine("WorkManager: " + request.WorkerType?.Name + " failed: " + e);
                    }

                    if (request.Period is TimeSpan period) request.Delay = period;
                }
                while (request.Period != null);
                lock (pending) pending.Remove(request);
            });
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public partial class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent() { }

        public Intent Intent { get; } = new Intent(Intent.ActionView);

        /// <summary>Opens the page in the device's browser (an ACTION_VIEW intent no app activity takes).</summary>
        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            ActivityThread.ExternalIntent?.Invoke(new Intent(Intent));
        }

        public partial class Builder : Java.Lang.Object
        {
            private readonly CustomTabsIntent intent = new CustomTabsIntent();
            public Builder() { }
            public Builder(CustomTabsSession session) { }
            /// <summary>
            /// Every builder option is ignored. The page opens in the device's browser with none of
            /// the toolbar, colour or animation settings that a custom tab applies.
            /// </summary>
            public Builder SetShowTitle(bool showTitle) => this;
            public Builder SetToolbarColor(int color) => this;
            public Builder SetUrlBarHidingEnabled(bool enabled) => this;
            public Builder SetShareState(int shareState) => this;
            public Builder SetStartAnimations(Context context, int enterResId, int exitResId) => this;
            public Builder SetExitAnimations(Context context, int enterResId, int exitResId) => this;
            public Builder SetDefaultColorSchemeParams(CustomTabColorSchemeParams @params) => this;
            public Builder SetCloseButtonIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetInstantAppsEnabled(bool enabled) => this;
            public CustomTabsIntent Build() => intent;
        }
    }

    public partial class CustomTabsSession : Java.Lang.Object
    {
    }

    public partial class CustomTabColorSchemeParams : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            public Builder SetToolbarColor(int color) => this;
            public CustomTabColorSchemeParams Build() => new CustomTabColorSchemeParams();
        }
    }
}

namespace AndroidX.Biometric
{
    public partial class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;
        public const int BiometricErrorHwUnavailable = 1;
        public const int BiometricErrorNoneEnrolled = 11;
        public const int BiometricErrorNoHardware = 12;

        public static BiometricManager From(Context context) => new BiometricManager();

        public int CanAuthenticate() => BiometricSuccess;

        /// <summary>
        /// Success is returned whatever authenticators are asked for. AndroidX checks the device
        /// for each kind, for example giving a none-enrolled error for device credential when no
        /// screen lock is set.
        /// </summary>
        public int CanAuthenticate(int authenticators) => BiometricSuccess;

        public static partial class Authenticators
        {
            public const int BiometricStrong = 15;
            public const int BiometricWeak = 255;
            public const int DeviceCredential = 32768;
        }
    }

    public partial class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorHwUnavailable = 1;
        public const int ErrorCanceled = 5;
        public const int ErrorUserCanceled = 10;
        public const int ErrorNoBiometrics = 11;
        public const int ErrorHwNotPresent = 12;
        public const int ErrorNegativeButton = 13;

        private readonly AuthenticationCallback callback;
        private readonly Context context;
        private Dialog prompt;

        public BiometricPrompt(AndroidX.Fragment.App.FragmentActivity activity, Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback) { this.callback = callback; context = activity; }
        public BiometricPrompt(AndroidX.Fragment.App.Fragment fragment, Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback) { this.callback = callback; context = fragment.Activity; }

        /// <summary>Shows the system prompt (title, negative button) until the finger, the negative button or back ends it.</summary>
        public void Authenticate(PromptInfo info)
        {
            if (prompt != null) return;
            var dialog = new Dialog(context ?? Application.Context);
            var content = new Android.Widget.LinearLayout(dialog.Context);
            content.AddView(new Android.Widget.TextView(dialog.Context) { Id = Android.Resource.Id.Title, Text = info.Title });
            var negative = new Android.Widget.Button(dialog.Context) { Id = Android.Resource.Id.Button2, Text = info.NegativeButtonText };
            negative.Click += (s, e) => End(ErrorNegativeButton, info.NegativeButtonText);
            content.AddView(negative);
            dialog.SetContentView(content);
            dialog.CancelEvent += (s, e) => End(ErrorUserCanceled, "Authentication canceled by user.");
            prompt = dialog;
            dialog.Show();
        }

        /// <summary>
        /// The crypto object is dropped. AndroidX binds the authentication to it and hands it back
        /// in the result.
        /// </summary>
        public void Authenticate(PromptInfo info, CryptoObject crypto) => Authenticate(info);

        public void CancelAuthentication() => End(ErrorCanceled, "Authentication canceled.");

        private void End(int errorCode, string message)
        {
            if (prompt == null) return;
            var dialog = prompt;
            prompt = null;
            dialog.Dismiss();
            callback.OnAuthenticationError(errorCode, new Android.Text.SpannableString(message ?? string.Empty));
        }

        public abstract partial class AuthenticationCallback : Java.Lang.Object
        {
            protected AuthenticationCallback() { }
            protected AuthenticationCallback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString) { }
            public virtual void OnAuthenticationFailed() { }
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
        }

        public partial class AuthenticationResult : Java.Lang.Object
        {
            public CryptoObject CryptoObject { get; internal set; }
            public int AuthenticationType { get; internal set; }
        }

        public partial class CryptoObject : Java.Lang.Object
        {
        }

        public partial class PromptInfo : Java.Lang.Object
        {
            public string Title { get; private set; }

            public string NegativeButtonText { get; private set; }

            public partial class Builder : Java.Lang.Object
            {
                private readonly PromptInfo info = new PromptInfo();
                public Builder SetTitle(string title) { info.Title = title; return this; }
                /// <summary>
                /// Subtitle, description, allowed authenticators and confirmation are ignored, so
                /// the dialog shows only the title and the negative button.
                /// </summary>
                public Builder SetSubtitle(string subtitle) => this;
                public Builder SetDescription(string description) => this;
                public Builder SetNegativeButtonText(string text) { info.NegativeButtonText = text; return this; }
                public Builder SetAllowedAuthenticators(int authenticators) => this;
                public Builder SetConfirmationRequired(bool required) => this;
                public PromptInfo Build() => info;
            }
        }
    }
}

namespace AndroidX.Transitions
{
    public partial class Transition : Java.Lang.Object
    {
        public long Duration { get; private set; }
        public virtual Transition SetDuration(long duration) { Duration = duration; return this; }
        public virtual Transition SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;
        public virtual Transition SetStartDelay(long startDelay) => this;
        public virtual Transition AddTarget(View target) => this;
        public virtual Transition AddTarget(int targetId) => this;
        public virtual Transition ExcludeTarget(View target, bool exclude) => this;
        public virtual Transition ExcludeTarget(int targetId, bool exclude) => this;
        /// <summary>
        /// The listener hears OnTransitionEnd at once, as it is added, even if no transition ever
        /// starts. AndroidX calls it only when a started transition finishes.
        /// </summary>
        public virtual Transition AddListener(ITransitionListener listener) { listener?.OnTransitionEnd(this); return this; }
        public virtual Transition RemoveListener(ITransitionListener listener) => this;

        public partial interface ITransitionListener : Android.Runtime.IJavaObject
        {
            void OnTransitionCancel(Transition transition);
            void OnTransitionEnd(Transition transition);
            void OnTransitionPause(Transition transition);
            void OnTransitionResume(Transition transition);
            void OnTransitionStart(Transition transition);
        }
    }

    public partial class TransitionSet : Transition
    {
        public const int OrderingTogether = 0;
        public const int OrderingSequential = 1;
        /// <summary>
        /// The child transition is dropped. The set keeps no members, and its ordering is ignored
        /// too.
        /// </summary>
        public TransitionSet AddTransition(Transition transition) => this;
        public TransitionSet SetOrdering(int ordering) => this;
    }

    public partial class AutoTransition : TransitionSet
    {
    }

    public partial class ChangeBounds : Transition
    {
    }

    public partial class ChangeTransform : Transition
    {
    }

    public partial class Fade : Transition
    {
        public const int In = 1;
        public const int Out = 2;
        public Fade() { }
        public Fade(int fadingMode) { }
    }

    public partial class Slide : Transition
    {
        public Slide() { }
        public Slide(int slideEdge) { }
    }

    public static partial class TransitionManager
    {
        /// <summary>
        /// Nothing is animated: the next layout change shows at once. AndroidX would animate from
        /// the old layout to the new one.
        /// </summary>
        public static void BeginDelayedTransition(ViewGroup sceneRoot) { }
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition) { }
        public static void EndTransitions(ViewGroup sceneRoot) { }
    }

    public partial class TransitionInflater : Java.Lang.Object
    {
        public static TransitionInflater From(Context context) => new TransitionInflater();
        /// <summary>
        /// The resource id is ignored, and every inflation gives an empty AutoTransition instead of
        /// the transition the XML describes.
        /// </summary>
        public Transition InflateTransition(int resource) => new AutoTransition();
    }
}

namespace AndroidX.Interpolator.View.Animation
{
    public partial class FastOutSlowInInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator
    {
    }

    public partial class FastOutLinearInInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator
    {
    }

    public partial class LinearOutSlowInInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator
    {
    }
}
