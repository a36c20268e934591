/*
 * Holds the working state of a retail claim (chosen provider, preselected member and treatment
 * date, provider search results, email and bank account details), saves it into the string map
 * `ClaimData`, and submits the finished claim. `Initialise` registers for refresh messages and
 * fills the email and bank fields from the current session and the last claim's bank account;
 * `OnDeactivated` removes that registration. `SaveState` writes each field under its property
 * name, and `RestoreState` reads the same keys back, passing any other key to the base class.
 * `SubmitClaimAsync` gets the request from the subclass's `BuildClaimRequest`, sends it with a
 * timeout, then updates statistics, the claims cache, navigation and extras usage, or shows an
 * error dialog.
 */
namespace App.Claims {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

    using JetBrains.Annotations;

    using Newtonsoft.Json;
    
    /// <summary>
    /// Base type for retail claim flows, holding the provider, member and bank details of a claim.
    /// </summary>
    internal abstract class RetailClaimFlowBase<TRequest> : ClaimFlowBase, IClaimOperations, IClaimFlowHost, IClaimFlowSerializer, IClaimFlowSubmitter
        where TRequest : RetailClaimRequest
    {
        /// <summary>
        /// Static field of a generic class, so one lock is shared by every instance of the same
        /// closed type. `LoadLastClaimBankDetailsAsync` takes it so that a fetch started by
        /// `Initialise` and one started by a refresh message run one after the other, not side by
        /// side.
        /// </summary>
        private static readonly AsyncLockProvider lockProvider = new AsyncLockProvider();

        /// <summary>
        /// The membership service of the current session.
        /// </summary>
        protected readonly Lazy<MembershipService> ClaimSession;

        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<IClaimsCache> claimsCache;
        private readonly Lazy<IExtrasUsageService> extrasUsageService;
        private readonly Lazy<IClaimNavigation> claimNavigation;
        private readonly Lazy<IClaimsStatisticsService> claimsStatisticsService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        /// <summary>
        /// Stays null until first read; the `SearchResults` getter creates it on demand.
        /// </summary>
        private ObservableCollection<ProviderDetails> searchResults;

        private string emailAddress;
        private string accountName;
        private string accountNumber;
        private string accountBsb;
        private string bankName;

        private decimal totalCost;

        private DateTime? preSelectedTreatmentDate;

        private long? preSelectedMemberId;

        private ProviderDetails selectedProvider;

        private SearchMode2 searchMode = SearchMode2.Default2;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetailClaimFlowBase{TRequest}"/> class.
        /// </summary>
        /// <param name="dialogServiceLazy">A lazy instance of <see cref="IExtendedDialogService"/>.</param>
        /// <param name="claimSessionLazy">A lazy instance of <see cref="MembershipService"/>.</param>
        /// <param name="membershipApiLazy">A lazy instance of <see cref="IMembershipApi"/>.</param>
        /// <param name="claimsCacheLazy">A lazy instance of <see cref="IClaimsCache"/>.</param>
        /// <param name="claimNavigationLazy">A lazy instance of <see cref="IClaimNavigation"/>.</param>
        /// <param name="claimsStatisticsServiceLazy">A lazy instance of <see cref="IClaimsStatisticsService"/>.</param>
        /// <param name="loggingService">A lazy instance of <see cref="ILoggingService"/>.</param>
        /// <param name="claimUploadQueueLazy">A lazy instance of <see cref="IClaimUploadQueue"/>.</param>
        /// <param name="extrasUsageServiceLazy">A lazy instance of <see cref="IExtrasUsageService"/>.</param>
        /// <param name="analyticsTrackerLazy">A lazy instance of <see cref="IAnalyticsTracker"/>.</param>
        /// <param name="claimFlowContextLazy">A lazy instance of <see cref="ClaimFlowContext"/>.</param>
        /// <param name="jobQueueLazy">A lazy instance of <see cref="IJobQueue"/>.</param>
        /// <param name="jobQueueProcessorLazy">A lazy instance of <see cref="IJobQueueProcessor"/>.</param>
        /// <param name="sharedMessengerLazy">A lazy instance of <see cref="ISharedMessenger"/>.</param>
        protected RetailClaimFlowBase(
            [NotNull] Lazy<IExtendedDialogService> dialogServiceLazy,
            [NotNull] Lazy<MembershipService> claimSessionLazy,
            [NotNull] Lazy<IMembershipApi> membershipApiLazy,
            [NotNull] Lazy<IClaimsCache> claimsCacheLazy,
            [NotNull] Lazy<IClaimNavigation> claimNavigationLazy,
            [NotNull] Lazy<IClaimsStatisticsService> claimsStatisticsServiceLazy,
            [NotNull] Lazy<ILoggingService> loggingService,
            [NotNull] Lazy<IClaimUploadQueue> claimUploadQueueLazy,
            [NotNull] Lazy<IExtrasUsageService> extrasUsageServiceLazy,
            [NotNull] Lazy<IAnalyticsTracker> analyticsTrackerLazy,
            [NotNull] Lazy<ClaimFlowContext> claimFlowContextLazy,
            [NotNull] Lazy<IJobQueue> jobQueueLazy,
            [NotNull] Lazy<IJobQueueProcessor> jobQueueProcessorLazy,
            [NotNull] Lazy<ISharedMessenger> sharedMessengerLazy)
            : base(claimFlowContextLazy, claimUploadQueueLazy, dialogServiceLazy, analyticsTrackerLazy, loggingService, jobQueueLazy, jobQueueProcessorLazy, sharedMessengerLazy)
        {
            // Only the `Lazy` wrappers are stored here, so no service is created until code reads
            // its `Value`.
            this.claimNavigation = claimNavigationLazy;
            this.claimsStatisticsService = claimsStatisticsServiceLazy;
            this.sharedMessenger = sharedMessengerLazy;
            this.loggingService = loggingService;
            this.dialogService = dialogServiceLazy;
            this.membershipApi = membershipApiLazy;
            this.ClaimSession = claimSessionLazy;
            this.claimsCache = claimsCacheLazy;
            this.extrasUsageService = extrasUsageServiceLazy;
        }

        /// <inheritdoc />
        public override ClaimFlowType FlowType { get => ClaimFlowType.RetailStandard; }

        /// <summary>
        /// Gets or sets the selected provider.
        /// </summary>
        /// <value>The selected provider.</value>
        public ProviderDetails SelectedProvider
        {
            get => this.selectedProvider;

            // Every state property writes through `SetAndSave`. The property names also serve as
            // the `ClaimData` keys in `SaveState` and `RestoreState`, so renaming a property
            // changes its stored key, and state saved under the old name no longer restores.
            set => this.SetAndSave(ref this.selectedProvider, value);
        }

        /// <summary>
        /// Gets or sets the pre selected member's ID.
        /// </summary>
        public long? PreSelectedMemberId
        {
            get => this.preSelectedMemberId;

            set => this.SetAndSave(ref this.preSelectedMemberId, value);
        }

        /// <summary>
        /// Gets or sets the pre selected treatment date with the expense being claimed.
        /// </summary>
        public DateTime? PreSelectedTreatmentDate
        {
            get => this.preSelectedTreatmentDate;
            set => this.SetAndSave(ref this.preSelectedTreatmentDate, value);
        }

        /// <summary>
        /// Gets the search results.
        /// </summary>
        public ObservableCollection<ProviderDetails> SearchResults
        {
            // Never returns null: the first read creates an empty collection and stores it in the
            // field directly, without going through `SetAndSave`.
            get => this.searchResults ??= new ObservableCollection<ProviderDetails>();

            set => this.SetAndSave(ref this.searchResults, value);
        }

        /// <summary>
        /// Gets or sets the provider search mode.
        /// </summary>
        /// <value>The provider search mode.</value>
        public SearchMode2 SearchMode
        {
            get => this.searchMode;

            set => this.SetAndSave(ref this.searchMode, value);
        }

        /// <summary>Gets or sets the total cost.</summary>
        /// <value>Total cost.</value>
        public decimal TotalCost
        {
            get => this.totalCost;

            set => this.SetAndSave(ref this.totalCost, value);
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        public string EmailAddress
        {
            get => this.emailAddress;
            set => this.SetAndSave(ref this.emailAddress, value);
        }

        /// <summary>
        /// Gets or sets the account name.
        /// </summary>
        public string AccountName
        {
            get => this.accountName;
            set => this.SetAndSave(ref this.accountName, value);
        }

        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        public string AccountNumber
        {
            get => this.accountNumber;
            set => this.SetAndSave(ref this.accountNumber, value);
        }

        /// <summary>
        /// Gets or sets the account BSB.
        /// </summary>
        public string AccountBsb
        {
            get => this.accountBsb;

            set => this.SetAndSave(ref this.accountBsb, value);
        }

        /// <summary>
        /// Gets or sets the name of the bank.
        /// </summary>
        public string BankName
        {
            get => this.bankName;

            set => this.SetAndSave(ref this.bankName, value);
        }

        /// <summary>
        /// Gets the claim flow
        /// </summary>
        public IClaimFlow ClaimFlow
        {
            // Returns this instance; a value passed to the setter is ignored.
            get { return this; }
            set
            {
            }
        }

        /// <inheritdoc/>
        public override async void Initialise()
        {
            // `SuppressSave` stays true through base initialisation and the awaited account
            // refresh. Because the method is `async void`, the caller regains control at the first
            // await, while the flag is still set. `RefreshAccountDetailsAsync` catches its own
            // exceptions, so the reset on the last line is always reached.
            this.SuppressSave = true;

            base.Initialise();

            // Paired with the `Unregister` call in `OnDeactivated`; each message then triggers
            // another account refresh through `OnRefreshRequested`.
            this.sharedMessenger.Value.Register<RefreshRequestedMessage>(this, this.OnRefreshRequested);

            await this.RefreshAccountDetailsAsync();

            this.SuppressSave = false;
        }

        /// <inheritdoc />
        public override void RestoreState(Dictionary<string, string> viewModelState)
        {
            try
            {
                this.SuppressSave = true;

                // The whole incoming map becomes the new `ClaimData`, so keys this class doesn't
                // handle are kept. The loop reads the `Keys` snapshot of the concurrent
                // dictionary.
                this.ClaimData = new ConcurrentDictionary<string, string>(viewModelState);

                foreach (string key in this.ClaimData.Keys)
                {
                    string state = viewModelState[key];

                    // Null or empty entries are skipped, and the property keeps its current value.
                    // Null objects are saved as the JSON text "null", which is not empty, so they
                    // reach the switch; for example, "null" deserialises to a null
                    // `PreSelectedMemberId`.
                    if (string.IsNullOrEmpty(state))
                    {
                        continue;
                    }

                    switch (key)
                    {
                        // Each case reverses the matching line in `SaveState`. Object values go
                        // through `JsonConvert`, while the five string fields were stored as raw
                        // text and are assigned directly.
                        case nameof(this.SelectedProvider):
                            this.SelectedProvider = JsonConvert.DeserializeObject<ProviderDetails>(state);
                            break;
                        case nameof(this.PreSelectedMemberId):
                            this.PreSelectedMemberId = JsonConvert.DeserializeObject<long?>(state);
                            break;
                        case nameof(this.PreSelectedTreatmentDate):
                            this.PreSelectedTreatmentDate = JsonConvert.DeserializeObject<DateTime?>(state);
                            break;
                        case nameof(this.CurrentModality):
                            this.CurrentModality = JsonConvert.DeserializeObject<ClaimModality>(state);
                            break;
                        case nameof(this.SearchResults):
                            this.SearchResults = JsonConvert.DeserializeObject<ObservableCollection<ProviderDetails>>(state);
                            break;
                        case nameof(this.SearchMode):
                            this.SearchMode = JsonConvert.DeserializeObject<SearchMode2>(state);
                            break;
                        case nameof(this.EmailAddress):
                            this.EmailAddress = state;
                            break;
                        case nameof(this.AccountName):
                            this.AccountName = state;
                            break;
                        case nameof(this.AccountNumber):
                            this.AccountNumber = state;
                            break;
                        case nameof(this.AccountBsb):
                            this.AccountBsb = state;
                            break;
                        case nameof(this.BankName):
                            this.BankName = state;
                            break;
                        default:
                            // Unknown keys go to the base class one at a time, each in a
                            // single-entry dictionary.
                            base.RestoreState(new Dictionary<string, string> { { key, state } });
                            break;
                    }
                }
            }
            finally
            {
                // Runs even if `JsonConvert` throws on malformed text, so a failed restore does
                // not leave saving suppressed.
                this.SuppressSave = false;
            }
        }

        /// <inheritdoc />
        public override async Task SubmitClaimAsync(Action completionAction)
        {
            // The wait dialog is shown before the request is built and stays up until the response
            // has been processed. On the null path it is dismissed before the slow-submission
            // handling.
            await this.dialogService.Value.ShowWaitAsync();

            TRequest claimRequest = this.BuildClaimRequest();

            // A null result from the base timeout helper is passed to `HandleSlowSubmissionAsync`,
            // and the method stops there.
            IRequestIdentified response = await this.SubmitWithTimeoutAsync(claimRequest);
            if (response == null)
            {
                await this.dialogService.Value.DismissWaitAsync();
                await this.HandleSlowSubmissionAsync();
                return;
            }

            // The `as` cast gives null when the response is not a `ClaimResponse2`.
            // `ProcessClaimResponseAsync` then only logs, and the type check below skips
            // `HandleClaimResponseAsync`.
            await this.ProcessClaimResponseAsync(response as ClaimResponse2, claimRequest);

            await this.dialogService.Value.DismissWaitAsync();

            if (response is ClaimResponse2 claimResponse)
            {
                // The raw response body is the combined `ClaimDetail`. It being null is what sends
                // `HandleClaimResponseAsync` down its error path.
                await this.HandleClaimResponseAsync(completionAction, claimResponse.RawClaimResponseStatus, claimResponse.RawClaimResponseBody);
            }
        }

        /// <inheritdoc />
        protected override void SaveState()
        {
            // Creates the map if it is missing, so saving works even when no state was ever
            // restored.
            if (this.ClaimData == null)
            {
                this.ClaimData = new ConcurrentDictionary<string, string>();
            }

            // Objects are written as JSON and strings as raw text. Keys and formats must stay in
            // step with the switch in `RestoreState`.
            this.ClaimData[nameof(this.SelectedProvider)] =
                JsonConvert.SerializeObject(this.SelectedProvider);
            this.ClaimData[nameof(this.PreSelectedMemberId)] = JsonConvert.SerializeObject(this.PreSelectedMemberId);
            this.ClaimData[nameof(this.PreSelectedTreatmentDate)] =
                JsonConvert.SerializeObject(this.PreSelectedTreatmentDate);
            this.ClaimData[nameof(this.CurrentModality)] =
                JsonConvert.SerializeObject(this.CurrentModality);
            this.ClaimData[nameof(this.SearchResults)] = JsonConvert.SerializeObject(this.SearchResults);
            this.ClaimData[nameof(this.SearchMode)] = JsonConvert.SerializeObject(this.SearchMode);
            this.ClaimData[nameof(this.EmailAddress)] = this.EmailAddress;
            this.ClaimData[nameof(this.AccountName)] = this.AccountName;
            this.ClaimData[nameof(this.AccountNumber)] = this.AccountNumber;
            this.ClaimData[nameof(this.AccountBsb)] = this.AccountBsb;
            this.ClaimData[nameof(this.BankName)] = this.BankName;

            // The base class writes its own entries after these.
            base.SaveState();
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            this.sharedMessenger.Value.Unregister<RefreshRequestedMessage>(this);

            base.OnDeactivated();
        }

        /// <summary>
        /// Builds the treatment items list to be included in the claim subission.
        /// </summary>
        /// <returns>A <see cref="IList{T}"/> of <see cref="TreatmentItem2"/>.</returns>
        protected abstract IList<TreatmentItem2> BuildTreatmentItemsList();

        /// <summary>
        /// Builds the claim request.
        /// </summary>
        /// <returns>A instance of <typeparamref name="TRequest"/>.</returns>
        protected abstract TRequest BuildClaimRequest();

        /// <summary>
        /// A null response is logged as a handled exception. A response with a body triggers a
        /// statistics refresh. Cancellation is ignored and any other exception is logged and not
        /// rethrown, so `SubmitClaimAsync` still dismisses the wait dialog.
        /// </summary>
        private async Task ProcessClaimResponseAsync(ClaimResponse2 claimResponse, RetailClaimRequest claimRequest)
        {
            try
            {
                if (claimResponse == null)
                {
                    string savedClaim = string.Empty;

                    await this.loggingService.Value.LogHandledExceptionAsync(new Exception(AppResources.ClaimDetailsLogMessage + savedClaim));
                }
                else if (claimResponse.RawClaimResponseBody != null)
                {
                    await this.claimsStatisticsService.Value.RefreshStatisticsAsync();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// The saved claim is discarded before either branch, so it is dropped on error responses
        /// as well. With a combined claim, the cache is updated, the cached copy is opened in claim
        /// detail, and extras usage is invalidated; `completionAction` runs in `finally`, even if
        /// one of those steps throws.
        /// </summary>
        private async Task HandleClaimResponseAsync(Action completionAction, ClaimResponseStatus rawClaimResponseStatus, ClaimDetail combinedClaim)
        {
            await this.DiscardSavedClaimAsync();

            if (combinedClaim != null)
            {
                try
                {
                    ClaimDetail cachedClaim = await this.claimsCache.Value.UpdateCacheWithCombinedClaimAsync(combinedClaim);

                    await this.claimNavigation.Value.NavigateToClaimDetailAsync(cachedClaim, null, false);

                    await this.InvalidateExtrasUsageAsync(combinedClaim);
                }
                finally
                {
                    completionAction?.Invoke();
                }

                return;
            }

            // `?.` passes a null result to `GetMessages` when the status is null.
            ClaimResultMessages.GetMessages(rawClaimResponseStatus?.ClaimResult, out string errorMessage, out string errorTitle);

            // The mapped dialog, which calls `CloseClaim` when dismissed, is used only when both
            // title and message are non-empty. Otherwise the generic network error is shown, with
            // no callback.
            if (!string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(errorTitle))
            {
                await this.dialogService.Value.ShowMessage(errorMessage, errorTitle, AppResources.OkButton, this.CloseClaim);
            }
            else
            {
                await this.dialogService.Value.ShowMessage(AppResources.NetworkErrorDescription, AppResources.NetworkErrorTitle, AppResources.OkButton, null);
            }
        }

        /// <summary>
        /// Does nothing until the session reports ready. The email is copied from the session only
        /// when empty, so an entered or restored address is kept. Exceptions are logged rather than
        /// thrown, since callers are `async void` and a fire-and-forget `Task.Run`.
        /// </summary>
        private async Task RefreshAccountDetailsAsync()
        {
            try
            {
                if (!await this.ClaimSession.Value.IsReadyAsync())
                {
                    return;
                }

                if (string.IsNullOrEmpty(this.EmailAddress))
                {
                    this.EmailAddress = this.ClaimSession.Value.PreferredEmailDetail;
                }

                await this.LoadLastClaimBankDetailsAsync();
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        private void OnRefreshRequested(object sender, RefreshRequestedMessage message)
        {
            if (!message.ShouldRefresh)
            {
                return;
            }
            
            // Fire-and-forget: the handler returns at once, and the refresh runs on the thread
            // pool.
            Task.Run(this.RefreshAccountDetailsAsync);
        }

        private async Task InvalidateExtrasUsageAsync(ClaimDetail combinedClaim)
        {
            // A null claim or an empty item list leaves extras usage untouched.
            BenefitItem[]? items = combinedClaim?.Items;
            if (items == null || items.Length == 0)
            {
                return;
            }

            // Keeps the suffixes of items that paid a benefit, once each. For example, items
            // (suffix 1, paid 20), (suffix 1, paid 5) and (suffix 2, paid 0) give {1}. The query
            // runs only when `InvalidateAsync` enumerates it.
            IEnumerable<int> suffixes = items.Where(j => j.BenefitPaid > 0).Select(j => j.Suffix).Distinct();
            await this.extrasUsageService.Value.InvalidateAsync(suffixes);
        }

        private async Task LoadLastClaimBankDetailsAsync()
        {
            using (await lockProvider.LockAsync())
            {
                try
                {
                    // Without a membership there is nothing to look up.
                    Membership2 membership = this.ClaimSession.Value.Membership;
                    if (membership == null)
                    {
                        return;
                    }

                    // A missing membership ID or suffix is sent as 0, and the call cannot be
                    // cancelled.
                    BankAccountDetails member = await this.membershipApi.Value.LastAncillaryClaimBankAsync(membership.MembershipId.GetValueOrDefault(), membership.MembershipSuffix.GetValueOrDefault(), CancellationToken.None);

                    this.ApplyBankDetails(member);
                }
                catch (Exception ex)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Returns early when the details are null, or when name, BSB and number are all filled.
        /// Otherwise only empty fields are filled, so partly entered details survive. `BankName` is
        /// not part of the early test, so if the other three are set, an empty bank name stays
        /// empty.
        /// </summary>
        private void ApplyBankDetails(BankAccountDetails? member)
        {
            if ((!string.IsNullOrEmpty(this.AccountName)
                && !string.IsNullOrEmpty(this.AccountBsb)
                && !string.IsNullOrEmpty(this.AccountNumber))
                || member == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.AccountName))
            {
                this.AccountName = member.AccountName;
            }

            if (string.IsNullOrEmpty(this.AccountNumber))
            {
                this.AccountNumber = member.AccountNumber;
            }

            if (string.IsNullOrEmpty(this.BankName))
            {
                // Joins the institution and branch names, each passed through `ToPascalCase`, with
                // the resource separator. A null branch adds nothing after the separator. An empty
                // institution name sets the bank name to an empty string.
                this.BankName = !string.IsNullOrEmpty(member.FinancialInstitutionName) ? $"{member.FinancialInstitutionName?.ToPascalCase(false)}{AppResources.ClaimsBankDetailsSeparator}{member.BranchName?.ToPascalCase(false)}" : string.Empty;
            }

            if (string.IsNullOrEmpty(this.AccountBsb))
            {
                this.AccountBsb = member.BsbNumber;
            }
        }
    }
}
