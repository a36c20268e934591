/*
 * Maps string page keys to Android activity types and launches those activities from the current
 * foreground activity. Arbitrary objects reach the launched page through a process-wide table
 * keyed by a fresh GUID, and only that GUID travels as an intent extra. Pages must be registered
 * with RegisterPage before NavigateTo or NavigateToWithBackstackAsync can reach them, and unknown
 * keys raise ArgumentException. NavigateTo starts a single activity. NavigateToWithBackstackAsync
 * finishes the current task and rebuilds a whole task stack through BuildTaskStack, placing a
 * different root page on top when the app lock service reports locked. The launched activity then
 * calls GetAndRemoveParameter to take its object out of the table once.
 */
using System.Linq;

namespace App.Claims;

/// <summary>
/// Provides navigation services for the application on the Android platform.
/// </summary>
public class NavigationService2 : IParameterExtractor, INavigationService, NavigationService
{
    /// <summary>
    /// The page key constant.
    /// </summary>
    public const string PageKeyExtra = "PageKey";

    /// <summary>
    /// The back stack key constant.
    /// </summary>
    public const string BackStackKeyExtra = "BackStackKey";

    /// <summary>
    /// The path key constant.
    /// </summary>
    public const string PathKeyExtra = "PathKey";

    /// <summary>
    /// The launched activity name constant.
    /// </summary>
    public const string LaunchedActivityNameExtra = "Launched.Activity.Name";

    private const string RootKey = "-- ROOT --";
    private const string ParameterKeyExtra = "ParameterKey";

    /// <summary>
    /// Static so an object stored through one instance can be read through any instance in the
    /// process. Each entry is keyed by a new GUID string and removed when GetAndRemoveParameter
    /// reads it, so an entry whose key is never read stays here.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, object> parameters =
        new System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// Maps each page key to its activity type. It is also the lock object for every read and write
    /// of the map.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, System.Type> pages =
        new System.Collections.Generic.Dictionary<string, System.Type>();

    private readonly System.Lazy<IAppLockService> appLockService;

    private readonly System.Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService>
        loggingService;

    /// <summary>
    /// Initialises a new instance of the <see cref="NavigationService2"/> class.
    /// </summary>
    /// <param name="appLockService">The app lock service.</param>
    /// <param name="loggingService">The logging service.</param>
    public
    NavigationService2(System.Lazy<IAppLockService> appLockService, System.Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService> loggingService)
    {
        // Both services are held as Lazy, so neither is created until its Value is first read. The
        // lock service is read in NavigateToWithBackstackAsync, and the logger only when intent
        // creation fails.
        this.appLockService = appLockService;
        this.loggingService = loggingService;
    }

