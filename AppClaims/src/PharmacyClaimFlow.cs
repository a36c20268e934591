/*
 * Drives a pharmacy extras claim through a fixed sequence of steps, holding the member's entries
 * (provider, treatment lines, bank details and attachments) in properties whose setters go through
 * SetAndSave. Initialise hooks attachment changes and refresh messages, then fills in the email
 * and, in the background, the last-used bank details; OnDeactivated removes those hooks. SaveState
 * flattens every property into the string dictionary ClaimData, storing strings as they are and
 * other values as JSON, and RestoreState reads that dictionary back through ClaimFieldApplier
 * while saving is suppressed. SubmitClaimAsync builds a receipt claim request from the current
 * state, submits it with a timeout and refreshes statistics, then either opens the new claim's
 * detail page or shows an error.
 */
namespace App.Claims
{
    #region Using Directives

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
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
    using Newtonsoft.Json;

    #endregion

    internal sealed partial class PharmacyClaimFlow : ClaimFlowBase2, ClaimFlowModel, ITreatmentStep<ProcedureLine>, IClaimFlowHost, IClaimDetailsProvider, IClaimAttachmentHandler, SearchCriteria, IClaimFlowSerializer, IClaimFlowSubmitter
    {
        private const string BsbTag = "P064501";
        private const string BankKey = "9913298";
        /// <summary>
        /// Static, so it is shared by every instance: only one PrepopulateFields bank lookup runs
        /// at a time across all pharmacy flows.
        /// </summary>
        private static readonly AsyncLockProvider accountLock = new AsyncLockProvider();
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IExtendedDialogService> messageDisplayService;
        private readonly Lazy<IClaimsStatisticsService> claimsService;
        private readonly Lazy<IClaimsCache> claimsCache;
        private readonly Lazy<IExtrasUsageService> extrasUsageService;
        private readonly Lazy<IClaimNavigation2> claimNavigationService;
        private readonly Lazy<ISharedMessenger> messenger;
        private ObservableCollection<ProcedureLine>? treatmentList;
        private ProviderDetails? selectedProvider;
        private ObservableCollection<ProviderDetails>? searchResults;
        private long? preSelectedMemberId;
        private DateTime? preSelectedTreatmentDate;
        private decimal totalCost;
        private string? bankName;
        private string? accountName;
        private string? accountNumber;
        private string? accountBsb;
        private string? emailAddress;
        private string? providerPharmacy;
        private string? postCode;
        private SearchKind searchMode = SearchKind.Pharmacy;
        /// <summary>
        /// The order the user walks through the claim, starting with attachments and ending with
        /// terms and conditions.
        /// </summary>
        private readonly IEnumerable<ClaimStep> steps = new[]
        {
            ClaimStep.AttachmentsStep,
            ClaimStep.PharmacySelectProvider,
            ClaimStep.PharmacyTreatmentItems,
            ClaimStep.PaymentDetails,
            ClaimStep.ClaimReviewStep,
            ClaimStep.GenericTermsAndConditions,
        };
        /// <summary>
        /// Created once and never replaced, so the CollectionChanged handler added in Initialise
        /// stays attached to the same instance until OnDeactivated removes it.
        /// </summary>
        private readonly ObservableCollection<AttachmentItem> attachments = new ObservableCollection<AttachmentItem>();

