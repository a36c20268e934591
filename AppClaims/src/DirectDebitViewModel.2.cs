/*
 * Backs the screen for setting up or changing a recurring direct debit by bank account or by card.
 * On construction it loads the current payment plan, debit dates and frequency options in the
 * background. It then tracks the chosen tab, frequency and next debit date, and builds a review
 * payload for the next page. Each change to NextDebitDate starts a background catch-up calculation
 * through CoverMembershipService; counters and a semaphore keep review blocked until every pending
 * save and calculation has finished. Several dialogs share one _isDialogShowing flag, so while one
 * of them is open the others are skipped.
 */
namespace App.Claims;

using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public sealed class DirectDebitViewModel : PaymentBaseViewModel<DirectDebitViewModel>
{
	#region Constants

	public const string DirectDebitUpliftKey = "payment.directdebit.uplift";
	private const decimal MinimumAmount = 0m;
	private const decimal MinimumAnnualAmount = 0m;
	private const string FrequencyPaymentsNull = "Frequency payments are null";
	private const string RccrCode = "RCCR";
	private const string UnprocessableEntity = "Unprocessable Entity";

	#endregion

	#region Fields

	private readonly Lazy<NavigationService> _navigationService;
	private readonly Lazy<ILoggingService> _loggingService;
	private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
	private readonly Lazy<CoverMembershipService> _paymentService;
	private readonly Lazy<IDateFormatter> _dateFormatter;
	private readonly Lazy<IExtendedDialogService> _dialogService;
	private readonly Lazy<IDeviceCapabilities> _deviceCapabilities;
	private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
	private readonly Lazy<CardValidationBase> _cardValidation;
	private readonly Lazy<IChatService> _chatService;
	/// <summary>
	/// Serialises frequency loading; LoadFrequencyOptionsAsync waits on it and releases it in its
	/// finally block.
	/// </summary>
	private readonly SemaphoreSlim _frequencySemaphore = new SemaphoreSlim(1);
	/// <summary>
	/// Lets only one catch-up calculation call the payment service at a time; later callers queue
	/// on WaitAsync.
	/// </summary>
	private readonly SemaphoreSlim _catchUpSemaphore = new SemaphoreSlim(1);

	/// <summary>
	/// Seeded from the payment service during initialisation; it picks between the "manage" and
	/// "setup" analytics event names throughout the class.
	/// </summary>
	private bool _hasDirectDebitSetup;
	/// <summary>
	/// Shared guard for the account-issue, pending-payment, technical-issues and unknown-frequency
	/// dialogs. Each sets it before showing and clears it from a dismissal path, so a second
	/// request made while one is open is dropped.
	/// </summary>
	private bool _isDialogShowing;
	private bool _isCatchUpPaymentEnabled;
	private bool _isNextDebitDateUpdating;
	/// <summary>
	/// Counts date saves still running; _isNextDebitDateUpdating is cleared only when this returns
	/// to zero.
	/// </summary>
	private int _pendingDateSaves;
	/// <summary>
	/// Counts catch-up calculations started but not finished, including those waiting on
	/// _catchUpSemaphore.
	/// </summary>
	private int _pendingCatchUpCount;
	/// <summary>
	/// Baseline frequency that HasPendingChanges compares SelectedFrequency against.
	/// </summary>
	private PaymentFrequencyType? _previousPaymentFrequency;
	/// <summary>
	/// Records that a fortnightly choice was turned into monthly on the card tab, so returning to
	/// the bank tab can restore fortnightly.
	/// </summary>
	private bool _isFortnightlyReplaced;
	/// <summary>
	/// Baseline date that HasPendingChanges compares NextDebitDate against; set once the debit
	/// dates are assigned.
	/// </summary>
	private DateTime? _previousNextDebitDate;
	private PaymentFrequencyType? _selectedFrequency;
	private RecurringPaymentRequest[] _frequencyOptions;
	private RecurringPaymentRequest[] _bankFrequencyOptions;
	private RecurringPaymentRequest[] _cardFrequencyOptions;
	private BankPaymentRequest[] _pendingTransactions;
	private string _catchUpPaymentHeaderText;
	private string _catchUpPaymentBodyText;
	private DateTime? _nextDebitDate;
	private DateTime? _initialDate;
	private DateTime? _coveredUntilDate;
	private DateTime? _paymentDate;
	private bool _isInitialising;
	/// <summary>
	/// Stays at default(DateTime), which equals DateTime.MinValue, when the current direct debit
	/// has no payment date; CalculateCatchUpPaymentAsync treats that value as "no last payment".
	/// </summary>
	private DateTime _lastPaymentDate;
	private DateTime? _datePaidTo;
	private DateTime? _nextPaymentDueDate;
	private bool _catchUpFailed;
	/// <summary>
	/// Starts true so review is allowed before any catch-up calculation has run.
	/// </summary>
	private bool _isCatchUpCalculated = true;
	private decimal _catchUpAmount;
	private int _catchUpDays;
	private PaymentTransaction _currentDirectDebit;
	private PaymentPlan _paymentPlan;
	private RelayCommand _backCommand;
	private RelayCommand _reviewTappedCommand;
	private RelayCommand _checkFrequencyPaymentsCommand;
	private decimal _paymentFrequencyPrice;
	private string _analyticsPageStateId;

	#endregion

	public DirectDebitViewModel(
		Lazy<ILoggingService> loggingService,
		Lazy<IMainThreadDispatcher> mainThreadDispatcher,
		Lazy<NavigationService> navigationService,
		Lazy<CoverMembershipService> paymentService,
		Lazy<IDateFormatter> dateFormatter,
		Lazy<IExtendedDialogService> dialogService,
		Lazy<IDeviceCapabilities> deviceCapabilities,
		Lazy<IAnalyticsTracker> analyticsTracker,
		Lazy<CardValidationBase> cardValidation,
		Lazy<ISecureKeyStore> secureKeyStore,
		Lazy<IChatService> chatService)
		: base(paymentService, dialogService, loggingService, analyticsTracker, mainThreadDispatcher,
				navigationService, deviceCapabilities, cardValidation, secureKeyStore)
	{
		_navigationService = navigationService;
		_loggingService = loggingService;
		_mainThreadDispatcher = mainThreadDispatcher;
		_paymentService = paymentService;
		_dateFormatter = dateFormatter;
		_dialogService = dialogService;
		_deviceCapabilities = deviceCapabilities;
		_analyticsTracker = analyticsTracker;
		_cardValidation = cardValidation;
		_chatService = chatService;
		// Initialisation is started and not awaited, so the constructor returns before any data is
		// loaded. Failures are handled inside InitialiseSafelyAsync, not here.
		Task.Run(InitialiseSafelyAsync);
	}

	#region Bindable Properties

	public bool HasDirectDebitSetup
	{
		get => _hasDirectDebitSetup;
		private set => SetProperty(ref _hasDirectDebitSetup, value, ResourceStrings.GetString(11429));
	}

	public PaymentFrequencyType? SelectedFrequency
	{
		get => _selectedFrequency;
		set
		{
			// When the value actually changes, a second property-change notification is raised for
			// another bound name.
			if (SetProperty(ref _selectedFrequency, value, ResourceStrings.GetString(11468)))
			{
				OnPropertyChanged(ResourceStrings.GetString(11490));
			}
		}
	}

	public string PaymentFrequencyDisplayText =>
		SelectedFrequency is not null ? FrequencyFormatter.ToDisplayText(SelectedFrequency.Value) : null;

	public DateTime? NextDebitDate
	{
		get => _nextDebitDate;
		set
		{
			// Returns early when the value is unchanged, so assigning the same date never starts
			// another save.
			var hasChanged = SetProperty(ref _nextDebitDate, value, ResourceStrings.GetString(11518));
			if (!hasChanged)
			{
				return;
			}

			// No save starts while _isInitialising is true or when the new date is null. The flag
			// is set only around the tab assignment in InitialiseAsync, so the assignment in
			// AssignDebitDatesAsync can still start a save.
			if (!_isInitialising)
			{
				if (_nextDebitDate != null)
				{
					// Set before the background save starts. ValidateChangesAsync refuses review
					// while it stays true, and SaveNextDebitDateAsync clears it only after the
					// last pending catch-up recalculation ends.
					_isNextDebitDateUpdating = true;
					Interlocked.Increment(ref _pendingDateSaves);
					Task.Run(SaveNextDebitDateAsync).ConfigureAwait(false);
				}
			}
		}
	}

	public string CatchUpPaymentHeaderText
	{
		get => _catchUpPaymentHeaderText;
		private set => SetProperty(ref _catchUpPaymentHeaderText, value, ResourceStrings.GetString(11615));
	}

	public string CatchUpPaymentBodyText
	{
		get => _catchUpPaymentBodyText;
		private set => SetProperty(ref _catchUpPaymentBodyText, value, ResourceStrings.GetString(11705));
	}

	public bool IsCatchUpPaymentEnabled
	{
		get => _isCatchUpPaymentEnabled;
		private set => SetProperty(ref _isCatchUpPaymentEnabled, value, ResourceStrings.GetString(11728));
	}

	public RecurringPaymentRequest[] FrequencyOptions
	{
		get => _frequencyOptions;
		private set => SetProperty(ref _frequencyOptions, value, ResourceStrings.GetString(11903));
	}

	public DateTime? InitialDate
	{
		get => _initialDate;
		private set => SetProperty(ref _initialDate, value, ResourceStrings.GetString(11916));
	}

	public decimal PaymentFrequencyPrice
	{
		get => _paymentFrequencyPrice;
		// Raises no change notification; UpdateFrequencyPrice writes it and CreateReviewPayload
		// reads it.
		set => _paymentFrequencyPrice = value;
	}

	public DateTime? CoveredUntilDate
	{
		get => _coveredUntilDate;
		private set => SetProperty(ref _coveredUntilDate, value, ResourceStrings.GetString(12004));
	}

	public DateTime? PaymentDate
	{
		get => _paymentDate;
		private set => SetProperty(ref _paymentDate, value, ResourceStrings.GetString(12021));
	}

	public string AnalyticsPageStateId { get => _analyticsPageStateId; private set => _analyticsPageStateId = value; }

	#endregion

	#region Commands

	public RelayCommand BackCommand => _backCommand ??= new RelayCommand(HandleBack);

	public RelayCommand ReviewTappedCommand => _reviewTappedCommand ??= new RelayCommand(HandleReview);

	public RelayCommand CheckFrequencyPaymentsCommand =>
		_checkFrequencyPaymentsCommand ??= new RelayCommand(CheckFrequencyPayments);

	#endregion

	#region Public Methods

	/// <summary>
	/// Sets the setup flag and picks one of two analytics page-state identifiers from it.
	/// </summary>
	public void ApplySetupState(bool hasDirectDebitSetup)
	{
		HasDirectDebitSetup = hasDirectDebitSetup;
		AnalyticsPageStateId = hasDirectDebitSetup
			? StringTable.Text074
			: StringTable.Text075;
	}

	public void LogSetupEvent()
	{
		_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
			? AnalyticsEvents.DirectDebitManageViewed
			: AnalyticsEvents.DirectDebitSetupViewed, null, false, false, null);
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// The frequency list and selection are adjusted on every tab change, including the one made
	/// during initialisation. Tab analytics are logged only after initialisation; tab indexes other
	/// than 0 and 1 log nothing.
	/// </summary>
	protected override void SelectedTabIndexChanged()
	{
		base.SelectedTabIndexChanged();
		UpdateSelectedFrequency();
		if (_isInitialising)
		{
			return;
		}

		switch (SelectedTabIndex)
		{
			case 0:
				_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
					? AnalyticsEvents.ManageBankTabSelected
					: AnalyticsEvents.SetupBankTabSelected, null, false, false, null);
				return;
			case 1:
				_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
					? AnalyticsEvents.ManageCardTabSelected
					: AnalyticsEvents.SetupCardTabSelected, null, false, false, null);
				return;
		}
	}

	#endregion

	#region Private Methods
	#region [Setup]

	/// <summary>
	/// Turns any initialisation failure into a technical-issues dialog plus a logged exception,
	/// because nothing awaits the task started in the constructor. _isInitialising is reset so
	/// later date changes still trigger saves.
	/// </summary>
	private async Task InitialiseSafelyAsync()
	{
		try
		{
			await InitialiseAsync();
		}
		catch (Exception exception)
		{
			_isInitialising = false;
			await ShowTechnicalIssuesAsync();
			await _loggingService.Value.LogHandledExceptionAsync(exception);
		}
	}

	/// <summary>
	/// Order matters: LoadPaymentDetails needs the plan and current direct debit;
	/// AssignDebitDatesAsync reads the plan's payment option; InitialiseFrequency needs the lists
	/// built by LoadFrequencyOptionsAsync.
	/// </summary>
	private async Task InitialiseAsync()
	{
		_pendingTransactions = await _paymentService.Value
			.GetPendingSinglePaymentTransactionsAsync();
		_currentDirectDebit = await _paymentService.Value
			.GetCurrentDirectDebitDetailsAsync();
		_paymentPlan = await _paymentService.Value
			.GetCurrentPaymentDetailsAsync();
		HasDirectDebitSetup = _paymentService.Value.HasDirectDebitSetup();
		LoadPaymentDetails();

		await AssignDebitDatesAsync();
		await LoadFrequencyOptionsAsync();
		InitialiseFrequency();

		// The tab is set while _isInitialising is true so SelectedTabIndexChanged skips its
		// tab-selection analytics. Card payers start on tab 1 and everyone else on tab 0.
		_isInitialising = true;
		SelectedTabIndex = _currentDirectDebit?.PaymentType == PaymentOptionType.PaymentCard ? 1 : 0;
		_isInitialising = false;
	}

	/// <summary>
	/// Bank details take priority: card details are loaded only when the current direct debit has
	/// no bank account.
	/// </summary>
	private void LoadPaymentDetails()
	{
		_datePaidTo = _paymentPlan?.DatePaidTo;
		_nextPaymentDueDate = _paymentPlan?.NextPaymentDueDate;

		if (_currentDirectDebit?.BankAccount != null)
		{
			BankAccountViewModel.SetData(_currentDirectDebit.BankAccount);
		}
		else if (_currentDirectDebit?.CreditCard != null)
		{
			var creditCard = _currentDirectDebit.CreditCard;
			var maskedCardNumber = DataMasker.MaskAccountNumber(creditCard?.CardNumberMasked);
			// A card without an expiry date is formatted from DateTime.MinValue, not left empty.
			var cardExpiryDate = _dateFormatter.Value.FormatDate(creditCard?.CardExpiryDate?.Date
					?? DateTime.MinValue,
				DateFormat2.Long);
			CreditCardViewModel.SetCardDetails(
				creditCard?.CardHolderName,
				maskedCardNumber,
				creditCard?.CardType ?? CardType.Unknown,
				cardExpiryDate,
				creditCard?.PaymentCardId);
		}

		if (_currentDirectDebit?.PaymentDate != null)
		{
			_lastPaymentDate = _currentDirectDebit.PaymentDate.Value;
		}
	}

	/// <summary>
	/// A null result from the service shows the technical-issues dialog and falls back to a date
	/// from the plan: the next due date for direct debit payers, the paid-to date for agent or
	/// branch payers, otherwise the existing InitialDate. PaymentDate and CoveredUntilDate are left
	/// untouched on that path.
	/// </summary>
	private async Task AssignDebitDatesAsync()
	{
		var debitDates = await _paymentService.Value.AssignDirectDebitDatesAsync();
		if (debitDates == null)
		{
			await ShowTechnicalIssuesAsync();

			DateTime? initialDate;
			switch (_paymentPlan.PaymentOption)
			{
				case PaymentOption.DirectDebit:
					initialDate = _paymentPlan.NextPaymentDueDate;
					break;
				case PaymentOption.AgentBranch:
					initialDate = _paymentPlan.DatePaidTo;
					break;
				default:
					initialDate = InitialDate;
					break;
			}

			InitialDate = initialDate;
			// The baseline and the bound date are set together, so this date alone does not count
			// as a pending change.
			_previousNextDebitDate = NextDebitDate = InitialDate;
			return;
		}

		// PaymentDate takes the service's maximum date and CoveredUntilDate its minimum date.
		PaymentDate = debitDates.MaximumDate;
		CoveredUntilDate = debitDates.MinimumDate;
		InitialDate = debitDates.SelectedDate;
		_previousNextDebitDate = NextDebitDate = InitialDate;
	}

	#endregion

	#region [Frequency]

	/// <summary>
	/// When the plan has a known frequency, the Unknown placeholder that LoadFrequencyOptionsAsync
	/// puts first is removed from both lists, so it can only be chosen by someone whose plan
	/// frequency is still Unknown. With no plan frequency the default is fortnightly for the bank
	/// tab and monthly for the card tab.
	/// </summary>
	private void InitialiseFrequency()
	{
		if (_paymentPlan?.PaymentFrequency != null)
		{
			if (_paymentPlan.PaymentFrequency != PaymentFrequencyType.Unknown)
			{
				_bankFrequencyOptions = _bankFrequencyOptions?
					.Where(option => option.PaymentFrequency != PaymentFrequencyType.Unknown)
					.ToArray();
				_cardFrequencyOptions = _cardFrequencyOptions?
					.Where(option => option.PaymentFrequency != PaymentFrequencyType.Unknown)
					.ToArray();
			}

			_previousPaymentFrequency = SelectedFrequency = _paymentPlan?.PaymentFrequency;
		}
		else
		{
			_previousPaymentFrequency = SelectedFrequency = SelectedTabIndex == 0
				? PaymentFrequencyType.Fortnightly
				: PaymentFrequencyType.Monthly;
		}

		UpdateFrequencyOptions();
		UpdateFrequencyPrice();
	}

	/// <summary>
	/// Example: fortnightly selected on the bank tab, then switch to card. Selection becomes
	/// monthly and _isFortnightlyReplaced is set. Switching back while still monthly restores
	/// fortnightly. Each branch also moves _previousPaymentFrequency, so a forced swap is not
	/// reported as a pending change.
	/// </summary>
	private void UpdateSelectedFrequency()
	{
		UpdateFrequencyOptions();

		// the card tab has no fortnightly option
		if (SelectedTabIndex == 1 && SelectedFrequency == PaymentFrequencyType.Fortnightly)
		{
			_previousPaymentFrequency = SelectedFrequency = PaymentFrequencyType.Monthly;
			_isFortnightlyReplaced = true;
		}
		else if (SelectedTabIndex == 0 && _isFortnightlyReplaced &&
			SelectedFrequency == PaymentFrequencyType.Monthly)
		{
			_previousPaymentFrequency = SelectedFrequency = PaymentFrequencyType.Fortnightly;
			_isFortnightlyReplaced = false;
		}
		else
		{
			// Any other tab change resets the baseline to the plan frequency, or to the tab
			// default when the plan has none, and forgets any earlier replacement.
			_previousPaymentFrequency = _paymentPlan?.PaymentFrequency ?? (SelectedTabIndex == 0
				? PaymentFrequencyType.Fortnightly
				: PaymentFrequencyType.Monthly);
			_isFortnightlyReplaced = false;
		}

		UpdateFrequencyPrice();
	}

	/// <summary>
	/// Leaves the previous price in place when no option matches the selected frequency.
	/// </summary>
	private void UpdateFrequencyPrice()
	{
		var selectedItem = FrequencyOptions?.FirstOrDefault(IsSelectedFrequency);
		if (selectedItem != null)
		{
			PaymentFrequencyPrice = selectedItem.Amount.GetValueOrDefault();
		}
	}

	private void UpdateFrequencyOptions()
	{
		FrequencyOptions = SelectedTabIndex == 0
			? _bankFrequencyOptions
			: _cardFrequencyOptions;
	}

	private bool IsSelectedFrequency(RecurringPaymentRequest option)
	{
		return option.PaymentFrequency == SelectedFrequency;
	}

	/// <summary>
	/// Back navigation passes true to catch edits on either tab; review passes false so only the
	/// visible tab's method fields count. A tab index other than 0 or 1 gives false when
	/// checkAllTabs is false.
	/// </summary>
	private bool HasPendingChanges(bool checkAllTabs)
	{
		var hasChangedDateOrFrequency = _previousNextDebitDate != NextDebitDate
			|| _previousPaymentFrequency != SelectedFrequency;
		var hasBankFieldChanged = BankAccountViewModel is not null && BankAccountViewModel.HasDataChanged();
		var hasCardFieldChanged = CreditCardViewModel is not null && CreditCardViewModel.HasDataChanged();
		if (checkAllTabs)
		{
			return hasChangedDateOrFrequency || hasBankFieldChanged || hasCardFieldChanged;
		}

		return SelectedTabIndex switch
		{
			0 => hasChangedDateOrFrequency || hasBankFieldChanged,
			1 => hasChangedDateOrFrequency || hasCardFieldChanged,
			_ => false
		};
	}

	/// <summary>
	/// A cancellation is swallowed silently, while any other failure shows a dialog and logs.
	/// Either way the finally block releases the semaphore and builds the lists from whatever was
	/// loaded.
	/// </summary>
	private async Task LoadFrequencyOptionsAsync()
	{
		try
		{
			try
			{
				await _frequencySemaphore.WaitAsync();
				_bankFrequencyOptions = await _paymentService.Value.GetPaymentFrequencyDetailsAsync();
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception exception)
			{
				await ShowTechnicalIssuesAsync();
				await _loggingService.Value.LogHandledExceptionAsync(exception);
				LogErrorEvent(HasDirectDebitSetup
					? AnalyticsEvents.FrequencyLoadFailedManage
					: AnalyticsEvents.FrequencyLoadFailedSetup, exception.Message);
			}
		}
		finally
		{
			_frequencySemaphore.Release();

			if (_bankFrequencyOptions != null)
			{
				var options = _bankFrequencyOptions.ToList();
				// A zero-amount Unknown option is placed first in the bank list;
				// InitialiseFrequency later drops it for plans with a known frequency.
				options.Insert(0, new RecurringPaymentRequest
				{
					Amount = 0m,
					PaymentFrequency = PaymentFrequencyType.Unknown
				});
				_bankFrequencyOptions = options.ToArray();
				// The card list is the bank list without Fortnightly, placeholder included.
				_cardFrequencyOptions = _bankFrequencyOptions
					.Where(option => option.PaymentFrequency != PaymentFrequencyType.Fortnightly)
					.ToArray();
				_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
					? AnalyticsEvents.FrequencyLoadedManage
					: AnalyticsEvents.FrequencyLoadedSetup, null, false, false, null);
			}
			else
			{
				// After a caught exception this second technical-issues request is skipped while
				// the first dialog is still open, because of the shared _isDialogShowing guard.
				await ShowTechnicalIssuesAsync();
				LogErrorEvent(HasDirectDebitSetup
					? AnalyticsEvents.FrequencyLoadFailedManage
					: AnalyticsEvents.FrequencyLoadFailedSetup, ResourceStrings.GetString(12107));
			}
		}
	}

	/// <summary>
	/// Returns true when review must stop. An Unknown frequency with options present shows the
	/// unknown-frequency dialog; with no options at all, the forced account-issue dialog is shown,
	/// which also leaves the page.
	/// </summary>
	private async Task<bool> EnsureFrequencyOptionsAsync()
	{
		if (SelectedFrequency == PaymentFrequencyType.Unknown && FrequencyOptions != null)
		{
			await ShowUnknownFrequencyAsync();
			return true;
		}

		if (FrequencyOptions != null)
		{
			return false;
		}

		await RefreshDirectDebitStateAsync(true);
		return true;
	}

	#endregion

	#region [UIEvents]

	/// <summary>
	/// Asks for confirmation only when either tab has unsaved changes; leaving always goes through
	/// GoBack.
	/// </summary>
	private async void HandleBack()
	{
		_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
			? AnalyticsEvents.BackTappedManage
			: AnalyticsEvents.BackTappedSetup, null, false, false, null);
		if (HasPendingChanges(true))
		{
			var result = await _dialogService.Value.ShowMessage(AppResources.PaymentManageDirectDebitBackButtonMessage,
				AppResources.PaymentManageDirectDebitBackButtonTitle,
				AppResources.PaymentManageDirectDebitBackButtonOk, AppResources.CancelButton, default(Action<bool>));
			if (result)
			{
				GoBack();
			}
		}
		else
		{
			GoBack();
		}
	}

	/// <summary>
	/// Clears the card validation state before navigating back.
	/// </summary>
	private void GoBack()
	{
		_cardValidation.Value.UpdateValidation(null);
		_navigationService.Value.GoBack();
	}

	/// <summary>
	/// Checks run in order: card number present on the card tab, then ValidateChangesAsync, then
	/// card association, then a usable card token or id. Each card-tab rejection shows its alert on
	/// the main thread and stops before navigation.
	/// </summary>
	private async void HandleReview()
	{
		if (SelectedTabIndex == 1 && string.IsNullOrEmpty(CreditCardViewModel.CardNumberMasked))
		{
			_mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowCardDetailsRequired);
			return;
		}

		var success = await ValidateChangesAsync();
		if (!success)
		{
			return;
		}

		if (SelectedTabIndex == 1 && !CreditCardViewModel.CreditCardUpdated && _currentDirectDebit != null)
		{
			var creditCard = _currentDirectDebit.CreditCard;
			if (creditCard != null && !creditCard.IsCardAssociatedWithPerson)
			{
				_mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowCardUpdateRequired);
				return;
			}
		}

		if (SelectedTabIndex == 1 && CreditCardViewModel?.ValidatedCardToken == null
			&& CreditCardViewModel?.CardId == null)
		{
			_mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowCardDetailsInvalid);
			return;
		}

		var reviewPayload = CreateReviewPayload();
		_navigationService.Value.NavigateTo(ResourceStrings.GetString(10416), reviewPayload);
	}

	/// <summary>
	/// Shows the technical-issues dialog when FrequencyOptions is null, or when
	/// ArrayUtil.IsNullOrEmpty reports it.
	/// </summary>
	private async void CheckFrequencyPayments()
	{
		if (FrequencyOptions == null)
		{
			await ShowTechnicalIssuesAsync();
		}
		else if (ArrayUtil.IsNullOrEmpty(FrequencyOptions))
		{
			await ShowTechnicalIssuesAsync();
		}
	}

	#endregion

	#region [Payment]

	/// <summary>
	/// Rejects review while a date save or catch-up calculation is pending, when the last catch-up
	/// failed, when NextDebitDate is null, or when bank details fail validation on tab 0. The order
	/// matters because later steps may show dialogs the earlier ones must not trigger.
	/// </summary>
	private async Task<bool> ValidateChangesAsync()
	{
		if (!await _deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
		{
			LogErrorEvent(AnalyticsEvents.DirectDebitValidationError, AppResources.NoInternetConnection);
			return false;
		}

		if (!_isCatchUpCalculated
			|| _isNextDebitDateUpdating
			|| (SelectedTabIndex == 0 && !BankAccountViewModel.Validate())
			|| NextDebitDate == null
			|| _catchUpFailed)
		{
			LogErrorEvent(AnalyticsEvents.DirectDebitValidationError, AnalyticsEvents.InvalidDetailsError);
			return false;
		}

		if (await EnsureFrequencyOptionsAsync())
		{
			return false;
		}

		// When the paid-to date differs from the next due date, the outcome depends only on
		// pending transactions. The no-changes check and the later catch-up retry are skipped.
		if (_datePaidTo != _nextPaymentDueDate)
		{
			var hasPendingTransactions = await HasPendingTransactionsAsync();
			return !hasPendingTransactions;
		}

		if (!HasPendingChanges(false))
		{
			LogErrorEvent(AnalyticsEvents.DirectDebitValidationError, AnalyticsEvents.NoChangesError);
			await _dialogService.Value.ShowMessage(AppResources.DirectDebitNoChangesDescriptionText,
				AppResources.DirectDebitNoChangesText);
			return false;
		}

		if (await HasPendingTransactionsAsync())
		{
			return false;
		}

		// Covers a catch-up that failed after the earlier check. It runs one more calculation
		// behind a wait dialog and rejects if that also fails.
		if (_catchUpFailed)
		{
			await ShowWaitAndCalculateAsync();
			if (_catchUpFailed)
			{
				LogErrorEvent(AnalyticsEvents.DirectDebitValidationError, AnalyticsEvents.CatchUpUnavailableError);
				await ShowTechnicalIssuesAsync();
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// The wait dialog is dismissed in finally, so it closes even when the calculation throws.
	/// </summary>
	private async Task ShowWaitAndCalculateAsync()
	{
		try
		{
			await _dialogService.Value.ShowWaitAsync();
			await CalculateCatchUpPaymentAsync();
		}
		finally
		{
			await _dialogService.Value.DismissWaitAsync();
		}
	}

	/// <summary>
	/// Without a network connection it returns before touching any flag, leaving the previous
	/// result and state in place.
	/// </summary>
	private async Task CalculateCatchUpPaymentAsync()
	{
		if (!await _deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
		{
			return;
		}

		// This stays false for the whole calculation, including the wait for the semaphore, so a
		// review tapped during that time is rejected. The finally block restores it once no other
		// calculation is pending, even after a failure.
		_isCatchUpCalculated = false;
		_catchUpFailed = false;
		Interlocked.Increment(ref _pendingCatchUpCount);
		try
		{
			try
			{
				await _catchUpSemaphore.WaitAsync();
				if (NextDebitDate.HasValue)
				{
					// The gap starts at the last direct debit payment when one exists, otherwise
					// at the plan's paid-to date (default(DateTime) if that is also missing). It
					// ends at the chosen next debit date.
					var dateForGap = _lastPaymentDate.Date != DateTime.MinValue
						? _lastPaymentDate.Date
						: _paymentPlan.DatePaidTo.GetValueOrDefault();

					var catchUpBalance = await _paymentService.Value
						.GetCatchupPaymentCalculatorAsync(dateForGap, NextDebitDate.Value.Date);
					// Any non-null result enables the catch-up section, even a zero amount; a null
					// result clears the days and amount and keeps the old message text.
					IsCatchUpPaymentEnabled = catchUpBalance != null;
					_catchUpDays = catchUpBalance != null ? catchUpBalance.CatchUpDays : 0;
					_catchUpAmount = catchUpBalance != null
						? Convert.ToDecimal(catchUpBalance.Amount)
						: decimal.Zero;
					if (catchUpBalance != null)
					{
						UpdateCatchUpMessages();
					}

					_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
						? AnalyticsEvents.CatchUpCalculatedManage
						: AnalyticsEvents.CatchUpCalculatedSetup, null, false, false, null);
				}
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception exception)
			{
				await HandleCatchUpErrorAsync(exception);
			}
		}
		finally
		{
			// Example: two overlapping calculations raise the count to 2. The first to finish
			// drops it to 1 and leaves the flag false; the second drops it to 0 and sets it true.
			_isCatchUpCalculated = Interlocked.Decrement(ref _pendingCatchUpCount) == 0;
			_catchUpSemaphore.Release();
		}
	}

	/// <summary>
	/// Any failure marks the catch-up as failed, which blocks review. A message containing either
	/// of two resource strings is treated as an account issue and opens the non-forced
	/// account-issue dialog; anything else shows technical issues and logs the exception.
	/// </summary>
	private async Task HandleCatchUpErrorAsync(Exception exception)
	{
		var isAccountIssue = exception.Message.Contains(ResourceStrings.GetString(10652))
			|| exception.Message.Contains(ResourceStrings.GetString(10776));
		_catchUpFailed = true;
		if (isAccountIssue)
		{
			await RefreshDirectDebitStateAsync(false);
		}
		else
		{
			await ShowTechnicalIssuesAsync();
			await _loggingService.Value.LogHandledExceptionAsync(exception);
		}

		LogErrorEvent(HasDirectDebitSetup
			? AnalyticsEvents.CatchUpFailedManage
			: AnalyticsEvents.CatchUpFailedSetup, exception.Message);
	}

	/// <summary>
	/// Blocks only when there are pending single payments and a catch-up payment is required. It
	/// still returns true when the dialog itself is skipped because another one is open.
	/// </summary>
	private async Task<bool> HasPendingTransactionsAsync()
	{
		if (_pendingTransactions != null && _pendingTransactions.Any() && IsCatchUpPaymentEnabled)
		{
			await ShowPendingPaymentDialogAsync();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads _nextDebitDate when it runs rather than when it was queued, so rapid changes all
	/// calculate for the latest date. The updating flag clears only after the last queued save
	/// ends.
	/// </summary>
	private async Task SaveNextDebitDateAsync()
	{
		await UpdateNextDebitDateAsync(_nextDebitDate);
		if (Interlocked.Decrement(ref _pendingDateSaves) == 0)
		{
			_isNextDebitDateUpdating = false;
		}
	}

	private async Task UpdateNextDebitDateAsync(DateTime? date)
	{
		if (!date.HasValue)
		{
			return;
		}

		_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
			? AnalyticsEvents.DebitDateChangedManage
			: AnalyticsEvents.DebitDateChangedSetup, null, false, false, null);
		await CalculateCatchUpPaymentAsync().ConfigureAwait(false);
		// The pending-payment warning is shown only when the user has moved away from the
		// initially assigned date.
		if (date != InitialDate)
		{
			await HasPendingTransactionsAsync();
		}
	}

	/// <summary>
	/// The force flag only chooses which analytics event names are logged.
	/// </summary>
	private async Task RefreshDirectDebitStateAsync(bool force = false)
	{
		if (_isDialogShowing)
		{
			return;
		}

		_isDialogShowing = true;
		LogAccountIssueEvent(force, false);
		await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => ShowAccountIssueDialogAsync(force));
	}

	/// <summary>
	/// The page is left whether or not the user chooses to message; the shared dialog flag is
	/// cleared only after any chat launch completes.
	/// </summary>
	private async Task ShowAccountIssueDialogAsync(bool force)
	{
		var messageUs = await _dialogService.Value.ShowMessage(AppResources.AccountIssueBodyLabel,
			AppResources.AccountIssueTitleLabel, AppResources.MessageUsLabel, AppResources.CancelButton,
			default(Action<bool>));
		GoBack();
		if (messageUs)
		{
			LogAccountIssueEvent(force, true);
			await LaunchChatAsync();
		}

		_isDialogShowing = false;
	}

	private async Task LaunchChatAsync()
	{
		await _chatService.Value.InitialiseAndLaunchChatAsync(null);
	}

	/// <summary>
	/// Requires _datePaidTo to have a value, because it is read with .Value for the body text.
	/// </summary>
	private void UpdateCatchUpMessages()
	{
		CatchUpPaymentHeaderText = string.Format(AppResources.PaymentCatchUpPaymentRequiredLabel,
			CurrencyExtensions.ToCurrencyForUnit(_catchUpAmount, UnitType.Dollar));
		CatchUpPaymentBodyText = string.Format(AppResources.PaymentManageDirectDebitRequiredBodyLabel,
			_catchUpDays,
			_dateFormatter.Value.FormatDate(_datePaidTo.Value, DateFormat2.Numeric));
	}

	/// <summary>
	/// Selects one of four event names from two inputs: whether chat was requested and whether the
	/// dialog was forced. HasDirectDebitSetup then picks the manage or setup variant.
	/// </summary>
	private void LogAccountIssueEvent(bool force, bool chatRequested)
	{
		var eventName = chatRequested
			? GetAccountIssueChatEvent(force)
			: GetAccountIssueShownEvent(force);

		_analyticsTracker.Value.LogEvent(eventName, null, false, false, null);
	}

	private string GetAccountIssueChatEvent(bool force)
	{
		if (force)
		{
			return HasDirectDebitSetup
				? AnalyticsEvents.AccountIssueChatManageForced
				: AnalyticsEvents.AccountIssueChatSetupForced;
		}

		return HasDirectDebitSetup
			? AnalyticsEvents.AccountIssueChatManage
			: AnalyticsEvents.AccountIssueChatSetup;
	}

	private string GetAccountIssueShownEvent(bool force)
	{
		if (force)
		{
			return HasDirectDebitSetup
				? AnalyticsEvents.AccountIssueShownManageForced
				: AnalyticsEvents.AccountIssueShownSetupForced;
		}

		return HasDirectDebitSetup
			? AnalyticsEvents.AccountIssueShownManage
			: AnalyticsEvents.AccountIssueShownSetup;
	}

	#endregion

	#region [Navigation]

	private PaymentDetails4 CreateReviewPayload()
	{
		// NextDebitDate is read with .Value, and ValidateChangesAsync has already rejected a null
		// NextDebitDate. A missing _datePaidTo is passed on as null.
		var directDebitReviewPayload = new PaymentDetails4
		{
			NextDirectDebitPaymentDate = NextDebitDate.Value,
			PaymentFrequency = SelectedFrequency,
			PaymentFrequencyPrice = PaymentFrequencyPrice,
			CatchupPaymentPrice = _catchUpAmount,
			CatchupPaymentDayGap = _catchUpDays,
			CatchupPaymentGapStartDate = NextDebitDate.Value,
			CatchupPaymentGapEndDate = NextDebitDate.Value.AddDays(_catchUpDays),
			DatePaidTo = _datePaidTo,
			HasDirectDebitSetup = HasDirectDebitSetup
		};

		// Only the fields for the current tab are filled; any other tab index leaves the payment
		// method and account fields unset.
		switch (SelectedTabIndex)
		{
			case 0:
				directDebitReviewPayload.PaymentMethod = FlowStep.Option1;

				directDebitReviewPayload.AccountBankDetails = BankAccountViewModel.BankName;
				directDebitReviewPayload.AccountNumber = BankAccountViewModel.AccountNumber;
				directDebitReviewPayload.AccountBsb = BankAccountViewModel.BsbNumber;
				directDebitReviewPayload.AccountName = BankAccountViewModel.AccountName;
				break;
			case 1:
				directDebitReviewPayload.PaymentMethod = FlowStep.Option2;

				directDebitReviewPayload.CardNumberMasked = CreditCardViewModel.CardNumberMasked;
				directDebitReviewPayload.ValidatedCardToken = CreditCardViewModel.ValidatedCardToken;
				directDebitReviewPayload.CardExpiryDate = CreditCardViewModel.CardExpiry;
				directDebitReviewPayload.CardholderName = CreditCardViewModel.CardHolderName;
				directDebitReviewPayload.CardType = CreditCardViewModel.CreditCardType;
				directDebitReviewPayload.PaymentCardId = CreditCardViewModel.CardId;
				break;
		}

		return directDebitReviewPayload;
	}

	#endregion

	#region [Alert Dialogs]

	/// <summary>
	/// Runs on the main thread through BeginInvokeOnMainThread; the message is not awaited.
	/// </summary>
	private void ShowCardDetailsRequired()
	{
		LogErrorEvent(HasDirectDebitSetup
			? AnalyticsEvents.ManageError
			: AnalyticsEvents.SetupError, AnalyticsEvents.CardDetailsRequiredError);
		_dialogService.Value.ShowMessage(AppResources.CreditCardDetailsRequiredDescriptionLabel,
			AppResources.CreditCardDetailsRequiredLabel);
	}

	private void ShowCardUpdateRequired()
	{
		LogErrorEvent(AnalyticsEvents.ManageError, AnalyticsEvents.CardUpdateRequiredError);
		_dialogService.Value.ShowMessage(AppResources.UpdateCreditCardAlertDescription,
			AppResources.UpdateCreditCardAlertTitle);
	}

	/// <summary>
	/// Reuses the card-update alert text and logs no analytics event.
	/// </summary>
	private void ShowCardDetailsInvalid()
	{
		_dialogService.Value.ShowMessage(AppResources.UpdateCreditCardAlertDescription,
			AppResources.UpdateCreditCardAlertTitle);
	}

	/// <summary>
	/// The shared dialog flag set here is cleared in HandlePendingPaymentResult, once the user
	/// answers.
	/// </summary>
	private async Task ShowPendingPaymentDialogAsync()
	{
		if (_isDialogShowing)
		{
			return;
		}

		_isDialogShowing = true;
		_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
			? AnalyticsEvents.PendingPaymentShownManage
			: AnalyticsEvents.PendingPaymentShownSetup, null, false, false, null);
		await _dialogService.Value.ShowMessage(AppResources.PendingPaymentDialogDescription,
			AppResources.PendingPaymentDialogTitle,
			AppResources.OkButton,
			AppResources.PaymentAssistanceMenuItem, HandlePendingPaymentResult);
	}

	/// <summary>
	/// A false result means the second button was chosen, which leaves the page and opens chat. In
	/// both cases NextDebitDate returns to InitialDate. Any change starts another save through the
	/// setter, whose pending-payment check is skipped because the date now equals InitialDate.
	/// </summary>
	private async void HandlePendingPaymentResult(bool confirmed)
	{
		if (!confirmed)
		{
			_navigationService.Value.GoBack();
			_analyticsTracker.Value.LogEvent(HasDirectDebitSetup
				? AnalyticsEvents.PendingPaymentChatManage
				: AnalyticsEvents.PendingPaymentChatSetup, null, false, false, null);
			await _chatService.Value.InitialiseAndLaunchChatAsync(null);
		}

		NextDebitDate = InitialDate;
		_isDialogShowing = false;
	}

	/// <summary>
	/// The flag is cleared by the callback passed to the dialog service, not when this method
	/// returns.
	/// </summary>
	private async Task ShowTechnicalIssuesAsync()
	{
		if (_isDialogShowing)
		{
			return;
		}

		_isDialogShowing = true;
		await _dialogService.Value.ShowTechnicalIssuesDialogAsync(() => _isDialogShowing = false);
	}

	/// <summary>
	/// The dialog is shown on the main thread; the flag is cleared by the dismissal callback in
	/// ShowUnknownFrequencyDialogAsync.
	/// </summary>
	private async Task ShowUnknownFrequencyAsync()
	{
		if (_isDialogShowing)
		{
			return;
		}

		_isDialogShowing = true;
		await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ShowUnknownFrequencyDialogAsync);
	}

	private async Task ShowUnknownFrequencyDialogAsync()
	{
		await _dialogService.Value.ShowMessage(AppResources.UnknownFrequencyBodyLabel,
			AppResources.UnknownFrequencyTitleLabel, AppResources.OkButton,
			() => _isDialogShowing = false);
	}

	#endregion

	#region [Analytics]

	/// <summary>
	/// Logs nothing when either the event name or the message is null or empty.
	/// </summary>
	private void LogErrorEvent(string eventName, string message)
	{
		if (!string.IsNullOrEmpty(eventName) &&
			!string.IsNullOrEmpty(message))
		{
			_analyticsTracker.Value.LogEvent(eventName, new List<KeyValuePair<string, string>>
				{ new(AnalyticsEvents.ErrorMessageKey, message) }, false, false, null);
		}
	}

	#endregion
	#endregion
}
