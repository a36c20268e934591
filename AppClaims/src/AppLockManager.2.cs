/*
 * Decides when to cover the app with LoginActivity as a lock screen, and starts it. Once Start
 * registers it for activity lifecycle callbacks, each resume checks whether the app is locked: the
 * PIN flag, the time since the last recorded activity and a persisted background time are compared
 * with a timeout from remote configuration. Each resume then arms a CountdownTimer that requests a
 * lock when the timeout runs out. Touch and key events restart that timer after a one-second
 * debounce, and each pause stops it. The timer, the last-activity time and the debounce state are
 * static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;
using Application = Android.App.Application;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Claims
{
    internal sealed class AppLockManager : ActivityLifecycleObserverBase, IAppLockService
    {
        /// <summary>
        /// Used when remote configuration gives no answer within three seconds; this value is not
        /// cached.
        /// </summary>
        private static readonly TimeSpan DefaultLockTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Guards isInstanceActive so that only one instance at a time is registered for lifecycle
        /// callbacks in the process.
        /// </summary>
        private static readonly object InstanceLock = new object();
        private static bool isInstanceActive = false;
        /// <summary>
        /// Replaced by StartDelayedInactivityActionAsync and disposed by TurnOffPostLockTracking.
        /// </summary>
        private static CountdownTimer delayedAction;
        /// <summary>
        /// Reset to now on every counted resume, on unlock and on every timer restart, so it marks
        /// the last activity rather than the moment the app went to the background.
        /// </summary>
        private static DateTime lastBackgroundedAt = DateTime.UtcNow;
        /// <summary>
        /// Holds 0 or 1 and acts as a gate, flipped with Interlocked in ResetDelayedActionAsync, so
        /// that only one debounce runs at a time.
        /// </summary>
        private static int lockRequestCount = 0;
        /// <summary>
        /// Cancels a pending one-second debounce; both a pause and a new debounce cancel it.
        /// </summary>
        private static CancellationTokenSource postLockCancellationTokenSource;
        /// <summary>
        /// A weak reference, so this object does not keep the application alive; Start and Stop do
        /// nothing once the application has been collected.
        /// </summary>
        private readonly WeakReference<Application> application;

        /// <summary>
        /// Lazy, so each service is resolved only on first use.
        /// </summary>
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        /// <summary>
        /// Screens of the registered types never trigger or show the lock. A screen matches only
        /// when its runtime type is exactly a registered type.
        /// </summary>
        private readonly List<Type> registeredActivityTypes = new List<Type>();
        private readonly List<Type> registeredFragmentTypes = new List<Type>();
        /// <summary>
        /// Filled only when remote configuration answers in time; after the fallback it stays null,
        /// so the next call asks again.
        /// </summary>
        private TimeSpan? inactivityTimeout;
        /// <summary>
        /// Created by RequestLockNow only when a callback is given. OnActivityStarted completes it
        /// with true when LoginActivity starts, and ShowLockScreenAsync completes it with false
        /// when it decides not to show that screen.
        /// </summary>
        private TaskCompletionSource<bool> desiredActivityStarted;

        public AppLockManager(
            Application application,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            this.application = new WeakReference<Application>(application);
            this.secureKeyStore = secureKeyStore;
            this.remoteConfiguration = remoteConfiguration;
            this.sharedMessenger = sharedMessenger;
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java object; the injected services stay unset
        /// here.
        /// </summary>
        public AppLockManager(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Example: lastBackgroundedAt six minutes ago gives 00:06:00.
        /// </summary>
        private TimeSpan InactivityTimespan => DateTime.UtcNow - lastBackgroundedAt;

        /// <summary>
        /// Returns false at once when an access token exists but its token details are missing or
        /// cannot be parsed. Otherwise the app is locked if the PIN is enabled or either recorded
        /// time is older than the timeout.
        /// </summary>
        public async Task<bool> IsLockedAsync()
        {
            string accessToken = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(1528))
                .ConfigureAwait(false);
            if (!string.IsNullOrEmpty(accessToken))
            {
                BffApiTokenDetails bffApiTokenDetails =
                    await this.LoadObjectAsync<BffApiTokenDetails>(ResourceStrings.GetString(1591));
                if (bffApiTokenDetails == null)
                {
                    return false;
                }
            }

            // The first call may wait up to three seconds for remote configuration.
            TimeSpan lockTimeout = await this.GetLockTimeoutAsync().ConfigureAwait(false);

            // A set PIN flag makes the app locked; the elapsed-time test runs only when no PIN is
            // set.
            bool isLocked = await this.IsPinEnabledAsync().ConfigureAwait(false) ||
                            this.InactivityTimespan > lockTimeout;
            if (!isLocked)
            {
                // Only consulted when the in-memory clock says unlocked. OnActivityResumed resets
                // that clock just before calling here, so on resume this persisted time decides.
                // Example: stored seven minutes ago with a five-minute timeout gives locked; a
                // missing value counts as now, which gives not locked.
                isLocked = await this.GetSavedAppBackgroundTimespanAsync().ConfigureAwait(false) > lockTimeout;
            }

            return isLocked;
        }

        /// <summary>
        /// Registers at most once for all instances. If another instance is already active, this
        /// one is not registered.
        /// </summary>
        public void Start()
        {
            if (!this.application.TryGetTarget(out Android.App.Application application))
            {
                return;
            }

            lock (InstanceLock)
            {
                if (!isInstanceActive)
                {
                    application.RegisterActivityLifecycleCallbacks(this);
                    isInstanceActive = true;
                }
            }
        }

        /// <summary>
        /// Unregisters this instance and clears the shared flag, whichever instance registered it.
        /// </summary>
        public void Stop()
        {
            if (!this.application.TryGetTarget(out Application application))
            {
                return;
            }

            lock (InstanceLock)
            {
                application.UnregisterActivityLifecycleCallbacks(this);
                isInstanceActive = false;
            }
        }

        /// <summary>
        /// Cancels any waiter from RequestLockNow, which then skips its callback. It clears the
        /// stored flag, restarts the inactivity clock, persists that time and sends a RawMessage so
        /// that listeners learn about the unlock.
        /// </summary>
        public async Task SetUnlockedAsync()
        {
            this.desiredActivityStarted?.SetCanceled();
            this.desiredActivityStarted = null;
            await this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(243), false).ConfigureAwait(false);
            lastBackgroundedAt = DateTime.UtcNow;
            await this.SaveBackgroundedAtAsync().ConfigureAwait(false);
            this.sharedMessenger.Value.Send(new RawMessage(this));
        }

        /// <summary>
        /// The PIN must be exactly six characters that StringExtensions2.IsInteger accepts. Null or
        /// "" gives the first error, and "12345" or "12a456" gives the second. Only the SHA-256
        /// Base64 hash is stored, never the digits, and the authorization flag is saved afterwards.
        /// </summary>
        public async Task SetAuthAsync(string pin, bool isAuthorized)
        {
            if (string.IsNullOrEmpty(pin))
            {
                throw new System.Exception(ResourceStrings.GetString(1756));
            }

            if (pin.Length != 6 || !StringExtensions2.IsInteger(pin))
            {
                throw new System.Exception(ResourceStrings.GetString(1792));
            }

            string encryptPassword = StringExtensions2.ToSha256Base64(pin);
            await this.secureKeyStore.Value.SaveStringAsync(
                ResourceStrings.GetString(1893),
                encryptPassword).ConfigureAwait(false);

            await this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(87), isAuthorized)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Hashes the entered PIN the same way and compares the hashes; when nothing is stored, the
        /// comparison with null gives false.
        /// </summary>
        public async Task<bool> ValidatePinAsync(string pin)
        {
            string encryptPin = StringExtensions2.ToSha256Base64(pin);
            string savedPin = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(3170))
                .ConfigureAwait(false);
            return encryptPin.Equals(savedPin);
        }

        /// <summary>
        /// Ignores types that are not Activities, and duplicates.
        /// </summary>
        public void RegisterActivityType(Type type)
        {
            if (!typeof(Activity).IsAssignableFrom(type))
            {
                return;
            }

            if (this.registeredActivityTypes.Contains(type))
            {
                return;
            }

            this.registeredActivityTypes.Add(type);
        }

        /// <summary>
        /// Ignores types that are not AndroidX Fragments, and duplicates.
        /// </summary>
        public void RegisterFragmentType(Type type)
        {
            if (!typeof(Fragment).IsAssignableFrom(type))
            {
                return;
            }

            if (this.registeredFragmentTypes.Contains(type))
            {
                return;
            }

            this.registeredFragmentTypes.Add(type);
        }

        /// <summary>
        /// Releases a RequestLockNow caller that is waiting for the lock screen to appear.
        /// </summary>
        public override void OnActivityStarted(Activity activity)
        {
            base.OnActivityStarted(activity);
            if (activity is LoginActivity)
            {
                this.desiredActivityStarted?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Runs as async void, so the framework does not wait for it. Pausing LoginActivity or an
        /// excluded screen changes nothing. Otherwise the inactivity timer and any debounce stop
        /// before the PIN flag is read.
        /// </summary>
        public override async void OnActivityPaused(Activity activity)
        {
            if (activity is LoginActivity)
            {
                return;
            }

            if (this.IsExcludedActivity(activity) || this.HasExcludedFragment(activity))
            {
                return;
            }

            this.TurnOffPostLockTracking();
            bool isPinEnabled = await this.IsPinEnabledAsync().ConfigureAwait(false);
            // Persists the last-activity time only when no PIN is set and the paused activity is
            // still the current one.
            if (!isPinEnabled && Microsoft.Maui.ApplicationModel.Platform.CurrentActivity == activity)
            {
                await this.SaveBackgroundedAtAsync().ConfigureAwait(false);
            }

            if (!this.IsExcludedActivity(activity))
            {
                // Detaches the touch and key handlers that OnActivityResumed attached, so they do
                // not pile up over repeated resumes.
                this.RemoveFragmentLifecycleCallbacks(activity);
            }
        }

        public override async void OnActivityResumed(Activity activity)
        {
            // While LoginActivity is showing or locking is suspended, the clock is not reset
            // either.
            if (activity is LoginActivity || LoginActivity.ScreenLockSuspended)
            {
                return;
            }

            // Reset before the exclusion check, so time spent on excluded screens also counts as
            // activity.
            lastBackgroundedAt = DateTime.UtcNow;
            if (this.IsExcludedActivity(activity) || this.HasExcludedFragment(activity))
            {
                return;
            }

            bool isLocked = await this.IsLockedAsync().ConfigureAwait(false);
            if (isLocked)
            {
                // Passes false so the lock screen appears without animation.
                await this.ShowLockScreenAsync(activity, false).ConfigureAwait(false);
            }

            // Runs even after the lock screen was started, so tracking continues behind it.
            this.AddFragmentLifecycleCallbacks(activity);
            await this.StartDelayedInactivityActionAsync().ConfigureAwait(false);
        }

        public void RequestLockNow()
        {
            this.RequestLockNow(null);
        }

        /// <summary>
        /// Fire-and-forget on the thread pool; the caller gets no task to await.
        /// </summary>
        public void RequestLockNow(Action onCompleted /* may be null */)
        {
            Task.Run(async () =>
            {
                this.desiredActivityStarted?.SetCanceled();
                bool isPinEnabled = await this.IsPinEnabledAsync();
                // When a PIN is set and LoginActivity is already in front, nothing is shown again
                // and completion is reported at once.
                if (isPinEnabled && Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is LoginActivity)
                {
                    onCompleted?.Invoke();
                    return;
                }

                /*
                 * This waiting is so we can wait for the login screen
                 * to be started before reporting completion
                 */
                if (onCompleted != null)
                {
                    this.desiredActivityStarted = new TaskCompletionSource<bool>();
                }

                await this.ShowLockScreenAsync(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, true)
                    .ConfigureAwait(false);
                if (this.desiredActivityStarted != null && onCompleted != null)
                {
                    // Waits until LoginActivity starts (true) or ShowLockScreenAsync declines
                    // (false). The callback runs in both cases, on a pool thread. If
                    // SetUnlockedAsync cancels the wait, the await throws inside the discarded
                    // task and the callback is skipped.
                    await this.desiredActivityStarted.Task;
                    this.desiredActivityStarted = null;
                    onCompleted();
                }
            }).ConfigureAwait(false);
        }

        public bool IsExcludedActivity(Activity activity)
        {
            return this.registeredActivityTypes.Contains(activity.GetType());
        }

        /// <summary>
        /// Only HostActivity is inspected, through the fragment in one fixed container. An empty
        /// container counts as excluded.
        /// </summary>
        public bool HasExcludedFragment(Activity activity)
        {
            if (!(activity is HostActivity hostActivity))
            {
                return false;
            }

            Fragment fragment = hostActivity.SupportFragmentManager.FindFragmentById(2131362725);
            return fragment == null || this.registeredFragmentTypes.Contains(fragment.GetType());
        }

        /// <summary>
        /// A missing stored time counts as now, which gives a zero span.
        /// </summary>
        private async Task<TimeSpan> GetSavedAppBackgroundTimespanAsync()
        {
            DateTime savedBackgroundDateTime = await this.secureKeyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(1429))
                .ConfigureAwait(false) ?? DateTime.UtcNow;
            return DateTime.UtcNow - savedBackgroundDateTime;
        }

        /// <summary>
        /// A value that was never stored counts as disabled.
        /// </summary>
        private async Task<bool> IsPinEnabledAsync()
        {
            bool? isPinEnabled = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(1507))
                .ConfigureAwait(false);
            return isPinEnabled.HasValue && isPinEnabled.Value;
        }

        /// <summary>
        /// Stores the in-memory last-activity time, not the current time.
        /// </summary>
        private async Task SaveBackgroundedAtAsync()
        {
            await this.secureKeyStore.Value
                .SaveDateTimeAsync(ResourceStrings.GetString(3145), lastBackgroundedAt).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks run in this order: excluded screen, then context, then stored-login flag, then
        /// the flag that a lock screen was already requested. Each early exit completes any waiter
        /// with false.
        /// </summary>
        private async Task ShowLockScreenAsync(Activity activity, bool isNewTask)
        {
            if (activity != null && (this.IsExcludedActivity(activity) || this.HasExcludedFragment(activity)))
            {
                this.desiredActivityStarted?.TrySetResult(false);
                return;
            }

            Context context;
            try
            {
                // Reading IsDestroyed can throw ObjectDisposedException when the Java peer is
                // already gone, hence the fallback to the application context.
                context = activity != null && !activity.IsDestroyed ? activity : Application.Context;
            }
            catch (ObjectDisposedException)
            {
                context = Application.Context;
            }

            bool? hasStoredLogin = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(623))
                .ConfigureAwait(false);
            // Started before the token lookup below, so both store reads can run at the same time.
            Task<bool?> loadLockScreenRequested = this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(653));
            if (!hasStoredLogin.GetValueOrDefault())
            {
                BffApiTokenDetails bffApiTokenDetails =
                    await this.LoadObjectAsync<BffApiTokenDetails>(ResourceStrings.GetString(682));
                if (bffApiTokenDetails != null)
                {
                    // With no stored login, the lock screen is never shown; a WrappedMessage is
                    // sent instead, but only if token details can be loaded.
                    this.sharedMessenger.Value.Send(new WrappedMessage(this));
                }

                this.desiredActivityStarted?.TrySetResult(false);
                return;
            }

            bool? isLockScreenRequested = await loadLockScreenRequested.ConfigureAwait(false);
            // Avoids starting a second lock screen while one is requested and already in front.
            if (isLockScreenRequested.GetValueOrDefault() &&
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is LoginActivity)
            {
                this.desiredActivityStarted?.TrySetResult(false);
                return;
            }

            // Setting this before the start lets later calls see the pending lock screen.
            await this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(653), true)
                .ConfigureAwait(false);

            Intent loginActivity = new Intent(context, typeof(LoginActivity));
            loginActivity.AddFlags(ActivityFlags.NewTask);
            if (!isNewTask)
            {
                loginActivity.AddFlags(ActivityFlags.NoAnimation);
            }

            // The intent is started through the activity itself; with a null activity nothing is
            // started.
            activity?.StartActivity(loginActivity);
        }

        /// <summary>
        /// Races the remote value against a three-second delay. Example: an answer after one second
        /// is cached and returned; after four seconds, the five-minute default is returned and the
        /// remote task keeps running.
        /// </summary>
        private async Task<TimeSpan> GetLockTimeoutAsync()
        {
            if (this.inactivityTimeout.HasValue)
            {
                return this.inactivityTimeout.Value;
            }

            Task fallbackDelay = Task.Delay(TimeSpan.FromSeconds(3));
            Task<TimeSpan> loadLockTimeout = this.remoteConfiguration.Value.GetTimespanAsync(
                ConfigurationKeys.AppLockTimeout);
            if (await Task.WhenAny(fallbackDelay, loadLockTimeout).ConfigureAwait(false) == fallbackDelay)
            {
                return DefaultLockTimeout;
            }

            this.inactivityTimeout = await loadLockTimeout;
            return this.inactivityTimeout.Value;
        }

        /// <summary>
        /// An empty value or JSON that cannot be parsed gives default(T), which is null for the
        /// token details.
        /// </summary>
        private async Task<T> LoadObjectAsync<T>(string key)
        {
            string json = await this.secureKeyStore.Value.GetStringAsync(key);
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// Stops both the pending debounce and the countdown; both are static, so this affects
        /// every instance.
        /// </summary>
        private void TurnOffPostLockTracking()
        {
            postLockCancellationTokenSource?.Cancel();
            if (delayedAction != null)
            {
                delayedAction.Dispose();
                delayedAction = null;
            }
        }

        /// <summary>
        /// Cancels the old timer first, so only one countdown exists. The clock is then reset, a
        /// new countdown is created with the timeout for both its time arguments, and the time is
        /// persisted.
        /// </summary>
        private async Task StartDelayedInactivityActionAsync()
        {
            this.TurnOffPostLockTracking();
            lastBackgroundedAt = DateTime.UtcNow;

            TimeSpan lockTimeout = await this.GetLockTimeoutAsync().ConfigureAwait(false);
            delayedAction = new CountdownTimer(this.checkLock, null, lockTimeout, lockTimeout);

            await this.SaveBackgroundedAtAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Stops the timer before asking for the lock so that it cannot fire again while the lock
        /// screen is coming up; the request passes no callback.
        /// </summary>
        private void checkLock(object state)
        {
            this.TurnOffPostLockTracking();
            this.RequestLockNow();
        }

        /// <summary>
        /// Subscribes to touch and key events only on activities that implement
        /// IKeyAndTouchNotifier; others are not tracked.
        /// </summary>
        private void AddFragmentLifecycleCallbacks(Activity activity)
        {
            if (!(activity is IKeyAndTouchNotifier notifier))
            {
                return;
            }

            notifier.BeforeTouch += this.OnBeforeTouch;
            notifier.BeforeKeyDown += this.OnBeforeKeyDown;
        }

        private void RemoveFragmentLifecycleCallbacks(Activity activity)
        {
            if (!(activity is IKeyAndTouchNotifier notifier))
            {
                return;
            }

            notifier.BeforeTouch -= this.OnBeforeTouch;
            notifier.BeforeKeyDown -= this.OnBeforeKeyDown;
        }

        /// <summary>
        /// Moves the reset off the thread that delivered the event; the task is not awaited.
        /// </summary>
        private void OnBeforeKeyDown(object sender, EventArgs e)
        {
            Task.Run(this.ResetDelayedActionAsync).ConfigureAwait(false);
        }

        private void OnBeforeTouch(object sender, MotionEvent motionEvent)
        {
            Task.Run(this.ResetDelayedActionAsync).ConfigureAwait(false);
        }

        /// <summary>
        /// Debounces input. Example: touches at 0 ms, 200 ms and 600 ms start only one reset,
        /// because the later two find the gate closed, and the timer restarts about one second
        /// after the first touch.
        /// </summary>
        private async Task ResetDelayedActionAsync()
        {
            if (Interlocked.CompareExchange(ref lockRequestCount, 1, 0) != 0)
            {
                return;
            }

            postLockCancellationTokenSource?.Cancel();
            postLockCancellationTokenSource = new CancellationTokenSource();

            try
            {
                await Task.Delay(TimeSpan.FromSeconds(1), postLockCancellationTokenSource.Token).ConfigureAwait(false);
                // Catches a cancellation that arrives just as the delay finishes.
                if (postLockCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                await this.StartDelayedInactivityActionAsync().ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                // Reopens the gate on every path, including cancellation and errors, so later
                // input can reset the timer again.
                Interlocked.Exchange(ref lockRequestCount, 0);
            }
        }
    }
}
