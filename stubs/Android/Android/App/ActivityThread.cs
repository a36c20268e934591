// Stand-in for the Android system's activity manager: the activity stack, launching and finishing activities
// with their lifecycles, results, intent routing (intent filters), shown windows (dialogs, popups), toasts and
// broadcasts. Everything runs on the main thread (Looper.MainLooper); the device starts it and reads its state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public static partial class ActivityThread
    {
        private static readonly List<Type> ActivityTypes = new List<Type>();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        /// <summary>The activities, bottom first.</summary>
        public static readonly List<Activity> Stack = new List<Activity>();

        /// <summary>Windows shown over the activities (dialogs, popups), oldest first.</summary>
        public static readonly List<(object Owner, View Root, string Kind)> Windows = new List<(object, View, string)>();

        /// <summary>Toasts shown since the device last read them.</summary>
        public static readonly List<string> Toasts = new List<string>();

        public static Application Application { get; private set; }

        public static Activity Top => Stack.LastOrDefault();

        /// <summary>Receives an intent no app activity handles (a browser tab, a dialer, ...).</summary>
        public static Action<Intent> ExternalIntent { get; set; }

        /// <summary>The package of an app on the device outside this one that takes an intent (a browser, a PDF viewer), or null.</summary>
        public static Func<Intent, string> ExternalApp { get; set; }

        /// <summary>Receives what the device should print (errors, notes).</summary>
        public static Action<string> Output { get; set; } = Console.WriteLine;

        public static void Post(Action work) => Looper.MainLooper.Post(work);

        /// <summary>Registers the app's activity classes (those with [Activity] or deriving from Activity).</summary>
        public static void RegisterActivities(Assembly app)
        {
            Type[] types;
            try { types = app.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            ActivityTypes.AddRange(types.Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition));
        }

        /// <summary>Creates the application (ctor (IntPtr, JniHandleOwnership) or ()) and calls OnCreate on the main thread.</summary>
        public static Application CreateApplication(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            var app = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(type, true));
            Application = app;
            Application.Context = app;
            app.OnCreate();
            return app;
        }

        /// <summary>The activity an intent names or whose intent filter matches it.</summary>
        public static Type FindActivity(Intent intent)
        {
            if (intent.Component?.Type != null) return intent.Component.Type;
            if (intent.Component?.ClassName != null)
            {
                return ActivityTypes.FirstOrDefault(t => t.FullName == intent.Component.ClassName || t.Name == intent.Component.ClassName.Split('.').Last());
            }

            return ActivityTypes.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => Matches(f, intent)));
        }

        private static bool Matches(IntentFilterAttribute filter, Intent intent)
        {
            // An intent without an action passes here whatever the filter lists; on Android a
            // filter that lists no actions lets no intent through.
            if (intent.Action != null && !filter.Actions.Contains(intent.Action)) return false;
            // Here the intent's default category is skipped and the filter need not declare it; on
            // Android an implicit activity start requires the filter to list the default category.
            if (intent.Categories != null && intent.Categories.Any(c => c != Intent.CategoryDefault && !(filter.Categories ?? new string[0]).Contains(c))) return false;
            var schemes = (filter.DataSchemes ?? new string[0]).Concat(new[] { filter.DataScheme }).Where(s => s != null).ToList();
            var hosts = (filter.DataHosts ?? new string[0]).Concat(new[] { filter.DataHost }).Where(s => s != null).ToList();
            if (intent.Data == null) return schemes.Count == 0;
            if (!schemes.Contains(intent.Data.Scheme)) return false;
            return hosts.Count == 0 || hosts.Contains(intent.Data.Host);
        }

        /// <summary>Starts the activity an intent names, or hands it to <see cref="ExternalIntent"/>.</summary>
        public static void StartActivity(Context from, Intent intent, int requestCode, Activity caller)
        {
            Post(() =>
            {
                var type = FindActivity(intent);
                // When nothing handles the intent, this stub hands it to the device files, to
                // ExternalIntent or to Output; Android's startActivity throws
                // ActivityNotFoundException instead.
                if (type == null)
                {
                    if (DeviceFiles.Answer(intent, requestCode, caller)) return;
                    if (ExternalIntent != null) ExternalIntent(intent);
                    else Output?.Invoke("note: no activity for " + intent);
                    return;
                }

                Launch(type, intent, requestCode, caller);
            });
        }

        private static void Launch(Type type, Intent intent, int requestCode, Activity caller)
        {
            var mode = type.GetCustomAttribute<ActivityAttribute>(false)?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            bool reuse = existing != null && (mode != Android.Content.PM.LaunchMode.Multiple
                || intent.Flags.HasFlag(ActivityFlags.ClearTop) || intent.Flags.HasFlag(ActivityFlags.ReorderToFront)
                || (intent.Flags.HasFlag(ActivityFlags.SingleTop) && existing == Top));
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask))
            {
                reuse = false;
                foreach (var a in Stack.ToList()) Destroy(a, true);
            }

            if (reuse)
            {
                BringToFront(existing, intent, intent.Flags.HasFlag(ActivityFlags.ClearTop) || mode == Android.Content.PM.LaunchMode.SingleTask);
                return;
            }

            var previous = Top;
            if (previous != null && previous.State == ActivityState.Resumed) Pause(previous);
            var activity = (Activity)(type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null));
            activity.Attach(Application);
            activity.Intent = intent;
            activity.RequestCode = requestCode;
            activity.ResultTo = requestCode >= 0 ? caller : null;
            Stack.Add(activity);
            activity.OnCreate(null);
            activity.State = ActivityState.Created;
            if (activity.IsFinishing)
            {
                Destroy(activity, false);
                return;
            }

            activity.OnStart();
            activity.State = ActivityState.Started;
            activity.OnPostCreate(null);
            Resume(activity);
            if (previous != null && previous.State != ActivityState.Destroyed && Stack.Contains(previous)) Stop(previous);
        }

        private static void BringToFront(Activity activity, Intent intent, bool clearTop)
        {
            if (clearTop)
            {
                foreach (var above in Stack.Skip(Stack.IndexOf(activity) + 1).Reverse().ToList()) Destroy(above, true);
            }

            var previous = Top;
            if (previous != activity && previous?.State == ActivityState.Resumed) Pause(previous);
            if (activity.State == ActivityState.Resumed) Pause(activity);
            Stack.Remove(activity);
            Stack.Add(activity);
            activity.OnNewIntent(intent);
            if (activity.State == ActivityState.Stopped) { activity.OnRestart(); activity.OnStart(); activity.State = ActivityState.Started; }
            Resume(activity);
            if (previous != null && previous != activity && Stack.Contains(previous)) Stop(previous);
        }

        /// <summary>Sends a VIEW intent for a URI to the activity whose filter matches (OnNewIntent if it is running).</summary>
        public static void Deliver(Intent intent)
        {
            var type = FindActivity(intent);
            if (type == null)
            {
                if (ExternalIntent != null && intent.Data?.Scheme?.StartsWith("http") == true) ExternalIntent(intent);
                else Output?.Invoke("error: no activity handles " + intent.DataString);
                return;
            }

            var running = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (running != null) BringToFront(running, intent, false); else Launch(type, intent, -1, null);
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            if (activity.State == ActivityState.Initialized || activity.State == ActivityState.Created) return;
            Post(() => Destroy(activity, false));
        }

        private static void Destroy(Activity activity, bool quiet)
        {
            if (!Stack.Contains(activity)) return;
            activity.IsFinishing = true;
            bool wasTop = activity == Top;
            if (activity.State == ActivityState.Resumed) Pause(activity);
            foreach (var w in Windows.Where(w => (w.Owner as Dialog)?.OwnerActivity == activity).ToList()) Windows.Remove(w);
            Stack.Remove(activity);
            var below = Top;
            if (!quiet && wasTop && below != null)
            {
                // The result arrives here before OnRestart and OnStart; on Android
                // onActivityResult comes after the returning activity restarts and starts, just
                // before onResume.
                if (activity.ResultTo == below) below.OnActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (below.State == ActivityState.Stopped) { below.OnRestart(); below.OnStart(); below.State = ActivityState.Started; }
                if (below.State != ActivityState.Resumed) Resume(below);
            }

            if (activity.State != ActivityState.Stopped && activity.State != ActivityState.Created) Stop(activity);
            activity.OnDestroy();
            activity.State = ActivityState.Destroyed;
            if (Stack.Count == 0) Output?.Invoke("note: the last activity finished");
        }

        internal static void Recreate(Activity activity)
        {
            var intent = activity.Intent;
            Destroy(activity, true);
            // The new instance gets OnCreate(null) and no result target; Android's recreate passes
            // the saved instance state to the new instance.
            Launch(activity.GetType(), intent, -1, null);
        }

        /// <summary>An activity of the device's own (the file chooser) came and went: the caller pauses, gets the result, resumes.</summary>
        internal static void ReturnResult(Activity caller, int requestCode, Result result, Intent data)
        {
            if (caller.State == ActivityState.Resumed) Pause(caller);
            Post(() =>
            {
                caller.OnActivityResult(requestCode, result, data);
                if (caller == Top && caller.State == ActivityState.Paused) Resume(caller);
            });
        }

        private static void Resume(Activity activity)
        {
            activity.OnResume();
            activity.State = ActivityState.Resumed;
            activity.OnPostResume();
        }

        private static void Pause(Activity activity)
        {
            activity.OnPause();
            activity.State = ActivityState.Paused;
        }

        private static void Stop(Activity activity)
        {
            if (activity.State == ActivityState.Stopped) return;
            activity.OnSaveInstanceState(new Bundle());
            activity.OnStop();
            activity.State = ActivityState.Stopped;
        }

        /// <summary>Another app (the browser) comes over the activities: the top one pauses and stops.</summary>
        public static void Leave()
        {
            if (Top?.State == ActivityState.Resumed) Pause(Top);
            if (Top?.State == ActivityState.Paused) Stop(Top);
        }

        /// <summary>The other app closes without sending anything: the top activity comes back without a result.</summary>
        public static void Return()
        {
            if (Top?.State == ActivityState.Stopped) { Top.OnRestart(); Top.OnStart(); Top.State = ActivityState.Started; }
            if (Top != null && Top.State != ActivityState.Resumed) Resume(Top);
        }

        /// <summary>The back key: cancels the top dialog, else the top activity's OnBackPressed.</summary>
        public static void Back()
        {
            // A dialog of an activity below the top one is behind it: back goes to the top activity.
            var top = Windows.LastOrDefault(w => (w.Owner as Dialog)?.OwnerActivity is not Activity owner || owner == Top);
            if (top.Owner is Dialog dialog)
            {
                if (dialog.Cancelable) dialog.Cancel();
                return;
            }

            // A popup on top is dismissed by back here whatever its focusable setting; on Android
            // a popup that is not focusable does not get the key, so back reaches the activity.
            if (top.Owner is Android.Widget.PopupWindow popup)
            {
                popup.Dismiss();
                return;
            }

            Top?.OnBackPressed();
        }

        public static void ShowToast(string text)
        {
            lock (Toasts) Toasts.Add(text);
        }

        public static void ShowWindow(object owner, View root, string kind)
        {
            HideWindow(owner);
            Windows.Add((owner, root, kind));
            foreach (var v in root?.Walk() ?? Enumerable.Empty<View>()) v.NotifyAttached(true);
        }

        public static void HideWindow(object owner) => Windows.RemoveAll(w => w.Owner == owner);

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers) Receivers.Add((receiver, filter));
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers) Receivers.RemoveAll(r => r.Receiver == receiver);
        }

        internal static void SendBroadcast(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            // Only the action is compared here; Android's IntentFilter match also checks the
            // intent's data and categories.
            lock (Receivers) targets = Receivers.Where(r => r.Filter == null || r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            foreach (var r in targets) Post(() => r.OnReceive(context, intent));
        }
    }
}

namespace Android.Content
{
    public partial class ContextWrapper
    {
        internal void Attach(Context baseContext) => BaseContext = baseContext;
    }
}
