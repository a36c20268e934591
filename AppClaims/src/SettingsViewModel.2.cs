/*
 * Drives a settings screen: the constructor builds two sections of tappable rows, then starts
 * background tasks that read the stored biometric preference and refresh the membership. Taps
 * arrive through two relay commands, each created on first use. Their async void handlers call
 * ExecuteMenuItemAsync or ExecuteLinkAsync and log any exception. Row taps navigate, toggle the
 * biometric flag or gather digital-card state behind a wait dialog, while link taps open a web
 * page from remote configuration or navigate. ReloadSettings re-reads biometric state in the
 * background, the semaphore lets one update run at a time, and property writes from background
 * work go through the main-thread dispatcher.
 */
namespace App.Claims;

public sealed class SettingsViewModel : ViewModelBase<SettingsViewModel>
{
    public const string SettingsKey = "settings";
    /// <summary>
    /// Every dependency is held as a Lazy, so nothing is resolved until the code first reads its
    /// Value.
    /// </summary>
    private readonly System.Lazy<IDeviceCapabilities> deviceCapabilities;
    private readonly System.Lazy<Bravavel.Mobile.Framework.Shared.Storage.Interfaces.ISecureKeyStore> secureKeyStore;
    private readonly System.Lazy<NavigationService> navigationService;
    private readonly System.Lazy<IRemoteConfiguration> remoteConfiguration;
    private readonly System.Lazy<IExtendedDialogService> dialogService;
    private readonly System.Lazy<ILogoutService> logoutService;
    private readonly System.Lazy<MembershipService> membershipService;
    private readonly System.Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly System.Lazy<ISessionService> sessionService;
    /// <summary>
    /// A single-permit semaphore, so concurrent UpdateBiometricStateAsync calls run one after
    /// another rather than overlapping.
    /// </summary>
    private readonly System.Threading.SemaphoreSlim biometricStateLock = new(1);
    private readonly System.Collections.ObjectModel.ObservableCollection<GridTable> sections = new();
    private readonly System.Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService> loggingService;
    private readonly System.Lazy<DigitalCardService2> digitalCardService;
    private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private readonly System.Lazy<Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger> messenger;
    private bool enableBiometricId;
    private bool isBiometricIdAvailable;
    /// <summary>
    /// True only while LoadBiometricStateAsync runs, so restoring the stored value through the
    /// setter is not logged as a user change.
    /// </summary>
    private bool isLoadingBiometricState;
    private string appVersion;
    private CommunityToolkit.Mvvm.Input.RelayCommand<RowDescriptor> menuItemTappedCommand;
    private CommunityToolkit.Mvvm.Input.RelayCommand<SettingsLink> linkTappedCommand;
    /// <summary>
    /// Holds the token source of the most recent ReloadSettings call and is replaced on each call.
    /// </summary>
    private System.Threading.CancellationTokenSource reloadCancellation;
    public SettingsViewModel(System.Lazy<IDeviceCapabilities> deviceCapabilities, System.Lazy<Bravavel.Mobile.Framework.Shared.Storage.Interfaces.ISecureKeyStore> secureKeyStore, System.Lazy<IExtendedDialogService> dialogService, System.Lazy<NavigationService> navigationService, System.Lazy<IRemoteConfiguration> remoteConfiguration, System.Lazy<ILogoutService> logoutService, System.Lazy<MembershipService> membershipService, System.Lazy<IAnalyticsTracker> analyticsTracker, System.Lazy<ISessionService> sessionService, System.Lazy<DigitalCardService2> digitalCardService, System.Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService> loggingService, System.Lazy<IMainThreadDispatcher> mainThreadDispatcher, System.Lazy<Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger> messenger)
    {
        this.deviceCapabilities = deviceCapabilities;
        this.secureKeyStore = secureKeyStore;
        this.navigationService = navigationService;
        this.remoteConfiguration = remoteConfiguration;
        this.dialogService = dialogService;
        this.logoutService = logoutService;
        this.membershipService = membershipService;
        this.analyticsTracker = analyticsTracker;
        this.sessionService = sessionService;
        this.digitalCardService = digitalCardService;
        this.loggingService = loggingService;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.messenger = messenger;

        // The fields must be assigned first, because BuildSections reads deviceCapabilities and
        // starts a task that uses secureKeyStore and mainThreadDispatcher.
        this.BuildSections();
        this.StartMembershipRefresh();
    }

