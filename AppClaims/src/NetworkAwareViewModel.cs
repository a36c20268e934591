/*
 * Shows a no-internet dialog for each connectivity message, limited to once every three minutes
 * across all instances by a static timestamp. Each instance registers with the messenger in its
 * constructor and unregisters in Dispose before the base dispose runs deactivation.
 */
using System;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

public abstract class NetworkAwareViewModel : DeactivatableBase
{
	private static readonly TimeSpan MessageInterval = TimeSpan.FromMinutes(3.0);

	/// <summary>
	/// Shared by every instance, so a dialog shown by one suppresses the others. MinValue lets the
	/// first unforced message show.
	/// </summary>
	private static DateTime _lastMessageShownUtc = DateTime.MinValue;

	private readonly Lazy<IExtendedDialogService> _dialogService;

	private readonly Lazy<ISharedMessenger> _messenger;

	protected NetworkAwareViewModel(Lazy<IExtendedDialogService> dialogService, Lazy<ISharedMessenger> messenger)
	{
		_dialogService = dialogService;
		_messenger = messenger;
		_messenger.Value.Register<ConnectivityMessage>(this, OnConnectivityChanged);
	}

	protected override void Dispose(bool disposing)
	{
		_messenger.Value.Unregister<ConnectivityMessage>(this);
		base.Dispose(disposing);
	}

	private async void OnConnectivityChanged(object? sender, ConnectivityMessage message)
	{
		if (message.ForceShow)
		{
			// A forced notice always shows and restarts the throttle, so unforced notices within
			// the interval are suppressed.
			_lastMessageShownUtc = DateTime.UtcNow;
			await _dialogService.Value.ShowMessage(AppResources.NoInternetConnectionDescription, AppResources.NoInternetConnectionTitle, AppResources.OkButton);
		}
		else
		{
			DateTime utcNow = DateTime.UtcNow;
			if (utcNow - _lastMessageShownUtc >= MessageInterval)
			{
				// The stamp is set before awaiting the dialog, so messages that arrive while it is
				// open are dropped. Example: shown at 10:00, a message at 10:02 is dropped and one
				// at 10:03 shows.
				_lastMessageShownUtc = DateTime.UtcNow;
				await _dialogService.Value.ShowMessage(AppResources.NoInternetConnectionDescription, AppResources.NoInternetConnectionTitle, AppResources.OkButton);
			}
		}
	}
}
