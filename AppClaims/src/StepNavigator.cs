/*
 * Routes Android screen navigation by mapping string page keys to activity types and turning each
 * request into intents. It also passes arbitrary objects between screens through a static
 * dictionary, keyed by a fresh GUID string that travels in the intent. NavigateTo starts one
 * activity on the main thread. NavigateToWithBackstackAsync finishes the current task and rebuilds
 * a whole stack through a TaskStackBuilder. The receiving screen calls GetAndRemoveParameter to
 * take its object out once. A key must be given to RegisterRoute before any navigation to it, or
 * the navigation throws ArgumentException.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using AndroidX.Fragment.App;
    using Microsoft.Maui.ApplicationModel;
    using Newtonsoft.Json;

    /// <summary>
    /// Handle the android UI Navigation.
    /// </summary>
    public class StepNavigator : IParameterStore, IBackstackNavigationService, INavigationService
    {
        /// <summary>
        /// Intent part keys.
        /// </summary>
        public const string PageKey = "PageKey";

        /// <summary>
        /// Intent part back stack key.
        /// </summary>
        public const string BackStackKey = "BackStackKey";

        /// <summary>
        /// Intent part path key.
        /// </summary>
        public const string PathKey = "PathKey";

        /// <summary>
        /// Intent Launching part key.
        /// </summary>
        public const string LaunchedActivityNameKey = "Launched.Activity.Name";
        /// <summary>
        /// Page key returned by CurrentPageKey when no PermissionAwareActivity is current. It is
        /// also the route looked up first when the app is locked, so the stack is then rooted at
        /// whatever type is registered under it.
        /// </summary>
        private const string Root = "-- ROOT --";
        /// <summary>
        /// Intent extra name carrying the GUID string that indexes Parameters, not the parameter
        /// object itself.
        /// </summary>
        private const string ParameterKey = "ParameterKey";

        /// <summary>
        /// Storage keeping the parameter send in the navigation, keyed by a transient key sent in the intent.
        /// </summary>
        /// <remarks>We can not send parameters of arbitrary types in the intent.</remarks>
        private static readonly Dictionary<string, object?> Parameters = new ();

        /// <summary>
        /// Storage that keeps the mapping Key/Page to navigate too.
        /// </summary>
        private readonly Dictionary<string, Type> viewRegistrations = new ();

        /// <summary>
        /// App lock service Lazy.
        /// </summary>
        private readonly Lazy<IAppLockService> _appLockService;

        /// <summary>
        /// Logger Lazy.
        /// </summary>
        private readonly Lazy<IExceptionLogger> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationService" /> class.
        /// </summary>
        /// <param name="appLockService">App lock service Lazy.</param>
        /// <param name="logger">Logger Lazy.</param>
        public StepNavigator(
            Lazy<IAppLockService> appLockService,
            Lazy<IExceptionLogger> logger)
        {
            // Both services are wrapped in Lazy, so the lock service is first resolved on the
            // first backstack navigation and the logger only when an intent cannot be created.
            _appLockService = appLockService;
            _logger = logger;
        }

        /// <inheritdoc/>
        public string CurrentPageKey
        {
            get
            {
                // Null, or any activity that is not a PermissionAwareActivity, yields Root rather
                // than a page name.
                var currentActivity = Platform.CurrentActivity as PermissionAwareActivity;
                return currentActivity is not null ? currentActivity.PendingPageName : Root;
            }
        }

        /// <inheritdoc />
        public void GoBack()
        {
            // Delegates to a static helper on PermissionAwareActivity, so no activity instance or
            // registration is needed here.
            PermissionAwareActivity.BackPressOnUiThread();
        }

        /// <inheritdoc />
        public void NavigateTo(string pageKey)
        {
            // With a null parameter, no ParameterKey extra is written, so the target's
            // GetAndRemoveParameter returns null.
            this.NavigateTo(pageKey, null);
        }

        /// <inheritdoc />
        public void NavigateTo(string page, object? parameters)
        {
            // The returned task is discarded, so the caller does not wait for the activity to
            // start, and exceptions raised inside the lambda land on that discarded task.
            _ = MainThread.InvokeOnMainThreadAsync(() =>
            {
                var currentActivity = Platform.CurrentActivity;

                if (currentActivity is null)
                {
                    throw new InvalidOperationException($"Can't proceed to navigation {page}");
                }

                // Locked so that RegisterRoute cannot change the map between the key check and the
                // type lookup.
                lock (this.viewRegistrations)
                {
                    if (!this.viewRegistrations.ContainsKey(page))
                    {
                        throw new ArgumentException($"the pagekey {page} is not registered");
                    }

                    var view = this.viewRegistrations[page];

                    Intent intent;
                    try
                    {
                        // A Java NullPointerException from the constructor is logged with the
                        // current and target keys and then rethrown unchanged.
                        intent = new Intent(currentActivity, view);
                    }
                    catch (Java.Lang.NullPointerException exception)
                    {
                        this._logger.Value.LogHandledException(
                            new Exception($"Couldn't create intent current page: {this.CurrentPageKey}, target page: {page}", exception));
                        throw;
                    }

                    intent.PutExtra(LaunchedActivityNameKey, page);

                    // An ActivityLaunchAttribute on the target activity type supplies intent
                    // flags, so launch behaviour is declared per activity.
                    var launchAttribute = Attribute.GetCustomAttribute(view, typeof(ActivityLaunchAttribute)) as ActivityLaunchAttribute;

                    if (launchAttribute is not null)
                    {
                        intent.AddFlags(launchAttribute.Flags);
                    }

                    if (parameters is not null)
                    {
                        lock (Parameters)
                        {
                            // A new GUID per call keeps parameters from concurrent navigations
                            // apart. The entry stays in the static dictionary until
                            // GetAndRemoveParameter removes it.
                            var parameterKey = Guid.NewGuid().ToString();
                            Parameters.Add(parameterKey, parameters);
                            intent.PutExtra(ParameterKey, parameterKey);
                        }
                    }

                    // An activity implementing IActivityLauncher decides how the intent is
                    // started; any other activity starts it directly.
                    if (currentActivity is IActivityLauncher activityLauncher)
                    {
                        activityLauncher.ShowActivity(intent);
                    }
                    else
                    {
                        currentActivity.StartActivity(intent);
                    }

                    // Set after the launch request on the static PermissionAwareActivity member,
                    // so it names the page being opened, not the one on screen.
                    PermissionAwareActivity.StagedPageName = page;
                }
            });
        }

        /// <inheritdoc />
        public async Task NavigateToWithBackstackAsync(
            string pageKey,
            IEnumerable<string>? backStackKeys,
            string path,
            object? parameters = null)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var activity = Platform.CurrentActivity;

                // A request for the page already reported as current is ignored, and nothing is
                // finished or rebuilt.
                if (this.CurrentPageKey == pageKey)
                {
                    return;
                }

                // The path doubles as a fragment tag. If MainActivity already shows a visible
                // fragment with that tag, the navigation stops here.
                var fragment = (activity as MainActivity)?.SupportFragmentManager.FindFragmentByTag(path);
                if (fragment is not null && fragment.IsVisible)
                {
                    return;
                }

                // Awaited before taking the lock because C# forbids await inside a lock block. A
                // locked app makes the rebuilt stack start from the Root route.
                var isLocked = await this._appLockService.Value.IsLockedAsync();
                lock (this.viewRegistrations)
                {
                    // Check to see if the view was registered.
                    if (!this.viewRegistrations.ContainsKey(pageKey))
                    {
                        throw new ArgumentException($"the pagekey {pageKey} is not registered");
                    }

                    // Clear the current activity and its tasks
                    activity.FinishAndRemoveTask();

                    // A null builder means the Root route or the target route is unregistered. The
                    // current task has then already been finished and no new activity is started.
                    var taskStackBuilder = this.GenerateMultipleBackStackIntent(pageKey, backStackKeys, isLocked, path, parameters);
                    if (taskStackBuilder is not null)
                    {
                        taskStackBuilder.StartActivities();
                    }
                }
            });
        }

        /// <inheritdoc />
        public object? GetAndRemoveParameter(Intent intent)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent), "Intent cannot be null");
            }

            // When a BackStackKey extra is present, the parameter is returned only if the current
            // MainActivity holds a fragment whose tag equals that extra's value. Otherwise the
            // result is null.
            if (intent.Extras is not null && intent.Extras.ContainsKey(BackStackKey))
            {
                var backStackKeys = intent.GetStringExtra(BackStackKey);
                var fragment = Platform.CurrentActivity as MainActivity;
                if (fragment?.SupportFragmentManager.FindFragmentByTag(backStackKeys) is null)
                {
                    return null;
                }
            }

            var lastParameterKey = intent.GetStringExtra(ParameterKey);
            // The extra is removed from the intent, so a second call on the same intent finds no
            // key and returns null.
            intent.RemoveExtra(ParameterKey);

            if (string.IsNullOrEmpty(lastParameterKey))
            {
                return null;
            }

            lock (Parameters)
            {
                // Take-once semantics: the first call returns the stored object and deletes it.
                // For example, two calls with one intent return the object, then null.
                if (Parameters.ContainsKey(lastParameterKey))
                {
                    var parameters = Parameters[lastParameterKey];
                    _ = Parameters.Remove(lastParameterKey);
                    return parameters;
                }

                return null;
            }
        }

        /// <inheritdoc />
        public T? GetAndRemoveParameter<T>(Intent intent)
        {
            // A stored object of another type makes this cast throw InvalidCastException.
            return (T?)this.GetAndRemoveParameter(intent);
        }

        /// <inheritdoc />
        public void RegisterRoute(string pageKey, Type viewType)
        {
            lock (this.viewRegistrations)
            {
                // Registering an existing key again replaces its activity type instead of
                // throwing.
                if (this.viewRegistrations.ContainsKey(pageKey))
                {
                    this.viewRegistrations[pageKey] = viewType;
                    return;
                }

                this.viewRegistrations.Add(pageKey, viewType);
            }
        }

        /// <summary>
        /// Dismiss all modal pages.
        /// </summary>
        /// <returns>The task while dismissing to the root.</returns>
        public Task DismissToRootAsync()
        {
            // Completes immediately and performs no navigation.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the stack for NavigateToWithBackstackAsync, grouping page keys by activity type
        /// so that each type gets a single intent. It is called while viewRegistrations is locked
        /// by the caller.
        /// </summary>
        private TaskStackBuilder? GenerateMultipleBackStackIntent(
             string pageKey,
             IEnumerable<string>? backStackKeys,
             bool isDismissOtherModals,
             string path,
             object? parameters = null)
        {
            // When locked, the first intent targets Root, and the requested page is appended later
            // as its own intent.
            var page = isDismissOtherModals ? Root : pageKey;
            var context = Application.Context;
            var taskStackBuilder = TaskStackBuilder.Create(context);

            // required to keep a original order
            var taskStackBuilderIntentMap = new Dictionary<Type, BackStackEntry>();

            if (!this.viewRegistrations.TryGetValue(page, out var view))
            {
                return default;
            }

            // task builder backstack
            var intent = new Intent(context, view);
            _ = intent.AddFlags(ActivityFlags.NewTask);

            // With parameters, the object is stored and referenced by ParameterKey. Without
            // parameters and unlocked, the path string is stored instead and referenced by
            // BackStackKey. Both branches also record the target key under PathKey.
            if (parameters is not null)
            {
                _ = intent.PutExtra(PathKey, pageKey);
                var storageKey = Guid.NewGuid().ToString();
                Parameters.Add(storageKey, parameters);
                _ = intent.PutExtra(ParameterKey, storageKey);
            }
            else if (!isDismissOtherModals)
            {
                _ = intent.PutExtra(PathKey, pageKey);
                var storageKey = Guid.NewGuid().ToString();
                Parameters.Add(storageKey, path);
                _ = intent.PutExtra(BackStackKey, storageKey);
            }
            else
            {
                _ = intent.AddFlags(ActivityFlags.NewTask);
            }

            // The target type enters the map with no page keys, so its PageKey extra is an empty
            // string unless a backstack key maps to the same type.
            taskStackBuilderIntentMap.Add(view, new BackStackEntry(intent));

            // A null backstack is treated as empty. Keys with no registration are skipped
            // silently.
            var backstackPageKeysSafe = backStackKeys ?? Array.Empty<string>();
            foreach (var pageInBackstack in backstackPageKeysSafe)
            {
                if (this.viewRegistrations.TryGetValue(pageInBackstack, out var backstackViewType))
                {
                    // A key whose activity type already has an entry is appended to that entry's
                    // key list instead of creating a second intent. For example, keys A and A2
                    // both mapping to one type give a single intent whose PageKey is ["A","A2"].
                    if (taskStackBuilderIntentMap.ContainsKey(backstackViewType))
                    {
                        // remove and add the intent in order to keep the right order
                        _ = taskStackBuilderIntentMap.Remove(backstackViewType, out var sub);
                        sub.Add(pageInBackstack);
                        taskStackBuilderIntentMap.Add(backstackViewType, sub);
                    }
                    else
                    {
                        var backstackIntentList = new BackStackEntry(new Intent(context, backstackViewType))
                        {
                            pageInBackstack,
                        };
                        taskStackBuilderIntentMap.Add(backstackViewType, backstackIntentList);
                    }
                }
            }

            // Build the taskStackBuilder
            var index = 0;
            // Every entry, including the first, receives its PageKey extra before any intent is
            // handed to the builder.
            foreach (var intentList in taskStackBuilderIntentMap.Values)
            {
                // add the extra with the string array
                intentList.Intent.PutExtra(PageKey, intentList.SerializedPath);

                // the first intent is added at the end
                if (index != 0)
                {
                    // Entries after the first enumerated one are added in enumeration order,
                    // forming the lower part of the stack.
                    _ = taskStackBuilder?.AddNextIntent(intentList.Intent);
                }

                index++;
            }

            // when starting from the root, add the target page after it
            if (isDismissOtherModals)
            {
                // Only in the locked case is the requested page pushed above the Root-based
                // entries. It carries the stored path through BackStackKey and has no parameter
                // object.
                if (this.viewRegistrations.TryGetValue(pageKey, out var newView))
                {
                    var newIntent = new Intent(context, newView);

                    _ = newIntent.PutExtra(PathKey, pageKey);
                    var newStorageKey = Guid.NewGuid().ToString();
                    Parameters.Add(newStorageKey, path);
                    _ = newIntent.PutExtra(BackStackKey, newStorageKey);

                    _ = taskStackBuilder?.AddNextIntent(newIntent);
                }
            }

            // add the original intent at the end
            var lastIntent = taskStackBuilderIntentMap.Values.FirstOrDefault();
            // Adding the first enumerated entry last puts it on top of the stack, so it is the
            // activity shown when StartActivities runs.
            if (lastIntent is not null)
            {
                _ = taskStackBuilder?.AddNextIntent(lastIntent.Intent);
            }

            return taskStackBuilder;
        }

        /// <summary>
        /// Custom data type to serialize the JSON backstacks.
        /// </summary>
        private class BackStackEntry : List<string>
        {
            /// <summary>
            /// The intent shared by every page key in this entry. It is excluded from JSON, so
            /// SerializedPath is a plain array of keys, for example ["A","A2"], or an empty string
            /// when the list is empty.
            /// </summary>
            private readonly Intent intent;

            /// <summary>
            /// Initializes a new instance of the <see cref="BackStackEntry" /> class.
            /// </summary>
            /// <param name="intent">Intent for the screen.</param>
            public BackStackEntry(Intent intent)
            {
                this.intent = intent;
            }

            /// <summary>
            /// Gets Intent.
            /// </summary>
            [JsonIgnore]
            public Intent Intent => this.intent;

            /// <summary>
            /// Gets the page keys as JSON string.
            /// </summary>
            public string SerializedPath => this.Any() ? JsonConvert.SerializeObject(this) : string.Empty;
        }
    }
}
