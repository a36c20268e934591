namespace App.Claims
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
    using CommunityToolkit.Mvvm.Messaging;
    using Newtonsoft.Json;

    /// <summary>
    /// <see cref="MedicalDoctorClaimViewModel"/>.
    /// </summary>
    internal sealed class MedicalDoctorClaimViewModel : ClaimFlowBase, IAttachmentsStep, IClaimFlowStep, IBankAccountStep, IProviderSearchStep, ClaimFlow2, ITreatmentStep<ClaimItemViewModel2>, IInpatientStep, IAccidentStep, IEmailStep, IStepList
    {
        /// <summary>
        /// Lock shared by the claim submission and the bank details loading.
        /// </summary>
        private static readonly AsyncLock ClaimLock = new AsyncLock();

        private string SplitString => StringTable3.GetString(36481);

        /// <summary>
        /// Backing field for <see cref="IUserFeedbackService" />.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> dialogService;

        /// <summary>
        /// Backing field for <see cref="IMembershipSession"/>.
        /// </summary>
        private readonly Lazy<IMembershipSession> membershipService;

        /// <summary>
        /// Backing field for <see cref="IExceptionLogger"/>.
        /// </summary>
        private readonly Lazy<IExceptionLogger> logHandler;

        /// <summary>
        /// Backing field for <see cref="IDeviceService"/>.
        /// </summary>
        private readonly Lazy<IDeviceService> platformService;

        /// <summary>
        /// Backing field for <see cref="IClaimNavigation2"/>.
        /// </summary>
        private readonly Lazy<IClaimNavigation2> navigator;

        /// <summary>
        /// Backing field for <see cref="IClaimCache"/>.
        /// </summary>
        private readonly Lazy<IClaimCache> claimCache;

        /// <summary>
        /// Backing field for <see cref="IStatisticsService"/>.
        /// </summary>
        private readonly Lazy<IStatisticsService> statisticsService;

        /// <summary>
        /// Backing field for <see cref="IExtrasUsageService"/>.
        /// </summary>
        private readonly Lazy<IExtrasUsageService> benefitsCacheService;

        /// <summary>
        /// Backing field for <see cref="IMainThreadDispatcher"/>.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Backing field for <see cref="IMembershipApi"/>.
        /// </summary>
        private readonly Lazy<IMembershipApi> membershipApi;

        /// <summary>
        /// Backing field for <see cref="MembersIncludedInTheCover"/>.
        /// </summary>
        private ObservableCollection<CoveredPerson> members;

        /// <summary>
        /// Backing field for <see cref="SearchMode"/>.
        /// </summary>
        private ProviderSearchKind currentSearchMode = ProviderSearchKind.Third;

        /// <summary>
        /// Backing field for <see cref="PhoneNumberType"/>.
        /// </summary>
        private PhoneNumber phoneNumberType;

        /// <summary>
        /// Backing field for <see cref="HasInvoice"/>.
        /// </summary>
        private bool hasInvoice;

        /// <summary>
        /// Backing field for <see cref="EmailAddress"/>.
        /// </summary>
        private string emailAddress;

        /// <summary>
        /// Backing field for <see cref="ChequeSendToAddress"/>.
        /// </summary>
        private string chequeSendToAddress;

        /// <summary>
        /// Backing field for <see cref="IsAccident"/>.
        /// </summary>
        private bool? isAccident;

        /// <summary>
        /// Backing field for <see cref="AccountName"/>.
        /// </summary>
        private string accountName;

        /// <summary>
        /// Backing field for <see cref="AccountNumber"/>.
        /// </summary>
        private string accountNumber;

        /// <summary>
        /// Backing field for <see cref="AccountBsb"/>.
        /// </summary>
        private string accountBsb;

        /// <summary>
        /// Backing field for <see cref="BankName"/>.
        /// </summary>
        private string bankName;

        /// <summary>
        /// Backing field for <see cref="AccidentType"/>.
        /// </summary>
        private AccidentType? accidentType;

        /// <summary>
        /// Backing field for <see cref="AccidentDescription"/>.
        /// </summary>
        private string accidentDescription;

        /// <summary>
        /// Backing field for <see cref="ClaimIsFor"/>.
        /// </summary>
        private CoveredPerson whoSheIsClaimingFor;

        /// <summary>
        /// Backing field for <see cref="HowToRecoverCostsDescription"/>.
        /// </summary>
        private string howToRecoverCostsDescription;

        /// <summary>
        /// Backing field for <see cref="CanRecoverFromOtherSource"/>.
        /// </summary>
        private ThreeStateResponse canRecoverFromOtherSource;

        /// <summary>
        /// Backing field for <see cref="IsInpatient"/>.
        /// </summary>
        private bool? isInpatient;

        /// <summary>
        /// Backing field for <see cref="AdmissionDate"/>.
        /// </summary>
        private DateTime? admissionDate;

        /// <summary>
        /// Backing field for <see cref="DischargeDate"/>.
        /// </summary>
        private DateTime? dischargeDate;

        /// <summary>
        /// Backing field for <see cref="IsMedicalConsultation"/>.
        /// </summary>
        private bool? isMedicalConsultation;

        /// <summary>
        /// Backing field for <see cref="ConditionDescription"/>.
        /// </summary>
        private string conditionDescription;

        /// <summary>
        /// Backing field for <see cref="PhoneContactNumber"/>.
        /// </summary>
        private string phoneContactNumber;

        /// <summary>
        /// Backing field for <see cref="CurrentUser"/>.
        /// </summary>
        private CoveredPerson currentUser;

        /// <summary>
        /// Backing field for <see cref="PreSelectedMemberId"/>.
        /// </summary>
        private long? preSelectedMemberId;

        /// <summary>
        /// Backing field for <see cref="PreSelectedTreatmentDate"/>.
        /// </summary>
        private DateTime? preSelectedTreatmentDate;

        /// <summary>
        /// Backing field for <see cref="TotalCost"/>.
        /// </summary>
        private decimal totalCost;

        /// <summary>
        /// Backing field for <see cref="SelectedProvider"/>.
        /// </summary>
        private HealthProvider provider;

        /// <summary>
        /// Backing field for <see cref="ClaimManagerDetails"/>.
        /// </summary>
        private string claimManagerDetails;

        /// <summary>
        /// Backing field for <see cref="SearchResults"/>.
        /// </summary>
        private ObservableCollection<HealthProvider> searchResults;

        /// <summary>
        /// Attachments collection.
        /// </summary>
        private readonly ObservableCollection<UploadItem> attachments = new ObservableCollection<UploadItem>();

        /// <summary>
        /// Backing field for <see cref="TreatmentList"/>.
        /// </summary>
        private ObservableCollection<ClaimItemViewModel2> treatmentList;

        /// <summary>
        /// The list of steps for a Medical Doctor Claim Flow.
        /// </summary>
        private readonly IEnumerable<ClaimStep> steps = new List<ClaimStep>
            {
                ClaimStep.AttachmentsStep,
                ClaimStep.OshcSelectProvider,
                ClaimStep.MedicalTreatmentItems,
                ClaimStep.InpatientQuestion,
                ClaimStep.AccidentThirdPartyQuestion,
                ClaimStep.PaymentDetails,
                ClaimStep.ClaimReviewStep,
                ClaimStep.GenericTermsAndConditions,
            };

        /// <summary>
        /// Initializes a new instance of the <see cref="MedicalDoctorClaimViewModel"/> class.
        /// </summary>
        /// <param name="membershipApi">membership api.</param>
        /// <param name="dialogService">The user feedback service.</param>
        /// <param name="membershipService">The membership session.</param>
        /// <param name="platformService">The device service.</param>
        /// <param name="claimQueue">The claim queue.</param>
        /// <param name="claimCache">The claim cache.</param>
        /// <param name="navigator">The claim navigation.</param>
        /// <param name="claimFlowService">The claim flow service.</param>
        /// <param name="benefitsCacheService">The extras usage service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        /// <param name="logHandler">The exception logger.</param>
        /// <param name="persistentQueue">The persistent queue.</param>
        /// <param name="jobQueueProcessor">The job queue processor.</param>
        /// <param name="statisticsService">The statistics service.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="messenger">The messenger class instance.</param>
        public MedicalDoctorClaimViewModel(
            Lazy<IMembershipApi> membershipApi,
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IMembershipSession> membershipService,
            Lazy<IDeviceService> platformService,
            Lazy<IClaimQueue> claimQueue,
            Lazy<IClaimCache> claimCache,
            Lazy<IClaimNavigation2> navigator,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IExtrasUsageService> benefitsCacheService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IExceptionLogger> logHandler,
            Lazy<IPersistentQueue> persistentQueue,
            Lazy<IJobQueueProcessor> jobQueueProcessor,
            Lazy<IStatisticsService> statisticsService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
            : base(claimFlowService, claimQueue, dialogService, analyticsService, logHandler, persistentQueue, jobQueueProcessor, messenger)
        {
            this.membershipApi = membershipApi;
            this.dialogService = dialogService;
            this.membershipService = membershipService;
            this.platformService = platformService;
            this.logHandler = logHandler;
            this.navigator = navigator;
            this.claimCache = claimCache;
            this.benefitsCacheService = benefitsCacheService;
            this.statisticsService = statisticsService;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Gets or sets the members.
        /// </summary>
        /// <value>
        /// The members.
        /// </value>
        public ObservableCollection<CoveredPerson> MembersIncludedInTheCover
        {
            // The collection is created lazily so bindings and Clear/Add calls never see null.
            // Assigning null resets it to a fresh empty list on the next read.
            get => this.members ??= new ObservableCollection<CoveredPerson>();

            set => this.members = value;
        }

        /// <summary>
        /// Gets or sets the provider search mode.
        /// </summary>
        /// <value>
        /// The provider search mode.
        /// </value>
        public ProviderSearchKind SearchMode
        {
            get => this.currentSearchMode;
            set => this.SetAndNotify(ref this.currentSearchMode, value);
        }

        /// <summary>
        /// Gets the valid extensions.
        /// </summary>
        /// <value>
        /// The valid extensions.
        /// .
        /// </value>
        public string[] ValidExtensions => new[]
        {
            ".jpg",
            ".jpeg",
            ".png",
            ".gif",
            ".pdf",
            ".bmp",
            ".tif",
        };

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        /// <value>
        /// The attachments.
        /// </value>
        public ObservableCollection<UploadItem> Attachments => this.attachments;

        /// <summary>
        /// Gets or sets a value indicating whether the claim has an invoice.
        /// </summary>
        /// <value>
        /// The has invoice.
        /// </value>
        public bool HasInvoice
        {
            get => this.hasInvoice;
            set => this.SetAndNotify(ref this.hasInvoice, value);
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string EmailAddress
        {
            get => this.emailAddress;
            set => this.SetAndNotify(ref this.emailAddress, value);
        }

        /// <summary>
        /// Gets or sets a value indicating type of phone number.
        /// </summary>
        /// <value>
        /// The phone number type.
        /// </value>
        public PhoneNumber PhoneNumberType
        {
            get => this.phoneNumberType;
            set => this.SetAndNotify(ref this.phoneNumberType, value);
        }

        /// <summary>
        /// Gets or sets the logged in member.
        /// </summary>
        /// <value>
        /// The logged in member.
        /// </value>
        public CoveredPerson CurrentUser
        {
            get => this.currentUser;
            set => this.SetAndNotify(ref this.currentUser, value);
        }

        /// <summary>
        /// Gets or sets the user selected the REimbursement type Bank cheque.
        /// This property value is Name and address on Cheque.
        /// </summary>
        /// <value>
        /// The chequeSendToAddress.
        /// </value>
        public string ChequeSendToAddress
        {
            get => this.chequeSendToAddress;
            set => this.SetAndNotify(ref this.chequeSendToAddress, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the claim is for an accident.
        /// </summary>
        /// <value>
        /// The is accident.
        /// </value>
        public bool? IsAccident
        {
            get => this.isAccident;
            set => this.SetAndNotify(ref this.isAccident, value);
        }

        /// <summary>
        /// Gets or sets the account name.
        /// </summary>
        /// <value>
        /// The account name.
        /// </value>
        public string AccountName
        {
            get => this.accountName;
            set => this.SetAndNotify(ref this.accountName, value);
        }

        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        /// <value>
        /// The account number.
        /// </value>
        public string AccountNumber
        {
            get => this.accountNumber;
            set => this.SetAndNotify(ref this.accountNumber, value);
        }

        /// <summary>
        /// Gets or sets the account bsb.
        /// </summary>
        /// <value>
        /// The account bsb.
        /// </value>
        public string AccountBsb
        {
            get => this.accountBsb;
            set => this.SetAndNotify(ref this.accountBsb, value);
        }

        /// <summary>
        /// Gets or sets the name of the bank.
        /// </summary>
        /// <value>
        /// The name of the bank.
        /// </value>
        public string BankName
        {
            get => this.bankName;
            set => this.SetAndNotify(ref this.bankName, value);
        }

        /// <summary>
        /// Gets or sets the type of the accident.
        /// </summary>
        /// <value>
        /// The type of the accident.
        /// </value>
        public AccidentType? AccidentType
        {
            get => this.accidentType;
            set => this.SetAndNotify(ref this.accidentType, value);
        }

        /// <summary>
        /// Gets or sets the accident description.
        /// </summary>
        /// <value>
        /// The accident description.
        /// </value>
        public string AccidentDescription
        {
            get => this.accidentDescription;
            set => this.SetAndNotify(ref this.accidentDescription, value);
        }

        /// <summary>
        /// Gets or sets who she's claiming for.
        /// </summary>
        /// <value>
        /// The claim is for.
        /// </value>
        public CoveredPerson ClaimIsFor
        {
            get => this.whoSheIsClaimingFor;
            set => this.SetAndNotify(ref this.whoSheIsClaimingFor, value);
        }

        /// <summary>
        /// Gets or sets the how to recover costs description.
        /// </summary>
        /// <value>
        /// The how to recover costs description.
        /// </value>
        public string HowToRecoverCostsDescription
        {
            get => this.howToRecoverCostsDescription;
            set => this.SetAndNotify(ref this.howToRecoverCostsDescription, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can recover from other source.
        /// </summary>
        /// <value>
        /// The can recover from other source.
        /// </value>
        public ThreeStateResponse CanRecoverFromOtherSource
        {
            get => this.canRecoverFromOtherSource;
            set => this.SetAndNotify(ref this.canRecoverFromOtherSource, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MedicalDoctorClaimViewModel"/> is inpatient.
        /// </summary>
        /// <value>
        ///   <c>true</c> if inpatient; otherwise, <c>false</c>.
        /// </value>
        public bool? IsInpatient
        {
            get => this.isInpatient;
            set => this.SetAndNotify(ref this.isInpatient, value);
        }

        /// <summary>
        /// Gets or sets the admission date.
        /// </summary>
        /// <value>
        /// The admission date.
        /// </value>
        public DateTime? AdmissionDate
        {
            get => this.admissionDate;
            set => this.SetAndNotify(ref this.admissionDate, value);
        }

        /// <summary>
        /// Gets or sets the discharge date.
        /// </summary>
        /// <value>
        /// The discharge date.
        /// </value>
        public DateTime? DischargeDate
        {
            get => this.dischargeDate;
            set => this.SetAndNotify(ref this.dischargeDate, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is medical consultation.
        /// </summary>
        /// <value>
        /// The is medical consultation.
        /// </value>
        public bool? IsMedicalConsultation
        {
            get => this.isMedicalConsultation;
            set => this.SetAndNotify(ref this.isMedicalConsultation, value);
        }

        /// <summary>
        /// Gets or sets the condition description.
        /// </summary>
        /// <value>
        /// The condition description.
        /// </value>
        public string ConditionDescription
        {
            get => this.conditionDescription;
            set => this.SetAndNotify(ref this.conditionDescription, value);
        }

        /// <summary>
        /// Gets or sets the phone contact number.
        /// </summary>
        /// <value>
        /// The phone contact number.
        /// </value>
        public string PhoneContactNumber
        {
            get => this.phoneContactNumber;
            set => this.SetAndNotify(ref this.phoneContactNumber, value);
        }

        /// <summary>
        /// Gets or sets the current user pre-selected member id.
        /// </summary>
        /// <value>
        /// The current user pre-selected member id.
        /// </value>
        public long? PreSelectedMemberId
        {
            get => this.preSelectedMemberId;
            set => this.SetAndNotify(ref this.preSelectedMemberId, value);
        }

        /// <summary>
        /// Gets or sets the current pre-selected treatment date.
        /// </summary>
        /// <value>
        /// The current pre-selected treatment date.
        /// </value>
        public DateTime? PreSelectedTreatmentDate
        {
            get => this.preSelectedTreatmentDate;
            set => this.SetAndNotify(ref this.preSelectedTreatmentDate, value);
        }

        /// <summary>
        /// Gets or sets the treatment list.
        /// </summary>
        /// <value>
        /// The treatment list.
        /// </value>
        public ObservableCollection<ClaimItemViewModel2> TreatmentList
        {
            get => this.treatmentList;
            // No change notification is raised here. Views bound to TreatmentList do not see a
            // replaced list, and collection-change handlers stay attached to the old one.
            set => this.treatmentList = value;
        }

        /// <summary>
        /// Gets or sets the total cost.
        /// </summary>
        /// <value>
        /// The total cost.
        /// </value>
        public decimal TotalCost
        {
            get => this.totalCost;
            set => this.SetAndNotify(ref this.totalCost, value);
        }

        /// <summary>
        /// Gets or sets the selected provider.
        /// </summary>
        /// <value>
        /// The selected provider.
        /// </value>
        public HealthProvider SelectedProvider
        {
            get => this.provider;
            set => this.SetAndNotify(ref this.provider, value);
        }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        /// <value>
        /// The search results.
        /// </value>
        public ObservableCollection<HealthProvider> SearchResults
        {
            // As with the members list, a null assignment gives an empty list on the next read.
            get => this.searchResults ??= new ObservableCollection<HealthProvider>();

            set => this.SetAndNotify(ref this.searchResults, value);
        }

        /// <summary>
        /// Gets or sets the details to be shown in claim manager label.
        /// </summary>
        /// <value>
        /// The details to be shown in claim manager label.
        /// </value>
        public string ClaimManagerDetails
        {
            get => this.claimManagerDetails;

            set => this.SetAndNotify(ref this.claimManagerDetails, value);
        }

        /// <summary>
        /// Gets the upload description for the current modality.
        /// </summary>
        public new string UploadDescription
            => this.CurrentModality?.UploadDescription ?? AppResources.MedicalDoctorUploadDescription;

        /// <summary>
        /// Gets the total file size of all attachments.
        /// </summary>
        /// <returns>The size of all attachments (in bytes).</returns>
        public long GetTotalAttachmentsSize()
        {
            // This is the sum of the FileSize of every attachment, for example 2 MB plus 500 KB.
            // An empty list gives 0.
            return this.Attachments.Sum(x => x.FileSize);
        }

        /// <inheritdoc />
        public override ClaimFlowType FlowType => ClaimFlowType.DomesticMedical;

        /// <inheritdoc />
        public IEnumerable<ClaimStep> Steps => this.steps;

        /// <inheritdoc />
        public IClaimFlow ClaimFlow
        {
            // The flow is its own IClaimFlow, so assignments are ignored.
            get => this;
            set { }
        }

        /// <inheritdoc />
        public override void Initialise()
        {
            // IsDirty is held true while defaults are applied and then reset, so the initial
            // values do not mark the form as changed.
            this.IsDirty = true;
            base.Initialise();
            this.PopulateUsersDetails();

            // Every new claim starts as a medical consultation. A restored state can override
            // this.
            this.IsMedicalConsultation = true;

            if (this.TreatmentList == null)
            {
                this.TreatmentList = new ObservableCollection<ClaimItemViewModel2>();
            }

            this.IsDirty = false;
        }

        /// <inheritdoc />
        public override void RestoreState(Dictionary<string, string> state)
        {
            // As in Initialise, restoring values is not treated as a user edit.
            this.IsDirty = true;

            // The incoming dictionary is copied, so the caller's dictionary is not modified by
            // later SaveState merges.
            this.ClaimState = new ConcurrentDictionary<string, string>(state);

            foreach (var keyValuePair in this.ClaimState)
            {
                // Empty values are skipped, so a null answer stored as "" stays at its default and
                // never reaches the parsers below. Those parsers would throw on an empty string.
                if (string.IsNullOrEmpty(keyValuePair.Value))
                {
                    continue;
                }

                this.RestoreStateForProperty(keyValuePair);
            }

            this.IsDirty = false;
        }

        /// <summary>
        /// Called when the flow is activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // TreatmentList must be non-null by this point; Initialise or a restore is expected to
            // have set it. A restore that assigns a new TreatmentList after activation leaves the
            // handler on the old list.
            this.Attachments.CollectionChanged += this.OnCollectionChanged;
            this.TreatmentList.CollectionChanged += this.OnCollectionChanged;
            this.MessengerLazy.Value.Register<MembershipState>(this, this.OnMembershipStateChanged);
        }

        /// <summary>
        /// Called when the flow is deactivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            // Unregistering first stops membership messages from repopulating fields while the
            // flow is being torn down.
            this.MessengerLazy.Value.Unregister<MembershipState>(this);

            if (this.Attachments != null)
            {
                this.Attachments.CollectionChanged -= this.OnCollectionChanged;
            }

            if (this.TreatmentList != null)
            {
                this.TreatmentList.CollectionChanged -= this.OnCollectionChanged;
            }

            base.OnDeactivated();
        }

        /// <summary>
        /// Restores the state for property.
        /// </summary>
        /// <param name="keyValuePair">The key value pair.</param>
        private void RestoreStateForProperty(KeyValuePair<string, string> keyValuePair)
        {
            switch (keyValuePair.Key)
            {
                // Every key here must match the name and format written by SaveState. JSON-written
                // keys are read back with JsonConvert; the others use bool.Parse, Enum.Parse or
                // ParseExact. A mismatch throws, which aborts the rest of the restore.
                case nameof(this.SearchMode):
                    this.SearchMode = JsonConvert.DeserializeObject<ProviderSearchKind>(
                        keyValuePair.Value);
                    break;
                case nameof(this.CurrentModality):
                    this.CurrentModality = JsonConvert.DeserializeObject<ClaimForm>(
                        keyValuePair.Value);
                    break;
                case nameof(this.MembersIncludedInTheCover):
                    this.MembersIncludedInTheCover =
                        JsonConvert.DeserializeObject<ObservableCollection<CoveredPerson>>(
                            keyValuePair.Value);
                    break;
                case nameof(this.Attachments):
                    {
                        var attachmentsRestored =
                            JsonConvert.DeserializeObject<ObservableCollection<UploadItem>>(
                                keyValuePair.Value);
                        if (attachmentsRestored != null)
                        {
                            this.RestoreAttachmentList(attachmentsRestored);
                        }

                        break;
                    }

                case nameof(this.HasInvoice):
                    this.HasInvoice = bool.Parse(keyValuePair.Value);
                    break;
                case nameof(this.PhoneNumberType):
                    this.PhoneNumberType = (PhoneNumber)Enum.Parse(
                        typeof(PhoneNumber), keyValuePair.Value);
                    break;
                case nameof(this.CurrentUser):
                    this.CurrentUser = JsonConvert.DeserializeObject<CoveredPerson>(
                        keyValuePair.Value);
                    break;
                case nameof(this.ClaimIsFor):
                    this.ClaimIsFor = JsonConvert.DeserializeObject<CoveredPerson>(
                        keyValuePair.Value);
                    break;
                case nameof(this.IsAccident):
                    this.IsAccident = bool.Parse(
                        keyValuePair.Value);
                    break;
                case nameof(this.IsInpatient):
                    this.IsInpatient = bool.Parse(
                        keyValuePair.Value);
                    break;
                case nameof(this.IsMedicalConsultation):
                    this.IsMedicalConsultation = bool.Parse(
                        keyValuePair.Value);
                    break;
                case nameof(this.AdmissionDate):
                    // The dates are saved as invariant "yyyy-MM-dd", so they round-trip
                    // independently of device culture, for example "2024-03-05".
                    this.AdmissionDate = DateTime.ParseExact(
                        keyValuePair.Value,
                        "yyyy-MM-dd",
                        CultureInfo.InvariantCulture);
                    break;
                case nameof(this.DischargeDate):
                    this.DischargeDate = DateTime.ParseExact(
                        keyValuePair.Value,
                        "yyyy-MM-dd",
                        CultureInfo.InvariantCulture);
                    break;
                case nameof(this.CanRecoverFromOtherSource):
                    this.CanRecoverFromOtherSource = (ThreeStateResponse)Enum.Parse(
                        typeof(ThreeStateResponse), keyValuePair.Value);
                    break;
                case nameof(this.TreatmentList):
                    this.TreatmentList =
                        JsonConvert.DeserializeObject<ObservableCollection<ClaimItemViewModel2>>(
                            keyValuePair.Value);
                    break;
                case nameof(this.TotalCost):
                    this.TotalCost = JsonConvert.DeserializeObject<decimal>(
                        keyValuePair.Value);
                    break;
                case nameof(this.SelectedProvider):
                    this.SelectedProvider =
                        JsonConvert.DeserializeObject<HealthProvider>(
                            keyValuePair.Value);
                    break;
                case nameof(this.SearchResults):
                    this.SearchResults =
                        JsonConvert.DeserializeObject<ObservableCollection<HealthProvider>>(
                            keyValuePair.Value);
                    break;
                // A null AccidentType is saved as an empty string and is skipped by the empty
                // check, so Enum.Parse here only sees names of values.
                case nameof(this.AccidentType):
                    this.AccidentType = (AccidentType)Enum.Parse(
                        typeof(AccidentType),
                        keyValuePair.Value);
                    break;
                case nameof(this.PreSelectedMemberId):
                    this.PreSelectedMemberId = !string.IsNullOrEmpty(keyValuePair.Value) ?
                        JsonConvert.DeserializeObject<long?>(keyValuePair.Value) :
                        default(long?);
                    break;
                case nameof(this.PreSelectedTreatmentDate):
                    this.PreSelectedTreatmentDate = !string.IsNullOrEmpty(keyValuePair.Value) ?
                        JsonConvert.DeserializeObject<DateTime?>(keyValuePair.Value) :
                        default(DateTime?);
                    break;

                default:
                    // Keys with no matching property are ignored. Any other key is assigned as a
                    // raw string through reflection, so this default branch only suits string
                    // properties such as the account fields, the email and the descriptions.
                    if (this.GetType().GetProperty(keyValuePair.Key) == null)
                    {
                        return;
                    }

                    this.GetType().GetProperty(keyValuePair.Key)
                        .SetValue(this, keyValuePair.Value);
                    break;
            }
        }

        /// <summary>
        /// Restores the attachment list.
        /// </summary>
        /// <param name="savedCollection">The saved collection.</param>
        private void RestoreAttachmentList(ObservableCollection<UploadItem> savedCollection)
        {
            // Walks the saved list in order and inserts each missing item at its saved index, so
            // restored attachments keep their saved order ahead of any added since. An item whose
            // Id is already present is skipped rather than duplicated. If the current list is
            // shorter than the index reached, Insert throws, because ObservableCollection only
            // accepts indexes up to its Count.
            for (var i = 0; i < savedCollection.Count; i++)
            {
                var attachment = savedCollection[i];
                var hasExistingAttachment = this.Attachments.Any(x => x.Id == attachment.Id);

                if (!hasExistingAttachment)
                {
                    this.Attachments.Insert(i, attachment);
                }
            }
        }

        /// <inheritdoc />
        public override async Task SubmitClaimAsync(Action whenFinished)
        {
            // Submissions are serialised with the bank-details pre-fill, so the request is never
            // built while those fields are being filled in. A second tap while a submission is
            // running waits and then submits again.
            using (await ClaimLock.LockAsync())
            {
                try
                {
                    await this.dialogService.Value.ShowWaitAsync();

                    // The request is built inside the try block, so a missing provider, modality
                    // or membership surfaces here as an exception. That exception is logged and
                    // the user is offered a retry.
                    var claimRequest = this.GenerateMedicalDoctorClaimRequest();

                    var claimResult = await this.SubmitRequestAsync(claimRequest);

                    // A null result means no response arrived. The user is told the claim is
                    // taking longer instead of being shown an error.
                    if (claimResult != null)
                    {
                        // The result is cast straight to ClaimEnvelope on the next lines, so any
                        // other non-null result type would throw there. The "as" cast here only
                        // produces the log entry when the result is not a ClaimEnvelope.
                        await this.LogMissingClaimResponseAsync(claimResult as ClaimEnvelope);

                        await this.dialogService.Value.DismissWaitAsync();

                        await this.HandleClaimResult(whenFinished, ((ClaimEnvelope)claimResult).RawClaimResponseStatus, ((ClaimEnvelope)claimResult).RawClaimResponseBody);
                    }
                    else
                    {
                        await this.dialogService.Value.DismissWaitAsync();
                        await this.ShowTakesLongerDialogAsync();
                    }
                }
                catch (Exception e)
                {
                    // The wait dialog is closed here as well, and the user is offered a retry.
                    await this.logHandler.Value.LogHandledExceptionAsync(e);
                    await this.dialogService.Value.DismissWaitAsync();
                    this.dialogService.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => this.RetrySubmitClaim(whenFinished), false);
                }
            }
        }

        /// <inheritdoc/>
        protected override void SaveState()
        {
            // The values are merged into the existing state rather than replacing it, so keys
            // written by the base class or by other code survive.
            if (this.ClaimState == null)
            {
                this.ClaimState = new ConcurrentDictionary<string, string>();
            }

            var concurrentDictionary = this.ClaimState;
            var dictionaryToMerge = new Dictionary<string, string>
            {
                { nameof(this.SearchMode), JsonConvert.SerializeObject(this.SearchMode) },
                { nameof(this.CurrentModality), JsonConvert.SerializeObject(this.CurrentModality) },
                { nameof(this.MembersIncludedInTheCover), JsonConvert.SerializeObject(this.MembersIncludedInTheCover) },
                { nameof(this.Attachments), JsonConvert.SerializeObject(this.Attachments) },
                { nameof(this.HasInvoice), this.HasInvoice.ToString() },
                { nameof(this.AccountName), this.AccountName },
                { nameof(this.AccountNumber), this.AccountNumber },
                { nameof(this.AccountBsb), this.AccountBsb },
                { nameof(this.BankName), this.BankName },
                { nameof(this.EmailAddress), this.EmailAddress },
                { nameof(this.PhoneNumberType), this.PhoneNumberType.ToString() },
                { nameof(this.CurrentUser), JsonConvert.SerializeObject(this.CurrentUser) },
                { nameof(this.ChequeSendToAddress), this.ChequeSendToAddress },
                { nameof(this.IsAccident), this.IsAccident?.ToString() ?? string.Empty },
                { nameof(this.AccidentType), this.AccidentType.ToString() ?? string.Empty },
                { nameof(this.AccidentDescription), this.AccidentDescription },
                { nameof(this.ClaimIsFor), JsonConvert.SerializeObject(this.ClaimIsFor) },
                { nameof(this.HowToRecoverCostsDescription), this.HowToRecoverCostsDescription },
                { nameof(this.IsInpatient), this.IsInpatient?.ToString() ?? string.Empty },
                { nameof(this.IsMedicalConsultation), this.IsMedicalConsultation?.ToString() ?? string.Empty },
                { nameof(this.ConditionDescription), this.ConditionDescription },
                { nameof(this.PhoneContactNumber), this.PhoneContactNumber },
                { nameof(this.AdmissionDate), this.AdmissionDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? string.Empty },
                { nameof(this.DischargeDate), this.DischargeDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? string.Empty },
                { nameof(this.CanRecoverFromOtherSource), this.CanRecoverFromOtherSource.ToString() },
                { nameof(this.TreatmentList), JsonConvert.SerializeObject(this.TreatmentList) },
                { nameof(this.TotalCost), JsonConvert.SerializeObject(this.TotalCost) },
                { nameof(this.SelectedProvider), JsonConvert.SerializeObject(this.SelectedProvider) },
                { nameof(this.SearchResults), JsonConvert.SerializeObject(this.SearchResults) },
                { nameof(this.ClaimManagerDetails), this.ClaimManagerDetails },
                { nameof(this.PreSelectedMemberId), JsonConvert.SerializeObject(this.PreSelectedMemberId) },
                { nameof(this.PreSelectedTreatmentDate), JsonConvert.SerializeObject(this.PreSelectedTreatmentDate) },
            };

            // The state must be merged before base.SaveState runs, so the base class persists the
            // updated values.
            DictionaryExtensions.AddOrUpdateAll(concurrentDictionary, dictionaryToMerge);

            base.SaveState();
        }

        /// <summary>
        /// Logs a handled exception when the claim submission returned no claim envelope.
        /// </summary>
        /// <param name="claimResponse">The claim response.</param>
        /// <returns>An awaitable task.</returns>
        private async Task LogMissingClaimResponseAsync(ClaimEnvelope claimResponse)
        {
            try
            {
                if (claimResponse == null)
                {
                    await this.logHandler.Value.LogHandledExceptionAsync(new Exception("provider is not initialised for the claim to be processed."));
                }
            }
            catch (Exception exception)
            {
                await this.logHandler.Value.LogHandledExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Handles the claim result the user gets after the
        /// submit the claim operation.
        /// </summary>
        /// <param name="whenFinished">The call back of <see cref="SubmitClaimAsync(Action)"/>.</param>
        /// <param name="rawStatus">The status.</param>
        /// <param name="rawResponse">The received claim.</param>
        /// <returns>Returns <see cref="Task"/>.</returns>
        private async Task HandleClaimResult(Action whenFinished, ClaimResponse2 rawStatus, ClaimHeader rawResponse)
        {
            // The saved form state is discarded before the outcome is inspected, so a failed
            // submission also clears what was saved. Retrying then relies on the in-memory values
            // only.
            await this.DiscardSavedClaimAsync();

            // A non-null body is treated as success, whatever the status says. The order is:
            // refresh statistics, merge the claim into the cache, open its detail, and invalidate
            // extras usage; only then is the callback run.
            if (rawResponse != null)
            {
                await this.statisticsService.Value.RefreshStatisticsAsync();

                var updatedClaim = await this.claimCache.Value.UpdateCacheWithCombinedClaimAsync(rawResponse);

                await this.navigator.Value.NavigateToClaimDetailAsync(updatedClaim, null, false);

                await this.ReActivateFlowForReceivedClaim(rawResponse);

                whenFinished?.Invoke();
                return;
            }

            // Known error codes get a blocking dialog that closes the stored claim. Anything else
            // gets a snackbar offering a retry, which calls SubmitClaimAsync again with the same
            // callback.
            ClaimErrorMessages.GetErrorMessages(rawStatus?.ClaimResult, out var title, out var message);
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
            {
                await this.dialogService.Value.ShowMessage(title, message, AppResources.OkButton, this.CloseStoredClaim);
            }
            else
            {
                this.dialogService.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => this.RetrySubmitClaim(whenFinished), false);
            }
        }

        /// <summary>
        /// Handles a membership state message by refreshing the user details.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="message">The membership state message.</param>
        private void OnMembershipStateChanged(object recipient, MembershipState message)
        {
            // The user details are refreshed only for messages flagged HasCompleteSuffix. The
            // refresh is dispatched to the main thread because it changes bound properties and
            // collections.
            if (message.HasCompleteSuffix)
            {
                this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.PopulateUsersDetails);
            }
        }

        /// <summary>
        /// Populates the users details.
        /// </summary>
        private void PopulateUsersDetails()
        {
            // Without a membership nothing is populated, and the bank lookup is not started
            // either.
            if (this.membershipService?.Value.Membership == null)
            {
                return;
            }

            this.EmailAddress = this.membershipService.Value.PreferredEmailDetail;

            var panel = this.platformService.Value.Platform;
            // iOS always keeps Any. On other platforms the phone type is LandLine when a preferred
            // landline exists, and PhoneNumber otherwise.
            this.PhoneNumberType = PhoneNumber.Any;

            if (panel != Platform.IOS)
            {
                this.PhoneNumberType = this.membershipService.Value.PreferredLandlineHomePhoneDetail
                    != null ?
                    PhoneNumber.Home : PhoneNumber.Mobile;
            }

            this.CurrentUser = this.membershipService.Value.Membership.LoggedInPerson;
            // The list is cleared and refilled in place rather than replaced, so existing bindings
            // to the collection keep receiving updates. Members are ordered by Suffix.
            this.MembersIncludedInTheCover.Clear();
            var orderMembers = this.membershipService.Value?.MembersAuthorizedToClaimFor?.OrderBy(x => x.Suffix);
            if (orderMembers is not null)
            {
                foreach (var member in orderMembers)
                {
                    this.MembersIncludedInTheCover.Add(member);
                }
            }

            // Members without online authority get a fixed resource text instead of the membership
            // address.
            this.ChequeSendToAddress = this.membershipService.Value.HasOnlineAuthority ?
                this.membershipService.Value.MembershipLevelAddressDetail : AppResources.NoOLAMembershipAddressText;

            // This is fire-and-forget. It runs off the UI thread, sets bound bank properties from
            // there, and waits on the submission lock.
            _ = Task.Run(this.LoadLastUserClaimBankTask);
        }

        /// <summary>
        /// Generate Medical Doctor Claim request.
        /// </summary>
        /// <returns>Returns Medical Doctor Claim Request .</returns>
        private MedicalDoctorClaimRequest GenerateMedicalDoctorClaimRequest()
        {
            // A snapshot of the attachments is taken, so later changes to the collection do not
            // alter the request.
            var attachments = this.Attachments.ToList();
            var bankAccount = new BankAccountDetails
            {
                AccountName = this.AccountName,
                AccountNumber = this.AccountNumber,
                BsbNumber = this.AccountBsb,
            };

            // DateOfService falls back to DateTime.MinValue when no treatment date is set. A null
            // Member on an item throws here.
            var treatmentItems = this.TreatmentList.Select(item => new ClaimItem5()
            {
                ItemId = GetItemNumberFromSubmissionTreatmentItem(item),
                ProcedureCode = item.ClaimItem.ItemNumber,
                ItemIdAsString = item.ClaimItem.ItemNumber,
                ProcedureDescription = item.ClaimItem.ItemName,
                TreatmentName = item.ClaimItem.ItemName,
                Suffix = item.Member.Suffix.GetValueOrDefault(),
                DateOfService = item.DateOfTreatment.GetValueOrDefault().ToString(
                    "yyyy-MM-dd",
                    CultureInfo.InvariantCulture),
                Quantity = item.Qty,
                BilledAmount = item.Cost,
                NumberOfPatients = this.GetNumberOfPatientsFromSubmissionTreatmentItem(item),
                Member = item.Member,
                MedicareBenefit = item.MedicareBenefit,
            }).ToList();

            // SelectedProvider and CurrentModality are dereferenced without null checks. When
            // either is missing, the exception is caught and logged by SubmitClaimAsync.
            return new MedicalDoctorClaimRequest()
            {
                IsAccident = this.IsAccident.GetValueOrDefault(),
                AccidentType = this.AccidentType?.ToString(),
                AccidentClaimManager = this.ClaimManagerDetails,
                IsInPatient = this.IsInpatient.GetValueOrDefault(),
                LoggedInSuffix = this.membershipService.Value.Membership.MembershipSuffix.GetValueOrDefault(),
                ProviderNumber = this.SelectedProvider.ProviderId,
                ModalityId = this.CurrentModality.ModalityId,
                ContactEmailAddress = this.EmailAddress,
                BankAccount = bankAccount,
                TreatmentItems = treatmentItems,
                PostedFiles = attachments,
                ModalityTitle = this.CurrentModality.Name,
                Title = this.SelectedProvider.ProviderName,
                ProviderAddress = this.SelectedProvider.Address1,
            };
        }

        /// <summary>
        /// Get the actual number of the item number that
        /// needs to be passed to back end for the submission.
        /// </summary>
        /// <param name="treatmentItem">The treatment item.</param>
        /// <returns>Returns the actual number of the item that needs to be sent for submission.</returns>
        private static int GetItemNumberFromSubmissionTreatmentItem(ClaimItemViewModel2 treatmentItem)
        {
            // "PV" is removed wherever it appears, and the remaining text is then cut at the first
            // "-" whenever text follows the delimiter. Only digits are kept, so "PV123-2" becomes
            // "123", giving 123. Text with no digits, or more digits than fit in an int, returns
            // 0.
            var itemNumberString =
                treatmentItem.ClaimItem.ItemNumber.Replace("PV", string.Empty);

            if (!string.IsNullOrEmpty(itemNumberString.ContainsDelimiter() ? itemNumberString.GetTextAfterDelimiter() : string.Empty))
            {
                // The cut is made at the first "-". If the delimiter checked by ContainsDelimiter
                // is a different character and no "-" is present, IndexOf returns -1 and Substring
                // throws.
                itemNumberString = itemNumberString.Substring(0, itemNumberString.IndexOf("-", StringComparison.InvariantCulture));
            }

            var itemString = string.Empty;

            itemNumberString = string.Join(
                itemString,
                itemNumberString.Where(char.IsDigit));

            if (int.TryParse(itemNumberString, out int itemNumber))
            {
                return itemNumber;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Get the actual number of the property number of patient
        /// is to be sent to backend
        /// For every submission that needs that property to be sent.
        /// </summary>
        /// <param name="treatmentItem">The treatment item.</param>
        /// <returns>Returns the actual number of patients that needs to be sent for submission.</returns>
        private int GetNumberOfPatientsFromSubmissionTreatmentItem(ClaimItemViewModel2 treatmentItem)
        {
            // An explicit NumberOfPatients takes precedence. Otherwise the count comes from the
            // text after the delimiter in ItemInputText, for example "2" for an input of "23-2".
            // The method returns 0 when there is no delimiter, no text after it, or text that is
            // not an int.
            if (treatmentItem.NumberOfPatients.HasValue)
            {
                return treatmentItem.NumberOfPatients.Value;
            }

            // ItemInputText is dereferenced without a null check, so a treatment with no input
            // text and no NumberOfPatients throws here.
            var itemNumberString = treatmentItem.ItemInputText.ContainsDelimiter() ?
                treatmentItem.ItemInputText.GetTextAfterDelimiter() : string.Empty;
            if (string.IsNullOrEmpty(itemNumberString))
            {
                return 0;
            }

            if (!int.TryParse(itemNumberString, out var itemInputValue))
            {
                return 0;
            }

            return itemInputValue;
        }

        /// <summary>
        /// Invalidates the cached extras usage for the members who were paid a benefit.
        /// </summary>
        /// <param name="memberResult">The received claim.</param>
        /// <returns>An awaitable task.</returns>
        private async Task ReActivateFlowForReceivedClaim(ClaimHeader memberResult)
        {
            if (memberResult?.Items == null || !memberResult.Items.Any())
            {
                return;
            }

            // Only members who were actually paid a benefit (BenefitPaid > 0) have their extras
            // usage invalidated. Distinct ensures each suffix is passed once even when a member
            // has several paid items.
            IEnumerable<int> memberIdsForInvalidation = memberResult.Items.
                Where(benefit => benefit.BenefitPaid > 0)
                .Select(item => item.Suffix)
                .Distinct();

            await this.benefitsCacheService.Value.InvalidateAsync(memberIdsForInvalidation);
        }

        /// <summary>
        /// Fetches the last claim bank details and populates bank details for the <see cref="MedicalDoctorClaimViewModel"/>.
        /// </summary>
        private async Task LoadLastUserClaimBankTask()
        {
            // This takes the same static lock as SubmitClaimAsync. A submission therefore cannot
            // start while the bank pre-fill is running, and a pre-fill started during a submission
            // waits until it finishes. Because the lock is static, it is shared across every
            // instance of this flow.
            using (await ClaimLock.LockAsync())
            {
                try
                {
                    var user = this.membershipService.Value.Membership;

                    if (user != null)
                    {
                        var lastClaimBankDetails = await this.membershipApi.Value.LastAncillaryClaimBankAsync(user.MembershipId.GetValueOrDefault(), user.MembershipSuffix.GetValueOrDefault(), CancellationToken.None);

                        // The last-used account is copied only when name, BSB and number are all
                        // still empty. Any value typed or restored by the user is therefore never
                        // overwritten; the check and the copy run on the main thread.
                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                        {
                            if (string.IsNullOrEmpty(this.AccountName) && string.IsNullOrEmpty(this.AccountBsb) &&
                                string.IsNullOrEmpty(this.AccountNumber) && lastClaimBankDetails != null)
                            {
                                this.AccountName = lastClaimBankDetails.AccountName;
                                this.AccountNumber = lastClaimBankDetails.AccountNumber;
                                // BankName is the institution name and branch name, both Pascal-cased
                                // and joined by SplitString. When the institution name is empty,
                                // BankName is set to an empty string and the branch is ignored.
                                this.BankName = !string.IsNullOrEmpty(lastClaimBankDetails.FinancialInstitutionName) ?
                                    lastClaimBankDetails.FinancialInstitutionName?.ToPascalCase(false) +
                                    this.SplitString + lastClaimBankDetails.BranchName?.ToPascalCase(false) :
                                    string.Empty;
                                this.AccountBsb = lastClaimBankDetails.BsbNumber;
                            }
                        });
                    }
                }
                catch (Exception exception)
                {
                    // Failures are only logged, so a failed lookup simply leaves the bank fields
                    // empty.
                    await this.logHandler.Value.LogHandledExceptionAsync(exception);
                }
            }
        }

        /// <summary>
        /// Submits the claim again after a failed submission.
        /// </summary>
        /// <param name="whenFinished">The call back of <see cref="SubmitClaimAsync(Action)"/>.</param>
        private async void RetrySubmitClaim(Action whenFinished)
        {
            // This is async void because it is used as a snackbar callback. SubmitClaimAsync
            // catches its own exceptions, so nothing escapes to the caller.
            await this.SubmitClaimAsync(whenFinished);
        }
    }
}
