namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
    using Bravavel.Mobile.GarvaRel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// The view model for the unsubmitted claim details view.
    /// </summary>
    public sealed class UnsubmittedClaimDetailsViewModel : ViewModelBase<UnsubmittedClaimDetailsViewModel>, IUnsubmittedClaimDetailsViewModel
    {
        /// <summary>
        /// The view model URI.
        /// </summary>
        public const string UnsubmittedClaimDetailsKey = "claims.unsubmittedclaimdetails";
        private RelayCommand? retryCommand;
        private RelayCommand? cancelCommand;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<NavigationService> navigationService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IQueuePersistence<QueuedClaim2.QueuedClaim>> claimPersistence;
        private readonly Lazy<IClaimUploadQueue> claimUploadQueue;
        private readonly Lazy<IJobQueue> jobQueue;
        private readonly Lazy<IJobQueueProcessor> jobQueueProcessor;
        private readonly Lazy<ISharedMessenger> messenger;
        private ObservableCollection<AttachmentItem> attachments;
        private string? providerName;
        private string? providerAddress;
        private IList<TreatmentItem2>? treatments;
        private IList<MedicalTreatmentItem>? medicalTreatments;
        private decimal totalCost;
        private string? accountName;
        private string? accountNumber;
        private string? accountBsb;
        private string? emailAddress;
        private QueuedClaim2.QueuedClaim? claimData;
        private bool treatedAsInpatient;
        private AccidentType? accidentType;
        private string? managerDetails;
        private List<KeyValuePair<string, string>> analyticsContextData;
        private IDictionary<string, string>? questions;
        private bool showOrthodonticQuestions;
        private bool hasHospital;
        private bool hasThirdParty;
        private bool hasTreatments;
        private bool hasClaimDetails;
        private bool hasCheckPayment;
        private string? address;
        private string? phoneNumber;
        private DateTime? fromDate;
        private DateTime? toDate;
        private string? typeOfAccident;
        private string? accidentDescription;
        private string? costRecoveryPossible;
        private string? costRecoveryDetails;
        private bool? isMedicalConsultation;
        private string? medicalConsultationDetails;
        private bool? hasPaidInFull;
        private bool? isThisFinalClaim;
        private decimal? finalCost;
        private string? prescriptionSource;
        private string? referringProviderName;
        private string? referringProviderAddress;
        private bool isReferralRequired;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsubmittedClaimDetailsViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        /// <param name="claimPersistence">The persisted claim queue.</param>
        /// <param name="claimUploadQueue">The claim upload queue.</param>
        /// <param name="jobQueue">The background job queue.</param>
        /// <param name="jobQueueProcessor">The background job queue processor.</param>
        /// <param name="messenger">The shared messenger.</param>
        public UnsubmittedClaimDetailsViewModel(
            Lazy<NavigationService> navigationService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IQueuePersistence<QueuedClaim2.QueuedClaim>> claimPersistence,
            Lazy<IClaimUploadQueue> claimUploadQueue,
            Lazy<IJobQueue> jobQueue,
            Lazy<IJobQueueProcessor> jobQueueProcessor,
            Lazy<ISharedMessenger> messenger)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.claimPersistence = claimPersistence;
            this.analyticsTracker = analyticsTracker;
            this.claimUploadQueue = claimUploadQueue;
            this.jobQueue = jobQueue;
            this.jobQueueProcessor = jobQueueProcessor;
            this.messenger = messenger;
        }

        /// <summary>
        /// Gets the retry submission command.
        /// </summary>
        /// <value>
        /// The retry submission command.
        /// </value>
        public RelayCommand RetryCommand => retryCommand ??= new RelayCommand(ShowRetryConfirmation);

        /// <summary>
        /// Gets the cancel submission command.
        /// </summary>
        /// <value>
        /// The cancel submission command.
        /// </value>
        public RelayCommand CancelCommand => cancelCommand ??= new RelayCommand(CancelClaim);

        /// <summary>
        /// Gets the list of attachments.
        /// </summary>
        /// <value>
        /// The list of attachments.
        /// </value>
        public ObservableCollection<AttachmentItem> Attachments
        {
            get => attachments;
            private set => attachments = value;
        }

        /// <summary>
        /// Gets the healthcare provider name.
        /// </summary>
        /// <value>
        /// The healthcare provider name.
        /// </value>
        public string? ProviderName
        {
            get => providerName;
            private set => providerName = value;
        }

        /// <summary>
        /// Gets the healthcare provider address.
        /// </summary>
        /// <value>
        /// The healthcare provider address.
        /// </value>
        public string? ProviderAddress
        {
            get => providerAddress;
            private set => providerAddress = value;
        }

        /// <summary>
        /// Gets the charges to claim.
        /// </summary>
        /// <value>
        /// The charges to claim.
        /// </value>
        public IList<TreatmentItem2>? Treatments
        {
            get => treatments;
            private set => treatments = value;
        }

        /// <summary>
        /// Gets the charges to claim for medical provider OSHC claim.
        /// </summary>
        /// <value>
        /// The charges to claim.
        /// </value>
        public IList<MedicalTreatmentItem>? MedicalTreatments
        {
            get => medicalTreatments;
            private set => medicalTreatments = value;
        }

        /// <summary>
        /// Gets the total cost of the claim.
        /// </summary>
        /// <value>
        /// The total cost of the claim.
        /// </value>
        public decimal TotalCost
        {
            get => totalCost;
            private set => totalCost = value;
        }

        /// <summary>
        /// Gets the name of the account holder.
        /// </summary>
        /// <value>
        /// The name of the account holder.
        /// </value>
        public string? AccountName
        {
            get => accountName;
            private set => accountName = value;
        }

        /// <summary>
        /// Gets the account number.
        /// </summary>
        /// <value>
        /// The account number.
        /// </value>
        public string? AccountNumber
        {
            get => accountNumber;
            private set => accountNumber = value;
        }

        /// <summary>
        /// Gets the account bsb.
        /// </summary>
        /// <value>
        /// The account bsb.
        /// </value>
        public string? AccountBsb
        {
            get => accountBsb;
            private set => accountBsb = value;
        }

        /// <summary>
        /// Gets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string? EmailAddress
        {
            get => emailAddress;
            private set => emailAddress = value;
        }

        /// <summary>
        /// Gets the claim data.
        /// </summary>
        /// <value>
        /// The claim data.
        /// </value>
        public QueuedClaim2.QueuedClaim? ClaimData
        {
            get => claimData;
            private set => claimData = value;
        }

        /// <summary>
        /// Gets a value indicating whether treated as inpatient.
        /// </summary>
        public bool TreatedAsInpatient
        {
            get => treatedAsInpatient;
            private set => treatedAsInpatient = value;
        }

        /// <summary>
        /// Gets the accident type.
        /// </summary>
        public AccidentType? AccidentType
        {
            get => accidentType;
            private set => accidentType = value;
        }

        /// <summary>
        /// Gets the claim manager details for the third-party claim.
        /// </summary>
        public string? ManagerDetails
        {
            get => managerDetails;
            private set => managerDetails = value;
        }

        /// <summary>
        /// Gets the analytics context data.
        /// </summary>
        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get => analyticsContextData;
            private set => analyticsContextData = value;
        }

        /// <summary>
        /// Gets the questions.
        /// </summary>
        public IDictionary<string, string>? Questions
        {
            get => questions;
            private set => questions = value;
        }

        /// <summary>
        /// Gets a value indicating whether to show orthodontic claim questions.
        /// </summary>
        public bool ShowOrthodonticQuestions
        {
            get => showOrthodonticQuestions;
            private set => showOrthodonticQuestions = value;
        }

        /// <summary>
        /// Gets a value indicating whether provider exists.
        /// </summary>
        public bool HasProvider => !string.IsNullOrEmpty(ProviderName);

        /// <summary>
        /// Gets a value indicating whether the claim has hospital details.
        /// </summary>
        public bool HasHospital
        {
            get => hasHospital;
            private set => hasHospital = value;
        }

        /// <summary>
        /// Gets a value indicating whether claim details has third party.
        /// </summary>
        public bool HasThirdParty
        {
            get => hasThirdParty;
            private set => hasThirdParty = value;
        }

        /// <summary>
        /// Gets a value indicating whether the claim is submitted with any questions.
        /// </summary>
        public bool HasQuestions => Questions?.Count > 0;

        /// <summary>
        /// Gets a value indicating whether the claim has attachments.
        /// </summary>
        public bool HasAttachments => Attachments?.Count > 0;

        /// <summary>
        /// Gets a value indicating whether treatments exist for the claim.
        /// </summary>
        public bool HasTreatments
        {
            get => hasTreatments;
            private set => hasTreatments = value;
        }

        /// <summary>
        /// Gets a value indicating whether the bank account has an account number.
        /// </summary>
        public bool HasBankAccount => !string.IsNullOrEmpty(AccountNumber);

        /// <summary>
        /// Gets a value indicating whether the claim submitted has medical/hospital details and claim details.
        /// </summary>
        public bool HasClaimDetails
        {
            get => hasClaimDetails;
            private set => hasClaimDetails = value;
        }

        /// <summary>
        /// Gets a value indicating whether the claim has check payment details.
        /// </summary>
        public bool HasCheckPayment
        {
            get => hasCheckPayment;
            private set => hasCheckPayment = value;
        }

        /// <summary>
        /// Gets the address for OSHC claims.
        /// </summary>
        public string? Address
        {
            get => address;
            private set => address = value;
        }

        /// <summary>
        /// Gets the phone number for OSHC claims.
        /// </summary>
        public string? PhoneNumber
        {
            get => phoneNumber;
            private set => phoneNumber = value;
        }

        /// <summary>
        /// Gets the from date treated as inpatient for OSHC claims.
        /// </summary>
        public DateTime? FromDate
        {
            get => fromDate;
            private set => fromDate = value;
        }

        /// <summary>
        /// Gets the to date treated as inpatient for OSHC claims.
        /// </summary>
        public DateTime? ToDate
        {
            get => toDate;
            private set => toDate = value;
        }

        /// <summary>
        /// Gets the type of accident  for OSHC claims.
        /// </summary>
        public string? TypeOfAccident
        {
            get => typeOfAccident;
            private set => typeOfAccident = value;
        }

        /// <summary>
        /// Gets the accident description for OSHC claims.
        /// </summary>
        public string? AccidentDescription
        {
            get => accidentDescription;
            private set => accidentDescription = value;
        }

        /// <summary>
        /// Gets the cost recovery possibility for OSHC claims.
        /// </summary>
        public string? CostRecoveryPossible
        {
            get => costRecoveryPossible;
            private set => costRecoveryPossible = value;
        }

        /// <summary>
        /// Gets the details of cost recovery for OSHC claims.
        /// </summary>
        public string? CostRecoveryDetails
        {
            get => costRecoveryDetails;
            private set => costRecoveryDetails = value;
        }

        /// <summary>
        /// Gets a value indicating whether medical consultation was received for OSHC claims.
        /// </summary>
        public bool? IsMedicalConsultation
        {
            get => isMedicalConsultation;
            private set => isMedicalConsultation = value;
        }

        /// <summary>
        /// Gets the medical consultation details for OSHC claims.
        /// </summary>
        public string? MedicalConsultationDetails
        {
            get => medicalConsultationDetails;
            private set => medicalConsultationDetails = value;
        }

        /// <summary>
        /// Gets a value indicating whether fully paid the bill for international claims.
        /// </summary>
        public bool? HasPaidInFull
        {
            get => hasPaidInFull;
            private set => hasPaidInFull = value;
        }

        /// <summary>
        /// Gets a value indicating whether this is a final claim for international claims.
        /// </summary>
        public bool? IsThisFinalClaim
        {
            get => isThisFinalClaim;
            private set => isThisFinalClaim = value;
        }

        /// <summary>
        /// Gets the final cost for international claim.
        /// </summary>
        public decimal? FinalCost
        {
            get => finalCost;
            private set => finalCost = value;
        }

        /// <summary>
        /// Gets the prescription source for Pharmacy claims.
        /// </summary>
        public string? PrescriptionSource
        {
            get => prescriptionSource;
            private set => prescriptionSource = value;
        }

        /// <summary>
        /// Gets the referring provider name for Dental claims.
        /// </summary>
        public string? ReferringProviderName
        {
            get => referringProviderName;
            private set => referringProviderName = value;
        }

        /// <summary>
        /// Gets the referring provider address for Dental claims.
        /// </summary>
        public string? ReferringProviderAddress
        {
            get => referringProviderAddress;
            private set => referringProviderAddress = value;
        }

        /// <summary>
        /// Gets a value indicating whether is referral required for Dental claims.
        /// </summary>
        public bool IsReferralRequired
        {
            get => isReferralRequired;
            private set => isReferralRequired = value;
        }

        /// <summary>
        /// Loads the details of the queued claim.
        /// </summary>
        /// <param name="claim">The queued claim.</param>
        public void LoadClaim(QueuedClaim2.QueuedClaim claim)
        {
            ClaimData = claim;

            // ReSharper disable once SwitchStatementMissingSomeEnumCasesNoDefault
            switch (ClaimData.ClaimFlowType)
            {
                case ClaimFlowType.Pharmacy:
                    // For Pharmacy flow the base is done as retail but is overridden within the parent method
                    ExtractPharmacyClaimRequestData();
                    break;
                case ClaimFlowType.RetailStandard:
                case ClaimFlowType.RetailDental:
                case ClaimFlowType.RetailOrthodontic:
                    ExtractRetailClaimRequestData();
                    break;
                case ClaimFlowType.RetailNoReceipts:
                    ExtractRetailNoReceiptsClaimRequestData();
                    break;
                case ClaimFlowType.Generic:
                    ExtractGenericClaimRequestData();
                    break;
                case ClaimFlowType.OshcMedicalProvider:
                    ExtractOshcProviderClaimRequestData();
                    break;
                case ClaimFlowType.OshcOther:
                    ExtractMedicalDoctorClaimRequestData();
                    break;
            }

            // Analytics need to be captured after the flow data has been extracted
            // so the right content is displayed to the user
            var analyticsData = analyticsTracker.Value.MembershipCategoryData();

            // The modality is only added when it is non-empty, so analytics never carry a blank
            // modality value.
            if (!string.IsNullOrEmpty(ClaimData.BaseClaimRequest.ModalityTitle))
            {
                analyticsData.Add(new KeyValuePair<string, string>(AnalyticsEvents.ClaimModality, ClaimData.BaseClaimRequest.ModalityTitle));
            }

            // The status is built from the claim as it was loaded. A later retry or cancel on this
            // screen does not refresh it.
            var claimStatus = GetClaimStatus();
            analyticsData.Add(new KeyValuePair<string, string>(AnalyticsEvents.ClaimStatus, claimStatus));
            // The context data is set only after the flow-specific extraction above has filled the
            // view model.
            AnalyticsContextData = analyticsData;
        }

        /// <summary>
        /// A generic claim takes bank details from BankAccount, and its questions come from the
        /// answer sections.
        /// </summary>
        private void ExtractGenericClaimRequestData()
        {
            var genericRequest = (GenericClaimRequest)ClaimData!.BaseClaimRequest;
            ProviderName = ClaimData.AdditionalClaimDetailsDto?.Title;
            AccountName = genericRequest.BankAccount.AccountName;
            AccountNumber = genericRequest.BankAccount.AccountNumber;
            AccountBsb = genericRequest.BankAccount.BsbNumber;
            EmailAddress = genericRequest.ContactEmailAddress;

            if (genericRequest.AccidentAnswers != null)
            {
                // user has selected option for third-party
                if (genericRequest.AccidentAnswers.IsAccident)
                {
                    ManagerDetails = genericRequest.AccidentAnswers.AccidentClaimManager;
                    if (genericRequest.AccidentAnswers.AccidentType != null)
                    {
                        // A resource string is removed from the stored accident type before it is
                        // parsed. A value that does not then match an AccidentType member throws.
                        AccidentType = (AccidentType)Enum.Parse(typeof(AccidentType), genericRequest.AccidentAnswers.AccidentType.Replace(ResourceStrings.GetString(52939), string.Empty));
                    }

                    TreatedAsInpatient = genericRequest.AccidentAnswers.IsInPatient;
                }
            }

            // Attachments are set before the early returns below, so they show even when the claim
            // has no answers.
            SetAttachments();

            // Third party is flagged whenever accident answers exist, even when IsAccident is
            // false.
            if (genericRequest.AccidentAnswers != null)
            {
                HasThirdParty = true;
            }

            // With no answer sections, Questions stays null and HasQuestions is false.
            if (genericRequest.AnswersSections == null)
            {
                return;
            }

            var answers = new Dictionary<string, string>();

            // Answers from every section are flattened into one map. A question id that repeats
            // across sections throws on Add.
            foreach (var (questionId, answerText) in genericRequest.AnswersSections.SelectMany(section => section.Answers))
            {
                answers.Add(questionId, answerText);
            }

            var summaries = new Dictionary<string, string>();
            var questionSections = ClaimData.AdditionalClaimDetailsDto?.QuestionSections;
            // Without question definitions the answers cannot be given summaries, so Questions
            // stays null.
            if (questionSections == null)
            {
                return;
            }

            foreach (var answer in answers)
            {
                ClaimQuestion? question = null;
                question = questionSections.SelectMany(section => section.Questions)
                    .FirstOrDefault(item => item.Id.ToLower() == answer.Key.ToLower());

                if (question == null)
                {
                    continue;
                }

                var value = answer.Value;
                // Blank answers are left out of the summary rather than shown empty.
                if (string.IsNullOrEmpty(answer.Value))
                {
                    continue;
                }

                // Only bool questions whose answer parses as true or false are shown as the
                // localised Yes or No. Any other text is shown as stored.
                if (question.Type == GenericClaimQuestionType.Bool && bool.TryParse(value, out var isYes))
                {
                    value = isYes ? AppResources.Yes : AppResources.No;
                }

                // The summary text is used as the key, falling back to the question text. Two
                // questions with the same key throw on Add.
                summaries.Add(question.Summary ?? question.Question, value);
            }

            Questions = summaries;
        }

        /// <summary>
        /// An OSHC medical provider claim uses BilledAmount for its total and takes its referral
        /// details from the additional details.
        /// </summary>
        private void ExtractOshcProviderClaimRequestData()
        {
            var medicalRequest = (MedicalDoctorClaimRequest)ClaimData!.BaseClaimRequest;
            ProviderName = ClaimData.AdditionalClaimDetailsDto?.Title;
            ProviderAddress = ClaimData.AdditionalClaimDetailsDto?.ProviderAddress;
            ReferringProviderName = ClaimData.AdditionalClaimDetailsDto?.ReferringProviderName;
            ReferringProviderAddress = ClaimData.AdditionalClaimDetailsDto?.ReferringProviderAddress;
            EmailAddress = medicalRequest.ContactEmailAddress;
            AccountNumber = medicalRequest.BankAccount.AccountNumber;
            AccountName = medicalRequest.BankAccount.AccountName;
            AccountBsb = medicalRequest.BankAccount.BsbNumber;
            // A referral counts as required only when a referring provider name exists.
            IsReferralRequired = !string.IsNullOrEmpty(ReferringProviderName);
            MedicalTreatments = medicalRequest.TreatmentItems;
            HasTreatments = MedicalTreatments?.Any() ?? false;
            // The total is the sum of billed amounts, for example 80.00 + 45.50 = 125.50. With no
            // items it is zero.
            TotalCost = MedicalTreatments?.Sum(item => item.BilledAmount) ?? decimal.Zero;
            HasThirdParty = medicalRequest.IsAccident;
            HasClaimDetails = true;

            // Members are mapped only when treatments exist, because that mapping indexes into the
            // treatment list.
            if (HasTreatments)
            {
                ExtractAndSetMemberStrings(ClaimData.ClaimFlowType, ClaimData.AdditionalClaimDetailsDto?.Members);
            }

            if (HasThirdParty)
            {
                ManagerDetails = medicalRequest.AccidentClaimManager;
                if (!string.IsNullOrEmpty(medicalRequest.AccidentType))
                {
                    // As in the generic flow, a resource string is removed before parsing, and a
                    // value that does not then parse throws.
                    AccidentType = (AccidentType)Enum.Parse(typeof(AccidentType), medicalRequest.AccidentType.Replace(ResourceStrings.GetString(53231), string.Empty));
                }
            }

            // Inpatient is taken from the request whether or not there is an accident.
            TreatedAsInpatient = medicalRequest.IsInPatient;
            SetAttachments();
        }

        /// <summary>
        /// Retail extraction runs first, then the provider name below replaces the retail one.
        /// </summary>
        private void ExtractPharmacyClaimRequestData()
        {
            ExtractRetailClaimRequestData();

            // If Pharmacy details are empty it means they selected unable to find provider
            ProviderName = string.IsNullOrEmpty(ClaimData!.AdditionalClaimDetailsDto!.Title) ?
                (ClaimData.AdditionalClaimDetailsDto.Notes == AppResources.PharmacyGpProvider) ?
                AppResources.PharmacyGpProvider : AppResources.PharmacyUnableToFindText :
                ClaimData.AdditionalClaimDetailsDto.Title;

            // Notes are shown as the prescription source whatever the provider name ends up being.
            PrescriptionSource = ClaimData.AdditionalClaimDetailsDto.Notes;
        }

        private void ExtractRetailClaimRequestData()
        {
            var retailRequest = (RetailClaimRequestWithReceipts)ClaimData!.BaseClaimRequest;

            ExtractAndSetRetailClaimRequestData(retailRequest);

            SetAttachments();

            ExtractAndSetOrthodonticDetails(retailRequest);
        }

        private void ExtractAndSetOrthodonticDetails(RetailClaimRequestWithReceipts retailRequest)
        {
            // Non-instalment requests clear the orthodontic fields, so null means the question
            // does not apply rather than a No answer.
            if (retailRequest is not InstalmentClaimRequest instalmentRequest)
            {
                ShowOrthodonticQuestions = false;
                HasPaidInFull = null;
                IsThisFinalClaim = null;
                FinalCost = null;
                return;
            }

            ShowOrthodonticQuestions = true;
            FinalCost = instalmentRequest.FinalCost;
            IsThisFinalClaim = instalmentRequest.IsFinalClaim;
            HasPaidInFull = instalmentRequest.HasPaidInFull;
        }

        /// <summary>
        /// Claims without receipts never set attachments or orthodontic details.
        /// </summary>
        private void ExtractRetailNoReceiptsClaimRequestData()
        {
            var retailRequest = (RetailClaimRequest)ClaimData!.BaseClaimRequest;
            ExtractAndSetRetailClaimRequestData(retailRequest);
        }

        private void ExtractAndSetRetailClaimRequestData(RetailClaimRequest retailRequest)
        {
            ProviderName = ClaimData!.AdditionalClaimDetailsDto?.Title;
            AccountName = retailRequest.AccountInformation.AccountName;
            EmailAddress = retailRequest.Email;
            AccountNumber = retailRequest.AccountInformation.AccountNumber;
            AccountBsb = retailRequest.AccountInformation.Bsb;
            ProviderAddress = ClaimData.AdditionalClaimDetailsDto?.ProviderAddress;

            Treatments = retailRequest.TreatmentItems;
            HasTreatments = Treatments?.Any() ?? false;
            // The total is the sum of item costs, for example 30.00 + 20.00 = 50.00. With no
            // treatments it is zero.
            TotalCost = Treatments?.Sum(item => item.Cost) ?? decimal.Zero;
            // Members are matched only when there is at least one treatment.
            if (HasTreatments)
            {
                ExtractAndSetMemberStrings(ClaimData.ClaimFlowType, ClaimData.AdditionalClaimDetailsDto?.Members);
            }
        }

        /// <summary>
        /// The OshcOther flow reads address, phone, hospital, accident, cost recovery and medical
        /// detail straight from the request.
        /// </summary>
        private void ExtractMedicalDoctorClaimRequestData()
        {
            var oshcRequest = (OshcClaimRequest)ClaimData!.BaseClaimRequest;

            ProviderName = ClaimData.AdditionalClaimDetailsDto?.Title;
            AccountName = oshcRequest.AccountInformation.AccountName;
            EmailAddress = oshcRequest.EmailId;
            AccountNumber = oshcRequest.AccountInformation.AccountNumber;
            AccountBsb = oshcRequest.AccountInformation.Bsb;
            HasClaimDetails = true;

            var accountType = oshcRequest.AccountInformation.FinancialAccountType;
            if (accountType == FinancialAccountType.BankCheque)
            {
                // The cheque flag is only ever set to true here. Other account types leave it
                // false.
                HasCheckPayment = true;
            }

            Address = ClaimData.AdditionalClaimDetailsDto?.Address;
            PhoneNumber = oshcRequest.Phone;
            if (oshcRequest.HospitalDetail != null)
            {
                HasHospital = true;
                FromDate = oshcRequest.HospitalDetail.FromDate;
                ToDate = oshcRequest.HospitalDetail.ToDate;
            }

            // Inpatient status comes only from whether a hospital detail is present, not from a
            // separate answer.
            TreatedAsInpatient = oshcRequest.HospitalDetail != null;

            if (oshcRequest.AccidentDetail != null)
            {
                HasThirdParty = true;
                TypeOfAccident = oshcRequest.AccidentDetail.AccidentType;
                AccidentDescription = oshcRequest.AccidentDetail.Description;
            }

            if (oshcRequest.CostRecovery != null)
            {
                CostRecoveryPossible = oshcRequest.CostRecovery.IsCostRecovery;
                CostRecoveryDetails = oshcRequest.CostRecovery.Description;
            }

            // After this flow IsMedicalConsultation is never null, unlike the other flows, where
            // it stays null.
            if (oshcRequest.MedicalDetail != null)
            {
                IsMedicalConsultation = true;
                MedicalConsultationDetails = oshcRequest.MedicalDetail.Condition;
            }
            else
            {
                IsMedicalConsultation = false;
            }

            SetAttachments();
        }

        private void SetAttachments()
        {
            // With no posted files Attachments is not assigned, so it keeps its prior value and
            // HasAttachments stays false when that value is null.
            if (ClaimData!.AdditionalClaimDetailsDto?.PostedFiles != null)
            {
                Attachments = new ObservableCollection<AttachmentItem>(ClaimData.AdditionalClaimDetailsDto.PostedFiles);
            }
        }

        /// <summary>
        /// The members list is matched to the treatments by position, so it must hold at least as
        /// many entries as there are treatments. Flows other than these two assign no members.
        /// </summary>
        private void ExtractAndSetMemberStrings(ClaimFlowType flowType, IList<CoveredPerson>? members)
        {
            switch (flowType)
            {
                case ClaimFlowType.RetailStandard:
                    for (var index = 0; index < Treatments!.Count; index++)
                    {
                        Treatments[index].Member = members![index];
                    }

                    break;
                case ClaimFlowType.OshcMedicalProvider:
                    for (var index = 0; index < MedicalTreatments!.Count; index++)
                    {
                        MedicalTreatments[index].Member = members![index];
                    }

                    break;
            }
        }

        private string GetClaimStatus()
        {
            // A retry interval count above 168 shows the claim as failed, so 169 reads as failed
            // and 168 still reads as submitting.
            var status = ClaimData!.RetryIntervalCount > 168 ? AppResources.ClaimFailed : AppResources.ClaimSubmitting;
            // Cancellation is checked last so it overrides both failed and submitting: a cancelled
            // claim at count 200 still reads as cancelled.
            status = ClaimData.IsCancelled ? AppResources.ClaimCancelled : status;
            return status;
        }

        /// <summary>
        /// Retrying always asks for confirmation first. Only a confirmed answer reaches
        /// RetryClaimAsync.
        /// </summary>
        private void ShowRetryConfirmation()
        {
            ((IDialogService)dialogService.Value).ShowMessage(
                AppResources.RetrySubmissionConfirmationLabelText,
                AppResources.RetrySubmittingDialogTitle,
                AppResources.ClaimSubmissionRetryButton,
                AppResources.CancelButton,
                OnRetryConfirmed);
        }

        private async Task RetryClaimAsync()
        {
            // The wait dialog covers the whole persistence and queue round trip. The back
            // navigation happens only after it has been dismissed.
            await dialogService.Value.ShowWaitAsync();

            // Retrieve the item out of the queue and mark it as resending
            var queuedClaims = await claimPersistence.Value.GetItemsAsync();
            var queuedClaim = queuedClaims?.FirstOrDefault(item => item.Id == ClaimData!.Id);
            if (queuedClaim != null)
            {
                // The claim is taken out of the upload queue before its retry state is reset and
                // it is pushed back. Without this the reset copy would sit beside the old entry.
                await claimUploadQueue.Value.RemoveAsync(queuedClaim);

                // All retry bookkeeping is reset, so the claim starts over as if it were newly
                // queued now. It no longer reads as failed or cancelled.
                queuedClaim.RetryAttemptNumber = 0;
                queuedClaim.IsLocalNotificationShown = false;
                queuedClaim.RetryIntervalCount = 0;
                queuedClaim.IsCancelled = false;
                queuedClaim.QueuedOn = DateTime.UtcNow;
                queuedClaim.RetryExceededDate = DateTime.MinValue;

                // The claim is pushed back only after every field has been reset, so the queue
                // never holds a half-reset claim.
                await claimUploadQueue.Value.PushAsync(queuedClaim);

                // This runs the background processor immediately instead of waiting for the next
                // scheduled run.
                await EnqueueClaimAsync();
            }

            // The wait dialog is dismissed even when no matching queued claim was found, so the
            // screen is never left blocked.
            await dialogService.Value.DismissWaitAsync();

            navigationService.Value.GoBack();
            // The retried event is logged even when the claim was no longer in the persisted
            // queue.
            TrackClaimEvent(AnalyticsEvents.ClaimRetried, ClaimData!.BaseClaimRequest.ModalityTitle);
        }

        private async Task EnqueueClaimAsync()
        {
            // Requeue background process so it attempts to now process the item
            await jobQueue.Value.QueueAsync(typeof(ClaimQueueItem).FullName!, (string?)null);
            await jobQueueProcessor.Value.ProcessBackgroundQueueNowAsync(CancellationToken.None);
        }

        /// <summary>
        /// This is async void because it is bound to a RelayCommand. An exception here is not
        /// returned to the caller.
        /// </summary>
        private async void CancelClaim()
        {
            // Mark the claim as having been cancelled
            var queuedClaims = await claimPersistence.Value.GetItemsAsync();
            var queuedClaim = queuedClaims?.FirstOrDefault(item => item.Id == ClaimData!.Id);
            // A claim that is no longer persisted leaves the screen open and logs nothing.
            if (queuedClaim == null)
            {
                return;
            }

            // The claim stays in persistence and is only flagged as cancelled. Setting the retry
            // exceeded date to now stamps when it stopped.
            queuedClaim.IsCancelled = true;
            queuedClaim.RetryExceededDate = DateTime.UtcNow;

            // The whole list is written back, because the claim was changed in place inside the
            // list that was read.
            await claimPersistence.Value.PersistItemsAsync(queuedClaims!);

            navigationService.Value.GoBack();
            // The message tells other listeners that the queued claim state has changed after
            // navigating away.
            messenger.Value.Send(new OptionedMessage(this, null, null));

            TrackClaimEvent(AnalyticsEvents.ClaimCancelled, ClaimData!.BaseClaimRequest.ModalityTitle);
        }

        /// <summary>
        /// Each event builds fresh membership data with the modality, separate from
        /// AnalyticsContextData.
        /// </summary>
        private void TrackClaimEvent(string eventName, string modalityTitle)
        {
            var analyticsData = analyticsTracker.Value.MembershipCategoryData();
            analyticsData.Add(new KeyValuePair<string, string>(AnalyticsEvents.ClaimModality, modalityTitle));
            analyticsTracker.Value.LogEvent(eventName, analyticsData, false, false, null);
        }

        /// <summary>
        /// This is async void because the dialog callback returns nothing. A declined dialog does
        /// nothing.
        /// </summary>
        private async void OnRetryConfirmed(bool isConfirmed)
        {
            if (!isConfirmed)
            {
                return;
            }

            await RetryClaimAsync();
        }
    }
}