        /// <summary>
        /// Each service is wrapped in Lazy and resolved on its first Value access. The base class
        /// receives several of the same services, and this class keeps its own references to
        /// loggingService, messageDisplayService and messenger for its own calls.
        /// </summary>
        public PharmacyClaimFlow(
            Lazy<ClaimFlowContext> claimFlowContext,
            Lazy<IClaimUploadQueue> claimUploadQueue,
            Lazy<IExtendedDialogService> messageDisplayService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ILoggingService> loggingService,
            Lazy<IJobQueue> jobQueue,
            Lazy<IJobQueueProcessor> jobQueueProcessor,
            Lazy<MembershipService> membershipService,
            Lazy<IMembershipApi> membershipApi,
            Lazy<IClaimsStatisticsService> claimsService,
            Lazy<IClaimsCache> claimsCache,
            Lazy<IExtrasUsageService> extrasUsageService,
            Lazy<IClaimNavigation2> claimNavigationService,
            Lazy<ISharedMessenger> messenger
            )
            : base(claimFlowContext, claimUploadQueue, messageDisplayService, analyticsTracker, loggingService, jobQueue, jobQueueProcessor, messenger)
        {
            this.membershipService = membershipService;
            this.membershipApi = membershipApi;
            this.loggingService = loggingService;
            this.messageDisplayService = messageDisplayService;
            this.claimsService = claimsService;
            this.claimsCache = claimsCache;
            this.extrasUsageService = extrasUsageService;
            this.claimNavigationService = claimNavigationService;
            this.messenger = messenger;
        }

        public IEnumerable<ClaimStep> Steps
        {
            get => this.steps;
        }

        /// <summary>
        /// Falls back to the retail upload text when no modality is set or the modality has no
        /// description.
        /// </summary>
        public string UploadDescription
            => this.CurrentModality?.UploadDescription ?? AppResources.RetailUploadDescription;

        /// <summary>
        /// This property and those below store through SetAndSave on their own backing field, so
        /// each assignment goes through the base save path unless SuppressSave is set.
        /// </summary>
        public ProviderDetails? SelectedProvider { get => this.selectedProvider; set => this.SetAndSave(ref this.selectedProvider, value); }

        public ObservableCollection<ProviderDetails>? SearchResults { get => this.searchResults; set => this.SetAndSave(ref this.searchResults, value); }

        public long? PreSelectedMemberId { get => this.preSelectedMemberId; set => this.SetAndSave(ref this.preSelectedMemberId, value); }

        public DateTime? PreSelectedTreatmentDate { get => this.preSelectedTreatmentDate; set => this.SetAndSave(ref this.preSelectedTreatmentDate, value); }

        /// <summary>
        /// The first read creates an empty collection directly on the field, without going through
        /// SetAndSave, so callers never see null even before anything is set or restored.
        /// </summary>
        public ObservableCollection<ProcedureLine> TreatmentList { get => this.treatmentList ??= new ObservableCollection<ProcedureLine>(); set => this.SetAndSave(ref this.treatmentList, value); }

        public decimal TotalCost { get => this.totalCost; set => this.SetAndSave(ref this.totalCost, value); }

        public string? BankName { get => this.bankName; set => this.SetAndSave(ref this.bankName, value); }

        public string? AccountName { get => this.accountName; set => this.SetAndSave(ref this.accountName, value); }

        public string? AccountNumber { get => this.accountNumber; set => this.SetAndSave(ref this.accountNumber, value); }

        public string? AccountBsb { get => this.accountBsb; set => this.SetAndSave(ref this.accountBsb, value); }

        public SearchKind SearchMode { get => this.searchMode; set => this.SetAndSave(ref this.searchMode, value); }

        public string? EmailAddress { get => this.emailAddress; set => this.SetAndSave(ref this.emailAddress, value); }

        public string? ProviderPharmacy { get => this.providerPharmacy; set => this.SetAndSave(ref this.providerPharmacy, value); }

        public string? PostCode { get => this.postCode; set => this.SetAndSave(ref this.postCode, value); }

        /// <summary>
        /// Returns the flow itself; assignments are ignored.
        /// </summary>
        public IClaimFlow ClaimFlow { get => this; set { } }

        /// <summary>
        /// Builds a new array on each read, listing the file extensions accepted for attachments.
        /// </summary>
        public string[] ValidExtensions => new[]
        {
            ".png", ".jpeg", ".jpg", ".heic", ".pdf", ".doc", ".docx",
        };

