/*
 * Backs a screen that lists the member's digital membership cards, lets them choose a default
 * card, shows help text and opens NFC settings. ChildInitAsync loads every card and the stored
 * default from the card service, falls back to the base class's single DigitalMembershipCard when
 * no list comes back, converts Markdown help from configuration into HTML, and shows a one-time
 * hint when several cards exist. After initialization, changing SelectedCard resets the IsDefault
 * flags across the list and saves the new default in the background. On leaving, GoBackCommand
 * makes the selected card's membership the current policy if it differs, then runs the caller's
 * action on the main thread.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommonMark;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

public sealed class DigitalCardViewModel : MembershipCardViewModelBase
{
    public const string DigitalCardFeatureKey = "mybupa.digitalcard";

    // No file gives the page key this screen is registered under; its own name stands in.
    public const string Name = nameof(DigitalCardViewModel);

    private readonly Lazy<IDeviceService> _deviceService;
    private readonly Lazy<IDigitalCardService> _digitalCardService;
    private readonly Lazy<IPolicyService> _policyService;
    private readonly Lazy<IStorageService> _preferences;
    private readonly Lazy<IUserFeedbackService> _loader;
    private readonly Lazy<IMainThreadDispatcher> _mainThreadService;
    private readonly Lazy<IConfigurationService> _configurationService;
    private readonly Lazy<IAnalyticsService> _analyticsService;

    private DigitalCard3? selectedCard;
    private List<DigitalCard3>? membershipCards;

    private string? helpContentsHtml;

    private bool showMultiCardHint;

    private RelayCommand? showNfcSettingsCommand;
    private RelayCommand<Action?>? goBackCommand;
    private CancellationTokenSource? cancellationTokenSource;

    /// <summary>
    /// When true, initialization recomputes each card's IsDefault flag from the service's default
    /// card instead of keeping the flags the card list arrived with.
    /// </summary>
    private bool keepDefaultFlags = false;
    /// <summary>
    /// Set only while ChildInitAsync runs, so that selecting a card during loading neither writes
    /// the default back to the service nor logs a change event.
    /// </summary>
    private bool initializationInProgress;
    /// <summary>
    /// Serializes GoBackAsync, so a second back tap waits until the first has finished checking and
    /// switching the policy.
    /// </summary>
    private readonly AsyncLock asyncLock = new AsyncLock();

    public DigitalCardViewModel(
        Lazy<IMembershipSession> membershipSession,
        Lazy<IUserFeedbackService> loader,
        Lazy<IDeviceService> deviceService,
        Lazy<IConfigurationService> configurationService,
        Lazy<IDigitalCardService> digitalCardService,
        Lazy<IPolicyService> policyService,
        Lazy<IStorageService> preferences,
        Lazy<IMainThreadDispatcher> mainThreadService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMessenger> messenger)
        : base(membershipSession, deviceService, loader, messenger)
    {
        this._deviceService = deviceService;
        this._loader = loader;
        this._digitalCardService = digitalCardService;
        this._policyService = policyService;
        this._preferences = preferences;
        this._configurationService = configurationService;
        this._mainThreadService = mainThreadService;
        this._analyticsService = analyticsService;
    }

    public bool IsNfcAvailable => this._deviceService.Value.IsNfcAvailable;

    /// <summary>
    /// Reports false whenever NFC is unavailable, whatever the device reports about its on state.
    /// </summary>
    public bool IsNfcTurnedOn => this.IsNfcAvailable && this._deviceService.Value.IsNfcTurnedOn;

    public DigitalCard3? SelectedCard
    {
        get => this.selectedCard;
        set
        {
            if (this.SetProperty(ref this.selectedCard, value))
            {
                if (this.initializationInProgress)
                {
                    return;
                }

                this.UpdateDefaultCardAsync(value);
            }
        }
    }

    public List<DigitalCard3>? MembershipCards
    {
        get => this.membershipCards;
        private set => this.SetProperty(ref this.membershipCards, value);
    }

    public string? HelpContentsHtml
    {
        get => this.helpContentsHtml;
        private set => this.SetProperty(ref this.helpContentsHtml, value);
    }

    public bool ShowMultiCardHint
    {
        get => this.showMultiCardHint;
        set => this.SetProperty(ref this.showMultiCardHint, value);
    }

    /// <summary>
    /// The command is created on first access and then reused.
    /// </summary>
    public RelayCommand ShowNfcSettingsCommand => this.showNfcSettingsCommand ??= new RelayCommand(this.ShowNfcSettings);

    public RelayCommand<Action?> GoBackCommand => this.goBackCommand ??= new RelayCommand<Action?>(this.GoBack);

    public void SetKeepDefaultFlags(bool keepDefaultFlags)
    {
        this.keepDefaultFlags = keepDefaultFlags;
    }

    public void LogScreenOpened()
    {
        this.LogEvent(StringTable.Text389, false);
    }

    protected override async Task ChildInitAsync()
    {
        try
        {
            this.initializationInProgress = true;

            var allCards = await this._digitalCardService.Value.GetAllDigitalCardsAsync().ConfigureAwait(false);

            var defaultCard = await this._digitalCardService.Value.GetDefaultCardAsync().ConfigureAwait(false);

            if (allCards == null)
            {
                this.MembershipCards = new List<DigitalCard3> { this.DigitalMembershipCard };
                // The ??= keeps a card that was already selected, for example on a repeated
                // initialization, and only fills an empty selection.
                this.SelectedCard ??= this.DigitalMembershipCard;
            }
            else
            {
                this.MembershipCards = allCards;

                if (this.keepDefaultFlags)
                {
                    foreach (var card in allCards)
                    {
                        // A card counts as the default only when both its MembershipId and its
                        // Suffix match the stored default card.
                        card.IsDefault = card.MembershipId == defaultCard.MembershipId && card.Suffix == defaultCard.Suffix;
                    }
                }

                // Picks the first card flagged as default; if none is flagged, SelectedCard stays
                // null.
                this.SelectedCard ??= this.MembershipCards.FirstOrDefault(c => c.IsDefault);
            }

            var html = await this._configurationService.Value.GetStringAsync(ConfigurationKeys.DigitalCardHelp).ConfigureAwait(false);

            this.HelpContentsHtml = CommonMarkConverter.Convert(html);

            if (this.MembershipCards.Count > 1)
            {
                var hasSeenMultiCardHint = await this._preferences.Value.GetBoolAsync(PreferenceKeys.DigitalCardMultiCardHintSeen).ConfigureAwait(false);
                // Comparing with true treats a missing stored value the same as false, so the hint
                // also shows when the flag has never been saved.
                if (hasSeenMultiCardHint != true)
                {
                    this.ShowMultiCardHint = true;
                    this.LogEvent(StringTable2.Text090, true);
                    // The flag is saved right after the hint is shown, so the hint appears only
                    // once across launches.
                    await this._preferences.Value.SaveBoolAsync(PreferenceKeys.DigitalCardMultiCardHintSeen, true);
                }
            }
        }
        finally
        {
            this.initializationInProgress = false;
        }
    }

    private void ShowNfcSettings()
    {
        this._deviceService.Value.ShowSettingsScreen(SettingsScreen.General);
    }

    private async Task GoBackAsync(Action? action)
    {
        this.LogEvent(StringTable.Text388, false);

        // The back event is logged before the lock is taken, so every tap is logged even when it
        // has to wait.
        using (await this.asyncLock.LockAsync())
        {
            await this._loader.Value.ShowWaitAsync().ConfigureAwait(false);
            try
            {
                var currentPolicy = await this._policyService.Value.GetCurrentPolicyAsync().ConfigureAwait(false);

                // The policy is switched only when the selected card's membership number or suffix
                // differs from the current policy. With no selection, the current policy is left
                // as it is.
                if (this.SelectedCard != null && (currentPolicy.MembershipNumber != this.SelectedCard.MembershipId || currentPolicy.Suffix != this.SelectedCard.Suffix))
                {
                    var membership = new MembershipRecord
                    {
                        MembershipNumber = this.SelectedCard.MembershipId,
                        Suffix = this.SelectedCard.Suffix,
                    };

                    await this._policyService.Value.SetCurrentPolicyAsync(membership, false).ConfigureAwait(false);
                }
            }
            finally
            {
                // Dismissing in finally removes the wait indicator even when reading or setting
                // the policy throws.
                await this._loader.Value.DismissWaitAsync().ConfigureAwait(false);
            }
        }

        if (action != null)
        {
            // After ConfigureAwait(false) the code may be running off the UI thread, so the action
            // is handed to the main thread.
            this._mainThreadService.Value.BeginInvokeOnMainThread(action);
        }
    }

    private void UpdateDefaultCardAsync(DigitalCard3? newDefault)
    {
        this.UpdateDefaultFlags(newDefault);

        this.LogEvent(StringTable.Text387, false);

        // Cancelling the previous source only stops a save that Task.Run has not yet started. A
        // save that is already running is not interrupted.
        this.cancellationTokenSource?.Cancel();
        this.cancellationTokenSource = new CancellationTokenSource();

        // We run this in a new task so that the UI update isn't slowed down by this call.
        _ = Task.Run(
            async () => await this._digitalCardService.Value.SetDefaultCardAsync(newDefault),
            this.cancellationTokenSource.Token);
    }

    private void UpdateDefaultFlags(DigitalCard3? newDefault)
    {
        if (this.MembershipCards == null || newDefault == null)
        {
            return;
        }

        // Update the IsDefault flag in all displayed cards to match the newly selected card
        foreach (var card in this.MembershipCards)
        {
            // Cards are matched by reference. For example, selecting the second of three displayed
            // cards leaves only that card with IsDefault set to true.
            if (card == newDefault)
            {
                newDefault.IsDefault = true;
            }
            else
            {
                card.IsDefault = false;
            }
        }
    }

    private void LogEvent(string eventName, bool isImpression = false)
    {
        // Every event is sent with the same fixed trailing arguments; only the name and the
        // impression flag vary.
        this._analyticsService.Value.LogEvent(eventName, null, isImpression, false, null);
    }

    /// <summary>
    /// RelayCommand takes a synchronous delegate, so this wrapper starts GoBackAsync without
    /// returning its task.
    /// </summary>
    private async void GoBack(Action? action)
    {
        await this.GoBackAsync(action);
    }
}