    /// <summary>
    /// Gets the current page key.
    /// </summary>
    public string
    CurrentPageKey
    {
        get
        {
            // The key comes from the foreground activity only when it is a
            // PermissionAwareActivity. Any other activity, or none, yields a fixed resource string
            // instead.
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is PermissionAwareActivity activity)
            {
                return activity.PendingResult;
            }

            return ResourceStrings.GetString(32358);
        }
    }

    /// <summary>
    /// Navigates back.
    /// </summary>
    public void
    GoBack()
    {
        PermissionAwareActivity.GoBackOnUiThread();
    }

    /// <inheritdoc cref="NavigateTo(string, object)"/>
    public void
    NavigateTo(string pageKey)
    {
        // A null parameter means no parameter extra is written and nothing is stored in the shared
        // table.
        this.NavigateTo(pageKey, null);
    }

    /// <summary>
    /// Navigates to the page which has been registered under the specified URI path.
    /// </summary>
    /// <param name="pageKey">The URI path to navigate to.</param>
    /// <param name="parameter">The optional parameters to pass to the new page.</param>
    public void
    NavigateTo(string pageKey, object parameter)
    {
        // The work is queued on the UI thread and the returned task is not awaited. This method
        // can therefore return before the activity starts, and exceptions thrown inside the lambda
        // are carried by that task instead of propagating to this caller.
        Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(
            () =>
            {
                Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

                // Without a foreground activity there is no context to build the intent from, so
                // the error text names the requested key.
                if (activity is null)
                {
                    throw new System.InvalidOperationException(
                        ResourceStrings.GetString(31154) + pageKey);
                }

                // Lookup, intent creation and launch all run under the map lock, so a concurrent
                // RegisterPage cannot swap the type midway.
                lock (this.pages)
                {
                    if (this.pages.ContainsKey(pageKey))
                    {
                        System.Type activityType = this.pages[pageKey];

                        Android.Content.Intent intent;

                        try
                        {
                            intent = new Android.Content.Intent(activity, activityType);
                        }
                        catch (Java.Lang.NullPointerException ex)
                        {
                            // A Java NullPointerException from the Intent constructor is logged
                            // with both the current and the requested key, then rethrown
                            // unchanged.
                            this.loggingService.Value.LogHandledException(
                                new System.Exception(
                                    ResourceStrings.GetString(31454) + this.CurrentPageKey + ResourceStrings.GetString(31491) + pageKey, ex));
                            throw;
                        }

                        // The target key rides in the intent so the launched activity can tell
                        // which key opened it, since several keys may map to one type.
                        intent.PutExtra(ResourceStrings.GetString(31668), pageKey);

                        // Launch flags come from an ActivityLaunchFlagsAttribute on the activity
                        // class when present; classes without it start with default flags.
                        if (System.Attribute.GetCustomAttribute(activityType, typeof(ActivityLaunchFlagsAttribute)) is
                            ActivityLaunchFlagsAttribute flagsAttribute)
                        {
                            intent.AddFlags(flagsAttribute.Flags);
                        }

                        if (parameter is not null)
                        {
                            lock (parameters)
                            {
                                // Only the GUID crosses into the intent, so the object itself
                                // never has to be parcelable. The launched page passes its intent
                                // to GetAndRemoveParameter to fetch it.
                                string parameterKey = System.Guid.NewGuid().ToString();

                                intent.PutExtra(ResourceStrings.GetString(31676), parameterKey);
                                parameters.Add(parameterKey, parameter);
                            }
                        }

                        // Activities that implement IActivityLauncher decide how to show the
                        // intent; others get a plain StartActivity.
                        if (activity is IActivityLauncher launcher)
                        {
                            launcher.ShowActivity(intent);
                        }
                        else
                        {
                            activity.StartActivity(intent);
                        }

                        // The requested key is staged only after the launch call returns, so an
                        // exception above leaves the previous staged value in place.
                        PermissionAwareActivity.StagedPendingResult = pageKey;
                        return;
                    }

                    // Reached only when the key was never registered.
                    throw new System.ArgumentException(ResourceStrings.GetString(31217) + pageKey + ResourceStrings.GetString(31448));
                }
            });
    }

    /// <summary>
    /// Navigates to the page which has been registered under the specified URI path.
    /// </summary>
    /// <param name="pageKey">The URI path to navigate to.</param>
    /// <param name="backStack">The back stack to apply on top of the path.</param>
    /// <param name="fragmentTag">The key for the modal fragment if launching a modal.</param>
    /// <param name="parameter">The optional parameters to pass to the path.</param>
    /// <returns>A <see cref="System.Threading.Tasks.Task"/> instance.</returns>
    public async System.Threading.Tasks.Task
    NavigateToWithBackstackAsync(
        string pageKey,
        System.Collections.Generic.IEnumerable<string> backStack,
        string fragmentTag,
        object parameter = null)
    {
        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Respond only to a single pending navigation request. Otherwise, ignore
            string errorMessage = ResourceStrings.GetString(31692) + pageKey + ResourceStrings.GetString(31723);
            Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // Guards against duplicate requests. If the current key already equals the target and
            // the fragment named by fragmentTag is visible on the current FragmentActivity, the
            // call does nothing.
            if (this.CurrentPageKey == pageKey)
            {
                if (activity is AndroidX.Fragment.App.FragmentActivity fragmentActivity)
                {
                    AndroidX.Fragment.App.Fragment fragment = fragmentActivity.SupportFragmentManager.FindFragmentByTag(fragmentTag);
                    if (fragment is not null && fragment.IsVisible)
                    {
                        return;
                    }
                }
            }

            // Awaited before taking the map lock because a lock statement cannot contain an await.
            // The result decides which page becomes the root of the rebuilt stack.
            bool isLocked = await this.appLockService.Value.IsLockedAsync();

            lock (this.pages)
            {
                // The key is checked before the current task is finished, so an unknown key throws
                // while the current screen is still in place.
                if (!this.pages.ContainsKey(pageKey))
                {
                    throw new System.ArgumentException(errorMessage);
                }

                // Remove the current activity so that it doesn't get returned to on back presses or shared with OS (after dismissing the whole app back stack)
                activity.FinishAndRemoveTask();

                // A null builder, returned when the root key has no registered type, skips
                // StartActivities.
                Android.App.TaskStackBuilder builder =
                    this.BuildTaskStack(pageKey, backStack, isLocked, fragmentTag, parameter);

                if (builder is null)
                {
                    return;
                }

                builder.StartActivities();
            }
        });
    }

    /// <summary>
    /// Gets the parameterized navigation item if provided.
    /// </summary>
    /// <param name="intent">The activity intent that contains the parameters.</param>
    /// <returns>The parameter associated with the intent.</returns>
    public object
    GetAndRemoveParameter(Android.Content.Intent intent)
    {
        // A null intent is rejected before any extra is read.
        if (intent is null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(32365), ResourceStrings.GetString(32378));
        }

        // With this extra present, the parameter is handed out only while the named fragment
        // exists on the current MainActivity. Otherwise null is returned and the key stays in the
        // intent for a later call.
        if (intent.Extras is not null &&
            intent.Extras.ContainsKey(ResourceStrings.GetString(32432)))
        {
            string fragmentTag = intent.GetStringExtra(ResourceStrings.GetString(32459));

            AndroidX.Fragment.App.Fragment fragment =
                (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity)?.SupportFragmentManager.FindFragmentByTag(
                    fragmentTag);

            if (fragment is null)
            {
                return null;
            }
        }

        string parameterKey = intent.GetStringExtra(ResourceStrings.GetString(32596));

        // Remove parameter key so that it doesn't get reread
        intent.RemoveExtra(ResourceStrings.GetString(32596));

        // Checked after the removal, so an intent with no key, or one whose key was already read,
        // yields null.
        if (string.IsNullOrEmpty(parameterKey))
        {
            return null;
        }

        // Lookup and removal happen under the same lock, so two readers holding the same key
        // cannot both get the object; the second gets null.
        lock (parameters)
        {
            if (parameters.ContainsKey(parameterKey))
            {
                object parameter = parameters[parameterKey];
                parameters.Remove(parameterKey);

                return parameter;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the parameterized navigation item if provided.
    /// </summary>
    /// <typeparam name="T">The type of the parameter.</typeparam>
    /// <param name="intent">The activity intent that contains the parameters.</param>
    /// <returns>The parameter as T.</returns>
    public T GetAndRemoveParameter<T>(Android.Content.Intent intent)
    {
        // A missing parameter gives null for a reference type T but throws when unboxing to a
        // non-nullable value type. A stored object of a different type throws
        // InvalidCastException.
        return (T)this.GetAndRemoveParameter(intent);
    }

    /// <inheritdoc/>
    public void RegisterPage(string pageKey, System.Type activityType)
    {
        lock (this.pages)
        {
            // Registering an existing key replaces its type, so the last registration wins.
            if (this.pages.ContainsKey(pageKey))
            {
                this.pages[pageKey] = activityType;
            }
            else
            {
                this.pages.Add(pageKey, activityType);
            }
        }
    }

    /// <inheritdoc />
    public System.Threading.Tasks.Task DismissToRootAsync()
    {
        // Does nothing and completes at once.
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Adds intents from bottom to top. The back-stack entries come first, in the order the
    /// dictionary enumerates them after the root. Next comes the target page, but only when locked.
    /// The root entry is added last, so it ends on top. Example: unlocked, key A, back stack B and
    /// C of distinct types gives intents B, C, A, and back from A reaches C and then B. Locked, it
    /// gives B, C, A, then the locked root page. Returns null when the root key has no registered
    /// type.
    /// </summary>
    private Android.App.TaskStackBuilder
    BuildTaskStack(
        string pageKey,
        System.Collections.Generic.IEnumerable<string> backStack,
        bool isLocked,
        string fragmentTag,
        object parameter = null)
    {
        // When locked, the root is a fixed registered key rather than the target, so the top
        // activity opens that page instead.
        string rootPageKey = isLocked
            ? ResourceStrings.GetString(30721)
            : pageKey;

        Android.Content.Context context = Android.App.Application.Context;
        Android.App.TaskStackBuilder builder = Android.App.TaskStackBuilder.Create(context);
        System.Collections.Generic.Dictionary<System.Type, BackStackEntry> entries =
            new System.Collections.Generic.Dictionary<System.Type, BackStackEntry>();

        if (this.pages.TryGetValue(rootPageKey, out System.Type rootType))
        {
            Android.Content.Intent rootIntent = new Android.Content.Intent(context, rootType);
            rootIntent.AddFlags(Android.Content.ActivityFlags.NewTask);
            // With a parameter, the root intent carries the target key and a GUID for the
            // parameter. Without a parameter and unlocked, the fragment tag is stored in its
            // place, so the reader receives the tag string as the parameter. A locked root without
            // a parameter carries neither the key nor a GUID.
            if (parameter != null)
            {
                rootIntent.PutExtra(ResourceStrings.GetString(30738), pageKey);
                string parameterKey = System.Guid.NewGuid().ToString();
                rootIntent.PutExtra(ResourceStrings.GetString(30746), parameterKey);
                parameters.Add(parameterKey, parameter);
            }
            else
            {
                if (!isLocked)
                {
                    rootIntent.PutExtra(ResourceStrings.GetString(30738), pageKey);
                    string tagKey = System.Guid.NewGuid().ToString();
                    rootIntent.PutExtra(ResourceStrings.GetString(30746), tagKey);
                    parameters.Add(tagKey, fragmentTag);
                }
                else
                {
                    rootIntent.AddFlags(Android.Content.ActivityFlags.NewTask);
                }
            }

            // Entries are keyed by activity type. The root takes its type's slot, and a back-stack
            // key of that same type joins the root entry instead of adding another intent.
            entries.Add(rootType, new BackStackEntry(rootIntent));

            if (backStack is null)
            {
                backStack = System.Array.Empty<string>();
            }

            foreach (string backStackKey in backStack)
            {
                // Keys without a registered type are skipped silently. Keys sharing a type are
                // gathered into one entry, so that activity appears once with all its keys: B1 and
                // B2 both of type TB give one TB intent with keys B1 and B2.
                if (this.pages.TryGetValue(backStackKey, out System.Type entryType))
                {
                    if (entries.ContainsKey(entryType))
                    {
                        entries.Remove(entryType, out BackStackEntry existingEntry);
                        existingEntry.Add(backStackKey);

                        entries.Add(entryType, existingEntry);
                    }
                    else
                    {
                        BackStackEntry newEntry =
                            new BackStackEntry(new Android.Content.Intent(context, entryType)) { backStackKey };

                        entries.Add(entryType, newEntry);
                    }
                }
            }

            // Every entry, the root included, receives its keys as an extra. Only index 0, the
            // root, is held back from the builder here so it can be added last below.
            for (int index = 0; index < entries.Values.Count; index++)
            {
                BackStackEntry entry = entries.Values.ElementAt(index);
                Android.Content.Intent entryIntent = entry.Intent;

                entryIntent.PutExtra(ResourceStrings.GetString(30761), entry.SerializedKeys);

                if (index != 0)
                {
                    builder?.AddNextIntent(entryIntent);
                }
            }

            if (isLocked)
            {
                // In the locked case the target page sits directly under the root page. It carries
                // its key and the fragment tag, stored under a fresh GUID.
                if (this.pages.TryGetValue(pageKey, out System.Type pageType))
                {
                    Android.Content.Intent pageIntent = new Android.Content.Intent(context, pageType);
                    pageIntent.PutExtra(ResourceStrings.GetString(30738), pageKey);
                    string pageParameterKey = System.Guid.NewGuid().ToString();
                    parameters.Add(pageParameterKey, fragmentTag);
                    pageIntent.PutExtra(ResourceStrings.GetString(30746), pageParameterKey);

                    if (builder is not null)
                    {
                        builder.AddNextIntent(pageIntent);
                    }
                }
            }

            // The first entry is the root added above. Appending it last makes it the top activity
            // of the new task.
            BackStackEntry firstEntry = entries.Values.FirstOrDefault();

            if (firstEntry is not null)
            {
                if (builder is not null)
                {
                    builder.AddNextIntent(firstEntry.Intent);
                }
            }

            return builder;
        }

        return null;
    }

    /// <summary>
    /// Holds the page keys that share one activity type, paired with the intent that will start
    /// that type.
    /// </summary>
    private class BackStackEntry : System.Collections.Generic.List<string>
    {
        private readonly Android.Content.Intent intent;

        public
        BackStackEntry(Android.Content.Intent intent)
        {
            this.intent = intent;
        }

        [Newtonsoft.Json.JsonIgnore]
        public Android.Content.Intent
        Intent
        {
            get
            {
                return this.intent;
            }
        }

        public string
        SerializedKeys
        {
            get
            {
                // With no keys the extra is an empty string rather than an empty JSON array.
                // Otherwise the list items serialize as a JSON array such as ["B1","B2"].
                if (!this.Any())
                {
                    return string.Empty;
                }

                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
        }
    }
}