        public ObservableCollection<AttachmentItem> Attachments
            => this.attachments;

        public override ClaimFlowType FlowType
            => ClaimFlowType.Pharmacy;

        /// <summary>
        /// SuppressSave covers the hook-up, the email assignment and base.Initialise, so setup does
        /// not trigger saves. PrepopulateFields is started on the thread pool and not awaited, so
        /// its bank detail assignments can happen after SuppressSave is cleared again.
        /// </summary>
        public override void Initialise()
        {
            this.SuppressSave = true;
            this.Attachments.CollectionChanged += this.OnClaimDataChanged;
            this.messenger.Value.Register<RefreshRequestedMessage>(this, this.OnRefreshRequested);
            this.PopulateAndRefreshData();
            base.Initialise();
            this.SuppressSave = false;
        }

        public override async Task SubmitClaimAsync(Action? submitForSheildAction)
        {
            // The wait indicator stays up through submission and the statistics refresh, and both
            // branches below dismiss it.
            await this.messageDisplayService.Value.ShowWaitAsync();

            var claimRequestWithReceiptsRetail = this.GenerateClaimRequest();
            var claimRes = await this.SubmitWithTimeoutAsync(claimRequestWithReceiptsRetail);

            // A null result is handled as a slow or timed-out submission instead of being
            // processed as a response.
            if (claimRes != null)
            {
                // If the result is not a ClaimEnvelope, the as cast yields null and
                // RefreshStatisticsAsync only logs it; no result dialog or navigation follows.
                await this.RefreshStatisticsAsync(claimRes as ClaimEnvelope, claimRequestWithReceiptsRetail);
                await this.messageDisplayService.Value.DismissWaitAsync();

                var claimResponse = claimRes as ClaimEnvelope;
                if (claimResponse != null)
                {
                    await this.ProcessRetailSubmissionResult(submitForSheildAction, claimResponse.RawClaimResponseStatus, claimResponse.RawClaimResponseBody);
                }
            }
            else
            {
                await this.messageDisplayService.Value.DismissWaitAsync();
                await this.HandleSlowSubmissionAsync();
            }
        }

        /// <summary>
        /// Creates ClaimData on first use, fills every key, then hands over to base.SaveState.
        /// </summary>
        protected override void SaveState()
        {
            if (this.ClaimData == null)
            {
                this.ClaimData = new ConcurrentDictionary<string, string>();
            }

            this.ClaimData[nameof(this.CurrentModality)] = JsonConvert.SerializeObject(this.CurrentModality);
            // String properties are stored raw (the null-forgiving operator allows null values),
            // while non-string values are stored as JSON. RestoreState sends the raw ones to its
            // default branch.
            this.ClaimData[nameof(this.AccountNumber)] = this.AccountNumber!;
            this.ClaimData[nameof(this.Attachments)] = JsonConvert.SerializeObject(this.Attachments);
            this.ClaimData[nameof(this.SearchMode)] = JsonConvert.SerializeObject(this.SearchMode);
            this.ClaimData[nameof(this.PreSelectedTreatmentDate)] = JsonConvert.SerializeObject(this.PreSelectedTreatmentDate);
            this.ClaimData[nameof(this.TreatmentList)] = JsonConvert.SerializeObject(this.TreatmentList);
            this.ClaimData[nameof(this.EmailAddress)] = this.EmailAddress!;
            this.ClaimData[nameof(this.AccountName)] = this.AccountName!;
            this.ClaimData[nameof(this.PostCode)] = this.PostCode!;
            this.ClaimData[nameof(this.PreSelectedMemberId)] = JsonConvert.SerializeObject(this.PreSelectedMemberId);
            this.ClaimData[nameof(this.BankName)] = this.BankName!;
            this.ClaimData[nameof(this.ProviderPharmacy)] = this.ProviderPharmacy!;
            this.ClaimData[nameof(this.AccountBsb)] = this.AccountBsb!;
            this.ClaimData[nameof(this.SearchResults)] = JsonConvert.SerializeObject(this.SearchResults);
            this.ClaimData[nameof(this.TotalCost)] = JsonConvert.SerializeObject(this.TotalCost);
            this.ClaimData[nameof(this.SelectedProvider)] = JsonConvert.SerializeObject(this.SelectedProvider);

            base.SaveState();
        }

