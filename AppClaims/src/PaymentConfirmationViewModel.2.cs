/*
 * Backs a payment confirmation screen shown after a direct debit setup or a one-off payment. The
 * constructor starts a background refresh of membership and payment data, and the caller then
 * passes a PaymentConfirmationArgs to LoadModel. LoadModel copies the values into fields and,
 * depending on whether the screen came from the one-off flow, builds the direct debit, catchup and
 * status texts and the analytics context list. The commands log the CTA for the current flow,
 * navigate, or open the feedback form. Many members branch on IsFromOneOffPaymentScreen, so
 * LoadModel must run before the texts or commands are used.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class PaymentConfirmationViewModel : DeactivatableBase
    {
        public const string PageName = "payment.confirmation";
        /// <summary>
        /// Each dependency is held as System.Lazy and resolved through .Value at first use; the
        /// constructor only stores them.
        /// </summary>
        private readonly System.Lazy<IDateFormatter> dateFormatter;
        private readonly System.Lazy<INavigationService> navigationService;
        private readonly System.Lazy<MembershipService> membershipService;
        private readonly System.Lazy<CoverMembershipService> coverMembershipService;
        private readonly System.Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly System.Lazy<ISharedMessenger> messenger;
        private readonly System.Lazy<ExtrasCatalogService> feedbackService;
        /// <summary>
        /// Copies of the loaded model's values. LoadModel sets them, and the Update methods read
        /// them to format the bound strings.
        /// </summary>
        private string accountName;
        private string maskedAccountNumber;
        private FlowStep paymentMethod;
        private string paymentMethodText;
        private string dateProcessed;
        private string nextDirectDebitDate;
        private string directDebitDetails;
        private string catchupPaymentDetails;
        /// <summary>
        /// Null when there is no catchup payment. HasCatchupPaymentEnabled is derived from whether
        /// this has a value.
        /// </summary>
        private decimal? catchupPaymentPrice;
        private bool hasCatchupPaymentEnabled;
        private bool hasCatchupPaymentError;
        private DateTime? datePaidTo;
        private string cardTypeText;
        private string cardNumberMasked;
        private bool isFromOneOffPaymentScreen;
        /// <summary>
        /// Read only in the error branches of UpdateCatchupPaymentDetails, where it chooses which
        /// error description to show.
        /// </summary>
        private bool hasPaymentProviderError;
        /// <summary>
        /// Backing fields for the commands. Each is created on first access through ??= and the
        /// same instance is returned afterwards.
        /// </summary>
        private RelayCommand confirmationCommand;
        private RelayCommand feedbackCommand;
        private RelayCommand goBackHomeCommand;
        private RelayCommand oneOffPaymentCommand;
        private PaymentConfirmationArgs paymentConfirmationModel;
        private List<KeyValuePair<string, string>> analyticsContextData;
        public PaymentConfirmationViewModel(
            System.Lazy<IDateFormatter> dateFormatter,
            System.Lazy<INavigationService> navigationService,
            System.Lazy<MembershipService> membershipService,
            System.Lazy<CoverMembershipService> coverMembershipService,
            System.Lazy<IAnalyticsTracker> analyticsTracker,
            System.Lazy<ISharedMessenger> messenger,
            System.Lazy<ExtrasCatalogService> feedbackService)
        {
            this.dateFormatter = dateFormatter;
            this.navigationService = navigationService;
            this.membershipService = membershipService;
            this.messenger = messenger;
            this.coverMembershipService = coverMembershipService;
            this.analyticsTracker = analyticsTracker;
            this.feedbackService = feedbackService;

            // The refresh runs on the thread pool, and its task is not stored or awaited, so
            // construction does not wait for it. It reads none of the state that LoadModel sets.
            Task.Run(this.RefreshPaymentsAsync);
        }

        public RelayCommand ConfirmationCommand => this.confirmationCommand??=new RelayCommand(this.Confirm);

        public RelayCommand FeedbackCommand => this.feedbackCommand??=new RelayCommand(this.ShowFeedback);

        public RelayCommand GoBackHomeCommand => this.goBackHomeCommand??=new RelayCommand(this.GoBackHome);

        public RelayCommand OneOffPaymentCommand => this.oneOffPaymentCommand??=new RelayCommand(this.OpenOneOffPayment);


        /// <summary>
        /// Computed on each read, not stored. In both branches the catchup error label wins, so the
        /// origin flag only chooses between the one-off success label and the general success
        /// label.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                if(this.IsFromOneOffPaymentScreen)
                {
                    return this.HasCatchupPaymentError? AppResources.PaymentConfirmationCatchupErrorLabel : AppResources.PaymentConfirmationOneOffSuccessfulLabel;
                }

                return this.HasCatchupPaymentError? AppResources.PaymentConfirmationCatchupErrorLabel : AppResources.PaymentConfirmationSuccessfulLabel;
            }
        }

        public string DateProcessed
        {
            get
            {
                return this.dateProcessed;
            }

            private set
            {
                this.SetProperty(ref this.dateProcessed, value, nameof(this.DateProcessed));
            }
        }

        public string NextDirectDebitDate 
        {
            get
            {
                return this.nextDirectDebitDate;
            }

            private set
            {
                this.SetProperty(ref this.nextDirectDebitDate, value, nameof(this.NextDirectDebitDate));
            }
        }

        public string DirectDebitDetails
        {
            get
            {
                return this.directDebitDetails;
            }

            private set
            {
                this.SetProperty(ref this.directDebitDetails, value, nameof(this.DirectDebitDetails));
            }
        }

        public string CatchupPaymentDetails 
        {
            get
            {
                return this.catchupPaymentDetails;
            }

            private set
            {
                this.SetProperty(ref this.catchupPaymentDetails, value, nameof(this.CatchupPaymentDetails));
            }
        }

        public bool HasCatchupPaymentEnabled
        {
            get
            {
                return this.hasCatchupPaymentEnabled;
            }

            private set
            {
                this.SetProperty(ref this.hasCatchupPaymentEnabled, value, nameof(this.HasCatchupPaymentEnabled));
            }
        }

        public bool HasCatchupPaymentError
        {
            get
            {
                return this.hasCatchupPaymentError;
            }

            private set
            {
                this.SetProperty(ref this.hasCatchupPaymentError, value, nameof(this.HasCatchupPaymentError));
            }
        }

        public bool IsFromOneOffPaymentScreen
        {
            get
            {
                return this.isFromOneOffPaymentScreen;
            }

            private set
            {
                this.SetProperty(ref this.isFromOneOffPaymentScreen, value, nameof(this.IsFromOneOffPaymentScreen));
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter and the one for AnalyticsContextData assign the
        /// field directly instead of going through SetProperty.
        /// </summary>
        public PaymentConfirmationArgs PaymentConfirmationModel
        {
            get
            {
                return this.paymentConfirmationModel;
            }

            private set
            {
                this.paymentConfirmationModel = value;
            }
        }

        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get
            {
                return this.analyticsContextData;
            }

            private set
            {
                this.analyticsContextData = value;
            }
        }

        /// <summary>
        /// The model must not be null, because its members are read without a check. The order
        /// matters here: IsFromOneOffPaymentScreen and the copied fields must be set before the
        /// Update methods run, and UpdateAnalyticsContextData must come last because it reads
        /// HasCatchupPaymentEnabled, which those methods set.
        /// </summary>
        public void LoadModel(PaymentConfirmationArgs model)
        {
            this.PaymentConfirmationModel = model;

            // The processed date uses the Monthly format, while the next debit date and the
            // paid-to date in the catchup text use Numeric.
            this.DateProcessed = this.dateFormatter.Value.FormatDate(model.DateProcessed, DateFormat2.Monthly);
            this.NextDirectDebitDate = this.dateFormatter.Value.FormatDate(model.NextDirectDebitDate, DateFormat2.Numeric);

            this.accountName = model.AccountName;
            // Only the masked form of the account number is kept. Every text built from bank
            // details uses this value.
            this.maskedAccountNumber = DataMasker.MaskAllButLastFour(model.AccountNumber);
            this.paymentMethod = model.PaymentMethod;
            this.paymentMethodText = model.PaymentMethodText;

            this.catchupPaymentPrice = model.CatchupPaymentPrice;
            this.datePaidTo = model.DatePaidTo;
            this.cardTypeText = model.CardTypeText;
            this.cardNumberMasked = model.CardNumberMasked;
            this.HasCatchupPaymentError = model.HasCatchupPaymentError;
            this.hasPaymentProviderError = model.HasPaymentProviderError;

            this.IsFromOneOffPaymentScreen = model.IsFromOneOffScreen;
            // The one-off path sets HasCatchupPaymentEnabled and DirectDebitDetails but leaves
            // CatchupPaymentDetails unset. The direct debit path fills both texts.
            if(this.IsFromOneOffPaymentScreen)
            {
                this.UpdateOneOffPaymentDetails();    
            }
            else
            {
                this.UpdateDirectDebitDetails();
                this.UpdateCatchupPaymentDetails();
            }

            this.UpdateAnalyticsContextData();
        }

        /// <summary>
        /// The cache expiry and the membership refresh are awaited one after the other, and only
        /// then is HomeItemsChangedMessage sent, with this view model as the sender.
        /// </summary>
        private async Task RefreshPaymentsAsync()
        {
            await this.coverMembershipService.Value.ExpirePaymentsInfoCacheAsync();
            await this.membershipService.Value.RefreshCurrentMembershipAsync();
            this.messenger.Value.Send(new HomeItemsChangedMessage(this));
        }

        /// <summary>
        /// Logs the continue CTA that matches the origin, then navigates. Feedback is initialised
        /// after navigation has been requested, so the two do not run in the reverse order.
        /// </summary>
        private async void Confirm()
        {
            if(this.IsFromOneOffPaymentScreen)
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentConfirmationContinueCta, null, false, false, null);
            }
            else
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.DirectDebitConfirmationContinueCta, null, false, false, null);
            }

            this.navigationService.Value.NavigateTo(ResourceStrings.GetString(9092));
            // Nothing follows this await in Confirm, so ConfigureAwait(false) only affects where
            // InitialiseFeedbackAsync resumes.
            await this.InitialiseFeedbackAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing unless the flow is one-off or a catchup price was loaded. The custom
        /// parameters are set when the SDK result is null or carries code 10030 or 10032; any other
        /// code skips them.
        /// </summary>
        private async Task InitialiseFeedbackAsync()
        {
            if(this.IsFromOneOffPaymentScreen || this.HasCatchupPaymentEnabled)
            {
                var result = await this.feedbackService.Value.InitialiseObvetraSdkAsync();
                if(result == null || result.Code == 10030 || result.Code == 10032)
                {
                    // The page value depends on the origin: one-off or direct debit. The function
                    // value is the same for both.
                    this.feedbackService.Value.SetCustomParameter(this.feedbackService.Value.GetPageKey(), this.IsFromOneOffPaymentScreen? this.feedbackService.Value.GetValueForPageOneoff() : this.feedbackService.Value.GetValueForPageDirectDebit(), true);
                    this.feedbackService.Value.SetCustomParameter(this.feedbackService.Value.GetFunctionKey(), this.feedbackService.Value.GetFunctionValueForPaymentsPage(), true);   
                }
            }
        }

        /// <summary>
        /// The page value passed to ShowFormAsync uses the confirmation variants, which differ from
        /// the page values set in InitialiseFeedbackAsync.
        /// </summary>
        private async void ShowFeedback()
        {
            if(this.IsFromOneOffPaymentScreen)
            {
                 this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentConfirmationProvideFeedbackCta, null, false, false, null);
            }
            else
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.DirectDebitConfirmationProvideFeedbackCta, null, false, false, null);
            }

            await this.feedbackService.Value.ShowFormAsync(true, null, this.IsFromOneOffPaymentScreen? this.feedbackService.Value.GetValueForPageOneoffConfirmation() : this.feedbackService.Value.GetValueForPageDirectDebitConfirmation());
        }

        private void GoBackHome()
        {
            this.navigationService.Value.NavigateTo(ResourceStrings.GetString(8998));
        }

        private void OpenOneOffPayment()
        {
            // Passes the catchup price as the navigation parameter. It is null when the model had
            // no catchup price.
            this.navigationService.Value.NavigateTo(ResourceStrings.GetString(9061), this.catchupPaymentPrice);
        }

        /// <summary>
        /// For a bank account, the setup label is filled with the method text, the account name and
        /// the masked account number. For any other payment method, the instant label is used with
        /// the card type and the masked card number.
        /// </summary>
        private void UpdateDirectDebitDetails()
        {
            this.DirectDebitDetails = this.paymentMethod == FlowStep.BankAccount ?
                                          string.Format(AppResources.PaymentConfirmationSetupLabel, this.paymentMethodText, this.accountName, this.maskedAccountNumber) :
                                          string.Format(AppResources.PaymentConfirmationSetupInstantLabel, this.paymentMethodText, this.cardTypeText, this.cardNumberMasked);
        }

        /// <summary>
        /// HasCatchupPaymentEnabled is set first, and StatusMessage and the analytics list depend
        /// on it. The nested conditional picks a label in three steps: bank account or card, then
        /// error or success, then whether datePaidTo is set. On success with a paid-to date, the
        /// withdrawn label also receives that date. On error, only the amount is passed, to the
        /// provider error description if hasPaymentProviderError is set and to the catchup error
        /// description otherwise.
        /// </summary>
        private void UpdateCatchupPaymentDetails()
        {
            this.HasCatchupPaymentEnabled = this.catchupPaymentPrice.HasValue;

            // The text is built even when there is no catchup price. For example, a bank account
            // with no error, no datePaidTo and a null price gives PaymentConfirmationCatchupLabel
            // with a null amount argument, which string.Format renders as empty.
            this.CatchupPaymentDetails = this.paymentMethod == FlowStep.BankAccount ?
                                             !this.HasCatchupPaymentError?
                                                 this.datePaidTo.HasValue?
                                                     string.Format(AppResources.PaymentConfirmationCatchupWithdrawnLabel, this.catchupPaymentPrice.HasValue ? CurrencyExtensions.ToCurrencyForUnit(this.catchupPaymentPrice.Value, UnitType.Dollar) : null, this.paymentMethodText, this.accountName, this.maskedAccountNumber, this.dateFormatter.Value.FormatDate(this.datePaidTo.Value.Date, DateFormat2.Numeric)) :
                                                     string.Format(AppResources.PaymentConfirmationCatchupLabel, this.catchupPaymentPrice.HasValue ? CurrencyExtensions.ToCurrencyForUnit(this.catchupPaymentPrice.Value, UnitType.Dollar) : null, this.paymentMethodText, this.accountName, this.maskedAccountNumber) :
                                                     string.Format(this.hasPaymentProviderError? AppResources.PaymentConfirmationPaymentProviderErrorDescriptionLabel : AppResources.PaymentConfirmationCatchupErrorDescriptionLabel, this.catchupPaymentPrice.HasValue ? CurrencyExtensions.ToCurrencyForUnit(this.catchupPaymentPrice.Value, UnitType.Dollar) : null) :
                                             !this.HasCatchupPaymentError?
                                                 this.datePaidTo.HasValue?
                                                     string.Format(AppResources.PaymentConfirmationCatchupWithdrawnLabel, this.catchupPaymentPrice.HasValue ? CurrencyExtensions.ToCurrencyForUnit(this.catchupPaymentPrice.Value, UnitType.Dollar) : null, this.paymentMethodText, this.cardTypeText, this.cardNumberMasked, this.dateFormatter.Value.FormatDate(this.datePaidTo.Value.Date, DateFormat2.Numeric)) :
                                                     string.Format(AppResources.PaymentConfirmationCatchupInstantLabel, this.catchupPaymentPrice.HasValue ? CurrencyExtensions.ToCurrencyForUnit(this.catchupPaymentPrice.Value, UnitType.Dollar) : null, this.paymentMethodText, this.cardTypeText, this.cardNumberMasked) :
                                                     string.Format(this.hasPaymentProviderError? AppResources.PaymentConfirmationPaymentProviderErrorDescriptionLabel : AppResources.PaymentConfirmationCatchupErrorDescriptionLabel, this.catchupPaymentPrice.HasValue ? CurrencyExtensions.ToCurrencyForUnit(this.catchupPaymentPrice.Value, UnitType.Dollar) : null);
        }

        /// <summary>
        /// Mirrors UpdateDirectDebitDetails but uses the one-off labels. It also sets
        /// HasCatchupPaymentEnabled, because the one-off path skips UpdateCatchupPaymentDetails.
        /// </summary>
        private void UpdateOneOffPaymentDetails()
        {
            this.HasCatchupPaymentEnabled = this.catchupPaymentPrice.HasValue;

            this.DirectDebitDetails = this.paymentMethod == FlowStep.BankAccount ?
                                          string.Format(AppResources.PaymentConfirmationOneOffSetupLabel, this.paymentMethodText, this.accountName, this.maskedAccountNumber) :
                                          string.Format(AppResources.PaymentConfirmationOneOffSetupInstantLabel, this.paymentMethodText, this.cardTypeText, this.cardNumberMasked);
        }

        /// <summary>
        /// A new list is built on each LoadModel, so context from an earlier load does not carry
        /// over. It always holds the payment method entry and adds the catchup entry only when a
        /// catchup price was loaded.
        /// </summary>
        private void UpdateAnalyticsContextData()
        {
            this.AnalyticsContextData = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.PaymentMethodContextKey, this.paymentMethodText) };
            if(this.HasCatchupPaymentEnabled)
            {
                this.AnalyticsContextData.Add(new KeyValuePair<string, string>(AnalyticsEvents.CatchupPaymentContextKey, AnalyticsEvents.CatchupPaymentContextValue));
            }
        }
    }
}
