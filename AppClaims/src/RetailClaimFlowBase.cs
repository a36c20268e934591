/*
 * Holds the provider search, email and bank account fields of a retail claim flow, saves them to a
 * string dictionary and restores them, and submits a request that a subclass builds. Initialise
 * registers for MembershipState messages and then fills the email and bank details once the
 * membership session is ready; a later message with a complete suffix repeats that fill on a
 * background task. SubmitClaimAsync shows a wait indicator and submits. It then either logs the
 * failure or refreshes statistics, and finally navigates to the claim detail or shows an error
 * with a retry. Bank details are fetched under a static lock and only fill blank fields, so values
 * the user already entered are kept.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using C = Bravavel.Mobile.MyBravavel.Core.Constants;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    internal abstract class RetailClaimFlowBase<TClaimRequest> : ClaimFlowBase, IProviderSearchStep, IClaimFlowStep, IBankAccountStep, IEmailStep
        where TClaimRequest : RetailClaimRequest
    {
        /// <summary>
        /// Static in a generic class, so there is one lock per closed type. Flows with the same
        /// TClaimRequest share it, which keeps overlapping calls from Initialise and membership
        /// messages from interleaving the lookup and the fill.
        /// </summary>
        private static readonly AsyncLock BankDetailsLock = new AsyncLock();

        protected readonly Lazy<IMembershipSession> claimDataService;
        private readonly Lazy<IClaimNavigation2> claimFlowNavigationService;
        private readonly Lazy<IClaimCache> claimCache;
        private readonly Lazy<IExtrasUsageService> claimTrackerCacheService;
        private readonly Lazy<IMessenger> messenger;
        private readonly Lazy<IUserFeedbackService> dialogService;
        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<IStatisticsService> statisticsService;
        private readonly Lazy<IExceptionLogger> crashService;
        private ObservableCollection<HealthProvider> searchResults;
        private string emailAddress;
        private string accountName;
        private string accountNumber;
        private string accountBsb;
        private string bankName;
        private decimal totalCost;
        private DateTime? preSelectedTreatmentDate;
        private long? preSelectedMemberId;
        private HealthProvider selectedProvider;
        /// <summary>
        /// The search starts in Third mode until RestoreState or a step changes it.
        /// </summary>
        private ProviderSearchKind searchMode = ProviderSearchKind.Third;

        public override ClaimFlowType FlowType { get; } = ClaimFlowType.RetailStandard;

        public HealthProvider SelectedProvider { get => selectedProvider; set => SetAndNotify(ref selectedProvider, value); }

        public long? PreSelectedMemberId { get => preSelectedMemberId; set => SetAndNotify(ref preSelectedMemberId, value); }

        public DateTime? PreSelectedTreatmentDate { get => preSelectedTreatmentDate; set => SetAndNotify(ref preSelectedTreatmentDate, value); }

        public ObservableCollection<HealthProvider> SearchResults
        {
            // The empty collection is created on first read so that bindings and SaveState never
            // see null; this lazy assignment raises no change notification.
            get => searchResults ??= new ObservableCollection<HealthProvider>();
            set => SetAndNotify(ref searchResults, value);
        }

        public ProviderSearchKind SearchMode { get => searchMode; set => SetAndNotify(ref searchMode, value); }

        public decimal TotalCost { get => totalCost; set => SetAndNotify(ref totalCost, value); }

        public string EmailAddress { get => emailAddress; set => SetAndNotify(ref emailAddress, value); }

        public string AccountName { get => accountName; set => SetAndNotify(ref accountName, value); }

        public string AccountNumber { get => accountNumber; set => SetAndNotify(ref accountNumber, value); }

        public string AccountBsb { get => accountBsb; set => SetAndNotify(ref accountBsb, value); }

        public string BankName { get => bankName; set => SetAndNotify(ref bankName, value); }

        /// <summary>
        /// Lets the step interfaces reach the flow itself; assignments are ignored.
        /// </summary>
        public IClaimFlow ClaimFlow { get => this; set { } }

        protected RetailClaimFlowBase(
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IMembershipSession> claimDataService,
            Lazy<IMembershipApi> membershipApi,
            Lazy<IClaimCache> claimCache,
            Lazy<IClaimNavigation2> claimFlowNavigationService,
            Lazy<IStatisticsService> statisticsService,
            Lazy<IExceptionLogger> crashService,
            Lazy<IClaimQueue> claimQueue,
            Lazy<IExtrasUsageService> claimTrackerCacheService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IPersistentQueue> persistentQueue,
            Lazy<IJobQueueProcessor> jobQueueProcessor,
            Lazy<IMessenger> messenger)
            : base(claimFlowService, claimQueue, dialogService, analyticsService, crashService, persistentQueue, jobQueueProcessor, messenger)
        {
            this.claimFlowNavigationService = claimFlowNavigationService;
            this.statisticsService = statisticsService;
            this.claimTrackerCacheService = claimTrackerCacheService;
            this.messenger = messenger;
            this.dialogService = dialogService;
            this.membershipApi = membershipApi;
            this.crashService = crashService;
            this.claimCache = claimCache;
            this.claimDataService = claimDataService;
        }

        /// <summary>
        /// Being async void, callers cannot await this. IsDirty stays true until the email and bank
        /// lookups finish. PopulateEmailAddress catches its own failures, so none escape here.
        /// </summary>
        public override async void Initialise()
        {
            IsDirty = true;

            base.Initialise();
            // Registers before the first await so a membership message that arrives during the
            // lookup is still handled; OnDeactivated removes the registration.
            messenger.Value.Register<MembershipState>(this, OnMembershipStateMessage);
            await PopulateEmailAddress();

            IsDirty = false;
        }

        /// <summary>
        /// Copies the whole dictionary so that entries with empty values are kept for the next
        /// SaveState, then applies only the non-empty ones. JSON-encoded keys written by SaveState
        /// go to dedicated parsers, and plain string keys fall to SetPropertyValue. The try/finally
        /// clears IsDirty even if a parser throws.
        /// </summary>
        public override void RestoreState(Dictionary<string, string> cachedState)
        {
            IsDirty = true;
            try
            {
                // A null cachedState makes the ConcurrentDictionary constructor throw
                // ArgumentNullException; the finally still resets IsDirty.
                ClaimState = new ConcurrentDictionary<string, string>(cachedState);
                foreach (var key in ClaimState.Keys)
                {
                    var value = cachedState[key];
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    switch (key)
                    {
                        case nameof(this.SearchMode):
                            this.SetSearchMode(value);
                            break;

                        case nameof(this.CurrentModality):
                            this.SetCurrentModality(value);
                            break;

                        case nameof(this.SelectedProvider):
                            this.SetSelectedProvider(value);
                            break;

                        case nameof(this.SearchResults):
                            this.SetSearchResults(value);
                            break;

                        case nameof(this.PreSelectedMemberId):
                            this.SetPreSelectedMember(value);
                            break;

                        case nameof(this.PreSelectedTreatmentDate):
                            this.SetPreSelectedTreatmentDate(value);
                            break;

                        case "Attachments":
                            this.ApplyAttachments(value);
                            break;

                        default:
                            this.SetPropertyValue(key, value);
                            break;
                    }
                }
            }
            finally
            {
                IsDirty = false;
            }
        }

        public override async Task SubmitClaimAsync(Action loadingAction)
        {
            await this.dialogService.Value.ShowWaitAsync();

            var claimRequest = BuildClaimRequest();

            // A null result means no response came back, so the wait indicator is dismissed and
            // the takes-longer dialog is shown instead.
            var submitClaimResult = await SubmitRequestAsync(claimRequest);

            if (submitClaimResult != null)
            {
                // If the result is not a ClaimEnvelope, the cast gives null and the handler logs
                // it, and the type check below then skips result handling. The wait indicator
                // stays up until the statistics refresh is done.
                await HandleClaimResponseAsync(submitClaimResult as ClaimEnvelope, claimRequest);
                await this.dialogService.Value.DismissWaitAsync();

                if (submitClaimResult is ClaimEnvelope result)
                {
                    await ActionCombinedClaimResult(
                        loadingAction,
                        result.RawClaimResponseStatus,
                        result.RawClaimResponseBody);
                }
            }
            else
            {
                await this.dialogService.Value.DismissWaitAsync();
                await ShowTakesLongerDialogAsync();
            }
        }

        /// <summary>
        /// Plain strings are stored as they are, while objects and nullable values are stored as
        /// JSON. JsonConvert writes null as the text "null", which is non-empty, so RestoreState
        /// passes it on to the parsers instead of skipping it.
        /// </summary>
        protected override void SaveState()
        {
            if (ClaimState == null)
            {
                ClaimState = new ConcurrentDictionary<string, string>();
            }

            ClaimState[nameof(this.EmailAddress)] = this.EmailAddress;
            ClaimState[nameof(this.SelectedProvider)] = JsonConvert.SerializeObject(SelectedProvider);
            ClaimState[nameof(this.AccountName)] = this.AccountName;
            ClaimState[nameof(this.AccountNumber)] = this.AccountNumber;
            ClaimState[nameof(this.AccountBsb)] = this.AccountBsb;
            ClaimState[nameof(this.BankName)] = this.BankName;
            ClaimState[nameof(this.SearchResults)] = JsonConvert.SerializeObject(SearchResults);
            ClaimState[nameof(this.CurrentModality)] = JsonConvert.SerializeObject(this.CurrentModality);
            ClaimState[nameof(this.PreSelectedTreatmentDate)] =
                JsonConvert.SerializeObject(PreSelectedTreatmentDate);
            ClaimState[nameof(this.PreSelectedMemberId)] = JsonConvert.SerializeObject(PreSelectedMemberId);
            ClaimState[nameof(this.SearchMode)] = JsonConvert.SerializeObject(this.SearchMode);
            // The base runs only after all of this flow's keys are written.
            base.SaveState();
        }

        protected override void OnDeactivated()
        {
            // After this, the messenger no longer calls OnMembershipStateMessage on a deactivated
            // flow.
            messenger.Value.Unregister<MembershipState>(this);
            base.OnDeactivated();
        }

        protected abstract IList<ClaimItem4> BuildTreatmentItemsList();

        /// <summary>
        /// This is called on every submit, retries included, so a retry rebuilds the request from
        /// the current property values.
        /// </summary>
        protected abstract TClaimRequest BuildClaimRequest();

        /// <summary>
        /// A null response is logged as a handled exception, and a response with a body triggers a
        /// statistics refresh. Cancellation is swallowed and any other failure is logged, so this
        /// does not throw back into SubmitClaimAsync unless logging itself fails.
        /// </summary>
        private async Task HandleClaimResponseAsync(ClaimEnvelope response, RetailClaimRequest request)
        {
            try
            {
                if (response == null)
                {
                    var errorMessage = string.Empty;
                    await crashService.Value.LogHandledExceptionAsync(
                        new Exception($"{C.HandledExceptions.ClaimsApiResultButErrorSubmittingClaim} " + errorMessage));
                }
                else if (response.RawClaimResponseBody != null)
                {
                    await statisticsService.Value.RefreshStatisticsAsync();
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (OperationCanceledException)
            {
                // Ignore this exception.
            }
            catch (Exception ex)
            {
                await crashService.Value.LogHandledExceptionAsync(ex);
            }
        }

        // ReSharper disable once ExcessiveIndentation
        // ReSharper disable once FunctionComplexityOverflow
        private async Task ActionCombinedClaimResult(
            Action loadingAction,
            ClaimResponse2 claimResponse,
            ClaimHeader combinedClaimResult)
        {
            // The saved claim is discarded before the success or error branch, so both paths drop
            // it.
            await DiscardSavedClaimAsync();

            // A non-null combined header is treated as success.
            if (combinedClaimResult != null)
            {
                try
                {
                    var claimResult = await claimCache.Value.UpdateCacheWithCombinedClaimAsync(combinedClaimResult);
                    await claimFlowNavigationService.Value.NavigateToClaimDetailAsync(claimResult, null, false);
                    await CleanUpClaimData(combinedClaimResult);
                }
                finally
                {
                    // loadingAction runs even if the cache update or navigation throws; the
                    // exception still propagates afterwards.
                    loadingAction?.Invoke();
                }

                return;
            }

            // Without a header, the title and message are looked up from the claim result; a null
            // response passes null.
            ClaimErrorMessages.GetErrorMessages(
                claimResponse?.ClaimResult,
                out var errorTitle,
                out var errorMessage);

            // If either text is missing, a generic snack bar is shown whose retry button resubmits
            // through RetrySubmitClaim.
            if (string.IsNullOrEmpty(errorTitle) || string.IsNullOrEmpty(errorMessage))
            {
                this.dialogService.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => RetrySubmitClaim(loadingAction), false);
                return;
            }

            // When both texts are present, OK closes the stored claim instead of offering a retry.
            await this.dialogService.Value.ShowMessage(
                errorTitle,
                errorMessage,
                AppResources.OkButton,
                CloseStoredClaim);
        }

        /// <summary>
        /// async void so it fits the snack bar's Action callback; failures from SubmitClaimAsync
        /// are not observed by the caller.
        /// </summary>
        private async void RetrySubmitClaim(Action loadingAction)
        {
            await SubmitClaimAsync(loadingAction);
        }

        /// <summary>
        /// Invalidates the usage cache only for suffixes that had a benefit paid. For example,
        /// items with suffix 01 paid 20, 01 paid 5 and 02 paid 0 invalidate just 01, once. An empty
        /// or null item list returns early.
        /// </summary>
        private async Task CleanUpClaimData(ClaimHeader combinedClaimResult)
        {
            if (combinedClaimResult?.Items == null || combinedClaimResult.Items.Length == 0)
            {
                return;
            }

            await claimTrackerCacheService.Value.InvalidateAsync(
                 combinedClaimResult.Items
                .Where(x => x.BenefitPaid.GetValueOrDefault(0) > 0)
                .Select(x => x.Suffix)
                .Distinct());
        }

        /// <summary>
        /// With no membership nothing is fetched. Missing ids default to 0, and any failure is
        /// logged rather than thrown.
        /// </summary>
        private async Task PopulateBankingDetails()
        {
            using (await BankDetailsLock.LockAsync())
            {
                try
                {
                    var membership = this.claimDataService.Value.Membership;
                    if (membership != null)
                    {
                        var bankDetails = await this.membershipApi.Value.LastAncillaryClaimBankAsync(
                            membership.MembershipId.GetValueOrDefault(),
                            membership.MembershipSuffix.GetValueOrDefault(),
                            CancellationToken.None);

                        FillInBankDetails(bankDetails);
                    }
                }
                catch (Exception ex)
                {
                    await this.crashService.Value.LogHandledExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Returns early while the session is not ready; a later complete-suffix membership message
        /// runs this again. The email is only filled when blank, so user input survives, and bank
        /// details are fetched only after readiness.
        /// </summary>
        private async Task PopulateEmailAddress()
        {
            try
            {
                var isReady = await claimDataService.Value.IsReadyAsync();
                if (!isReady)
                {
                    return;
                }

                if (string.IsNullOrEmpty(EmailAddress))
                {
                    EmailAddress = this.claimDataService.Value.PreferredEmailDetail;
                }

                await PopulateBankingDetails();
            }
            catch (Exception ex)
            {
                await this.crashService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Messages without a complete suffix are ignored. The fill runs on the thread pool so the
        /// messenger's caller is not blocked. The task is not awaited, but PopulateEmailAddress
        /// catches its own failures.
        /// </summary>
        private void OnMembershipStateMessage(object recipient, MembershipState message)
        {
            if (!message.HasCompleteSuffix)
            {
                return;
            }

            Task.Run(async () =>
            {
                await PopulateEmailAddress();
            });
        }

        /// <summary>
        /// Skips when there is no result or when name, BSB and number are all set; BankName is not
        /// part of that check. Each field is then filled only if blank. For example, with only
        /// AccountName entered, the number, BSB and a blank bank name come from the result.
        /// </summary>
        private void FillInBankDetails(BankAccountDetails result)
        {
            if (result is null || (!string.IsNullOrEmpty(this.AccountName) &&
            !string.IsNullOrEmpty(this.AccountBsb) && !string.IsNullOrEmpty(this.AccountNumber)))
            {
                return;
            }

            if (string.IsNullOrEmpty(this.AccountName))
            {
                this.AccountName = result.AccountName;
            }

            if (string.IsNullOrEmpty(this.AccountNumber))
            {
                this.AccountNumber = result.AccountNumber;
            }

            if (string.IsNullOrEmpty(this.BankName))
            {
                // Produces "Institution: Branch" with each part converted by ToPascalCase(false).
                // A null branch leaves nothing after the colon, and an empty institution name
                // gives an empty string.
                this.BankName = !string.IsNullOrEmpty(result.FinancialInstitutionName)
                    ? $"{result
                             .FinancialInstitutionName
                             ?.ToPascalCase(false)}: {result.BranchName?.ToPascalCase(false)}"
                    : string.Empty;
            }

            if (string.IsNullOrEmpty(this.AccountBsb))
            {
                this.AccountBsb = result.BsbNumber;
            }
        }
    }
}
