using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    /// <summary>
    /// The application notification sounds.
    /// </summary>
    public enum NotificationSound
    {
        /// <summary>
        /// The default sound.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The alarm sound.
        /// </summary>
        Alarm = 1,

        Pin = 2,
    }

    /// <summary>
    /// The device settings screens.
    /// </summary>
    public enum SettingsScreen
    {
        /// <summary>
        /// The general settings screen.
        /// </summary>
        General = 0,

        Notifications = 1,

        /// <summary>
        /// The other version's name of <see cref="General"/> (SettingsScreen.cs).
        /// </summary>
        AppSettings = General,
    }

    /// <summary>
    /// The vibration patterns.
    /// </summary>
    public enum VibrationPattern
    {
        /// <summary>
        /// A short vibration.
        /// </summary>
        Short = 0,

        /// <summary>
        /// A long vibration.
        /// </summary>
        Long = 1,
    }

    /// <summary>
    /// Interface for device information service.
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// Gets a value indicating whether the platform has face identification.
        /// </summary>
        bool HasFaceIdentification { get; }

        /// <summary>
        /// Gets a value indicating whether the platform has biometrics.
        /// </summary>
        bool HasBiometricsSensor { get; }

        /// <summary>
        /// Gets a value indicating whether platform is enrolled to biometrics.
        /// </summary>
        bool IsBiometricsEnrolled { get; }

        /// <summary>
        /// Gets a value indicating whether the device has a vibrator.
        /// </summary>
        bool HasVibrator { get; }

        /// <summary>
        /// Gets the platform.
        /// </summary>
        Platform Platform { get; }

        /// <summary>
        /// Gets the platform as a string.
        /// </summary>
        string PlatformString { get; }

        /// <summary>
        /// Gets a value indicating whether NFC is available.
        /// </summary>
        bool IsNfcAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether NFC is turned on.
        /// </summary>
        bool IsNfcTurnedOn { get; }

        /// <summary>
        /// Gets a value indicating whether the app is running.
        /// </summary>
        bool IsAppRunning { get; }

        /// <summary>
        /// Gets the app version.
        /// </summary>
        string AppVersion { get; }

        /// <summary>
        /// Gets the app build number.
        /// </summary>
        int AppBuildNumber { get; }

        /// <summary>
        /// Show a public web page.
        /// </summary>
        /// <param name="uri">The web page URI.</param>
        /// <param name="openExternally"> Determines whether to open externally or within the app. </param>
        void ShowWebPage(Uri uri, bool openExternally = false);

        /// <summary>
        ///  Opens the URL in an app-based WebView.
        /// </summary>
        /// <param name="url">The URL to point the webView at.</param>
        /// <param name="title">The page title.</param>
        /// <param name="url_replacement_enabled"> Whether URL replacement is enabled. </param>
        void OpenContentsInAppWebView(string url, string title, bool url_replacement_enabled);

        /// <summary>
        /// Opens an HTML file in an app-based WebView.
        /// </summary>
        /// <param name="url">The URL to open.</param>
        /// <param name="title">The page title.</param>
        /// <param name="headers">The request headers.</param>
        /// <param name="allowDownload"> Determines whether allow file download in the web view. </param>
        void OpenUrlInAppWebView(string url, string title, Dictionary<string, string> headers, bool allowDownload);

        /// <summary>
        /// Vibrates the device.
        /// </summary>
        /// <param name="duration">The duration to vibrate.</param>
        void Vibrate(VibrationPattern duration);

        /// <summary>
        /// Starts the biometrics listening to prompt the user to enter their biometrics.
        /// </summary>
        /// <param name="onSuccess"> Callback on acceptance. </param>
        /// <param name="onFailure"> Callback on failure. </param>
        void StartListeningForBiometrics(Action onSuccess, Action<string> onFailure);

        /// <summary>
        /// Stops listening for biometrics.
        /// </summary>
        void StopListeningForBiometrics();

        /// <summary>
        /// Plays an application sound.
        /// </summary>
        /// <param name="notificationType"> The notification type that matches to a given sound. </param>
        void PlayNotification(NotificationSound notificationType);

        /// <summary>
        /// Opens the phone dialer to call the provided number.
        /// </summary>
        /// <param name="number">The phone number.</param>
        void MakeACall(string number);

        /// <summary>
        /// Displays an email client with the provided email details filled in.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        void StartEmail(string email, string subject = null, string body = null);

        /// <summary>
        /// Shows a specific screen in the device settings.
        /// </summary>
        /// <param name="type">The type of settings screen.</param>
        void ShowSettingsScreen(SettingsScreen type);

        /// <summary>
        /// Shares an item with other apps on the device using a share sheet.
        /// </summary>
        /// <param name="shareContent">The web URL, file in compressed format or plain text to share to other applications.</param>
        void ShowShareSheet(string shareContent);

        /// <summary>
        /// Shares an item with other apps on the device using a share dialog.
        /// </summary>
        /// <param name="fileToShare">The web URL, file in compressed format or plain text to share to other applications.</param>
        void ShowShareFile(string fileToShare);

        /// <summary>
        /// Checks if app has been updated.
        /// </summary>
        /// <returns>True if updated.</returns>
        Task<bool> HasAppUpdatedAsync();

        /// <summary>
        /// Checks if app is update.
        /// </summary>
        /// <param name="cancellationToken"> Cancellation token.</param>
        /// <returns>True if updated.</returns>
        Task<bool> HasAppUpdatedAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Gets the device details.
        /// </summary>
        /// <returns>Device details.</returns>
        Task<DeviceDetails> GetDeviceDetailsAsync();

        /// <summary>
        /// Checks for network availability, showing a dialog to explain to the user that it's not available if so.
        /// </summary>
        /// <returns> True if network is available; otherwise, false if already displayed dialog. </returns>
        Task<bool> CheckNetworkAvailabilityWithErrorDialogAsync();

        /// <summary>
        /// Checks internet access is available.
        /// </summary>
        /// <returns> True if network is available; otherwise, false. </returns>
        bool HasInternetAccess();
    }
}
