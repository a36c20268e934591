using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims;

using System;
using System.Collections.ObjectModel;

/// <summary>
/// Shows the details of a claim that has not been submitted yet.
/// </summary>
public sealed class UnsubmittedClaimDetailsViewModel : ValidatableModel<UnsubmittedClaimDetailsViewModel>, IClaimSummary
{
    /// <summary>
    /// The page unique identifier.
    /// </summary>
    public const string PageKey = "claims.unsubmittedclaimdetails";

    private RelayCommand? retryCommand;

    private RelayCommand? cancelCommand;

    private readonly Lazy<IUserFeedbackService> userFeedbackService;

    private readonly Lazy<INavigationService> navigationService;

    private readonly Lazy<IAnalyticsService> analyticsService;

    private readonly Lazy<IItemStore<ClaimQueue.QueuedClaim>> claimStore;

    private readonly Lazy<IClaimQueue> claimQueue;

    private readonly Lazy<IPersistentQueue> persistentQueue;

    private readonly Lazy<IJobQueueProcessor> jobQueueProcessor;

    private readonly Lazy<IMessenger> messenger;

    /// <summary>
    /// Initialises a new instance of the <see cref="UnsubmittedClaimDetailsViewModel"/> class.
    /// </summary>
    /// <param name="navigationService">The navigation service.</param>
    /// <param name="userFeedbackService">The user feedback service.</param>
    /// <param name="analyticsService">The analytics service.</param>
    /// <param name="claimStore">The store of queued claims.</param>
    /// <param name="claimQueue">The claim queue.</param>
    /// <param name="persistentQueue">The persistent job queue.</param>
    /// <param name="jobQueueProcessor">The background job queue processor.</param>
    /// <param name="messenger">Used to send message requests.</param>
    public UnsubmittedClaimDetailsViewModel(
        Lazy<INavigationService> navigationService,
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IItemStore<ClaimQueue.QueuedClaim>> claimStore,
        Lazy<IClaimQueue> claimQueue,
        Lazy<IPersistentQueue> persistentQueue,
        Lazy<IJobQueueProcessor> jobQueueProcessor,
        Lazy<IMessenger> messenger)
    {
        this.navigationService = navigationService;
        this.userFeedbackService = userFeedbackService;
        this.claimStore = claimStore;
        this.analyticsService = analyticsService;
        this.claimQueue = claimQueue;
        this.persistentQueue = persistentQueue;
        this.jobQueueProcessor = jobQueueProcessor;
        this.messenger = messenger;
    }

    /// <summary>
    /// Gets the retry command.
    /// </summary>
    public RelayCommand RetryCommand => this.retryCommand ??= new RelayCommand(this.ConfirmRetry);

    /// <summary>
    /// Gets the cancel command.
    /// </summary>
    public RelayCommand CancelCommand => this.cancelCommand ??= new RelayCommand(this.CancelClaim);

    /// <summary>
    /// Gets the attachments.
    /// </summary>
    public ObservableCollection<UploadItem>? Attachments { get; private set; }

    /// <summary>
    /// Gets the name of the provider.
    /// </summary>
    public string? ProviderName { get; private set; }

    /// <summary>
    /// Gets the provider address.
    /// </summary>
    public string? ProviderAddress { get; private set; }

    /// <summary>
    /// Gets the list of treatments.
    /// </summary>
    public IList<ClaimItem4>? Treatments { get; private set; }

    /// <summary>
    /// Gets the list of treatments of medical claims.
    /// </summary>
    public IList<ClaimItem5>? MedicalTreatments { get; private set; }

    /// <summary>
    /// Gets total cost.
    /// </summary>
    public decimal TotalCost { get; private set; }

    /// <summary>
    /// Gets the account name.
    /// </summary>
    public string? AccountName { get; private set; }

    /// <summary>
    /// Gets the account number.
    /// </summary>
    public string? AccountNumber { get; private set; }

    /// <summary>
    /// Gets the bsb account number.
    /// </summary>
    public string? AccountBsb { get; private set; }

