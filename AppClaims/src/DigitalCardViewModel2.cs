namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using CommonMark;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// Digital cards view model.
    /// </summary>
    public sealed class DigitalCardViewModel2 : CardViewModelBase
    {
        /// <summary>
        /// Key to retrieve "Digital Card" module.
        /// </summary>
        public const string DigitalCardTag = "mybupa.digitalcard";
        private readonly Lazy<IDeviceCapabilities> connectivityService;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<PolicyService> policyService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IMainThreadDispatcher> threadingStrategy;
        private readonly Lazy<DigitalCardService2> digitalCardService;
        private readonly Lazy<IRemoteConfiguration> configurationService;
        private readonly Lazy<IAnalyticsTracker> brazeService;

        private readonly AsyncLockProvider networkSemaphore = new AsyncLockProvider();

        private DigitalCard3 selectedCard;
        private List<DigitalCard3> membershipCards;

        private string helpContentsHtml;
        private bool showMultiCardHint;
        private RelayCommand showNfcSettingsCommand;

        private RelayCommand<Action> goBackCommand;

        private CancellationTokenSource emvCancellationTokenSource;
        private bool keepDefaultSelection;
        private bool isFetching;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardViewModel2"/> class.
        /// </summary>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="connectivityServiceHelper">The device capabilities.</param>
        /// <param name="configurationService">Configuration service.</param>
        /// <param name="digitalCardService">Digital card service.</param>
        /// <param name="policyService">Policy service.</param>
        /// <param name="secureKeyStore">Secure key store.</param>
        /// <param name="threadingStrategy">The main thread dispatcher.</param>
        /// <param name="brazeService">Analytics tracker.</param>
        /// <param name="messenger">The message bus.</param>
        public DigitalCardViewModel2(
            Lazy<MembershipService> membershipService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IDeviceCapabilities> connectivityServiceHelper,
            Lazy<IRemoteConfiguration> configurationService,
            Lazy<DigitalCardService2> digitalCardService,
            Lazy<PolicyService> policyService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IMainThreadDispatcher> threadingStrategy,
            Lazy<IAnalyticsTracker> brazeService,
            Lazy<ISharedMessenger> messenger)
                   : base(membershipService, connectivityServiceHelper, dialogService, messenger)
        {
            this.connectivityService = connectivityServiceHelper;
            this.dialogService = dialogService;
            this.digitalCardService = digitalCardService;
            this.policyService = policyService;
            this.secureKeyStore = secureKeyStore;
            this.configurationService = configurationService;
            this.threadingStrategy = threadingStrategy;
            this.brazeService = brazeService;
        }

        /// <summary>
        /// Gets a value indicating whether this device is NFC available.
        /// </summary>
        /// <value><c>true</c> if this device is NFC available; otherwise, <c>false</c>.</value>
        public bool IsNfcAvailable => this.connectivityService.Value.IsNfcAvailable;

        /// <summary>
        /// Gets a value indicating whether this device's NFC is turned on.
        /// </summary>
        /// <value><c>true</c> if this device's NFC is turned on; otherwise, <c>false</c>.</value>
        public bool IsNfcTurnedOn => this.IsNfcAvailable && this.connectivityService.Value.IsNfcTurnedOn;

        /// <summary>
        /// Gets or sets the selected membership card.
        /// </summary>
        /// <value>The selected membership card.</value>
        public DigitalCard3 SelectedCard
        {
            get
            {
                return this.selectedCard;
            }

            set
            {
                // SetProperty returns true only when the value actually changes, and isFetching is
                // true while ChildInitAsync loads. Together they make sure only a user's pick is
                // saved as the default and tracked; the initial selection made during loading is
                // not.
                if (this.SetProperty(ref this.selectedCard, value, "DigitalCardsViewModel-1") && !this.isFetching)
                {
                    this.TrackDefaultMembershipCard(value);
                }
            }
        }

        /// <summary>
        /// Gets list of <see cref="DigitalCard3"/> to be populated from card selection
        /// </summary>
        public List<DigitalCard3> MembershipCards
        {
            get => this.membershipCards;
            private set => this.SetProperty(ref this.membershipCards, value, "DigitalCardsViewModel-2");
        }

        /// <summary>
        /// Gets or sets the help contents markdown.
        /// </summary>
        /// <value>The help contents markdown.</value>
        public string HelpContentsHtml
        {
            get => this.helpContentsHtml;
            private set => this.SetProperty(ref this.helpContentsHtml, value, "DigitalCardsViewModel-3");
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show multi card hint].
        /// </summary>
        /// <value><c>true</c> if [show multi card hint]; otherwise, <c>false</c>.</value>
        public bool ShowMultiCardHint
        {
            get => this.showMultiCardHint;
            set => this.SetProperty(ref this.showMultiCardHint, value, "DigitalCardsViewModel-4");
        }

        /// <summary>
        /// Gets the show Nfc Settings command.
        /// </summary>
        /// <value>The show Nfc Settings command.</value>
        public RelayCommand ShowNfcSettingsCommand => this.showNfcSettingsCommand ?? (this.showNfcSettingsCommand = new RelayCommand(this.ShowNFCSettings));

        /// <summary>
        /// Gets the go back command.
        /// </summary>
        /// <value>The go back to dashboard command.</value>
        public RelayCommand<Action> GoBackCommand
        {
            get
            {
                return this.goBackCommand ?? (this.goBackCommand = new RelayCommand<Action>(this.ExecuteGoBack));
            }
        }

        /// <summary>
        /// Sets whether the default card flags are refreshed from the stored default card.
        /// </summary>
        /// <param name="keepDefault">if set to <c>true</c> the default card flags are refreshed.</param>
        public void SetKeepDefaultSelection(bool keepDefault)
        {
            this.keepDefaultSelection = keepDefault;
        }

        /// <summary>
        /// Logs that the page was opened.
        /// </summary>
        public void LogPageOpened()
        {
            this.TrackEvent(AnalyticsEvents.MemberCardPageOpened);
        }

        /// <summary>
        /// Child init async, to be overridden by childrern.
        /// </summary>
        /// <returns>Task.</returns>
        protected override async Task ChildInitAsync()
        {
            try
            {
                // This flag must be set before SelectedCard is assigned below. Otherwise the
                // setter would treat the initial pick as a user choice and save it as the default.
                this.isFetching = true;

                var allCards = await this.digitalCardService.Value.GetAllDigitalCardsAsync().ConfigureAwait(false);
                var digitalCard = await this.digitalCardService.Value.GetDefaultCardAsync().ConfigureAwait(false);

                if (allCards == null)
                {
                    // Legacy way of showing one card.
                    this.MembershipCards = new List<DigitalCard3> { this.DigitalMembershipCard };
                    if (this.SelectedCard == null)
                    {
                        this.SelectedCard = this.DigitalMembershipCard;
                    }
                }
                else
                {
                    this.MembershipCards = allCards;
                    // This block only has an effect if SetKeepDefaultSelection(true) was called
                    // before initialisation runs.
                    if (this.keepDefaultSelection)
                    {
                        foreach (DigitalCard3 mc in allCards)
                        {
                            // A card counts as the default only when both MembershipId and Suffix
                            // match the stored default. Every other card is cleared, so at most
                            // the matching cards end up flagged.
                            mc.IsDefault = mc.MembershipId == digitalCard.MembershipId && mc.Suffix == digitalCard.Suffix;
                        }
                    }

                    if (this.SelectedCard == null)
                    {
                        // If no card is selected yet, use the default card.
                        this.SelectedCard = this.MembershipCards.FirstOrDefault(_ => _.IsDefault);
                    }
                }

                // Set help markdown content.
                var helpContents = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.DigitalCardHelp).ConfigureAwait(false);
                // The configuration value is markdown. It is converted to HTML here for display.
                this.HelpContentsHtml = CommonMarkConverter.Convert(helpContents);

                // The hint only matters when there is more than one card to swipe between. A
                // single card never triggers it.
                if (this.MembershipCards.Count > 1)
                {
                    var hintDisplayed = await this.secureKeyStore.Value.GetBoolAsync("dashboard-media-online-hint-display").ConfigureAwait(false);
                    // A missing value counts as not shown yet, and so does false. The flag is
                    // saved only after the hint is shown, so it appears at most once per stored
                    // key.
                    if (hintDisplayed != true)
                    {
                        this.ShowMultiCardHint = true;

                        this.TrackEvent(StringTable.Text091, true);

                        await this.secureKeyStore.Value.SaveBoolAsync("dashboard-media-online-hint-display", true);
                    }
                }
            }
            finally
            {
                // Reset in finally so that user selections are still saved after a failed load.
                this.isFetching = false;
            }
        }

        /// <summary>
        /// Shows the NFC settings.
        /// </summary>
        private void ShowNFCSettings()
        {
            // The app settings screen is opened for the member to change NFC.
            this.connectivityService.Value.ShowSettingsScreen(SettingsScreen.AppSettings);
        }

        /// <summary>
        /// Saves the selected policy and goes back.
        /// </summary>
        /// <param name="goBackAction">Go back to action.</param>
        /// <returns>Navigate to the previous page.</returns>
        private async Task GoBackAsync(Action goBackAction)
        {
            this.TrackEvent(AnalyticsEvents.MemberCardBackButtonTapped);

            // Back taps are serialised, so two quick taps cannot run the compare-and-save of the
            // current policy at the same time.
            using (await this.networkSemaphore.LockAsync())
            {
                await this.dialogService.Value.ShowWaitAsync().ConfigureAwait(false);

                try
                {
                    var currentPolicy = await this.policyService.Value.GetCurrentPolicyAsync().ConfigureAwait(false);

                    // The policy is written only when the selected card differs from the current
                    // policy in membership number or suffix, so an unchanged choice causes no
                    // save.
                    if (this.SelectedCard != null
                        && (currentPolicy.MembershipNumber != this.SelectedCard.MembershipId
                        || currentPolicy.Suffix != this.SelectedCard.Suffix))
                    {
                        var selectedPolicy = new Policy2()
                        {
                            MembershipNumber = this.SelectedCard.MembershipId,
                            Suffix = this.SelectedCard.Suffix,
                        };

                        await this.policyService.Value.SetCurrentPolicyAsync(selectedPolicy, false).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Dismissing inside finally makes sure the wait indicator closes even if
                    // reading or saving the policy throws.
                    await this.dialogService.Value.DismissWaitAsync().ConfigureAwait(false);
                }
            }

            // Navigation runs after the lock is released and only when a callback is given.
            if (goBackAction != null)
            {
                // After ConfigureAwait(false) the code may no longer be on the UI thread, so
                // navigation is sent back to the main thread.
                this.threadingStrategy.Value.BeginInvokeOnMainThread(goBackAction);
            }
        }

        private void SetDefaultCard(DigitalCard3 selectedCard)
        {
            // With no cards or no selection there is nothing to mark, so the flags stay as they
            // are.
            if (this.MembershipCards == null || selectedCard == null)
            {
                return;
            }

            foreach (var card in this.MembershipCards)
            {
                // This compares references. Only the exact instance held in MembershipCards is
                // marked default.
                if (card == selectedCard)
                {
                    selectedCard.IsDefault = true;
                }
                else
                {
                    card.IsDefault = false;
                }
            }
        }

        private void TrackDefaultMembershipCard(DigitalCard3 selectedCard)
        {
            this.SetDefaultCard(selectedCard);
            this.TrackEvent(AnalyticsEvents.DefaultCardEdited);

            // Cancelling the previous source only stops a queued run that has not started yet. The
            // token is not passed into SetDefaultCardAsync, so a save already in progress keeps
            // running.
            this.emvCancellationTokenSource?.Cancel();
            this.emvCancellationTokenSource = new CancellationTokenSource();

            // The save is fire-and-forget, so the setter returns at once. The discard means its
            // result and any exception are not observed here.
            _ = Task.Run(
                async () => await this.digitalCardService.Value.SetDefaultCardAsync(selectedCard),
                this.emvCancellationTokenSource.Token);
        }

        private void TrackEvent(string eventName, bool forceToBraze = false)
        {
            this.brazeService.Value.LogEvent(eventName, null, forceToBraze, false, null);
        }

        /// <summary>
        /// RelayCommand takes a synchronous delegate, so this async void method bridges it to
        /// GoBackAsync.
        /// </summary>
        private async void ExecuteGoBack(Action goBackAction)
        {
            await this.GoBackAsync(goBackAction);
        }
    }
}
