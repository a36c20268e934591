/*
 * Backs a payment details page. On construction it loads the current payment and direct debit
 * details in the background and fills bindable text for the amount, date, frequency, account and
 * accessibility labels. It then shows either a pending-payment banner or an arrears banner. The
 * arrears check reads the in-arrears flag that the details step stored, so it must run after that
 * step. The command actions share an isLoading flag that drops taps while one is running, and an
 * isPendingPaymentDialogShown flag so only one pending-payment dialog is open at a time. Analytics
 * events are logged at banners, dialogs and handled errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.GarvaRel.Droid.Constants;
using CommunityToolkit.Mvvm.Input;
using Refit;

namespace App.Claims
{
	public sealed class PaymentPageViewModel : ViewModelBase, INavigableHandler, IAccountActions
	{
		public const string PaymentOptionKey = "payment.option";

		private const string Hyphen = "-";
		/// <summary>
		/// Composite format used with PriceCultureInfo; C2 renders a currency value with two
		/// decimals, so a premium of 12.5 becomes 12.50 with that culture's currency symbol and
		/// placement.
		/// </summary>
		private const string PaymentFormat = "{0:C2}";
		/// <summary>
		/// Pause before the manage direct debit action navigates to the payment flow screen.
		/// </summary>
		private const int NavigationDelayMilliseconds = 200;

		/// <summary>
		/// Has one slot, so overlapping CheckPaymentAsync calls fetch and apply details one at a
		/// time.
		/// </summary>
		private readonly SemaphoreSlim checkPaymentSemaphore = new SemaphoreSlim(1);

		/// <summary>
		/// Resolved once for all instances so premium amounts are formatted the same regardless of
		/// the device culture.
		/// </summary>
		private static readonly CultureInfo PriceCultureInfo = CultureInfo.GetCultureInfo(NetworkRequestConstants.PriceCultureInfo);

		private readonly Lazy<IPaymentService> paymentService;
		private readonly Lazy<IPaymentApi> paymentApi;
		private readonly Lazy<IExceptionLogger> apiExceptionService;
		private readonly Lazy<INavigationService> navigationService;
		private readonly Lazy<IUserFeedbackService> dialogService;
		private readonly Lazy<IDateFormatter> dateTimeService;
		private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
		private readonly Lazy<IDeviceService> deviceService;
		private readonly Lazy<IMembershipSession> membershipSession;
		private readonly Lazy<IAnalyticsService> tealiumService;

		private string paymentAmount;
		private string paymentDate;
		private string paymentDateLabel;
		private string accountName;
		private string accountNumber;
		private string accountDetailLabel;
		private string paypalEmail;
		private string cardAccessibilityLabel;
		private string directDebitLinkLabel;
		private string directDebitAccessibilityLabel;
		private PaymentOptionType? paymentType;
		private PaymentOption paymentOption;
		private CardType? creditCardType;
		private string paymentFrequencyDisplayText;
		private bool hasDirectDebitSetup;
		private bool bannerVisibility;
		private bool pendingPaymentBannerVisibility;
		private string bannerMessageBody;
		private string bannerMessageTitle;
		private string bannerActionButtonTitle;
		/// <summary>
		/// Null until ApplyPaymentDetails reads the session; CheckInArrearsAsync treats null the
		/// same as false.
		/// </summary>
		private bool? isPaymentInArrears;
		private bool hideDirectDebitButton;
		/// <summary>
		/// Set while a command action runs; a second tap on any command action during that time
		/// returns immediately.
		/// </summary>
		private bool isLoading;
		/// <summary>
		/// Set when the pending-payment dialog opens and cleared by its callback, so repeated taps
		/// cannot stack dialogs.
		/// </summary>
		private bool isPendingPaymentDialogShown;
		private RelayCommand manageDirectDebitCommand;
		private RelayCommand oneOffLayoutPaymentCommand;
		private RelayCommand payNowCommand;
		private RelayCommand dismissCommand;

		public PaymentPageViewModel(
			Lazy<IPaymentService> paymentService,
			Lazy<IPaymentApi> paymentApi,
			Lazy<IExceptionLogger> apiExceptionService,
			Lazy<INavigationService> navigationService,
			Lazy<IUserFeedbackService> dialogService,
			Lazy<IDateFormatter> dateTimeService,
			Lazy<IMainThreadDispatcher> mainThreadDispatcher,
			Lazy<IDeviceService> deviceService,
			Lazy<IMembershipSession> membershipSession,
			Lazy<IAnalyticsService> tealiumService)
		{
			this.paymentService = paymentService;
			this.paymentApi = paymentApi;
			this.apiExceptionService = apiExceptionService;
			this.navigationService = navigationService;
			this.dialogService = dialogService;
			this.dateTimeService = dateTimeService;
			this.mainThreadDispatcher = mainThreadDispatcher;
			this.deviceService = deviceService;
			this.membershipSession = membershipSession;
			this.tealiumService = tealiumService;
			// Starts loading on a thread-pool thread without awaiting it, so the constructor
			// returns at once and the bound properties fill in later; the payment details step is
			// marshalled back to the main thread inside CheckPaymentAsync.
			_ = Task.Run(this.PaymentStatusFlowAsync);
		}

		public string NavigableKey => "PaymentDetailsViewModel";

		/// <summary>
		/// Returns a new one-element array on every read, naming the logged-in landing page.
		/// </summary>
		public IEnumerable<string> BackStack => new[]
		{
			NavigationKey.LoggedInLandingPage
		};

		/// <summary>
		/// Each command is created on first read and cached in its backing field, so bindings
		/// always receive the same instance.
		/// </summary>
		public RelayCommand ManageDirectDebitCommand => this.manageDirectDebitCommand ??= new RelayCommand(this.PerformManageDirectDebitCommandAction);

		public RelayCommand OneOffLayoutPaymentCommand => this.oneOffLayoutPaymentCommand ??= new RelayCommand(this.PerformOneOffLayoutPaymentCommandAction);

		public RelayCommand PayNowCommand => this.payNowCommand ??= new RelayCommand(this.PerformPayNowCommandAction);

		public RelayCommand DismissCommand => this.dismissCommand ??= new RelayCommand(this.PerformDismissCommandAction);

		public string PaymentAmount
		{
			get => this.paymentAmount;
			set => this.SetProperty(ref this.paymentAmount, value);
		}

		public bool HasDirectDebitSetup
		{
			get => this.hasDirectDebitSetup;
			set => this.SetProperty(ref this.hasDirectDebitSetup, value);
		}

		public string PaymentDate
		{
			get => this.paymentDate;
			set => this.SetProperty(ref this.paymentDate, value);
		}

		public string PaymentFrequencyDisplayText
		{
			get => this.paymentFrequencyDisplayText;
			set => this.SetProperty(ref this.paymentFrequencyDisplayText, value);
		}

		public string AccountName
		{
			get => this.accountName;
			private set => this.SetProperty(ref this.accountName, value);
		}

		public string AccountNumber
		{
			get => this.accountNumber;
			private set => this.SetProperty(ref this.accountNumber, value);
		}

		public string AccountDetailLabel
		{
			get => this.accountDetailLabel;
			set => this.SetProperty(ref this.accountDetailLabel, value);
		}

		public string CardAccessibilityLabel
		{
			get => this.cardAccessibilityLabel;
			private set => this.SetProperty(ref this.cardAccessibilityLabel, value);
		}

		public string DirectDebitAccessibilityLabel
		{
			get => this.directDebitAccessibilityLabel;
			private set => this.SetProperty(ref this.directDebitAccessibilityLabel, value);
		}

		public string DirectDebitLinkLabel
		{
			get => this.directDebitLinkLabel;
			private set => this.SetProperty(ref this.directDebitLinkLabel, value);
		}

		public string PaymentDateLabel
		{
			get => this.paymentDateLabel;
			private set => this.SetProperty(ref this.paymentDateLabel, value);
		}

		public PaymentOptionType? PaymentType
		{
			get => this.paymentType;
			set => this.SetProperty(ref this.paymentType, value);
		}

		public PaymentOption PaymentOption
		{
			get => this.paymentOption;
			private set => this.SetProperty(ref this.paymentOption, value);
		}

		public CardType? CreditCardType
		{
			get => this.creditCardType;
			set => this.SetProperty(ref this.creditCardType, value);
		}

		public bool BannerVisibility
		{
			get => this.bannerVisibility;
			private set => this.SetProperty(ref this.bannerVisibility, value);
		}

		public bool PendingPaymentBannerVisibility
		{
			get => this.pendingPaymentBannerVisibility;
			private set => this.SetProperty(ref this.pendingPaymentBannerVisibility, value);
		}

		public string BannerMessageBody
		{
			get => this.bannerMessageBody;
			private set => this.SetProperty(ref this.bannerMessageBody, value);
		}

		public string BannerMessageTitle
		{
			get => this.bannerMessageTitle;
			private set => this.SetProperty(ref this.bannerMessageTitle, value);
		}

		public string BannerActionButtonTitle
		{
			get => this.bannerActionButtonTitle;
			private set => this.SetProperty(ref this.bannerActionButtonTitle, value);
		}

		public bool HideDirectDebitButton
		{
			get => this.hideDirectDebitButton;
			private set => this.SetProperty(ref this.hideDirectDebitButton, value);
		}

		private async Task PaymentStatusFlowAsync()
		{
			// Placeholders shown until CheckPaymentAsync replaces them, and kept when the details
			// have no premium or usable dates.
			this.PaymentAmount = NetworkRequestConstants.NotApplicableValue;
			this.PaymentDate = NetworkRequestConstants.NotApplicableValue;
			// Must complete first because it sets isPaymentInArrears, which CheckInArrearsAsync
			// reads below.
			await this.CheckPaymentAsync();

			var transactions = await this.paymentService.Value.GetPendingSinglePaymentTransactionsAsync();
			// With no pending single payments the arrears banner may be shown; when some exist,
			// the pending banner takes priority and the arrears check is skipped.
			if (EnumerableExtensions.IsNullOrEmpty(transactions))
			{
				await this.CheckInArrearsAsync();
				return;
			}

			// Only the first pending transaction is reported in the banner.
			this.UpdatePendingPayment(transactions.FirstOrDefault());
		}

		private void UpdatePendingPayment(StatusResponse pendingPayment)
		{
			string amountToPay;
			string nextDDDate;
			// The amount is converted to decimal and rendered as dollar text; a missing payment
			// date leaves the date slot in the banner text empty.
			amountToPay = DecimalExtensions.ToClaimUnitText(Convert.ToDecimal(pendingPayment.Amount), UnitType.Dollar);

			nextDDDate = pendingPayment.PaymentDate == null ? string.Empty : this.dateTimeService.Value.FormatDate((DateTime)pendingPayment.PaymentDate, DateFormat2.Iso);

			this.BannerMessageBody = $"{string.Format(AppResources.PendingPaymentBannerDescription, amountToPay, nextDDDate)}";
			this.BannerMessageTitle = AppResources.PendingPaymentBannerTitle;
			this.PendingPaymentBannerVisibility = true;
			// Logs one analytics event with a single key-value pair each time this banner is
			// shown.
			this.tealiumService.Value.LogEvent(StringTable.Text322, new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text316),
			});
		}

		private async Task CheckPaymentAsync()
		{
			try
			{
				// The wait indicator is shown before taking the semaphore, and the finally block
				// releases the semaphore and dismisses the indicator even when a fetch or the
				// apply step throws; the exception still reaches the caller.
				await this.dialogService.Value.ShowWaitAsync();
				await this.checkPaymentSemaphore.WaitAsync();
				PaymentDetails3 paymentDetails = await this.paymentService.Value.GetCurrentPaymentDetailsAsync();
				PaymentDetails2 directDebitPaymentDetails = await this.paymentService.Value.GetCurrentDirectDebitDetailsAsync();
				await this.ApplyPaymentDetailsAsync(paymentDetails, directDebitPaymentDetails);
			}
			finally
			{
				this.checkPaymentSemaphore.Release();
				await this.dialogService.Value.DismissWaitAsync();
			}
		}

		private async Task ApplyPaymentDetailsAsync(PaymentDetails3 paymentDetails, PaymentDetails2 directDebitPaymentDetails)
		{
			// Property setters raise binding notifications, so the apply step runs on the main
			// thread while the caller is on a background thread.
			await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.ApplyPaymentDetails(paymentDetails, directDebitPaymentDetails));
		}

		private void ApplyPaymentDetails(PaymentDetails3 paymentDetails, PaymentDetails2 directDebitPaymentDetails)
		{
			// Missing direct debit details or a missing type fall back to AdjustmentBalance, so
			// PaymentType is never null after this line.
			this.PaymentType = directDebitPaymentDetails?.PaymentType ?? PaymentOptionType.AdjustmentBalance;
			HasDirectDebitSetup = this.paymentService.Value.HasDirectDebitSetup();
			// Null details give the enum's default value.
			this.PaymentOption = paymentDetails?.PaymentOption ?? default;
			// Agent-branch payers get the cover expiry label and others the next payment label;
			// UpdatePaymentDate may overwrite this below.
			this.PaymentDateLabel = string.Format(this.PaymentOption == PaymentOption.AgentBranch ? AppResources.MainScreenCoverExpiry : AppResources.NextPaymentLabel);
			// Example: a PremiumAmount of 45 becomes 45.00 with the price culture's currency
			// symbol; null details or a null amount keep the not-applicable value.
			this.PaymentAmount = paymentDetails?.PremiumAmount != null ? string.Format(PriceCultureInfo, PaymentFormat, Convert.ToDecimal(paymentDetails.PremiumAmount)) : NetworkRequestConstants.NotApplicableValue;
			// Frequency, amount and date are set before the accessibility labels below, which
			// embed them.
			this.PaymentFrequencyDisplayText = this.GetPaymentFrequencyText(paymentDetails);
			this.UpdatePaymentDate(paymentDetails, directDebitPaymentDetails);

			this.isPaymentInArrears = this.membershipSession?.Value.IsInArrears;
			// HideDirectDebitButton changes only when the arrears flag is known and a paid-to date
			// exists, otherwise it keeps its previous value; it becomes true only for an
			// agent-branch payer in arrears whose paid-to date is already past in UTC.
			if (this.isPaymentInArrears.HasValue)
			{
				var nextPayDate = paymentDetails?.DatePaidTo;
				if (nextPayDate != null)
				{
					this.HideDirectDebitButton = this.isPaymentInArrears == true &&
												 this.PaymentOption == PaymentOption.AgentBranch &&
												 nextPayDate < DateTime.UtcNow;
				}
			}

			// With a direct debit, account details and both accessibility labels come from
			// UpdateAccountDetailsView; without one, only the card label is built here and the
			// direct debit label is a fixed message.
			if (this.HasDirectDebitSetup)
			{
				this.UpdateAccountDetailsView(directDebitPaymentDetails);
			}
			else
			{
				if (this.PaymentOption == PaymentOption.AgentBranch)
				{
					this.CardAccessibilityLabel = $"{AppResources.PaymentScheduleLabel}, {AppResources.MainScreenCoverExpiry}, {this.PaymentDate}";
				}
				else
				{
					this.CardAccessibilityLabel = $"{AppResources.PaymentScheduleLabel}, {this.PaymentFrequencyDisplayText}, {this.PaymentAmount}, {AppResources.NextPaymentLabel}, {this.PaymentDate}";
				}

				this.DirectDebitAccessibilityLabel = AppResources.PaymentMessageLabel;
			}
		}

		private string GetPaymentFrequencyText(PaymentDetails3 paymentDetails)
		{
			// Null details give an empty string; details without a frequency still yield the
			// premium format with an empty frequency.
			if (paymentDetails == null)
			{
				return string.Empty;
			}

			var frequency = paymentDetails.PaymentFrequency != null ? PaymentFrequencyExtensions.GetPaymentFrequencyLabel(paymentDetails.PaymentFrequency.Value) : string.Empty;
			return string.Format(AppResources.PremiumFormatLabel, frequency);
		}

		private void UpdateAccountDetailsView(PaymentDetails2 directDebitPaymentDetails)
		{
			// The link label is set even when PaymentType is null, which returns before any
			// account details or accessibility labels change.
			this.DirectDebitLinkLabel = AppResources.ManageDirectDebitLinkLabel;

			if (this.PaymentType is null)
			{
				return;
			}

			switch (this.PaymentType)
			{
				case PaymentOptionType.BankAccount:
					// Bank accounts show the name and masked number joined by a spaced hyphen;
					// missing details become empty strings before masking.
					this.AccountName = directDebitPaymentDetails?.BankAccount?.AccountName ?? string.Empty;
					this.AccountNumber = directDebitPaymentDetails?.BankAccount?.AccountNumber ?? string.Empty;
					this.AccountNumber = MaskingHelpers.MaskAccountNumber(this.AccountNumber);
					this.AccountDetailLabel = $"{this.AccountName} - {this.AccountNumber}";
					break;

				case PaymentOptionType.PayPal:
					// The email becomes the account detail label and is also kept in paypalEmail;
					// this branch leaves AccountName and AccountNumber untouched.
					this.AccountDetailLabel = this.paypalEmail = directDebitPaymentDetails.PayPal.EmailAddress;
					break;
				case PaymentOptionType.PaymentCard:
					// Passes CardNumberMasked through MaskSecret and leaves AccountName as
					// previously set, so the label combines that earlier name with the masked
					// number.
					this.AccountNumber = MaskingHelpers.MaskSecret(directDebitPaymentDetails?.CreditCard?.CardNumberMasked ?? string.Empty);
					this.CreditCardType = directDebitPaymentDetails?.CreditCard?.CardType;
					this.AccountDetailLabel = $"{this.AccountName} - {this.AccountNumber}";
					break;
				// Adjustment balance clears name and number but leaves AccountDetailLabel at its
				// previous value.
				case PaymentOptionType.AdjustmentBalance:
					this.AccountName = string.Empty;
					this.AccountNumber = string.Empty;
					break;
			}

			this.UpdateAccessibilityLabel();
		}

		private void UpdateAccessibilityLabel()
		{
			string cardType;
			if (this.PaymentOption == PaymentOption.AgentBranch)
			{
				this.CardAccessibilityLabel = $"{AppResources.PaymentScheduleLabel}, {AppResources.MainScreenCoverExpiry}, {this.PaymentDate}";
			}
			else
			{
				this.CardAccessibilityLabel = $"{AppResources.PaymentScheduleLabel}, {this.PaymentFrequencyDisplayText}, {this.PaymentAmount}, {AppResources.NextPaymentLabel}, {this.PaymentDate}";
			}

			// For cards the card type enum name is spoken, for other types the payment type name;
			// a null CreditCardType gives an empty string.
			cardType = this.PaymentType == PaymentOptionType.PaymentCard ? this.CreditCardType.ToString() : this.PaymentType.ToString();

			this.DirectDebitAccessibilityLabel = $"{AppResources.DirectDebitStatusLabel}, {AppResources.DirectDebitStatus}, {cardType}, {this.AccountDetailLabel}";
		}

		private void UpdatePaymentDate(PaymentDetails3 paymentDetails, PaymentDetails2 directDebitPaymentDetails)
		{
			// Picks one date from the next due date and the paid-to date; it stays null, shown as
			// not applicable, when details are null or only the due date exists.
			DateTime? paymentDate = null;
			if (paymentDetails is not null)
			{
				if (paymentDetails.NextPaymentDueDate != null && paymentDetails.DatePaidTo != null)
				{
					// Due after paid-to: the due date is shown, e.g. paid to the 10th and due the
					// 15th shows the 15th.
					if (paymentDetails.NextPaymentDueDate > paymentDetails.DatePaidTo)
					{
						paymentDate = paymentDetails.NextPaymentDueDate?.Date;
					}
					else if (paymentDetails.NextPaymentDueDate < paymentDetails.DatePaidTo)
					{
						// Due before paid-to: the label becomes next payment when direct debit
						// details exist, else cover expiry, and the due date is shown only if it
						// is today or later in local time, otherwise the paid-to date.
						this.PaymentDateLabel = string.Format(directDebitPaymentDetails is not null ? AppResources.NextPaymentLabel : AppResources.MainScreenCoverExpiry);
						paymentDate = paymentDetails.NextPaymentDueDate >= DateTime.Now.Date ? paymentDetails.NextPaymentDueDate : paymentDetails.DatePaidTo;
					}
					else
					{
						// Equal dates: direct debit details choose the due date, otherwise the
						// paid-to date.
						paymentDate = directDebitPaymentDetails is not null ? paymentDetails.NextPaymentDueDate?.Date : paymentDetails.DatePaidTo?.Date;
					}
				}
				else if (paymentDetails != null && paymentDetails.DatePaidTo != null)
				{
					// Only a paid-to date is present, so it is used.
					paymentDate = paymentDetails.DatePaidTo?.Date;
				}
			}

			this.PaymentDate = paymentDate is not null ? this.dateTimeService.Value.FormatDate(((DateTime)paymentDate).Date, DateFormat2.Iso) : NetworkRequestConstants.NotApplicableValue;
		}

		private async Task CheckInArrearsAsync()
		{
			// Relies on isPaymentInArrears set by ApplyPaymentDetails; false or null hides the
			// arrears banner and stops.
			if (this.isPaymentInArrears != true)
			{
				this.BannerVisibility = false;
				return;
			}

			AccountBalance arrearsDetails = null;
			try
			{
				// A failed fetch is logged to analytics with the exception message and to the
				// exception logger, then the banner is skipped without rethrowing.
				arrearsDetails = await this.paymentService.Value.GetArrearsDetailsAsync(null);
			}
			catch (Exception e)
			{
				this.tealiumService.Value.LogEvent(StringTable.Text319, new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>(StringTable.Text014, e.Message),
				});
				await this.apiExceptionService.Value.LogHandledExceptionAsync(e);
			}

			if (arrearsDetails == null)
			{
				return;
			}

			PaymentDetails3 paymentDetails = null;
			try
			{
				// Payment details are fetched again here for the paid-to date rather than reusing
				// the earlier result; a failure is handled the same way.
				paymentDetails = await this.paymentService.Value.GetCurrentPaymentDetailsAsync();
			}
			catch (Exception e)
			{
				this.tealiumService.Value.LogEvent(StringTable.Text319, new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>(StringTable.Text014, e.Message),
				});
				await this.apiExceptionService.Value.LogHandledExceptionAsync(e);
			}

			if (paymentDetails == null)
			{
				return;
			}

			var nextPayDate = paymentDetails.DatePaidTo;
			// The banner shows today's outstanding amount as dollar text and the paid-to date, or
			// an empty date when it is missing.
			var dueTodayAmount = DecimalExtensions.ToClaimUnitText(arrearsDetails.OutstandingAmountToday, UnitType.Dollar);
			var formattedPayDate = nextPayDate == null ? string.Empty : this.dateTimeService.Value.FormatDate(nextPayDate.Value.Date, DateFormat2.Iso);

			this.BannerMessageBody = $"{string.Format(AppResources.HomeScreenArrearsCoveredMessage, dueTodayAmount, formattedPayDate)}";
			this.BannerActionButtonTitle = AppResources.ArrearsCoveredPayNowLabel;
			this.BannerMessageTitle = AppResources.OutstandingBalanceLabel;
			this.BannerVisibility = true;
			this.tealiumService.Value.LogEvent(StringTable.Text318, new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text063),
			});
		}

		private async void PerformManageDirectDebitCommandAction()
		{
			// isLoading is reset on every exit path, including the offline check, the
			// pending-dialog returns and the catch block.
			if (this.isLoading)
			{
				return;
			}

			this.isLoading = true;
			if (!await this.deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
			{
				this.isLoading = false;
				return;
			}

			try
			{
				// Date validity is checked only when a direct debit exists; without one, the
				// pending-payment check is skipped and navigation proceeds.
				var isDirectDebitDateValid = this.HasDirectDebitSetup;
				if (isDirectDebitDateValid)
				{
					isDirectDebitDateValid = await this.paymentService.Value.CheckDptDateInPastAndNextDdDateInFutureAsync();
				}

				if (isDirectDebitDateValid)
				{
					var transactions = await this.paymentService.Value.GetPendingSinglePaymentTransactionsAsync();
					if (!EnumerableExtensions.IsNullOrEmpty(transactions))
					{
						// If a pending-payment dialog is already open the tap is dropped;
						// otherwise the dialog is shown and no navigation happens.
						if (this.isPendingPaymentDialogShown)
						{
							this.isLoading = false;
							return;
						}

						this.isPendingPaymentDialogShown = true;
						await this.ShowFailedPayment(false);
						this.isLoading = false;
						return;
					}
				}

				// Navigation is scheduled on the main thread and waits the short delay first.
				await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.NavigateAfterDelayAsync);
				this.isLoading = false;
			}
			catch (Exception e)
			{
				this.isLoading = false;
				// Any failure is logged and the user stays on this page.
				await this.apiExceptionService.Value.LogHandledExceptionAsync(e);
			}
		}

		private async void PerformOneOffLayoutPaymentCommandAction()
		{
			if (this.isLoading)
			{
				return;
			}

			this.isLoading = true;
			if (!await this.deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
			{
				this.isLoading = false;
				return;
			}

			try
			{
				// Pending single payments are checked before anything else and stop this flow
				// behind the dialog, as in the direct debit action.
				var transactions = await this.paymentService.Value.GetPendingSinglePaymentTransactionsAsync();
				if (!EnumerableExtensions.IsNullOrEmpty(transactions))
				{
					if (this.isPendingPaymentDialogShown)
					{
						this.isLoading = false;
						return;
					}

					this.isPendingPaymentDialogShown = true;
					await this.ShowFailedPayment(true);
					this.isLoading = false;
					return;
				}

				// When a direct debit exists and CheckUserDirectDebitDateInBetweenToday returns
				// true, the action ends with no navigation.
				var isValidDate = this.HasDirectDebitSetup;
				if (isValidDate)
				{
					isValidDate = await this.paymentService.Value.CheckUserDirectDebitDateInBetweenToday();
				}

				if (isValidDate)
				{
					this.isLoading = false;
					return;
				}

				SystemStatus paymentStatus = null;
				try
				{
					await this.dialogService.Value.ShowWaitAsync();
					// Only ApiException is caught here; other exceptions still run the finally
					// block and then reach the outer catch.
					paymentStatus = await this.paymentApi.Value.CheckPaymentSystemStatusAsync(CancellationToken.None);
				}
				catch (ApiException e)
				{
					await this.apiExceptionService.Value.LogHandledExceptionAsync(e);
				}
				finally
				{
					// Runs in finally so the wait indicator is dismissed and a destination chosen
					// whether or not the status call succeeded.
					var featureEnabled = await this.paymentService.Value.IsPaymentFeatureOnAsync();
					await this.dialogService.Value.DismissWaitAsync();

					// A live system with the feature on leads to direct debit management only if
					// the user's direct debit details pass their check, else nothing happens; a
					// failed or unavailable status or a disabled feature opens the one-off payment
					// screen.
					if (paymentStatus != null && paymentStatus.SystemAvailable && featureEnabled)
					{
						var validUserDirectDebit = await this.paymentService.Value.CheckUserDirectDebitDetailsAsync();
						if (validUserDirectDebit)
						{
							this.navigationService.Value.NavigateTo(NavigationKey.ManageDirectDebit);
						}
					}
					else
					{
						this.navigationService.Value.NavigateTo(NavigationKey.OneOffPaymentScreen);
					}
				}

				this.isLoading = false;
			}
			catch (Exception e)
			{
				this.isLoading = false;
				await this.apiExceptionService.Value.LogHandledExceptionAsync(e);
			}
		}

		private void PerformPayNowCommandAction()
		{
			// Logs an analytics event, then starts the one-off payment action; that action is
			// async void, so this returns before it finishes.
			this.tealiumService.Value.LogEvent(StringTable.Text321, null);
			this.PerformOneOffLayoutPaymentCommandAction();
		}

		private async void PerformDismissCommandAction()
		{
			// Dismissing the pending-payment banner hides it and runs the arrears check, which may
			// then show the arrears banner; otherwise the arrears banner is hidden.
			if (this.PendingPaymentBannerVisibility)
			{
				this.tealiumService.Value.LogEvent(StringTable.Text323, null);
				this.PendingPaymentBannerVisibility = false;
				await this.CheckInArrearsAsync();

				return;
			}

			this.tealiumService.Value.LogEvent(StringTable.Text320, null);
			this.BannerVisibility = false;
		}

		private async Task NavigateAfterDelayAsync()
		{
			await Task.Delay(NavigationDelayMilliseconds);
			// Passes HasDirectDebitSetup as the navigation parameter.
			this.navigationService.Value.NavigateTo(NavigationKey.PaymentFlowScreen, this.HasDirectDebitSetup);
		}

		private async Task ShowFailedPayment(bool isDisplayDueBanner = false)
		{
			// The flag only selects which analytics keys are logged, both when the dialog opens
			// and on a negative answer.
			this.tealiumService.Value.LogEvent(
				isDisplayDueBanner
				? StringTable.Text286
				: StringTable.Text324,
				null);

			await this.dialogService.Value.ShowMessage(
				AppResources.PendingPaymentDialogDescription,
				AppResources.PendingPaymentDialogTitle,
				AppResources.OkButton,
				AppResources.PaymentAssistanceMenuItem,
				actionName: success =>
				{
					// Cleared on any answer so a later tap can open the dialog again.
					this.isPendingPaymentDialogShown = false;
					// A false result logs an event and navigates to the payment flow screen; true
					// just closes the dialog.
					if (!success)
					{
						this.tealiumService.Value.LogEvent(
							isDisplayDueBanner
							? StringTable.Text287
							: StringTable.Text325,
							null);

						this.navigationService.Value.NavigateTo(NavigationKey.PaymentFlowScreen);
					}
				});
		}
	}
}
