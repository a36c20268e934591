/*
 * Drives a pharmacy claim through a fixed sequence of steps: attachments, provider selection,
 * treatment items, payment details, review, and terms. Initialise subscribes to attachment changes
 * and membership messages, fills the email, and starts a background load that prefills bank
 * details from the member's last claim; OnDeactivated removes both subscriptions. SaveState writes
 * each field into ClaimState as a string, using JSON for structured or nullable values, and
 * RestoreState sends each key back through a typed setter. SubmitClaimAsync builds one request
 * from the treatment lines, selected provider, bank fields and attachments, submits it, and then
 * either opens the created claim or shows an error with a retry.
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
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Submit a pharmacy claim view model.
    /// </summary>
    internal sealed class PharmacyClaimViewModel : ClaimFlowBase, ConsultClaimFlow, ITreatmentStep<ProcedureLine>, IClaimFlowStep, IStepList, IAttachmentsStep, IPharmacySearchStep, IBankAccountStep, IEmailStep
    {
        /// <summary>
        /// Static, so a single lock is shared by every instance. Bank detail loads started by
        /// Initialise and by membership messages therefore run one at a time and never interleave
        /// their writes to the account fields.
        /// </summary>
        private static readonly AsyncLock BankDetailsLock = new AsyncLock();

        /// <summary>
        /// The order of this array is the order in which Steps exposes the claim steps.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<ClaimStep> claimSteps = new[]
        {
            ClaimStep.AttachmentsStep,
            ClaimStep.PharmacySelectProvider,
            ClaimStep.PharmacyTreatmentItems,
            ClaimStep.PaymentDetails,
            ClaimStep.ClaimReviewStep,
            ClaimStep.GenericTermsAndConditions,
        };

        /// <summary>
        /// Each dependency is resolved only when its Value is first read. Several of these are also
        /// passed to the base constructor.
        /// </summary>
        private readonly Lazy<IMembershipSession> membershipService;
        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IStatisticsService> statisticsService;
        private readonly Lazy<IClaimCache> claimCache;
        private readonly Lazy<IExtrasUsageService> extrasUsageService;
        private readonly Lazy<IClaimNavigation2> claimNavigation;
        private readonly Lazy<IMessenger> messenger;

        private ObservableCollection<ProcedureLine> treatmentList;
        private HealthProvider selectedProvider;
        private ObservableCollection<HealthProvider> searchResults;
        private long? preSelectedMemberId;
        private DateTime? preSelectedTreatmentDate;
        private decimal totalCost;
        private string bankName;
        private string accountName;
        private string accountNumber;
        private string accountBsb;
        /// <summary>
        /// BuildRequest only checks for the Second scope, so the default Third scope, like any
        /// other scope, takes the provider-based branch.
        /// </summary>
        private PharmacySearchScope searchMode = PharmacySearchScope.Third;
        /// <summary>
        /// Created once and never replaced, so the CollectionChanged handler added in Initialise
        /// stays attached to the same instance until OnDeactivated removes it.
        /// </summary>
        private readonly ObservableCollection<UploadItem> attachments = new ObservableCollection<UploadItem>();
        private string email;
        private string providerPharmacy;
        private string postCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="PharmacyClaimViewModel"/> class.
        /// </summary>
        /// <param name="claimFlowService">Claim flow service</param>
        /// <param name="claimQueue">Claim queue</param>
        /// <param name="userFeedbackService">User feedback service</param>
        /// <param name="analyticsService">Analytics service</param>
        /// <param name="exceptionLogger">Exception logger</param>
        /// <param name="persistentQueue">Persistent queue</param>
        /// <param name="jobQueueProcessor">Job queue processor</param>
        /// <param name="membershipService">membership service</param>
        /// <param name="membershipApi">membership api</param>
        /// <param name="statisticsService">Statistics service</param>
        /// <param name="claimCache">Claim cache</param>
        /// <param name="extrasUsageService">Extras usage service</param>
        /// <param name="claimNavigation">Claim navigation</param>
        /// <param name="messenger">Messenger</param>
        public PharmacyClaimViewModel(Lazy<IClaimFlowService> claimFlowService, Lazy<IClaimQueue> claimQueue, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IAnalyticsService> analyticsService, Lazy<IExceptionLogger> exceptionLogger, Lazy<IPersistentQueue> persistentQueue, Lazy<IJobQueueProcessor> jobQueueProcessor, Lazy<IMembershipSession> membershipService, Lazy<IMembershipApi> membershipApi, Lazy<IStatisticsService> statisticsService, Lazy<IClaimCache> claimCache, Lazy<IExtrasUsageService> extrasUsageService, Lazy<IClaimNavigation2> claimNavigation, Lazy<IMessenger> messenger)
            : base(claimFlowService, claimQueue, userFeedbackService, analyticsService, exceptionLogger, persistentQueue, jobQueueProcessor, messenger)
        {
            this.membershipService = membershipService;
            this.membershipApi = membershipApi;
            this.exceptionLogger = exceptionLogger;
            this.userFeedbackService = userFeedbackService;
            this.statisticsService = statisticsService;
            this.claimCache = claimCache;
            this.extrasUsageService = extrasUsageService;
            this.claimNavigation = claimNavigation;
            this.messenger = messenger;
        }

        /// <inheritdoc/>
        public IEnumerable<ClaimStep> Steps => this.claimSteps;

        /// <inheritdoc />
        public string UploadDescription => this.CurrentModality?.UploadDescription ?? AppResources.RetailUploadDescription;

        /// <summary>
        /// Gets or sets the selected provider.
        /// </summary>
        public HealthProvider SelectedProvider
        {
            get => this.selectedProvider;
            set => this.SetAndNotify(ref this.selectedProvider, value);
        }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        public ObservableCollection<HealthProvider> SearchResults
        {
            get => this.searchResults;
            set => this.SetAndNotify(ref this.searchResults, value);
        }

        /// <summary>
        /// Gets or sets the Pre selected membership number.
        /// </summary>
        public long? PreSelectedMemberId
        {
            get
            {
                return this.preSelectedMemberId;
            }

            set => this.SetAndNotify(ref this.preSelectedMemberId, value);
        }

        /// <summary>
        /// Gets or sets the Pre selected treatment date.
        /// </summary>
        public DateTime? PreSelectedTreatmentDate
        {
            get => this.preSelectedTreatmentDate;
            set => this.SetAndNotify(ref this.preSelectedTreatmentDate, value);
        }

        /// <summary>
        /// Gets or sets the list of treatments.
        /// </summary>
        public ObservableCollection<ProcedureLine> TreatmentList
        {
            // Created on first read, so readers never get null. Assigning null through the setter
            // makes the next read create a fresh empty collection.
            get => this.treatmentList ?? (this.treatmentList = new ObservableCollection<ProcedureLine>());
            set => this.SetAndNotify(ref this.treatmentList, value);
        }

        /// <summary>
        /// Gets or sets the Total cost.
        /// </summary>
        public decimal TotalCost
        {
            get => this.totalCost;
            set => this.SetAndNotify(ref this.totalCost, value);
        }

        /// <summary>
        /// Gets or sets the Bank name.
        /// </summary>
        public string BankName
        {
            get => this.bankName;
            set => this.SetAndNotify(ref this.bankName, value);
        }

        /// <summary>
        /// Gets or sets the Account name.
        /// </summary>
        public string AccountName
        {
            get => this.accountName;
            set => this.SetAndNotify(ref this.accountName, value);
        }

        /// <summary>
        /// Gets or sets the Account number.
        /// </summary>
        public string AccountNumber
        {
            get => this.accountNumber;
            set => this.SetAndNotify(ref this.accountNumber, value);
        }

        /// <summary>
        /// Gets or sets the Account bsb.
        /// </summary>
        public string AccountBsb
        {
            get => this.accountBsb;
            set => this.SetAndNotify(ref this.accountBsb, value);
        }

        /// <summary>
        /// Gets or sets the Search mode.
        /// </summary>
        public PharmacySearchScope SearchMode
        {
            get => this.searchMode;
            set => this.SetAndNotify(ref this.searchMode, value);
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        public string EmailAddress
        {
            get => this.email;
            set => this.SetAndNotify(ref this.email, value);
        }

        /// <summary>
        /// Gets or sets the Name of the Provider.
        /// </summary>
        public string ProviderPharmacy
        {
            get => this.providerPharmacy;
            set => this.SetAndNotify(ref this.providerPharmacy, value);
        }

        /// <summary>
        /// Gets or sets the Post code.
        /// </summary>
        public string PostCode
        {
            get => this.postCode;
            set => this.SetAndNotify(ref this.postCode, value);
        }

        /// <summary>
        /// Gets or sets the pharmacy claim flow.
        /// </summary>
        public IClaimFlow ClaimFlow
        {
            // Always returns this view model. The setter discards any value assigned to it.
            get => this;
            set { }
        }

        /// <inheritdoc/>
        public string[] ValidExtensions => new[] { ".png", ".jpg", ".jpeg", ".pdf", ".heic", ".heif", ".gif" };

        /// <inheritdoc />
        public ObservableCollection<UploadItem> Attachments => this.attachments;

        /// <inheritdoc/>
        public override ClaimFlowType FlowType => ClaimFlowType.Pharmacy;

        /// <inheritdoc />
        public override void Initialise()
        {
            // IsDirty stays true while the member details and base initialisation set properties,
            // and is reset to false only after both have finished.
            this.IsDirty = true;
            // The subscription is added here and removed in OnDeactivated. Each Initialise must be
            // paired with one deactivation, or the handler is attached more than once.
            this.Attachments.CollectionChanged += this.OnCollectionChanged;
            // Later membership messages can fill the member details again once the suffix is
            // complete. This covers the case where membership was not yet available at this point.
            this.messenger.Value.Register<MembershipState>(this, this.OnMembershipStateChanged);
            this.InitialiseMemberDetails();
            // Runs after the member details are set, so the email is already populated when the
            // base initialisation runs.
            base.Initialise();
            this.IsDirty = false;
        }

        /// <inheritdoc />
        public override async Task SubmitClaimAsync(Action callback)
        {
            // The wait indicator is dismissed on both branches below before any dialog, navigation
            // or snack bar is shown.
            await this.userFeedbackService.Value.ShowWaitAsync();

            var submitClaimRequest = this.BuildRequest();
            var trackedRequest = await this.SubmitRequestAsync(submitClaimRequest);

            // A null tracked request means the submission gave back no result, so the user is told
            // the claim is taking longer instead of seeing success or an error.
            if (trackedRequest != null)
            {
                // The as-cast passes null when the result is not a ClaimEnvelope.
                // HandleClaimResponseAsync logs that case rather than throwing.
                await this.HandleClaimResponseAsync(trackedRequest as ClaimEnvelope, submitClaimRequest);
                await this.userFeedbackService.Value.DismissWaitAsync();

                if (trackedRequest is ClaimEnvelope envelope)
                {
                    await this.CompleteSubmissionAsync(callback, envelope.RawClaimResponseStatus, envelope.RawClaimResponseBody);
                }
            }
            else
            {
                await this.userFeedbackService.Value.DismissWaitAsync();
                await this.ShowTakesLongerDialogAsync();
            }
        }

        /// <inheritdoc />
        protected override void SaveState()
        {
            // A ClaimState created by an earlier save or restore is reused, so keys the base class
            // stores are kept.
            this.ClaimState ??= new ConcurrentDictionary<string, string>();

            // Structured and nullable values are stored as JSON, while plain strings are stored as
            // they are. RestoreState parses the JSON keys with dedicated setters and passes the
            // plain keys to SetPropertyValue.
            this.ClaimState[nameof(this.CurrentModality)] = JsonConvert.SerializeObject(this.CurrentModality);
            this.ClaimState[nameof(this.TreatmentList)] = JsonConvert.SerializeObject(this.TreatmentList);
            this.ClaimState[nameof(this.AccountName)] = this.AccountName;
            this.ClaimState[nameof(this.AccountNumber)] = this.AccountNumber;
            this.ClaimState[nameof(this.AccountBsb)] = this.AccountBsb;
            this.ClaimState[nameof(this.SearchMode)] = JsonConvert.SerializeObject(this.SearchMode);
            this.ClaimState[nameof(this.PreSelectedTreatmentDate)] = JsonConvert.SerializeObject(this.PreSelectedTreatmentDate);
            this.ClaimState[nameof(this.TotalCost)] = JsonConvert.SerializeObject(this.TotalCost);
            this.ClaimState[nameof(this.SelectedProvider)] = JsonConvert.SerializeObject(this.SelectedProvider);
            this.ClaimState[nameof(this.EmailAddress)] = this.EmailAddress;
            this.ClaimState[nameof(this.ProviderPharmacy)] = this.ProviderPharmacy;
            this.ClaimState[nameof(this.PostCode)] = this.PostCode;
            this.ClaimState[nameof(this.Attachments)] = JsonConvert.SerializeObject(this.Attachments);
            this.ClaimState[nameof(this.PreSelectedMemberId)] = JsonConvert.SerializeObject(this.PreSelectedMemberId);
            this.ClaimState[nameof(this.BankName)] = this.BankName;
            this.ClaimState[nameof(this.SearchResults)] = JsonConvert.SerializeObject(this.SearchResults);

            // The subclass keys are written before the base saves, so the base sees the complete
            // dictionary.
            base.SaveState();
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Removes the handler added in Initialise so the view model stops reacting to
            // attachment changes after deactivation.
            if (this.Attachments != null)
            {
                this.Attachments.CollectionChanged -= this.OnCollectionChanged;
            }

            // Stops membership messages from starting bank detail loads on an inactive view model.
            this.messenger.Value.Unregister<MembershipState>(this);
            base.OnDeactivated();
        }

        /// <inheritdoc />
        public override void RestoreState(Dictionary<string, string> state)
        {
            this.IsDirty = true;
            try
            {
                // The saved dictionary is copied, so later SaveState calls change the copy and not
                // the caller's dictionary.
                this.ClaimState = new ConcurrentDictionary<string, string>(state);
                foreach (var key in this.ClaimState.Keys)
                {
                    var value = state[key];
                    // Null or empty values are skipped and leave the current value unchanged. A
                    // saved null member id was serialised as the text "null", which is not empty,
                    // so it still reaches its setter.
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    switch (key)
                    {
                        case nameof(this.CurrentModality):
                            this.SetCurrentModality(value);
                            break;
                        case nameof(this.PreSelectedMemberId):
                            this.SetPreSelectedMember(value);
                            break;
                        case nameof(this.PreSelectedTreatmentDate):
                            this.SetPreSelectedTreatmentDate(value);
                            break;
                        case nameof(this.Attachments):
                            this.ApplyAttachments(value);
                            break;
                        case nameof(this.SelectedProvider):
                            this.SetListSelectedProvider(value);
                            break;
                        case nameof(this.SearchResults):
                            this.SetListSearchResults(value);
                            break;
                        case nameof(this.TreatmentList):
                            this.SetTreatmentList<ProcedureLine>(value);
                            break;
                        case nameof(this.SearchMode):
                            this.SetListSearchMode(value);
                            break;
                        case nameof(this.TotalCost):
                            this.SetTotalCost<ProcedureLine>(value);
                            break;
                        // Handles the plain string keys such as AccountName, EmailAddress,
                        // PostCode and BankName, plus any other key found in the saved state.
                        default:
                            this.SetPropertyValue(key, value);
                            break;
                    }
                }
            }
            finally
            {
                // Runs in finally, so IsDirty returns to false even when a setter throws partway
                // through the restore.
                this.IsDirty = false;
            }
        }

        /// <summary>
        /// Gets the total attachments size.
        /// </summary>
        /// <returns>The total size of all attachments.</returns>
        public long GetTotalAttachmentsSize()
        {
            // Sums FileSize over all attachments and returns 0 when there are none. For example,
            // files of 1000 and 2500 give 3500.
            return this.Attachments.Sum(x => x.FileSize);
        }

        /// <summary>
        /// Membership messages without a complete suffix are ignored, so the member details are
        /// loaded again only once the suffix is complete.
        /// </summary>
        private void OnMembershipStateChanged(object r, MembershipState m)
        {
            if (m.HasCompleteSuffix)
            {
                this.InitialiseMemberDetails();
            }
        }

        /// <summary>
        /// Returns without touching any field when there is no current membership. Otherwise it
        /// overwrites EmailAddress with the preferred email and starts the bank load without
        /// awaiting it, so the caller does not wait for the network call.
        /// </summary>
        private void InitialiseMemberDetails()
        {
            var currentMember = this.membershipService?.Value.Membership;
            if (currentMember == default)
            {
                return;
            }

            this.EmailAddress = this.membershipService.Value.PreferredEmailDetail;
            Task.Run(this.LoadMemberBankDetails);
        }

        /// <summary>
        /// Runs on a background task under the shared lock. Every exception is caught and logged
        /// here, because nothing awaits this task.
        /// </summary>
        private async Task LoadMemberBankDetails()
        {
            using (await BankDetailsLock.LockAsync())
            {
                try
                {
                    var memberInfo = this.membershipService.Value.Membership;
                    if (memberInfo != null)
                    {
                        // A missing membership id or suffix is sent as 0.
                        var result = await this.membershipApi.Value.LastAncillaryClaimBankAsync(memberInfo.MembershipId ?? 0, memberInfo.MembershipSuffix ?? 0, CancellationToken.None);

                        // Prefills only when the account name, BSB and number are all empty and a
                        // result came back. This keeps details the user entered or RestoreState
                        // applied.
                        if (string.IsNullOrEmpty(this.AccountName) && string.IsNullOrEmpty(this.AccountBsb) && string.IsNullOrEmpty(this.AccountNumber) && result != null)
                        {
                            this.AccountName = result.AccountName;
                            this.AccountNumber = result.AccountNumber;
                            // Joins the institution and branch names after converting each to
                            // Pascal case, for example "Some Bank/Main Street". A missing
                            // institution gives an empty string, while a missing branch leaves a
                            // trailing slash.
                            this.BankName = string.IsNullOrEmpty(result.FinancialInstitutionName) ? string.Empty : $"{result.FinancialInstitutionName?.ToPascalCase(false)}/{result.BranchName?.ToPascalCase(false)}";
                            this.AccountBsb = result.BsbNumber;
                        }
                    }
                }
                catch (Exception ex)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Requires a current membership with a logged-in person, a current modality and a selected
        /// provider, because all of them are read without null checks. Each treatment line becomes
        /// one claim item for a single patient.
        /// </summary>
        private RetailClaimRequestWithReceipts BuildRequest()
        {
            var treatmentItems = this.TreatmentList
                                 .Select(x =>
                                     {
                                         // A procedure code that is not numeric leaves ItemId at
                                         // 0, while ItemIdAsString keeps the original code text.
                                         int.TryParse(x.Item.ProcedureCode, out int itemIdInt);

                                         // Cost is the line total, unit cost times quantity, so
                                         // 12.50 with quantity 3 gives 37.50. A missing member
                                         // suffix is sent as 0.
                                         var treatmentItem = new ClaimItem4
                                         {
                                             ItemId = itemIdInt,
                                             Suffix = x.Member.Suffix ?? 0,
                                             DateOfTreatment = x.DateOfTreatment,
                                             ProcedureCode = x.Item.ProcedureCode,
                                             Qty = x.Qty,
                                             Cost = x.Cost * x.Qty,
                                             Member = x.Member,
                                             ProcedureDescription = x.Item.Description,
                                             NumberOfPatients = 1,
                                             ItemIdAsString = x.Item.ProcedureCode,
                                         };

                                         return treatmentItem;
                                     })
                                 .ToList();

            // Decides which fixed values below replace the provider's id and receipt fields.
            var isUnknownProvider = this.SelectedProvider is UnknownPharmacyProvider;

            // For the Second search scope, the provider number is always "0" and the GP resource
            // is used; other scopes use the pharmacy resource. Outside the Second scope, an
            // unknown provider sends a fixed number and null receipt fields. A known provider
            // sends its id, with its name and first address line in the receipt fields.
            return new ReceiptClaimRequest
            {
                ClaimantPersonId = this.membershipService.Value.Membership.LoggedInPersonId,
                Email = this.EmailAddress,
                ModalityId = this.CurrentModality.ModalityId,
                ModalityTitle = this.CurrentModality.Name,
                Suffix = this.membershipService.Value.Membership.LoggedInPerson.Suffix,
                ProviderNumber = this.SearchMode == PharmacySearchScope.Second ? "0" : (isUnknownProvider ? "11111" : this.SelectedProvider.ProviderId),
                Title = this.SelectedProvider.ProviderName,
                AccountInformation = new BankAccount3() { Bsb = this.AccountBsb, AccountName = this.AccountName, AccountNumber = this.AccountNumber },
                CheckThreatMatrix = false,
                TreatmentItems = treatmentItems,
                PostedFiles = this.Attachments.ToList(),
                Type = ClaimType.Extras,
                ReceiptNumber = isUnknownProvider ? null : this.SelectedProvider.ProviderName,
                ReceiptFileName = isUnknownProvider ? null : this.SelectedProvider.Address1,
                ReceiptUrl = this.SearchMode == PharmacySearchScope.Second ? AppResources.PharmacyGpProvider : AppResources.PharmacyPharmacyProvider,
            };
        }

        /// <summary>
        /// Logs a null envelope and refreshes statistics only when a claim body came back.
        /// Cancellation is swallowed without logging, and any other failure is logged, so this
        /// method never stops the submission flow.
        /// </summary>
        private async Task HandleClaimResponseAsync(ClaimEnvelope envelope, RetailClaimRequest retailSubmitClaimRequest)
        {
            try
            {
                if (envelope == null)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(new Exception("SubmitPharmacyClaimViewModel - LoadMemberBankDetails - Error is empty phone: " + string.Empty));
                }
                else if (envelope.RawClaimResponseBody != null)
                {
                    await this.statisticsService.Value.RefreshStatisticsAsync();
                }
            }
            catch (OperationCanceledException)
            {
                // This should not be logged
            }
            catch (Exception ex)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Completes the submission by navigating to the claim detail or showing the error.
        /// </summary>
        /// <param name="callback">The callback invoked after a successful submission.</param>
        /// <param name="rawClaimResponseStatus">Raw claim response status.</param>
        /// <param name="rawClaimResponseBody">Raw claim response body.</param>
        /// <returns> <see cref="System.Threading.Tasks.Task"/> representing an async operation.</returns>
        private async Task CompleteSubmissionAsync(Action callback, ClaimResponse2 rawClaimResponseStatus, ClaimHeader rawClaimResponseBody)
        {
            // The saved draft is discarded before the outcome is checked, so it is gone after both
            // a successful and a failed submission.
            await this.DiscardSavedClaimAsync();

            if (rawClaimResponseBody != null)
            {
                // The cached claim from the response is the one opened in the detail view. The
                // caller's callback runs only on this success path, after navigation and the
                // extras usage invalidation.
                var claim = await this.claimCache.Value.UpdateCacheWithCombinedClaimAsync(rawClaimResponseBody);
                await this.claimNavigation.Value.NavigateToClaimDetailAsync(claim, null, false);
                await this.InvalidateExtrasUsageAsync(rawClaimResponseBody);
                callback?.Invoke();
            }
            else
            {
                // A dialog is shown only when both the message and the code are non-empty, and
                // closing it calls CloseStoredClaim. Otherwise a generic snack bar offers a retry.
                ClaimErrorMessages.GetErrorMessages(rawClaimResponseStatus?.ClaimResult, out var message, out var code);

                if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(code))
                {
                    await this.userFeedbackService.Value.ShowMessage(message, code, AppResources.OkButton, this.CloseStoredClaim);
                }
                else
                {
                    this.userFeedbackService.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => this.RetrySubmitClaim(callback), false);
                }
            }
        }

        /// <summary>
        /// Adapts SubmitClaimAsync to the Action the snack bar expects. A retry rebuilds the
        /// request from the current property values.
        /// </summary>
        private async void RetrySubmitClaim(Action callback)
        {
            await this.SubmitClaimAsync(callback);
        }

        /// <summary>
        /// Returns early when the claim has no items. Otherwise it invalidates usage only for
        /// suffixes with a positive benefit paid, each listed once. For example, items (suffix 1,
        /// 20), (suffix 1, 5) and (suffix 2, 0) give {1}. When no item paid a benefit, an empty
        /// sequence is passed.
        /// </summary>
        private async Task InvalidateExtrasUsageAsync(ClaimHeader claimHeader)
        {
            if (claimHeader?.Items == null || !claimHeader.Items.Any())
            {
                return;
            }

            var suffixes = claimHeader.Items
                        .Where(x => x.BenefitPaid.GetValueOrDefault() > 0)
                        .Select(x => x.Suffix)
                        .Distinct();

            await this.extrasUsageService.Value.InvalidateAsync(suffixes);
        }
    }
}
