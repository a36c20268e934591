/*
 * Backs a settings screen: it builds two sections of tappable rows, sends row and link taps to
 * navigation, web pages, a biometric toggle or a digital-card flow, and keeps a stored biometric
 * preference in step with the toggle. The constructor builds the sections and starts background
 * loads of the stored biometric flag and a membership refresh. Reload later re-reads that flag
 * under a semaphore and cancels any earlier reload. Setting EnableBiometricId to a new value saves
 * it and logs an analytics event, but skips the log while the first load is running. Results from
 * background work reach the bound properties through the main-thread dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.GarvaRel.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public sealed class SettingsViewModel : ValidatableModel<SettingsViewModel>
    {
        public const string SettingsKey = "settings";

        /// <summary>
        /// Every dependency is wrapped in Lazy, so each service is resolved on its first .Value
        /// access, not when the view model is built.
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<IStorageService> settingsService;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IConfigurationService> configurationManager;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<ISessionService> authenticationService;
        private readonly Lazy<IMembershipSession> myMembershipService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IUploadQueue> uploadQueue;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IDigitalCardService> digitalCardService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// The count of one lets only one RefreshBiometricSettingAsync run read and apply the
        /// stored flag at a time, so overlapping Reload calls cannot interleave.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        private readonly ObservableCollection<Table> sections = new ObservableCollection<Table>();

        private bool enableBiometricId;
        private bool isBiometricIdAvailable;
        /// <summary>
        /// True only while GetBiometricIdSettingAsync is applying the stored value, so loading it
        /// is not logged as a user toggle. RefreshBiometricSettingAsync does not set this flag, so
        /// values applied on reload are logged.
        /// </summary>
        private bool fetchingBiometricSetting;
        private string appVersion;
        private RelayCommand<ClaimCategory> menuItemTappedCommand;
        private RelayCommand<ViewState2> linkTappedCommand;
        /// <summary>
        /// Replaced on every Reload, after the previous source is cancelled.
        /// </summary>
        private CancellationTokenSource loadPersonCancelTokenSource;

        public SettingsViewModel(
            Lazy<IDeviceService> deviceService,
            Lazy<IStorageService> settingsService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<INavigationService> navigationService,
            Lazy<IConfigurationService> configurationManager,
            Lazy<ISessionService> authenticationService,
            Lazy<IMembershipSession> myMembershipService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IUploadQueue> uploadQueue,
            Lazy<IDigitalCardService> digitalCardService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            this.deviceService = deviceService;
            this.settingsService = settingsService;
            this.navigationService = navigationService;
            this.configurationManager = configurationManager;
            this.userFeedbackService = userFeedbackService;
            this.authenticationService = authenticationService;
            this.myMembershipService = myMembershipService;
            this.analyticsService = analyticsService;
            this.uploadQueue = uploadQueue;
            this.digitalCardService = digitalCardService;
            this.exceptionLogger = exceptionLogger;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;

            // ConfigureSections must run first, because it sets IsBiometricIdAvailable, which
            // decides whether the biometric row is added.
            this.ConfigureSections();
            this.RefreshMembership();
        }

        public ObservableCollection<Table> Sections => this.sections;

        public bool EnableBiometricId
        {
            get => this.enableBiometricId;
            private set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // value neither saves nor logs.
                if (!this.SetProperty(ref this.enableBiometricId, value))
                {
                    return;
                }

                // The save is not awaited, so the setter returns before the write completes. It
                // also runs during the first load: a never-saved flag loads as true and is written
                // back as true.
                this.settingsService.Value.SaveBoolAsync(SettingsService.EnableBiometricId, value);
                this.LogBiometricUsageEvent();
            }
        }

        public string AppVersion
        {
            get => this.appVersion;
            private set => this.SetProperty(ref this.appVersion, value);
        }

        public bool IsBiometricIdAvailable
        {
            get => this.isBiometricIdAvailable;
            private set => this.SetProperty(ref this.isBiometricIdAvailable, value);
        }

        /// <summary>
        /// Read from the device service on every access, not cached.
        /// </summary>
        public bool HasFaceSensor => this.deviceService.Value.HasFaceIdentification;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public RelayCommand<ClaimCategory> MenuItemTappedCommand => this.menuItemTappedCommand ??= new RelayCommand<ClaimCategory>(async itemType => await this.MenuItemTapped(itemType));

        public RelayCommand<ViewState2> LinkTappedCommand => this.linkTappedCommand ??= new RelayCommand<ViewState2>(async url => await this.LinkTapped(url));

        public void Reload()
        {
            // Cancelling first stops a still-pending earlier refresh, either before it starts or
            // while it waits on the semaphore.
            this.loadPersonCancelTokenSource?.Cancel();
            this.loadPersonCancelTokenSource = new CancellationTokenSource();
            // The token also goes to Task.Run, so a source cancelled before the task starts keeps
            // the delegate from running at all.
            Task.Run(() => this.RefreshBiometricSettingAsync(this.loadPersonCancelTokenSource.Token), this.loadPersonCancelTokenSource.Token);
        }

        private void ConfigureSections()
        {
            // Available only when a sensor exists and biometrics are enrolled. Reload recomputes
            // the same expression.
            this.IsBiometricIdAvailable = this.deviceService.Value.HasBiometricsSensor && this.deviceService.Value.IsBiometricsEnrolled;

            this.AppVersion = string.Format(AppResources.SettingsAppVersion, this.deviceService.Value.AppVersion, this.deviceService.Value.AppBuildNumber);

            // sign in and security
            var signInAndSecuritySection = new Table(AppResources.SettingsSignInAndSecurityTitle)
            {
                Rows = new ObservableCollection<Column>
                {
                    new Column(ClaimCategory.First, AppResources.SettingsChangeSignInDetailsMenuItem),
                    new Column(ClaimCategory.Second, AppResources.SettingsChangePin),
                },
            };
            // Decided once, at construction. A later Reload that changes IsBiometricIdAvailable
            // does not add or remove this row.
            if (this.IsBiometricIdAvailable)
            {
                signInAndSecuritySection.Rows.Add(new Column(ClaimCategory.Third, AppResources.SettingsChangeBiometricMenuItem));
            }

            this.Sections.Add(signInAndSecuritySection);

            // person info
            var personalInfoSection = new Table(AppResources.SettingsPersonalInformationTitle)
            {
                Rows = new ObservableCollection<Column>
                {
                    new Column(ClaimCategory.Fourth, AppResources.SettingsUpdateContactDetails),
                    new Column(ClaimCategory.Fifth, AppResources.SettingsCommsPreferences),
                    new Column(ClaimCategory.Sixth, AppResources.SettingsMembershipCardMenuItem),
                },
            };
            this.Sections.Add(personalInfoSection);

            // Fire-and-forget on the thread pool, so the stored flag arrives after the constructor
            // returns.
            Task.Run(this.GetBiometricIdSettingAsync);
        }

        private void LogBiometricUsageEvent()
        {
            // Suppresses logging while the stored value is being applied during the first load.
            if (this.fetchingBiometricSetting)
            {
                return;
            }

            // Picks one of two event names by the new state: Text209 when enabled, Text210 when
            // disabled.
            this.analyticsService.Value.LogEvent(this.EnableBiometricId ? StringTable.Text209 : StringTable.Text210);
        }

        private async Task MenuItemTapped(ClaimCategory itemType)
        {
            switch (itemType)
            {
                // sign in and security
                case ClaimCategory.First:
                    this.navigationService.Value.NavigateTo("/MediumGrayStatusBar/LoginStack/UserDetailsChangeView");
                    break;
                case ClaimCategory.Second:
                case ClaimCategory.Fourth:
                case ClaimCategory.Fifth:
                    // Maps Second to ResetPasswordView, Fourth to ContactDetailsView, and Fifth to
                    // ResetPasswordConfirmView.
                    var page = itemType == ClaimCategory.Second
                        ? "/MediumGrayStatusBar/LoginStack/ResetPasswordView"
                        : itemType == ClaimCategory.Fourth
                            ? "/SideMenuStack/SideMenuView/MainTabbedView/HomeView/ContactDetailsView"
                            : "/MediumGrayStatusBar/LoginStack/ResetPasswordConfirmView";
                    this.navigationService.Value.NavigateTo(page);
                    break;
                case ClaimCategory.Third:
                    // The toggle is ignored when biometrics are unavailable. Otherwise flipping
                    // the property runs the setter, which saves and logs.
                    if (this.IsBiometricIdAvailable)
                    {
                        this.EnableBiometricId = !this.EnableBiometricId;
                    }
                    break;
                case ClaimCategory.Sixth:
                    await this.NavigateToCardScreenAsync();
                    break;
                default:
                    break;
            }
        }

        private async Task LinkTapped(ViewState2 itemType)
        {
            switch (itemType)
            {
                case ViewState2.First:
                case ViewState2.Second:
                case ViewState2.Third:
                    // Maps Second to the code-of-conduct URL, Third to the privacy-policy URL, and
                    // First to the terms-and-conditions URL.
                    var key = itemType == ViewState2.Second
                        ? ConfigurationKeys.CodeOfConductUrl
                        : itemType == ViewState2.Third
                            ? ConfigurationKeys.PrivacyPolicyUrl
                            : ConfigurationKeys.TermsAndConditionsUrl;
                    await this.OpenWebPageAsync(key);
                    break;
                case ViewState2.Fourth:
                    this.navigationService.Value.NavigateTo("/MediumGrayStatusBar/DialogsStack/ApplicationTermsAndConditionsDialogView/DialogWebView");
                    break;
                case ViewState2.Fifth:
                    this.navigationService.Value.NavigateTo("/AnonymousStack/TermsOfUseView/PublicWebView");
                    break;
                default:
                    break;
            }
        }

        private async Task NavigateToCardScreenAsync()
        {
            // These are set up before the try so the finally block can choose between the error
            // dialog and navigation whatever happened.
            var showError = false;
            var hasPreference = false;
            var prefersDigitalCard = false;
            var isInstalled = false;
            try
            {
                await this.userFeedbackService.Value.ShowWaitAsync();
                var cardPreference = await this.digitalCardService.Value.GetCardPreferenceAsync();
                hasPreference = cardPreference.HasValue;
                // A null preference makes both flags false. A preference that is present but not
                // DigitalCard gives hasPreference true and prefersDigitalCard false.
                prefersDigitalCard = hasPreference && cardPreference == CardPreference.DigitalCard;
                isInstalled = await this.digitalCardService.Value.IsDigitalCardInstalledAsync();
            }
            catch (Exception ex)
            {
                // A failure in showing the wait indicator, reading the preference or checking
                // installation all lead to the error dialog instead of navigation.
                showError = true;
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                // Dismissing in finally closes the wait indicator on both the success path and the
                // error path, before any dialog or navigation.
                await this.userFeedbackService.Value.DismissWaitAsync();

                if (showError)
                {
                    await this.userFeedbackService.Value.ShowError(AppResources.DigitalCardAddErrorMessage, AppResources.ErrorDialogTitle, AppResources.OkButton, null);
                }
                else
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text257);
                    var data = new DigitalCardPreferences(hasPreference, prefersDigitalCard, isInstalled, false);
                    // The collected flags are handed to the digital-card screen as navigation
                    // data.
                    this.navigationService.Value.NavigateTo(DigitalCardViewModel.Name, data);
                }
            }
        }

        private async Task OpenWebPageAsync(ConfigurationKeys key)
        {
            // The URI comes from the configuration service for the given key and is handed
            // straight to the device to open.
            var uri = await this.configurationManager.Value.GetUriAsync(key);
            this.deviceService.Value.ShowWebPage(uri);
        }

        private void RefreshMembership()
        {
            Task.Run(this.RefreshMembershipAsync);
        }

        private async Task RefreshMembershipAsync()
        {
            // Any exception from the refresh is swallowed, and nothing in this class reads the
            // refreshed membership.
            try
            {
                await this.myMembershipService.Value.RefreshCurrentMembershipAsync();
            }
            catch (Exception)
            {
            }
        }

        private async Task RefreshBiometricSettingAsync(CancellationToken token)
        {
            // WaitAsync sits outside the try, so a wait that is cancelled throws before the
            // semaphore is acquired and never reaches Release. This keeps the count correct.
            await this.semaphoreSlim.WaitAsync(token);
            try
            {
                // Rechecks the token after the semaphore is acquired. The exception is caught
                // below, and finally still releases the semaphore.
                token.ThrowIfCancellationRequested();
                // ConfigureAwait(false) lets the code continue on a pool thread, which is why the
                // property updates below go through the dispatcher.
                var hasBiometricId = await this.settingsService.Value.GetBoolAsync(SettingsService.EnableBiometricId).ConfigureAwait(false);
                // A flag that was never saved (null) counts as enabled. For example, null gives
                // true, and the setter then saves true.
                var enabled = hasBiometricId ?? true;
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    // Recomputes availability, since enrolment may have changed since
                    // construction.
                    this.IsBiometricIdAvailable = this.deviceService.Value.HasBiometricsSensor && this.deviceService.Value.IsBiometricsEnrolled;
                    this.EnableBiometricId = enabled;
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        private async Task GetBiometricIdSettingAsync()
        {
            try
            {
                // Set before the read so that the setter's call to LogBiometricUsageEvent returns
                // early. The awaited dispatcher call finishes before finally clears the flag.
                this.fetchingBiometricSetting = true;
                var hasBiometricId = await this.settingsService.Value.GetBoolAsync(SettingsService.EnableBiometricId);
                var enabled = hasBiometricId ?? true;
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    this.EnableBiometricId = enabled;
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared in finally even on failure, so later user toggles are logged.
                this.fetchingBiometricSetting = false;
            }
        }
    }
}
