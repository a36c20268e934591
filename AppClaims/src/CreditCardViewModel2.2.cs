/*
 * Holds the credit card picked for a payment setup as bindable properties, and clears it once the
 * card's verification window runs out. LoadCardDetailsAsync reads the validated card from the card
 * validator, fills the properties, sets CreditCardUpdated and calls MonitorCardExpiryAsync. That
 * method reads or stores a verification timestamp in the secure key store and arms a
 * CountdownTimer for the time left. On expiry, OnCardExpired queues a dialog on the main thread,
 * deletes a stored item and calls RevertCardDetails to clear the card. HasDataChanged compares the
 * current masked number with the one last passed to SetCardNumber or SetCardDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims;

/// <summary>
/// Credit Card Payment Setup Input View Model.
/// </summary>
public sealed class CreditCardViewModel2
    : FormViewModel<CreditCardViewModel2>
{
    /// <summary>
    /// Each dependency is wrapped in Lazy, so a service is resolved only on its first .Value
    /// access.
    /// </summary>
    private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
    private readonly Lazy<CardValidationBase> cardValidator;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private readonly Lazy<Bravavel.Mobile.Framework.Shared.Storage.Interfaces.ISecureKeyStore> secureKeyStore;
    private readonly Lazy<NavigationService> navigationService;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<CoverMembershipService> coverMembershipService;
    private bool hasCreditCardDetails;
    private string? cardNumberMasked;
    private CardType? creditCardType;
    private string? cardViewAccessibilityText;
    /// <summary>
    /// Created by MonitorCardExpiryAsync and released by CancelExpiryTimer, which also sets it back
    /// to null.
    /// </summary>
    private CountdownTimer? expiryTimer;
    /// <summary>
    /// Set to true the first time ShowExpiredDialog runs and never reset in this class, so each
    /// instance shows the expired dialog at most once.
    /// </summary>
    private bool expiredDialogShown;
    private string? cardHolderName;
    private string? validatedCardToken;
    /// <summary>
    /// Baseline for HasDataChanged, written only by SetCardNumber and SetCardDetails;
    /// LoadCardDetailsAsync and RevertCardDetails leave it unchanged.
    /// </summary>
    private string? originalCardNumberMasked;
    private string? cardExpiry;
    private int? cardId;
    /// <summary>
    /// Built on the first read of NavigateToCreditCardInputCommand and reused after that.
    /// </summary>
    private CommunityToolkit.Mvvm.Input.RelayCommand? navigateToCreditCardInputCommand;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="CreditCardViewModel2"/> class.
    /// </summary>
    /// <param name="dialogService">Alert dialog service.</param>
    /// <param name="deviceCapabilities">A reference to an instance of an implementation of <see
    /// cref="IDeviceCapabilities" />.</param>
    /// <param name="cardValidator">A reference to an instance of an
    /// implementation of <see cref="CardValidationBase" />.</param>
    /// <param name="analyticsTracker">BI/Analytics service.</param>
    /// <param name="secureKeyStore">Secure store instance.</param>
    /// <param name="mainThreadDispatcher">Main thread service.</param>
    /// <param name="navigationService">Reference to navigation manager.</param>
    /// <param name="coverMembershipService">Direct debit setup service.</param>
    public CreditCardViewModel2(
        Lazy<IExtendedDialogService> dialogService,
        Lazy<IDeviceCapabilities> deviceCapabilities,
        Lazy<CardValidationBase> cardValidator,
        Lazy<IAnalyticsTracker> analyticsTracker,
        Lazy<Bravavel.Mobile.Framework.Shared.Storage.Interfaces.ISecureKeyStore> secureKeyStore,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<NavigationService> navigationService,
        Lazy<CoverMembershipService> coverMembershipService)
        : base(dialogService, analyticsTracker) 
    {
        this.deviceCapabilities = deviceCapabilities;
        this.cardValidator = cardValidator;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.secureKeyStore = secureKeyStore;
        this.navigationService = navigationService;
        this.analyticsTracker = analyticsTracker;
        this.coverMembershipService = coverMembershipService;
        // DeleteStoredCard is started on a thread-pool thread and not awaited, so the constructor
        // returns before the key store deletion completes; the deletion happens for every new
        // instance.
        Task.Run(DeleteStoredCard);
    }

    /// <summary>
    /// Gets navigate to credit card input command.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand NavigateToCreditCardInputCommand
        => navigateToCreditCardInputCommand ??= new CommunityToolkit.Mvvm.Input.RelayCommand(NavigateToCreditCardInput);

    /// <summary>
    /// Gets a value indicating whether credit card details have been set.
    /// </summary>
    public bool HasCreditCardDetails
    {
        get => hasCreditCardDetails;
        private set => SetProperty(ref hasCreditCardDetails, value, ResourceStrings.GetString(11554));
    }

    /// <summary>
    /// Gets the masked card number.
    /// </summary>
    public string? CardNumberMasked
    {
        get => cardNumberMasked;
        set
        {
            // UpdateAccessibilityText runs only when SetProperty returns true, so assigning the
            // same number again leaves the accessibility text as it is.
            if (SetProperty(ref cardNumberMasked, value, ResourceStrings.GetString(11640)))
            {
                UpdateAccessibilityText();
            }
        }
    }

    /// <summary>
    /// Gets the card holder's name.
    /// </summary>
    public string? CardHolderName
    {
        get => cardHolderName;
        private set => SetProperty(ref cardHolderName, value, ResourceStrings.GetString(11657));
    }

    /// <summary>
    /// Gets the CreditCardType.
    /// </summary>
    public CardType? CreditCardType
    {
        get => creditCardType;
        set
        {
            if (SetProperty(ref creditCardType, value, ResourceStrings.GetString(11763)))
            {
                UpdateAccessibilityText();
            }
        }
    }

    /// <summary>
    /// Gets the card expiry.
    /// </summary>
    public string? CardExpiry
    {
        get => cardExpiry;
        private set => SetProperty(ref cardExpiry, value, ResourceStrings.GetString(11778));
    }

    /// <summary>
    /// Gets or sets the card's entity Id.
    /// </summary>
    public int? CardId
    {
        get => cardId;
        set => SetProperty(ref cardId, value, ResourceStrings.GetString(11804));
    }

    /// <summary>
    /// Gets the valid card token.
    /// </summary>
    public string? ValidatedCardToken
    {
        get => validatedCardToken;
        private set => SetProperty(ref validatedCardToken, value, ResourceStrings.GetString(11928));
    }

    /// <summary>
    /// Gets or sets the credit card view accessibility text.
    /// </summary>
    public string? CardViewAccessibilityText
    {
        get => cardViewAccessibilityText;
        set => SetProperty(ref cardViewAccessibilityText, value, ResourceStrings.GetString(11951));
    }

    /// <summary>
    /// Gets or sets a value indicating whether the credit card has been updated and should be reverted if needed.
    /// </summary>
    public bool CreditCardUpdated { get; set; }

    /// <summary>
    /// Asynchronously loads the validated credit card details.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    public async Task LoadCardDetailsAsync()
    {
        // A null model means no validated card; in that case the else branch calls
        // RevertCardDetails, which does nothing unless CreditCardUpdated was set by an earlier
        // load.
        CreditCardModel? cardModel = cardValidator.Value.GetValidatedCreditCardModel();
        HasCreditCardDetails = cardModel != null;
        if (HasCreditCardDetails)
        {
            CreditCardType = cardModel == null ? null : CardTypeExtensions.ToCardType(cardModel.CardType);
            CardNumberMasked = DataMasker.MaskAccountNumber(cardModel?.CreditCardLastFourDigits);
            CardHolderName = cardModel?.CardholderName;
            ValidatedCardToken = cardModel?.Token;
            CardExpiry = cardModel?.CardExpiry;
            // Marks these values as loaded so RevertCardDetails will clear them later. CardId is
            // cleared so an id from an earlier SetCardDetails call does not stay paired with this
            // card.
            CreditCardUpdated = true;
            CardId = null;
            // Called after all properties are set, because an already elapsed window makes it call
            // OnCardExpired at once, which reverts the values just loaded.
            await MonitorCardExpiryAsync();
        }
        else
        {
            RevertCardDetails();
        }
    }

    /// <summary>
    /// The null-conditional calls together with resetting the field make a second call do nothing.
    /// OnCardExpired relies on this, since it runs from the timer and may follow an earlier cancel.
    /// </summary>
    public void CancelExpiryTimer()
    {
        expiryTimer?.Cancel();
        expiryTimer?.Dispose();
        expiryTimer = null;
    }

    /// <summary>
    /// Adds the rules on CreditCardType and CardNumberMasked that Validate checks when
    /// ValidateCardDetails is called.
    /// </summary>
    public void RegisterValidationRules()
    {
        AddValidationRule(x => x.CreditCardType, x => x != null, AppResources.DirectDebitDateRequiredText);
        AddValidationRule(x => x.CardNumberMasked, x => !string.IsNullOrEmpty(x.CardNumberMasked), AppResources.DirectDebitDateRequiredText);
    }

    public void ValidateCardDetails()
    {
        Validate();
    }

    /// <summary>
    /// Example: baseline empty and current "****1234" gives true. Baseline "****1234" with the same
    /// current value gives false. After RevertCardDetails sets the current number to null, a
    /// non-empty baseline gives true.
    /// </summary>
    public override bool HasDataChanged()
    {
        if (string.IsNullOrEmpty(originalCardNumberMasked))
        {
            return !string.IsNullOrEmpty(CardNumberMasked);
        }

        return originalCardNumberMasked != CardNumberMasked;
    }

    /// <summary>
    /// Sets the card number and type, and updates the credit card details accessibility.
    /// </summary>
    /// <param name="cardNumber">Card number.</param>
    /// <param name="cardType">Card type.</param>
    public void SetCardNumber(string? cardNumber, CardType? cardType)
    {
        // The chained assignment gives the baseline and the property the same value, so
        // HasDataChanged returns false right after this call. The explicit UpdateAccessibilityText
        // call refreshes the text even when neither setter reported a change.
        originalCardNumberMasked = CardNumberMasked = cardNumber;
        CreditCardType = cardType;
        UpdateAccessibilityText();
    }

    /// <summary>
    /// Sets the fields on this ViewModel, triggering the property changed events for all setters.
    /// </summary>
    /// <param name="holderName">Card Holder Name.</param>
    /// <param name="cardNumber">Card number.</param>
    /// <param name="cardType">Card type.</param>
    /// <param name="expiry">Card expiry date.</param>
    /// <param name="entityId">The card's entity Id.</param>
    public void SetCardDetails(string? holderName, string cardNumber, CardType? cardType, string? expiry, int? entityId)
    {
        CardHolderName = holderName;
        // Same baseline handling as SetCardNumber; the holder name, expiry and entity id are set
        // as well, and none of them affect HasDataChanged.
        originalCardNumberMasked = CardNumberMasked = cardNumber;
        CreditCardType = cardType;
        CardExpiry = expiry;
        CardId = entityId;
        UpdateAccessibilityText();
    }

    private async void DeleteStoredCard()
    {
        await secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(12181));
        // With no card number or type set yet, this produces the add-card prompt text from the
        // fallback branch of UpdateAccessibilityText.
        UpdateAccessibilityText();
    }

    private async void NavigateToCreditCardInput()
    {
        // The network check decides whether to navigate; when it returns false this method does
        // nothing more. IsFromOneOffScreen is passed along with the navigation target.
        if (await deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
        {
            navigationService.Value.NavigateTo(ResourceStrings.GetString(12220), IsFromOneOffScreen);
        }
    }
    
    /// <summary>
    /// With a number and type set, the text is "type{sep}number", or
    /// "Unknown{sep}CardLabelText{sep}number" for CardType.Unknown. Otherwise it is "type or
    /// CardTypeUnknown{sep}CardLabelText{sep}AddCreditCardDetailsText".
    /// </summary>
    private void UpdateAccessibilityText()
    {
        string separator = ResourceStrings.GetString(12033);
        if (!string.IsNullOrEmpty(CardNumberMasked) && CreditCardType.HasValue)
        {
            string cardTypeText = CreditCardType == CardType.Unknown
                ? $"{CreditCardType.Value}{separator}{AppResources.CardLabelText}"
                : CreditCardType.ToString();
            CardViewAccessibilityText = cardTypeText + separator + CardNumberMasked;
            return;
        }

        string cardTypeName = CreditCardType.HasValue
            ? CreditCardType.Value.ToString()
            : AppResources.CardTypeUnknown;
        CardViewAccessibilityText = $"{cardTypeName}{separator}{AppResources.CardLabelText}{separator}{AppResources.AddCreditCardDetailsText}";
    }
    
    private async Task MonitorCardExpiryAsync()
    {
        // Any running timer is cancelled before a new one replaces the field; it is not disposed
        // here.
        expiryTimer?.Cancel();
        DateTime? verifiedAt = await secureKeyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(12250));
        // The first time through, the current UTC time is saved as the verification moment. Later
        // loads, including ones in new instances, measure from that stored time, so reloading the
        // card does not restart the window.
        if (!verifiedAt.HasValue)
        {
            DateTime now = DateTime.UtcNow;
            await secureKeyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(12250), now);
            verifiedAt = now;
        }

        TimeSpan remaining = DataMasker.GetRemainingSessionTime(verifiedAt);
        // Zero remaining time expires the card at once, on the calling thread, instead of arming a
        // timer.
        if (remaining == TimeSpan.Zero)
        {
            OnCardExpired(null);
        }
        else
        {
            // The due time and period are both the remaining time. OnCardExpired cancels the timer
            // on its first run, so it does not keep firing.
            expiryTimer = new CountdownTimer(OnCardExpired, null, remaining, remaining);
        }
    }

    /// <summary>
    /// The state argument is unused; the signature fits the CountdownTimer callback. The dialog is
    /// queued on the main thread and the key store deletion is not awaited, so clearing the
    /// properties and the timer continues right away.
    /// </summary>
    private void OnCardExpired(object? state)
    {
        mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowExpiredDialog);
        secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(12064));
        RevertCardDetails();
        CancelExpiryTimer();
    }
    
    private void RevertCardDetails()
    {
        // Without this guard, a second revert, for example from a repeated expiry or a load with
        // no card, would clear the validator and the properties again.
        if (!CreditCardUpdated)
        {
            return;
        }

        cardValidator.Value.UpdateValidation(null);
        HasCreditCardDetails = false;
        ValidatedCardToken = null;
        CardHolderName = null;
        CardExpiry = null;
        CreditCardType = null;
        // Clearing the type and number runs UpdateAccessibilityText through their setters; the
        // next lines then overwrite the result with the fixed add-card prompt.
        CardNumberMasked = null;
        string separator = ResourceStrings.GetString(12148);
        CardViewAccessibilityText = $"{AppResources.CardTypeUnknown}{separator}{AppResources.CardLabelText}{separator}{AppResources.AddCreditCardDetailsText}";
        CreditCardUpdated = false;
    }

    private async void ShowExpiredDialog()
    {
        // Blocks repeat dialogs when expiry is reached more than once in one instance.
        if (expiredDialogShown)
        {
            return;
        }

        expiredDialogShown = true;
        // One-off payments log their own expiry event. Otherwise the event depends on whether a
        // direct debit already exists: the update event if one does, the setup event if not.
        if (IsFromOneOffScreen)
        {
            analyticsTracker.Value.LogEvent(
                AnalyticsEvents.OneOffPaymentCardExpiredEvent,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.ActionKey, AnalyticsEvents.CardVerificationExpiredValue),
                },
                false,
                false,
                null);
        }
        else
        {
            analyticsTracker.Value.LogEvent(
                coverMembershipService.Value.HasDirectDebitSetup()
                    ? AnalyticsEvents.UpdateDirectDebitCardExpiredEvent
                    : AnalyticsEvents.SetupDirectDebitCardExpiredEvent,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.ActionKey, AnalyticsEvents.CardVerificationExpiredValue),
                },
                false,
                false,
                null);
        }

        // Shown after the analytics event has been logged.
        await DialogService.Value.ShowMessage(
            AppResources.CardVerificationExpiredContent,
            AppResources.CardVerificationExpiredTitle,
            AppResources.OkButton,
            (Action?)null);
    }
}