    public System.Collections.ObjectModel.ObservableCollection<GridTable> Sections
    {
        get
        {
            return this.sections;
        }
    }

    public bool EnableBiometricId
    {
        get => this.enableBiometricId;
        private set
        {
            // SetProperty returns false when the value is unchanged, and then nothing is saved or
            // logged.
            if (this.SetProperty(ref this.enableBiometricId, value, ResourceStrings.GetString(7992)) is false)
            {
                return;
            }

            // The new value is persisted and the analytics event is logged only after the property
            // has actually changed.
            this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(8014), value);
            this.LogBiometricChange();
        }
    }

    public string AppVersion
    {
        get => this.appVersion;
        private set => this.SetProperty(ref this.appVersion, value, ResourceStrings.GetString(8036));
    }

    public bool IsBiometricIdAvailable
    {
        get => this.isBiometricIdAvailable;
        private set => this.SetProperty(ref this.isBiometricIdAvailable, value, ResourceStrings.GetString(8056));
    }

    /// <summary>
    /// Read from the device on every get and not cached.
    /// </summary>
    public bool HasFaceSensor => this.deviceCapabilities.Value.HasFaceIdentification;

    public CommunityToolkit.Mvvm.Input.RelayCommand<RowDescriptor> MenuItemTappedCommand
    {
        get
        {
            // The command is built on first access and then reused, so every binding gets the same
            // instance.
            var command = this.menuItemTappedCommand;
            if (command == null)
            {
                command = this.menuItemTappedCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<RowDescriptor>(new System.Action<RowDescriptor>(this.OnMenuItemTapped));
            }

            return command;
        }
    }

    public CommunityToolkit.Mvvm.Input.RelayCommand<SettingsLink> LinkTappedCommand
    {
        get
        {
            var command = this.linkTappedCommand;
            if (command == null)
            {
                command = this.linkTappedCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<SettingsLink>(new System.Action<SettingsLink>(this.OnLinkTapped));
            }

            return command;
        }
    }

    public void ReloadSettings()
    {
        // Cancelling the previous token stops an older reload that has not yet acquired the lock.
        // Its WaitAsync then throws before the try block, so it never calls Release.
        var source = this.reloadCancellation;
        if (source != null)
        {
            source.Cancel();
        }

        this.reloadCancellation = new System.Threading.CancellationTokenSource();
        // The returned task is discarded, so this call returns at once and any failure is not
        // observed here.
        _ = System.Threading.Tasks.Task.Run(this.ReloadBiometricStateAsync, this.reloadCancellation.Token);
    }

    private void BuildSections()
    {
        // Both conditions are required. For example, a device with a sensor but no enrolled
        // biometrics gives false, and the biometric row is not added.
        this.IsBiometricIdAvailable = this.deviceCapabilities.Value.HasBiometricsSensor && this.deviceCapabilities.Value.IsBiometricsEnrolled;
        // The sign-in section is built first so the biometric row can be appended to it before the
        // section is added to Sections.
        var members = new GridTable[]
        {
            new(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsSignInAndSecurityTitle)
            {
                Rows = new()
                {
                    new (RowDescriptor.ChangeSignInDetails, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsChangeSignInDetailsMenuItem),
                    new (RowDescriptor.ChangePin, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsChangePin),
                },
            },
        };

        // The version and the build number fill the two placeholders of the localized format
        // string.
        this.AppVersion = string.Format(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsAppVersion, this.deviceCapabilities.Value.AppVersion, this.deviceCapabilities.Value.AppBuildNumber);

        // When biometrics are available, the first section has three rows, otherwise two.
        if (this.IsBiometricIdAvailable)
        {
            members[0].Rows.Add(new (RowDescriptor.BiometricId, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsChangeBiometricMenuItem));
        }

        // The sign-in and security section is added first, and personal information comes second.
        this.Sections.Add(members[0]);
        this.Sections.Add(new(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsPersonalInformationTitle)
        {
            Rows = new()
            {
                new (RowDescriptor.UpdateContactDetails, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsUpdateContactDetails),
                new (RowDescriptor.CommunicationPreferences, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsCommsPreferences),
                new (RowDescriptor.MembershipCard, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SettingsMembershipCardMenuItem),
            },
        });
        // The stored preference is loaded off the calling thread. LoadBiometricStateAsync catches
        // its own exceptions, so the discarded task does not fault.
        _ = System.Threading.Tasks.Task.Run(this.LoadBiometricStateAsync);
    }

    private void LogBiometricChange()
    {
        // Skips analytics while the stored value is being restored, so only toggles made after
        // loading are tracked.
        if (this.isLoadingBiometricState)
        {
            return;
        }

        // The event is chosen from the value just set: true logs BiometricIdEnabled and false logs
        // BiometricIdDisabled.
        this.analyticsTracker.Value.LogEvent(this.EnableBiometricId ? AnalyticsEvents.BiometricIdEnabled : AnalyticsEvents.BiometricIdDisabled, null, false, false, null);
    }

    private async System.Threading.Tasks.Task ExecuteMenuItemAsync(RowDescriptor item)
    {
        switch (item)
        {
            case RowDescriptor.MembershipCard:
                // With ConfigureAwait(false), any code after this await may run off the UI thread.
                await this.AddDigitalCardAsync().ConfigureAwait(false);
                break;

            case RowDescriptor.ChangeSignInDetails:
                this.navigationService.Value.NavigateTo(ResourceStrings.GetString(6823));
                break;

            case RowDescriptor.BiometricId:
                // Toggles only when biometrics are available. The setter then persists the new
                // value and logs it.
                if (this.IsBiometricIdAvailable)
                {
                    this.EnableBiometricId = !this.EnableBiometricId;
                }

                break;

            // Any RowDescriptor not matched by a case falls out of the switch with no action.
            case RowDescriptor.ChangePin or RowDescriptor.UpdateContactDetails or RowDescriptor.CommunicationPreferences:
                // Only three values reach this switch, so its default arm stands for
                // CommunicationPreferences.
                var navigationUri = item switch
                {
                    RowDescriptor.ChangePin => ResourceStrings.GetString(6701),
                    RowDescriptor.UpdateContactDetails => ResourceStrings.GetString(6786),
                    _ => ResourceStrings.GetString(6800),
                };
                this.navigationService.Value.NavigateTo(navigationUri);
                break;
        }
    }

    private async System.Threading.Tasks.Task ExecuteLinkAsync(SettingsLink link)
    {
        switch (link)
        {
            case SettingsLink.TermsAndConditions or SettingsLink.PrivacyPolicy or SettingsLink.CodeOfConduct:
                // Only three values reach this switch, so its default arm stands for
                // TermsAndConditions.
                var configurationKey = link switch
                {
                    SettingsLink.CodeOfConduct => Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.CodeOfConductUrl,
                    SettingsLink.PrivacyPolicy => Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.PrivacyPolicyUrl,
                    _ => Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.TermsAndConditionsUrl,
                };
                await this.OpenWebPageAsync(configurationKey);
                break;

            case SettingsLink.Help:
                this.navigationService.Value.NavigateTo(ResourceStrings.GetString(8051));
                break;

            case SettingsLink.Licences:
                this.navigationService.Value.NavigateTo(ResourceStrings.GetString(6640));
                break;
        }
    }

    private async System.Threading.Tasks.Task OpenWebPageAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys configurationKey)
    {
        // The address comes from remote configuration at tap time, not from a constant.
        var uri = await this.remoteConfiguration.Value.GetUriAsync(configurationKey);
        this.deviceCapabilities.Value.ShowWebPage(uri, false);
    }

    private async System.Threading.Tasks.Task ReloadBiometricStateAsync()
    {
        // The field is read when this method runs, so it uses whichever token source
        // ReloadSettings stored most recently at that moment.
        await this.UpdateBiometricStateAsync(this.reloadCancellation.Token).ConfigureAwait(false);
    }

    private async System.Threading.Tasks.Task LoadBiometricStateAsync()
    {
        try
        {
            // The flag is set before the read and cleared in finally. The dispatched assignment is
            // awaited, so the flag still covers the setter when it runs.
            this.isLoadingBiometricState = true;
            var value = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(8083));
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // A null result from GetBoolAsync means no stored value and defaults to enabled,
                // so null gives true.
                this.EnableBiometricId = value ?? true;
            });
        }
        catch (System.Exception)
        {
        }
        finally
        {
            // Cleared even when the read throws, so later user toggles are still logged.
            this.isLoadingBiometricState = false;
        }
    }

    private async System.Threading.Tasks.Task RefreshMembershipAsync()
    {
        try
        {
            // Started from the constructor without being awaited, and any exception is caught and
            // discarded here.
            await this.membershipService.Value.RefreshCurrentMembershipAsync();
        }
        catch (System.Exception)
        {
        }
    }

    private async System.Threading.Tasks.Task UpdateBiometricStateAsync(System.Threading.CancellationToken cancellationToken)
    {
        // Waiting takes the token, so a reload cancelled while queued throws here, outside the
        // try, and skips Release.
        await this.biometricStateLock.WaitAsync(cancellationToken);
        try
        {
            // Checked again after the lock is acquired. Because this line is inside the try, the
            // finally block still releases the lock.
            cancellationToken.ThrowIfCancellationRequested();
            var value = await this.secureKeyStore.Value.GetBoolAsync(ResourceStrings.GetString(7076)).ConfigureAwait(false);
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // Availability is re-read from the device, but Sections is not rebuilt, so the set
                // of rows stays as the constructor built it.
                this.IsBiometricIdAvailable = this.deviceCapabilities.Value.HasBiometricsSensor && this.deviceCapabilities.Value.IsBiometricsEnrolled;
                // As in LoadBiometricStateAsync, a null stored value becomes true. This method
                // does not set isLoadingBiometricState, so a change made here is logged.
                this.EnableBiometricId = value ?? true;
            });
        }
        catch (System.Exception)
        {
        }
        finally
        {
            this.biometricStateLock.Release();
        }
    }

    private async System.Threading.Tasks.Task AddDigitalCardAsync()
    {
        // These locals start false, so the values sent onward have defaults if the lookups stop
        // partway.
        var failed = false;
        var hasCardPreference = false;
        var prefersDigitalCard = false;
        var isDigitalCardInstalled = false;
        try
        {
            try
            {
                // The wait dialog is shown inside the inner try, and the outer finally always
                // dismisses it, including after a failure.
                await this.dialogService.Value.ShowWaitAsync();
                var preference = await this.digitalCardService.Value.GetCardPreferenceAsync();
                hasCardPreference = preference.HasValue;
                // True only when a preference exists and equals DigitalCard, so an absent
                // preference gives false.
                prefersDigitalCard = preference.HasValue && preference.GetValueOrDefault() == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person.CardPreference.DigitalCard;
                isDigitalCardInstalled = await this.digitalCardService.Value.IsDigitalCardInstalledAsync();
            }
            catch (System.Exception ex)
            {
                // Marks the failure so the finally block shows an error instead of navigating.
                failed = true;
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }
        finally
        {
            await this.dialogService.Value.DismissWaitAsync();
            if (failed)
            {
                // The dialog service is cast to IDialogService to call ShowError.
                await ((IDialogService)this.dialogService.Value).ShowError(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.DigitalCardAddErrorMessage, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ErrorDialogTitle, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OkButton, null);
            }
            else
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.MembershipCardTapped, null, false, false, null);
                // All three gathered flags are passed as the navigation parameter, with false as
                // the fourth argument.
                var cardState = new DigitalCardState(hasCardPreference, prefersDigitalCard, isDigitalCardInstalled, false);
                this.navigationService.Value.NavigateTo(ResourceStrings.GetString(6949), cardState);
            }
        }
    }

    private void StartMembershipRefresh()
    {
        _ = System.Threading.Tasks.Task.Run(this.RefreshMembershipAsync);
    }

    /// <summary>
    /// The method is async void to fit the Action delegate. The try/catch keeps exceptions from
    /// leaving it, because nothing could await it.
    /// </summary>
    private async void OnMenuItemTapped(RowDescriptor item)
    {
        try
        {
            await this.ExecuteMenuItemAsync(item).ConfigureAwait(false);
        }
        catch (System.Exception ex)
        {
            // Any exception from the tapped action ends here and is logged as handled.
            await this.loggingService.Value.LogHandledExceptionAsync(ex);
        }
    }

    private async void OnLinkTapped(SettingsLink link)
    {
        try
        {
            // Exceptions from web-page opening or navigation are caught below and logged as
            // handled.
            await this.ExecuteLinkAsync(link).ConfigureAwait(false);
        }
        catch (System.Exception ex)
        {
            await this.loggingService.Value.LogHandledExceptionAsync(ex);
        }
    }
}
