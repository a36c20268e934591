/*
 * Holds licence text for binding. The constructor starts a background load that fetches the text
 * from the licences service under an async lock, then assigns it on the main thread.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims;

public sealed class LicencesViewModel : DeactivatableBase
{
	public const string LicencesKey = "licences";

	private readonly Lazy<LicencesService> _licencesService;

	private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;

	private readonly AsyncLockProvider _lockProvider = new AsyncLockProvider();

	private string _licencesText;

	public string LicencesText
	{
		get
		{
			return _licencesText;
		}
		set
		{
			SetProperty(ref _licencesText, value, ResourceStrings.GetString(7170));
		}
	}

	public LicencesViewModel(Lazy<LicencesService> licencesService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
	{
		_licencesService = licencesService;
		_mainThreadDispatcher = mainThreadDispatcher;
		// Starts empty, so bindings show nothing until the background load finishes.
		_licencesText = string.Empty;
		LoadLicences();
	}

	private void LoadLicences()
	{
		_ = Task.Run(() => LoadLicencesAsync());
	}

	private async Task LoadLicencesAsync()
	{
		using AsyncLockProvider.CoverageResult lockResult = await _lockProvider.LockAsync();
		string licencesResult = await _licencesService.Value.GetLicencesAsync();
		// Assigning through the dispatcher runs the property setter on the main thread, and the
		// lock stays held until that completes.
		await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(delegate
		{
			LicencesText = licencesResult;
			return licencesResult;
		});
	}
}
