/*
 * Holds the editable direct-debit bank account fields for a dialog, checks them with rules
 * registered on the base class, and looks up the bank name from the BSB. Setting BsbNumber clears
 * BankName and, once the value is six numeric characters, starts a background lookup through the
 * payment service. The result is applied on the main thread, and BankName is then revalidated.
 * BsbValidationChanged is raised with NetworkState.First when a lookup starts and with
 * NetworkState.Second when it ends or is skipped. LoadAccount keeps a copy of the loaded account
 * so that HasDataChanged can compare later edits against it.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;
using System;
using System.Threading.Tasks;

namespace App.Claims;

public sealed class DirectDebitViewModel : DialogViewModelBase<DirectDebitViewModel>
{
    /// <summary>
    /// Each constant equals its property's name, so it matches the names passed to SetProperty.
    /// </summary>
    public const string KAccountNameFieldName = nameof(AccountName);

    public const string KAccountNumberFieldName = nameof(AccountNumber);

    public const string KBankNameFieldName = nameof(BankName);

    public const string KBsbNumberFieldName = nameof(BsbNumber);

    private readonly Lazy<IPaymentService> paymentService;

    private readonly Lazy<IExceptionLogger> exceptionLogger;

    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

    private readonly Lazy<IDeviceService> deviceService;

    private readonly Lazy<IAnalyticsService> analyticsService;

    private string accountName;

    private string accountNumber;

    private string bsbNumber;

    private string bankName;

    private bool bsbValidationOnProgress;

    /// <summary>
    /// Copy made in LoadAccount. While it is null, HasDataChanged treats any non-empty field as a
    /// change.
    /// </summary>
    private BankAccountDetails originalAccountDetails;

    /// <summary>
    /// True only while LoadAccount assigns properties, so OnBsbNumberChanged keeps the current
    /// BankName during a load.
    /// </summary>
    private bool isLoadingAccount;

    public DirectDebitViewModel(Lazy<IExceptionLogger> exceptionLogger, Lazy<IMainThreadDispatcher> mainThreadDispatcher, Lazy<IPaymentService> paymentService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IDeviceService> deviceService, Lazy<IAnalyticsService> analyticsService) : base(userFeedbackService, analyticsService) {
        this.exceptionLogger = exceptionLogger;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.paymentService = paymentService;
        this.analyticsService = analyticsService;
        this.deviceService = deviceService;
        AddValidationRules();
    }

    public event EventHandler<StepChangedEventArgs> BsbValidationChanged;

    public string AccountName {
        get {
            return accountName;
        }
        set {
            SetProperty(ref accountName, value, "AccountName");
        }
    }

    public string AccountNumber {
        get {
            return accountNumber;
        }
        set {
            SetProperty(ref accountNumber, value, "AccountNumber");
        }
    }

    public string BsbNumber {
        get {
            return bsbNumber;
        }
        set {
            // When SetProperty reports no change, no new lookup starts, so setting the same BSB
            // again does nothing.
            if (!SetProperty(ref bsbNumber, value, "BsbNumber")) return;
            OnBsbNumberChanged();
        }
    }

    public string BankName {
        get {
            return bankName;
        }
        set {
            SetProperty(ref bankName, value, "BankName");
        }
    }

    public bool BsbValidationOnProgress {
        get {
            return bsbValidationOnProgress;
        }
        private set {
            SetProperty(ref bsbValidationOnProgress, value, "BsbValidationOnProgress");
        }
    }

    public bool IsSubscribedToBsbValidation {
        get {
            return BsbValidationChanged != null;
        }
    }

    public void AddValidationRules() {
        AddRule(p => p.AccountName, p => !string.IsNullOrEmpty(p.AccountName), AppResources.DirectDebitAccountNameRequiredText);
        AddRule(p => p.AccountNumber, p => !string.IsNullOrEmpty(p.AccountNumber), AppResources.DirectDebitAccountNumberRequiredText);
        AddRule(p => p.BsbNumber, p => !string.IsNullOrEmpty(p.BsbNumber), AppResources.DirectDebitBsbRequiredText);
        // The format rule also fails on an empty value, so an empty BSB fails both BsbNumber
        // rules.
        AddRule(p => p.BsbNumber, p => !string.IsNullOrEmpty(p.BsbNumber) && StringExtensions.IsSixDigitCode(p.BsbNumber), AppResources.DirectDebitBSBMinLength);
        // BankName is filled only by a successful lookup, so this rule fails until the BSB
        // resolves to a bank.
        AddRule(p => BankName, p => !string.IsNullOrEmpty(p.BankName), AppResources.DirectDebitValidBsbRequiredText);
    }

    public void ReevaluateValidation() {
        ClearRules();
    }

    /// <summary>
    /// BankName is not compared because it is derived from the BSB. For example, with no loaded
    /// account, an AccountName of "A" alone counts as changed.
    /// </summary>
    public override bool HasDataChanged() {
        if (originalAccountDetails != null) {
            return AccountName != originalAccountDetails.AccountName || AccountNumber != originalAccountDetails.AccountNumber || BsbNumber != originalAccountDetails.BsbNumber;
        }
        return !string.IsNullOrEmpty(AccountName) || !string.IsNullOrEmpty(AccountNumber) || !string.IsNullOrEmpty(BsbNumber);
    }

    public void LoadAccount(BankAccountDetails account) {
        isLoadingAccount = true;
        // A new object is stored, so later edits to the properties or to the passed account leave
        // this baseline unchanged.
        originalAccountDetails = new BankAccountDetails{AccountName = account.AccountName, AccountNumber = account.AccountNumber, BranchName = account.BranchName, BsbNumber = account.BsbNumber, FinancialInstitutionName = account.FinancialInstitutionName};
        AccountName = account.AccountName;
        AccountNumber = account.AccountNumber;
        BsbNumber = account.BsbNumber;
        isLoadingAccount = false;
    }

    private async Task ValidateBsbAsync() {
        // Without a network the method returns at once. It still clears the progress flag and
        // raises the end event, but it does not revalidate BankName.
        if (!await deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync()) {
            BsbValidationOnProgress = false;
            BsbValidationChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.Second));
            return;
        }
        try {
            try {
                // The BSB is captured before the await so the main-thread callback can detect a
                // newer value.
                string requestedBsb = BsbNumber;
                string resolvedBankName = await paymentService.Value.GetPaymentBankDetailsAsync(requestedBsb);
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => {
                    // A result for a BSB that has since been changed is ignored.
                    if (BsbNumber != requestedBsb) return;
                    // The name is kept, converted by ToPascalCase, only if the BsbNumber rules
                    // pass. Otherwise BankName is cleared.
                    BankName = ValidateProperty(t => t.BsbNumber) ? StringExtensions.ToPascalCase(resolvedBankName, false) : string.Empty;
                });
                // The analytics event names depend on IsFromOneOffScreen. An empty lookup result
                // is logged as an issue with the invalid-BSB message.
                if (IsFromOneOffScreen) {
                    if (!string.IsNullOrEmpty(resolvedBankName)) {
                        analyticsService.Value.LogEvent(StringTable.Text297, null, false, false, null);
                    } else {
                        LogIssue(StringTable.Text298, AppResources.DirectDebitValidBsbRequiredText);
                    }
                } else if (!string.IsNullOrEmpty(resolvedBankName)) {
                    analyticsService.Value.LogEvent(StringTable.Text341, null, false, false, null);
                } else {
                    LogIssue(StringTable.Text342, AppResources.DirectDebitValidBsbRequiredText);
                }
            } catch (OperationCanceledException) {
            } catch (Exception ex) {
                // On failure the user is shown the technical-issues message, and the bank name is
                // cleared on the main thread. The exception is then logged before the analytics
                // issue.
                await ShowTechnicalIssuesAsync();
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ClearBankName);
                await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                if (IsFromOneOffScreen) {
                    LogIssue(StringTable.Text298, ex.Message);
                } else {
                    LogIssue(StringTable.Text342, ex.Message);
                }
            }
        } finally {
            // Runs after success, cancellation or failure, so a started lookup always ends with
            // the flag cleared, the end event raised and the BankName rule rechecked.
            BsbValidationOnProgress = false;
            BsbValidationChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.Second));
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ValidateBankName);
        }
    }

    private void OnBsbNumberChanged() {
        if (!isLoadingAccount) {
            BankName = string.Empty;
        }
        // For example, "062000" starts a lookup, while a five-character value skips it and
        // revalidates BankName at once.
        if (StringExtensions.IsNumeric(BsbNumber) && BsbNumber.Length == 6) {
            BsbValidationOnProgress = true;
            BsbValidationChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.First));
            // The task is not awaited, and its result reaches the bound properties through the
            // main-thread dispatcher.
            Task.Run(ValidateBsbAsync);
            return;
        }
        BsbValidationOnProgress = false;
        BsbValidationChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.Second));
        ValidateProperty(p => p.BankName);
    }

    /// <summary>
    /// Returns the assigned empty string so the method can be passed as a value-returning callback.
    /// </summary>
    private string ClearBankName() {
        return BankName = string.Empty;
    }

    private bool ValidateBankName() {
        return ValidateProperty(p => p.BankName);
    }
}
