/*
 * Backs a change-PIN settings screen: three PIN properties are checked by validation rules, and
 * the update command verifies the current PIN with the app lock service before storing the new one
 * with the saved biometric flag. Wrong current PINs increment a counter persisted in preferences,
 * with distinct outcomes at the fourth and fifth failure, the fifth ending in logout. The reset
 * command reloads that counter and blanks the fields on the main thread while holding a one-slot
 * semaphore, and the update command waits for any running reset before reading the current PIN.
 * Results reach the view through MessageRaised, ClearRequested, the command's callback and a snack
 * bar.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Droid.Constants;
using Bravavel.Mobile.MyBravavel.Droid.Dto;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class SettingsChangePinViewModel : ValidatableModel<SettingsChangePinViewModel>
    {
        public const string ChangePinRoute = "settings.changepin";

        /// <summary>
        /// Each service is resolved through Value at first use, so constructing the view model
        /// resolves none of them.
        /// </summary>
        private readonly Lazy<IStorageService> preferenceSettings;
        private readonly Lazy<IAppLockService> secureStorage;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<ISessionService> sessionService;
        private readonly Lazy<IAnalyticsService> measurement;
        private readonly Lazy<IMainThreadDispatcher> disPatcher;

        private readonly SemaphoreSlim semaphore;

        private string existingPin;
        private string newPin;
        private string confirmNewPin;
        /// <summary>
        /// Consecutive wrong current PINs, written to the ChangePinAttempts preference after each
        /// change and read back from it by a reset.
        /// </summary>
        private int failedAttempts;

        private RelayCommand<Action<bool>> updatePinCommand;
        private RelayCommand resetCommand;

        public SettingsChangePinViewModel(
            Lazy<IStorageService> preferenceSettings,
            Lazy<IAppLockService> secureStorage,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<INavigationService> navigationService,
            Lazy<ISessionService> sessionService,
            Lazy<IAnalyticsService> measurement,
            Lazy<IMainThreadDispatcher> dispatcher)
        {
            this.semaphore = new SemaphoreSlim(1); // Only allow one task to run at the same time

            this.preferenceSettings = preferenceSettings;
            this.secureStorage = secureStorage;
            this.userFeedbackService = userFeedbackService;
            this.sessionService = sessionService;
            this.navigationService = navigationService;
            this.measurement = measurement;
            this.disPatcher = dispatcher;

            // pin setup add validation rules on object properties
            this.AddRule(
                x => x.ExistingPin,
                x => !string.IsNullOrEmpty(x.ExistingPin) && x.ExistingPin.Length == 6,
                AppResources.SettingsValidExistingPinError);

            this.AddRule(
                x => x.NewPin,
                x => !string.IsNullOrEmpty(x.NewPin) && x.NewPin.Length == 6,
                AppResources.SettingsValidNewPinError);

            this.AddRule(
                x => x.ConfirmNewPin,
                x => !string.IsNullOrEmpty(x.ConfirmNewPin) && x.ConfirmNewPin.Length == 6,
                AppResources.SettingsConfirmPinError);

            // Second rule on ConfirmNewPin: with NewPin 123456 and ConfirmNewPin 123455 both
            // length rules pass but this one fails, so the mismatch is reported on the
            // confirmation field.
            this.AddRule(
                x => x.ConfirmNewPin,
                x => !string.IsNullOrEmpty(x.NewPin)
                        && !string.IsNullOrEmpty(x.ConfirmNewPin)
                        && x.NewPin.Equals(x.ConfirmNewPin),
                AppResources.SettingsConfirmPinMatchingError);
        }

        public event EventHandler<PinResultEventArgs> MessageRaised;

        public event EventHandler ClearRequested;

        /// <summary>
        /// The callback gets true only on success; failed checks return without calling it and
        /// report through MessageRaised, and a failed Validate returns with no message, leaving the
        /// rule errors to show.
        /// </summary>
        public RelayCommand<Action<bool>> UpdatePinCommand => this.updatePinCommand ??= new RelayCommand<Action<bool>>(async (action) =>
        {
            if (!this.Validate())
            {
                return;
            }

            // Waits for a reset started by ResetCommand, so the check below sees the counter and
            // fields that reset leaves.
            await this.WaitForResetAsync();

            bool isValid = await this.secureStorage.Value.ValidatePinAsync(this.ExistingPin);
            if (!isValid)
            {
                this.failedAttempts++;
                await this.preferenceSettings.Value.SaveIntAsync(PreferenceKeys.ChangePinAttempts, this.failedAttempts);

                // Exact comparisons: the fourth failure gets its own warning, the fifth shows the
                // logout error, and every other count gets the generic message.
                if (this.failedAttempts == 4)
                {
                    this.MessageRaised?.Invoke(this, new PinResultEventArgs(false, AppResources.SettingsIncorrectPin4thAttempt, YesNoChoice.First));
                    return;
                }
                else if (this.failedAttempts == 5)
                {
                    // Logout is passed as the dialog's callback rather than called here.
                    await this.userFeedbackService.Value.ShowError(
                        AppResources.SettingsLoggedOutMessage,
                        AppResources.ErrorDialogTitle,
                        AppResources.OkButton,
                        () => this.Logout());

                    // Send snack bar message so the progress dialog can be dismissed
                    this.MessageRaised?.Invoke(this, new PinResultEventArgs(false, AppResources.SettingsIncorrectPinError, YesNoChoice.First));
                    return;
                }

                this.MessageRaised?.Invoke(this, new PinResultEventArgs(false, AppResources.SettingsIncorrectPinError, YesNoChoice.First));
                return;
            }

            // Checked only after the current PIN is verified and before the counter is reset, so
            // reusing the old PIN leaves the failure count unchanged.
            if (this.NewPin.Equals(this.ExistingPin))
            {
                this.MessageRaised?.Invoke(this, new PinResultEventArgs(false, AppResources.SettingsSameAsOldPinError, YesNoChoice.Second));
                return;
            }

            // Reset pin attempt counter
            this.failedAttempts = 0;
            await this.preferenceSettings.Value.SaveIntAsync(PreferenceKeys.ChangePinAttempts, this.failedAttempts);

            // Work out whether biometric is enabled
            bool? isBiometricEnabled = await this.preferenceSettings.Value.GetBoolAsync(PreferenceKeys.AllowTouchId);

            // A missing AllowTouchId preference gives null, which becomes false here.
            await this.secureStorage.Value.SetAuthAsync(this.NewPin, isBiometricEnabled.GetValueOrDefault());

            action?.Invoke(true);
            this.userFeedbackService.Value.ShowSnackBar(AppResources.SettingsPinUpdatedMessage, SnackBarStyle.Default, null, null, false);
            this.measurement.Value.LogEvent(StringTable.Text211, null, false, false, null);
        });

        public RelayCommand ResetCommand => this.resetCommand ??= new RelayCommand(async () =>
        {
            // Taken before the background task starts (synchronously when free), so an
            // UpdatePinCommand issued straight after a reset always waits for it; ResetFailedEntries
            // releases it in its finally block.
            await this.semaphore.WaitAsync();
            _ = Task.Run(this.ResetFailedEntries);
        });

        public string ExistingPin
        {
            get => this.existingPin;
            set => this.SetProperty(ref this.existingPin, value);
        }

        public string NewPin
        {
            get => this.newPin;
            set
            {
                // SetProperty returns true only when the value changed; rechecking ConfirmNewPin
                // then refreshes the match error when NewPin is edited.
                if (this.SetProperty(ref this.newPin, value))
                {
                    this.ValidateProperty(x => x.ConfirmNewPin);
                }
            }
        }

        public string ConfirmNewPin
        {
            get => this.confirmNewPin;
            set
            {
                if (this.SetProperty(ref this.confirmNewPin, value))
                {
                    // Revalidates NewPin, whose only rule is the six-character check.
                    this.ValidateProperty(x => x.NewPin);
                }
            }
        }

        private async Task ResetFailedEntries()
        {
            try
            {
                // A missing preference gives null, which counts as zero failures.
                int? value = await this.preferenceSettings.Value.GetIntAsync(PreferenceKeys.ChangePinAttempts);
                this.failedAttempts = value.GetValueOrDefault();

                await this.disPatcher.Value.InvokeOnMainThreadAsync(this.ResetProperties);
            }
            finally
            {
                // Released even if loading or clearing throws, so WaitForResetAsync is not left
                // waiting on a failed reset.
                this.semaphore.Release();
            }
        }

        /// <summary>
        /// Takes the semaphore and returns it at once, so it only waits until a running reset ends
        /// and does not hold the slot during the update.
        /// </summary>
        private async Task WaitForResetAsync()
        {
            await this.semaphore.WaitAsync();
            this.semaphore.Release();
        }

        private async Task LogoutAsync()
        {
            // Navigation to the logout screen is started before the session logout is awaited.
            this.navigationService.Value.NavigateTo(ScreenNames.Logout, BenefitType.Extras);
            await this.sessionService.Value.LogoutAsync();
        }

        private void ResetProperties()
        {
            // Fields are cleared through their properties, so each raises change notification and
            // its setter's cross-validation; blank fields are left alone.
            if (!string.IsNullOrEmpty(this.newPin))
            {
                this.NewPin = string.Empty;
            }

            if (!string.IsNullOrEmpty(this.confirmNewPin))
            {
                this.ConfirmNewPin = string.Empty;
            }

            if (!string.IsNullOrEmpty(this.existingPin))
            {
                this.ExistingPin = string.Empty;
            }

            // Raised once the fields are cleared, even when none had a value.
            this.ClearRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fits the parameterless Action callback that ShowError takes, awaiting LogoutAsync
        /// inside.
        /// </summary>
        private async void Logout()
        {
            await this.LogoutAsync();
        }
    }
}
