/*
 * View model for the screen shown after a payment, with text for either a one-off payment or a
 * direct debit setup with an optional catchup payment. The constructor starts a background task
 * that expires cached payments info, refreshes the current membership, then sends an AlertWrapper
 * message. LoadConfirmation must be called with a PaymentDetails6 before the text properties hold
 * anything: it copies the model's fields, then builds display text and analytics context from
 * them. The commands log an analytics event chosen by IsFromOneOffPaymentScreen and then navigate
 * or open the rating form; the confirmation command also initialises the rating SDK afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
	public sealed class PaymentConfirmationViewModel : ViewModelBase
	{
		public const string ConfirmationPageKey = "payment.confirmation";
		/// <summary>
		/// Each dependency is wrapped in Lazy, so it is resolved only on its first .Value access;
		/// note that contractBeneficiaryService holds the payment service and configurationService
		/// the membership session.
		/// </summary>
		private readonly Lazy<IDateFormatter> cultureFormatters;
		private readonly Lazy<IBackstackNavigationService> navigationService;
		private readonly Lazy<IMembershipSession> configurationService;
		private readonly Lazy<IPaymentService> contractBeneficiaryService;
		private readonly Lazy<IAnalyticsService> analyticsService;
		private readonly Lazy<IMessenger> messenger;
		private readonly Lazy<IObvetraSurvey> ratingService;

		/// <summary>
		/// Plain fields filled only by LoadConfirmation and read by the Generate methods; unlike
		/// the properties backed by the fields below, changing them raises no change notification.
		/// </summary>
		private string AccountName;
		private string AccountNumberFormatted;
		private ConfigSource PaymentMethod;
		private string PaymentMethodText;
		private string CardTypeText;
		private string CardNumberMasked;
		/// <summary>
		/// Null means there is no catchup payment; this drives HasCatchupPaymentEnabled, the extra
		/// analytics entry and the argument passed to the one-off payment form.
		/// </summary>
		private decimal? CatchupPaymentPrice;
		private bool HasPaymentProviderError;

		private string dateProcessed;
		private string nextDirectDebitDate;
		private string directDebitDetails;
		private string catchupPaymentDetails;
		private bool hasCatchupPaymentEnabled;
		private bool hasCatchupPaymentError;
		private bool isFromOneOffPaymentScreen;
		private DateTime? DatePaidTo;

		/// <summary>
		/// Each command is created on first access through ??= and the same instance is returned
		/// afterwards.
		/// </summary>
		private RelayCommand confirmationCommand;
		private RelayCommand feedbackCommand;
		private RelayCommand goBackHomeCommand;
		private RelayCommand oneOffPaymentCommand;

		private PaymentDetails6 paymentConfirmationModel;
		private List<KeyValuePair<string, string>> analyticsContextData;

		public PaymentConfirmationViewModel(
			Lazy<IDateFormatter> cultureFormattersLazy,
			Lazy<IBackstackNavigationService> navigationServiceLazy,
			Lazy<IMembershipSession> configurationServiceLazy,
			Lazy<IPaymentService> contractBeneficiaryServiceLazy,
			Lazy<IAnalyticsService> analyticsServiceLazy,
			Lazy<IMessenger> messengerLazy,
			Lazy<IObvetraSurvey> ratingServiceLazy)
		{
			this.cultureFormatters = cultureFormattersLazy;
			this.contractBeneficiaryService = contractBeneficiaryServiceLazy;
			this.configurationService = configurationServiceLazy;
			this.navigationService = navigationServiceLazy;
			this.analyticsService = analyticsServiceLazy;
			this.messenger = messengerLazy;
			this.ratingService = ratingServiceLazy;

			// Fire-and-forget: the task runs on the thread pool alongside LoadConfirmation, so
			// nothing orders its completion against the screen's loading, and its result is never
			// awaited.
			_ = Task.Run(this.expirePaymentsInfoCacheAsync);
		}

		public RelayCommand ConfirmationCommand => this.confirmationCommand ??= new RelayCommand(async () =>
			{
				if (this.IsFromOneOffPaymentScreen)
				{
					this.analyticsService.Value.LogEvent(StringTable.Text289, null, false, false, null);
				}
				else
				{
					this.analyticsService.Value.LogEvent(StringTable.Text308, null, false, false, null);
				}

				// Navigation is issued before the rating SDK setup is awaited, so leaving the
				// screen does not wait on that setup.
				this.navigationService.Value.NavigateTo(ViewModelLocator.Dashboard);

				await this.InitialiseObvetraAsync();
			});

		public RelayCommand FeedbackCommand => this.feedbackCommand ??= new RelayCommand(async () =>
		{
			if (this.IsFromOneOffPaymentScreen)
			{
				this.analyticsService.Value.LogEvent(StringTable.Text290, null, false, false, null);
			}
			else
			{
				this.analyticsService.Value.LogEvent(StringTable.Text309, null, false, false, null);
			}

			// The page name passed to the form comes from the same one-off versus direct debit
			// split as the logged event.
			await this.ratingService.Value
				.ShowFormAsync(
					showAlertOnError: true,
					formId: null,
					pageName: this.IsFromOneOffPaymentScreen ?
					this.ratingService.Value.GetValueForPageOneoffConfirmation() :
					this.ratingService.Value.GetValueForPageDirectDebitConfirmation());
		});

		public RelayCommand GoBackHomeCommand => this.goBackHomeCommand ??= new RelayCommand(() =>
			this.navigationService.Value.NavigateTo(ViewModelLocator.Payments));

		public RelayCommand OneOffPaymentCommand => this.oneOffPaymentCommand ??= new RelayCommand(() =>
			this.navigationService.Value.NavigateTo(ViewModelLocator.OneOffPaymentForm, this.CatchupPaymentPrice));

		public string StatusMessage
		{
			// The catchup error label wins on both paths; only the success text differs, e.g.
			// one-off with no error gives the one-off successful label, direct debit with no error
			// the general successful label.
			get => this.IsFromOneOffPaymentScreen ?
					this.HasCatchupPaymentError ? AppResources.PaymentConfirmationCatchupErrorLabel :
											      AppResources.PaymentConfirmationOneOffSuccessfulLabel :
					this.HasCatchupPaymentError ? AppResources.PaymentConfirmationCatchupErrorLabel :
												  AppResources.PaymentConfirmationSuccessfulLabel;
		}

		public string DateProcessed
		{
			get => this.dateProcessed;
			private set => this.SetProperty(ref this.dateProcessed, value);
		}

		public string NextDirectDebitDate
		{
			get => this.nextDirectDebitDate;
			private set => this.SetProperty(ref this.nextDirectDebitDate, value);
		}

		public string DirectDebitDetails
		{
			get => this.directDebitDetails;
			private set => this.SetProperty(ref this.directDebitDetails, value);
		}

		public string CatchupPaymentDetails
		{
			get => this.catchupPaymentDetails;
			private set => this.SetProperty(ref this.catchupPaymentDetails, value);
		}

		public bool HasCatchupPaymentEnabled
		{
			get => this.hasCatchupPaymentEnabled;
			private set => this.SetProperty(ref this.hasCatchupPaymentEnabled, value);
		}

		public bool HasCatchupPaymentError
		{
			get => this.hasCatchupPaymentError;
			private set => this.SetProperty(ref this.hasCatchupPaymentError, value);
		}

		public bool IsFromOneOffPaymentScreen
		{
			get => this.isFromOneOffPaymentScreen;
			private set => this.SetProperty(ref this.isFromOneOffPaymentScreen, value);
		}

		public PaymentDetails6 PaymentConfirmationModel
		{
			get => this.paymentConfirmationModel;
			// Unlike the other settable properties, this setter and the one below assign the field
			// directly without raising a change notification.
			private set => this.paymentConfirmationModel = value;
		}

		public List<KeyValuePair<string, string>> AnalyticsContextData
		{
			get => this.analyticsContextData;
			private set => this.analyticsContextData = value;
		}

		/// <summary>
		/// Every field must be copied before the Generate methods run, since they read those fields
		/// rather than the model. DateProcessed uses the compact date format while
		/// NextDirectDebitDate uses the ISO format.
		/// </summary>
		public void LoadConfirmation(PaymentDetails6 paymentConfirmationModel)
		{
			this.PaymentConfirmationModel = paymentConfirmationModel;
			this.AccountName = paymentConfirmationModel.AccountName;
			this.AccountNumberFormatted = MaskingHelpers.MaskAccountNumber(paymentConfirmationModel.AccountNumber);
			this.DateProcessed = this.cultureFormatters.Value.FormatDate(paymentConfirmationModel.DateProcessed, DateFormat2.Compact);
			this.PaymentMethod = paymentConfirmationModel.PaymentMethod;
			this.PaymentMethodText = paymentConfirmationModel.PaymentMethodText;
			this.NextDirectDebitDate = this.cultureFormatters.Value.FormatDate(paymentConfirmationModel.NextDirectDebitDate, DateFormat2.Iso);
			this.CardTypeText = paymentConfirmationModel.CardTypeText;
			this.CardNumberMasked = paymentConfirmationModel.CardNumberMasked;
			this.CatchupPaymentPrice = paymentConfirmationModel.CatchupPaymentPrice;
			this.DatePaidTo = paymentConfirmationModel.DatePaidTo;
			this.HasCatchupPaymentError = paymentConfirmationModel.HasCatchupPaymentError;
			this.HasPaymentProviderError = paymentConfirmationModel.HasPaymentProviderError;
			this.IsFromOneOffPaymentScreen = paymentConfirmationModel.IsFromOneOffScreen;

			// The one-off path never sets CatchupPaymentDetails, so a value from an earlier load
			// on the same instance stays in place.
			if (this.IsFromOneOffPaymentScreen)
			{
				this.GenerateOneOffTextData();
			}
			else
			{
				this.GenerateDirectDebitTextData();
				this.GenerateCatchupPaymentTextData();
			}

			// Runs on both paths, so the analytics list always matches the most recent model.
			this.GenerateAnalyticsData();
		}

		/// <summary>
		/// Runs only for one-off payments or when a catchup price exists; otherwise the SDK is not
		/// initialised at all.
		/// </summary>
		private async Task InitialiseObvetraAsync()
		{
			// Check for catchup payment enabled and if the popup is from the one off screen
			if (this.IsFromOneOffPaymentScreen || this.HasCatchupPaymentEnabled)
			{
				var userProfileResponse = await this.ratingService.Value.InitialiseObvetraSdkAsync();

				// A null response, or one carrying neither of the two checked service codes,
				// leaves the custom parameters unset.
				if (userProfileResponse != null
					&& (userProfileResponse.ServiceCode == 10030
					|| userProfileResponse.ServiceCode == 10032))
				{
					// Both parameters are set with persist: true; the page value follows the
					// one-off versus direct debit split and the function value is always the
					// payments page value.
					this.ratingService.Value.SetCustomParameter(
											 this.ratingService.Value.GetPageKey(),
											 this.IsFromOneOffPaymentScreen ?
											 this.ratingService.Value.GetValueForPageOneoff() :
											 this.ratingService.Value.GetValueForPageDirectDebit(),
											  persist: true);
					this.ratingService.Value.SetCustomParameter(
											 this.ratingService.Value.GetFunctionKey(),
											 this.ratingService.Value.GetFunctionValueForPaymentsPage(),
											 persist: true);
				}
			}
		}

		/// <summary>
		/// The steps are awaited in order, so the membership refresh starts only after the cache
		/// has been expired, and the message is sent only after both have completed.
		/// </summary>
		private async Task expirePaymentsInfoCacheAsync()
		{
			await this.contractBeneficiaryService.Value.ExpirePaymentsInfoCacheAsync();

			await this.configurationService.Value.RefreshCurrentMembershipAsync();

			this.messenger.Value.Send<AlertWrapper>(new AlertWrapper(this));
		}

		private void GenerateOneOffTextData()
		{
			// The one-off path sets the catchup flag here because GenerateCatchupPaymentTextData
			// is not called on this path.
			this.HasCatchupPaymentEnabled = this.CatchupPaymentPrice.HasValue;

			// Account debit shows the account name and masked account number; any other payment
			// method shows the card type and masked card number instead.
			if (this.PaymentMethod == ConfigSource.AccountDebit)
			{
				this.DirectDebitDetails = string.Format(
											AppResources.PaymentConfirmationOneOffSetupLabel,
											this.PaymentMethodText,
											this.AccountName,
											this.AccountNumberFormatted);
			}
			else
			{
				this.DirectDebitDetails = string.Format(
											AppResources.PaymentConfirmationOneOffSetupInstantLabel,
											this.PaymentMethodText,
											this.CardTypeText,
											this.CardNumberMasked);
			}
		}

		private void GenerateDirectDebitTextData()
		{
			if (this.PaymentMethod == ConfigSource.AccountDebit)
			{
				this.DirectDebitDetails = string.Format(
											AppResources.PaymentConfirmationSetupLabel,
											this.PaymentMethodText,
											this.AccountName,
											this.AccountNumberFormatted);
			}
			else
			{
				this.DirectDebitDetails = string.Format(
											AppResources.PaymentConfirmationSetupInstantLabel,
											this.PaymentMethodText,
											this.CardTypeText,
											this.CardNumberMasked);
			}
		}

		private void GenerateCatchupPaymentTextData()
		{
			// Set before any text is built, so the flag is correct even when the price is null and
			// the text below carries no amount.
			this.HasCatchupPaymentEnabled = this.CatchupPaymentPrice.HasValue;

			// Card-style payment methods; the account debit branch below mirrors this one but
			// passes account name and masked account number.
			if (this.PaymentMethod != ConfigSource.AccountDebit)
			{
				if (!this.HasCatchupPaymentError)
				{
					// With a paid-to date the withdrawn label is used and the date's day is
					// formatted in ISO form; without one the instant label is used. A null
					// CatchupPaymentPrice gives a null amount, which string.Format renders as
					// empty text.
					this.CatchupPaymentDetails = this.DatePaidTo.HasValue
						? string.Format(
								AppResources.PaymentConfirmationCatchupWithdrawnLabel,
								this.CatchupPaymentPrice?.ToClaimUnitText(UnitType.Dollar),
								this.PaymentMethodText,
								this.CardTypeText,
								this.CardNumberMasked,
								this.cultureFormatters.Value.FormatDate(this.DatePaidTo.Value.Date, DateFormat2.Iso))
						: string.Format(
								AppResources.PaymentConfirmationCatchupInstantLabel,
								this.CatchupPaymentPrice?.ToClaimUnitText(UnitType.Dollar),
								this.PaymentMethodText,
								this.CardTypeText,
								this.CardNumberMasked);
				}
				else
				{
					// A payment provider error picks the provider description, otherwise the
					// general catchup error description; only the amount is formatted into either.
					var errorDescription = this.HasPaymentProviderError ?
											AppResources.PaymentConfirmationPaymentProviderErrorDescriptionLabel :
											AppResources.PaymentConfirmationCatchupErrorDescriptionLabel;
					this.CatchupPaymentDetails = string.Format(errorDescription, this.CatchupPaymentPrice?.ToClaimUnitText(UnitType.Dollar));
				}
			}
			else
			{
				if (!this.HasCatchupPaymentError)
				{
					// The withdrawn label is shared with the card branch; only the
					// instant-versus-plain catchup label for the no-date case differs.
					this.CatchupPaymentDetails = this.DatePaidTo.HasValue
						? string.Format(
								AppResources.PaymentConfirmationCatchupWithdrawnLabel,
								this.CatchupPaymentPrice?.ToClaimUnitText(UnitType.Dollar),
								this.PaymentMethodText,
								this.AccountName,
								this.AccountNumberFormatted,
								this.cultureFormatters.Value.FormatDate(this.DatePaidTo.Value.Date, DateFormat2.Iso))
						: string.Format(
								AppResources.PaymentConfirmationCatchupLabel,
								this.CatchupPaymentPrice?.ToClaimUnitText(UnitType.Dollar),
								this.PaymentMethodText,
								this.AccountName,
								this.AccountNumberFormatted);
				}
				else
				{
					var errorDescription = this.HasPaymentProviderError ?
											AppResources.PaymentConfirmationPaymentProviderErrorDescriptionLabel :
											AppResources.PaymentConfirmationCatchupErrorDescriptionLabel;
					this.CatchupPaymentDetails = string.Format(errorDescription, this.CatchupPaymentPrice?.ToClaimUnitText(UnitType.Dollar));
				}
			}
		}

		private void GenerateAnalyticsData()
		{
			// A new list replaces any earlier one, so entries never accumulate across repeated
			// loads; the first entry always holds the payment method text.
			this.AnalyticsContextData = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(StringTable.Text272, this.PaymentMethodText),
			};

			// The second entry is added only when a catchup price exists, so the list has one
			// entry or two.
			if (this.CatchupPaymentPrice != null)
			{
				this.AnalyticsContextData.Add(new KeyValuePair<string, string>(StringTable.Text019, StringTable.Text317));
			}
		}
	}
}
