/*
 * Provides the Android side of the app's device service: capability checks for vibration, NFC and
 * biometrics, app version data, and actions that launch system screens such as the dialer, email,
 * share sheets, settings, browser tabs and an in-app web view. Most members query the application
 * context or the current MAUI activity fresh on each call, while the constructor computes the
 * file-provider authority once. Biometric sign-in is the stateful part.
 * StartListeningForBiometrics builds a single BiometricPrompt under a static lock, and the nested
 * callback reports to the caller's delegates. A lockout can hand off to the device credential
 * screen, whose outcome arrives as a HandledResult messenger message before
 * StopListeningForBiometrics clears the prompt. GetDeviceDetailsAsync assembles a diagnostic
 * snapshot from the version, hardware, network, storage, permission and battery readers further
 * down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using AndroidX.Browser.CustomTabs;
using AndroidX.Biometric;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using AndroidX.Core.Hardware.Fingerprint;
using AndroidX.Core.Location;
using AndroidX.Fragment.App;
using CommunityToolkit.Mvvm.Messaging;
using Java.Interop;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using BiometricErrorCode = Android.Hardware.Biometrics.BiometricErrorCode;
using DevicePlatform = Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Platform;
using Drawable = Android.Graphics.Drawables.Drawable;
using File = Java.IO.File;
using Intent = Android.Content.Intent;
using MauiPlatform = Microsoft.Maui.ApplicationModel.Platform;
using Uri = Android.Net.Uri;

namespace App.Claims
{
    /// <summary>
    /// Besides the device-service contract, it also answers IConnectivity; the lazily resolved
    /// services go to the base class, and only feedback and messenger are kept here too.
    /// </summary>
    public class AndroidDeviceService : DeviceService, IDisposable, IDeviceService, IConnectivity
    {
        /// <summary>
        /// The activity's result callback gets this code back from StartActivityForResult, which is
        /// how it tells the device credential screen apart from other results.
        /// </summary>
        public const int DeviceCredentialRequestCode = 5000;
        /// <summary>
        /// The request code used when a custom tab is started for result in LaunchBrowserApp.
        /// </summary>
        public const int CustomTabRequestCode = 6000;

        /// <summary>
        /// Static, so every instance of the service serializes prompt setup and teardown on the
        /// same monitor.
        /// </summary>
        private static readonly object biometricsLock = new object();

        /// <summary>
        /// FileProvider authority used by ShowShareFile: the package name plus ".provider", for
        /// example "com.example.app.provider". It stays null when the context has no package name,
        /// and it becomes just ".provider" when no package info is returned.
        /// </summary>
        private readonly string packageName;
        private readonly Lazy<IUserFeedbackService> feedbackService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Set true by StopListeningForBiometrics and by the negative button, and reset to false at
        /// the start of each session; the callback reads it to drop error reports that arrive after
        /// a cancellation.
        /// </summary>
        private bool cancelBiometrics;

        /// <summary>
        /// Non-null while a session is active. StartListeningForBiometrics refuses to start a
        /// second one, and StopListeningForBiometrics is what clears it.
        /// </summary>
        private BiometricPrompt biometricPrompt;

        public AndroidDeviceService(
            Lazy<IEventPublisher> eventPublisher,
            Lazy<IUserFeedbackService> feedbackService,
            Lazy<IConnectivity> connectivityServiceProvider,
            Lazy<IMessenger> messenger)
            : base(eventPublisher, feedbackService, connectivityServiceProvider)
        {
            this.feedbackService = feedbackService;

            var context = Android.App.Application.Context;

            var packageManager = context.PackageManager;

            if (context.PackageName != null)
            {
                // Flags 0 requests only basic package info; its package name is the same value,
                // and it is used only to build the provider authority.
                var packageInfo = packageManager?.GetPackageInfo(context.PackageName, 0);

                this.packageName = packageInfo?.PackageName + ".provider";
            }

            this.messenger = messenger;
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization; it makes
        /// sure a live prompt is cancelled.
        /// </summary>
        ~AndroidDeviceService()
        {
            this.StopListeningForBiometrics();
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through an IConnectivity reference; it
        /// reads MAUI's static Connectivity state on each access.
        /// </summary>
        NetworkAccess IConnectivity.Current => Connectivity.NetworkAccess;

        public override DevicePlatform Platform => DevicePlatform.Android;

        public override string PlatformString => "Android";

        /// <summary>
        /// The null-conditional chain yields false when no vibrator object is returned.
        /// </summary>
        public override bool HasVibrator => Android.OS.Vibrator.FromContext(Android.App.Application.Context)?.HasVibrator ?? false;

        /// <summary>
        /// True only when no fingerprints are enrolled on fingerprint hardware, a face or iris
        /// feature is declared, and strong-biometric status is success or none-enrolled; see
        /// HasFaceId.
        /// </summary>
        public override bool HasFaceIdentification => this.HasFaceId();

        /// <summary>
        /// Counts hardware even with nothing enrolled: any detected fingerprint hardware returns
        /// true, so pair it with IsBiometricsEnrolled before prompting.
        /// </summary>
        public override bool HasBiometricsSensor => this.HasBiometrics();

        /// <summary>
        /// Stricter than the sensor check: only BiometricSuccess for strong biometrics counts, so
        /// hardware with no enrolment or only weak biometrics reports false.
        /// </summary>
        public override bool IsBiometricsEnrolled => BiometricManager.From(Android.App.Application.Context).CanAuthenticate(BiometricManager.Authenticators.BiometricStrong) == BiometricManager.BiometricSuccess;

        public override bool IsNfcAvailable
        {
            get
            {
                try
                {
                    // "nfc" is the system service name for NfcManager; any exception while
                    // resolving it is treated as no NFC.
                    var nfcManager = (Android.Nfc.NfcManager)Android.App.Application.Context.GetSystemService("nfc");
                    return nfcManager?.DefaultAdapter != null;
                }
                catch (Exception)
                {
                    // fail safe: assume no NFC
                }

                return false;
            }
        }

        public override bool IsNfcTurnedOn
        {
            get
            {
                // Availability is checked first so devices without an adapter short-circuit; the
                // service is then looked up again here, outside the try block.
                if (!this.IsNfcAvailable)
                {
                    return false;
                }

                var nfcManager = (Android.Nfc.NfcManager)Android.App.Application.Context.GetSystemService("nfc");
                var defaultAdapter = nfcManager?.DefaultAdapter;
                return defaultAdapter?.IsEnabled ?? false;
            }
        }

        /// <summary>
        /// Counts as running only while MAUI is tracking a current activity; with only the
        /// application context alive this is false.
        /// </summary>
        public override bool IsAppRunning => MauiPlatform.CurrentActivity != null;

        public override string AppVersion
        {
            get
            {
                var context = Android.App.Application.Context;
                var packManager = context.PackageManager;
                if (packManager == null)
                {
                    return string.Empty;
                }

                // A missing package manager yields an empty string, a missing package info yields
                // null, and otherwise the manifest's version name is returned.
                var packInfo = packManager.GetPackageInfo(context.PackageName ?? string.Empty, 0);
                if (packInfo == null)
                {
                    return null;
                }

                return packInfo.VersionName;
            }
        }

        public override int AppBuildNumber
        {
            get
            {
                var context = Android.App.Application.Context;
#pragma warning disable 618
                var packManager = context.PackageManager;

                return (int)((Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P ? packManager?.GetPackageInfo(context.PackageName ?? string.Empty, 0)?.LongVersionCode : packManager?.GetPackageInfo(context.PackageName ?? string.Empty, 0)?.VersionCode) ?? 0);
#pragma warning restore 618
            }
        }

        public void Dispose()
        {
            // Stopping first cancels any active prompt; suppressing finalization afterwards stops
            // the finalizer from repeating the teardown.
            this.StopListeningForBiometrics();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With inApp true the URI opens in a custom tab. Otherwise an ACTION_VIEW intent is used:
        /// http, https and file URIs are started directly, while other schemes such as tel: are
        /// started only if some activity resolves them. When nothing resolves, nothing happens and
        /// no error is raised.
        /// </summary>
        public override void ShowWebPage(System.Uri uri, bool inApp = false)
        {
            if (inApp)
            {
                this.LaunchBrowserApp(uri);
            }
            else
            {
                var sendIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
                // The application-context fallback serves only the package manager lookup; the
                // actual start still needs a current activity, read again on the main thread.
                var activity = MauiPlatform.CurrentActivity ?? Android.App.Application.Context;
                var manager = activity.PackageManager;
                var isHttpOrHttps = uri.Scheme == "http" || uri.Scheme == "https";
                var isWebPage = isHttpOrHttps || uri.IsFile;
                // Starting activities is marshalled to the main thread. The current activity is
                // re-read inside the lambda because it can change before the lambda runs.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!isWebPage)
                    {
                        // MatchDefaultOnly limits the query to activities an implicit
                        // StartActivity would launch, so an unresolvable scheme is skipped instead
                        // of raising ActivityNotFoundException.
                        var resolvedActivities = manager?.QueryIntentActivities(sendIntent, PackageInfoFlags.MatchDefaultOnly);
                        if (resolvedActivities != null && resolvedActivities.Count > 0)
                        {
                            var act = MauiPlatform.CurrentActivity;
                            if (act == null)
                            {
                                return;
                            }

                            act.StartActivity(sendIntent);
                        }
                    }
                    else
                    {
                        var act = MauiPlatform.CurrentActivity;
                        if (act == null)
                        {
                            return;
                        }

                        act.StartActivity(sendIntent);
                    }
                });
            }
        }

        public override void OpenContentsInAppWebView(string path, string title, bool shouldDeleteFileAfterLoad)
        {
            // Local content passes High as the content-type extra and the delete flag in the
            // shared option slot.
            this.LaunchWebView(path, title, ErrorSeverity.High, null, shouldDeleteFileAfterLoad);
        }

        public override void OpenUrlInAppWebView(string url, string title, Dictionary<string, string> headers, bool addBackButton)
        {
            // The same option slot carries the back-button flag here and the delete flag in
            // OpenContentsInAppWebView; only the severity value sent with it tells the two apart.
            this.LaunchWebView(url, title, ErrorSeverity.Low, headers, addBackButton);
        }

        public override void Vibrate(VibrationPattern vibrationType)
        {
            var vibrator = Android.OS.Vibrator.FromContext(Android.App.Application.Context);

            if (!(vibrator?.HasVibrator ?? false))
            {
                return;
            }

            // The value is in milliseconds: 500 for any pattern except Long, which gets 1000.
            var longSecs = 500;
            if (vibrationType == VibrationPattern.Long)
            {
                longSecs = 1000;
            }

            // API 26 and later use a one-shot VibrationEffect at default amplitude; older versions
            // fall back to the obsolete millisecond overload.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                vibrator.Vibrate(Android.OS.VibrationEffect.CreateOneShot(longSecs, Android.OS.VibrationEffect.DefaultAmplitude));
            }
            else
            {
                vibrator.Vibrate(longSecs);
            }
        }

        public override void StartListeningForBiometrics(Action success, Action<string> error)
        {
            // These early returns invoke neither delegate, so the caller gets no signal when there
            // is no sensor, nothing is enrolled, or a prompt is already active.
            if (!this.HasBiometricsSensor || !this.IsBiometricsEnrolled || this.biometricPrompt != null)
            {
                return;
            }

            // need to cancel if scans in process
            lock (biometricsLock)
            {
                // Resetting the flag means errors from this new session are reported again after
                // an earlier cancel.
                this.cancelBiometrics = false;
                this.biometricPrompt?.CancelAuthentication();
                this.biometricPrompt?.Dispose();

                // The face-specific title is chosen whenever HasFaceIdentification is true.
                var title = Android.App.Application.Context.GetString(this.HasFaceIdentification ? Resource.String.confirm_identity_face_android : Resource.String.confirm_identity_android);

                var fragmentActivity = MauiPlatform.CurrentActivity as FragmentActivity;

                var cancelBiometric = Android.App.Application.Context.GetString(Resource.String.cancel);

                // BiometricPrompt requires negative button text when device credentials are not
                // allowed; tapping that button comes back as ErrorNegativeButton in the callback.
                var promptInfo = new BiometricPrompt.PromptInfo.Builder()
                    .SetTitle(title)
                    .SetNegativeButtonText(cancelBiometric)
                    .Build();

                // The callback holds the service weakly and writes cancelBiometrics on it
                // directly.
                var callback = new BiometricAuthCallback(this, this.messenger, success, error);

                // The prompt needs a FragmentActivity host. Without one no prompt is created, and
                // the field stays null, so a later call can try again.
                if (fragmentActivity == null)
                {
                    return;
                }

                // The main executor makes every callback run on the UI thread.
                this.biometricPrompt = new BiometricPrompt(fragmentActivity, ContextCompat.GetMainExecutor(Android.App.Application.Context), callback);

                using var loginHandler = new Android.OS.Handler(Android.OS.Looper.MainLooper);

                // Authenticate is posted to the main looper so it runs on the UI thread. The
                // null-conditional skips it if StopListeningForBiometrics cleared the prompt
                // before the post ran.
                loginHandler.Post(() =>
                {
                    this.biometricPrompt?.Authenticate(promptInfo);
                });
            }
        }

        public override void StopListeningForBiometrics()
        {
            // Without a prompt the method returns before taking the lock, so calls when idle, such
            // as from the finalizer, are cheap.
            if (this.biometricPrompt == null)
            {
                return;
            }

            lock (biometricsLock)
            {
                // The flag is raised before cancelling, so any error callback that arrives from
                // the cancellation is ignored. The field is nulled last so a new session can
                // start.
                this.cancelBiometrics = true;
                this.biometricPrompt?.CancelAuthentication();
                this.biometricPrompt?.Dispose();
                this.biometricPrompt = null;
            }
        }

        public override void MakeACall(string number)
        {
            var mainActivity = MauiPlatform.CurrentActivity;

            try
            {
                // ACTION_DIAL opens the dialer with the number filled in but does not place the
                // call, for example "tel:12345".
                var intent = new Intent(Intent.ActionDial);

                if (mainActivity != null)
                {
                    intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                }

                intent.SetData(Android.Net.Uri.Parse("tel:" + number));

                mainActivity?.StartActivity(intent);
            }
            catch
            {
                // On failure the message text comes from the activity, so it is null when no
                // activity exists; with no activity, though, nothing was started and no exception
                // occurs.
                if (this.feedbackService != null)
                {
                    var callFailed = mainActivity?.GetString(Resource.String.call_failed);
                    this.feedbackService.Value.ShowMessage(callFailed, string.Empty);
                }
            }
        }

        public override void StartEmail(string to, string subject = null, string body = null)
        {
            var mainActivity = MauiPlatform.CurrentActivity;

            try
            {
                // SENDTO with a bare "mailto:" limits handlers to email apps. The recipient goes
                // into the EXTRA_EMAIL array rather than the URI.
                var intent = new Intent(Intent.ActionSendto);

                intent.SetData(Android.Net.Uri.Parse("mailto:"));

                intent.PutExtra(Intent.ExtraEmail, new string[] { to });

                // Subject and body extras are added only when non-empty, so the composer opens
                // blank for them otherwise.
                if (!string.IsNullOrEmpty(subject))
                {
                    intent.PutExtra(Intent.ExtraSubject, subject);
                }

                if (!string.IsNullOrEmpty(body))
                {
                    intent.PutExtra(Intent.ExtraText, body);
                }

                mainActivity?.StartActivity(intent);
            }
            catch
            {
                if (this.feedbackService != null)
                {
                    var emailFailed = mainActivity?.GetString(Resource.String.email_failed);
                    this.feedbackService.Value.ShowMessage(emailFailed, string.Empty);
                }
            }
        }

        public override void ShowSettingsScreen(SettingsScreen screen)
        {
            // Only Notifications is handled, and it opens the general settings screen; every other
            // value does nothing.
            if (screen == SettingsScreen.Notifications)
            {
                var settings = new Intent(Android.Provider.Settings.ActionSettings);
                // NewTask is required because the start uses the application context, not an
                // activity.
                settings.AddFlags(Android.Content.ActivityFlags.ClearTop | Android.Content.ActivityFlags.SingleTop | Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ReorderToFront);
                var activities = Android.App.Application.Context.PackageManager?.QueryIntentActivities(settings, PackageInfoFlags.MatchDefaultOnly);
                // Starting is skipped when nothing resolves the intent, which avoids
                // ActivityNotFoundException.
                if (activities != null && activities.Count > 0)
                {
                    Android.App.Application.Context.StartActivity(settings);
                }
            }
        }

        public override void ShowShareSheet(string linkText)
        {
            var intent = new Intent();

            intent.SetType("text/plain");
            intent.SetAction(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraText, linkText);

            // Without a current activity the share sheet is not shown; the chooser title is empty.
            var activity = MauiPlatform.CurrentActivity;
            if (activity == null)
            {
                return;
            }

            activity.StartActivity(Intent.CreateChooser(intent, string.Empty));
        }

        public override void ShowShareFile(string filePath)
        {
            // The context is used both to build the content URI and to start the chooser; falling
            // back to the application context is why NewTask is added below.
            var context = MauiPlatform.CurrentActivity ?? Android.App.Application.Context;

            var intent = new Intent();

            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            // GetUriForFile uses the authority from the constructor. It throws if the file lies
            // outside the paths configured for that provider.
            var uri = FileProvider.GetUriForFile(context, this.packageName, new File(filePath));

            intent.AddFlags(ActivityFlags.NewTask);
            intent.SetAction(Intent.ActionSend);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // The MIME type is fixed to PDF whatever file is passed.
            intent.SetType("application/pdf");
            intent.SetData(uri);

            // Read permission is granted explicitly to every package that can handle the send, in
            // addition to the intent flags, so whichever chooser target is picked can open the
            // URI.
            var activities = Android.App.Application.Context.PackageManager?.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            if (activities != null)
            {
                foreach (var resolveInfo in activities)
                {
                    if (!string.IsNullOrEmpty(resolveInfo.ActivityInfo?.PackageName))
                    {
                        context.GrantUriPermission(
                            resolveInfo.ActivityInfo.PackageName,
                            uri,
                            ActivityFlags.GrantReadUriPermission);
                    }
                }
            }

            // EXTRA_STREAM is where ACTION_SEND receivers read the attached content.
            intent.PutExtra(Intent.ExtraStream, uri);

            context.StartActivity(Intent.CreateChooser(intent, string.Empty));
        }

        public override void PlayNotification(NotificationSound noteType)
        {
            try
            {
                Android.Net.Uri uri;
                // Pin plays the device's default notification sound; every other value plays the
                // bundled logo sound from this package's raw resources.
                if (noteType != NotificationSound.Pin)
                {
                    var logoPath = $"android.resource://{Android.App.Application.Context.PackageName}/{Resource.Raw.logo_sound}";
                    uri = Android.Net.Uri.Parse(logoPath);
                }
                else
                {
                    uri = Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification);
                }

                var audioAttributes = new Android.Media.AudioAttributes.Builder();
                audioAttributes.SetUsage(Android.Media.AudioUsageKind.Notification);
                audioAttributes.SetLegacyStreamType(Android.Media.Stream.Notification);

                var audioManager = (Android.Media.AudioManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AudioService);

                // The player gets notification-usage attributes and a fresh audio session.
                // MediaPlayer.Create returns null when it cannot prepare the source, hence the
                // null-conditional Start.
                using var mediaPlayer = Android.Media.MediaPlayer.Create(
                    Android.App.Application.Context,
                    uri,
                    null,
                    audioAttributes.Build(),
                    audioManager.GenerateAudioSessionId());

                mediaPlayer?.Start();
            }
            catch (Exception)
            {
            }
        }

        public async override Task<DeviceDetails> GetDeviceDetailsAsync()
        {
            var deviceDetails = new DeviceDetails();
            // The version is built as version name, a separator from the string table, then the
            // build number.
            deviceDetails.AppVersion = $"{this.AppVersion}{StringTable3.GetString(25518)}{this.AppBuildNumber}";
            deviceDetails.Make = Android.OS.Build.Manufacturer;
            deviceDetails.Model = Android.OS.Build.Model;
            // Interpolating the BuildVersionCodes enum gives its member name where one is defined,
            // not the numeric API level.
            deviceDetails.OsVersion = $"{Android.OS.Build.VERSION.SdkInt}";
            deviceDetails.Carrier = this.GetDeviceCarrier();
            deviceDetails.Network = this.GetNetworkType();
            // GetNetworkType signals "no usable network" with an empty string, which is replaced
            // here by localized text.
            if (deviceDetails.Network == string.Empty)
            {
                deviceDetails.Network = Android.App.Application.Context.GetString(Resource.String.network_unavailable);
            }

            deviceDetails.FreeDisk = this.GetFreeStorage();
            deviceDetails.TotalDisk = this.GetTotalStorage();

            // The permission checks are the only asynchronous step; every other field is read
            // synchronously.
            deviceDetails.Permissions = await this.GetAppPermissions();

            deviceDetails.PowerMode = this.GetPowerMode();

            return deviceDetails;
        }

        private void LaunchBrowserApp(System.Uri uri)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var customTab = new CustomTabsIntent.Builder().Build();
                // NoHistory keeps the tab out of the back stack once the user leaves it.
                customTab.Intent.AddFlags(ActivityFlags.NoHistory);
                customTab.Intent.SetData(Android.Net.Uri.Parse(uri.AbsoluteUri));

                var activity = MauiPlatform.CurrentActivity;
                if (activity == null)
                {
                    return;
                }

                // The tab is started for result, so closing it returns CustomTabRequestCode to the
                // activity.
                activity.StartActivityForResult(customTab.Intent, CustomTabRequestCode);
            });
        }

        private void LaunchWebView(string content, string title, ErrorSeverity contentType, Dictionary<string, string> headers, bool option)
        {
            var context = MauiPlatform.CurrentActivity ?? Android.App.Application.Context;

            var intent = new Intent(context, typeof(WebViewActivity));
            // The extra keys come from the string table and must match the keys WebViewActivity
            // reads. The severity enum travels as its int value.
            intent.PutExtra(StringTable3.GetString(27263), content);
            intent.PutExtra(StringTable3.GetString(27227), (int)contentType);
            intent.PutExtra(StringTable3.GetString(27175), title);
            intent.PutExtra(StringTable3.GetString(27145), option);

            if (headers != null)
            {
                // Headers are sent as one JSON string because an intent extra cannot hold a
                // dictionary directly.
                intent.PutExtra(StringTable3.GetString(28138), JsonConvert.SerializeObject(headers));
            }

            // NewTask is added only when there is no activity, because starting from the
            // application context requires it.
            if (ReferenceEquals(context, Android.App.Application.Context))
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }

            context.StartActivity(intent);
        }

        private string GetFreeStorage()
        {
            // Reads the data partition. AvailableBlocksLong counts the blocks usable by apps, so
            // free space is available blocks times block size. For example, 1,000,000 blocks of
            // 4096 bytes is 4,096,000,000 bytes, which is reported as "3" plus the gb label.
            var statFs = new Android.OS.StatFs(Android.OS.Environment.DataDirectory?.Path);
            var blockSize = statFs.BlockSizeLong;
            var availableBlocks = statFs.AvailableBlocksLong;

            var freeStorage = this.GetStorageMath(availableBlocks * blockSize);

            return $"{freeStorage} {Android.App.Application.Context.GetString(Resource.String.gb)}";
        }

        private string GetTotalStorage()
        {
            // Same partition, but BlockCountLong counts every block, so the result is the
            // partition size.
            var statFs = new Android.OS.StatFs(Android.OS.Environment.DataDirectory?.Path);
            var blockSize = statFs.BlockSizeLong;
            var blockCount = statFs.BlockCountLong;

            var totalStorage = this.GetStorageMath(blockCount * blockSize);

            return $"{totalStorage} {Android.App.Application.Context.GetString(Resource.String.gb)}";
        }

        /// <summary>
        /// Integer division by 1024 three times converts to whole GiB, truncating: 2,147,483,648
        /// bytes gives 2, and 1,073,741,823 gives 0. Zero or negative input returns 0.
        /// </summary>
        private long GetStorageMath(long availableBytes)
        {
            if (availableBytes <= 0)
            {
                return 0;
            }

            return availableBytes / 1024 / 1024 / 1024;
        }

        private string GetPowerMode()
        {
            var languageIntent = new IntentFilter(Intent.ActionBatteryChanged);
#pragma warning disable CA1422
            var batteryStatus = Android.App.Application.Context.RegisterReceiver(null, languageIntent);
#pragma warning restore CA1422
            // EXTRA_LEVEL is the raw level, not divided by EXTRA_SCALE. A missing extra gives -1,
            // and a missing intent gives null, which interpolates as an empty string before the
            // suffix.
            var rawLevel = batteryStatus?.GetIntExtra(Android.OS.BatteryManager.ExtraLevel, -1);

            return $"{rawLevel}{StringTable3.GetString(28019)}";
        }

        private async Task<string[]> GetAppPermissions()
        {
            var permissions = new System.Collections.Generic.List<string>();
            // All four checks start at once and run concurrently. Their order here fixes the order
            // of the returned lines.
            var taskList = new[]
            {
                Permissions.CheckStatusAsync<Permissions.Camera>(),
                Permissions.CheckStatusAsync<Permissions.Photos>(),
                Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>(),
                Permissions.CheckStatusAsync<Permissions.StorageWrite>(),
            };

            // After WhenAll every task has finished, so each await below returns its status at
            // once.
            await Task.WhenAll(taskList);

            var cameraStatus = await taskList[0];
            // Each entry is a localized label, a separator from the string table, then the
            // PermissionStatus name, such as "Granted".
            permissions.Add($"{Android.App.Application.Context.GetString(Resource.String.camera)}{StringTable3.GetString(25288)}{cameraStatus}");

            var photosStatus = await taskList[1];
            permissions.Add($"{Android.App.Application.Context.GetString(Resource.String.photos)}{StringTable3.GetString(25288)}{photosStatus}");

            var locationWhenInUseStatus = await taskList[2];
            permissions.Add($"{Android.App.Application.Context.GetString(Resource.String.location)}{StringTable3.GetString(25288)}{locationWhenInUseStatus}");

            var storageWriteStatus = await taskList[3];
            permissions.Add($"{Android.App.Application.Context.GetString(Resource.String.storage)}{StringTable3.GetString(25288)}{storageWriteStatus}");

            return permissions.ToArray();
        }

        private string GetNetworkType()
        {
            // Only the active network is examined; each missing piece returns an empty string,
            // which the caller turns into unavailable text.
            if (Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) is not Android.Net.ConnectivityManager connectivityManager)
            {
                return string.Empty;
            }

            if (connectivityManager?.ActiveNetwork == null)
            {
                return string.Empty;
            }

            var capabilities = connectivityManager.GetNetworkCapabilities(connectivityManager.ActiveNetwork);
            if (capabilities == null)
            {
                return string.Empty;
            }

            // Wi-Fi is tested before cellular, so a network that reports both transports is
            // labelled Wi-Fi. Any other transport returns an empty string.
            if (capabilities.HasTransport(Android.Net.TransportType.Wifi))
            {
                return Android.App.Application.Context.GetString(Resource.String.wifi);
            }

            if (capabilities.HasTransport(Android.Net.TransportType.Cellular))
            {
                return this.GetCellularType();
            }

            return string.Empty;
        }

        private string GetDeviceCarrier()
        {
            var manager = (Android.Telephony.TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);

            // Gives the name of the operator the device is registered with, or null when the
            // telephony service is unavailable.
            return manager?.NetworkOperatorName;
        }

        private string GetCellularType()
        {
            var manager = (Android.Telephony.TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);

            Android.Telephony.NetworkType result;
            if (manager != null)
            {
                // API 30 and later read DataNetworkType; older versions fall through to the
                // obsolete NetworkType below. Both switches map identically.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.R)
                {
                    result = manager.DataNetworkType;

                    // The network types fall into four groups, each returning one string-table
                    // entry; Iwlan is grouped with LTE. Unknown and any unlisted type return an
                    // empty string.
                    switch (result)
                    {
                        case Android.Telephony.NetworkType.Unknown:
                            return string.Empty;
                        case Android.Telephony.NetworkType.Gprs:
                        case Android.Telephony.NetworkType.Edge:
                        case Android.Telephony.NetworkType.Cdma:
                        case Android.Telephony.NetworkType.OneXrtt:
                        case Android.Telephony.NetworkType.Gsm:
                            return StringTable3.GetString(27984);
                        case Android.Telephony.NetworkType.Umts:
                        case Android.Telephony.NetworkType.Evdo0:
                        case Android.Telephony.NetworkType.EvdoA:
                        case Android.Telephony.NetworkType.Hsdpa:
                        case Android.Telephony.NetworkType.Hsupa:
                        case Android.Telephony.NetworkType.Hspa:
                        case Android.Telephony.NetworkType.EvdoB:
                        case Android.Telephony.NetworkType.Ehrpd:
                        case Android.Telephony.NetworkType.Hspap:
                        case Android.Telephony.NetworkType.TdScdma:
                            return StringTable3.GetString(27877);
                        case Android.Telephony.NetworkType.Lte:
                        case Android.Telephony.NetworkType.Iwlan:
                            return StringTable3.GetString(27898);
                        case Android.Telephony.NetworkType.Nr:
                            return StringTable3.GetString(27903);
                        default:
                            return string.Empty;
                    }
                }

                // Reached only below API 30, because the switch above returns in every case.
                result = manager.NetworkType;

                switch (result)
                {
                    case Android.Telephony.NetworkType.Unknown:
                        return string.Empty;
                    case Android.Telephony.NetworkType.Gprs:
                    case Android.Telephony.NetworkType.Edge:
                    case Android.Telephony.NetworkType.Cdma:
                    case Android.Telephony.NetworkType.OneXrtt:
                    case Android.Telephony.NetworkType.Gsm:
                        return StringTable3.GetString(27984);
                    case Android.Telephony.NetworkType.Umts:
                    case Android.Telephony.NetworkType.Evdo0:
                    case Android.Telephony.NetworkType.EvdoA:
                    case Android.Telephony.NetworkType.Hsdpa:
                    case Android.Telephony.NetworkType.Hsupa:
                    case Android.Telephony.NetworkType.Hspa:
                    case Android.Telephony.NetworkType.EvdoB:
                    case Android.Telephony.NetworkType.Ehrpd:
                    case Android.Telephony.NetworkType.Hspap:
                    case Android.Telephony.NetworkType.TdScdma:
                        return StringTable3.GetString(27877);
                    case Android.Telephony.NetworkType.Lte:
                    case Android.Telephony.NetworkType.Iwlan:
                        return StringTable3.GetString(27898);
                    case Android.Telephony.NetworkType.Nr:
                        return StringTable3.GetString(27903);
                    default:
                        return string.Empty;
                }
            }

            // An empty string here means no telephony service was available.
            return string.Empty;
        }

        private bool HasFaceId()
        {
            var fingerprintManager = FingerprintManagerCompat.From(Android.App.Application.Context);
            // Enrolled fingerprints rule face out entirely: a device with both returns false, so
            // fingerprint wording is used for the prompt title.
            if (fingerprintManager.IsHardwareDetected && fingerprintManager.HasEnrolledFingerprints)
            {
                return false;
            }

            var packageManager = Android.App.Application.Context.ApplicationContext?.PackageManager;
            // At least one of the face-unlock or iris feature strings must be declared by the
            // device.
            var hasFaceUnlockSystemFeature = packageManager?.HasSystemFeature("android.hardware.faceunlock") ?? false;
            var hasIrisSystemFeature = packageManager?.HasSystemFeature("android.hardware.biometrics.iris") ?? false;

            if (!hasFaceUnlockSystemFeature && !hasIrisSystemFeature)
            {
                return false;
            }

            var biometricManager = BiometricManager.From(Android.App.Application.Context);
            var enrolleResult = biometricManager.CanAuthenticate(BiometricManager.Authenticators.BiometricStrong);
            // Success and none-enrolled both count, so this reports capable hardware, not whether
            // a face is enrolled.
            return enrolleResult == BiometricManager.BiometricSuccess || enrolleResult == BiometricManager.BiometricErrorNoneEnrolled;
        }

        private bool HasBiometrics()
        {
            var fingerprintManager = FingerprintManagerCompat.From(Android.App.Application.Context);
            // Fingerprint hardware alone is enough, enrolled or not. Without it, the
            // strong-biometric check decides as in HasFaceId.
            if (fingerprintManager.IsHardwareDetected)
            {
                return true;
            }

            var biometricManager = BiometricManager.From(Android.App.Application.Context);
            var enrolleResult = biometricManager.CanAuthenticate(BiometricManager.Authenticators.BiometricStrong);
            return enrolleResult == BiometricManager.BiometricSuccess || enrolleResult == BiometricManager.BiometricErrorNoneEnrolled;
        }

        /// <summary>
        /// Bridges BiometricPrompt results to the caller's delegates: success calls onSuccess, a
        /// failed scan calls onError with null, and a terminal error calls onError with text. It
        /// holds the service and messenger provider only weakly, so the Java-side callback does not
        /// keep them alive.
        /// </summary>
        private class BiometricAuthCallback : BiometricPrompt.AuthenticationCallback
        {
            /// <summary>
            /// These are passed straight to Context.GetString as resource ids, so each must equal
            /// an id in the built app's resources.
            /// </summary>
            private const int ScreenLockTitleText = 2131951714;
            private const int ScreenLockDescriptionText = 2131951713;
            private const int HardwareUnavailableText = 2131952435;
            private const int UnableToProcessText = 2131951715;
            private const int TimeoutText = 2131952436;
            private const int NoSpaceText = 2131952434;
            private const int LockoutText = 2131952433;
            private const int GenericErrorText = 2131952432;
            private const int ScreenLockFailedText = 2131952431;

            private readonly WeakReference<AndroidDeviceService> owner;
            private readonly WeakReference<Lazy<IMessenger>> messenger;
            private readonly Action onSuccess;
            private readonly Action<string> onError;

            public BiometricAuthCallback(AndroidDeviceService owner, Lazy<IMessenger> messenger, Action onSuccess, Action<string> onError)
            {
                this.owner = new WeakReference<AndroidDeviceService>(owner);
                this.messenger = new WeakReference<Lazy<IMessenger>>(messenger);
                this.onSuccess = onSuccess;
                this.onError = onError;
            }

            /// <summary>
            /// The runtime uses this constructor to wrap an existing Java instance; all fields stay
            /// unset on this path.
            /// </summary>
            public BiometricAuthCallback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                // Unregistering here covers the case where a credential flow registered for
                // HandledResult but its result never came.
                if (this.messenger.TryGetTarget(out var messengerProvider))
                {
                    messengerProvider.Value.Unregister<HandledResult>(this);
                }
            }

            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                base.OnAuthenticationSucceeded(result);
                // Authentication succeeded; the prompt closes itself, and this only notifies the
                // caller.
                this.onSuccess?.Invoke();
            }

            public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
                base.OnAuthenticationError(errorCode, errString);

                if (!this.owner.TryGetTarget(out var service))
                {
                    return;
                }

                // The negative button reports a table string and marks the session cancelled, so
                // later errors from it are ignored.
                if (errorCode == BiometricPrompt.ErrorNegativeButton)
                {
                    this.onError?.Invoke(StringTable3.GetString(28486));
                    service.cancelBiometrics = true;
                    return;
                }

                var biometricError = (BiometricErrorCode)errorCode;
                // A system cancel, such as the one StopListeningForBiometrics causes, is never
                // reported to the caller.
                if (biometricError == BiometricErrorCode.Canceled)
                {
                    return;
                }

                if (service.cancelBiometrics)
                {
                    return;
                }

                // On either lockout the callback first tries the device credential screen. Only if
                // that cannot start does the error reach the caller: Lockout gets its own text,
                // and LockoutPermanent gets the generic one.
                if ((biometricError == BiometricErrorCode.Lockout || biometricError == BiometricErrorCode.LockoutPermanent) && this.TryConfirmDeviceCredential())
                {
                    return;
                }

                var message = this.GetErrorMessage(biometricError);
                this.onError?.Invoke(message);
            }

            public override void OnAuthenticationFailed()
            {
                base.OnAuthenticationFailed();
                // A scan that did not match leaves the prompt open for another try; the null
                // message lets the caller tell this apart from a terminal error.
                this.onError?.Invoke(null);
            }

            private bool TryConfirmDeviceCredential()
            {
                var context = Android.App.Application.Context;

                // The fallback runs only when the current activity implements
                // IScreenLockPresenter; otherwise it returns false and the lockout error is
                // reported.
                if (MauiPlatform.CurrentActivity is IScreenLockPresenter presenter)
                {
                    if (presenter.IsPresentingScreenLock)
                    {
                        // If a screen lock is already showing, this counts as handled, so no
                        // second credential screen is launched.
                        return true;
                    }

                    if (this.messenger.TryGetTarget(out var messengerProvider))
                    {
                        // The callback registers for HandledResult before launching, so the result
                        // cannot arrive unobserved. If no keyguard manager is found, the
                        // registration stays until Dispose.
                        messengerProvider.Value.Register<HandledResult>(this, this.OnHandledResult);
                    }

                    var keyguardManager = (Android.App.KeyguardManager)Android.App.Application.Context.GetSystemService(StringTable3.GetString(28394));
                    if (keyguardManager != null)
                    {
                        var title = context.GetString(ScreenLockTitleText);
                        var description = context.GetString(ScreenLockDescriptionText);
                        var intent = keyguardManager.CreateConfirmDeviceCredentialIntent(title, description);
                        // The outcome returns with DeviceCredentialRequestCode; OnHandledResult,
                        // registered above, receives it as a HandledResult message.
                        MauiPlatform.CurrentActivity.StartActivityForResult(intent, DeviceCredentialRequestCode);
                        return true;
                    }
                }

                return false;
            }

            private string GetErrorMessage(BiometricErrorCode errorCode)
            {
                var context = Android.App.Application.Context;

                switch (errorCode)
                {
                    case BiometricErrorCode.HwUnavailable:
                        return context.GetString(HardwareUnavailableText);
                    case BiometricErrorCode.UnableToProcess:
                        return context.GetString(UnableToProcessText);
                    case BiometricErrorCode.Timeout:
                        return context.GetString(TimeoutText);
                    case BiometricErrorCode.NoSpace:
                        return context.GetString(NoSpaceText);
                    case BiometricErrorCode.Lockout:
                        return context.GetString(LockoutText);
                    // Both cancel codes share one table string; any code not listed gets the
                    // generic text.
                    case BiometricErrorCode.Canceled:
                    case BiometricErrorCode.UserCanceled:
                        return StringTable3.GetString(28243);
                    default:
                        return context.GetString(GenericErrorText);
                }
            }

            private void OnHandledResult(object recipient, HandledResult message)
            {
                // If the service has already been collected, the message is ignored and the
                // registration is left for Dispose to remove.
                if (!this.owner.TryGetTarget(out var service))
                {
                    return;
                }

                try
                {
                    var context = Android.App.Application.Context;

                    // A handled credential counts as a successful sign-in; any other outcome
                    // reports the screen-lock failure text.
                    if (message.IsHandled)
                    {
                        this.onSuccess?.Invoke();
                        return;
                    }

                    var errorMessage = context.GetString(ScreenLockFailedText);
                    this.onError?.Invoke(errorMessage);
                }
                finally
                {
                    // The cleanup runs whatever the outcome. It tears down the prompt and
                    // unregisters, so each credential attempt delivers at most one result.
                    service.StopListeningForBiometrics();

                    if (this.messenger.TryGetTarget(out var messengerProvider))
                    {
                        messengerProvider.Value.Unregister<HandledResult>(this);
                    }
                }
            }
        }
    }
}
