namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using CommunityToolkit.Mvvm.Input;
    using Refit;

    /// <summary>
    /// View model for the digital card settings.
    /// </summary>
    public sealed class DigitalCardViewModel : MessengerViewModel
    {
        /// <summary>
        /// The settings key of the digital card.
        /// </summary>
        public const string DigitalCardSettingsKey = "settings.digicard";

        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<DigitalCardService2> digitalCardService;

        /// <summary>
        /// The device capabilities.
        /// </summary>
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private bool digitalSwitchChanged;
        private bool digitalCardInstalled;
        private bool hasCardPreferenceSet;
        private bool digitalCardUsed;
        private RelayCommand<Task> addDigitalCardCommand;
        private RelayCommand<Task> digitalCardTapCommand;
        private RelayCommand learnMoreCardCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardViewModel" /> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        /// <param name="remoteConfiguration">The configuration service.</param>
        /// <param name="secureKeyStore">The secure key store.</param>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="digitalCardService">The digital card service.</param>
        /// <param name="deviceCapabilities">The device capabilities.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        public DigitalCardViewModel(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<ILoggingService> loggingService,
            Lazy<DigitalCardService2> digitalCardService,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.dialogService = dialogService;
            this.deviceCapabilities = deviceCapabilities;
            this.loggingService = loggingService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.analyticsTracker = analyticsTracker;
            this.secureKeyStore = secureKeyStore;
            this.remoteConfiguration = remoteConfiguration;
            this.digitalCardService = digitalCardService;
        }

        /// <summary>
        /// Gets the AddDigitalCardCommand.
        /// </summary>
        public RelayCommand<Task> AddDigitalCardCommand
        {
            // Each command is created on first access and reused afterwards, so bindings always
            // see the same instance.
            get { return addDigitalCardCommand ??= new RelayCommand<Task>(AddDigitalCard); }
        }

        /// <summary>
        /// Gets the DigitalCardTapCommand.
        /// </summary>
        public RelayCommand<Task> DigitalCardTapCommand
        {
            get { return digitalCardTapCommand ??= new RelayCommand<Task>(DigitalCardTap); }
        }

        /// <summary>
        /// Gets the LearnMoreCardCommand.
        /// </summary>
        public RelayCommand LearnMoreCardCommand
        {
            get { return learnMoreCardCommand ??= new RelayCommand(LearnMore); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the digital switch has changed.
        /// </summary>
        public bool DigitalSwitchChanged
        {
            get { return digitalSwitchChanged; }
            // The property name passed to SetProperty comes from the resource strings, so change
            // notifications carry that resource value rather than the member name.
            set { base.SetProperty(ref digitalSwitchChanged, value, ResourceStrings.GetString(9516)); }
        }

        /// <summary>
        /// Gets a value indicating whether the digital card installed.
        /// </summary>
        public bool DigitalCardInstalled
        {
            get { return digitalCardInstalled; }
            private set { base.SetProperty(ref digitalCardInstalled, value, ResourceStrings.GetString(9584)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the card preference has been set.
        /// </summary>
        public bool HasCardPreferenceSet
        {
            get { return hasCardPreferenceSet; }
            set { base.SetProperty(ref hasCardPreferenceSet, value, ResourceStrings.GetString(9605)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the digital card used.
        /// </summary>
        public bool DigitalCardUsed
        {
            get { return digitalCardUsed; }
            set { base.SetProperty(ref digitalCardUsed, value, ResourceStrings.GetString(9630)); }
        }

        /// <summary>
        /// Applies the given state to the view model.
        /// </summary>
        /// <param name="state">The state to apply.</param>
        public void ApplyState(DigitalCardState state)
        {
            // The setters raise change notifications one by one in this order, so bindings may
            // briefly see a mix of old and new values.
            DigitalSwitchChanged = state.DigitalSwitchChanged;
            HasCardPreferenceSet = state.HasCardPreferenceSet;
            DigitalCardUsed = state.DigitalCardUsed;
            // The installed flag has a private setter and is otherwise changed only by
            // RefreshInstalledAsync.
            DigitalCardInstalled = state.DigitalCardInstalled;
        }

        /// <summary>
        /// Refreshes whether the digital card is installed.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task RefreshAsync()
        {
            try
            {
                // The installed flag backs a bound property, so the refresh is marshalled onto the
                // main thread; any failure, including one from the installed check, is logged and
                // not rethrown.
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(RefreshInstalledAsync);
            }
            catch (Exception ex)
            {
                await loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Sets the card preference.
        /// </summary>
        /// <param name="enabled">A value indicating whether the digital card is preferred.</param>
        /// <param name="keep">An additional flag passed on with the preference.</param>
        /// <returns>A Task.</returns>
        public async Task SetDigitalCardPreferenceAsync(bool enabled, bool keep = false)
        {
            // The empty success action keeps the finally step in ApplyPreferenceAsync harmless for
            // callers that need no follow-up on the main thread.
            await ApplyPreferenceAsync(
                new CardPreferenceRequest(
                    enabled ? CardPreference.Digital : CardPreference.Physical,
                    () => { }),
                keep);
        }

        /// <summary>
        /// Stores the card preference and runs its success action.
        /// </summary>
        /// <param name="request">The card preference request.</param>
        /// <param name="keep">An additional flag passed on with the preference.</param>
        /// <returns>A Task.</returns>
        private async Task ApplyPreferenceAsync(CardPreferenceRequest request, bool keep)
        {
            try
            {
                try
                {
                    // The analytics event is logged only after the service call returns, so a
                    // failed store never records a preference change.
                    await digitalCardService.Value.SetCardPreferenceAsync(request.Preference);
                    string preference = EnumExtensions.GetDescription(request.Preference);
                    analyticsTracker.Value.LogEvent(
                        AnalyticsEvents.CardPreferenceChanged,
                        new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.PreferenceParameter, preference) });
                }
                catch (ApiException ex)
                {
                    await loggingService.Value.LogHandledExceptionAsync(ex);
                }
                catch (HttpRequestException ex)
                {
                    await loggingService.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // The success action runs in finally, so it reaches the UI even when storing the
                // preference failed with an API or HTTP error; any other exception still
                // propagates after the action has run.
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(request.OnSuccessAction);
            }
        }

        /// <summary>
        /// Adds the digital card to the wallet.
        /// </summary>
        /// <param name="task">A task to await afterwards.</param>
        /// <returns>A Task.</returns>
        private async Task AddDigitalCardAsync(Task task)
        {
            // The first launch date and a declined prompt answer are stored before the card is
            // installed, so they are saved even if installation then fails.
            await PersistFirstLaunchAsync(false);

            string action = AppResources.SettingsDigitalCardPrefsDigitalUseAddToWallet;
            analyticsTracker.Value.LogEvent(
                AnalyticsEvents.DigitalCardAction,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ActionParameter, action) });

            // Installation failures propagate to the async void command handler, which logs them;
            // they cannot be awaited by the command's caller.
            await digitalCardService.Value.InstallDigitalCardAsync();

            // A null task means the caller has nothing to wait for; otherwise it is awaited only
            // after the wallet step finished, so it observes the card already added.
            if (task == null)
            {
                return;
            }

            await task;
        }

        /// <summary>
        /// Stores the first launch date and the prompt answer.
        /// </summary>
        /// <param name="accepted">A value specifying whether the user accepted the first launch prompt.</param>
        /// <returns>A Task.</returns>
        private async Task PersistFirstLaunchAsync(bool accepted)
        {
            // Both values are written with fresh calls on each add, so repeated adds overwrite the
            // stored date with the latest UTC time.
            await secureKeyStore.Value.SaveDateTimeAsync(
                ResourceStrings.GetString(9648),
                DateTime.UtcNow);

            await secureKeyStore.Value.SaveBoolAsync(
                ResourceStrings.GetString(9688),
                accepted);
        }

        /// <summary>
        /// Opens the digital card in the wallet.
        /// </summary>
        /// <param name="task">A task to await afterwards.</param>
        /// <returns>A Task.</returns>
        private async Task HandleDigitalCardTapAsync(Task task)
        {
            // The wallet is opened or the card installed before the action is logged, so a failed
            // open or install skips the analytics event.
            await EnsureCardInstalledAsync();

            string action = AppResources.SettingsDigitalCardPrefsDigitalUseOpenWallet;
            analyticsTracker.Value.LogEvent(
                AnalyticsEvents.DigitalCardAction,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ActionParameter, action) });

            // As in the add path, the supplied task is awaited last and may be null.
            if (task == null)
            {
                return;
            }

            await task;
        }

        /// <summary>
        /// Opens the digital card when it is installed, else installs it.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task EnsureCardInstalledAsync()
        {
            // The installed check is made at tap time rather than taken from DigitalCardInstalled,
            // so a stale flag cannot send the tap down the wrong branch.
            if (await digitalCardService.Value.IsDigitalCardInstalledAsync())
            {
                await digitalCardService.Value.OpenDigitalCardAsync(true, false);
            }
            else
            {
                await digitalCardService.Value.InstallDigitalCardAsync();
            }
        }

        /// <summary>
        /// Shows the page with more information about the card.
        /// </summary>
        private async void LearnMore()
        {
            var uri = await remoteConfiguration.Value.GetUriAsync(ConfigurationKeys.LearnMoreCardUrl);
            deviceCapabilities.Value.ShowWebPage(uri, false);
        }

        /// <summary>
        /// Handles the add digital card command.
        /// </summary>
        /// <param name="task">A task to await afterwards.</param>
        private async void AddDigitalCard(Task task)
        {
            try
            {
                await AddDigitalCardAsync(task);
            }
            catch (Exception ex)
            {
                await loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Handles the digital card tap command.
        /// </summary>
        /// <param name="task">A task to await afterwards.</param>
        private async void DigitalCardTap(Task task)
        {
            await HandleDigitalCardTapAsync(task);
        }

        /// <summary>
        /// Updates whether the digital card is installed.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task RefreshInstalledAsync()
        {
            // This overwrites any value set earlier by ApplyState with the current result from the
            // service.
            DigitalCardInstalled = await digitalCardService.Value.IsDigitalCardInstalledAsync();
        }
    }
}
