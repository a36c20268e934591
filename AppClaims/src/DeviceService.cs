using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
	/// <inheritdoc cref="IDeviceService"/>
	public abstract class DeviceService : IDeviceService
	{
		/// <summary>
		/// The user has cancelled something.
		/// </summary>
		public const string UserCancelCode = "UserCancel";

		/// <summary>
		/// The settings service.
		/// </summary>
		private readonly Lazy<IEventPublisher> settingsService;

		/// <summary>
		/// The message service.
		/// </summary>
		private readonly Lazy<IUserFeedbackService> messageService;

		/// <summary>
		/// The connectivity service.
		/// </summary>
		private readonly Lazy<IConnectivity> connectivityService;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceService"/> class.
		/// </summary>
		/// <param name="settingsServiceLazy">The settings service that is injected.</param>
		/// <param name="messageServiceLazy">The message service that is injected.</param>
		/// <param name="connectivityServiceLazy">The connectivity service that is injected.</param>
		protected DeviceService(
			Lazy<IEventPublisher> settingsServiceLazy,
			Lazy<IUserFeedbackService> messageServiceLazy,
			Lazy<IConnectivity> connectivityServiceLazy)
		{
			settingsService = settingsServiceLazy;
			messageService = messageServiceLazy;
			connectivityService = connectivityServiceLazy;
		}

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool HasFaceIdentification { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool HasBiometricsSensor { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool IsBiometricsEnrolled { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool HasVibrator { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract Platform Platform { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract string PlatformString { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool IsNfcAvailable { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool IsNfcTurnedOn { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract bool IsAppRunning { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract string AppVersion { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract int AppBuildNumber { get; }

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void ShowWebPage(Uri webPageUrl, bool delayAnimation = false);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void OpenContentsInAppWebView(string contents, string title, bool hasNativeRenderer);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void OpenUrlInAppWebView(string url, string title, Dictionary<string, string> postData, bool hasNativeRenderer);

		/// <inheritdoc cref="IDeviceService"/>
		public Task<bool> HasAppUpdatedAsync()
		{
			return HasAppUpdatedAsync(CancellationToken.None);
		}

		/// <inheritdoc cref="IDeviceService"/>
		public Task<bool> HasAppUpdatedAsync(CancellationToken cancellationToken)
		{
			// The work runs on the thread pool; the token only stops it before it starts, because
			// it is not passed to the settings calls.
			return Task.Run(async () =>
			{
				// Builds a four-part version from the two properties, e.g. "3.2.1" and 45 give
				// 3.2.1.45. A non-numeric AppVersion, or one with four parts already, makes the
				// constructor throw and faults the task.
				var currentBuild = new Version($"{AppVersion}.{AppBuildNumber}");

				var oldBuildStr = await settingsService.Value.GetStringAsync(SettingsKeys.StoredVersions);

				if (!string.IsNullOrEmpty(oldBuildStr))
				{
					// A stored value that is a plain integer is not a dotted version, so it falls
					// through and is overwritten with the current build, and no update is
					// reported.
					if (!int.TryParse(oldBuildStr, out _))
					{
						// Any other stored text that is not a valid version throws here and faults
						// the task, and the stored value is left as it is.
						var oldBuild = new Version(oldBuildStr);

						var isUpdated = currentBuild > oldBuild;

						if (isUpdated)
						{
							// Only a newer build is saved, so an older or equal build leaves the
							// stored value untouched.
							await settingsService.Value.SaveStringAsync(SettingsKeys.StoredVersions, currentBuild.ToString());
						}

						return isUpdated;
					}
				}

				// On first run, when the stored value is empty, the current build is saved so the
				// next launch has something to compare against; first run never counts as an
				// update.
				await settingsService.Value.SaveStringAsync(SettingsKeys.StoredVersions, currentBuild.ToString());

				return false;
			}, cancellationToken);
		}

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void Vibrate(VibrationPattern duration);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void StartListeningForBiometrics(Action onSuccessfulAuth, Action<string> onFailAuth);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void StopListeningForBiometrics();

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void PlayNotification(NotificationSound notificationType);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void MakeACall(string number);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void StartEmail(string emailAddress, string emailSubject = null, string emailBody = null);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void ShowShareSheet(string message);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void ShowShareFile(string filePath);

		/// <inheritdoc cref="IDeviceService"/>
		public abstract void ShowSettingsScreen(SettingsScreen settingsType);

		/// <inheritdoc cref="IDeviceService"/>
		public async Task<bool> CheckNetworkAvailabilityWithErrorDialogAsync()
		{
			// Only full internet access counts; Local, ConstrainedInternet and Unknown all show
			// the dialog and return false.
			if (connectivityService.Value.Current == Microsoft.Maui.Networking.NetworkAccess.Internet)
			{
				return true;
			}

			// The dialog is awaited, so false is returned only after the dialog task completes.
			await messageService.Value.ShowMessage(
				AppResources.ConnectToNetwork,
				AppResources.NoInternetConnection);
			return false;
		}

		/// <inheritdoc cref="IDeviceService"/>
		public bool HasInternetAccess()
		{
			return connectivityService.Value.Current == Microsoft.Maui.Networking.NetworkAccess.Internet;
		}

		/// <inheritdoc cref="IDeviceService"/>
		public abstract Task<DeviceDetails> GetDeviceDetailsAsync();
	}
}
