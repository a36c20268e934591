/*
 * Gives the claims app its Android device features: hardware and app facts, vibration, NFC state,
 * sharing, calls, email, web pages, notification sounds, a device report and biometric sign-in.
 * Most members are stateless calls into Android services through Application.Context or the
 * current MAUI activity, and they start activities on the main thread where needed. The one piece
 * of shared state is the biometric session: StartListeningForBiometrics creates a BiometricPrompt
 * whose nested callback reports back through onSuccess and onError, and
 * StopListeningForBiometrics, Dispose or the finalizer tear it down. On lockout, the callback can
 * switch to the device credential screen and finish when an AuthenticationCompleted message
 * arrives through the shared messenger.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Media;
    using Android.Net;
    using Android.Nfc;
    using Android.OS;
    using Android.Runtime;
    using Android.Telephony;
    using AndroidX.Biometric;
    using AndroidX.Browser.CustomTabs;
    using AndroidX.Core.Content;
    using AndroidX.Core.Hardware.Fingerprint;
    using AndroidX.Fragment.App;
    using Bravavel.Mobile.Framework.Shared.Connectivity.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Microsoft.Maui.ApplicationModel;
    using Newtonsoft.Json;
    using Application = global::Android.App.Application;
    using BiometricErrorCode = global::Android.Hardware.Biometrics.BiometricErrorCode;
    using DevicePlatform = global::Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Platform;
    using File = global::Java.IO.File;
    using MauiPlatform = global::Microsoft.Maui.ApplicationModel.Platform;
    using Uri = global::Android.Net.Uri;

    /// <inheritdoc />
    public class AndroidDeviceService : DeviceServiceBase, IDisposable, IDeviceCapabilities
    {
        /// <summary>
        /// Request code used when asking the user to unlock with the device credential.
        /// </summary>
        public const int KeyguardRequestCode = 5000;

        /// <summary>
        /// Request code used when a custom tab navigation is launched.
        /// </summary>
        public const int CustomTabsRequestCode = 6000;

        /// <summary>
        /// Results from BiometricManager.CanAuthenticate are compared with these values, and
        /// BiometricStrong is the authenticator argument passed to that call.
        /// </summary>
        private const int BiometricStrong = 15;
        private const int BiometricSuccess = 0;
        private const int BiometricErrorNoneEnrolled = 11;

        /// <summary>
        /// The biometric prompt lock object.
        /// </summary>
        private static readonly object BiometricPromptLock = new();

        /// <summary>
        /// FileProvider authority used by ShowShareFile. It stays null when the constructor returns
        /// early because the package name is missing.
        /// </summary>
        private readonly string fileProviderAuthenticationName;
        /// <summary>
        /// Also handed to the base class. It is kept here so MakeACall and StartEmail can show a
        /// message when their intent fails.
        /// </summary>
        private readonly Lazy<IExtendedDialogService> dialogService;
        /// <summary>
        /// Passed to each BiometricAuthCallback, which uses it to wait for the device-credential
        /// result after a lockout.
        /// </summary>
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        /// <summary>
        /// Set by StopListeningForBiometrics and by the negative button, so that errors reported
        /// afterwards are dropped in OnAuthenticationError. StartListeningForBiometrics clears it
        /// again.
        /// </summary>
        private bool isBiometricsStopped;
        /// <summary>
        /// Holds the only live prompt. While it is non-null, StartListeningForBiometrics does
        /// nothing, so a new session needs StopListeningForBiometrics first.
        /// </summary>
        private BiometricPrompt biometricPrompt;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidDeviceService" /> class.
        /// </summary>
        /// <param name="keyStore">The (lazy) key store.</param>
        /// <param name="dialogService">The (lazy) dialog service.</param>
        /// <param name="connectivityProvider">The (lazy) connectivity provider.</param>
        /// <param name="sharedMessenger">The (lazy) shared messenger.</param>
        public AndroidDeviceService(
            Lazy<IInsecureKeyStore> keyStore,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IConnectivity> connectivityProvider,
            Lazy<ISharedMessenger> sharedMessenger)
            : base(keyStore, dialogService, connectivityProvider)
        {
            this.dialogService = dialogService;
            this.sharedMessenger = sharedMessenger;

            // The constructor uses the application context because no activity may exist yet when
            // the service is built.
            var context = Application.Context;
            var packageManager = context.PackageManager;
            if (context.PackageName == null)
            {
                return;
            }

            var packageInfo = packageManager?.GetPackageInfo(context.PackageName, 0);
            // The authority is the package name plus a fixed suffix. FileProvider.GetUriForFile
            // only accepts an authority that matches a provider declared for the app.
            this.fileProviderAuthenticationName = $"{packageInfo?.PackageName}.media_file_provider";
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AndroidDeviceService" /> class.
        /// </summary>
        ~AndroidDeviceService()
        {
            // The finalizer runs the same teardown as Dispose, so an undisposed instance still
            // cancels its prompt.
            this.ReleaseBiometrics();
        }

        /// <inheritdoc />
        public override DevicePlatform Platform => DevicePlatform.Android;

        /// <inheritdoc />
        public override string PlatformString => ResourceStrings.GetString(1827);

        /// <inheritdoc />
        public override bool HasVibrator
        {
            get
            {
                // A null vibrator service counts the same as having no vibrator.
                var vibrator = Vibrator.FromContext(Application.Context);
                if (vibrator == null)
                {
                    return false;
                }

                return vibrator.HasVibrator;
            }
        }

        /// <inheritdoc />
        public override bool HasFaceIdentification => this.CheckFaceIdentification();

        /// <inheritdoc />
        public override bool HasBiometricsSensor => this.CheckBiometricsSensor();

        /// <inheritdoc />
        public override bool IsBiometricsEnrolled =>
            BiometricManager.From(Application.Context).CanAuthenticate(BiometricStrong) == BiometricSuccess;

        /// <inheritdoc />
        public override bool IsNfcAvailable
        {
            get
            {
                var context = Application.Context;
                try
                {
                    // Any exception while getting or casting the NFC service means NFC is not
                    // available.
                    using var nfcManager = context.GetSystemService(ResourceStrings.GetString(1853)).JavaCast<NfcManager>();
                    return nfcManager?.DefaultAdapter != null;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        /// <inheritdoc />
        public override bool IsNfcTurnedOn
        {
            get
            {
                // The availability check comes first, so a lookup that would throw returns false
                // instead of reaching the second lookup.
                if (!this.IsNfcAvailable)
                {
                    return false;
                }

                using var nfcManager = Application.Context.GetSystemService(ResourceStrings.GetString(1857)).JavaCast<NfcManager>();
                var adapter = nfcManager?.DefaultAdapter;
                // NFC counts as turned on only when a default adapter exists and reports itself
                // enabled.
                return adapter != null && adapter.IsEnabled;
            }
        }

        /// <inheritdoc />
        public override bool IsAppRunning => MauiPlatform.CurrentActivity != null;

        /// <inheritdoc />
        public override string AppVersion
        {
            get
            {
                var context = Application.Context;
                var packageManager = context.PackageManager;
                if (packageManager == null)
                {
                    // Returns an empty string when there is no package manager. If no package info
                    // is found, VersionName gives null instead.
                    return string.Empty;
                }

                var packageInfo = packageManager.GetPackageInfo(context.PackageName ?? string.Empty, 0);
                return packageInfo?.VersionName;
            }
        }

        /// <inheritdoc />
        public override int AppBuildNumber
        {
            get
            {
                var context = Application.Context;
                var packageManager = context.PackageManager;
                // From Android P, LongVersionCode is read and narrowed to int. On older versions
                // the int VersionCode is used. A missing package manager or package info yields 0.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                {
                    var longVersionCode = packageManager?.GetPackageInfo(context.PackageName ?? string.Empty, 0)?.LongVersionCode;
                    return (int)longVersionCode.GetValueOrDefault();
                }

                var versionCode = packageManager?.GetPackageInfo(context.PackageName ?? string.Empty, 0)?.VersionCode;
                return versionCode.GetValueOrDefault();
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Suppressing finalization after the release keeps the finalizer from cancelling a
            // second time.
            this.ReleaseBiometrics();
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public override void ShowWebPage(System.Uri uri, bool useCustomTab = false)
        {
            // Custom tabs take a separate path that starts the activity for a result.
            if (useCustomTab)
            {
                this.LaunchCustomTab(uri);
                return;
            }

            var launchIntent = new Intent(ResourceStrings.GetString(1861), Uri.Parse(uri.AbsoluteUri));
            // The package manager comes from the current activity if there is one, otherwise from
            // the application context. It is captured before the work is posted to the main
            // thread.
            var context = MauiPlatform.CurrentActivity ?? Application.Context;
            var packageManager = context.PackageManager;
            // Direct launch applies to every URI whose scheme is neither of the two looked-up
            // schemes and that is not a file URI. Only those URIs are first checked for a handling
            // activity.
            var useDirectLaunch = uri.Scheme != ResourceStrings.GetString(1888)
                && uri.Scheme != ResourceStrings.GetString(1908)
                && !uri.IsFile;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (useDirectLaunch)
                {
                    // For a direct launch, the intent starts only if at least one default activity
                    // resolves it. Otherwise nothing happens, so no activity-not-found error is
                    // raised.
                    var activities = packageManager?.QueryIntentActivities(launchIntent, PackageInfoFlags.MatchDefaultOnly);
                    if (activities != null && activities.Count > 0)
                    {
                        MauiPlatform.CurrentActivity?.StartActivity(launchIntent);
                    }

                    return;
                }

                // URIs with the excluded schemes and file URIs are started without a resolve
                // check.
                MauiPlatform.CurrentActivity?.StartActivity(launchIntent);
            });
        }

        /// <inheritdoc />
        public override void OpenContentsInAppWebView(string contents, string title, bool showNavigationBar)
        {
            // Inline contents are sent with ConnectionQuality.High. URLs in the method below are
            // sent with Low and may carry headers.
            this.OpenInAppWebView(contents, title, ConnectionQuality.High, null, showNavigationBar);
        }

        /// <inheritdoc />
        public override void OpenUrlInAppWebView(string url, string title, Dictionary<string, string> headers, bool showNavigationBar)
        {
            this.OpenInAppWebView(url, title, ConnectionQuality.Low, headers, showNavigationBar);
        }

        /// <inheritdoc />
        public override void Vibrate(VibrationType vibrationType)
        {
            var vibrator = Vibrator.FromContext(Application.Context);
            // A missing vibrator service or a device without a vibrator makes this a no-op.
            if (!(vibrator?.HasVibrator ?? false))
            {
                return;
            }

            // Long vibrations last 1000 ms and every other type lasts 500 ms.
            var duration = 500;
            if (vibrationType == VibrationType.Long)
            {
                duration = 1000;
            }

            // Android O and later take a VibrationEffect one-shot at the default amplitude.
            // Earlier versions use the duration-only overload.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                vibrator.Vibrate(VibrationEffect.CreateOneShot(duration, VibrationEffect.DefaultAmplitude));
                return;
            }

            vibrator.Vibrate(duration);
        }

        /// <inheritdoc />
        public override void StartListeningForBiometrics(Action onSuccess, Action<string> onError)
        {
            // Nothing starts unless the device has a sensor and a strong biometric is enrolled. In
            // that case neither callback is ever called.
            if (!this.HasBiometricsSensor || !this.IsBiometricsEnrolled)
            {
                return;
            }

            if (this.biometricPrompt != null)
            {
                return;
            }

            lock (BiometricPromptLock)
            {
                // Clearing the stop flag lets errors from this new session reach onError again.
                this.isBiometricsStopped = false;
                // This cancels and disposes any prompt set by another caller between the null
                // check above and taking the lock.
                this.biometricPrompt?.CancelAuthentication();
                this.biometricPrompt?.Dispose();

                // The prompt title resource depends on HasFaceIdentification. The negative button
                // text is the same either way.
                var title = Application.Context.GetString(this.HasFaceIdentification ? 2131952376 : 2131953621);
                var negativeButtonText = Application.Context.GetString(2131951766);
                var promptInfo = new BiometricPrompt.PromptInfo.Builder()
                    .SetTitle(title)
                    .SetNegativeButtonText(negativeButtonText)
                    .Build();
                // The callback keeps only weak references to this service and the messenger, so
                // the prompt does not keep them alive.
                var callback = new BiometricAuthCallback(this, this.sharedMessenger, onSuccess, onError);
                var activity = MauiPlatform.CurrentActivity as FragmentActivity;
                // BiometricPrompt needs a FragmentActivity. Without one, no prompt is created and
                // this.biometricPrompt stays null.
                if (activity == null)
                {
                    return;
                }

                // The main executor makes every callback method run on the UI thread.
                this.biometricPrompt = new BiometricPrompt(activity, ContextCompat.GetMainExecutor(Application.Context), callback);
                using var handler = new Handler(Looper.MainLooper);
                // Authenticate is posted to the main looper, and the null-conditional call skips
                // it if a stop cleared the prompt before the post ran.
                handler.Post(() => this.biometricPrompt?.Authenticate(promptInfo));
            }
        }

        /// <inheritdoc />
        public override void StopListeningForBiometrics()
        {
            if (this.biometricPrompt == null)
            {
                return;
            }

            lock (BiometricPromptLock)
            {
                // The stop flag is set before cancelling, so an error raised by the cancellation
                // is ignored by OnAuthenticationError.
                this.isBiometricsStopped = true;
                this.biometricPrompt?.CancelAuthentication();
                this.biometricPrompt?.Dispose();
                // Clearing the field lets the next StartListeningForBiometrics build a new prompt.
                this.biometricPrompt = null;
            }
        }

        /// <inheritdoc />
        public override void MakeACall(string phoneNumber)
        {
            var activity = MauiPlatform.CurrentActivity;
            try
            {
                var intent = new Intent(ResourceStrings.GetString(1921));
                // The data URI is a fixed prefix from ResourceStrings followed by the phone number
                // as given.
                intent.SetData(Uri.Parse(ResourceStrings.GetString(1948) + phoneNumber));
                intent.AddFlags(ActivityFlags.NewTask);
                // With no current activity nothing starts and no message is shown. Only an
                // exception leads to the dialog.
                activity?.StartActivity(intent);
            }
            catch
            {
                // Any exception from building or starting the intent is swallowed and reported to
                // the user through the dialog service.
                if (this.dialogService != null)
                {
                    var message = activity?.GetString(2131952908);
                    this.dialogService.Value.ShowMessage(message, string.Empty);
                }
            }
        }

        /// <inheritdoc />
        public override void StartEmail(string recipient, string subject = null, string body = null)
        {
            var activity = MauiPlatform.CurrentActivity;
            try
            {
                var intent = new Intent(ResourceStrings.GetString(1960));
                intent.SetData(Uri.Parse(ResourceStrings.GetString(1989)));
                // The recipient goes in as a one-element string array. Subject and body are added
                // only when non-empty.
                intent.PutExtra(ResourceStrings.GetString(2001), new[] { recipient });
                if (!string.IsNullOrEmpty(subject))
                {
                    intent.PutExtra(ResourceStrings.GetString(2028), subject);
                }

                if (!string.IsNullOrEmpty(body))
                {
                    intent.PutExtra(ResourceStrings.GetString(9), body);
                }

                activity?.StartActivity(intent);
            }
            catch
            {
                if (this.dialogService != null)
                {
                    var message = activity?.GetString(2131952898);
                    this.dialogService.Value.ShowMessage(message, string.Empty);
                }
            }
        }

        /// <inheritdoc />
        public override void ShowSettingsScreen(SettingsScreen settingsScreen)
        {
            // Only SettingsScreen.General is handled. Every other value returns without doing
            // anything.
            if (settingsScreen != SettingsScreen.General)
            {
                return;
            }

            var intent = new Intent(ResourceStrings.GetString(37));
            // NewTask is required because the activity starts from the application context. The
            // other flags bring an existing settings task to the front instead of stacking a new
            // one.
            intent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ReorderToFront);
            var activities = Application.Context.PackageManager?.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            // The settings activity starts only if at least one activity resolves the intent.
            if (activities != null && activities.Count > 0)
            {
                Application.Context.StartActivity(intent);
            }
        }

        /// <inheritdoc />
        public override void ShowShareSheet(string text)
        {
            var intent = new Intent();
            intent.SetAction(ResourceStrings.GetString(107));
            intent.PutExtra(ResourceStrings.GetString(161), text);
            intent.SetType(ResourceStrings.GetString(154));

            // Sharing text needs a current activity. Without one, the method returns silently.
            Context context = MauiPlatform.CurrentActivity;
            if (context == null)
            {
                return;
            }

            // The chooser is given an empty title.
            context.StartActivity(Intent.CreateChooser(intent, string.Empty));
        }

        /// <inheritdoc />
        public override void ShowShareFile(string filePath)
        {
            // The application context is the fallback when no activity is showing, and NewTask is
            // added further down for that case.
            var context = MauiPlatform.CurrentActivity ?? Application.Context;

            var intent = new Intent();
            intent.SetAction(ResourceStrings.GetString(191));
            intent.SetType(ResourceStrings.GetString(218));
            // The file is exposed as a content URI through the FileProvider authority built in the
            // constructor.
            var fileUri = FileProvider.GetUriForFile(context, this.fileProviderAuthenticationName, new File(filePath));
            intent.SetData(fileUri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            intent.SetFlags(ActivityFlags.NoHistory);
            intent.AddFlags(ActivityFlags.NewTask);

            var activities = Application.Context.PackageManager?.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            if (activities != null)
            {
                // Each resolved activity's package gets explicit read permission on the URI, in
                // addition to the grant flags on the intent.
                foreach (var resolveInfo in activities)
                {
                    if (!string.IsNullOrEmpty(resolveInfo.ActivityInfo?.PackageName))
                    {
                        context.GrantUriPermission(resolveInfo.ActivityInfo.PackageName, fileUri, ActivityFlags.GrantReadUriPermission);
                    }
                }
            }

            // The URI is set both as data and as an extra, so receivers that read either one get
            // it.
            intent.PutExtra(ResourceStrings.GetString(273), fileUri);
            context.StartActivity(Intent.CreateChooser(intent, string.Empty));
        }

        /// <inheritdoc />
        public override void PlayNotification(NotificationSound notificationSound)
        {
            try
            {
                Uri soundUri;
                // Custom builds an android-resource style URI from the package name and a raw
                // resource id. Every other value uses the system's default notification sound.
                if (notificationSound == NotificationSound.Custom)
                {
                    soundUri = Uri.Parse($"{ResourceStrings.GetString(345)}{Application.Context.PackageName}{ResourceStrings.GetString(365)}{2131886111}");
                }
                else
                {
                    soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                }

                var attributesBuilder = new AudioAttributes.Builder();
                attributesBuilder.SetUsage(AudioUsageKind.Notification);
                // The usage and legacy stream type both mark playback as a notification, so it
                // follows the notification volume.
                attributesBuilder.SetLegacyStreamType(Stream.Notification);
                using var audioManager = Application.Context.GetSystemService(ResourceStrings.GetString(373)).JavaCast<AudioManager>();
                if (audioManager == null)
                {
                    return;
                }

                // Each call creates its own player with a new audio session. A failed create
                // yields null and nothing plays.
                using var mediaPlayer = MediaPlayer.Create(Application.Context, soundUri, null, attributesBuilder.Build(), audioManager.GenerateAudioSessionId());
                mediaPlayer?.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <inheritdoc />
        public override async Task<DeviceDetails> GetDeviceDetailsAsync()
        {
            // AppVersion joins the version name and build number with a separator. For example,
            // version "2.4.1" and build 310 give "2.4.1", the separator, then "310". OsVersion is
            // the enum's ToString, so a defined API level shows as its member name.
            var details = new DeviceDetails
            {
                AppVersion = $"{this.AppVersion}{ResourceStrings.GetString(3999)}{this.AppBuildNumber}",
                Manufacturer = Build.Manufacturer,
                Model = Build.Model,
                OsVersion = Build.VERSION.SdkInt.ToString(),
                NetworkOperator = this.GetNetworkOperatorName(),
            };

            var connectionType = this.GetConnectionType();
            // GetConnectionType returns an empty string for no network, missing capabilities or an
            // unrecognised transport. All of these are shown as one resource string.
            if (connectionType == string.Empty)
            {
                connectionType = Application.Context.GetString(2131952179);
            }

            details.ConnectionType = connectionType;
            details.AvailableStorage = this.GetAvailableStorage();
            details.TotalStorage = this.GetTotalStorage();
            // Only the permission checks are asynchronous. All other fields are read
            // synchronously.
            details.Permissions = await this.GetPermissionStatusesAsync();
            details.BatteryLevel = this.GetBatteryLevel();
            return details;
        }

        private void LaunchCustomTab(System.Uri targetUri)
        {
            // The tab is built and started on the main thread. It is started for a result with
            // CustomTabsRequestCode so the activity can tell when it returns.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var customTabsIntent = new CustomTabsIntent.Builder().Build();
                // NoHistory keeps the custom tab out of the back stack once the user leaves it.
                customTabsIntent.Intent.AddFlags(ActivityFlags.NoHistory);
                customTabsIntent.Intent.SetData(Uri.Parse(targetUri.AbsoluteUri));
                MauiPlatform.CurrentActivity?.StartActivityForResult(customTabsIntent.Intent, CustomTabsRequestCode);
            });
        }

        private void OpenInAppWebView(string source, string title, ConnectionQuality connectionQuality, Dictionary<string, string> headers, bool showNavigationBar)
        {
            var context = MauiPlatform.CurrentActivity ?? Application.Context;
            // WebViewActivity2 reads the source, quality, title and navigation-bar flag from these
            // extras. The quality enum is sent as its int value.
            var intent = new Intent(context, typeof(WebViewActivity2));
            intent.PutExtra(ResourceStrings.GetString(403), source);
            intent.PutExtra(ResourceStrings.GetString(465), (int)connectionQuality);
            intent.PutExtra(ResourceStrings.GetString(505), title);
            intent.PutExtra(ResourceStrings.GetString(531), showNavigationBar);
            if (headers != null)
            {
                // Headers travel as one JSON string because an intent extra can't hold a
                // Dictionary directly. When headers is null, no extra is added.
                intent.PutExtra(ResourceStrings.GetString(599), JsonConvert.SerializeObject(headers));
            }

            // Starting an activity from a non-activity context needs NewTask, so the flag is added
            // only on the application-context fallback.
            if (context == Application.Context)
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }

            context.StartActivity(intent);
        }

        private void ReleaseBiometrics()
        {
            // Releasing biometrics is the same as stopping them, which makes the call harmless
            // when no prompt exists.
            this.StopListeningForBiometrics();
        }

        private string GetAvailableStorage()
        {
            // The figures cover the data partition. Available space is available blocks times
            // block size, converted to whole gigabytes.
            var statFs = new StatFs(global::Android.OS.Environment.DataDirectory?.Path);
            var blockSize = statFs.BlockSizeLong;
            var availableBlocks = statFs.AvailableBlocksLong;
            var gigabytes = this.ToGigabytes(availableBlocks * blockSize);
            return $"{gigabytes}{ResourceStrings.GetString(639)}{Application.Context.GetString(2131952476)}";
        }

        private string GetTotalStorage()
        {
            var statFs = new StatFs(global::Android.OS.Environment.DataDirectory?.Path);
            var blockSize = statFs.BlockSizeLong;
            // Total space uses the block count instead of available blocks, and a different
            // separator before the unit text.
            var blockCount = statFs.BlockCountLong;
            var gigabytes = this.ToGigabytes(blockCount * blockSize);
            return $"{gigabytes}{ResourceStrings.GetString(3090)}{Application.Context.GetString(2131952476)}";
        }

        private long ToGigabytes(long bytes)
        {
            // Zero or negative byte counts give 0.
            if (bytes <= 0L)
            {
                return 0L;
            }

            // Integer division by 1024 three times truncates. For example, 64,424,509,440 bytes
            // gives 60, and 1,610,612,736 bytes (1.5 GiB) gives 1.
            return bytes / 1024L / 1024L / 1024L;
        }

        private string GetBatteryLevel()
        {
            var filter = new IntentFilter(ResourceStrings.GetString(3229));
            // With a null receiver, RegisterReceiver registers nothing and returns the current
            // sticky broadcast matching the filter, if there is one.
            var batteryStatus = Application.Context.RegisterReceiver(null, filter);
            // The level is -1 when the broadcast lacks the extra. It is null, and so prints as
            // empty before the suffix, when no broadcast is returned.
            var level = batteryStatus?.GetIntExtra(ResourceStrings.GetString(3271), -1);
            return $"{level}{ResourceStrings.GetString(3291)}";
        }

        private async Task<string[]> GetPermissionStatusesAsync()
        {
            var context = Application.Context;
            var statuses = new List<string>();
            // All four checks start before any is awaited, so they run concurrently.
            var checks = new[]
            {
                Permissions.CheckStatusAsync<Permissions.Camera>(),
                Permissions.CheckStatusAsync<Permissions.Photos>(),
                Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>(),
                Permissions.CheckStatusAsync<Permissions.StorageWrite>(),
            };

            // After WhenAll, each await below returns the finished result at once. A faulted check
            // makes WhenAll throw first.
            await Task.WhenAll(checks);

            var camera = await checks[0];
            // Each entry is a localized label, a separator and the status enum name, always in the
            // order camera, photos, location, storage.
            statuses.Add($"{context.GetString(2131952169)}{ResourceStrings.GetString(4014)}{camera}");

            var photos = await checks[1];
            statuses.Add($"{context.GetString(2131952173)}{ResourceStrings.GetString(4014)}{photos}");

            var location = await checks[2];
            statuses.Add($"{context.GetString(2131952174)}{ResourceStrings.GetString(4014)}{location}");

            var storage = await checks[3];
            statuses.Add($"{context.GetString(2131952183)}{ResourceStrings.GetString(4014)}{storage}");

            return statuses.ToArray();
        }

        private string GetConnectionType()
        {
            using var connectivityManager = Application.Context.GetSystemService(ResourceStrings.GetString(3289)) as ConnectivityManager;
            // No active network gives an empty string, which the caller replaces with its own
            // text.
            if (connectivityManager?.ActiveNetwork == null)
            {
                return string.Empty;
            }

            var capabilities = connectivityManager.GetNetworkCapabilities(connectivityManager.ActiveNetwork);
            if (capabilities == null)
            {
                return string.Empty;
            }

            // Wi-Fi wins when a network reports both Wi-Fi and cellular transports.
            if (capabilities.HasTransport(TransportType.Wifi))
            {
                return Application.Context.GetString(2131952185);
            }

            // Transports other than Wi-Fi and cellular give an empty string.
            return capabilities.HasTransport(TransportType.Cellular) ? this.GetMobileNetworkType() : string.Empty;
        }

        private string GetNetworkOperatorName()
        {
            using var telephonyManager = Application.Context.GetSystemService(ResourceStrings.GetString(3304)).JavaCast<TelephonyManager>();
            return telephonyManager?.NetworkOperatorName;
        }

        private string GetMobileNetworkType()
        {
            using var telephonyManager = Application.Context.GetSystemService(ResourceStrings.GetString(3314)).JavaCast<TelephonyManager>();
            if (telephonyManager == null)
            {
                return string.Empty;
            }

            // From Android R, DataNetworkType is read. Older versions use NetworkType.
            var networkType = Build.VERSION.SdkInt >= BuildVersionCodes.R
                ? telephonyManager.DataNetworkType
                : telephonyManager.NetworkType;

            // Network types fall into four groups, each mapped to its own looked-up string. LTE
            // and IWLAN share one group, and NR has its own. An unknown or unlisted type gives an
            // empty string.
            return networkType switch
            {
                NetworkType.Gprs or NetworkType.Edge or NetworkType.Cdma or NetworkType.OneXrtt or NetworkType.Gsm
                    => ResourceStrings.GetString(3316),
                NetworkType.Umts or NetworkType.Evdo0 or NetworkType.EvdoA or NetworkType.Hsdpa or NetworkType.Hsupa
                    or NetworkType.Hspa or NetworkType.EvdoB or NetworkType.Ehrpd or NetworkType.Hspap or NetworkType.TdScdma
                    => ResourceStrings.GetString(3323),
                NetworkType.Lte or NetworkType.Iwlan
                    => ResourceStrings.GetString(3326),
                NetworkType.Nr
                    => ResourceStrings.GetString(3325),
                _ => string.Empty,
            };
        }

        private bool CheckFaceIdentification()
        {
            using var fingerprintManager = FingerprintManagerCompat.From(Application.Context);
            // A device with working, enrolled fingerprint hardware never counts as face
            // identification, even if it also has face hardware.
            if (fingerprintManager.IsHardwareDetected && fingerprintManager.HasEnrolledFingerprints)
            {
                return false;
            }

            using (var packageManager = Application.Context.ApplicationContext?.PackageManager)
            {
                var hasFace = packageManager?.HasSystemFeature(ResourceStrings.GetString(3421)) ?? false;
                var hasIris = packageManager?.HasSystemFeature(ResourceStrings.GetString(3458)) ?? false;
                // Without a face or iris system feature, face identification is false.
                if (!hasFace && !hasIris)
                {
                    return false;
                }
            }

            using var biometricManager = BiometricManager.From(Application.Context);
            var result = biometricManager.CanAuthenticate(BiometricStrong);
            // None-enrolled also counts as true. For example, a phone with face hardware and no
            // face registered reports face identification, while IsBiometricsEnrolled is false.
            return result == BiometricSuccess || result == BiometricErrorNoneEnrolled;
        }

        private bool CheckBiometricsSensor()
        {
            using var fingerprintManager = FingerprintManagerCompat.From(Application.Context);
            // Fingerprint hardware alone is enough, whether or not anything is enrolled.
            if (fingerprintManager.IsHardwareDetected)
            {
                return true;
            }

            var result = BiometricManager.From(Application.Context).CanAuthenticate(BiometricStrong);
            // Other strong sensors count when they can authenticate now or would once something is
            // enrolled.
            return result == BiometricSuccess || result == BiometricErrorNoneEnrolled;
        }

        private class BiometricAuthCallback : BiometricPrompt.AuthenticationCallback
        {
            /// <summary>
            /// Weak references let the service and messenger be collected while the Java side still
            /// holds this callback. Every handler checks them before use.
            /// </summary>
            private readonly WeakReference<AndroidDeviceService> service;
            private readonly WeakReference<Lazy<ISharedMessenger>> sharedMessenger;
            private readonly Action onSuccess;
            private readonly Action<string> onError;

            public BiometricAuthCallback(AndroidDeviceService service, Lazy<ISharedMessenger> sharedMessenger, Action onSuccess, Action<string> onError)
            {
                this.service = new WeakReference<AndroidDeviceService>(service);
                this.sharedMessenger = new WeakReference<Lazy<ISharedMessenger>>(sharedMessenger);
                this.onSuccess = onSuccess;
                this.onError = onError;
            }

            /// <summary>
            /// Constructor for runtime-created wrappers around an existing Java object. It leaves
            /// the references and actions unset.
            /// </summary>
            public BiometricAuthCallback(nint handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                // Disposing the callback removes any AuthenticationCompleted registration made by
                // TryShowDeviceCredential, so no stale handler stays on the messenger.
                if (this.sharedMessenger.TryGetTarget(out var messenger))
                {
                    messenger.Value.Unregister<AuthenticationCompleted>(this);
                }
            }

            /// <summary>
            /// Success calls onSuccess but does not clear the prompt. That is left to the caller.
            /// </summary>
            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                base.OnAuthenticationSucceeded(result);
                this.onSuccess?.Invoke();
            }

            public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
                base.OnAuthenticationError(errorCode, errString);
                // When the service has been collected, errors are dropped entirely.
                if (!this.service.TryGetTarget(out var owner))
                {
                    return;
                }

                // The negative button reports a fixed string and sets the stop flag. Any error
                // that follows for this prompt is then ignored.
                if (errorCode == BiometricPrompt.ErrorNegativeButton)
                {
                    this.onError?.Invoke(ResourceStrings.GetString(3491));
                    owner.isBiometricsStopped = true;
                    return;
                }

                var code = (BiometricErrorCode)errorCode;
                // System cancellation is silent, so a cancel from StopListeningForBiometrics never
                // reaches onError.
                if (code == BiometricErrorCode.Canceled)
                {
                    return;
                }

                if (owner.isBiometricsStopped)
                {
                    return;
                }

                // On a temporary or permanent lockout, the device credential screen is tried
                // first. Only if it can't be shown does the lockout become an error message.
                if ((code == BiometricErrorCode.Lockout || code == BiometricErrorCode.LockoutPermanent) && this.TryShowDeviceCredential())
                {
                    return;
                }

                var message = this.GetErrorMessage(code);
                this.onError?.Invoke(message);
            }

            public override void OnAuthenticationFailed()
            {
                base.OnAuthenticationFailed();
                // A rejected attempt passes null instead of a message. The prompt stays open for
                // another try.
                this.onError?.Invoke(null);
            }

            private bool TryShowDeviceCredential()
            {
                var context = Application.Context;
                // The device credential path is used only when the current activity implements
                // IScreenLockPresenter. Otherwise the caller falls back to an error message.
                if (MauiPlatform.CurrentActivity is IScreenLockPresenter presenter)
                {
                    // A lock screen already showing counts as handled, so repeated lockout errors
                    // don't stack more credential screens or registrations.
                    if (presenter.IsPresentingScreenLock)
                    {
                        return true;
                    }

                    if (this.sharedMessenger.TryGetTarget(out var messenger))
                    {
                        // The handler is registered before the credential activity starts, so its
                        // result message can't arrive before anyone is listening.
                        messenger.Value.Register<AuthenticationCompleted>(this, this.OnAuthenticationCompleted);
                    }

                    var keyguardManager = Application.Context.GetSystemService(ResourceStrings.GetString(3566)).JavaCast<KeyguardManager>();
                    if (keyguardManager != null)
                    {
                        var title = context.GetString(2131951722);
                        var description = context.GetString(2131951721);
                        var intent = keyguardManager.CreateConfirmDeviceCredentialIntent(title, description);
                        // The result comes back to the activity under KeyguardRequestCode. The
                        // outcome reaches this callback as an AuthenticationCompleted message.
                        MauiPlatform.CurrentActivity.StartActivityForResult(intent, KeyguardRequestCode);
                        return true;
                    }
                }

                return false;
            }

            private string GetErrorMessage(BiometricErrorCode errorCode)
            {
                var context = Application.Context;
                // Canceled and UserCanceled share one looked-up string. Codes with no case, such
                // as LockoutPermanent, get the default message.
                switch (errorCode)
                {
                    case BiometricErrorCode.HwUnavailable:
                        return context.GetString(2131952462);
                    case BiometricErrorCode.UnableToProcess:
                        return context.GetString(2131951723);
                    case BiometricErrorCode.Timeout:
                        return context.GetString(2131952463);
                    case BiometricErrorCode.NoSpace:
                        return context.GetString(2131952461);
                    case BiometricErrorCode.Lockout:
                        return context.GetString(2131952460);
                    case BiometricErrorCode.Canceled:
                    case BiometricErrorCode.UserCanceled:
                        return ResourceStrings.GetString(3901);
                    default:
                        return context.GetString(2131952459);
                }
            }

            private void OnAuthenticationCompleted(object sender, AuthenticationCompleted message)
            {
                if (!this.service.TryGetTarget(out var owner))
                {
                    return;
                }

                try
                {
                    var context = Application.Context;
                    // An authenticated credential counts the same as a biometric success.
                    // Otherwise a fixed error string is reported.
                    if (message.IsAuthenticated)
                    {
                        this.onSuccess?.Invoke();
                        return;
                    }

                    var errorMessage = context.GetString(2131952458);
                    this.onError?.Invoke(errorMessage);
                }
                finally
                {
                    // Whatever the outcome, the finally block ends the whole biometric session and
                    // drops the registration. A single credential result therefore closes the
                    // prompt.
                    owner.StopListeningForBiometrics();
                    if (this.sharedMessenger.TryGetTarget(out var messenger))
                    {
                        messenger.Value.Unregister<AuthenticationCompleted>(this);
                    }
                }
            }
        }
    }
}
