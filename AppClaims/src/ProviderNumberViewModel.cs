using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Refit;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// Provides behavior for the provider number entry of a claim.
    /// </summary>
    public sealed class ProviderNumberViewModel : ViewModelBase2<ProviderNumberViewModel>, IProviderNumberViewModel
    {
        private readonly Lazy<IProviderApi> providerApi;

        private readonly Lazy<ILoggingService> loggingService;

        private readonly Lazy<IAnalyticsTracker> analyticsTracker;

        /// <summary>
        /// Weak event sources let the screen subscribe without this view model keeping it alive.
        /// </summary>
        private readonly WeakEventSource<EventArgs> changed = new WeakEventSource<EventArgs>();

        private readonly WeakEventSource<int?> countChanged = new WeakEventSource<int?>();

        private readonly ClaimContext parent;

        private string providerNumber;

        /// <summary>
        /// Initialize a new instance of a <see cref="ProviderNumberViewModel"/>.
        /// </summary>
        /// <param name="parent">The parent claim context.</param>
        /// <param name="analyticsTracker">The analytics tracker which can be lazy loaded.</param>
        /// <param name="claimFlowContext">The claim flow context which can be lazy loaded.</param>
        /// <param name="providerApi">The provider API which lazily loaded.</param>
        /// <param name="loggingService">The logging service which can be lazy loaded.</param>
        public ProviderNumberViewModel(
            ClaimContext parent,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ClaimFlowContext> claimFlowContext,
            Lazy<IProviderApi> providerApi,
            Lazy<ILoggingService> loggingService)
            : base(analyticsTracker, claimFlowContext)
        {
            this.parent = parent;
            this.providerApi = providerApi;
            this.loggingService = loggingService;
            this.analyticsTracker = analyticsTracker;

            // Add validation rules
            this.AddValidationRule(
                vm => vm.ProviderNumber,
                vm => providerNumberRegex.Value.IsMatch(string.IsNullOrEmpty(vm.ProviderNumber) ? string.Empty : vm.ProviderNumber),
                AppResources.ClaimScreenValidProviderNumberRequired);
        }

        /// <summary>
        /// The provider lookup started event handler.
        /// </summary>
        public event EventHandler<EventArgs> Changed
        {
            add
            {
                this.changed.Subscribe(value);
            }

            remove
            {
                this.changed.Unsubscribe(value);
            }
        }

        /// <summary>
        /// The provider lookup completed event handler.
        /// </summary>
        public event EventHandler<int?> CountChanged
        {
            add
            {
                this.countChanged.Subscribe(value);
            }

            remove
            {
                this.countChanged.Unsubscribe(value);
            }
        }

        /// <summary>
        /// The parent claim context.
        /// </summary>
        public ClaimContext Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Built once per process on first use and shared by all instances.
        /// </summary>
        static readonly Lazy<Regex> providerNumberRegex = new Lazy<Regex>(() => new Regex(ResourceStrings.GetString(52643)));

        /// <summary>
        /// Gets or sets the provider number.
        /// </summary>
        public string ProviderNumber
        {
            get
            {
                return this.providerNumber;
            }

            set
            {
                this.SetProperty(ref this.providerNumber, value, nameof(ProviderNumber));
            }
        }

        /// <summary>
        /// Clears the entered provider number.
        /// </summary>
        public void Reset()
        {
            this.ValidationDisabled = true;
            // IsResetting stays true while the property is set, so the base class can tell this
            // clear from user input.
            this.ProviderNumber = string.Empty;
            this.ValidationDisabled = false;
        }

        /// <summary>
        /// Looks up the provider for the entered provider number.
        /// </summary>
        /// <param name="latestVersion">The proviously saved data.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The provider lookup result.</returns>
        public async Task<ProviderLookupResult> GetResultsAsync(long latestVersion, CancellationToken cancellationToken)
        {
            // Failing validation returns before the Changed event, so listeners see neither a
            // start nor a count for a rejected number.
            if (!await this.ValidateAsync())
            {
                return ProviderLookupResult.Invalid();
            }

            // These flags carry the outcome out of the catch blocks into the single failure result
            // below.
            var isCancelled = false;
            var exceptionMessage = string.Empty;
            var isUnexpectedException = false;

            ProviderDetails latestProviderEnquiry = null;
            try
            {
                this.changed.Raise(this, EventArgs.Empty);
    
                // Get provider details
                var paddedProviderNumber = this.ProviderNumber.PadLeft(7, '0');
                // The padded value is sent; analytics below record the number as typed. A number
                // of seven or more characters is passed unchanged, e.g. "1234" becomes "0001234".
                latestProviderEnquiry = await this.providerApi.Value.GetProviderByIdAsync(paddedProviderNumber, cancellationToken);
    
                if (latestProviderEnquiry == null)
                {
                    // If provider number wasn't returned to us then record it in analytics
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimCheckApiNoProvidersReturned, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ClaimCheckInputField, this.ProviderNumber) });
                }
                else
                {
                    // Otherwise assume general business as success
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimCheckApiSuccessResult);
                }

                // Checked after analytics are logged, so a cancellation that arrives once the call
                // has returned still becomes a cancelled failure and not a success.
                cancellationToken.ThrowIfCancellationRequested();

                // A null result gives an empty list, so the caller tells "no provider" apart from
                // a failure by the list and not by null.
                return ProviderLookupResult.FromProviders(latestProviderEnquiry != null ? new List<ProviderDetails> { latestProviderEnquiry } : Enumerable.Empty<ProviderDetails>());
            }
            catch (OperationCanceledException)
            {
                isCancelled = true;
            }
            catch (Exception ex)
            {
                // Logging is awaited before the message is read; if it throws, the failure result
                // is never built.
                await this.loggingService.Value.LogHandledExceptionAsync(ex);

                exceptionMessage = ex.Message;

                // Anything other than an API failure is unexpected.
                isUnexpectedException = !(ex is ApiException);
            }
            finally
            {
                // Runs on every exit from the try, including the early success return, so
                // subscribers always get a count: 1 when a provider came back, null when none did,
                // the lookup threw or was cancelled.
                this.countChanged.Raise(this, latestProviderEnquiry != null ? 1 : null);
            }

            // Only the general catch sets a message, so a cancellation or a caught exception whose
            // Message is empty logs no error event.
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                // Log this handled error.
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimCheckApiErrorResult, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ClaimCheckApiErrorResponse, exceptionMessage) });
            }

            // Reached only after an exception; the try block returns on every path that finishes
            // normally.
            return ProviderLookupResult.Failure(exceptionMessage, isCancelled, isUnexpectedException);
        }
    }
}
