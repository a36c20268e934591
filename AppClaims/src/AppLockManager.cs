/*
 * Decides when the app must be locked and launches the ActivityHost lock screen over the current
 * activity. Once Start registers it for activity lifecycle callbacks, each resume of a non-ignored
 * activity checks IsLockedAsync, shows the lock screen if needed, hooks touch and key input and
 * starts an idle timer; each pause stops the timer and persists the pause time. Input restarts the
 * timer through a debounced poll, and when the timer fires OnLockTimeout calls RequestLockNow.
 * Lock state lives partly in storage (the IsAutoLockRequired flag and AppBackgroundTime) and
 * partly in static fields shared by every instance, and SetUnlockedAsync clears the flag and
 * resets the timestamps.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.Infrastructure;
using CommunityToolkit.Mvvm.Messaging;
using Di = Android.Views;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// App lock service.
    /// </summary>
    internal sealed class AppLockManager : ActivityLifecycleBase, IAppLockService
    {
        /// <summary>
        /// Container whose current fragment IsFragmentIgnored inspects on MainActivity.
        /// </summary>
        private const int AppLockFragmentRootId = Resource.Id.main;
        /// <summary>
        /// Fallback lock timeout, returned when the configured value does not arrive within three
        /// seconds.
        /// </summary>
        private static readonly TimeSpan BackgroundTimeThreshold = TimeSpan.FromMinutes(5);
        private static readonly object _appLockLock = new object();
        /// <summary>
        /// Static, so a second instance cannot register the callbacks again; read and written only
        /// under _appLockLock.
        /// </summary>
        private static bool _isAppLockRegistered;
        private static TimeoutCancellationSource _lockTimer;
        /// <summary>
        /// Start of the current foreground or idle period; BackgroundedTime measures from here and
        /// SavePauseTimeAsync persists this value rather than the current time.
        /// </summary>
        private static DateTime _unlockedUtcDateTime = DateTime.UtcNow;
        /// <summary>
        /// 0 or 1, switched with Interlocked so only one PollLockStateAsync runs at a time.
        /// </summary>
        private static int _isRunning;
        /// <summary>
        /// Cancels a pending debounce delay in PollLockStateAsync; StopLockTimer also cancels it.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Held weakly so the manager does not keep the Application alive; Start and Stop do
        /// nothing once it has been collected.
        /// </summary>
        private readonly WeakReference<Application> _application;
        private readonly List<Type> _appLockActivities = new List<Type>();
        private readonly List<Type> _appLockFragments = new List<Type>();
        private readonly Lazy<IStorageService> _sharedPreferencesRepository;
        private readonly Lazy<IConfigurationService> _configurationService;
        private readonly Lazy<IMessenger> _messenger;
        /// <summary>
        /// Caches the configured timeout only when configuration answers in time, so a fallback
        /// result is not cached and the next call asks again.
        /// </summary>
        private TimeSpan? _appLockTimeout;
        /// <summary>
        /// Non-null only while a RequestLockNow with a callback waits: it gets true when
        /// ActivityHost starts and false when ShowLockScreenAsync gives up, and is cancelled by a
        /// newer request or SetUnlockedAsync.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource;

        /// <summary>
        /// Initialises a new instance of the <see cref="AppLockManager" /> class.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="sharedPreferencesRepository">The storage service.</param>
        /// <param name="configurationService">The configuration service.</param>
        /// <param name="messenger">The messenger.</param>
        public AppLockManager(
            Application application,
            Lazy<IStorageService> sharedPreferencesRepository,
            Lazy<IConfigurationService> configurationService,
            Lazy<IMessenger> messenger)
        {
            _application = new WeakReference<Application>(application);
            _messenger = messenger;
            _sharedPreferencesRepository = sharedPreferencesRepository;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="AppLockManager" /> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        public AppLockManager(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Example: with _unlockedUtcDateTime set six minutes ago and a five-minute timeout, this
        /// is six minutes and IsLockedAsync reports locked.
        /// </summary>
        private TimeSpan BackgroundedTime => DateTime.UtcNow - _unlockedUtcDateTime;

        /// <inheritdoc />
        public async Task<bool> IsLockedAsync()
        {
            // With neither a stored identity nor a stored token there is nothing to protect, so
            // the app is never reported locked; an identity or a token alone is enough to
            // continue.
            var hcIdentityId = await _sharedPreferencesRepository.Value.GetStringAsync(LocalSettingKeys.HCIdentityId).ConfigureAwait(false);
            if (string.IsNullOrEmpty(hcIdentityId))
            {
                var token = await GetStoredObjectAsync<BffApiTokenDetails>(LocalSettingKeys.BffApiTokenDetails);
                if (token == null)
                {
                    return false;
                }
            }

            var lockTimeout = await GetLockTimeoutAsync().ConfigureAwait(false);
            // Locked when the persisted flag is set or the in-memory period exceeds the timeout;
            // the || skips the time check once the flag is set.
            var isLocked = await IsAutoLockRequiredAsync().ConfigureAwait(false) || BackgroundedTime > lockTimeout;
            if (!isLocked)
            {
                // The persisted pause time survives a process restart, when the static in-memory
                // stamp starts fresh; it yields zero when nothing is stored.
                isLocked = await GetStoredElapsedAsync().ConfigureAwait(false) > lockTimeout;
            }

            return isLocked;
        }

        /// <inheritdoc />
        public void Start()
        {
            if (!_application.TryGetTarget(out var application))
            {
                return;
            }

            lock (_appLockLock)
            {
                // A repeated Start is ignored.
                if (_isAppLockRegistered)
                {
                    return;
                }

                application.RegisterActivityLifecycleCallbacks(this);
                _isAppLockRegistered = true;
            }
        }

        /// <inheritdoc />
        public void Stop()
        {
            if (!_application.TryGetTarget(out var application))
            {
                return;
            }

            lock (_appLockLock)
            {
                // Unregisters without checking the flag, so Stop may be called whether or not
                // Start ran.
                application.UnregisterActivityLifecycleCallbacks(this);
                _isAppLockRegistered = false;
            }
        }

        /// <inheritdoc />
        public async Task SetUnlockedAsync()
        {
            // Cancels a waiting RequestLockNow so its callback never runs.
            _taskCompletionSource?.SetCanceled();
            _taskCompletionSource = null;
            await _sharedPreferencesRepository.Value.SaveBoolAsync(LocalSettingKeys.IsAutoLockRequired, false).ConfigureAwait(false);
            // Both the in-memory stamp and, on the next line, the stored pause time restart from
            // now, so neither check in IsLockedAsync fires right after unlocking.
            _unlockedUtcDateTime = DateTime.UtcNow;
            await SavePauseTimeAsync().ConfigureAwait(false);
            // Tells messenger listeners that the app has been unlocked.
            _messenger.Value.Send(new ObjectArgument(this));
        }

        /// <inheritdoc />
        public async Task SetAuthAsync(string hcIdentityId, bool setAuthenticated)
        {
            if (string.IsNullOrEmpty(hcIdentityId))
            {
                throw(new Exception("Error Null HCID passed to SetAuth()"));
            }

            // Only six-character numeric strings pass: "123456" is accepted, while "12345" or
            // "12a456" throws.
            if (hcIdentityId.Length != 6 || !hcIdentityId.IsNumeric())
            {
                throw (new Exception("Error Invalid HCID passed to SetAuth()"));
            }

            // Only the SHA-256 Base64 hash is stored, never the raw value.
            var newIdentity = hcIdentityId.ComputeSha256Base64();
            await _sharedPreferencesRepository.Value.SaveStringAsync(LocalSettingKeys.HCIdentityId, newIdentity).ConfigureAwait(false);
            // ShowLockScreenAsync reads this flag to decide whether a lock screen is shown at all.
            await _sharedPreferencesRepository.Value.SaveBoolAsync(LocalSettingKeys.IsAuthenticated, setAuthenticated).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<bool> ValidatePinAsync(string pin)
        {
            // Hashed the same way as SetAuthAsync, so a pin matches only when it equals the value
            // last passed there; with nothing stored the comparison is false.
            var hashedPin = pin.ComputeSha256Base64();
            string existingHcIdentityId = await _sharedPreferencesRepository.Value.GetStringAsync(LocalSettingKeys.HCIdentityId).ConfigureAwait(false);
            return hashedPin.Equals(existingHcIdentityId);
        }

        /// <summary>
        /// Registers an activity type on which the app lock is not shown.
        /// </summary>
        /// <param name="activityType">The activity type.</param>
        public void RegisterIgnoredActivity(Type activityType)
        {
            // Types that are not activities, and duplicates, are silently skipped.
            if (!typeof(Activity).IsAssignableFrom(activityType))
            {
                return;
            }

            if (_appLockActivities.Contains(activityType))
            {
                return;
            }

            _appLockActivities.Add(activityType);
        }

        /// <summary>
        /// Registers a fragment type on which the app lock is not shown.
        /// </summary>
        /// <param name="fragmentType">The fragment type.</param>
        public void RegisterIgnoredFragment(Type fragmentType)
        {
            // Types that are not AndroidX fragments, and duplicates, are silently skipped.
            if (!typeof(AndroidX.Fragment.App.Fragment).IsAssignableFrom(fragmentType))
            {
                return;
            }

            if (_appLockFragments.Contains(fragmentType))
            {
                return;
            }

            _appLockFragments.Add(fragmentType);
        }

        /// <inheritdoc />
        public override void OnActivityStarted(Activity activity)
        {
            base.OnActivityStarted(activity);

            // The lock screen has come up, so a RequestLockNow waiting with a callback may
            // proceed; TrySetResult does not throw if the waiter was already completed.
            if (activity is ActivityHost &&
                _taskCompletionSource != null)
            {
                _taskCompletionSource.TrySetResult(true);
            }
        }

        /// <inheritdoc />
        public override async void OnActivityPaused(Activity activity)
        {
            // Pausing the lock screen itself leaves the timer and the stored pause time untouched.
            if (activity is ActivityHost)
            {
                return;
            }

            if (IsActivityIgnored(activity) || IsFragmentIgnored(activity))
            {
                return;
            }

            // The idle timer does not run while the activity is away; elapsed time is tracked by
            // the stored pause time instead.
            StopLockTimer();

            // The pause time is saved only while no lock is pending and the paused activity is
            // still the current one; with the flag set, the stored time is left as it is.
            if (!await IsAutoLockRequiredAsync().ConfigureAwait(false) &&
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity == activity)
            {
                await SavePauseTimeAsync().ConfigureAwait(false);
            }

            if (!IsActivityIgnored(activity))
            {
                // Removes the input handlers attached in OnActivityResumed.
                DetachInputHandlers(activity);
            }
        }

        /// <inheritdoc />
        public override async void OnActivityResumed(Activity activity)
        {
            // Resumes of the lock screen, or while it is showing, neither reset timestamps nor
            // trigger another lock.
            if (activity is ActivityHost || ActivityHost.IsShowing)
            {
                return;
            }

            // Reset before the check below, so BackgroundedTime is then close to zero and the lock
            // decision rests on the stored flag and the persisted pause time.
            _unlockedUtcDateTime = DateTime.UtcNow;

            if (IsActivityIgnored(activity) || IsFragmentIgnored(activity))
            {
                return;
            }

            if (await IsLockedAsync().ConfigureAwait(false))
            {
                // animate false adds NoAnimation, so the lock screen appears without a transition
                // on resume.
                await ShowLockScreenAsync(activity, false).ConfigureAwait(false);
            }

            AttachInputHandlers(activity);
            // Handlers and the idle timer start even when a lock screen was just launched.
            await StartLockTimerAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Requests an immediate app lock
        /// Does not trigger lock if it is already on an app lock screen.
        /// </summary>
        public void RequestLockNow()
        {
            RequestLockNow(null);
        }

        /// <summary>
        /// Requests an immediate app lock
        /// Does not trigger lock if it is already on an app lock screen.
        /// </summary>
        /// <param name="callback">The callback to execute after all lock navigation is complete.</param>
        public void RequestLockNow(Action callback)
        {
            // Runs on the thread pool and returns at once; callers cannot await completion.
            Task.Run(async () =>
            {
                _taskCompletionSource?.TrySetCanceled();

                // Already locked with the lock screen in front: the callback runs right away and
                // nothing is relaunched.
                if (await IsAutoLockRequiredAsync() &&
                    Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is ActivityHost)
                {
                    callback?.Invoke();
                    return;
                }

                if (callback != null)
                {
                    // Only callers with a callback get a waiter, completed by OnActivityStarted or
                    // by an early exit of ShowLockScreenAsync.
                    _taskCompletionSource = new TaskCompletionSource<bool>();
                }

                await ShowLockScreenAsync(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, true).ConfigureAwait(false);
                if (_taskCompletionSource != null && callback != null)
                {
                    // The callback runs whether the result is true or false; if the waiter is
                    // cancelled, the await throws and the callback is skipped.
                    await _taskCompletionSource.Task;
                    _taskCompletionSource = null;
                    callback();
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Determines whether the app lock is not shown on the given activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns><c>true</c> if the activity is ignored.</returns>
        public bool IsActivityIgnored(Activity activity)
        {
            // Matches the exact runtime type; subclasses of a registered type are not ignored.
            return _appLockActivities.Contains(activity.GetType());
        }

        /// <summary>
        /// Determines whether the app lock is not shown on the fragment hosted by the given activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns><c>true</c> if the hosted fragment is ignored.</returns>
        public bool IsFragmentIgnored(Activity activity)
        {
            // Only MainActivity is checked for hosted fragments; every other activity counts as
            // not ignored here.
            if (!(activity is MainActivity mainActivity))
            {
                return false;
            }

            var fragment = mainActivity.SupportFragmentManager.FindFragmentById(AppLockFragmentRootId);
            // An empty root container counts as ignored, so no lock is shown while no fragment is
            // present.
            return fragment is null || _appLockFragments.Contains(fragment.GetType());
        }

        private async Task<TimeSpan> GetStoredElapsedAsync()
        {
            var backgroundTime = await _sharedPreferencesRepository.Value.GetDateTimeAsync(LocalSettingKeys.AppBackgroundTime).ConfigureAwait(false);
            // A missing stored time falls back to now, giving zero elapsed; a time stored seven
            // minutes ago gives seven minutes.
            return DateTime.UtcNow - backgroundTime.GetValueOrDefault(DateTime.UtcNow);
        }

        private async Task<bool> IsAutoLockRequiredAsync()
        {
            var isAutoLockRequired = await _sharedPreferencesRepository.Value.GetBoolAsync(LocalSettingKeys.IsAutoLockRequired).ConfigureAwait(false);
            // A missing value counts as false.
            return isAutoLockRequired.HasValue && isAutoLockRequired.Value;
        }

        private async Task SavePauseTimeAsync()
        {
            // Callers set _unlockedUtcDateTime first, since that value, not the current time, is
            // what gets stored.
            await _sharedPreferencesRepository.Value.SaveDateTimeAsync(LocalSettingKeys.AppBackgroundTime, _unlockedUtcDateTime).ConfigureAwait(false);
        }

        private async Task ShowLockScreenAsync(Activity activity, bool animate)
        {
            // On an ignored screen no lock is shown, and a waiting RequestLockNow receives false.
            if (activity != null && (IsActivityIgnored(activity) || IsFragmentIgnored(activity)))
            {
                _taskCompletionSource?.TrySetResult(false);
                return;
            }

            Context context;
            try
            {
                // Falls back to the application context when the activity is null or destroyed, or
                // when its wrapper is already disposed.
                context = activity != null && !activity.IsDestroyed ? activity : Application.Context;
            }
            catch (ObjectDisposedException)
            {
                context = Application.Context;
            }

            var isAuthenticated = await _sharedPreferencesRepository.Value.GetBoolAsync(LocalSettingKeys.IsAuthenticated).ConfigureAwait(false);
            // Started here but awaited only after the authentication check, so both reads are in
            // flight together.
            var isAutoLockRequiredTask = _sharedPreferencesRepository.Value.GetBoolAsync(LocalSettingKeys.IsAutoLockRequired).ConfigureAwait(false);
            // Unauthenticated users get no lock screen; when a stored token exists, a notice goes
            // to messenger listeners instead.
            if (!isAuthenticated.GetValueOrDefault())
            {
                var token = await GetStoredObjectAsync<BffApiTokenDetails>(LocalSettingKeys.BffApiTokenDetails);
                if (token != null)
                {
                    _messenger.Value.Send(new ObjectNotice(this));
                }

                _taskCompletionSource?.TrySetResult(false);
                return;
            }

            var isAutoLockRequired = await isAutoLockRequiredTask;
            // The lock screen is already in front, so it is not launched a second time.
            if (isAutoLockRequired.GetValueOrDefault() &&
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is ActivityHost)
            {
                _taskCompletionSource?.TrySetResult(false);
                return;
            }

            // Set before launching, so IsLockedAsync keeps reporting locked, even across restarts,
            // until SetUnlockedAsync clears it.
            await _sharedPreferencesRepository.Value.SaveBoolAsync(LocalSettingKeys.IsAutoLockRequired, true).ConfigureAwait(false);

            var intent = new Intent(context, typeof(ActivityHost));
            intent.AddFlags(ActivityFlags.NewTask);
            if (!animate)
            {
                intent.AddFlags(ActivityFlags.NoAnimation);
            }

            // Started from the activity itself; with no activity nothing is launched.
            activity?.StartActivity(intent);
        }

        private void AttachInputHandlers(Activity activity)
        {
            // Only activities implementing IInputInterceptor expose the input events; others get
            // no idle-timer resets from input.
            if (!(activity is IInputInterceptor inputInterceptor))
            {
                return;
            }

            // Added on every resume and removed on pause, so the handlers do not pile up.
            inputInterceptor.BeforeTouch += OnBeforeTouch;
            inputInterceptor.BeforeKeyDown += OnBeforeKeyDown;
        }

        private void DetachInputHandlers(Activity activity)
        {
            if (!(activity is IInputInterceptor inputInterceptor))
            {
                return;
            }

            inputInterceptor.BeforeTouch -= OnBeforeTouch;
            inputInterceptor.BeforeKeyDown -= OnBeforeKeyDown;
        }

        private void OnBeforeKeyDown(object sender, EventArgs e)
        {
            // Moved off the calling thread so input handling is not delayed; bursts of key presses
            // collapse into one poll.
            Task.Run(PollLockStateAsync).ConfigureAwait(false);
        }

        private void OnBeforeTouch(object sender, Di.MotionEvent e)
        {
            Task.Run(PollLockStateAsync).ConfigureAwait(false);
        }

        private async Task PollLockStateAsync()
        {
            // A poll is already pending, so this input is dropped: taps at 0.0 s, 0.3 s and 0.8 s
            // restart the timer once, at about 1.0 s.
            if (Interlocked.CompareExchange(ref _isRunning, 1, 0) != 0)
            {
                return;
            }

            // Cancels any earlier delay before creating a fresh token for this one.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Essentially a side-wide mutex to create a debounce of sorts
                // by delaying checks for a little while, but allow the pauses
                // to be cancellable such that the check doesn't linger on
                // after the application has been closed.
                await Task.Delay(TimeSpan.FromSeconds(1), _cancellationTokenSource.Token).ConfigureAwait(false);

                // if the idle check hasn't been cancelled
                // restart the lock timer.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    await StartLockTimerAsync().ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                // Cleared in finally, so a cancelled delay still lets later input start a new
                // poll.
                Interlocked.Exchange(ref _isRunning, 0);
            }
        }

        private void StopLockTimer()
        {
            // Also cancels a pending debounce delay, so a poll waiting at pause time does not
            // restart the timer afterwards.
            _cancellationTokenSource?.Cancel();

            if (_lockTimer != null)
            {
                // Disposed and cleared so StartLockTimerAsync can create a fresh timer.
                _lockTimer.Dispose();
                _lockTimer = null;
            }
        }

        private async Task StartLockTimerAsync()
        {
            // Stop the background idle timer.
            StopLockTimer();
            // Input or a resume marks the start of a new idle period.
            _unlockedUtcDateTime = DateTime.UtcNow;

            // Lock the app once the timeout elapses.
            var lockTimeout = await GetLockTimeoutAsync().ConfigureAwait(false);
            // OnLockTimeout stops this timer first, so each start leads to at most one lock
            // request.
            _lockTimer = new TimeoutCancellationSource(OnLockTimeout, null, lockTimeout, lockTimeout);
            // Persisted so that after a restart the stored elapsed time counts from this moment.
            await SavePauseTimeAsync().ConfigureAwait(false);
        }

        private async Task<TimeSpan> GetLockTimeoutAsync()
        {
            if (_appLockTimeout.HasValue)
            {
                return _appLockTimeout.GetValueOrDefault();
            }

            // Races configuration against three seconds: if the delay wins, the five-minute
            // fallback is returned and the configuration task is left running.
            var delayTask = Task.Delay(TimeSpan.FromSeconds(3));
            var timeoutTask = _configurationService.Value.GetTimespanAsync(ConfigurationKeys.AppLockTimeout);
            if (await Task.WhenAny(delayTask, timeoutTask).ConfigureAwait(false) == delayTask)
            {
                return BackgroundTimeThreshold;
            }

            // Cached, so later calls skip configuration and the three-second race.
            _appLockTimeout = await timeoutTask;
            return _appLockTimeout.GetValueOrDefault();
        }

        private void OnLockTimeout(object state)
        {
            // Stopped before locking so the timer cannot request a second lock.
            StopLockTimer();
            RequestLockNow();
        }

        private async Task<T> GetStoredObjectAsync<T>(string key)
        {
            // A missing or empty value yields default, and malformed JSON also yields default
            // instead of throwing.
            var serializedData = await _sharedPreferencesRepository.Value.GetStringAsync(key);
            if (string.IsNullOrEmpty(serializedData))
            {
                return default(T);
            }

            try
            {
                var deserializedData = JsonConvert.DeserializeObject<T>(serializedData);

                return deserializedData;
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
