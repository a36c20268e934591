/*
 * Provides one step of a claim wizard that looks up a single health provider by number and
 * supplies it as search results. A validation rule, registered in the constructor, checks the
 * number against a shared regular expression. GetResultsAsync validates, zero-pads the number,
 * queries the provider API and logs analytics for found, not-found and error outcomes. Listeners
 * hear about progress through two weak events, ValidationChanged and ProviderFound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Refit;
using WeakEvent;

namespace App.Claims
{
    public sealed class ProviderLookupViewModel : WizardStepBase<ProviderLookupViewModel>
        , ISearchResultsSource
    {
        private readonly Lazy<IProviderApi> providerApi;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        /// <summary>
        /// Built once on first use from the string table and shared by every instance.
        /// </summary>
        private static readonly Lazy<System.Text.RegularExpressions.Regex> providerNumberPattern = 
            new Lazy<System.Text.RegularExpressions.Regex>(() => new System.Text.RegularExpressions.Regex(
                StringTable3.Get(48186)));
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly WeakEventSource<EventArgs> validationChangedSource = new WeakEventSource<EventArgs>();
        private readonly WeakEventSource<int?> providerFoundSource = new WeakEventSource<int?>();
        private string providerNumber;
        private readonly ISearchModeHost parent;
        /// <summary>
        /// Stores the injected services and registers the single validation rule on ProviderNumber.
        /// </summary>
        public ProviderLookupViewModel(
            ISearchModeHost searchModeHost,
            Lazy<IAnalyticsService> analytics,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IProviderApi> api,
            Lazy<IExceptionLogger> logger)
            : base(analytics, claimFlowService)
        {
            parent = searchModeHost;
            providerApi = api;
            exceptionLogger = logger;
            analyticsService = analytics;
            this.AddValidationRule(
                    c => c.ProviderNumber,
                    c => providerNumberPattern.Value.IsMatch(!string.IsNullOrEmpty(c.ProviderNumber) ? c.ProviderNumber : string.Empty),
                    AppResources.ClaimScreenValidProviderNumberRequired);
        }
        /// <summary>
        /// Weak subscriptions, so a subscriber is not kept alive by this view model.
        /// </summary>
        public event EventHandler<EventArgs> ValidationChanged
        {
            add => this.validationChangedSource.Subscribe(value);
            remove => this.validationChangedSource.Unsubscribe(value);
        }
        /// <summary>
        /// The argument is 1 when a provider was found and null otherwise.
        /// </summary>
        public event EventHandler<int?> ProviderFound
        {
            add => this.providerFoundSource.Subscribe(value);
            remove => this.providerFoundSource.Unsubscribe(value);
        }
        public ISearchModeHost Parent => parent;
        public string ProviderNumber
        {
            get => this.providerNumber;

            set => this.SetProperty(ref providerNumber, value);
        }
        /// <summary>
        /// Validation is switched off around the clear and switched back on afterwards, so the
        /// clearing assignment happens with validation disabled.
        /// </summary>
        public void Reset()
        {
            this.ValidationDisabled = true;
            this.ProviderNumber = string.Empty;
            this.ValidationDisabled = false;
        }
        public async Task<OperationResult> GetResultsAsync(long searchId, CancellationToken cancellationToken)
        {
            // When validation fails, a success result is returned without querying the API.
            if (!await this.ValidateAsync())
            {
                return OperationResult.Success();
            }
            var cancelled = false;
            var errorMessage = string.Empty;
            var isUnexpectedError = false;
            HealthProvider provider = null;
            try
            {
                // Raised only after validation has passed and before the lookup starts.
                this.validationChangedSource.Raise(this, EventArgs.Empty);
                // Left-pads with zeros to seven characters, so "1234" becomes "0001234"; longer
                // input is unchanged.
                var id = this.ProviderNumber.PadLeft(7, '0');

                provider = await this.providerApi.Value.GetProviderByIdAsync(id, cancellationToken);
                if (provider == null)
                {
                    this.analyticsService.Value.LogEvent(
                    StringTable.Text127,
                    new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(
                                StringTable.Text019,
                                this.ProviderNumber)
                        });
                }
                else
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text093);
                }
                // Checked after the lookup and its analytics, so a late cancellation discards a
                // provider that was already found.
                cancellationToken.ThrowIfCancellationRequested();
                return OperationResult.WithProviders(
                    provider != null
                        ? new List<HealthProvider>
                              {
                                  provider
                              }
                        : Enumerable.Empty<HealthProvider>());
            }
            catch (OperationCanceledException)
            {
                cancelled = true;
            }
            catch (Exception e)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
                // ApiException counts as an expected error and any other exception as unexpected.
                isUnexpectedError = !(e is ApiException);
                errorMessage = e.Message;
            }
            finally
            {
                // Runs on every path, including the successful return; a cancellation after a
                // provider was found still reports 1.
                this.providerFoundSource.Raise(this, provider != null ? new int?(1) : null);
            }
            // Error analytics are logged only when the caught exception had a non-empty message.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                this.analyticsService.Value.LogEvent(
                    StringTable.Text094,
                    new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(
                                        StringTable.Text014,
                                        errorMessage)
                        });
            }
            // Reached only after an exception; a cancellation gives an empty message with
            // cancelled set to true.
            return OperationResult.Failure(errorMessage, cancelled, isUnexpectedError);
        }
    }
}
