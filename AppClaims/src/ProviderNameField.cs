/*
 * View model for a provider search by name and postcode, and home of the shared SearchByNameAsync
 * that the pharmacy search also calls. Both setters pass the value through
 * StringExtensions.TrimTrailingWhitespace before storing it, and four rules check the fields.
 * GetResultsAsync passes the current values to the shared search. That search validates the field,
 * notifies a still-alive parent host, queries the provider API and logs analytics events. It
 * reports the end to the host in every outcome past validation, then returns a
 * ProviderLookupResult.
 */
using System.Text.RegularExpressions;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

/// <summary>
/// Search for a provider by name and postcode.
/// </summary>
public sealed class ProviderNameField : ViewModelBase2<ProviderNameField>, IProviderNumberViewModel
{
    /// <summary>
    /// Unanchored, so the pattern matches four consecutive digits anywhere; together with the
    /// length rule, a valid postcode is four digits and "30a0" fails.
    /// </summary>
    private static readonly Lazy<Regex> PostCodeRegex = new Lazy<Regex>(() => new Regex("[0-9]{4}"));
    private readonly WeakReference<ISearchStateHost> parent;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<IProviderApi> providerApi;
    private readonly Lazy<ILoggingService> loggingService;
    private string providerName;
    private string postCode;

    public ProviderNameField(ISearchStateHost parent, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ClaimFlowContext> claimFlowContext, Lazy<IProviderApi> providerApi, Lazy<ILoggingService> loggingService)
        : base(analyticsTracker, claimFlowContext)
    {
        this.parent = new WeakReference<ISearchStateHost>(parent);
        this.analyticsTracker = analyticsTracker;
        this.providerApi = providerApi;
        this.loggingService = loggingService;

        this.AddValidationRule(vm => vm.ProviderName, vm => !string.IsNullOrEmpty(vm.ProviderName), AppResources.ClaimScreenValidProviderNameRequired);
        this.AddValidationRule(vm => vm.PostCode, vm => !string.IsNullOrEmpty(vm.PostCode), AppResources.ClaimScreenValidPostCodeRequired);
        // An empty postcode passes this rule, so only the required rule and the pattern rule
        // report it, and both use the same message.
        this.AddValidationRule(vm => vm.PostCode, vm => string.IsNullOrEmpty(vm.PostCode) || vm.PostCode.Length == 4, AppResources.ClaimScreenPostCodeLength);
        // A null postcode is tested as an empty string, which this pattern never matches.
        this.AddValidationRule(vm => vm.PostCode, vm => PostCodeRegex.Value.IsMatch(string.IsNullOrEmpty(vm.PostCode) ? string.Empty : vm.PostCode), AppResources.ClaimScreenValidPostCodeRequired);
    }

    public string ProviderName
    {
        get => this.providerName;
        set => this.SetProperty(ref this.providerName, StringExtensions.TrimTrailingWhitespace(value));
    }

    public string PostCode
    {
        get => this.postCode;
        set => this.SetProperty(ref this.postCode, StringExtensions.TrimTrailingWhitespace(value));
    }

    public void Reset()
    {
        // Validation is suspended while both fields are emptied, then resumed.
        this.ValidationDisabled = true;
        this.ProviderName = string.Empty;
        this.PostCode = string.Empty;
        this.ValidationDisabled = false;
    }

    public Task<ProviderLookupResult> GetResultsAsync(long latestVersion, CancellationToken cancellationToken)
    {
        // Passes this field and its parent so that the shared search can validate it and notify
        // the host.
        return SearchByNameAsync(this, this.parent, this.ProviderName, this.PostCode, latestVersion, this.providerApi, this.analyticsTracker, this.loggingService, cancellationToken);
    }

    /// <summary>
    /// Validates the search, then looks providers up by name and postcode, telling the parent when
    /// the search starts and ends.
    /// </summary>
    internal static async Task<ProviderLookupResult> SearchByNameAsync<TStep>(
        ViewModelBase2<TStep> search,
        WeakReference<ISearchStateHost> parent,
        string name,
        string postCode,
        long latestVersion,
        Lazy<IProviderApi> providerApi,
        Lazy<IAnalyticsTracker> analyticsTracker,
        Lazy<ILoggingService> loggingService,
        CancellationToken cancellationToken)
        where TStep : WizardStepBase<TStep>
    {
        // Invalid input returns a None-status result without touching the host or the API.
        if (!await search.ValidateAsync())
        {
            return ProviderLookupResult.Invalid();
        }

        // Outcome flags set by the catch blocks and read after finally to build the failure
        // result.
        var isCancelled = false;
        var exceptionMessage = string.Empty;
        var isUnexpectedException = false;
        ProviderDetails[] results = null;

        try
        {
            // The host is told only while the weak reference still holds it.
            if (parent.TryGetTarget(out var host))
            {
                await host.SearchStartedAsync();
            }

            results = await providerApi.Value.GetProvidersByNameAsync(name, postCode, latestVersion, cancellationToken);
            // Checks again so that a cancel landing just as the call returns is still treated as
            // cancelled.
            cancellationToken.ThrowIfCancellationRequested();

            // A null or empty response logs one event with the searched name; any results log a
            // different event without parameters.
            if (results == null || !results.Any())
            {
                analyticsTracker.Value.LogEvent(StringTable.Text126, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text019, name) }, false, false, null);
            }
            else
            {
                analyticsTracker.Value.LogEvent(StringTable.Text091, null, false, false, null);
            }

            // A null response becomes an empty array, so Providers is never null on success.
            return ProviderLookupResult.FromProviders(results ?? Array.Empty<ProviderDetails>());
        }
        catch (OperationCanceledException)
        {
            // Cancellation is not logged; it becomes a Cancelled result after finally has run.
            isCancelled = true;
        }
        catch (Exception ex)
        {
            await loggingService.Value.LogHandledExceptionAsync(ex);
            exceptionMessage = ex.Message;
            // A Refit ApiException, meaning the server answered with an error status, counts as
            // expected and gives Failed; any other exception gives NetworkError.
            isUnexpectedException = ex is not Refit.ApiException;
        }
        finally
        {
            // Runs on success, cancellation and error alike, passing the result count, or null
            // when no results arrived. The cast holds for both callers here, since each implements
            // IProviderNumberViewModel.
            if (parent.TryGetTarget(out var host))
            {
                await host.SearchEndedAsync((IProviderNumberViewModel)search, results?.Length);
            }
        }

        // Only an exception with a non-empty message is logged to analytics; cancellation never
        // is.
        if (!string.IsNullOrEmpty(exceptionMessage))
        {
            analyticsTracker.Value.LogEvent(StringTable.Text092, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, exceptionMessage) }, false, false, null);
        }

        // Reached only on cancellation or error; a cancellation gives Cancelled with an empty
        // error text.
        return ProviderLookupResult.Failure(exceptionMessage, isCancelled, isUnexpectedException);
    }
}
