namespace App.Claims;

using Bravavel.Mobile.GarvaRel.Core;
using Bravavel.Mobile.GarvaRel.Core.NavigationService;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.GarvaRel.Core.Utilities;
using Bravavel.Mobile.GarvaRel.Core.Utilities.Storage;
using CommunityToolkit.Mvvm.Input;

/// <summary>
/// Screen model for the saved payment card: exposes the card for display, builds its screen reader
/// text, and ends card verification once the stored countdown runs out by clearing the card,
/// logging analytics and showing a message once.
/// </summary>
public sealed class CreditCardViewModel2 : DialogViewModelBase<CreditCardViewModel2>
{
    private readonly Lazy<IDeviceService> deviceServiceFactory;
    private readonly Lazy<INavigationService> navigationServiceFactory;
    private readonly Lazy<ICreditCardValidator> creditCardValidatorFactory;
    private readonly Lazy<IStorageService> storageServiceFactory;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcherFactory;
    private readonly Lazy<IAnalyticsService> analyticsServiceFactory;
    private readonly Lazy<IPaymentService> paymentServiceFactory;
    private bool hasCreditCardDetails;
    private string? cardNumberMasked;
    private CardType? creditCardType;
    private string? cardViewAccessibilityText;
    private TimeoutCancellationSource? timerCreditCardCountDown;
    private bool hasShownVerificationExpired;
    private string? cardHolderName;
    private string? validatedCardToken;
    private string? originalCardNumberMasked;
    private string? cardExpiry;
    private int? cardId;
    private RelayCommand? navigateToCreditCardInputCommand;

    public CreditCardViewModel2(
        Lazy<IUserFeedbackService> userFeedbackServiceFactory,
        Lazy<IDeviceService> deviceServiceFactory,
        Lazy<ICreditCardValidator> creditCardValidatorFactory,
        Lazy<IAnalyticsService> analyticsServiceFactory,
        Lazy<IStorageService> storageServiceFactory,
        Lazy<IMainThreadDispatcher> mainThreadDispatcherFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IPaymentService> paymentServiceFactory)
        : base(userFeedbackServiceFactory, analyticsServiceFactory)
    {
        this.deviceServiceFactory = deviceServiceFactory;
        this.creditCardValidatorFactory = creditCardValidatorFactory;
        this.mainThreadDispatcherFactory = mainThreadDispatcherFactory;
        this.storageServiceFactory = storageServiceFactory;
        this.navigationServiceFactory = navigationServiceFactory;
        this.analyticsServiceFactory = analyticsServiceFactory;
        this.paymentServiceFactory = paymentServiceFactory;

        // Fire and forget since we don't want to block the UI
        _ = Task.Run(this.InitializeCountdown);
    }

    /// <summary>
    /// Gets the navigate to credit card input command.
    /// </summary>
    /// <value>The navigate to credit card input command.</value>
    public RelayCommand NavigateToCreditCardInputCommand
    {
        get
        {
            return this.navigateToCreditCardInputCommand ??= new RelayCommand(this.NavigateToCreditCardInput);
        }
    }

    /// <summary>
    /// Gets a value indicating whether Has credit card details.
    /// </summary>
    /// <value>The has credit card details.</value>
    public bool HasCreditCardDetails
    {
        get => this.hasCreditCardDetails;
        private set => this.SetProperty(ref this.hasCreditCardDetails, value);
    }

    /// <summary>
    /// Gets the card number masked.
    /// </summary>
    /// <value>The card number masked.</value>
    public string? CardNumberMasked
    {
        get => this.cardNumberMasked;
        set
        {
            if (this.SetProperty(ref this.cardNumberMasked, value))
            {
                this.SetupCardViewAccessibilityText();
            }
        }
    }

    /// <summary>
    /// Gets the card holder name.
    /// </summary>
    /// <value>The card holder name.</value>
    public string? CardHolderName
    {
        get => this.cardHolderName;
        private set => this.SetProperty(ref this.cardHolderName, value);
    }

