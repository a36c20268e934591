/*
 * View model for a screen where the user enters a six-digit PIN, confirms it and can opt into
 * biometric unlock. Validation rules and the biometric sensor state are set up once in the
 * constructor, and the PIN setters re-validate each other so a mismatch shows as soon as both are
 * complete. The proceed command validates, then under a semaphore stores a flag and the PIN and
 * biometric choice, marks the app unlocked, logs an analytics event, navigates to the news feed
 * and calls the caller's callback. The sign-out command posts the callback and a navigation to the
 * main thread, waits briefly, then ends the session.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.PreferenceStorage;
using Bravavel.Mobile.MyBravavel.Droid.Services.Navigation;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class SetPinViewModel : ValidatableModel<SetPinViewModel>
    {
        public const string ScreenName = "bluekey.setpin";

        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved only when Value is first read. The
        /// field names don't match their types: loggerServiceProvider holds the analytics service
        /// and viewStackServiceProvider holds the main-thread dispatcher.
        /// </summary>
        private readonly Lazy<IAppLockService> loginServiceProvider;
        private readonly Lazy<IStorageService> preferenceStorageServiceProvider;
        private readonly Lazy<IDeviceService> deviceCapabilitiesProvider;
        private readonly Lazy<IUserFeedbackService> userFeedbackServiceProvider;
        private readonly Lazy<ISessionService> sessionServiceProvider;
        private readonly Lazy<IBackstackNavigationService> navigationServiceProvider;
        private readonly Lazy<IMainThreadDispatcher> viewStackServiceProvider;
        private readonly Lazy<IAnalyticsService> loggerServiceProvider;
        /// <summary>
        /// A count of one serializes the save sequence in ProceedAsync, so a second proceed waits
        /// until the first has released.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        private BiometricSensorState biometricStatus;
        private bool useBiometricId;
        private string confirmPin;
        private string pin;
        private RelayCommand<Action> proceedCommand;
        private RelayCommand<Action> signoutCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetPinViewModel" /> class.
        /// </summary>
        /// <param name="loginServiceProvider">The app lock service provider.</param>
        /// <param name="preferenceStorageServiceProvider">The preference storage service provider.</param>
        /// <param name="deviceCapabilitiesProvider">The device capabilities provider.</param>
        /// <param name="userFeedbackServiceProvider">The user feedback service provider.</param>
        /// <param name="sessionServiceProvider">The session service provider.</param>
        /// <param name="navigationServiceProvider">The navigation service provider.</param>
        /// <param name="viewStackServiceProvider">The main thread dispatcher provider.</param>
        /// <param name="loggerServiceProvider">The analytics service provider.</param>
        public SetPinViewModel(
            Lazy<IAppLockService> loginServiceProvider,
            Lazy<IStorageService> preferenceStorageServiceProvider,
            Lazy<IDeviceService> deviceCapabilitiesProvider,
            Lazy<IUserFeedbackService> userFeedbackServiceProvider,
            Lazy<ISessionService> sessionServiceProvider,
            Lazy<IBackstackNavigationService> navigationServiceProvider,
            Lazy<IMainThreadDispatcher> viewStackServiceProvider,
            Lazy<IAnalyticsService> loggerServiceProvider)
        {
            this.loginServiceProvider = loginServiceProvider;
            this.preferenceStorageServiceProvider = preferenceStorageServiceProvider;
            this.deviceCapabilitiesProvider = deviceCapabilitiesProvider;
            this.userFeedbackServiceProvider = userFeedbackServiceProvider;
            this.sessionServiceProvider = sessionServiceProvider;
            this.navigationServiceProvider = navigationServiceProvider;
            this.viewStackServiceProvider = viewStackServiceProvider;
            this.loggerServiceProvider = loggerServiceProvider;

            // AddValidations also sets BiometricStatus, so the device service is resolved during
            // construction.
            this.AddValidations();
        }

        /// <summary>
        /// Gets a value indicating the proceed action
        /// </summary>
        public RelayCommand<Action> ProceedCommand
        {
            // The command is created on first read and reused afterwards.
            get => this.proceedCommand ??= new RelayCommand<Action>(this.OnProceed);
        }

        /// <summary>
        /// Gets a value indicating the signout command
        /// </summary>
        public RelayCommand<Action> SignoutCommand
        {
            get => this.signoutCommand ??= new RelayCommand<Action>(this.OnSignoutCommand);
        }

        /// <summary>
        /// Gets the analytics data for the set pin screen view
        /// </summary>
        public List<KeyValuePair<string, string>> AnalyticsContextData { get; private set; }

        /// <summary>
        /// Gets the proper method according to device
        /// </summary>
        public string BiometricMethodText => this.OnGetBiometricText();

        /// <summary>
        /// Gets or sets the pin value.
        /// </summary>
        public string Pin
        {
            get => this.pin;
            set
            {
                // The incoming value goes through StringExtensions.TrimTrailingWhitespace before
                // it is stored. When SetProperty reports no change, the cross-validation below is
                // skipped.
                if (!this.SetProperty(ref this.pin, StringExtensions.TrimTrailingWhitespace(value), nameof(this.Pin)))
                {
                    return;
                }

                // The confirmation is re-checked only once it is six characters long. For example,
                // with ConfirmPin "123456", changing Pin to "123457" flags the mismatch at once,
                // while a half-typed confirmation is left alone.
                if (this.ConfirmPin?.Length == 6)
                {
                    this.ValidateFieldName(nameof(this.ConfirmPin));
                }
            }
        }

        /// <summary>
        /// Gets or sets the confirmation pin value
        /// </summary>
        public string ConfirmPin
        {
            get => this.confirmPin;
            set
            {
                if (!this.SetProperty(ref this.confirmPin, StringExtensions.TrimTrailingWhitespace(value), nameof(this.ConfirmPin)))
                {
                    return;
                }

                // This mirrors the Pin setter, so the match rule is re-evaluated whichever field
                // changes last.
                if (this.Pin?.Length == 6)
                {
                    this.ValidateFieldName(nameof(this.Pin));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether biometrics are used
        /// </summary>
        public bool UseBiometricId
        {
            get => this.useBiometricId;
            set => this.SetProperty(ref this.useBiometricId, value, nameof(this.UseBiometricId));
        }

        /// <summary>
        /// Gets biometric feature status
        /// </summary>
        public BiometricSensorState BiometricStatus
        {
            get => this.biometricStatus;
            private set => this.SetProperty(ref this.biometricStatus, value, nameof(this.BiometricStatus));
        }

        /// <summary>
        /// Sets the analytics data for the screen
        /// </summary>
        /// <param name="isNewUser">isNewUser</param>
        public void SetUseBiometricAnalytics(bool isNewUser)
        {
            // The list is replaced, not appended to, and holds one pair whose value depends on
            // isNewUser.
            this.AnalyticsContextData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(
                    StringTable.Text024,
                    isNewUser ? StringTable.Text039 : StringTable.Text040),
            };
        }

        /// <summary>
        /// A face sensor takes precedence. Otherwise the Touch ID text is used on iOS and the
        /// fingerprint text on every other platform. The chosen name fills the placeholder in the
        /// resource string.
        /// </summary>
        private string OnGetBiometricText()
        {
            string result = AppResources.BlueKeySetPinBiometricMethodText;

            bool hasFace = this.deviceCapabilitiesProvider.Value.HasFaceIdentification;
            string fallback = this.deviceCapabilitiesProvider.Value.Platform == Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Platform.IOS ? AppResources.BlueKeyTouchIdMethod : AppResources.BlueKeyFingerPrintMethod;
            string method = hasFace ? AppResources.BlueKeyFaceIdMethod : fallback;

            return string.Format(result, method);
        }

        private async Task ProceedAsync(Action onComplete)
        {
            // If any rule fails, no service is called, nothing is logged and onComplete is not
            // invoked.
            if (!this.Validate())
            {
                return;
            }

            try
            {
                await this.semaphore.WaitAsync();
                await this.userFeedbackServiceProvider.Value.ShowWaitAsync();
                // The unlock happens only after both stores finish. If either throws, the code
                // skips logging and navigation, and the finally block still dismisses the wait
                // indicator.
                await this.SaveSettingAsync(this.Pin, this.UseBiometricId);
                await this.loginServiceProvider.Value.SetUnlockedAsync();
            }
            finally
            {
                await this.userFeedbackServiceProvider.Value.DismissWaitAsync();
                this.semaphore.Release();
            }

            // The event is logged only after a successful save, and its value records whether
            // biometrics were chosen.
            this.loggerServiceProvider.Value.LogEvent(
                StringTable.Text034,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text015, this.UseBiometricId ? StringTable.Text016 : StringTable.Text017),
                },
                false,
                false,
                null);

            // Navigation happens before the callback runs.
            this.navigationServiceProvider.Value.NavigateTo(ViewNames.NewsFeedViewName);
            onComplete?.Invoke();
        }

        private Task SaveSettingAsync(string pin, bool useBiometrics)
        {
            // Both writes run concurrently. The returned task completes when both finish and
            // faults if either faults.
            return Task.WhenAll(
                    this.preferenceStorageServiceProvider.Value.SaveBoolAsync(StorageKey.HasFlowFromPinChangeSuccessfully, true),
                    this.loginServiceProvider.Value.SetAuthAsync(pin, useBiometrics));
        }

        private async Task SignoutAsync(Action onComplete)
        {
            // The callback and navigation are posted to the main thread, not awaited, so they run
            // independently of the logout below.
            this.viewStackServiceProvider.Value.BeginInvokeOnMainThread(() =>
            {
                onComplete?.Invoke();
                this.navigationServiceProvider.Value.NavigateTo(ViewNames.RegistrationOptionUnregisteredViewName, false);
            });

            // The 100 ms pause gives the posted work a head start before logout begins, but it
            // does not enforce any ordering.
            await Task.Delay(100);
            await this.sessionServiceProvider.Value.LogoutAsync();
        }

        /// <summary>
        /// This is async void because the command takes a synchronous Action delegate. Exceptions
        /// are caught and written to debug output. After a failure the user stays on this screen
        /// and onComplete is not called.
        /// </summary>
        private async void OnProceed(Action onComplete)
        {
            try
            {
                await this.ProceedAsync(onComplete);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// This runs the sign-out flow fire-and-forget from the command, without the try/catch that
        /// OnProceed uses.
        /// </summary>
        private async void OnSignoutCommand(Action onComplete)
        {
            await this.SignoutAsync(onComplete);
        }

        /// <summary>
        /// Returns the six-digit length message that the length rule shows.
        /// </summary>
        private string GetStringResource()
        {
            return AppResources.BlueKeyPinLengthSixDigitsError;
        }

        private void AddValidations()
        {
            // A null or empty Pin fails this rule. A value like "12345" passes it but fails the
            // exact-length rule on the next line.
            this.AddRule(x => x.Pin, x => !string.IsNullOrEmpty(x.Pin), AppResources.LoginScreenPinRequired);
            this.AddRule(x => x.Pin, x => x.Pin?.Length == 6, this.GetStringResource());
            // If both PINs are null they still count as a match, so the required rule on the next
            // line is what rejects an empty confirmation.
            this.AddRule(x => x.ConfirmPin, x => x.Pin == x.ConfirmPin, AppResources.LoginScreenPinsMustMatch);
            this.AddRule(x => x.ConfirmPin, x => !string.IsNullOrEmpty(x.ConfirmPin), AppResources.LoginScreenConfirmPinRequired);

            // Without a sensor the state is NoSensor and enrollment is never queried.
            if (!this.deviceCapabilitiesProvider.Value.HasBiometricsSensor)
            {
                this.BiometricStatus = BiometricSensorState.NoSensor;
                return;
            }

            // When a sensor exists, the enrollment check picks Enrolled or NotEnrolled. The result
            // is set once and not refreshed later.
            this.BiometricStatus = this.deviceCapabilitiesProvider.Value.IsBiometricsEnrolled
                ? BiometricSensorState.Enrolled
                : BiometricSensorState.NotEnrolled;
        }

        /// <summary>
        /// This enum is nested in the view model, so code outside the class refers to it as
        /// SetPinViewModel.BiometricSensorState. Its values are set explicitly to 0, 1 and 2.
        /// </summary>
        public enum BiometricSensorState
        {
            /// <summary>
            /// Biometrics are not available on device
            /// </summary>
            NoSensor = 0,

            /// <summary>
            /// Biometrics are available but not configured on device
            /// </summary>
            NotEnrolled = 1,

            /// <summary>
            /// Biometrics are available and configured on device
            /// </summary>
            Enrolled = 2,
        }
    }
}