        protected override void OnDeactivated()
        {
            if (this.Attachments != null)
            {
                this.Attachments.CollectionChanged -= this.OnClaimDataChanged;
            }

            this.messenger.Value.Unregister<RefreshRequestedMessage>(this);
            base.OnDeactivated();
        }

        public override void RestoreState(Dictionary<string, string> dictionary)
        {
            this.SuppressSave = true;
            try
            {
                // Copies the incoming dictionary so the flow owns its own instance; keys come from
                // the copy and values from the original, which hold the same keys.
                this.ClaimData = new ConcurrentDictionary<string, string>(dictionary);
                foreach (var key in this.ClaimData.Keys)
                {
                    var value = dictionary[key];
                    // Null or empty entries are skipped, so the matching property keeps whatever
                    // value it already has.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // ConcurrentDictionary does not guarantee key order, so fields are applied
                        // in no fixed sequence.
                        switch (key)
                        {
                            case nameof(this.CurrentModality):
                                ClaimFieldApplier.ApplyCurrentModality(this, value);
                                break;
                            case nameof(this.PreSelectedMemberId):
                                ClaimFieldApplier.ApplyPreSelectedMemberId(this, value);
                                break;
                            case nameof(this.PreSelectedTreatmentDate):
                                ClaimFieldApplier.ApplyPreSelectedTreatmentDate(this, value);
                                break;
                            case nameof(this.Attachments):
                                ClaimFieldApplier.ApplyAttachments(this, value);
                                break;
                            case nameof(this.SelectedProvider):
                                ClaimFieldApplier.ApplySelectedProvider(this, value);
                                break;
                            case nameof(this.SearchResults):
                                ClaimFieldApplier.ApplySearchResults(this, value);
                                break;
                            case nameof(this.TreatmentList):
                                ClaimFieldApplier.ApplyTreatmentList<ProcedureLine>(this, value);
                                break;
                            case nameof(this.SearchMode):
                                ClaimFieldApplier.ApplySearchMode(this, value);
                                break;
                            case nameof(this.TotalCost):
                                ClaimFieldApplier.ApplyTotalCost<ProcedureLine>(this, value);
                                break;
                            // Handles the raw string fields (account, BSB, bank name, email,
                            // pharmacy, post code) and any other key saved by the base class.
                            default:
                                ClaimFieldApplier.ApplyField<PharmacyClaimFlow>(this, key, value);
                                break;
                        }
                    }
                }
            }
            finally
            {
                // Runs even when an applier throws, so saving is never left switched off.
                this.SuppressSave = false;
            }
        }

        /// <summary>
        /// Adds up the FileSize of every attachment; an empty list gives 0.
        /// </summary>
        public long GetTotalAttachmentsSize()
            => this.Attachments.Sum(x => x.FileSize);

        private void OnRefreshRequested(object sender, RefreshRequestedMessage message)
        {
            // Messages with RefreshRequired false are ignored.
            if (message.RefreshRequired)
            {
                this.PopulateAndRefreshData();
            }
        }

        private void PopulateAndRefreshData()
        {
            // With no membership loaded, nothing is filled in and the email keeps its current
            // value.
            if (this.membershipService?.Value.Membership == null)
            {
                return;
            }

            this.EmailAddress = this.membershipService.Value.PreferredEmailDetail;
            // Fire-and-forget: the discard drops the task, and PrepopulateFields catches and logs
            // its own exceptions.
            _ = Task.Run(this.PrepopulateFields);
        }

