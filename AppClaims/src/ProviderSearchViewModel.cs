/*
 * Holds the provider name and four-digit post code a user enters in a claim step, checks them, and
 * runs a provider search through the provider API. GetResultsAsync validates first, tells the
 * weakly held parent that a search started, calls the API, logs an analytics event for empty or
 * non-empty results, and wraps the outcome in an OperationResult. Cancellation and other
 * exceptions become a failure result instead of being rethrown. The parent is told that the search
 * ended from a finally block, so every search that passes validation ends with that notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed class ProviderSearchViewModel : WizardStepBase<ProviderSearchViewModel>, ISearchResultsSource
    {
        /// <summary>
        /// Held weakly so this view model does not keep its parent alive; start and end
        /// notifications are skipped once the parent has been collected.
        /// </summary>
        private readonly WeakReference<ISearchLifecycle> searchMethodReference;
        private readonly Lazy<IProviderApi> providersApi;
        private readonly Lazy<IExceptionLogger> fileLogger;
        private readonly Lazy<IAnalyticsService> analyticsService;
        /// <summary>
        /// The pattern is unanchored, so it matches any string containing four digits in a row;
        /// together with the length rule below it requires exactly four digits.
        /// </summary>
        private static readonly Lazy<Regex> PostCodeRegex = new Lazy<Regex>(() => new Regex("[0-9]{4}"));
        private readonly ISearchModeHost searchModeHost;
        private string providerName;
        private string postCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderSearchViewModel"/> class.
        /// ViewModel for the Search Screen.
        /// </summary>
        /// <param name="searchMethod">Weakly referenced parent that is told when a search starts and ends.</param>
        /// <param name="analyticsService">Analytics service used to log analytic events.</param>
        /// <param name="claimFlowService">Claim flow service passed to the base view model.</param>
        /// <param name="providersApi">Instance of Provider API.</param>
        /// <param name="fileLogger">Pass an instance of the exception logger.</param>
        public ProviderSearchViewModel(ISearchLifecycle searchMethod, Lazy<IAnalyticsService> analyticsService, Lazy<IClaimFlowService> claimFlowService, Lazy<IProviderApi> providersApi, Lazy<IExceptionLogger> fileLogger)
            : base(analyticsService, claimFlowService)
        {
            this.searchMethodReference = new WeakReference<ISearchLifecycle>(searchMethod);

            // Parent stays null when the lifecycle object does not also implement ISearchModeHost.
            if (searchMethod is ISearchModeHost host)
            {
                this.searchModeHost = host;
            }
            
            this.providersApi = providersApi;		
            this.fileLogger = fileLogger;
            this.analyticsService = analyticsService;

            this.AddValidationRule(
               (vm => vm.ProviderName),
               vm => !string.IsNullOrEmpty(vm.ProviderName),
               AppResources.ClaimScreenValidProviderNameRequired);

            this.AddValidationRule(
                vm => vm.PostCode,
                vm => !string.IsNullOrEmpty(vm.PostCode),
                AppResources.ClaimScreenValidPostCodeRequired);

            // An empty post code passes this rule so that it is reported by the required rules;
            // "20001" fails here even though it matches the digit pattern.
            this.AddValidationRule(
               vm => vm.PostCode,
               vm => string.IsNullOrEmpty(vm.PostCode) || vm.PostCode.Length == 4,
               AppResources.ClaimScreenPostCodeLength);

            // Null is mapped to empty because Regex.IsMatch throws on a null input; empty then
            // fails the match, and so does "12a4" even though its length is 4.
            this.AddValidationRule(
                vm => vm.PostCode,
                vm => PostCodeRegex.Value.IsMatch(string.IsNullOrEmpty(vm.PostCode) ? string.Empty : vm.PostCode),
                AppResources.ClaimScreenValidPostCodeRequired);
        }

        /// <summary>
        /// Gets Search Method parent reference.
        /// </summary>
        public ISearchModeHost Parent => this.searchModeHost;

        /// <summary>
        ///  Gets or sets the provider name.
        /// </summary>
        public string ProviderName
        {
            get => this.providerName;
            set => SetProperty(ref this.providerName, StringExtensions.TrimTrailingWhitespace(value));
        }

        /// <summary>
        /// Gets or sets the post code.
        /// </summary>
        public string PostCode
        {
            get => this.postCode;
            set => SetProperty(ref this.postCode, StringExtensions.TrimTrailingWhitespace(value));
        }

        /// <summary>
        /// Clears the search fields while validation is disabled.
        /// </summary>
        public void ClearSearch()
        {
            this.ValidationDisabled = true;
            this.ProviderName = string.Empty;
            this.PostCode = string.Empty;
            // ValidationDisabled is always false after the call, whatever it was before.
            this.ValidationDisabled = false;
        }

        /// <summary>
        /// Gets the search results.
        /// </summary>
        /// <param name="memberSequenceId">Member sequence number for which search has to be performed.</param>
        /// <param name="cancellationToken">Cancellation token for Search API call.</param>
        /// <returns>Search Results.</returns>
        public async Task<OperationResult> GetResultsAsync(long memberSequenceId, CancellationToken cancellationToken)
        {
            // Invalid input returns a success result without calling the API and without any start
            // or end notification.
            if (!await this.ValidateAsync())
            {
                return OperationResult.Success();
            }

            bool isSearchCancelled = false;
            string searchError = string.Empty;
            bool httpRequestFailed = false;
            HealthProvider[] searchResults = null;

            try
            {
                await this.SearchStartedAsync();

                searchResults = await providersApi.Value.GetProvidersByNameAsync(ProviderName, PostCode, memberSequenceId, cancellationToken);

                // Checked again after the call, so a cancellation that arrives after the response
                // still ends as a cancelled result and not as a provider list.
                cancellationToken.ThrowIfCancellationRequested();

                // A null response counts as empty for analytics but is still passed to
                // WithProviders as null.
                if (searchResults == null || !searchResults.Any())
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text126, new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(StringTable.Text019, ProviderName),
                    }, false, false, null);
                }
                else
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text091, null, false, false, null);
                }

                return OperationResult.WithProviders(searchResults);
            }
            catch (OperationCanceledException)
            {
                isSearchCancelled = true;
            }
            catch (Exception exception)
            {
                await this.fileLogger.Value.LogHandledExceptionAsync(exception);

                searchError = exception.Message;
                // True for any exception other than Refit.ApiException; an ApiException, which
                // Refit raises for an error response from the server, leaves it false.
                httpRequestFailed = !(exception is Refit.ApiException);
            }
            finally
            {
                // Runs after the successful return as well. The count is null when the API threw
                // before assigning or returned null. The task is discarded, so the method returns
                // without waiting for the parent to handle the end of the search.
                _ = this.SearchEndedAsync(searchResults?.Length);
            }

            // A cancellation leaves searchError empty, so a cancelled search logs no error event,
            // and neither does an exception whose message is empty.
            if (!string.IsNullOrEmpty(searchError))
            {
                this.analyticsService.Value.LogEvent(StringTable.Text092, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text014, searchError),
                }, false, false, null);
            }

            return OperationResult.Failure(searchError, isSearchCancelled, httpRequestFailed);
        }

        private async Task SearchStartedAsync()
        {
            if (this.searchMethodReference.TryGetTarget(out ISearchLifecycle method))
            {
                await method.SearchStartedAsync();
            }
        }

        /// <summary>
        /// result is the number of providers found, or null when no array came back.
        /// </summary>
        private async Task SearchEndedAsync(int? result)
        {
            if (this.searchMethodReference.TryGetTarget(out ISearchLifecycle method))
            {
                await method.SearchEndedAsync(this, result);
            }
        }
    }
}
