/*
 * Wraps the Android LocationManager behind ILocationService2. It checks or requests coarse and
 * fine location permission through the current activity, registers a nested listener for one-shot
 * and periodic updates, and reads last-known fixes, SIM or network country codes and geocoded
 * country codes. Fixes reach the rest of the app as PositionHolder messages on the lazily resolved
 * IMessenger, and the LocationActivated weak event passes Frequency values to subscribers. The
 * permission flags, the listener and the permission cancellation source are shared state.
 * StartListeningForLocationAsync first tears down any earlier listener and cancels a pending
 * request, then checks or requests permission before registering.
 */
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Telephony;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Droid;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using WeakEvent;
using Intent = Android.Content.Intent;
using Task = System.Threading.Tasks.Task;

namespace App.Claims
{
    public class LocationService : ILocationService2, IDisposable
    {
        /// <summary>
        /// Request code passed with the location permission request to the activity.
        /// </summary>
        private const int LocationPermissionRequestCode = 16;

        /// <summary>
        /// Used only to read and save persisted settings: the permission-request timestamp and the
        /// flag marking the location settings dialog as seen.
        /// </summary>
        private readonly Lazy<IEventPublisher> userSettingsServiceLazy;
        /// <summary>
        /// Handed to each listener, which holds it weakly; also used here to send ErrorReport
        /// messages and empty PositionHolder messages.
        /// </summary>
        private readonly Lazy<IMessenger> messengerLazy;

        /// <summary>
        /// Created on first access by the LocationManager property and disposed in Dispose(true).
        /// </summary>
        private LocationManager locationManager;
        /// <summary>
        /// At most one listener is held. GetCurrentLocationAsync or StartListeningForLocation
        /// creates it on demand, and the stop paths remove its updates, dispose it and clear it.
        /// </summary>
        private LocationListener locationListener;

        /// <summary>
        /// Read by ShouldShowPermissionDialog; when true, permission requests return false without
        /// prompting.
        /// </summary>
        private bool isPermissionPreviouslyDenied;

        /// <summary>
        /// Requested together, and both are scanned for a rationale in
        /// IsPermissionsPreviouslyDenied.
        /// </summary>
        private readonly string[] permissionArray = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation };
        /// <summary>
        /// Subscriptions are weak, so a LocationActivated handler does not keep its subscriber
        /// alive through this service.
        /// </summary>
        private readonly WeakEventSource<ResultEventArgs> locationActivatedSource = new WeakEventSource<ResultEventArgs>();

        /// <summary>
        /// Both flags start true, so GetCurrentLocationAsync tries for a fix before any permission
        /// check has run; CheckPermissions and HasLocationPermissions overwrite them.
        /// </summary>
        private bool hasCoarsePermission = true;
        private bool hasFinePermission = true;
        /// <summary>
        /// Replaced on each permission request. Cancelling it aborts the in-flight request, which
        /// then returns false.
        /// </summary>
        private CancellationTokenSource permissionCancellationSource;

        /// <summary>
        /// Dependencies are Lazy, so nothing is resolved until a method needs storage or messaging.
        /// </summary>
        public LocationService(
            Lazy<IEventPublisher> userSettingsServiceLazy,
            Lazy<IMessenger> messengerLazy)
        {
            this.userSettingsServiceLazy = userSettingsServiceLazy;
            this.messengerLazy = messengerLazy;
        }

        /// <summary>
        /// Dispose(false) does no work, since all cleanup sits under the disposing branch.
        /// </summary>
        ~LocationService()
        {
            Dispose(false);
        }

        public event EventHandler<ResultEventArgs> LocationActivated
        {
            add => this.locationActivatedSource.Subscribe(value);
            remove => this.locationActivatedSource.Unsubscribe(value);
        }