        private async Task PrepopulateFields()
        {
            // Membership is read again inside the lock because it may have changed since
            // PopulateAndRefreshData checked it.
            using (await accountLock.LockAsync())
            {
                try
                {
                    MembershipInfo? membership = this.membershipService.Value.Membership;
                    if (membership == null)
                    {
                        return;
                    }

                    // GetValueOrDefault sends 0 when the membership id or suffix is null.
                    var memberLastBankDetails = await this.membershipApi.Value.LastAncillaryClaimBankAsync(membership.MembershipId.GetValueOrDefault(), membership.MembershipSuffix.GetValueOrDefault(), CancellationToken.None);
                    // Bank details are filled only when all three fields are empty, so any value
                    // the user typed or that was restored blocks the whole fill.
                    bool fieldsAreEmpty = string.IsNullOrEmpty(this.AccountName) && string.IsNullOrEmpty(this.AccountBsb) && string.IsNullOrEmpty(this.AccountNumber);
                    if (memberLastBankDetails != null && fieldsAreEmpty)
                    {
                        this.AccountName = memberLastBankDetails.AccountName;
                        this.AccountNumber = memberLastBankDetails.AccountNumber;
                        // Joins the institution name and branch name, each passed through
                        // ToPascalCase(false), with a space. A null branch concatenates as an
                        // empty string, leaving a trailing space, and an empty institution name
                        // makes BankName empty even when a branch exists.
                        this.BankName = !string.IsNullOrEmpty(memberLastBankDetails.FinancialInstitutionName) ? memberLastBankDetails.FinancialInstitutionName?.ToPascalCase(false) + " " + memberLastBankDetails.BranchName?.ToPascalCase(false) : string.Empty;
                        this.AccountBsb = memberLastBankDetails.BsbNumber;
                    }
                }
                catch (Exception ex)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Failures here never stop submission: a null response is logged, statistics refresh only
        /// when a response body is present, cancellation is ignored silently, and any other
        /// exception is logged.
        /// </summary>
        private async Task RefreshStatisticsAsync(ClaimEnvelope? response, RetailClaimRequest request)
        {
            try
            {
                if (response == null)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(new Exception("PharmacyClaimFlow: Response = " + string.Empty));
                }
                else if (response.RawClaimResponseBody != null)
                {
                    await this.claimsService.Value.RefreshStatisticsAsync();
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
        /// Needs SelectedProvider, CurrentModality, Membership and its LoggedInPerson to be
        /// non-null; all of them are dereferenced without checks.
        /// </summary>
        private RetailClaimRequestWithReceipts GenerateClaimRequest()
        {
            var treatmentItemsLimited = this.TreatmentList.Select(item =>
            {
                // A code that is not an integer leaves itemId at 0, while ItemIdAsString still
                // carries the original code.
                int.TryParse(item.Item.ProcedureCode, out var itemId);
                // Each treatment line becomes one claim item whose Cost is the line total, for
                // example Cost 12.50 with Qty 3 gives 37.50.
                return new ClaimItem4
                {
                    ItemId = itemId,
                    Suffix = item.Member.Suffix.GetValueOrDefault(),
                    DateOfTreatment = item.DateOfTreatment,
                    ProcedureCode = item.Item.ProcedureCode,
                    Qty = item.Qty,
                    Cost = item.Cost * item.Qty,
                    Member = item.Member,
                    ProcedureDescription = item.Item.Description,
                    NumberOfPatients = 1,
                    ItemIdAsString = item.Item.ProcedureCode,
                };
            }).ToList();
            // An UnknownPharmacyProvider selection gets the placeholder provider number and null
            // receipt fields below.
            bool isUnknownProvider = this.SelectedProvider is UnknownPharmacyProvider;

            // ProviderNumber is chosen in order: GP search mode gives "0", otherwise an unknown
            // provider gives "99999", otherwise the selected provider's ProviderId. ReceiptUrl
            // depends only on the search mode.
            var ret = new ReceiptClaimRequest
            {
                ClaimantPersonId = this.membershipService.Value.Membership!.LoggedInPersonId,
                Email = this.EmailAddress,
                ModalityId = this.CurrentModality.ModalityId,
                ModalityTitle = this.CurrentModality.Name,
                Suffix = this.membershipService.Value.Membership.LoggedInPerson!.Suffix,
                ProviderNumber = this.SearchMode == SearchKind.GP ? "0" : isUnknownProvider ? "99999" : this.SelectedProvider!.ProviderId,
                Title = this.SelectedProvider!.ProviderName,
                AccountInformation = new AccountInfoViewModel
                {
                    Bsb = this.AccountBsb,
                    AccountName = this.AccountName,
                    AccountNumber = this.AccountNumber,
                },
                CheckThreatMatrix = false,
                TreatmentItems = treatmentItemsLimited,
                PostedFiles = this.Attachments.ToList(),
                Type = ClaimType.Extras,
                ReceiptNumber = isUnknownProvider ? null : this.SelectedProvider!.ProviderName,
                ReceiptFileName = isUnknownProvider ? null : this.SelectedProvider!.Address1,
                ReceiptUrl = this.SearchMode == SearchKind.GP ? AppResources.PharmacyGpProvider : AppResources.PharmacyPharmacyProvider,
            };

            return ret;
        }

        private async Task ProcessRetailSubmissionResult(Action? submitForSheildAction, ClaimResponse2? rawClaimResponseStatus, ClaimHeader? rawClaimResponseBody)
        {
            // The saved draft is discarded before the outcome is checked, so a rejected claim is
            // not kept for resuming.
            await this.DiscardSavedClaimAsync();
            if (rawClaimResponseBody != null)
            {
                // The cache is updated first and its returned claim is used for navigation; usage
                // invalidation and the caller's submitForSheildAction follow only on success.
                var claim = await this.claimsCache.Value.UpdateCacheWithCombinedClaimAsync(rawClaimResponseBody);
                await this.claimNavigationService.Value.NavigateToClaimDetailAsync(claim, null, false);
                await this.InvalidateExtrasUsageAsync(rawClaimResponseBody);
                submitForSheildAction?.Invoke();
            }
            else
            {
                string? errorMessage, subErrorMessage;
                // GetMessages maps the response's ClaimResult, which is null when no status came
                // back, to a title and subtitle.
                ClaimResultMessages.GetMessages(rawClaimResponseStatus?.ClaimResult, out errorMessage, out subErrorMessage);

                if (!string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(subErrorMessage))
                {
                    // Only when both messages are present is the specific error shown, with
                    // CloseClaim run after the user dismisses it.
                    await this.messageDisplayService.Value.ShowMessage(errorMessage!, subErrorMessage, AppResources.OkButton, this.CloseClaim);
                }
                else
                {
                    // Otherwise a generic network error is shown with no callback, so this call
                    // does not close the claim.
                    await this.messageDisplayService.Value.ShowMessage(AppResources.NetworkErrorDescription, AppResources.NetworkErrorTitle, AppResources.OkButton, default);
                }
            }
        }

        private async Task InvalidateExtrasUsageAsync(ClaimHeader? claim)
        {
            // No items means no usage can have changed.
            if (claim?.Items == null || claim.Items.Length == 0)
            {
                return;
            }

            // Only suffixes with a positive benefit are invalidated, once each; a null BenefitPaid
            // counts as zero. For example, items (suffix 1, paid 20), (suffix 1, paid 5) and
            // (suffix 2, paid 0) yield just suffix 1.
            var suffixes = claim.Items
                                .Where(x => x.BenefitPaid.GetValueOrDefault(decimal.Zero) > decimal.Zero)
                                .Select(x => x.Suffix)
                                .Distinct();
            await this.extrasUsageService.Value.InvalidateAsync(suffixes);
        }
    }
}
