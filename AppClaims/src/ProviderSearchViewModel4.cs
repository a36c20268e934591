/*
 * Validates a provider or pharmacy name and a four-digit numeric postcode, then asks the provider
 * API for matching providers within a customer subgroup and wraps the outcome in an
 * OperationResult. Around the API call it tells a weakly held search owner that a search started
 * and ended, passing the result count. It also logs analytics for empty, non-empty and failed
 * searches and records handled exceptions.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Bravavel.Mobile.MyBravavel.Core.Extensions;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Refit;

namespace App.Claims;

public sealed class ProviderSearchViewModel4 : WizardStepBase<ProviderSearchViewModel4>, ISearchResultsSource
{
    /// <summary>
    /// Anchored at both ends with *, so an empty string matches and only non-digit characters fail;
    /// emptiness is left to the length rule.
    /// </summary>
    private static readonly Lazy<Regex> NumbersRegex = new (static () => new Regex("^[0-9]*$"));
    private readonly Lazy<IProviderApi> providerApi;
    private readonly Lazy<IExceptionLogger> logService;
    private readonly Lazy<IAnalyticsService> analyticsService;
    /// <summary>
    /// Held weakly so this view model does not keep its owner alive; once the owner is collected,
    /// start and end notifications are silently skipped.
    /// </summary>
    private readonly WeakReference<ISearchLifecycle> claimsModuleVmReference;
    private string? providerPharmacy;
    private string? postCode;

    public ProviderSearchViewModel4(
        ISearchLifecycle claimsModuleVmReference,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IClaimFlowService> claimFlowService,
        Lazy<IProviderApi> providerApi,
        Lazy<IExceptionLogger> logService)
        : base(analyticsService, claimFlowService)
    {
        this.claimsModuleVmReference = new WeakReference<ISearchLifecycle>(claimsModuleVmReference);
        this.analyticsService = analyticsService;
        this.providerApi = providerApi;
        this.logService = logService;

        this.AddValidationRule(vm => vm.ProviderPharmacy, vm => !string.IsNullOrEmpty(vm.ProviderPharmacy), AppResources.ClaimScreenValidProviderPharmacyNameRequired);
        // A null postcode gives null?.Length, which is not equal to 4, so it fails here; "123"
        // fails, "12a4" passes this rule but fails the next.
        this.AddValidationRule(vm => vm.PostCode, vm => vm.PostCode?.Length == 4, AppResources.ClaimScreenPostCodeLength);
        // Null or empty is mapped to an empty string, which the regex accepts, so this rule only
        // reports non-digit characters.
        this.AddValidationRule(vm => vm.PostCode, vm => NumbersRegex.Value.IsMatch(string.IsNullOrEmpty(vm.PostCode) ? string.Empty : vm.PostCode), AppResources.ClaimScreenValidPostCodeRequired);
    }

    public string? ProviderPharmacy
    {
        get => this.providerPharmacy;

        set
        {
            this.SetProperty(ref this.providerPharmacy, value, nameof(this.ProviderPharmacy));
        }
    }

    public string? PostCode
    {
        get => this.postCode;

        set
        {
            this.SetProperty(ref this.postCode, value, nameof(this.PostCode));
        }
    }

    public void ClearSearchFields()
    {
        // Validation is switched off while both fields are reset to empty so the required and
        // length rules do not fire, then switched back on.
        this.ValidationDisabled = true;
        this.ProviderPharmacy = string.Empty;
        this.PostCode = string.Empty;

        this.ValidationDisabled = false;
    }

    public async Task<OperationResult> GetResultsAsync(long customerSubGroupId, CancellationToken token)
    {
        // Invalid input returns a success result without calling the API or notifying the owner.
        if (!await this.ValidateAsync())
        {
            return OperationResult.Success();
        }

        var isCancelled = false;
        var resultsMessage = string.Empty;
        var throwAuthExceptions = false;
        HealthProvider[]? results = null;

        try
        {
            await this.SearchStartedAsync();

            results = await this.providerApi.Value.GetProvidersByNameAsync(
                this.ProviderPharmacy!,
                this.PostCode!,
                customerSubGroupId,
                token);
            // Cancellation arriving after the API returns still goes to the cancelled branch, but
            // results is already set, so the end notification gets its length.
            token.ThrowIfCancellationRequested();

            // Null or empty results are logged with the entered name and still returned through
            // WithProviders.
            if (results == null || !results.Any())
            {
                this.analyticsService.Value.LogEvent(StringTable.Text126, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(StringTable.Text019, this.ProviderPharmacy!) });
            }
            else
            {
                this.analyticsService.Value.LogEvent(StringTable.Text091);
            }

            return OperationResult.WithProviders(results);
        }
        catch (OperationCanceledException)
        {
            // we don't want cancelled operations to logged as error
            // also don't want to show cancelled exception to app users
            isCancelled = true;
        }
        catch (Exception exception)
        {
            await this.logService.Value.LogHandledExceptionAsync(exception);
            resultsMessage = exception.Message;
            // Refit's ApiException sets this flag false; any other exception sets it true.
            throwAuthExceptions = !(exception is ApiException);
        }
        finally
        {
            // Runs on every path, including the return above; the count is null when the API call
            // threw.
            await this.SearchEndedAsync(results?.Length);
        }

        // Cancellation leaves the message empty, so only a failure with a non-empty exception
        // message logs this event.
        if (!string.IsNullOrEmpty(resultsMessage))
        {
            this.analyticsService.Value.LogEvent(StringTable.Text092, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(StringTable.Text014, resultsMessage) });
        }

        return OperationResult.Failure(resultsMessage, isCancelled, throwAuthExceptions);
    }

    private async Task SearchStartedAsync()
    {
        if (this.claimsModuleVmReference.TryGetTarget(out var vm))
        {
            await vm.SearchStartedAsync();
        }
    }

    private async Task SearchEndedAsync(int? count)
    {
        if (this.claimsModuleVmReference.TryGetTarget(out var vm))
        {
            await vm.SearchEndedAsync(this, count);
        }
    }
}