        /// <summary>
        /// Gets the Android Location Manager.
        /// </summary>
        private LocationManager LocationManager
        {
            get
            {
                if (this.locationManager == null)
                {
                    this.locationManager = Android.App.Application.Context.GetSystemService(Context.LocationService) as LocationManager;
                }

                return this.locationManager;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is suppressed because the managed cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the current location.
        /// </summary>
        /// <returns>A task to be awaited.</returns>
        public Task<Position> GetCurrentLocationAsync()
        {
            // Both flags false means a check or request found neither permission granted, so no
            // provider is queried and the result is null.
            if (!this.hasCoarsePermission && !this.hasFinePermission)
            {
                return Task.FromResult<Position>(null);
            }

            // Empty Criteria sets no accuracy or power constraint. Passing true limits
            // GetBestProvider to enabled providers, so null means none is enabled.
            var crit = new Criteria();
            var provider = this.LocationManager?.GetBestProvider(crit, true);
            if (provider == null)
            {
                return Task.FromResult<Position>(null);
            }

            // A cached fix from any enabled provider is returned at once, with no new request.
            var myLocation = this.GetLastKnownLocation();
            if (myLocation != null)
            {
                return Task.FromResult(myLocation);
            }

            // Reuses a running listener so a one-shot request does not add a second one.
            if (this.locationListener == null)
            {
                this.locationListener = new LocationListener(this, this.messengerLazy);
            }

            try
            {
                // The one-shot fix is delivered on the main looper through the listener, as a
                // PositionHolder message plus LocationActivated, not through this task.
                this.LocationManager?.RequestSingleUpdate(crit, this.locationListener, Looper.MainLooper);
            }
            catch (Exception e)
            {
                this.messengerLazy.Value.Send(new ErrorReport(this, e));
            }

            // Null here means a fresh fix was requested; callers must receive it through the
            // messenger.
            return Task.FromResult<Position>(null);
        }

        public async Task StartListeningForLocationAsync()
        {
            // Clears any earlier listener and cancels any pending permission request first, so
            // repeated calls do not stack listeners.
            this.StopListeningForLocation();

            var hasPermission = this.CheckPermissions();
            if (!hasPermission)
            {
                // Prompts only when the current check fails. The prompt itself may be skipped by
                // the throttle in ShouldShowPermissionDialog, which yields false.
                hasPermission = await this.RequestLocationPermissionAsync();
            }

            if (hasPermission)
            {
                this.StartListeningForLocation();
            }
        }

        public Task StopListeningForLocationAsync()
        {
            this.StopListeningForLocation();

            if (this.locationListener != null)
            {
                this.LocationManager?.RemoveUpdates(this.locationListener);
                this.locationListener.Dispose();
                this.locationListener = null;
            }

            // Returns an already-completed task.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Get the user's country from the sim.
        /// </summary>
        /// <returns>the country.</returns>
        public string GetUserCountryFromSim()
        {
            try
            {
                // Every failure path, including any exception, returns an empty string rather than
                // null.
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity == null)
                {
                    return string.Empty;
                }

                // Get device country based on SIM card (SimCountryIso)
                var telephonyManager = (TelephonyManager)activity.GetSystemService(Context.TelephonyService);
                if (telephonyManager == null)
                {
                    return string.Empty;
                }

                string country = telephonyManager.SimCountryIso;
                // Only two-letter codes are accepted, lower-cased; for example "US" becomes "us".
                if (country != null && country.Length == 2) // SIM country code is available
                {
                    return country.ToLower();
                }
                else if (telephonyManager.PhoneType != PhoneType.Cdma) // network country is unreliable on CDMA
                {
                    // Falls back to the network country when the SIM gives no usable code, except
                    // on CDMA phones.
                    country = telephonyManager.NetworkCountryIso;
                    if (country != null && country.Length == 2) // network country code is available
                    {
                        return country.ToLower();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when neither code is usable, on a CDMA phone without a SIM code, or after an
            // exception.
            return string.Empty;
        }

        /// <summary>
        /// Gets the country async.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>A task to be awaited.</returns>
        public async Task<string> GetUserCountryFromLocationAsync(Position position)
        {
            // The activity serves as the Geocoder context, so without one no lookup is tried.
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity == null)
            {
                return string.Empty;
            }

            try
            {
                if (position != null)
                {
                    var geocoder = new Geocoder(activity);
                    // Asks for at most one address and uses only its CountryCode.
                    var addresses = await geocoder.GetFromLocationAsync(
                        position.Latitude,
                        position.Longitude,
                        1);
                    if (addresses != null && addresses.Count > 0)
                    {
                        // A null CountryCode makes this return null rather than an empty string.
                        return addresses[0].CountryCode?.ToLower();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached for a null position, an empty address list or any exception.
            return string.Empty;
        }

        /// <summary>
        /// Gets the last known position in order to calculate country
        /// </summary>
        /// <returns>The last know the geo position.</returns>
        private Position GetLastKnownLocation()
        {
            // Enabled providers are tried in order and the first non-null cached fix wins. An
            // exception from one provider is swallowed, so the scan continues with the next.
            var providers = this.LocationManager?.GetProviders(true)?.ToList();
            if (providers == null || !providers.Any())
            {
                return null;
            }

            Android.Locations.Location lastLocationKnown = null;
            foreach (var provider in providers)
            {
                try
                {
                    lastLocationKnown = this.LocationManager?.GetLastKnownLocation(provider);
                    if (lastLocationKnown != null)
                    {
                        break;
                    }
                }
                catch
                {
                }
            }

            if (lastLocationKnown != null)
            {
                // Only latitude and longitude are copied. The fix's time and accuracy are dropped,
                // so an old fix is returned as readily as a fresh one.
                return new Position()
                {
                    Latitude = lastLocationKnown.Latitude,
                    Longitude = lastLocationKnown.Longitude,
                };
            }

            return null;
        }

        /// <summary>
        /// Requests the location permission asynchronously.
        /// </summary>
        /// <returns>result task.</returns>
        private async Task<bool> RequestLocationPermissionAsync()
        {
            // Cancelling the previous source makes an earlier in-flight request stop at its next
            // token check or pending await, so only the newest request completes.
            this.permissionCancellationSource?.Cancel();

            this.permissionCancellationSource = new CancellationTokenSource();
            // The current activity must implement IPermissionRequester to make the request and
            // deliver its result; otherwise false is returned.
            var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as IPermissionRequester;
            if (currentActivity == null)
            {
                return false;
            }

            // Turns the activity's one-off result event into an awaitable task.
            var tcs = new TaskCompletionSource<PermissionsResultEventArgs>();
            void OnPermissionsRequested(object sender, PermissionsResultEventArgs e)
            {
                // The handler unsubscribes itself so a later request's result cannot reach it;
                // TrySetResult tolerates a second completion.
                currentActivity.PermissionsRequested -= OnPermissionsRequested;
                tcs.TrySetResult(e);
            }

            try
            {
                // Throttle check: no prompt within seven days of the last one, or when
                // isPermissionPreviouslyDenied is set.
                var shouldShowPermissionDialog = await this.ShouldShowPermissionDialog();
                this.permissionCancellationSource.Token.ThrowIfCancellationRequested();
                if (!shouldShowPermissionDialog)
                {
                    return false;
                }

                // From here, cancellation also cancels tcs, so the await on tcs.Task throws
                // OperationCanceledException and the request returns false.
                this.permissionCancellationSource.Token.Register(() => tcs.TrySetCanceled());
                // Subscribing before RequestPermissions is called means the result cannot arrive
                // before the handler exists.
                currentActivity.PermissionsRequested += OnPermissionsRequested;
                // The timestamp is saved before the dialog appears, so even an unanswered request
                // blocks further prompts for seven days.
                await this.userSettingsServiceLazy.Value.SaveDateTimeAsync(
                    CoreConstants.StorageKeys.PermissionRequested,
                    DateTime.UtcNow);

                this.permissionCancellationSource.Token.ThrowIfCancellationRequested();
                // Waits 300 ms before requesting; cancellation during the wait ends the request.
                await Task.Delay(300, this.permissionCancellationSource.Token);

                this.permissionCancellationSource.Token.ThrowIfCancellationRequested();
                // Marshalled to the main thread for the activity call.
                await MainThread.InvokeOnMainThreadAsync(() => currentActivity.RequestPermissions(this.permissionArray, LocationPermissionRequestCode));

                var result = await tcs.Task;
                // Checked again so a cancellation that raced the result still yields false.
                this.permissionCancellationSource.Token.ThrowIfCancellationRequested();

                var hasPermission = this.HasLocationPermissions(result);
                return hasPermission;
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Removes the handler on every exit, including the early return and cancellation,
                // where the handler never ran.
                currentActivity.PermissionsRequested -= OnPermissionsRequested;
            }

            // Reached only after cancellation.
            return false;
        }

        /// <summary>
        /// Have Location Permissions.
        /// </summary>
        /// <param name="result">result.</param>
        /// <returns>result.</returns>
        private bool HasLocationPermissions(PermissionsResultEventArgs result)
        {
            this.isPermissionPreviouslyDenied = !this.IsPermissionsPreviouslyDenied();

            // Permissions and GrantResults are parallel arrays. Only the two location entries
            // update the flags, and a permission missing from the result leaves its flag
            // unchanged. Example: fine denied and coarse granted gives hasFinePermission false,
            // hasCoarsePermission true and a result of true.
            for (var i = 0; i < result.Permissions.Length; ++i)
            {
                var permission = result.Permissions[i];
                if (permission == Android.Manifest.Permission.AccessFineLocation)
                {
                    this.hasFinePermission = result.GrantResults[i] == Permission.Granted;
                }
                else if (permission == Android.Manifest.Permission.AccessCoarseLocation)
                {
                    this.hasCoarsePermission = result.GrantResults[i] == Permission.Granted;
                }
            }

            return this.hasFinePermission || this.hasCoarsePermission;
        }

        /// <summary>
        /// Check permissions for currently running app
        /// </summary>
        /// <returns>check permissions.</returns>
        private bool CheckPermissions()
        {
            // Refreshes both flags from the current grant state. Without an IPermissionRequester
            // activity it returns false and leaves the flags as they were.
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is IPermissionRequester currentActivity)
            {
                this.hasFinePermission = currentActivity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted;
                this.hasCoarsePermission = currentActivity.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
                return this.hasFinePermission || this.hasCoarsePermission;
            }

            return false;
        }

        /// <summary>
        /// Removes updates, disposes and clears the listener, then cancels any pending permission
        /// request. Each step is null-guarded, so repeated calls do nothing extra.
        /// </summary>
        private void StopListeningForLocation()
        {
            if (this.locationListener != null)
            {
                this.LocationManager?.RemoveUpdates(this.locationListener);
                this.locationListener.Dispose();
                this.locationListener = null;
            }

            this.permissionCancellationSource?.Cancel();
        }

        /// <summary>
        /// Starts the listening for location.
        /// </summary>
        private void StartListeningForLocation()
        {
            // Relies on the flags last set by CheckPermissions or HasLocationPermissions.
            if (!this.hasFinePermission && !this.hasCoarsePermission)
            {
                return;
            }

            if (this.locationListener == null)
            {
                this.locationListener = new LocationListener(this, this.messengerLazy);
            }

            var crit = new Criteria();
            // With no enabled provider, a PositionHolder with a null position goes out, and the
            // settings prompt starts on a background task that is not awaited.
            var providers = this.LocationManager?.GetProviders(crit, true);
            if (providers == null || !providers.Any())
            {
                this.messengerLazy.Value.Send(new PositionHolder(this, null));
                Task.Run(this.ShowAndroidSettingsAsync);
                return;
            }

            var provider = this.LocationManager?.GetBestProvider(crit, true);

            try
            {
                // The one-shot request gives a first fix. Periodic updates from the best provider
                // then come no more often than every 300000 ms (five minutes) and only after a
                // move of at least 1000 metres.
                this.LocationManager?.RequestSingleUpdate(crit, this.locationListener, Looper.MainLooper);
                if (provider != null)
                {
                    this.LocationManager?.RequestLocationUpdates(
                        provider,
                        300000,
                        1000,
                        this.locationListener);
                }
            }
            catch (Exception e)
            {
                this.messengerLazy.Value.Send(new ErrorReport(this, e));
            }

            if (provider == null)
            {
                return;
            }

            // An existing cached fix from the best provider raises LocationActivated with
            // Frequency.First at once, without waiting for the listener.
            var current = this.LocationManager?.GetLastKnownLocation(provider);
            if (current != null)
            {
                this.OnLocationActivated(new ResultEventArgs(Frequency.First));
            }
        }

        private void OnLocationActivated(ResultEventArgs state)
        {
            this.locationActivatedSource.Raise(this, state);
        }

        private bool IsPermissionsPreviouslyDenied()
        {
            // ORs ShouldShowRequestPermissionRationale over both permissions: true if either would
            // show a rationale, and false when no IPermissionRequester activity exists.
            bool shouldShowPermissionDialog = false;
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is IPermissionRequester currentActivity)
            {
                for (var i = 0; i < this.permissionArray.Length; ++i)
                {
                    shouldShowPermissionDialog |= currentActivity.ShouldShowRequestPermissionRationale(this.permissionArray[i]);
                }
            }

            return shouldShowPermissionDialog;
        }

        private async Task ShowAndroidSettingsAsync()
        {
            // A missing stored value counts as not seen, so the dialog keeps appearing until the
            // negative button is pressed.
            var hasSeenMessage = await this.userSettingsServiceLazy.Value.GetBoolAsync(
                CoreConstants.StorageKeys.HasSeenGPSBackgroundMessage);
            if (hasSeenMessage.HasValue && hasSeenMessage.Value)
            {
                return;
            }

            // The dialog is built and shown on the main thread, since this method runs from
            // Task.Run.
            await MainThread.InvokeOnMainThreadAsync(() => this.ShowSettingsDialog());
        }

        private void ShowSettingsDialog()
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(activity.GetString(Resource.String.android_location_dialog_title));
            builder.SetMessage(activity.GetString(Resource.String.android_location_dialog_message));
            // Not cancelable, so the dialog closes only through one of its buttons.
            builder.SetCancelable(false);

            // Declared before the handler so the lambda can dismiss it. Create assigns it before
            // Show, so it is set by the time a button is pressed.
            AlertDialog dialog = null;
            builder.SetNegativeButton(Resource.String.android_location_dialog_negative_button, async (sender, e) =>
            {
                dialog.Dismiss();
                // The negative button raises Frequency.Third and removes periodic updates, but the
                // listener object stays referenced.
                this.OnLocationActivated(new ResultEventArgs(Frequency.Third));

                if (this.locationListener != null)
                {
                    this.LocationManager?.RemoveUpdates(this.locationListener);
                }

                // Persisting the flag stops ShowAndroidSettingsAsync from showing the dialog
                // again.
                await this.userSettingsServiceLazy.Value.SaveBoolAsync(
                    CoreConstants.StorageKeys.HasSeenGPSBackgroundMessage,
                    true);
            });
            builder.SetPositiveButton(Resource.String.android_location_dialog_positive_button, (sender, e) =>
            {
                // Opens the system location source settings; the positive button leaves the dialog
                // to the platform and does not start listening again.
                var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                activity.StartActivity(intent);
            });

            dialog = builder.Create();
            dialog.Show();
        }

        private async Task<bool> ShouldShowPermissionDialog()
        {
            var date = await this.userSettingsServiceLazy.Value.GetDateTimeAsync(
                CoreConstants.StorageKeys.PermissionRequested);
            // Example: a request saved 3 days ago gives TotalDays 3 < 7, so no dialog. After 7
            // days or more, or with no stored date, prompting depends only on
            // isPermissionPreviouslyDenied.
            var hasRequestedPermissionInLastWeek =
                date.HasValue &&
                (DateTime.UtcNow - date.Value).TotalDays < 7;

            return !this.isPermissionPreviouslyDenied && !hasRequestedPermissionInLastWeek;
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.StopListeningForLocation();

                if (this.locationListener != null)
                {
                    this.LocationManager?.RemoveUpdates(this.locationListener);
                    this.locationListener.Dispose();
                    this.locationListener = null;
                }

                // Only the cached manager is disposed and cleared; the LocationManager property
                // creates a new one if the service is used again.
                if (this.locationManager != null)
                {
                    this.locationManager.Dispose();
                    this.locationManager = null;
                }
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so Android can call it as an ILocationListener. It holds
        /// the service and the messenger weakly, so the platform's reference to the listener does
        /// not keep them alive.
        /// </summary>
        private class LocationListener : Java.Lang.Object, ILocationListener
        {
            private readonly WeakReference<Lazy<IMessenger>> messengerLazy;
            private readonly WeakReference<LocationService> locationService;

            public LocationListener(LocationService locationService, Lazy<IMessenger> messengerLazy)
            {
                this.messengerLazy = new WeakReference<Lazy<IMessenger>>(messengerLazy);
                this.locationService = new WeakReference<LocationService>(locationService);
            }

            /// <summary>
            /// JNI constructor used when the runtime wraps an existing Java object. Its weak
            /// references stay null, which the null checks in OnLocationChanged cover.
            /// </summary>
            public LocationListener(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public void OnLocationChanged(Android.Locations.Location location)
            {
                if (this.messengerLazy != null &&
                    this.messengerLazy.TryGetTarget(out Lazy<IMessenger> messenger))
                {
                    // Each fix is published as a PositionHolder with this listener as sender, and
                    // LocationActivated then fires with Frequency.First.
                    messenger.Value.Send(
                        new PositionHolder(
                            this,
                            new Position
                            {
                                Latitude = location.Latitude,
                                Longitude = location.Longitude
                            }));
                }

                if (this.locationService != null &&
                    this.locationService.TryGetTarget(out LocationService locationService))
                {
                    locationService.OnLocationActivated(
                        new ResultEventArgs(Frequency.First));
                }
            }

            /// <summary>
            /// Provider enable, disable and status callbacks are ignored; provider availability is
            /// checked only when listening starts.
            /// </summary>
            public void OnProviderDisabled(string provider)
            {
            }

            public void OnProviderEnabled(string provider)
            {
            }

            public void OnStatusChanged(string provider, Availability status, Bundle extras)
            {
            }
        }
    }
}