    /// <summary>
    /// Gets the credit card type.
    /// </summary>
    /// <value>The credit card type.</value>
    public CardType? CreditCardType
    {
        get => this.creditCardType;
        set
        {
            if (this.SetProperty(ref this.creditCardType, value))
            {
                this.SetupCardViewAccessibilityText();
            }
        }
    }

    /// <summary>
    /// Gets the card expiry date.
    /// </summary>
    /// <value>The card expiry date.</value>
    public string? CardExpiry
    {
        get => this.cardExpiry;
        private set => this.SetProperty(ref this.cardExpiry, value);
    }

    /// <summary>
    /// Gets the card id.
    /// </summary>
    /// <value>The card id.</value>
    public int? CardId
    {
        get => this.cardId;
        set => this.SetProperty(ref this.cardId, value);
    }

    /// <summary>
    /// Gets the validated card token.
    /// </summary>
    /// <value>The validated card token.</value>
    public string? ValidatedCardToken
    {
        get => this.validatedCardToken;
        private set => this.SetProperty(ref this.validatedCardToken, value);
    }

    /// <summary>
    /// Gets the accessibility text to be used on the card selection button.
    /// </summary>
    /// <value>The card view accessibility text.</value>
    public string? CardViewAccessibilityText
    {
        get => this.cardViewAccessibilityText;
        set => this.SetProperty(ref this.cardViewAccessibilityText, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the credit card was updated in the Payment Web View.
    /// </summary>
    /// <value>The boolean value.</value>
    public bool CreditCardUpdated { get; set; }

    /// <summary>
    /// Loads the validated card details and starts the verification countdown when a card is present.
    /// </summary>
    /// <returns>The refresh task.</returns>
    public async Task RefreshCardAsync()
    {
        var details = this.creditCardValidatorFactory.Value.GetValidatedCreditCardModel();
        this.HasCreditCardDetails = details != null;
        if (!this.HasCreditCardDetails)
        {
            // With no validated card, a card previously loaded by this method is cleared; applied
            // card details stay because CreditCardUpdated is false for them.
            this.ClearUpdatedCard();
            return;
        }

        // HasCreditCardDetails is true here, so details is not null and the null checks below
        // never take effect.
        this.CreditCardType = details == null ? null : CardTypeExtensions.ToCardType(details.CardType);
        this.CardNumberMasked = MaskingHelpers.MaskSecret(details?.CreditCardLastFourDigits);
        this.CardHolderName = details?.CardholderName;
        this.ValidatedCardToken = details?.Token;
        this.CardExpiry = details?.CardExpiry;
        // Marks the card as coming from validation so that ClearUpdatedCard will remove it when
        // the verification period ends.
        this.CreditCardUpdated = true;
        // A validated card has no saved card id, so any id set by ApplyCardDetails is cleared.
        this.CardId = null;
        await this.PaymentDetailsStartTimerAndUpdateAsync();
    }

    /// <summary>
    /// Cancels and disposes the expiry timer.
    /// </summary>
    public void CancelExpiryTimer()
    {
        // Safe to call when no timer exists; the field is set to null so a later refresh creates a
        // new one.
        this.timerCreditCardCountDown?.Cancel();
        this.timerCreditCardCountDown?.Dispose();
        this.timerCreditCardCountDown = null;
    }

    /// <summary>
    /// Registers the validation rules for the card.
    /// </summary>
    public void RegisterValidationRules()
    {
        this.AddRule(x => x.CreditCardType, x => x.CreditCardType != null, AppResources.DirectDebitDateRequiredText);
        this.AddRule(x => x.CardNumberMasked, x => !string.IsNullOrEmpty(x.CardNumberMasked), AppResources.DirectDebitDateRequiredText);
    }

    /// <summary>
    /// Clears the registered validation rules.
    /// </summary>
    public void RunValidation()
    {
        this.ClearRules();
    }

    /// <inheritdoc />
    public override bool HasDataChanged()
    {
        // With no original number, any non-empty current number counts as a change; otherwise a
        // change is any difference from the number last set by SetCardNumberAndType or
        // ApplyCardDetails.
        if (string.IsNullOrEmpty(this.originalCardNumberMasked))
        {
            return !string.IsNullOrEmpty(this.CardNumberMasked);
        }

        return this.originalCardNumberMasked != this.CardNumberMasked;
    }

    /// <summary>
    /// Sets the masked card number and the card type.
    /// </summary>
    /// <param name="cardNumberMasked">The masked card number.</param>
    /// <param name="cardType">The card type.</param>
    public void SetCardNumberAndType(string? cardNumberMasked, CardType? cardType)
    {
        // Records the starting value that HasDataChanged compares against; the CardNumberMasked
        // setter also rebuilds the screen reader text when the value changes.
        this.originalCardNumberMasked = this.CardNumberMasked = cardNumberMasked;
        this.CreditCardType = cardType;
        this.SetupCardViewAccessibilityText();
    }

    /// <summary>
    /// Applies the given card details to the model.
    /// </summary>
    /// <param name="cardHolderName">The card holder name.</param>
    /// <param name="cardNumberMasked">The masked card number.</param>
    /// <param name="cardType">The card type.</param>
    /// <param name="cardExpiry">The card expiry date.</param>
    /// <param name="cardId">The card id.</param>
    public void ApplyCardDetails(string? cardHolderName, string? cardNumberMasked, CardType? cardType, string? cardExpiry, int? cardId)
    {
        this.CardHolderName = cardHolderName;
        this.originalCardNumberMasked = this.CardNumberMasked = cardNumberMasked;
        this.CreditCardType = cardType;
        this.CardExpiry = cardExpiry;
        this.CardId = cardId;
        this.SetupCardViewAccessibilityText();
    }

    /// <summary>
    /// Runs on a worker thread started from the constructor; it is async void, so an exception here
    /// is not observed by the caller.
    /// </summary>
    private async void InitializeCountdown()
    {
        await this.storageServiceFactory.Value.SaveDateTimeAsync(StringTable3.Get(24146), null);
        this.SetupCardViewAccessibilityText();
    }

    private async void NavigateToCreditCardInput()
    {
        // The network check shows its own error dialog, so this method only returns when the
        // network is unavailable.
        var networkAvailabilityResult = await this.deviceServiceFactory.Value.CheckNetworkAvailabilityWithErrorDialogAsync();
        if (!networkAvailabilityResult)
        {
            return;
        }

        this.navigationServiceFactory.Value.NavigateTo(NavigationConstants.CreditCardInput, this.IsFromOneOffScreen);
    }

    /// <summary>
    /// With both a number and a type the text reads the type then the masked number; an Unknown
    /// type gets the card label added. Otherwise the text prompts the user to add card details.
    /// </summary>
    private void SetupCardViewAccessibilityText()
    {
        var separator = StringTable3.Get(24323);
        if (!string.IsNullOrEmpty(this.CardNumberMasked) && this.CreditCardType.HasValue)
        {
            var cardTypeText = this.CreditCardType == CardType.Unknown
                ? $"{this.CreditCardType.Value}{separator}{AppResources.CardLabelText}"
                : this.CreditCardType.ToString();
            this.CardViewAccessibilityText = cardTypeText + separator + this.CardNumberMasked;
            return;
        }

        // A missing type falls back to the localized unknown card type text.
        var cardType = this.CreditCardType.HasValue ? this.CreditCardType.Value.ToString() : AppResources.CardTypeUnknown;
        this.CardViewAccessibilityText = $"{cardType}{separator}{AppResources.CardLabelText}{separator}{AppResources.AddCreditCardDetailsText}";
    }

    /// <summary>
    /// Reads or stores the start of the verification countdown and starts the timer that ends it.
    /// </summary>
    /// <returns>payment task.</returns>
    private async Task PaymentDetailsStartTimerAndUpdateAsync()
    {
        // Preparation for a possible new timer
        this.timerCreditCardCountDown?.Cancel();
        // The stored value is read as the countdown start; when none exists the current UTC time
        // is saved, so later refreshes resume the same countdown instead of restarting it.
        var expiryDateTime = await this.storageServiceFactory.Value.GetDateTimeAsync(DatePrefKeyConstants.CreditCardcountdownExpires);

        if (expiryDateTime == null)
        {
            var countdownStart = DateTime.UtcNow;
            await this.storageServiceFactory.Value.SaveDateTimeAsync(DatePrefKeyConstants.CreditCardcountdownExpires, countdownStart);
            expiryDateTime = countdownStart;
        }

        // A result of exactly zero means the period is already over, so the finish handler runs at
        // once and no timer is created.
        var timeRemaining = MaskingHelpers.GetRemainingTime(expiryDateTime);
        if (timeRemaining == TimeSpan.Zero)
        {
            this.TimerCountDownFinished(null);
        }
        else
        {
            // The remaining time is passed as both due time and period, so without the cancel in
            // the finish handler it would fire again after every further interval of the same
            // length.
            this.timerCreditCardCountDown = new TimeoutCancellationSource(this.TimerCountDownFinished, null, timeRemaining, timeRemaining);
        }
    }

    private void TimerCountDownFinished(object? state)
    {
        // The timer callback does not run on the main thread, so the dialog and analytics are
        // handed to the dispatcher while clearing the card continues here.
        this.mainThreadDispatcherFactory.Value.BeginInvokeOnMainThread(this.OnCardVerificationExpired);
        _ = this.storageServiceFactory.Value.SaveDateTimeAsync(StringTable3.Get(24286), null);
        // ClearUpdatedCard does nothing unless CreditCardUpdated is true, so a card that was only
        // applied from existing details is left in place when the countdown ends.
        this.ClearUpdatedCard();
        // Disposes this timer and drops the reference, which ends the periodic callbacks described
        // at its creation.
        this.CancelExpiryTimer();
    }

    private void ClearUpdatedCard()
    {
        if (!this.CreditCardUpdated)
        {
            return;
        }

        // Clears the stored validation so a later RefreshCardAsync finds no validated card.
        this.creditCardValidatorFactory.Value.UpdateValidation(null);
        this.HasCreditCardDetails = false;
        this.ValidatedCardToken = null;
        this.CardHolderName = null;
        this.CardExpiry = null;
        this.CreditCardType = null;
        this.CardNumberMasked = null;
        var separator = StringTable3.Get(24156);
        // Sets the add-card prompt directly; setting the type and number to null above already
        // rebuilt this text, and this line replaces it.
        this.CardViewAccessibilityText = $"{AppResources.CardTypeUnknown}{separator}{AppResources.CardLabelText}{separator}{AppResources.AddCreditCardDetailsText}";
        this.CreditCardUpdated = false;
    }

    private async void OnCardVerificationExpired()
    {
        // The flag is never reset, so the expiry message and its analytics event appear at most
        // once for this model instance, even if the countdown ends again after another refresh.
        if (this.hasShownVerificationExpired)
        {
            return;
        }

        this.hasShownVerificationExpired = true;
        // The event name depends on where the screen was opened from and, outside the one-off
        // flow, on whether direct debit is already set up; both events carry the same parameter.
        if (this.IsFromOneOffScreen)
        {
            this.analyticsServiceFactory.Value.LogEvent(StringTable.Text302, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text014, StringTable.Text314),
            });
        }
        else
        {
            this.analyticsServiceFactory.Value.LogEvent(this.paymentServiceFactory.Value.HasDirectDebitSetup() ? StringTable.Text355 : StringTable.Text356, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text014, StringTable.Text314),
            });
        }

        await this.DialogService.Value.ShowMessage(AppResources.CardVerificationExpiredContent, AppResources.CardVerificationExpiredTitle, AppResources.OkButton, null);
    }
}
