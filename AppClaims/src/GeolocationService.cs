/*
 * Provides device location, country lookup and location-permission handling for an Android MAUI
 * app on top of the platform LocationManager. Location fixes flow from Android into the nested
 * LocationListener, which publishes a LocationChangedMessage on the shared messenger and raises
 * LocationActivated on the service. StartListeningForLocationAsync drives the main path: it clears
 * earlier updates, checks or requests the location permissions, then starts a single update plus
 * periodic updates. The two permission flags are shared state: the permission checks and results
 * write them, and GetCurrentLocationAsync and RestartLocationUpdates read them. The listener is
 * recreated after every removal and must be unregistered from LocationManager before it is
 * disposed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Provider;
using WeakEvent;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.Features.Android.Plugin.Interfaces;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using Android.Telephony;

namespace App.Claims;

/// <summary>
/// Geolocation service.
/// </summary>
public class GeolocationService : ILocationService2, IDisposable
{
    /// <summary>
    /// Permissions requested together in one system prompt;
    /// UserPreviouslyDeniedViaFineLocationPermissions walks the same array.
    /// </summary>
    private readonly string[] _permissions =
    {
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.AccessCoarseLocation
    };

    /// <summary>
    /// Lazy wrappers defer resolving the store and messenger until first use, so constructing the
    /// service stays cheap.
    /// </summary>
    private readonly System.Lazy<IInsecureKeyStore> insecureKeyStore;
    private readonly System.Lazy<ISharedMessenger> sharedMessenger;
    /// <summary>
    /// Backs LocationActivated; handlers are kept in a WeakEventSource instead of a plain delegate
    /// field.
    /// </summary>
    private readonly WeakEventSource<ResultEventArgs> locationOverrideEventSource = new ();
    private LocationManager locationManager;
    private LocationListener locationListener;
    /// <summary>
    /// Set after a permission result arrives; once true, ShouldAskForPermissionAsync stops any
    /// further prompt for this instance.
    /// </summary>
    private bool hasPromptedUser;
    private CancellationTokenSource locationRequestCts;
    /// <summary>
    /// Both flags start true, so GetCurrentLocationAsync tries the providers before any permission
    /// check has run; EnforceFineLocationPermission and SaveFineLocationPermissionResult overwrite
    /// them.
    /// </summary>
    private bool locationAccessGranted = true;
    private bool fineLocationAccessGranted = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="GeolocationService"/> class.
    /// </summary>
    /// <param name="insecureKeyStore">Inject <see cref="insecureKeyStore"/>.</param>
    /// <param name="sharedMessenger">Inject <see cref="sharedMessenger"/>.</param>
    public GeolocationService(System.Lazy<IInsecureKeyStore> insecureKeyStore, System.Lazy<ISharedMessenger> sharedMessenger)
    {
        this.insecureKeyStore = insecureKeyStore;
        this.sharedMessenger = sharedMessenger;
    }

    ~GeolocationService()
    {
        // With disposing false, Dispose returns at once, so the finalizer releases nothing.
        this.Dispose(false);
    }

    /// <summary>
    /// Invokes when the location is overridden.
    /// </summary>
    public event EventHandler<ResultEventArgs> LocationActivated
    {
        add => this.locationOverrideEventSource.Subscribe(value);
        remove => this.locationOverrideEventSource.Unsubscribe(value);
    }

    /// <summary>
    /// Fetched from the application context on first access and cached; Dispose clears the field,
    /// so the next access fetches it again.
    /// </summary>
    private LocationManager LocationManager => this.locationManager ??= Android.App.Application.Context.GetSystemService(Context.LocationService) as LocationManager;

    /// <inheritdoc />
    public void Dispose()
    {
        // SuppressFinalize is called because the managed cleanup has already run.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    public Task<Position> GetCurrentLocationAsync()
    {
        // Gives up only when both fine and coarse access are known to be denied; either one is
        // enough to continue.
        if (!this.locationAccessGranted && !this.fineLocationAccessGranted)
        {
            // we don't have the required permissions to access the location
            return Task.FromResult<Position>(null);
        }

        var criteria = new Criteria();
        // Only enabled providers count, so null here means no usable location source.
        var provider = this.LocationManager?.GetBestProvider(criteria, true);
        if (provider == null)
        {
            return Task.FromResult<Position>(null);
        }

        // try getting the device caches location first.
        var cachedLocation = this.GetCachedLocation();
        // A cached fix is returned right away and no new update is requested.
        if (cachedLocation != null)
        {
            return Task.FromResult(cachedLocation);
        }

        // don't have a cached location, request a single update from the location service.
        this.locationListener ??= new LocationListener(this, this.sharedMessenger);
        try
        {
            // The fix arrives later on the main looper through LocationListener.OnLocationChanged,
            // which publishes it as a LocationChangedMessage, not through this method's result.
            this.LocationManager?.RequestSingleUpdate(
                criteria,
                this.locationListener,
                Looper.MainLooper);
        }
        catch (System.Exception exception)
        {
            // Failures are reported as diagnostics instead of thrown, so callers still get a
            // completed task.
            this.sharedMessenger.Value.Send(new DiagnosticsMessage(this, exception));
        }

        // Returns null even when an update was requested; callers must wait for the message or
        // LocationActivated to get the position.
        return Task.FromResult<Position>(null);
    }

    /// <inheritdoc />
    public async Task StartListeningForLocationAsync()
    {
        // Clears any earlier listener and cancels a pending permission prompt, so repeated calls
        // never register two listeners.
        this.RemoveLocationUpdates();

        // Reads the current grant state first; the prompt runs only when neither permission is
        // already held.
        var permissionsGranted = this.EnforceFineLocationPermission();
        if (!permissionsGranted)
        {
            permissionsGranted = await this.EnsurePermissionsAsync();
        }

        if (permissionsGranted)
        {
            this.RestartLocationUpdates();
        }
    }

    /// <inheritdoc />
    public Task StopListeningForLocationAsync()
    {
        // RemoveLocationUpdates already unregisters and disposes the listener and nulls the field,
        // so in this path the following block finds it null.
        this.RemoveLocationUpdates();
        if (this.locationListener != null)
        {
            this.LocationManager?.RemoveUpdates(this.locationListener);
            this.locationListener.Dispose();
            this.locationListener = null;
        }

        // Returns an already completed task; the method does no asynchronous work.
        return Task.FromResult(0);
    }

    /// <inheritdoc />
    public string GetUserCountryFromSim()
    {
        try
        {
            // Without a foreground activity there is no context to get the telephony service from,
            // so an empty string is returned.
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity == null)
            {
                return string.Empty;
            }

            var telephonyManager = (TelephonyManager)activity.GetSystemService(Context.TelephonyService);
            if (telephonyManager == null)
            {
                return string.Empty;
            }

            // The SIM's country code is tried first; only a two-character value is accepted,
            // lower-cased, so "GB" becomes "gb".
            var countryCode = telephonyManager.SimCountryIso;

            if (countryCode != null)
            {
                switch (countryCode.Length)
                {
                    case 2:

                        // ISO 3166-1 alpha-2
                        return countryCode.ToLower();
                }
            }

            // The network country code is used as a fallback only on phones whose type is not
            // CDMA.
            if (telephonyManager.PhoneType != PhoneType.Cdma)
            {
                countryCode = telephonyManager.NetworkCountryIso;
                if (countryCode != null)
                {
                    switch (countryCode.Length)
                    {
                        case 2:

                            // ISO 3166-1 alpha-2
                            return countryCode.ToLower();
                    }
                }
            }
        }
        catch (System.Exception)
        {
            // silently suppress
        }

        // Reached when neither code has exactly two characters, when either lookup throws, or when
        // the SIM is absent.
        return string.Empty;
    }

    /// <inheritdoc />
    public async Task<string> GetUserCountryFromLocationAsync(Position positionData)
    {
        // The Geocoder needs a context, so without a current activity the lookup is skipped.
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activity == null)
        {
            return string.Empty;
        }

        try
        {
            if (positionData != null)
            {
#pragma warning disable CA1416
                var addresses = await new Android.Locations.Geocoder(activity).GetFromLocationAsync(positionData.Latitude, positionData.Longitude, 1);
#pragma warning restore CA1416

                if (addresses?.Count > 0)
                {
                    // This can return null rather than an empty string when the first address has
                    // no country code.
                    return addresses[0].CountryCode?.ToLower();
                }
            }
        }
        catch (System.Exception)
        {
            // silently suppress
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the first last-known fix from the enabled providers, in the order LocationManager
    /// lists them, or null if none has one.
    /// </summary>
    private Position GetCachedLocation()
    {
        var providerList = this.LocationManager?.GetProviders(true);
        if (providerList == null || !providerList.Any())
        {
            return null;
        }

        Location cachedLocation = null;

        foreach (var provider in providerList)
        {
            try
            {
                // A provider that throws is skipped, and the loop moves on to the next one.
                cachedLocation = this.LocationManager?.GetLastKnownLocation(provider);
                if (cachedLocation != null)
                {
                    break;
                }
            }
            catch
            {
                // silently suppress
            }
        }

        if (cachedLocation != null)
        {
            return new Position
                       {
                           Latitude = cachedLocation.Latitude,
                           Longitude = cachedLocation.Longitude
                       };
        }

        return null;
    }

    /// <summary>
    /// Shows the system permission prompt at most once per call and returns true when fine or
    /// coarse access was granted.
    /// </summary>
    private async Task<bool> EnsurePermissionsAsync()
    {
        // Request code passed with the permission request; the result is matched by event, not by
        // this code.
        const int RequestLocationId = 16;
        // Cancels any prompt still running from an earlier call before starting a new one.
        this.locationRequestCts?.Cancel();
        this.locationRequestCts = new CancellationTokenSource();

        // The activity must implement IPermissionRequester to raise PermissionsRequested;
        // otherwise no prompt is possible.
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is not IPermissionRequester activity)
        {
            return false;
        }

        var permissionsRequestTcs = new TaskCompletionSource<PermissionsRequestedEventArgs>();

        void RequestLocationPermissions()
        {
            activity.RequestPermissions(this._permissions, RequestLocationId);
        }

        // Unsubscribes itself on the first result and completes the task source, so a later event
        // cannot complete it twice.
        void HandleOnPermissionResult(object sender, PermissionsRequestedEventArgs permissionsRequestedEventArgs)
        {
            activity.PermissionsRequested -= HandleOnPermissionResult;
            permissionsRequestTcs.TrySetResult(permissionsRequestedEventArgs);
        }

        try
        {
            var shouldAskForPermission = await this.ShouldAskForPermissionAsync();
            this.locationRequestCts.Token.ThrowIfCancellationRequested();

            if (!shouldAskForPermission)
            {
                return false;
            }

            var cancellationToken = this.locationRequestCts.Token;
            // Cancelling the token cancels the task source, so the await below throws
            // OperationCanceledException, which is caught and returns false.
            cancellationToken.Register(() => permissionsRequestTcs.TrySetCanceled());
            activity.PermissionsRequested += HandleOnPermissionResult;
            // The ask date is stored before the prompt is shown, which starts the seven-day wait
            // checked in ShouldAskForPermissionAsync even if the prompt is cancelled.
            await this.insecureKeyStore.Value.SaveDateTimeAsync(KeyStoreKeys.InsecureLocationPermissionAskedDate, DateTime.UtcNow);

            this.locationRequestCts.Token.ThrowIfCancellationRequested();
            // Waits 300 ms before prompting; the wait ends early if a later call or
            // RemoveLocationUpdates cancels the token.
            await Task.Delay(300, this.locationRequestCts.Token);
            this.locationRequestCts.Token.ThrowIfCancellationRequested();
            // Permission requests are issued on the UI thread.
            await MainThread.InvokeOnMainThreadAsync(RequestLocationPermissions);

            var result = await permissionsRequestTcs.Task;

            this.locationRequestCts.Token.ThrowIfCancellationRequested();

            return this.SaveFineLocationPermissionResult(result);
        }
        catch (OperationCanceledException)
        {
            // Ignore and act as if the user didn't accept or timed out.
        }
        finally
        {
            // Also unsubscribes on the cancel and early-return paths, where the handler never ran.
            activity.PermissionsRequested -= HandleOnPermissionResult;
        }

        return false;
    }

    private async Task<bool> ShouldAskForPermissionAsync()
    {
        // Despite its name, the flag below is true while the last ask is less than seven days old.
        // For example, an ask three days ago gives 3 < 7, so no prompt; an ask eight days ago, or
        // no stored date, allows one if hasPromptedUser is false.
        var requestPerisssionAskedDate = await this.insecureKeyStore.Value.GetDateTimeAsync(KeyStoreKeys.InsecureLocationPermissionAskedDate);
        var requestPermissionDatePassed = requestPerisssionAskedDate != null && DateTime.UtcNow.Subtract(requestPerisssionAskedDate.Value).TotalDays < 7;
        return !this.hasPromptedUser && !requestPermissionDatePassed;
    }

    private async Task DisplayErrorDialogIfRequiredAsync()
    {
        // When the stored flag is true the dialog is not shown again; a missing value counts as
        // false.
        var isPermissionRequestedOnFineLocation = await this.insecureKeyStore.Value.GetBoolAsync(KeyStoreKeys.InsecureLocationPermissioRequest);
        if (isPermissionRequestedOnFineLocation != null && isPermissionRequestedOnFineLocation.Value)
        {
            return;
        }

        // Dialogs must be built on the UI thread, and RestartLocationUpdates calls this from a
        // worker task.
        await MainThread.InvokeOnMainThreadAsync(this.DisplayErrorDialog);
    }

    private bool SaveFineLocationPermissionResult(PermissionsRequestedEventArgs permissionResult)
    {
        // hasPromptedUser becomes false when Android says a rationale should be shown for either
        // permission, leaving room for another prompt after the seven-day wait.
        this.hasPromptedUser = !this.UserPreviouslyDeniedViaFineLocationPermissions();

        // Permissions and GrantResults are parallel arrays with the same index; a permission
        // missing from the result keeps its earlier flag value.
        for (var index = 0; index < permissionResult.Permissions.Length; index++)
        {
            var permission = permissionResult.Permissions[index];
            if (permission == Manifest.Permission.AccessFineLocation)
            {
                this.fineLocationAccessGranted = permissionResult.GrantResults[index] == Permission.Granted;
            }
            else if (permission == Manifest.Permission.AccessCoarseLocation)
            {
                this.locationAccessGranted = permissionResult.GrantResults[index] == Permission.Granted;
            }
        }

        // For example, fine denied and coarse granted gives false || true, so location can still
        // be used.
        return this.fineLocationAccessGranted || this.locationAccessGranted;
    }

    private void RestartLocationUpdates()
    {
        // This repeats the permission check because StartListeningForLocationAsync may reach here
        // with the flags set by either path.
        if (!this.locationAccessGranted && !this.fineLocationAccessGranted)
        {
            // we don't have the required permissions to restart location updates
            return;
        }

        if (this.locationListener == null)
        {
            this.locationListener ??= new LocationListener(this, this.sharedMessenger);
        }

        var criteria = new Criteria();
        var providers = this.LocationManager?.GetProviders(criteria, true);
        // With no enabled provider matching the criteria, subscribers get a null-position message
        // and the settings dialog may be offered.
        if (providers == null || !providers.Any())
        {
            // No location providers and therefore no location, so inform handlers
            this.sharedMessenger.Value.Send(new LocationChangedMessage(this, null));
            // Fire-and-forget: the dialog check runs on a worker thread and its task is not
            // awaited.
            Task.Run(() => this.DisplayErrorDialogIfRequiredAsync());
            return;
        }

        var providerName = this.LocationManager?.GetBestProvider(criteria, true);
        try
        {
            // A single immediate update is requested in addition to the periodic updates below.
            this.LocationManager?.RequestSingleUpdate(
                criteria,
                this.locationListener,
                Looper.MainLooper);
            if (providerName != null)
            {
                // Periodic updates from the best provider: at least 300000 ms (five minutes) and
                // 1000 metres between fixes.
                this.LocationManager?.RequestLocationUpdates(
                    providerName,
                    300000,
                    1000,
                    this.locationListener);
            }
        }
        catch (System.Exception exception)
        {
            this.sharedMessenger.Value.Send(new DiagnosticsMessage(this, exception));
        }

        if (providerName == null)
        {
            return;
        }

        // When the chosen provider already has a fix, LocationActivated is raised right away
        // instead of waiting for the first update.
        var lastKnownLocation = this.LocationManager?.GetLastKnownLocation(providerName);
        if (lastKnownLocation != null)
        {
            // send an initial location so that callers won't have to wait for the first update.
            this.OnLocationActivated(new ResultEventArgs(Frequency.First));
        }
    }

    private void OnLocationActivated(ResultEventArgs args)
    {
        this.locationOverrideEventSource.Raise(this, args);
    }

    /// <summary>
    /// Returns true if Android reports a rationale should be shown for either permission; without
    /// an IPermissionRequester activity it returns false.
    /// </summary>
    private bool UserPreviouslyDeniedViaFineLocationPermissions()
    {
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is not IPermissionRequester activity)
        {
            return false;
        }

        var permissionRequested = false;

        foreach (var permission in this._permissions)
        {
            permissionRequested |= activity.ShouldShowRequestPermissionRationale(permission);
        }

        return permissionRequested;
    }

    /// <summary>
    /// Unregisters and disposes the listener, then cancels any pending permission prompt; safe to
    /// call repeatedly because of the null checks.
    /// </summary>
    private void RemoveLocationUpdates()
    {
        if (this.locationListener != null)
        {
            this.LocationManager?.RemoveUpdates(this.locationListener);
            this.locationListener.Dispose();
            this.locationListener = null;
        }

        this.locationRequestCts?.Cancel();
    }

    private bool EnforceFineLocationPermission()
    {
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is not IPermissionRequester activity)
        {
            return false;
        }

        // Both checks run on every call, refreshing the two flags even if the first is granted.
        this.fineLocationAccessGranted = activity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) == Permission.Granted;
        this.locationAccessGranted = activity.CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
        return this.fineLocationAccessGranted || this.locationAccessGranted;
    }

    /// <summary>
    /// Shows a dialog that cannot be cancelled, offering the app's system settings page or a
    /// dismiss button.
    /// </summary>
    private void DisplayErrorDialog()
    {
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        AlertDialog dialog = null;

        void OnAcceptButtonPressed(object sender, DialogClickEventArgs e)
        {
            // The package URI makes the settings intent open this app's details page.
            var myAppSettingsIntentt = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.FromParts("package", activity.PackageName, null));
            activity.StartActivity(myAppSettingsIntentt);
        }

        // Dismissing raises LocationActivated with Frequency.Third, unregisters updates but keeps
        // the listener object, then stores a flag in the key store.
        async void OnCancelPressed(object sender, DialogClickEventArgs e)
        {
            // dialog is assigned before Show, so it is set whenever this button handler runs.
            dialog.Dismiss();
            this.OnLocationActivated(new ResultEventArgs(Frequency.Third));
            if (this.locationListener != null)
            {
                this.LocationManager?.RemoveUpdates(this.locationListener);
            }

            await this.insecureKeyStore.Value.SaveBoolAsync(KeyStoreKeys.LocationServicesPermissionRequested, true);
        }

        var builder = new AlertDialog.Builder(activity);
        builder.SetTitle(activity.GetString(Resource.String.LocationServicesPermissionErrorTitle));
        builder.SetMessage(activity.GetString(Resource.String.LocationServicesPermissionErrorMessage));
        // Not cancellable, so the user must press one of the two buttons to close the dialog.
        builder.SetCancelable(false);
        builder.SetNegativeButton(Resource.String.dismiss, OnCancelPressed);
        builder.SetPositiveButton(Resource.String.Settings, OnAcceptButtonPressed);
        dialog = builder.Create();
        dialog.Show();
    }

    private void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // This nulls the listener, so the block below finds it null in this path.
        this.RemoveLocationUpdates();
        if (this.locationListener != null)
        {
            this.LocationManager?.RemoveUpdates(this.locationListener);
            this.locationListener.Dispose();
            this.locationListener = null;
        }

        if (this.locationManager != null)
        {
            // Disposes the cached managed wrapper of the system service and clears it.
            this.locationManager?.Dispose();
            this.locationManager = null;
        }
    }

    /// <summary>
    /// Receives Android location callbacks; as a Java.Lang.Object it can be handed to
    /// LocationManager.
    /// </summary>
    private class LocationListener :
        Java.Lang.Object,
        ILocationListener
    {
        /// <summary>
        /// Both references are weak, so the registered listener does not keep the messenger holder
        /// or the service alive.
        /// </summary>
        private readonly WeakReference<Lazy<ISharedMessenger>> messageBusRef;
        private readonly WeakReference<GeolocationService> geoLocationServiceRef;

        public LocationListener(GeolocationService locationService, Lazy<ISharedMessenger> messageBus)
        {
            this.messageBusRef = new WeakReference<Lazy<ISharedMessenger>>(messageBus);
            this.geoLocationServiceRef = new WeakReference<GeolocationService>(locationService);
        }

        /// <summary>
        /// Constructor for wrapping an existing Java instance; it leaves both weak references null,
        /// which the null checks in OnLocationChanged account for.
        /// </summary>
        public LocationListener(IntPtr ptr, Android.Runtime.JniHandleOwnership jniOwnership)
            : base(ptr, jniOwnership)
        {
        }

        /// <summary>
        /// Publishes each fix on the messenger, then raises LocationActivated with Frequency.First;
        /// either step is skipped if its target has been collected.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            if (this.messageBusRef != null && this.messageBusRef.TryGetTarget(out var messageBus))
            {
                messageBus.Value.Send(new LocationChangedMessage(this, new Position { Latitude = location.Latitude, Longitude = location.Longitude }));
            }

            if (this.geoLocationServiceRef != null && this.geoLocationServiceRef.TryGetTarget(out var geoLocationService))
            {
                geoLocationService.OnLocationActivated(new ResultEventArgs(Frequency.First));
            }
        }

        /// <summary>
        /// Provider enable, disable and status changes are ignored; only fixes are forwarded.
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
