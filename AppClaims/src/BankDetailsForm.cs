/*
 * Backs the bank-details step of a claim wizard, holding account name, BSB, account number and
 * bank name, and registering their validation rules in the constructor. Each setter stores its
 * value and, when ClaimFlow implements IBankAccountStep, copies a trailing-whitespace-trimmed copy
 * into it. A changed six-character BSB starts a background bank lookup through the payment API,
 * and the result is applied on the main thread. BankDetailsChanged reports NetworkState.First when
 * a lookup starts and NetworkState.Second when it ends or the BSB is incomplete.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

public sealed class BankDetailsForm : WizardStepBase<BankDetailsForm>, IBankAccountStep, IClaimFlowStep
{
    private readonly Lazy<IPaymentApi> bankDetailsApi;
    private readonly Lazy<IExceptionLogger> crashlyticsService;
    private readonly Lazy<IMainThreadDispatcher> mainThreadService;

    /// <summary>
    /// Replaced for every lookup and cancelled when a newer lookup starts or the BSB becomes
    /// incomplete, so an older request can be abandoned before it sets BankName.
    /// </summary>
    private CancellationTokenSource bankDetailsCancellationTokenSource;
    private string accountName;
    private string bankName;
    private string accountNumber;
    private string accountBsb;

    public BankDetailsForm(
        Lazy<IPaymentApi> bankDetailsApi,
        Lazy<IExceptionLogger> crashlyticsService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IClaimFlowService> claimFlowService,
        Lazy<IMainThreadDispatcher> mainThreadService)
        : base(analyticsService, claimFlowService)
    {
        this.bankDetailsApi = bankDetailsApi;
        this.crashlyticsService = crashlyticsService;
        this.mainThreadService = mainThreadService;

        // Several rules can target one property; ValidateAsync checks them per property.
        AddValidationRule(vm => vm.AccountName, vm => !string.IsNullOrEmpty(vm.AccountName), AppResources.ClaimScreenAccountNameRequired);
        AddValidationRule(vm => vm.AccountName, this.IsMatch, AppResources.ClaimScreenAccountNameInvalid);

        AddValidationRule(vm => vm.AccountBsb, vm => !string.IsNullOrWhiteSpace(vm.AccountBsb), AppResources.ClaimScreenBSBRequired);
        // Null is mapped to an empty string before matching, so the regex never receives null.
        AddValidationRule(
            vm => vm.AccountBsb,
            vm => AccountNumberRegex.Value.IsMatch(string.IsNullOrEmpty(vm.AccountBsb) ? string.Empty : vm.AccountBsb),
            AppResources.ClaimScreenBSBMustBeNumeric);
        AddValidationRule(
            vm => vm.AccountBsb,
            vm => !string.IsNullOrWhiteSpace(vm.AccountBsb) && StringExtensions.IsSixDigitCode(vm.AccountBsb),
            AppResources.ClaimScreenBSBMinLength);

        AddValidationRule(vm => vm.AccountNumber, vm => !string.IsNullOrEmpty(vm.AccountNumber), AppResources.ClaimScreenAccountNumberRequired);
        AddValidationRule(
            vm => vm.AccountNumber,
            vm => AccountNumberRegex.Value.IsMatch(string.IsNullOrEmpty(vm.AccountNumber) ? string.Empty : vm.AccountNumber),
            AppResources.ClaimScreenAccountNumberMustBeNumeric);
        AddValidationRule(
            vm => vm.AccountNumber,
            vm => !string.IsNullOrWhiteSpace(vm.AccountNumber) && StringExtensions.IsLongNumericCode(vm.AccountNumber),
            AppResources.ClaimScreenAccountNumberLength);

        // This rule only applies to a six-digit BSB: for "12345" it passes whatever BankName
        // holds, while "123456" with an empty BankName fails.
        AddValidationRule(
            vm => this.BankName,
            vm => !StringExtensions.IsSixDigitCode(vm.AccountBsb) || !string.IsNullOrWhiteSpace(vm.BankName),
            AppResources.OshcClaimScreenValidBsbRequired);
    }

    public string AccountName
    {
        get => accountName;
        set
        {
            SetProperty(ref accountName, value);
            // The local value is always stored; the flow copy is skipped when ClaimFlow does not
            // implement IBankAccountStep.
            if (ClaimFlow is not IBankAccountStep flow)
            {
                return;
            }

            flow.AccountName = StringExtensions.TrimTrailingWhitespace(value);
        }
    }

    public string BankName
    {
        get => bankName;
        set
        {
            SetProperty(ref bankName, value);
            if (ClaimFlow is not IBankAccountStep flow)
            {
                return;
            }

            flow.BankName = StringExtensions.TrimTrailingWhitespace(value);
        }
    }

    public string AccountNumber
    {
        get => accountNumber;
        set
        {
            SetProperty(ref accountNumber, value);

            if (ClaimFlow is not IBankAccountStep flow)
            {
                return;
            }

            flow.AccountNumber = StringExtensions.TrimTrailingWhitespace(value);
        }
    }

    public event EventHandler<StepChangedEventArgs> BankDetailsChanged;

    public string AccountBsb
    {
        get => accountBsb;
        set
        {
            // The trimmed value is stored, and an unchanged value exits here, so re-entering the
            // same BSB starts no second lookup.
            if (!SetProperty(ref accountBsb, StringExtensions.TrimTrailingWhitespace(value)))
            {
                return;
            }

            if (this.ClaimFlow is IBankAccountStep flow)
            {
                flow.AccountBsb = StringExtensions.TrimTrailingWhitespace(value);
            }

            // Clears the name belonging to the previous BSB; the setter also pushes the empty name
            // into the flow.
            BankName = string.Empty;

            // The length test uses the untrimmed value, so "123456 " has length 7 and takes the
            // else branch.
            if (value != null && value.Length == 6)
            {
                this.BankDetailsChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.First));
                // Runs the lookup on the thread pool without awaiting it; faults are passed to the
                // exception logger.
                TaskExtensions.ObserveExceptions(Task.Run(this.GetBankDetailsAsync), this.crashlyticsService);
            }
            else
            {
                this.BankDetailsChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.Second));
                // Cancelling here keeps a pending lookup from setting a bank name after the BSB
                // was shortened.
                this.bankDetailsCancellationTokenSource?.Cancel();
                this.ValidateProperty(vm => vm.BankName);
            }
        }
    }

    public override Task<bool> ValidateAsync()
    {
        // The non-short-circuit &= runs every validation even after a failure. The first call
        // passes true, and later calls pass true only once an earlier property has failed.
        var isValid = ValidatePropertyWithNotify(vm => vm.AccountName, true);
        isValid &= ValidatePropertyWithNotify(vm => vm.AccountNumber, !isValid);
        isValid &= ValidatePropertyWithNotify(vm => vm.BankName, !isValid);
        isValid &= ValidatePropertyWithNotify(vm => vm.AccountBsb, !isValid);

        return Task.FromResult(isValid);
    }

    public void LoadFromClaimFlow()
    {
        if (ClaimFlow is not IBankAccountStep bankDetailsClaimFlow)
        {
            return;
        }

        // BankName is set again after AccountBsb because the BSB setter clears it whenever the BSB
        // changes.
        this.BankName = bankDetailsClaimFlow.BankName;
        this.AccountBsb = bankDetailsClaimFlow.AccountBsb;
        this.AccountNumber = bankDetailsClaimFlow.AccountNumber;
        this.BankName = bankDetailsClaimFlow.BankName;
        this.AccountName = bankDetailsClaimFlow.AccountName;
    }

    private static readonly Lazy<Regex> BsbRegex = new Lazy<Regex>(() => new Regex(PlatformServices.GetResource("StaticDataRegExBSB")));

    private static readonly Lazy<Regex> AccountNumberRegex =
        new Lazy<Regex>(() => new Regex(PlatformServices.GetResource("AccountNumberRegEx")));

    /// <summary>
    /// Adapts the rule's delegate signature to the string overload.
    /// </summary>
    private bool IsMatch(BankDetailsForm arg) => this.IsMatch(arg.AccountName);

    private bool IsMatch(string input)
    {
        return BsbRegex.Value.IsMatch(string.IsNullOrEmpty(input) ? string.Empty : input);
    }

    private void SetBankDetails(BankAccount2 result)
    {
        // A null result or a result without a name clears the bank name.
        if (string.IsNullOrEmpty(result?.Name))
        {
            this.BankName = string.Empty;
            return;
        }

        // The looked-up name is kept only while the BSB still validates, and it is converted by
        // ToPascalCase.
        this.BankName = this.ValidateProperty(vm => vm.AccountBsb) ? StringExtensions.ToPascalCase(result.Name, false) : string.Empty;
    }

    private async Task GetBankDetailsAsync()
    {
        try
        {
            // Cancels any earlier lookup before creating the token for this one.
            this.bankDetailsCancellationTokenSource?.Cancel();
            this.bankDetailsCancellationTokenSource = new CancellationTokenSource();
            // Sends the BSB held at the moment of the call.
            var result = await this.bankDetailsApi.Value.GetBankDetailsAsync(this.AccountBsb, this.bankDetailsCancellationTokenSource.Token);
            await this.mainThreadService.Value
                .InvokeOnMainThreadAsync(() => this.SetBankDetails(result));
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Any other failure is logged, and the bank name is cleared on the main thread.
            await this.crashlyticsService.Value.LogHandledExceptionAsync(ex);
            await this.mainThreadService.Value
                .InvokeOnMainThreadAsync(() => this.SetBankDetails(null));
        }
        finally
        {
            // Runs after success, cancellation or failure, so NetworkState.Second always follows a
            // started lookup. BankName is then revalidated on the main thread.
            this.BankDetailsChanged?.Invoke(this, new StepChangedEventArgs(NetworkState.Second));
            await this.mainThreadService.Value
                .InvokeOnMainThreadAsync(() => this.ValidateProperty(vm => vm.BankName));
        }
    }
}
