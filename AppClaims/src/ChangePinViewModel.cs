/*
 * A view model for changing the app's six-digit PIN: it validates the three entry fields, checks
 * the existing PIN against the app lock service, and stores the new PIN while keeping the
 * biometrics setting read from the secure store. It also counts wrong existing-PIN entries in the
 * secure key store; the fourth gets a special warning and the fifth ends in a logout. ResetCommand
 * reloads that count on a background task under a one-slot semaphore and then clears the fields on
 * the main thread. UpdatePin waits for any such reload to finish before it reads or changes the
 * count.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims {
	public sealed class ChangePinViewModel : ViewModelBase<ChangePinViewModel>
	{
		public const string ChangePinKey = "settings.changepin";

		private readonly Lazy<ISecureKeyStore> _secureKeyStore;
		private readonly Lazy<IAppLockService> _appLockService;
		private readonly Lazy<IExtendedDialogService> _dialogService;
		private readonly Lazy<NavigationService> _navigationService;
		private readonly Lazy<ILogoutService> _logoutService;
		private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
		private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
		/// <summary>
		/// Created with one slot, so at most one holder at a time; only ReloadAttemptsAsync keeps
		/// it across an await.
		/// </summary>
		private readonly SemaphoreSlim _semaphore;
		private string _existingPin;
		private string _newPin;
		private string _confirmNewPin;
		/// <summary>
		/// In-memory copy of the wrong-PIN count; a null stored value loads as 0.
		/// </summary>
		private int _failedAttempts;
		private RelayCommand<Action<bool>> _updatePinCommand;
		private RelayCommand _resetCommand;

		public event EventHandler<PinResultEventArgs> MessageRaised;

		public event EventHandler FieldsCleared;

		public ChangePinViewModel (Lazy<ISecureKeyStore> secureKeyStore, Lazy<IAppLockService> appLockService, Lazy<IExtendedDialogService> dialogService, Lazy<NavigationService> navigationService, Lazy<ILogoutService> logoutService, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
		{
			_semaphore = new SemaphoreSlim (1);
			_secureKeyStore = secureKeyStore;
			_appLockService = appLockService;
			_dialogService = dialogService;
			_logoutService = logoutService;
			_navigationService = navigationService;
			_analyticsTracker = analyticsTracker;
			_mainThreadDispatcher = mainThreadDispatcher;

			// Each PIN field must be exactly 6 characters; null or empty fails.
			AddValidationRule (vm => vm.ExistingPin, vm => !string.IsNullOrEmpty (vm.ExistingPin) && vm.ExistingPin.Length == 6, AppResources.SettingsValidExistingPinError);
			AddValidationRule (vm => vm.NewPin, vm => !string.IsNullOrEmpty (vm.NewPin) && vm.NewPin.Length == 6, AppResources.SettingsValidNewPinError);
			AddValidationRule (vm => vm.ConfirmNewPin, vm => !string.IsNullOrEmpty (vm.ConfirmNewPin) && vm.ConfirmNewPin.Length == 6, AppResources.SettingsConfirmPinError);
			// The match rule sits on ConfirmNewPin, so a mismatch shows as that field's error.
			AddValidationRule (vm => vm.ConfirmNewPin, vm => !string.IsNullOrEmpty (vm.NewPin) && !string.IsNullOrEmpty (vm.ConfirmNewPin) && vm.NewPin.Equals (vm.ConfirmNewPin), AppResources.SettingsConfirmPinMatchingError);
		}

		public RelayCommand<Action<bool>> UpdatePinCommand => _updatePinCommand ??= new RelayCommand<Action<bool>> (UpdatePin);

		public RelayCommand ResetCommand => _resetCommand ??= new RelayCommand (Reset);

		public string ExistingPin {
			get => _existingPin;
			set => SetProperty (ref _existingPin, value, ResourceStrings.GetString (9772));
		}

		public string NewPin {
			get => _newPin;
			set {
				// Revalidating the other field keeps the match error current whichever of the two
				// PINs is edited last.
				if (SetProperty (ref _newPin, value, ResourceStrings.GetString (9879)))
					RevalidateProperty (vm => vm.ConfirmNewPin);
			}
		}

		public string ConfirmNewPin {
			get => _confirmNewPin;
			set {
				if (SetProperty (ref _confirmNewPin, value, ResourceStrings.GetString (9884)))
					RevalidateProperty (vm => vm.NewPin);
			}
		}

		private async void Reset ()
		{
			// Waits, without blocking the calling thread, until no reload is running. The semaphore
			// is released only in ReloadAttemptsAsync's finally block, even if the load fails.
			await _semaphore.WaitAsync ();
			_ = Task.Run (ReloadAttemptsAsync);
		}

		private async Task ReloadAttemptsAsync ()
		{
			try {
				int? attempts = await _secureKeyStore.Value.GetIntAsync (ResourceStrings.GetString (10221));
				_failedAttempts = attempts.GetValueOrDefault ();
				// Fields are cleared through the dispatcher because property-change notifications
				// must reach the UI on the main thread.
				await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync (ClearFields);
			} finally {
				_semaphore.Release ();
			}
		}

		/// <summary>
		/// Acquires and at once releases the semaphore, so the caller only proceeds once any
		/// in-flight reload has set _failedAttempts.
		/// </summary>
		private async Task PulseLockAsync ()
		{
			await _semaphore.WaitAsync ();
			_semaphore.Release ();
		}

		private async void UpdatePin (Action<bool> onCompleted)
		{
			// On validation failure nothing is sent to the services and the attempt count is
			// unchanged.
			if (!Validate (0))
				return;

			await PulseLockAsync ();

			if (!await _appLockService.Value.ValidatePinAsync (ExistingPin)) {
				_failedAttempts++;
				// The count is saved before any message is raised, so it outlives the page.
				// Example: a stored 3 plus one more wrong PIN gives 4, which is saved and then
				// gets the fourth-attempt warning.
				await _secureKeyStore.Value.SaveIntAsync (ResourceStrings.GetString (9983), _failedAttempts);
				if (_failedAttempts == 4) {
					MessageRaised?.Invoke (this, new PinResultEventArgs (false, AppResources.SettingsIncorrectPin4thAttempt, YesNoChoice.First));
					return;
				}
				if (_failedAttempts == 5)
					await _dialogService.Value.ShowError (AppResources.SettingsLoggedOutMessage, AppResources.ErrorDialogTitle, AppResources.OkButton, LogoutAfterDialog);
				MessageRaised?.Invoke (this, new PinResultEventArgs (false, AppResources.SettingsIncorrectPinError, YesNoChoice.First));
				return;
			}

			// Only reached once the existing PIN is verified, so a new PIN equal to it does not
			// add to the count.
			if (NewPin.Equals (ExistingPin)) {
				MessageRaised?.Invoke (this, new PinResultEventArgs (false, AppResources.SettingsSameAsOldPinError, YesNoChoice.Second));
				return;
			}

			_failedAttempts = 0;
			await _secureKeyStore.Value.SaveIntAsync (ResourceStrings.GetString (9983), _failedAttempts);
			// A missing biometrics flag counts as false when the new PIN is stored.
			bool? useBiometrics = await _secureKeyStore.Value.GetBoolAsync (ResourceStrings.GetString (10015));
			await _appLockService.Value.SetAuthAsync (NewPin, useBiometrics.GetValueOrDefault ());
			// The caller is told of success before the confirmation dialog, and the analytics
			// event is logged only after that dialog's task completes.
			onCompleted?.Invoke (true);
			await _dialogService.Value.ShowMessage (AppResources.PINUpdatedDescription, AppResources.PINUpdatedTitle, AppResources.OkButton, null);
			_analyticsTracker.Value.LogEvent (AnalyticsEvents.PinChanged, null, false, false, null);
		}

		private async Task LogoutAndNavigateAsync ()
		{
			// Navigation happens before logout, and the logout is awaited only after navigation is
			// requested.
			_navigationService.Value.NavigateTo (ResourceStrings.GetString (9908), ServiceCategory.Option2);
			await _logoutService.Value.LogoutAsync ();
		}

		private void ClearFields ()
		{
			// Only non-empty fields are reset, which avoids change notifications and revalidation
			// for fields that are already empty; FieldsCleared is raised either way.
			if (!string.IsNullOrEmpty (NewPin))
				NewPin = string.Empty;
			if (!string.IsNullOrEmpty (ConfirmNewPin))
				ConfirmNewPin = string.Empty;
			if (!string.IsNullOrEmpty (ExistingPin))
				ExistingPin = string.Empty;
			FieldsCleared?.Invoke (this, EventArgs.Empty);
		}

		private async void LogoutAfterDialog ()
		{
			await LogoutAndNavigateAsync ();
		}
	}
}
