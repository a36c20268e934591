/*
 * Device and platform contract. It gives get-only flags for biometrics, face identification,
 * vibration, NFC and whether the app is running, plus the platform, app version and build number.
 * Its actions open web pages and in-app web views, place calls, start email, show settings or
 * share sheets, vibrate, play notification sounds and listen for biometrics.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public interface IDeviceCapabilities
    {
        bool HasFaceIdentification { get; }

        bool HasBiometricsSensor { get; }

        bool IsBiometricsEnrolled { get; }

        bool HasVibrator { get; }

        Platform Platform { get; }

        string PlatformString { get; }

        bool IsNfcAvailable { get; }

        bool IsNfcTurnedOn { get; }

        bool IsAppRunning { get; }

        string AppVersion { get; }

        int AppBuildNumber { get; }

        void ShowWebPage(Uri uri, bool openExternally = false);

        void OpenContentsInAppWebView(string title, string contents, bool showToolbar);

        void OpenUrlInAppWebView(string title, string url, Dictionary<string, string> headers, bool showToolbar);

        void Vibrate(VibrationType type);

        /// <summary>
        /// Results come back through callbacks: onSuccess carries no data and onError carries a
        /// string; StopListeningForBiometrics is the matching stop call.
        /// </summary>
        void StartListeningForBiometrics(Action onSuccess, Action<string> onError);

        void StopListeningForBiometrics();

        void PlayNotification(NotificationSound sound);

        void MakeACall(string phoneNumber);

        void StartEmail(string emailAddress, string subject = null, string body = null);

        void ShowSettingsScreen(SettingsScreen screen);

        void ShowShareSheet(string text);

        void ShowShareFile(string filePath);

        Task<bool> HasAppUpdatedAsync();

        Task<bool> HasAppUpdatedAsync(CancellationToken cancellationToken);

        Task<DeviceDetails> GetDeviceDetailsAsync();

        /// <summary>
        /// The network check comes in two forms: this async one, whose name refers to an error
        /// dialog, and the synchronous HasInternetAccess below.
        /// </summary>
        Task<bool> CheckNetworkAvailabilityWithErrorDialogAsync();

        bool HasInternetAccess();
    }
}
