/*
 * Copies the answers of the current claim flow into read-only properties, so one screen can show
 * the whole claim before it is submitted. UpdateFromFlow does the copying. It tests ClaimFlow
 * against each step interface and flow class in a fixed order, so a later match overwrites values
 * an earlier one wrote. Nothing is filled until UpdateFromFlow runs. Most setters go through
 * SetProperty and raise change notifications, but the Has* flags and Treatments assign plain
 * fields. IsReferralRequired is worked out again on every read from the claim flow service's
 * current flow. The constructor registers a validation rule that checks EmailAddress against a
 * shared regex.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

    /// <summary>
    /// Claim Details View Model.
    /// </summary>
    public sealed class ClaimDetailsViewModel : WizardStepBase<ClaimDetailsViewModel>, IClaimSummary
    {
        private static readonly Lazy<Regex> RegexInstance = new (() => new Regex(@"[^@\s]+@[^@\s]+\.[^@\s]+([^@\s\.])"));
        /// <summary>
        /// Its session supplies the fallback email in UpdateFromFlow when the flow has no address
        /// of its own.
        /// </summary>
        private readonly Lazy<IMembershipSession> membershipSessionRefinedInstance;
        /// <summary>
        /// Kept separately from the base class so IsReferralRequired can read CurrentFlow, which
        /// may be a different object from ClaimFlow.
        /// </summary>
        private readonly Lazy<IClaimFlowService> claimFlowServiceRefinedInstance;

        private ObservableCollection<UploadItem> attachments;
        private string providerName;
        private string providerAddress;
        private string referringProviderName;
        private string referringProviderAddress;
        private bool isReferralRequired;
        private decimal totalCost;
        private string accountName;
        private string accountNumber;
        private string accountBsb;
        private string emailAddress;
        private bool treatedAsInpatient;
        private AccidentType? accidentType;
        private string managerDetails;
        private IDictionary<string, string> questions;
        private bool? hasPaidInFull;
        private bool? isThisFinalClaim;
        private decimal? finalCost;
        private bool showOrthodonticQuestions;
        private string prescriptionSource;
        private bool hasProvider;
        private bool hasHospital;
        private bool hasThirdParty;
        private bool hasQuestions;
        private bool hasAttachments;
        private IEnumerable<TreatmentBase> treatments;
        private bool hasBankAccount;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimDetailsViewModel"/> class.
        /// </summary>
        /// <param name="lazyMembershipSession">Lazy instance of MembershipSession.</param>
        /// <param name="lazyAnalyticsService">Lazy instance of AnalyticsService.</param>
        /// <param name="lazyClaimFlowService">Lazy instance of ClaimFlowService.</param>
        public ClaimDetailsViewModel(
            Lazy<IMembershipSession> lazyMembershipSession,
            Lazy<IAnalyticsService> lazyAnalyticsService,
            Lazy<IClaimFlowService> lazyClaimFlowService)
        : base(lazyAnalyticsService, lazyClaimFlowService)
        {
            this.membershipSessionRefinedInstance = lazyMembershipSession;
            this.claimFlowServiceRefinedInstance = lazyClaimFlowService;

            // Ties EmailAddress to IsValidEmail and gives the localized error text to show when
            // the check fails.
            this.AddValidationRule(x => x.EmailAddress, this.IsValidEmail, AppResources.ClaimStep4EmailError);
        }

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        public ObservableCollection<UploadItem> Attachments
        {
            get { return this.attachments; }
            private set { this.SetProperty(ref this.attachments, value); }
        }

        /// <summary>
        /// Gets a value indicating whether [has attachments].
        /// </summary>
        public bool HasAttachments
        {
            get { return this.hasAttachments; }
            // This setter assigns the field directly and raises no change notification.
            // UpdateFromFlow sets it to true, and nothing in this class sets it back to false.
            private set { this.hasAttachments = value; }
        }

        /// <summary>
        /// Gets the ProviderName.
        /// </summary>
        public string ProviderName
        {
            get { return this.providerName; }
            private set { this.SetProperty(ref this.providerName, value); }
        }

        /// <summary>
        /// Gets the ProviderAddress.
        /// </summary>
        public string ProviderAddress
        {
            get { return this.providerAddress; }
            private set { this.SetProperty(ref this.providerAddress, value); }
        }

        /// <summary>
        /// Gets the ReferringProviderName.
        /// </summary>
        public string ReferringProviderName
        {
            get { return this.referringProviderName; }
            private set { this.SetProperty(ref this.referringProviderName, value); }
        }

        /// <summary>
        /// Gets the ReferringProviderAddress.
        /// </summary>
        public string ReferringProviderAddress
        {
            get { return this.referringProviderAddress; }
            private set { this.SetProperty(ref this.referringProviderAddress, value); }
        }

        /// <summary>
        /// Gets a value indicating whether a referral is required.
        /// </summary>
        public bool IsReferralRequired
        {
            get
            {
                // This is computed on each read rather than stored by UpdateFromFlow. It gives a
                // real answer only for a MedicalDoctorClaimViewModel2 flow whose inpatient
                // question has been answered. Every other case stores and returns false. No change
                // notification is raised for it.
                if (this.claimFlowServiceRefinedInstance.Value.CurrentFlow is MedicalDoctorClaimViewModel2 medicalDoctorClaim && medicalDoctorClaim.IsInpatient.HasValue)
                {
                    // ShowReferral clears the field for inpatients, so an inpatient claim
                    // returns false.
                    this.ShowReferral(medicalDoctorClaim);
                }
                else
                {
                    this.isReferralRequired = false;
                }

                // Returns the field that ShowReferral or the else branch has just written.
                return this.isReferralRequired;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the flow is a Domestic Medical.
        /// </summary>
        public bool IsDomesticMedical => this.ClaimFlow.FlowType == ClaimFlowType.DomesticMedical;

        /// <summary>
        /// Gets the Treatments.
        /// </summary>
        public IEnumerable<TreatmentBase> Treatments
        {
            get { return this.treatments; }
            // A plain assignment with no notification. That is why UpdateFromFlow raises the
            // Treatments change itself at the end.
            private set { this.treatments = value; }
        }

        /// <summary>
        /// Gets the TotalCost.
        /// </summary>
        public decimal TotalCost
        {
            get { return this.totalCost; }
            private set { this.SetProperty(ref this.totalCost, value); }
        }

        /// <summary>
        /// Gets the AccountName.
        /// </summary>
        public string AccountName
        {
            get { return this.accountName; }
            private set { this.SetProperty(ref this.accountName, value); }
        }

        /// <summary>
        /// Gets the AccountNumber.
        /// </summary>
        public string AccountNumber
        {
            get { return this.accountNumber; }
            private set { this.SetProperty(ref this.accountNumber, value); }
        }

        /// <summary>
        /// Gets the AccountBsb.
        /// </summary>
        public string AccountBsb
        {
            get { return this.accountBsb; }
            private set { this.SetProperty(ref this.accountBsb, value); }
        }

        /// <summary>
        /// Gets the EmailAddress.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }

            private set
            {
                // The value is written back to the flow only when SetProperty reports a change,
                // and only if the flow takes an email. A session email chosen in UpdateFromFlow
                // therefore also becomes the flow's address.
                if (this.SetProperty(ref this.emailAddress, value) && this.ClaimFlow is IEmailStep emailStep)
                {
                    emailStep.EmailAddress = value;
                }
            }
        }

        /// <summary>
        /// Gets the Treated as inpatient flag for Hospital Treatment.
        /// </summary>
        public bool TreatedAsInpatient
        {
            get { return this.treatedAsInpatient; }
            private set { this.SetProperty(ref this.treatedAsInpatient, value); }
        }

        /// <summary>
        /// Gets the Accident Type.
        /// </summary>
        public AccidentType? AccidentType
        {
            get { return this.accidentType; }
            private set { this.SetProperty(ref this.accidentType, value); }
        }

        /// <summary>
        /// Gets the ManagerDetails.
        /// </summary>
        public string ManagerDetails
        {
            get { return this.managerDetails; }
            private set { this.SetProperty(ref this.managerDetails, value); }
        }

        /// <summary>
        /// Gets the Questions.
        /// </summary>
        public IDictionary<string, string> Questions
        {
            get { return this.questions; }
            private set { this.SetProperty(ref this.questions, value); }
        }

        /// <summary>
        /// Gets the HasPaidInFull.
        /// </summary>
        public bool? HasPaidInFull
        {
            get { return this.hasPaidInFull; }
            private set { this.SetProperty(ref this.hasPaidInFull, value); }
        }

        /// <summary>
        /// Gets the IsThisFinalClaim.
        /// </summary>
        public bool? IsThisFinalClaim
        {
            get { return this.isThisFinalClaim; }
            private set { this.SetProperty(ref this.isThisFinalClaim, value); }
        }

        /// <summary>
        /// Gets the FinalCost.
        /// </summary>
        public decimal? FinalCost
        {
            get { return this.finalCost; }
            private set { this.SetProperty(ref this.finalCost, value); }
        }

        /// <summary>
        /// Gets the ShowOrthodonticQuestions.
        /// </summary>
        public bool ShowOrthodonticQuestions
        {
            get { return this.showOrthodonticQuestions; }
            private set { this.SetProperty(ref this.showOrthodonticQuestions, value); }
        }

        /// <summary>
        /// Gets the PrescriptionSource.
        /// </summary>
        public string PrescriptionSource
        {
            get { return this.prescriptionSource; }
            private set { this.SetProperty(ref this.prescriptionSource, value); }
        }

        /// <summary>
        /// Gets a value indicating whether [has provider].
        /// </summary>
        public bool HasProvider
        {
            get { return this.hasProvider; }
            private set { this.hasProvider = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [has hospital].
        /// </summary>
        public bool HasHospital
        {
            get { return this.hasHospital; }
            private set { this.hasHospital = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [has third party].
        /// </summary>
        public bool HasThirdParty
        {
            get { return this.hasThirdParty; }
            private set { this.hasThirdParty = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [has questions].
        /// </summary>
        public bool HasQuestions
        {
            get { return this.hasQuestions; }
            private set { this.hasQuestions = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [has treatments].
        /// </summary>
        public bool HasTreatments
        {
            get
            {
                // A null list counts as no treatments. Otherwise Any enumerates the sequence on
                // each read.
                if (this.Treatments == null)
                {
                    return false;
                }

                return this.Treatments.Any();
            }
        }

        /// <summary>
        /// Gets a value indicating whether [has bank account].
        /// </summary>
        public bool HasBankAccount
        {
            get { return this.hasBankAccount; }
            private set { this.hasBankAccount = value; }
        }

        /// <summary>
        /// Method to update confirmation properties.
        /// </summary>
        public void UpdateFromFlow()
        {
            // The provider is copied only once one has been selected. HasProvider stays true on
            // later calls even if the flow changes.
            if (this.ClaimFlow is IProviderSearchStep providerSearchStep && providerSearchStep.SelectedProvider != null)
            {
                this.HasProvider = true;
                this.ProviderName = providerSearchStep.SelectedProvider?.ProviderName;
                this.ProviderAddress = providerSearchStep.SelectedProvider?.Address1;
            }

            if (this.ClaimFlow is IReferringProviderStep referringProviderStep && referringProviderStep.SelectedReferringProvider != null)
            {
                // Initials are shown as a prefix when present. Initials "XY" with name "Clinic"
                // give "XY - Clinic". Without initials the result is just the name, or an empty
                // string when the name is null.
                this.ReferringProviderName = string.IsNullOrEmpty(referringProviderStep.SelectedReferringProvider?.Initials) ?
                    referringProviderStep.SelectedReferringProvider?.ProviderName ?? string.Empty :
                    $"{referringProviderStep.SelectedReferringProvider?.Initials} - {referringProviderStep.SelectedReferringProvider?.ProviderName}";
                this.ReferringProviderAddress = referringProviderStep.SelectedReferringProvider?.Address1;
            }

            // This runs after the provider-search block, so for a flow that matches both, the
            // pharmacy values win.
            if (this.ClaimFlow is IPharmacySearchStep pharmacyFlow && pharmacyFlow.SelectedProvider != null)
            {
                this.HasProvider = true;

                // A ProviderId of "-1" takes the placeholder branch. The name then comes from
                // resources, and the address is blanked instead of being read from the provider.
                var isUnavailableSlot = pharmacyFlow.SelectedProvider.ProviderId == "-1";
                if (isUnavailableSlot)
                {
                    this.ProviderName = pharmacyFlow.SearchMode == PharmacySearchScope.Second ?
                        AppResources.PharmacyGpProvider :
                        AppResources.PharmacyUnableToFindText;
                }
                else
                {
                    this.ProviderName = pharmacyFlow.SelectedProvider.ProviderName;
                }

                this.ProviderAddress = isUnavailableSlot ? string.Empty : pharmacyFlow.SelectedProvider?.Address1;
                // The prescription source depends only on the search mode, so a placeholder entry
                // still gets the GP or pharmacy label.
                this.PrescriptionSource = pharmacyFlow.SearchMode == PharmacySearchScope.Second ?
                    AppResources.PharmacyGpProvider :
                    AppResources.PharmacyPharmacyProvider;
            }

            // These four blocks write the same two properties. A flow that matches more than one
            // keeps the values of the last match, which is ConsultClaimFlow.
            if (this.ClaimFlow is ClaimFlow2 claimFlow)
            {
                this.Treatments = claimFlow.TreatmentList;
                this.TotalCost = claimFlow.TotalCost;
            }

            if (this.ClaimFlow is IMemberSelection memberSelection)
            {
                this.Treatments = memberSelection.TreatmentList;
                this.TotalCost = memberSelection.TotalCost;
            }

            if (this.ClaimFlow is IOrthodonticClaimStep orthodonticStep)
            {
                this.Treatments = orthodonticStep.TreatmentList;
                this.TotalCost = orthodonticStep.TotalCost;
            }

            if (this.ClaimFlow is ConsultClaimFlow consultFlow)
            {
                this.Treatments = consultFlow.TreatmentList;
                this.TotalCost = consultFlow.TotalCost;
            }

            // The bank details are copied as they stand, including nulls, whenever the flow has a
            // bank-account step.
            if (this.ClaimFlow is IBankAccountStep bankAccountStep)
            {
                this.HasBankAccount = true;
                this.AccountName = bankAccountStep.AccountName;
                this.AccountNumber = bankAccountStep.AccountNumber;
                this.AccountBsb = bankAccountStep.AccountBsb;
            }

            // A non-empty address on the flow is used first. If the flow has no email step, or its
            // address is null or empty, the session's preferred email is used. Through the setter,
            // that email is written back into an email step if there is one.
            if (this.ClaimFlow is IEmailStep emailStep && !string.IsNullOrEmpty(emailStep.EmailAddress))
            {
                this.EmailAddress = emailStep.EmailAddress;
            }
            else if (this.membershipSessionRefinedInstance != null)
            {
                this.EmailAddress = this.membershipSessionRefinedInstance.Value.PreferredEmailDetail;
            }

            if (this.ClaimFlow is IAttachmentsStep attachmentsStep)
            {
                this.HasAttachments = true;
                // This shares the step's collection instance, so later changes to it show here
                // without another call.
                this.Attachments = attachmentsStep.Attachments;
            }

            if (this.ClaimFlow is IInpatientStep inpatientStep)
            {
                this.HasHospital = true;
                // An unanswered inpatient question (null) shows as false, while HasHospital still
                // becomes true.
                this.TreatedAsInpatient = inpatientStep.IsInpatient.GetValueOrDefault();
            }

            // The third-party section appears once the accident question is answered either way,
            // not only when the answer is yes.
            if (this.ClaimFlow is IAccidentStep accidentStep && accidentStep.IsAccident.HasValue)
            {
                this.HasThirdParty = true;
                this.AccidentType = accidentStep.AccidentType;
                this.ManagerDetails = accidentStep.ClaimManagerDetails;
            }

            if (this.ClaimFlow is IQuestionnaire questionnaire && questionnaire.QuestionAnswers.Any())
            {
                this.HasQuestions = true;
                var questionAnswers = new Dictionary<string, string>();

                foreach (var answer in questionnaire.QuestionAnswers)
                {
                    // Each answer key is looked up across the questions of every page, ignoring
                    // case. An answer with no matching question is left out of the summary.
                    var question = questionnaire.QuestionPages
                        .SelectMany(page => page.Questions)
                        .FirstOrDefault(item => item.Id.ToLowerInvariant() == answer.Key.ToLowerInvariant());

                    if (question != null)
                    {
                        var answerValue = answer.Value;
                        // Bool answers that parse as true or false, in any letter case, become the
                        // localized Yes or No. Anything else is shown as stored.
                        if (question.Type == GenericClaimQuestionType.Bool && bool.TryParse(answerValue, out bool boolAnswer))
                        {
                            answerValue = boolAnswer ? AppResources.Yes : AppResources.No;
                        }

                        // The label is the question's summary, or its full text when the summary
                        // is null. Dictionary.Add throws if two matched questions produce the same
                        // label.
                        questionAnswers.Add(question.Summary ?? question.Question, answerValue);
                    }
                }

                this.Questions = questionAnswers;
            }

            // These values are copied even when they are null, so a null on the flow replaces any
            // earlier value.
            if (this.ClaimFlow is ClaimFlowViewModel paidInFullFlow)
            {
                this.HasPaidInFull = paidInFullFlow.HasPaidInFull;
                this.IsThisFinalClaim = paidInFullFlow.IsThisFinalClaim;
                this.FinalCost = paidInFullFlow.FinalCost;
                this.ShowOrthodonticQuestions = paidInFullFlow.ShowOrthodonticQuestions;
            }

            // Needed because Treatments is set without notification. Bindings to it would
            // otherwise keep showing the old list.
            this.OnPropertyChanged(nameof(this.Treatments));
        }

        private void ShowReferral(MedicalDoctorClaimViewModel2 medicalDoctorClaim)
        {
            // A null flow leaves the stored flag unchanged.
            if (medicalDoctorClaim == null)
            {
                return;
            }

            // Inpatient stays are never flagged for referral by this method. The stored value is
            // cleared.
            if (medicalDoctorClaim.IsInpatient == true)
            {
                this.isReferralRequired = false;
                return;
            }

            // When the patient was not an inpatient, a referral is required if any treatment has a
            // claim item that asks for one. Items with a null ClaimItem are skipped, and an empty
            // list gives false.
            this.isReferralRequired = medicalDoctorClaim.TreatmentList.Any(t => t.ClaimItem != null && t.ClaimItem.IsReferralRequired);
        }

        private bool IsValidEmail(ClaimDetailsViewModel viewModel)
        {
            // The viewModel argument is ignored and this instance's EmailAddress is checked
            // instead. Null or empty becomes an empty string, which the regex rejects, so a
            // missing email fails validation. The address is lower-cased before matching.
            return RegexInstance.Value.IsMatch((string.IsNullOrEmpty(this.EmailAddress) ? string.Empty : this.EmailAddress.ToLowerInvariant()));
        }
    }
}
