namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using CommunityToolkit.Mvvm.Input;
    using Refit;

    /// <summary>
    /// Digital Card Preferences View Model.
    /// </summary>
    /// <seealso cref="MessengerViewModelBase" />
    public sealed class DigitalCardSettingsViewModel : MessengerViewModelBase
    {
        public const string SettingsKey = "settings.digicard";
        /// <summary>
        /// The toast service.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> userFeedbackService;

        /// <summary>
        /// The analytics service.
        /// </summary>
        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// The configuration service.
        /// </summary>
        private readonly Lazy<IConfigurationService> configurationService;

        /// <summary>
        /// The preferences service.
        /// </summary>
        private readonly Lazy<IStorageService> preferencesService;

        /// <summary>
        /// The error handling service.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionLogger;

        /// <summary>
        /// The digital card service.
        /// </summary>
        private readonly Lazy<IDigitalCardService> digitalCardService;

        /// <summary>
        /// The url navigation service.
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;

        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Indicates whether the <see cref="DigitalCardInstalled"/> changed after the switch text is updated.
        /// </summary>
        private bool digitalSwitchChanged;

        /// <summary>
        /// INdicates whether the Digital Card is installed.
        /// </summary>
        private bool digitalCardInstalled;

        /// <summary>
        /// Indicates whether the card switch preference is on
        /// to avoid calling API again when switch is off.
        /// </summary>
        private bool hasCardPreferenceSet;

        /// <summary>
        /// Indicates whether the user has opened the digital card at least once.
        /// </summary>
        private bool digitalCardUsed;

        /// <summary>
        /// Command to add the digital card.
        /// </summary>
        private RelayCommand<Task> addDigitalCardCommand;

        /// <summary>
        /// Command to open the digital card.
        /// </summary>
        private RelayCommand<Task> digitalCardTapCommand;

        /// <summary>
        /// Command to learn more about the digital card.
        /// </summary>
        private RelayCommand learnMoreCardCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardSettingsViewModel"/> class.
        /// </summary>
        /// <param name="toast">The toast.</param>
        /// <param name="preferences">The preferences.</param>
        /// <param name="configuration">The configuration service.</param>
        /// <param name="analytics">The analytics.</param>
        /// <param name="errorHandling">The error handling.</param>
        /// <param name="digicard">The digital card service.</param>
        /// <param name="navigation">The url navigation service.</param>
        /// <param name="mainThread">The main thread service.</param>
        public DigitalCardSettingsViewModel(
            Lazy<IUserFeedbackService> toast,
            Lazy<IAnalyticsService> analytics,
            Lazy<IConfigurationService> configuration,
            Lazy<IStorageService> preferences,
            Lazy<IExceptionLogger> errorHandling,
            Lazy<IDigitalCardService> digicard,
            Lazy<IDeviceService> navigation,
            Lazy<IMainThreadDispatcher> mainThread)
        {
            // Each service is wrapped in Lazy, so nothing is resolved until its Value is first
            // read; building the view model does not create any of them.
            this.userFeedbackService = toast;
            this.analyticsService = analytics;
            this.configurationService = configuration;
            this.preferencesService = preferences;
            this.exceptionLogger = errorHandling;
            this.digitalCardService = digicard;
            this.deviceService = navigation;
            this.mainThreadDispatcher = mainThread;
        }

        /// <summary>
        /// Gets the change digital card command.
        /// </summary>
        /// <value>
        /// The change digital card command.
        /// </value>
        public RelayCommand<Task> AddDigitalCardCommand => this.addDigitalCardCommand ??= new RelayCommand<Task>(this.OnAddDigitalCard);

        /// <summary>
        /// Gets the open digital card command.
        /// </summary>
        /// <value>
        /// The open digital card command.
        /// </value>
        public RelayCommand<Task> DigitalCardTapCommand => this.digitalCardTapCommand ??= new RelayCommand<Task>(this.OnDigitalCardTap);

        /// <summary>
        /// Gets the learn more command.
        /// </summary>
        /// <value>
        /// The learn more command.
        /// </value>
        public RelayCommand LearnMoreCardCommand => this.learnMoreCardCommand ??= new RelayCommand(this.OpenLearnMore);

        /// <summary>
        /// Gets a value indicating whether [digital switch changed].
        /// </summary>
        public bool DigitalSwitchChanged
        {
            get => this.digitalSwitchChanged;
            set => this.SetProperty(ref this.digitalSwitchChanged, value);
        }

        /// <summary>
        /// Gets a value indicating whether [digital card installed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [digital card installed]; otherwise, <c>false</c>.
        /// </value>
        public bool DigitalCardInstalled
        {
            get => this.digitalCardInstalled;
            private set => this.SetProperty(ref this.digitalCardInstalled, value);
        }

        /// <summary>
        /// Gets a value indicating whether the card set by user previously.
        /// </summary>
        public bool HasCardPreferenceSet
        {
            get => this.hasCardPreferenceSet;
            set => this.SetProperty(ref this.hasCardPreferenceSet, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has opened the digital card at least once.
        /// </summary>
        public bool DigitalCardUsed
        {
            get => this.digitalCardUsed;
            set => this.SetProperty(ref this.digitalCardUsed, value);
        }

        /// <summary>
        /// Refreshes the digital card installed state on the main thread.
        /// </summary>
        /// <returns></returns>
        public async Task RefreshDigitalCardStatusAsync()
        {
            try
            {
                // The installed flag is set on the main thread because its setter raises
                // PropertyChanged for bound views.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.RefreshDigitalCardInstalledAsync);
            }
            catch (Exception exception)
            {
                // Failures are logged and not rethrown, so callers never see an error. In that
                // case DigitalCardInstalled keeps its previous value.
                await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Map the given preferences.
        /// </summary>
        /// <param name="preferences">The preferences.</param>
        public void ApplyPreferences(DigitalCardPreferences preferences)
        {
            // SetProperty raises a change only when a value differs. Each property here notifies
            // separately, in this order, and the installed flag notifies last.
            this.DigitalSwitchChanged = preferences.DigitalSwitchChanged;
            this.HasCardPreferenceSet = preferences.HasCardPreferenceSet;
            this.DigitalCardUsed = preferences.DigitalCardUsed;
            this.DigitalCardInstalled = preferences.DigitalCardInstalled;
        }

        /// <summary>
        /// Sets the card preference.
        /// </summary>
        /// <param name="digital">if set to <c>true</c> the digital card is preferred.</param>
        /// <param name="showBanner">if set to <c>true</c> [show banner].</param>
        public async Task ApplyCardPreferenceAsync(bool digital, bool showBanner = false)
        {
            // The success action here is empty. The finally block in SaveCardPreferenceAsync still
            // always dispatches it to the main thread.
            CardPreferenceChange change = new CardPreferenceChange(
                digital ? CardPreference.DigitalCard :
                          CardPreference.PlasticCard, () => { });

            // Exceptions other than API and HTTP failures come back out of this await.
            await this.SaveCardPreferenceAsync(change, showBanner);
        }

        private async Task SaveCardPreferenceAsync(CardPreferenceChange change, bool showBanner)
        {
            try
            {
                // Only Refit and HTTP failures are caught and logged here. Any other exception
                // skips the analytics and the banner, runs the finally block, and then reaches the
                // caller.
                try
                {
                    await this.digitalCardService.Value.SetCardPreferenceAsync(change.Preference);
                    // Analytics are logged only after the service call returns. A failed save
                    // therefore records no event.
                    string analyticsValue = EnumExtensions.GetDescription(change.Preference);
                    this.analyticsService.Value.LogEvent(StringTable.Text255, new List<KeyValuePair<string, string>>
                                                                    {
                                                                        new KeyValuePair<string, string>(StringTable.Text019, analyticsValue),
                                                                    });

                    // The banner needs both the stored switch-changed flag and the caller's
                    // request. It is queued with BeginInvoke and not awaited, so this method can
                    // finish before the toast is shown.
                    if (this.DigitalSwitchChanged && showBanner)
                    {
                        this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.ShowBanner);
                    }
                }
                catch (ApiException apiException)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(apiException);
                }
                catch (HttpRequestException httpRequestException)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(httpRequestException);
                }
            }
            finally
            {
                // This runs in finally, so the change's action always runs on the main thread:
                // after success, after a logged ApiException or HttpRequestException, and also
                // before any other exception is passed on to the caller.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(change.OnSuccessAction);
            }
        }

        private async Task AddToWalletAsync(Task task)
        {
            // The use timestamp and a false used flag are saved before the install starts. If the
            // install throws, both values stay saved.
            await this.SaveDigitalCardUseAsync(false);

            string analyticsValue = AppResources.SettingsDigitalCardPrefsDigitalUseAddToWallet;

            // The event is logged before the install call, so it is recorded even when the install
            // fails.
            this.analyticsService.Value.LogEvent(StringTable.Text256, new List<KeyValuePair<string, string>>
                                                            {
                                                                new KeyValuePair<string, string>(StringTable.Text020, analyticsValue),
                                                            });
            await this.digitalCardService.Value.InstallDigitalCardAsync();

            // A null task is skipped, so callers may invoke the command without a parameter.
            if (task != null)
            {
                await task;
            }
        }

        private async Task SaveDigitalCardUseAsync(bool used)
        {
            // These are two separate writes with the date written first. If the second write
            // fails, the new timestamp is kept without the flag.
            await this.preferencesService.Value.SaveDateTimeAsync(StringTable3.Get(19710), DateTime.UtcNow);
            await this.preferencesService.Value.SaveBoolAsync(StringTable3.Get(19670), used);
        }

        private async Task OpenWalletAsync(Task task)
        {
            // If the card is installed it is opened; otherwise it is installed. Analytics are
            // logged only after this step succeeds, and any exception here skips the event.
            await this.EnsureDigitalCardAsync();

            string analyticsValue = AppResources.SettingsDigitalCardPrefsDigitalUseOpenWallet;

            this.analyticsService.Value.LogEvent(StringTable.Text256, new List<KeyValuePair<string, string>>
                                                            {
                                                                new KeyValuePair<string, string>(StringTable.Text020, analyticsValue),
                                                            });

            // A null task is skipped here in the same way as in AddToWalletAsync.
            if (task != null)
            {
                await task;
            }
        }

        private async Task EnsureDigitalCardAsync()
        {
            if (await this.digitalCardService.Value.IsDigitalCardInstalledAsync())
            {
                await this.digitalCardService.Value.OpenDigitalCardAsync(true, false);
            }
            else
            {
                await this.digitalCardService.Value.InstallDigitalCardAsync();
            }
        }

        /// <summary>
        /// RelayCommand takes a synchronous delegate, so this method is async void. The command
        /// returns before the URI lookup finishes, and its exceptions do not reach the command's
        /// caller.
        /// </summary>
        private async void OpenLearnMore()
        {
            try
            {
                Uri uri = await this.configurationService.Value.GetUriAsync(ConfigurationKeys.LearnMoreCardUrl);
                this.deviceService.Value.ShowWebPage(uri, false);
            }
            catch (Exception exception)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }
        }

        /// <summary>
        /// This is async void for the same reason as OpenLearnMore: the command returns as soon as
        /// the first await yields.
        /// </summary>
        private async void OnAddDigitalCard(Task task)
        {
            try
            {
                await this.AddToWalletAsync(task);
            }
            catch (Exception exception)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }
        }

        private async void OnDigitalCardTap(Task task)
        {
            await this.OpenWalletAsync(task);
        }

        private async Task RefreshDigitalCardInstalledAsync()
        {
            // This reads the live installed state, which overrides any value set earlier through
            // ApplyPreferences.
            this.DigitalCardInstalled = await this.digitalCardService.Value.IsDigitalCardInstalledAsync();
        }

        private void ShowBanner()
        {
            this.userFeedbackService.Value.ShowToast(AppResources.SettingsDigitalCardPrefsTopBanner, ToastDuration.Short);
        }
    }
}
