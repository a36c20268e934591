/*
 * Runs a two-tab payment screen with a bank-account form and a credit-card form. The constructor
 * builds both form view models from one shared set of lazily resolved services. Tab titles are
 * listed in the same order as the indices handled when the tab changes. Each tab switch calls the
 * validation routine of both forms, then registers rules only for the selected form. A JSON-mapped
 * card summary type is also defined here.
 */
using System;
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Newtonsoft.Json;

namespace App.Claims
{
    public class PaymentTabsViewModel<T> : TabbedViewModelBase<T> where T : ValidatableModel<T>
    {
        /// <summary>
        /// Both forms are created once in the constructor and kept for the view model's lifetime,
        /// so switching tabs keeps whatever the user entered.
        /// </summary>
        private readonly DirectDebitViewModel _bankAccountViewModel;
        private readonly CreditCardViewModel2 _creditCardViewModel;
        public DirectDebitViewModel BankAccountViewModel => _bankAccountViewModel;
        public CreditCardViewModel2 CreditCardViewModel => _creditCardViewModel;


        public PaymentTabsViewModel(
        Lazy<IPaymentService> paymentService,
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IExceptionLogger> exceptionLogger,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<INavigationService> navigationService,
        Lazy<IDeviceService> deviceService,
        Lazy<ICreditCardValidator> creditCardValidator,
        Lazy<IStorageService> storageService)
        {
            this._bankAccountViewModel = new DirectDebitViewModel(
            exceptionLogger,
            mainThreadDispatcher,
            paymentService,
            userFeedbackService,
            deviceService,
            analyticsService
            );

            this._creditCardViewModel = new CreditCardViewModel2(
                userFeedbackService,
                deviceService,
                creditCardValidator,
                analyticsService,
                storageService,
                mainThreadDispatcher,
                navigationService,
                paymentService);
        }

        /// <summary>
        /// Index 0 is the bank-account tab and index 1 is the credit-card tab, matching the switch
        /// cases below. A new list is built on every read.
        /// </summary>
        public override List<string> TabTitles => new List<string>() { AppResources.BankAccountTabTitle, AppResources.CreditCardTabTitle };

        /// <summary>
        /// For example, selecting index 1 calls both validation methods and then registers the
        /// credit-card rules. Any index other than 0 or 1 gets only the first two calls.
        /// </summary>
        protected override void SelectedTabIndexChanged()
        {
            this._bankAccountViewModel?.ReevaluateValidation();
            this._creditCardViewModel?.RunValidation();

            switch (this.SelectedTabIndex)
            {
                case 0:
                    this._bankAccountViewModel?.AddValidationRules();
                    break;
                case 1:
                    this._creditCardViewModel?.RegisterValidationRules();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Newtonsoft.Json maps the JSON names given in the attributes rather than the property names,
    /// so "lastFourDigits" fills CreditCardLastFourDigits.
    /// </summary>
    public sealed class CardDetails
    {
        [JsonProperty(PropertyName = "secureTransactionToken")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "cardHolderName")]
        public string CardholderName { get; set; }

        [JsonProperty(PropertyName = "lastFourDigits")]
        public string CreditCardLastFourDigits { get; set; }

        [JsonProperty(PropertyName = "expiryDate")]
        public string CardExpiry { get; set; }

        [JsonProperty(PropertyName = "creditCardBrand")]
        public string CardType { get; set; }
    }
}