    /// <summary>
    /// Gets the email address.
    /// </summary>
    public string? EmailAddress { get; private set; }

    /// <summary>
    /// Gets the claim data.
    /// </summary>
    public ClaimQueue.QueuedClaim ClaimData { get; private set; }

    /// <summary>
    /// Gets a value indicating whether treated as inpatient.
    /// </summary>
    public bool TreatedAsInpatient { get; private set; }

    /// <summary>
    /// Gets the accident type.
    /// </summary>
    public AccidentType? AccidentType { get; private set; }

    /// <summary>
    /// Gets the claim manager name and phone number.
    /// </summary>
    public string? ManagerDetails { get; private set; }

    /// <summary>
    /// Gets the analytics context data.
    /// </summary>
    public List<KeyValuePair<string, string>> AnalyticsContextData { get; private set; }

    /// <summary>
    /// Gets the answered health questions.
    /// </summary>
    public IDictionary<string, string>? Questions { get; private set; }

    /// <summary>
    /// Gets a value indicating whether show orthodontic finalization data.
    /// </summary>
    public bool ShowOrthodonticQuestions { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets if the provider information exists.
    /// </summary>
    public bool HasProvider => !string.IsNullOrEmpty(this.ProviderName);

    /// <summary>
    /// Gets a value indicating whether gets if the hospital information exists.
    /// </summary>
    public bool HasHospital { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets if the third party information exists.
    /// </summary>
    public bool HasThirdParty { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets a value indicating if health questions are available.
    /// </summary>
    public bool HasQuestions => this.Questions is { Count: > 0 };

    /// <summary>
    /// Gets a value indicating whether gets a value indicating if attachments are available.
    /// </summary>
    public bool HasAttachments => this.Attachments is { Count: > 0 };

    /// <summary>
    /// Gets a value indicating whether gets a value indicating whether treatments can be viewed.
    /// </summary>
    public bool HasTreatments { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets a value indicating if bank account information is available.
    /// </summary>
    public bool HasBankAccount => !string.IsNullOrEmpty(this.AccountNumber);

    /// <summary>
    /// Gets a value indicating whether gets a value indicating if claim details can be viewed.
    /// </summary>
    public bool HasClaimDetails { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets a value if a check payment has been selected.
    /// </summary>
    public bool HasCheckPayment { get; private set; }

    /// <summary>
    /// Gets the postal address of the member.
    /// </summary>
    public string? Address { get; private set; }

    /// <summary>
    /// Gets the phone number of the member.
    /// </summary>
    public string? PhoneNumber { get; private set; }

    /// <summary>
    /// Gets the hospital admission date.
    /// </summary>
    public DateTime? FromDate { get; private set; }

    /// <summary>
    /// Gets the hospital discharge date.
    /// </summary>
    public DateTime? ToDate { get; private set; }

    /// <summary>
    /// Gets the accident type of the illness or injury.
    /// </summary>
    public string? TypeOfAccident { get; private set; }

    /// <summary>
    /// Gets the description of the accident.
    /// </summary>
    public string? AccidentDescription { get; private set; }

    /// <summary>
    /// Gets the cost recovery indication.
    /// </summary>
    public string? CostRecoveryPossible { get; private set; }

    /// <summary>
    /// Gets a detail on the cost recovery.
    /// </summary>
    public string? CostRecoveryDetails { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets a value indicating whether a medical consultation was had.
    /// </summary>
    public bool? IsMedicalConsultation { get; private set; }

    /// <summary>
    /// Gets the medical consultation description.
    /// </summary>
    public string? MedicalConsultationDetails { get; private set; }

    /// <summary>
    /// Gets a value indicating whether an orthodontic treatment has been paid in full.
    /// </summary>
    public bool? HasPaidInFull { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets a value indicating whether this is a final medical claim or should expect more expenses.
    /// </summary>
    public bool? IsThisFinalClaim { get; private set; }

    /// <summary>
    /// Gets the final cost of the treatment.
    /// </summary>
    public decimal? FinalCost { get; private set; }

    /// <summary>
    /// Gets the source in which the prescription was provided from.
    /// </summary>
    public string? PrescriptionSource { get; private set; }

    /// <summary>
    /// Gets the name of the referring living provider.
    /// </summary>
    public string? ReferringProviderName { get; private set; }

    /// <summary>
    /// Gets the address of the referring living provider.
    /// </summary>
    public string? ReferringProviderAddress { get; private set; }

    /// <summary>
    /// Gets a value indicating whether referral required.
    /// </summary>
    public bool IsReferralRequired { get; private set; }

    /// <summary>
    /// Initialises the view model with a queued claim.
    /// </summary>
    /// <param name="claim">The queued claim.</param>
    public void Initialize(ClaimQueue.QueuedClaim claim)
    {
        // The claim must be set first, because both the populate step and the analytics step read
        // from it.
        this.ClaimData = claim;

        this.PopulateClaimDetails();

        // Analytics data is built after the details are populated, and the claim status it records
        // depends on the retry count and the cancelled flag.
        this.BuildAnalyticsContextData();
    }

    private void BuildAnalyticsContextData()
    {
        // The membership category data is extended with the modality title, when one is present,
        // and with the claim status, and the result is exposed for the page's analytics.
        var contextData = this.analyticsService.Value.MembershipCategoryData();

        if (!string.IsNullOrEmpty(this.ClaimData.BaseClaimRequest.ModalityTitle))
        {
            contextData.Add(new KeyValuePair<string, string>(
                StringTable.Text021, this.ClaimData.BaseClaimRequest.ModalityTitle));
        }

        var claimStatus = this.GetClaimStatus();

        contextData.Add(new KeyValuePair<string, string>(
            StringTable.Text085, claimStatus));
        this.AnalyticsContextData = contextData;
    }

    private void PopulateClaimDetails()
    {
        // Each flow type casts the base request to its own request type, so a claim whose request
        // type does not match its flow type throws an InvalidCastException. The domestic medical,
        // offline and web SSO flows populate no details, which leaves every property at its
        // default.
        switch (this.ClaimData.ClaimFlowType)
        {
            case ClaimFlowType.Pharmacy:
                this.PopulatePharmacyClaim();
                break;

            case ClaimFlowType.RetailStandard:
            case ClaimFlowType.RetailDental:
            case ClaimFlowType.RetailOrthodontic:
                this.PopulateRetailClaimWithReceipts();
                break;

            case ClaimFlowType.RetailNoReceipts:
                this.PopulateRetailClaimWithoutReceipts();
                break;

            case ClaimFlowType.Generic:
                this.PopulateGenericClaim();
                break;

            case ClaimFlowType.OshcMedicalProvider:
                this.PopulateMedicalClaim();
                break;
            case ClaimFlowType.OshcOther:
                this.PopulateOshcClaim();
                break;

            case ClaimFlowType.DomesticMedical:
            case ClaimFlowType.Offline:
            case ClaimFlowType.WebSso:
                break;
        }
    }

    private void PopulateGenericClaim()
    {
        var request = (GenericClaimRequest)this.ClaimData.BaseClaimRequest;

        this.ProviderName = this.ClaimData.AdditionalClaimDetailsDto?.Title;

        this.EmailAddress = request.ContactEmailAddress;
        this.AccountName = request.BankAccount.AccountName;
        this.AccountNumber = request.BankAccount.AccountNumber;
        this.AccountBsb = request.BankAccount.BsbNumber;

        // When accident answers are present, the third party section is shown even if the answers
        // say the claim is not an accident.
        var hasNoAccidentAnswers = request.AccidentAnswers == null;

        if (!hasNoAccidentAnswers)
        {
            if (request.AccidentAnswers.IsAccident)
            {
                this.ManagerDetails = request.AccidentAnswers.AccidentClaimManager;

                if (request.AccidentAnswers.AccidentType != null)
                {
                    // Enum.Parse throws if the stored accident type, once the resource text is
                    // stripped out, does not name an AccidentType member.
                    this.AccidentType = (AccidentType)Enum.Parse(
                        typeof(AccidentType), request.AccidentAnswers.AccidentType.Replace(StringTable3.GetString(48374), string.Empty));
                }

                this.TreatedAsInpatient = request.AccidentAnswers.IsInPatient;
            }
        }

        this.PopulateAttachments();

        if (request.AccidentAnswers != null)
        {
            this.HasThirdParty = true;
        }

        if (request.AnswersSections == null)
        {
            // With no answer sections the method returns here, so Questions stays null and
            // HasQuestions is false.
            return;
        }

        var answers = new Dictionary<string, string>();
        // Answers from all sections are merged into one dictionary. A key that appears in two
        // sections makes Add throw an ArgumentException.
        foreach (var (key, value) in request.AnswersSections.SelectMany(section => section.Answers))
        {
            answers.Add(key, value);
        }

        var questions = new Dictionary<string, string>();
        var questionSections = this.ClaimData.AdditionalClaimDetailsDto?.QuestionSections;
        if (questionSections is null)
        {
            // With no question sections the method returns and Questions stays null, even if the
            // claim has answers.
            return;
        }

        foreach (var answer in answers)
        {
            ClaimQuestion2? question = null;
            questionSections
                .ToList()
                .ForEach(section =>
                {
                    // Question ids are matched case-insensitively against answer keys. When
                    // several sections contain the same id, the last section that matches wins,
                    // because a later match overwrites an earlier one.
                    question = section.Questions.FirstOrDefault(candidate => candidate.Id.ToLower() == answer.Key.ToLower()) ?? question;
                });

            if (question == null)
            {
                // An answer with no matching question is left out of the summary.
                continue;
            }

            var answerText = answer.Value;

            // Empty answers are left out. Boolean answers are shown as the localised Yes or No;
            // any other answer text is shown as entered.
            if (!string.IsNullOrEmpty(answer.Value))
            {
                if (question.Type == GenericClaimQuestionType.Bool &&
                    bool.TryParse(answerText, out var booleanAnswer))
                {
                    answerText = booleanAnswer ? AppResources.Yes : AppResources.No;
                }

                // The summary text is used as the key and the full question text is the fallback.
                // Two questions that share a key make Add throw an ArgumentException.
                questions.Add(question.Summary ?? question.Question, answerText);
            }
        }

        this.Questions = questions;
    }

    private void PopulateMedicalClaim()
    {
        var request = (MedicalDoctorClaimRequest)this.ClaimData.BaseClaimRequest;

        this.ProviderName = this.ClaimData.AdditionalClaimDetailsDto?.Title;
        this.ProviderAddress = this.ClaimData.AdditionalClaimDetailsDto?.ProviderAddress;
        this.ReferringProviderName = this.ClaimData.AdditionalClaimDetailsDto?.ReferringProviderName;
        this.ReferringProviderAddress = this.ClaimData.AdditionalClaimDetailsDto?.ReferringProviderAddress;

        // A referral is treated as required whenever a referring provider name is present.
        this.IsReferralRequired = !string.IsNullOrEmpty(this.ReferringProviderName);

        this.EmailAddress = request.ContactEmailAddress;
        this.AccountName = request.BankAccount.AccountName;
        this.AccountNumber = request.BankAccount.AccountNumber;
        this.AccountBsb = request.BankAccount.BsbNumber;

        this.MedicalTreatments = request.TreatmentItems;
        this.HasTreatments = this.MedicalTreatments?.Any() ?? false;
        // The total is the sum of the billed amounts; for example, items of 80.00 and 45.50 give
        // 125.50. It is 0 when there are no treatment items.
        this.TotalCost = this.MedicalTreatments?.Sum(treatment => treatment.BilledAmount) ?? 0;

        this.TreatedAsInpatient = request.IsInPatient;

        this.HasClaimDetails = true;

        this.HasThirdParty = request.IsAccident;

        if (this.HasTreatments)
        {
            // AssignTreatmentMembers indexes the members list by treatment position, so it must
            // hold at least as many entries as there are treatments.
            this.AssignTreatmentMembers(this.ClaimData.ClaimFlowType, this.ClaimData.AdditionalClaimDetailsDto?.TreatmentItems);
        }

        if (this.HasThirdParty)
        {
            this.ManagerDetails = request.AccidentClaimManager;

            if (!string.IsNullOrEmpty(request.AccidentType))
            {
                this.AccidentType = (AccidentType)Enum.Parse(
                    typeof(AccidentType), request.AccidentType.Replace(StringTable3.GetString(48987), string.Empty));
            }
        }

        this.PopulateAttachments();
    }

    private void PopulatePharmacyClaim()
    {
        // The retail population runs first and sets the provider name, which the lines below then
        // replace.
        this.PopulateRetailClaimWithReceipts();

        // When there is no title, the provider name falls back to the GP provider text if the
        // remarks match it, and otherwise to the unable-to-find text. This line reads the claim
        // details without a null check, so they must be present for pharmacy claims.
        this.ProviderName = string.IsNullOrEmpty(this.ClaimData.AdditionalClaimDetailsDto.Title)
            ? this.ClaimData.AdditionalClaimDetailsDto.Remarks == AppResources.PharmacyGpProvider ? AppResources.PharmacyGpProvider : AppResources.PharmacyUnableToFindText
            : this.ClaimData.AdditionalClaimDetailsDto.Title;
        this.PrescriptionSource = this.ClaimData.AdditionalClaimDetailsDto.Remarks;
    }

    private void PopulateRetailClaimWithReceipts()
    {
        var request = (RetailClaimRequestWithReceipts)this.ClaimData.BaseClaimRequest;

        this.PopulateRetailClaim(request);

        this.PopulateAttachments();

        this.PopulateOrthodonticDetails(request);
    }

    private void PopulateRetailClaimWithoutReceipts()
    {
        var request = (RetailClaimRequest)this.ClaimData.BaseClaimRequest;

        this.PopulateRetailClaim(request);
    }

    private void PopulateRetailClaim(RetailClaimRequest request)
    {
        this.ProviderName = this.ClaimData.AdditionalClaimDetailsDto?.Title;

        this.EmailAddress = request.Email;

        this.AccountBsb = request.AccountInformation.Bsb;
        this.AccountName = request.AccountInformation.AccountName;
        this.AccountNumber = request.AccountInformation.AccountNumber;

        this.ProviderAddress = this.ClaimData.AdditionalClaimDetailsDto?.ProviderAddress;

        this.Treatments = request.TreatmentItems;
        this.HasTreatments = this.Treatments?.Any() ?? false;
        // The total is the sum of the item costs, and it is 0 when there are no treatment items.
        this.TotalCost = this.Treatments?.Sum(treatment => treatment.Cost) ?? 0;

        if (this.HasTreatments)
        {
            this.AssignTreatmentMembers(this.ClaimData.ClaimFlowType, this.ClaimData.AdditionalClaimDetailsDto?.TreatmentItems);
        }
    }

    private void PopulateOrthodonticDetails(RetailClaimRequestWithReceipts request)
    {
        // Only upfront payment requests show the orthodontic questions. Every other request clears
        // those values to null, so nothing is carried over from a previous claim.
        if (request is UpfrontPaymentClaimRequest upfrontPaymentClaimRequest)
        {
            this.ShowOrthodonticQuestions = true;
            this.FinalCost = upfrontPaymentClaimRequest.FinalCost;
            this.IsThisFinalClaim = upfrontPaymentClaimRequest.IsFinalClaim;
            this.HasPaidInFull = upfrontPaymentClaimRequest.HasPaidInFull;

            return;
        }

        this.ShowOrthodonticQuestions = false;
        this.FinalCost = null;
        this.IsThisFinalClaim = null;
        this.HasPaidInFull = null;
    }

    private void PopulateOshcClaim()
    {
        var request = (OshcClaimRequest)this.ClaimData.BaseClaimRequest;

        this.ProviderName = this.ClaimData.AdditionalClaimDetailsDto?.Title;
        this.AccountName = request.AccountInformation.AccountName;
        this.AccountBsb = request.AccountInformation.Bsb;

        FinancialAccountType? accountType = request.AccountInformation.FinancialAccountType;

        this.AccountNumber = request.AccountInformation.AccountNumber;
        this.HasClaimDetails = true;
        this.EmailAddress = request.EmailId;

        // Only a bank cheque account type marks the claim as paid by cheque.
        if (accountType == FinancialAccountType.BankCheque)
        {
            this.HasCheckPayment = true;
        }

        this.Address = this.ClaimData.AdditionalClaimDetailsDto?.Address;
        this.PhoneNumber = request.Phone;

        if (request.HospitalDetail != null)
        {
            this.FromDate = request.HospitalDetail.FromDate;
            this.HasHospital = true;
            this.ToDate = request.HospitalDetail.ToDate;
        }

        // The claim is treated as inpatient exactly when hospital details are present.
        this.TreatedAsInpatient = request.HospitalDetail != null;

        if (request.AccidentDetail != null)
        {
            this.HasThirdParty = true;
            this.TypeOfAccident = request.AccidentDetail.AccidentType;
            this.AccidentDescription = request.AccidentDetail.Description;
        }

        if (request.CostRecovery != null)
        {
            this.CostRecoveryPossible = request.CostRecovery.IsCostRecovery;
            this.CostRecoveryDetails = request.CostRecovery.Description;
        }

        if (request.MedicalDetail != null)
        {
            this.IsMedicalConsultation = true;
            this.MedicalConsultationDetails = request.MedicalDetail.Condition;
        }
        else
        {
            this.IsMedicalConsultation = false;
        }

        this.PopulateAttachments();
    }

    private void PopulateAttachments()
    {
        // When the claim details or their files are null, Attachments is left unchanged. In a
        // freshly created view model that means null, so HasAttachments is false.
        var files = this.ClaimData.AdditionalClaimDetailsDto?.Files;

        if (files != null)
        {
            this.Attachments = new ObservableCollection<UploadItem>(this.ClaimData.AdditionalClaimDetailsDto.Files);
        }
    }

    /// <summary>
    /// Pharmacy claims fill Treatments and OSHC medical claims fill MedicalTreatments; any other
    /// flow type assigns nothing. A members list shorter than the treatments list throws
    /// ArgumentOutOfRangeException, and a null members list throws NullReferenceException.
    /// </summary>
    private void AssignTreatmentMembers(ClaimFlowType flowType, IList<CoveredPerson> members)
    {
        if (flowType == ClaimFlowType.Pharmacy)
        {
            for (var index = 0; index < this.Treatments.Count; index++)
            {
                this.Treatments[index].Member = members[index];
            }

            return;
        }

        if (flowType == ClaimFlowType.OshcMedicalProvider)
        {
            for (var index = 0; index < this.MedicalTreatments.Count; index++)
            {
                this.MedicalTreatments[index].Member = members[index];
            }
        }
    }

    private string GetClaimStatus()
    {
        // A claim counts as failed once its retry interval count passes 168; at 168 or below it
        // still shows as submitting. A cancelled claim shows as cancelled whatever its retry
        // count, because the cancelled check is applied last and overrides the first result.
        var status = this.ClaimData.RetryIntervalCount > 168 ? AppResources.ClaimFailed : AppResources.ClaimSubmitting;
        status = this.ClaimData.IsCancelled ? AppResources.ClaimCancelled : status;

        return status;
    }

    private void ConfirmRetry()
    {
        this.userFeedbackService.Value.ShowMessage(
            AppResources.RetrySubmissionConfirmationLabelText,
            AppResources.RetrySubmittingDialogTitle,
            AppResources.ClaimSubmissionRetryButton,
            AppResources.CancelButton,
            this.OnRetryConfirmed);
    }

    /// <summary>
    /// The wait indicator is shown before any store access so that the user cannot act again while
    /// the stored claims are read and the claim is queued again.
    /// </summary>
    private async Task RetryClaimAsync()
    {
        await this.userFeedbackService.Value.ShowWaitAsync();

        var claims = await this.claimStore.Value.GetItemsAsync();
        var claim = claims?.FirstOrDefault(this.IsCurrentClaim);

        if (claim != null)
        {
            // The claim is removed from the queue before its retry state is reset and pushed back.
            // This means the queue receives it as a fresh entry rather than holding two copies of
            // the same id.
            await this.claimQueue.Value.RemoveAsync(claim);
            // Clearing the cancelled flag, the version, the retry count, the shown-notification
            // flag and the exceeded date puts the claim back into the state of a newly queued
            // claim. The status logic then reads it as submitting again.
            claim.IsCancelled = false;
            claim.Version = 0;
            claim.RetryIntervalCount = 0;
            claim.IsLocalNotificationShown = false;
            claim.RetryExceededDate = DateTime.MinValue;
            claim.DeletedAt = default;
            await this.claimQueue.Value.PushAsync(claim);

            // A push job is queued and the background processor is run at once, so the retried
            // claim is sent now rather than waiting for the next scheduled pass.
            await this.QueueClaimAsync();
        }

        // The wait indicator is dismissed and the page navigates back even when no stored claim
        // matches the current id. The retry event is still logged in that case.
        await this.userFeedbackService.Value.DismissWaitAsync();

        this.navigationService.Value.GoBack();
        this.LogAnalyticsEvent(StringTable.Text142, this.ClaimData.BaseClaimRequest.ModalityTitle);
    }

    private async Task QueueClaimAsync()
    {
        await this.persistentQueue.Value.QueueAsync(typeof(ClaimPushJob).FullName, null);
        await this.jobQueueProcessor.Value.ProcessBackgroundQueueNowAsync(CancellationToken.None);
    }

    /// <summary>
    /// This is async void because it is the target of a RelayCommand, so an exception thrown here
    /// reaches the synchronisation context instead of the caller.
    /// </summary>
    private async void CancelClaim()
    {
        // Only the matching claim is changed, but the whole list read from the store is persisted
        // back. This keeps the other queued claims as they were loaded.
        var claims = await this.claimStore.Value.GetItemsAsync();
        var claim = claims?.FirstOrDefault(this.IsSameClaim);

        // If the claim is no longer in the store, nothing is changed, no navigation happens and no
        // event is logged.
        if (claim is null)
        {
            return;
        }

        claim.IsCancelled = true;
        // The exceeded date is stamped with the current UTC time at the moment the claim is
        // cancelled.
        claim.RetryExceededDate = DateTime.UtcNow;

        await this.claimStore.Value.PersistItemsAsync(claims);

        this.navigationService.Value.GoBack();
        // After the claim is stored as cancelled, a contextual request is sent through the
        // messenger with this view model as the sender.
        this.messenger.Value.Send<ContextualRequest>(new ContextualRequest(this, null, null));
        this.LogAnalyticsEvent(StringTable.Text141, this.ClaimData.BaseClaimRequest.ModalityTitle);
    }

    /// <summary>
    /// Each logged event gets a fresh copy of the membership category data with the modality title
    /// added.
    /// </summary>
    private void LogAnalyticsEvent(string eventName, string modalityTitle)
    {
        var contextData = this.analyticsService.Value.MembershipCategoryData();

        contextData.Add(new KeyValuePair<string, string>(StringTable.Text021, modalityTitle));

        this.analyticsService.Value.LogEvent(eventName, contextData, false, false, null);
    }

    /// <summary>
    /// This is async void because it is the callback of the confirmation dialog. The retry runs
    /// only when the user confirms; dismissing the dialog does nothing.
    /// </summary>
    private async void OnRetryConfirmed(bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }

        await this.RetryClaimAsync();
    }

    private bool IsCurrentClaim(ClaimQueue.QueuedClaim claim)
    {
        return claim.Id == this.ClaimData.Id;
    }

    private bool IsSameClaim(ClaimQueue.QueuedClaim claim)
    {
        return claim.Id == this.ClaimData.Id;
    }
}
