/*
 * Drives a multi-step medical-provider claim: the user's answers live in bindable properties, the
 * answers decide which steps are shown, and they become a request that is submitted through the
 * base class. Initialise fills contact, member and cheque-address details from the membership
 * session, subscribes to membership messages and to attachment and treatment list changes, and
 * starts a background bank-account prefill; OnDeactivated undoes those subscriptions. SaveState
 * writes every answer into ClaimState as plain strings or JSON, and RestoreState maps each saved
 * key back onto a property. SubmitClaimAsync builds the request, sends it, then navigates to the
 * resulting claim or shows an error with a retry. One static async lock serialises submissions and
 * bank prefills across all instances.
 */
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
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Implements every step interface the flow's pages bind to, so each step page works against
    /// this one object; the ClaimFlow property hands back the instance itself.
    /// </summary>
    internal sealed class MedicalDoctorClaimViewModel2 : ClaimFlowBase, IAttachmentsStep, IClaimFlowStep, IBankAccountStep, IProviderSearchStep, IReferringProviderStep, ClaimFlow2, ITreatmentStep<ClaimItemViewModel2>, IInpatientStep, IAccidentStep, IEmailStep, IStepProvider
    {
        private const string DateFormat = "dd/MM/yyyy";

        /// <summary>
        /// Static, so one lock is shared by every instance; SubmitClaimAsync and
        /// PrefillBankAccountAsync both take it, so a prefill lookup and a submission never overlap
        /// and a second submission waits until the first finishes.
        /// </summary>
        private static readonly AsyncLock SubmitLock = new AsyncLock();

        /// <summary>
        /// Each service is wrapped in Lazy and is only resolved on the first read of its Value.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> _userFeedbackService;
        private readonly Lazy<IMembershipSession> _membershipSession;
        private readonly Lazy<IExceptionLogger> _exceptionLogger;
        private readonly Lazy<IDeviceService> _deviceService;
        private readonly Lazy<IClaimNavigation2> _claimNavigation;
        private readonly Lazy<IClaimCache> _claimCache;
        private readonly Lazy<IStatisticsService> _statisticsService;
        private readonly Lazy<IExtrasUsageService> _extrasUsageService;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        private readonly Lazy<IMessenger> _messenger;
        private readonly Lazy<IMembershipApi> _membershipApi;

        private ObservableCollection<CoveredPerson> _membersIncludedInTheCover;
        private string _chequeSendToAddress;
        private bool _hasInvoice;
        private string _emailAddress;
        private PhoneNumber _phoneNumberType;
        private bool? _isAccident;
        private string _accountName;
        private string _accountNumber;
        private string _accountBsb;
        private string _bankName;
        private AccidentType? _accidentType;
        private string _accidentDescription;
        private CoveredPerson _claimIsFor;
        private ThreeStateResponse _canRecoverFromOtherSource;
        private bool? _isInpatient;
        private DateTime? _admissionDate;
        private DateTime? _dischargeDate;
        private bool? _isMedicalConsultation;
        private string _conditionDescription;
        private string _phoneContactNumber;
        private string _howToRecoverCostsDescription;
        private CoveredPerson _currentUser;
        private long? _preSelectedMemberId;
        private DateTime? _preSelectedTreatmentDate;
        private decimal _totalCost;
        private HealthProvider _selectedProvider;
        private string _claimManagerDetails;
        private ObservableCollection<HealthProvider> _searchResults;
        private HealthProvider _selectedReferringProvider;
        private ObservableCollection<HealthProvider> _searchReferringResults;
        /// <summary>
        /// Created once in the constructor and never replaced, so the CollectionChanged handler
        /// attached in Initialise stays on the same collection that OnDeactivated detaches from.
        /// </summary>
        private readonly ObservableCollection<UploadItem> _attachments;
        /// <summary>
        /// Left null until Initialise creates it or RestoreState supplies a restored list through
        /// SetTreatmentList.
        /// </summary>
        private ObservableCollection<ClaimItemViewModel2> _treatmentList;

        /// <summary>
        /// Step order used when no referring provider is needed: eight steps ending with review and
        /// terms.
        /// </summary>
        private readonly IEnumerable<ClaimStep> _defaultSteps = new[]
        {
            ClaimStep.AttachmentsStep,
            ClaimStep.OshcSelectProvider,
            ClaimStep.MedicalTreatmentItems,
            ClaimStep.InpatientQuestion,
            ClaimStep.AccidentThirdPartyQuestion,
            ClaimStep.PaymentDetails,
            ClaimStep.ClaimReviewStep,
            ClaimStep.GenericTermsAndConditions
        };

        /// <summary>
        /// The same sequence as the default list with the referring-provider step inserted after
        /// the accident question and before payment details, giving nine steps.
        /// </summary>
        private readonly IEnumerable<ClaimStep> _referralSteps = new[]
        {
            ClaimStep.AttachmentsStep,
            ClaimStep.OshcSelectProvider,
            ClaimStep.MedicalTreatmentItems,
            ClaimStep.InpatientQuestion,
            ClaimStep.AccidentThirdPartyQuestion,
            ClaimStep.MedicalSelectReferringProvider,
            ClaimStep.PaymentDetails,
            ClaimStep.ClaimReviewStep,
            ClaimStep.GenericTermsAndConditions
        };

        /// <summary>
        /// Both provider searches start in the Third mode until a saved value is restored or the
        /// user changes it.
        /// </summary>
        private ProviderSearchKind _searchMode = ProviderSearchKind.Third;
        private ProviderSearchKind _searchReferringMode = ProviderSearchKind.Third;

        public MedicalDoctorClaimViewModel2(
            Lazy<IMembershipApi> membershipApi,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IDeviceService> deviceService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IClaimQueue> claimQueue,
            Lazy<IClaimCache> claimCache,
            Lazy<IClaimNavigation2> claimNavigation,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IExtrasUsageService> extrasUsageService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IPersistentQueue> persistentQueue,
            Lazy<IJobQueueProcessor> jobQueueProcessor,
            Lazy<IStatisticsService> statisticsService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
            : base(claimFlowService, claimQueue, userFeedbackService, analyticsService, exceptionLogger, persistentQueue, jobQueueProcessor, messenger)
        {
            _membershipApi = membershipApi;
            _userFeedbackService = userFeedbackService;
            _membershipSession = membershipSession;
            _deviceService = deviceService;
            _exceptionLogger = exceptionLogger;
            _claimNavigation = claimNavigation;
            _claimCache = claimCache;
            _extrasUsageService = extrasUsageService;
            _mainThreadDispatcher = mainThreadDispatcher;
            _messenger = messenger;
            _statisticsService = statisticsService;
            _attachments = new ObservableCollection<UploadItem>();
        }

        public ObservableCollection<CoveredPerson> MembersIncludedInTheCover
        {
            // Created on first read, so callers such as LoadMemberDetails can Clear and Add
            // without a null check; the setter replaces the collection without raising a change
            // notification.
            get => _membersIncludedInTheCover ??= new ObservableCollection<CoveredPerson>();
            set => _membersIncludedInTheCover = value;
        }

        public ProviderSearchKind SearchMode
        {
            get => _searchMode;
            set => SetAndNotify(ref _searchMode, value);
        }

        /// <summary>
        /// A new seven-element array is built from string-table entries on every read, so callers
        /// get a fresh copy each time.
        /// </summary>
        public string[] ValidExtensions => new[]
        {
            StringTable3.GetString(34570),
            StringTable3.GetString(34574),
            StringTable3.GetString(34561),
            StringTable3.GetString(34565),
            StringTable3.GetString(34585),
            StringTable3.GetString(34588),
            StringTable3.GetString(34539)
        };

        public ObservableCollection<UploadItem> Attachments => _attachments;

        public bool HasInvoice
        {
            get => _hasInvoice;
            set => SetAndNotify(ref _hasInvoice, value);
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set => SetAndNotify(ref _emailAddress, value);
        }

        public PhoneNumber PhoneNumberType
        {
            get => _phoneNumberType;
            set => SetAndNotify(ref _phoneNumberType, value);
        }

        public CoveredPerson CurrentUser
        {
            get => _currentUser;
            set => SetAndNotify(ref _currentUser, value);
        }

        public string ChequeSendToAddress
        {
            get => _chequeSendToAddress;
            set => SetAndNotify(ref _chequeSendToAddress, value);
        }

        public bool? IsAccident
        {
            get => _isAccident;
            set => SetAndNotify(ref _isAccident, value);
        }

        public string AccountName
        {
            get => _accountName;
            set => SetAndNotify(ref _accountName, value);
        }

        public string AccountNumber
        {
            get => _accountNumber;
            set => SetAndNotify(ref _accountNumber, value);
        }

        public string AccountBsb
        {
            get => _accountBsb;
            set => SetAndNotify(ref _accountBsb, value);
        }

        public string BankName
        {
            get => _bankName;
            set => SetAndNotify(ref _bankName, value);
        }

        public AccidentType? AccidentType
        {
            get => _accidentType;
            set => SetAndNotify(ref _accidentType, value);
        }

        public string AccidentDescription
        {
            get => _accidentDescription;
            set => SetAndNotify(ref _accidentDescription, value);
        }

        public CoveredPerson ClaimIsFor
        {
            get => _claimIsFor;
            set => SetAndNotify(ref _claimIsFor, value);
        }

        public string HowToRecoverCostsDescription
        {
            get => _howToRecoverCostsDescription;
            set => SetAndNotify(ref _howToRecoverCostsDescription, value);
        }

        public ThreeStateResponse CanRecoverFromOtherSource
        {
            get => _canRecoverFromOtherSource;
            set => SetAndNotify(ref _canRecoverFromOtherSource, value);
        }

        public bool? IsInpatient
        {
            get => _isInpatient;
            set => SetAndNotify(ref _isInpatient, value);
        }

        public DateTime? AdmissionDate
        {
            get => _admissionDate;
            set => SetAndNotify(ref _admissionDate, value);
        }

        public DateTime? DischargeDate
        {
            get => _dischargeDate;
            set => SetAndNotify(ref _dischargeDate, value);
        }

        public bool? IsMedicalConsultation
        {
            get => _isMedicalConsultation;
            set => SetAndNotify(ref _isMedicalConsultation, value);
        }

        public string ConditionDescription
        {
            get => _conditionDescription;
            set => SetAndNotify(ref _conditionDescription, value);
        }

        public string PhoneContactNumber
        {
            get => _phoneContactNumber;
            set => SetAndNotify(ref _phoneContactNumber, value);
        }

        public long? PreSelectedMemberId
        {
            get => _preSelectedMemberId;
            set => SetAndNotify(ref _preSelectedMemberId, value);
        }

        public DateTime? PreSelectedTreatmentDate
        {
            get => _preSelectedTreatmentDate;
            set => SetAndNotify(ref _preSelectedTreatmentDate, value);
        }

        /// <summary>
        /// The setter assigns the field without raising a change notification, unlike most
        /// properties here; Initialise and RestoreState are what set it.
        /// </summary>
        public ObservableCollection<ClaimItemViewModel2> TreatmentList
        {
            get => _treatmentList;
            set => _treatmentList = value;
        }

        public decimal TotalCost
        {
            get => _totalCost;
            set => SetAndNotify(ref _totalCost, value);
        }

        public HealthProvider SelectedProvider
        {
            get => _selectedProvider;
            set => SetAndNotify(ref _selectedProvider, value);
        }

        public ObservableCollection<HealthProvider> SearchResults
        {
            // Created on first read so it is never null when bound or serialised; the setter
            // raises a change notification.
            get => _searchResults ??= new ObservableCollection<HealthProvider>();
            set => SetAndNotify(ref _searchResults, value);
        }

        public string ClaimManagerDetails
        {
            get => _claimManagerDetails;
            set => SetAndNotify(ref _claimManagerDetails, value);
        }

        public HealthProvider SelectedReferringProvider
        {
            get => _selectedReferringProvider;
            set => SetAndNotify(ref _selectedReferringProvider, value);
        }

        public ObservableCollection<HealthProvider> SearchReferringResults
        {
            get => _searchReferringResults ??= new ObservableCollection<HealthProvider>();
            set => SetAndNotify(ref _searchReferringResults, value);
        }

        public ProviderSearchKind SearchReferringMode
        {
            get => _searchReferringMode;
            // Goes through the base SetProperty with an explicit property name from the string
            // table instead of SetAndNotify like the other properties.
            set => base.SetProperty(ref _searchReferringMode, value, StringTable3.GetString(34458));
        }

        /// <summary>
        /// Uses the current modality's description when a modality is set and has one; otherwise
        /// falls back to the generic medical doctor resource text.
        /// </summary>
        public string UploadDescription => CurrentModality?.UploadDescription ?? AppResources.MedicalDoctorUploadDescription;

        public long GetTotalAttachmentsSize()
        {
            // Adds the FileSize of every attachment; an empty collection gives zero.
            return Attachments.Sum(attachment => attachment.FileSize);
        }

        public override ClaimFlowType FlowType => ClaimFlowType.OshcMedicalProvider;

        /// <summary>
        /// Returns this instance; the setter accepts and ignores any assignment so the interface
        /// can be satisfied.
        /// </summary>
        public IClaimFlow ClaimFlow
        {
            get => this;
            set { }
        }

        /// <summary>
        /// The referral sequence is chosen only once the inpatient question has an answer and
        /// RequiresReferral is true. For example, IsInpatient false with one treatment item needing
        /// a referral gives the nine-step list, while IsInpatient null gives the eight default
        /// steps even if items need a referral. The same two arrays are returned each time.
        /// </summary>
        public Task<IEnumerable<ClaimStep>> GetStepsAsync()
        {
            if (IsInpatient.HasValue && RequiresReferral())
            {
                return Task.FromResult(_referralSteps);
            }

            return Task.FromResult(_defaultSteps);
        }

        public override void Initialise()
        {
            // IsDirty is held true for the whole setup and cleared at the end, so the property
            // sets made while initialising happen with the flag raised.
            IsDirty = true;
            // Registering before LoadMemberDetails means a membership update arriving after this
            // point reloads the member details on the main thread.
            _messenger.Value.Register<MembershipState>(this, OnMembershipStateChanged);
            base.Initialise();
            LoadMemberDetails();
            // Defaults to true on each initialise; a saved value applied later by RestoreState
            // replaces it.
            IsMedicalConsultation = true;
            Attachments.CollectionChanged += OnCollectionChanged;
            // Only creates a list when none exists, so treatment items restored before Initialise
            // are kept.
            if (TreatmentList == null)
            {
                TreatmentList = new ObservableCollection<ClaimItemViewModel2>();
            }

            // Subscribes after the list is guaranteed to exist; OnDeactivated removes this handler
            // again.
            TreatmentList.CollectionChanged += OnCollectionChanged;
            IsDirty = false;
        }

        /// <summary>
        /// Copies the saved dictionary into ClaimState, then routes each key to the matching
        /// property or helper. Null or empty values are skipped, so the property keeps whatever
        /// value it already has. Keys that match no branch go to SetPropertyValue by name. The
        /// finally block clears IsDirty even when parsing throws; the exception itself still leaves
        /// the method.
        /// </summary>
        public override void RestoreState(Dictionary<string, string> state)
        {
            IsDirty = true;
            try
            {
                ClaimState = new ConcurrentDictionary<string, string>(state);
                // Iterates ClaimState keys but reads values from state; both hold the same keys
                // because ClaimState was copied from state just above.
                foreach (var key in ClaimState.Keys)
                {
                    var value = state[key];
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    if (key == StringTable3.GetString(34321))
                    {
                        ViewModelJsonExtensions.SetSearchMode(this, value);
                    }
                    else if (key == StringTable3.GetString(35242))
                    {
                        RestoreHasInvoice(value);
                    }
                    else if (key == StringTable3.GetString(35239))
                    {
                        ClaimIsFor = JsonConvert.DeserializeObject<CoveredPerson>(value);
                    }
                    else if (key == StringTable3.GetString(35260))
                    {
                        ViewModelJsonExtensions.SetIsAccident(this, value);
                    }
                    else if (key == StringTable3.GetString(35209))
                    {
                        ViewModelJsonExtensions.SetCurrentModality(this, value);
                    }
                    else if (key == StringTable3.GetString(35225))
                    {
                        // Enum.Parse throws on a name that is not a PhoneNumber member, which ends
                        // the restore loop for all remaining keys.
                        PhoneNumberType = (PhoneNumber)Enum.Parse(typeof(PhoneNumber), value);
                    }
                    else if (key == StringTable3.GetString(35177))
                    {
                        MembersIncludedInTheCover = JsonConvert.DeserializeObject<ObservableCollection<CoveredPerson>>(value);
                    }
                    else if (key == StringTable3.GetString(35191))
                    {
                        RestoreCanRecoverFromOtherSource(value);
                    }
                    else if (key == StringTable3.GetString(35155))
                    {
                        ViewModelJsonExtensions.SetSelectedReferringProvider(this, value);
                    }
                    else if (key == StringTable3.GetString(35129))
                    {
                        ViewModelJsonExtensions.ApplyAttachments(this, value);
                    }
                    else if (key == StringTable3.GetString(35125))
                    {
                        CurrentUser = JsonConvert.DeserializeObject<CoveredPerson>(value);
                    }
                    else if (key == StringTable3.GetString(35073))
                    {
                        RestoreIsInpatient(value);
                    }
                    else if (key == StringTable3.GetString(35047))
                    {
                        // ParseExact with the invariant culture requires the stored text to match
                        // the table format exactly, or it throws; the same rule applies to
                        // DischargeDate.
                        AdmissionDate = DateTime.ParseExact(value, StringTable3.GetString(34861), CultureInfo.InvariantCulture);
                    }
                    else if (key == StringTable3.GetString(35057))
                    {
                        DischargeDate = DateTime.ParseExact(value, StringTable3.GetString(34861), CultureInfo.InvariantCulture);
                    }
                    else if (key == StringTable3.GetString(35037))
                    {
                        ViewModelJsonExtensions.SetSearchResults(this, value);
                    }
                    else if (key == StringTable3.GetString(35011))
                    {
                        ViewModelJsonExtensions.SetTreatmentList<ClaimItemViewModel2>(this, value);
                    }
                    else if (key == StringTable3.GetString(34949))
                    {
                        ViewModelJsonExtensions.SetPreSelectedMember(this, value);
                    }
                    else if (key == StringTable3.GetString(34921))
                    {
                        ViewModelJsonExtensions.SetSearchReferringMode(this, value);
                    }
                    else if (key == StringTable3.GetString(35101))
                    {
                        // A value that is not "True" or "False" is ignored and the default set in
                        // Initialise stands.
                        if (bool.TryParse(value, out var isMedicalConsultation))
                        {
                            IsMedicalConsultation = isMedicalConsultation;
                        }
                    }
                    else if (key == StringTable3.GetString(34989))
                    {
                        ViewModelJsonExtensions.SetTotalCost<ClaimItemViewModel2>(this, value);
                    }
                    else if (key == StringTable3.GetString(35003))
                    {
                        ViewModelJsonExtensions.SetSelectedProvider(this, value);
                    }
                    else if (key == StringTable3.GetString(34954))
                    {
                        ViewModelJsonExtensions.SetAccidentType(this, value);
                    }
                    else if (key == StringTable3.GetString(34941))
                    {
                        ViewModelJsonExtensions.SetPreSelectedTreatmentDate(this, value);
                    }
                    else if (key == StringTable3.GetString(34884))
                    {
                        ViewModelJsonExtensions.SetSearchReferringResults(this, value);
                    }
                    else
                    {
                        // Any other key is treated as the name of a property on this class and set
                        // through the generic helper.
                        ViewModelJsonExtensions.SetPropertyValue<MedicalDoctorClaimViewModel2>(this, key, value);
                    }
                }
            }
            finally
            {
                IsDirty = false;
            }
        }

        /// <summary>
        /// Shows a wait indicator, builds and sends the request, then branches on the response: a
        /// non-null response goes to ShowClaimResultAsync, a null one dismisses the wait and shows
        /// the takes-longer dialog. Any exception is logged, the wait is dismissed and a snackbar
        /// offers a retry that calls this method again.
        /// </summary>
        public override async Task SubmitClaimAsync(Action onSuccess)
        {
            // The lock is held through dialogs and navigation as well as the network call, so a
            // retry or prefill started meanwhile waits until this one completes.
            using (await SubmitLock.LockAsync())
            {
                try
                {
                    await _userFeedbackService.Value.ShowWaitAsync();
                    var request = BuildClaimRequest();
                    var response = await SubmitRequestAsync(request);
                    if (response != null)
                    {
                        // The as cast turns a non-envelope response into null, which
                        // ProcessClaimResponseAsync logs; the direct cast below would then throw
                        // and land in the catch block.
                        await ProcessClaimResponseAsync(response as ClaimEnvelope);
                        await _userFeedbackService.Value.DismissWaitAsync();
                        var envelope = (ClaimEnvelope)response;
                        // The raw status and body are passed on; ShowClaimResultAsync treats a
                        // non-null body as success.
                        await ShowClaimResultAsync(onSuccess, envelope.RawClaimResponseStatus, envelope.RawClaimResponseBody);
                    }
                    else
                    {
                        await _userFeedbackService.Value.DismissWaitAsync();
                        await ShowTakesLongerDialogAsync();
                    }
                }
                catch (Exception ex)
                {
                    await _exceptionLogger.Value.LogHandledExceptionAsync(ex);
                    await _userFeedbackService.Value.DismissWaitAsync();
                    _userFeedbackService.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => RetryClaim(onSuccess), false);
                }
            }
        }

        /// <summary>
        /// Converts every answer to a string: objects, collections, numbers and enums of the search
        /// modes go through JSON, booleans and other enums through ToString, and text fields are
        /// stored as they are, possibly null. Null nullable values become an empty string, which
        /// RestoreState then skips; for example, an unset AdmissionDate saves as "" and is left
        /// unset on restore.
        /// </summary>
        protected override void SaveState()
        {
            // Ensures there is a dictionary to merge into when no state was restored earlier.
            if (ClaimState == null)
            {
                ClaimState = new ConcurrentDictionary<string, string>();
            }

            var state = new Dictionary<string, string>
            {
                { StringTable3.GetString(35654), JsonConvert.SerializeObject(SearchMode) },
                { StringTable3.GetString(35625), JsonConvert.SerializeObject(CurrentModality) },
                { StringTable3.GetString(35523), JsonConvert.SerializeObject(MembersIncludedInTheCover) },
                { StringTable3.GetString(35497), JsonConvert.SerializeObject(Attachments) },
                { StringTable3.GetString(35493), HasInvoice.ToString() },
                { StringTable3.GetString(35506), AccountName },
                { StringTable3.GetString(35470), AccountNumber },
                { StringTable3.GetString(35480), AccountBsb },
                { StringTable3.GetString(35477), BankName },
                { StringTable3.GetString(35436), EmailAddress },
                { StringTable3.GetString(35455), PhoneNumberType.ToString() },
                { StringTable3.GetString(35407), JsonConvert.SerializeObject(CurrentUser) },
                { StringTable3.GetString(35419), ChequeSendToAddress },
                { StringTable3.GetString(35375), IsAccident?.ToString() ?? string.Empty },
                { StringTable3.GetString(35364), AccidentType.ToString() ?? string.Empty },
                { StringTable3.GetString(35383), AccidentDescription },
                { StringTable3.GetString(35355), JsonConvert.SerializeObject(ClaimIsFor) },
                { StringTable3.GetString(35344), HowToRecoverCostsDescription },
                { StringTable3.GetString(36339), IsInpatient?.ToString() ?? string.Empty },
                { StringTable3.GetString(36303), IsMedicalConsultation?.ToString() ?? string.Empty },
                { StringTable3.GetString(36305), ConditionDescription },
                { StringTable3.GetString(36260), PhoneContactNumber },
                { StringTable3.GetString(36233), AdmissionDate?.ToString(StringTable3.GetString(36251), CultureInfo.InvariantCulture) ?? string.Empty },
                { StringTable3.GetString(36240), DischargeDate?.ToString(StringTable3.GetString(36251), CultureInfo.InvariantCulture) ?? string.Empty },
                { StringTable3.GetString(36194), CanRecoverFromOtherSource.ToString() },
                { StringTable3.GetString(36168), JsonConvert.SerializeObject(TreatmentList) },
                { StringTable3.GetString(36186), JsonConvert.SerializeObject(TotalCost) },
                { StringTable3.GetString(36176), JsonConvert.SerializeObject(SelectedProvider) },
                { StringTable3.GetString(36135), JsonConvert.SerializeObject(SearchResults) },
                { StringTable3.GetString(36145), ClaimManagerDetails },
                { StringTable3.GetString(36101), JsonConvert.SerializeObject(PreSelectedMemberId) },
                { StringTable3.GetString(36073), JsonConvert.SerializeObject(PreSelectedTreatmentDate) },
                { StringTable3.GetString(36080), JsonConvert.SerializeObject(SearchReferringMode) },
                { StringTable3.GetString(36036), JsonConvert.SerializeObject(SelectedReferringProvider) },
                { StringTable3.GetString(36002), JsonConvert.SerializeObject(SearchReferringResults) }
            };

            // Merges into the existing ClaimState, so keys already present but absent from this
            // dictionary are kept, and the base class saves only after the merge.
            DictionaryExtensions.AddOrUpdateAll(ClaimState, state);
            base.SaveState();
        }

        /// <summary>
        /// Reverses the subscriptions from Initialise; TreatmentList is checked for null because it
        /// stays null if Initialise never ran.
        /// </summary>
        protected override void OnDeactivated()
        {
            _messenger.Value.Unregister<MembershipState>(this);
            if (Attachments != null)
            {
                Attachments.CollectionChanged -= OnCollectionChanged;
            }

            if (TreatmentList != null)
            {
                TreatmentList.CollectionChanged -= OnCollectionChanged;
            }

            base.OnDeactivated();
        }

        /// <summary>
        /// Only logs a handled exception when the envelope is null; any failure while logging is
        /// itself caught so it never reaches the submission flow.
        /// </summary>
        private async Task ProcessClaimResponseAsync(ClaimEnvelope envelope)
        {
            try
            {
                if (envelope == null)
                {
                    await _exceptionLogger.Value.LogHandledExceptionAsync(new Exception(StringTable3.GetString(36813)));
                }
            }
            catch (Exception ex)
            {
                await _exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// The saved draft is discarded first, whatever the outcome. A non-null claim counts as
        /// success: statistics are refreshed, the claim is merged into the cache, the detail page
        /// opens, benefit usage is invalidated and onSuccess runs last. Otherwise the claim result
        /// is mapped to a title and message; only when both are non-empty is a message shown whose
        /// OK closes the stored claim, else the retry snackbar appears.
        /// </summary>
        private async Task ShowClaimResultAsync(Action onSuccess, ClaimResponse2 responseStatus, ClaimHeader claim)
        {
            await DiscardSavedClaimAsync();
            if (claim != null)
            {
                await _statisticsService.Value.RefreshStatisticsAsync();
                var cachedClaim = await _claimCache.Value.UpdateCacheWithCombinedClaimAsync(claim);
                await _claimNavigation.Value.NavigateToClaimDetailAsync(cachedClaim, null, false);
                await InvalidateBenefitCacheAsync(claim);
                onSuccess?.Invoke();
                return;
            }

            ClaimErrorMessages.GetErrorMessages(responseStatus?.ClaimResult, out var title, out var message);
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
            {
                await _userFeedbackService.Value.ShowMessage(title, message, AppResources.OkButton, CloseStoredClaim);
            }
            else
            {
                _userFeedbackService.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => RetryClaim(onSuccess), false);
            }
        }

        /// <summary>
        /// Ignores messages whose HasCompleteSuffix is false; the reload is dispatched to the main
        /// thread because it sets bound properties.
        /// </summary>
        private void OnMembershipStateChanged(object recipient, MembershipState message)
        {
            if (message.HasCompleteSuffix)
            {
                _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(LoadMemberDetails);
            }
        }

        /// <summary>
        /// Does nothing without a membership. On iOS the phone type stays Any; on other platforms
        /// it is Home when a landline detail exists, else Mobile. Members are sorted by Suffix, so
        /// suffixes 3, 1, 2 are listed as 1, 2, 3. The membership-level address is used for cheques
        /// only with online authority.
        /// </summary>
        private void LoadMemberDetails()
        {
            if (_membershipSession?.Value.Membership == null)
            {
                return;
            }

            EmailAddress = _membershipSession.Value.PreferredEmailDetail;
            var platform = _deviceService.Value.Platform;
            PhoneNumberType = PhoneNumber.Any;
            if (platform != Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Platform.IOS)
            {
                PhoneNumberType = _membershipSession.Value.PreferredLandlineHomePhoneDetail != null ? PhoneNumber.Home : PhoneNumber.Mobile;
            }

            CurrentUser = _membershipSession.Value.Membership.LoggedInPerson;
            MembersIncludedInTheCover.Clear();
            if (_membershipSession.Value?.MembersAuthorizedToClaimFor != null)
            {
                foreach (var member in _membershipSession.Value.MembersAuthorizedToClaimFor.OrderBy(person => person.Suffix))
                {
                    MembersIncludedInTheCover.Add(member);
                }
            }

            ChequeSendToAddress = _membershipSession.Value.HasOnlineAuthority
                ? _membershipSession.Value.MembershipLevelAddressDetail
                : AppResources.NoOLAMembershipAddressText;
            // Started on the thread pool and not awaited, so member details return immediately;
            // the prefill itself waits on SubmitLock.
            Task.Run(PrefillBankAccountAsync);
        }

        /// <summary>
        /// SelectedProvider, CurrentModality and the membership are dereferenced directly, so a
        /// null there throws and is handled by the catch in SubmitClaimAsync. Referring provider
        /// fields stay null when none is selected, AccidentType is null when unset, and unanswered
        /// yes/no questions are sent as false.
        /// </summary>
        private MedicalDoctorClaimRequest BuildClaimRequest()
        {
            var attachments = Attachments.ToList();
            var bankAccount = BuildBankAccount();
            var treatmentItems = BuildTreatmentItems();
            return new MedicalDoctorClaimRequest
            {
                IsAccident = IsAccident.GetValueOrDefault(),
                AccidentType = AccidentType.HasValue ? AccidentType.ToString() : null,
                AccidentClaimManager = ClaimManagerDetails,
                IsInPatient = IsInpatient.GetValueOrDefault(),
                LoggedInSuffix = _membershipSession.Value.Membership.MembershipSuffix.GetValueOrDefault(),
                ProviderNumber = SelectedProvider.ProviderId,
                ModalityId = CurrentModality.ModalityId,
                ContactEmailAddress = EmailAddress,
                BankAccount = bankAccount,
                TreatmentItems = treatmentItems,
                PostedFiles = attachments,
                ModalityTitle = CurrentModality.Name,
                Title = SelectedProvider.ProviderName,
                ProviderAddress = SelectedProvider.Address1,
                ReferringProviderName = SelectedReferringProvider?.ProviderName,
                ReferringProviderNumber = SelectedReferringProvider?.ProviderId,
                ReferringProviderAddress = SelectedReferringProvider?.Address1
            };
        }

        /// <summary>
        /// Only name, number and BSB are sent; BankName is display text and is not part of the
        /// request.
        /// </summary>
        private BankAccountDetails BuildBankAccount()
        {
            return new BankAccountDetails
            {
                AccountName = AccountName,
                AccountNumber = AccountNumber,
                BsbNumber = AccountBsb
            };
        }

        private List<ClaimItem5> BuildTreatmentItems()
        {
            // One request item per treatment entry, in list order.
            return TreatmentList.Select(CreateClaimItem).ToList();
        }

        /// <summary>
        /// Removes every occurrence of one table string, cuts the text at the first occurrence of
        /// another when a non-empty part follows a delimiter, then keeps only the digits. For
        /// example, remaining text "A12B3" yields "123" and so 123. No digits, or a number too
        /// large for int, gives 0.
        /// </summary>
        private static int GetItemId(ClaimItemViewModel2 item)
        {
            var itemNumber = item.ClaimItem.ItemNumber.Replace(StringTable3.GetString(35979), "");
            var textAfterDelimiter = ValidationExtensions.ContainsDelimiter(itemNumber)
                ? ValidationExtensions.GetTextAfterDelimiter(itemNumber)
                : string.Empty;
            if (!string.IsNullOrEmpty(textAfterDelimiter))
            {
                itemNumber = itemNumber.Substring(0, itemNumber.IndexOf(StringTable3.GetString(35977), StringComparison.InvariantCulture));
            }

            return int.TryParse(string.Join(string.Empty, itemNumber.Where(char.IsDigit)), out var itemId) ? itemId : 0;
        }

        /// <summary>
        /// An explicit patient count wins. Otherwise the count is read from the text after the
        /// delimiter in the input text, so a missing delimiter, empty text or non-numeric text all
        /// give 0; for example, a null count with "2" after the delimiter gives 2.
        /// </summary>
        private int GetNumberOfPatients(ClaimItemViewModel2 item)
        {
            if (item.NumberOfPatients.HasValue)
            {
                return item.NumberOfPatients.Value;
            }

            var patientCountText = ValidationExtensions.ContainsDelimiter(item.ItemInputText)
                ? ValidationExtensions.GetTextAfterDelimiter(item.ItemInputText)
                : string.Empty;
            if (string.IsNullOrEmpty(patientCountText))
            {
                return 0;
            }

            if (!int.TryParse(patientCountText, out var numberOfPatients))
            {
                return 0;
            }

            return numberOfPatients;
        }

        /// <summary>
        /// Only suffixes of items with a paid benefit above zero are invalidated, null counting as
        /// zero, and duplicates are removed. Items (suffix 1, 50), (1, 20), (2, 0) give just suffix
        /// 1. A claim with no items returns without calling the service.
        /// </summary>
        private async Task InvalidateBenefitCacheAsync(ClaimHeader claim)
        {
            if (claim?.Items == null || claim.Items.Length == 0)
            {
                return;
            }

            var suffixes = claim.Items
                .Where(item => item.BenefitPaid.GetValueOrDefault(decimal.Zero) > decimal.Zero)
                .Select(item => item.Suffix)
                .Distinct();
            await _extrasUsageService.Value.InvalidateAsync(suffixes);
        }

        /// <summary>
        /// Fetches the last bank account used for a claim, with missing membership id or suffix
        /// sent as 0, and applies it on the main thread. Fields are filled only when name, BSB and
        /// number are all empty, so anything the user has typed or restored is kept. BankName is
        /// the institution in Pascal case, a separator and the branch in Pascal case, with nothing
        /// appended for a null branch; no institution gives an empty BankName. Errors are logged
        /// and swallowed.
        /// </summary>
        private async Task PrefillBankAccountAsync()
        {
            using (await SubmitLock.LockAsync())
            {
                try
                {
                    var membership = _membershipSession.Value.Membership;
                    if (membership == null)
                    {
                        return;
                    }

                    var bankAccount = await _membershipApi.Value.LastAncillaryClaimBankAsync(
                        membership.MembershipId.GetValueOrDefault(),
                        membership.MembershipSuffix.GetValueOrDefault(),
                        CancellationToken.None);
                    await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        var isEmpty = string.IsNullOrEmpty(AccountName)
                            && string.IsNullOrEmpty(AccountBsb)
                            && string.IsNullOrEmpty(AccountNumber);
                        if (bankAccount != null && isEmpty)
                        {
                            AccountName = bankAccount.AccountName;
                            AccountNumber = bankAccount.AccountNumber;
                            BankName = !string.IsNullOrEmpty(bankAccount.FinancialInstitutionName)
                                ? StringExtensions.ToPascalCase(bankAccount.FinancialInstitutionName, false)
                                  + StringTable3.GetString(36481)
                                  + (bankAccount.BranchName == null ? null : StringExtensions.ToPascalCase(bankAccount.BranchName, false))
                                : string.Empty;
                            AccountBsb = bankAccount.BsbNumber;
                        }
                    });
                }
                catch (Exception ex)
                {
                    await _exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Declared async void so it fits the Action callback of the snackbar button; it reruns the
        /// full submission.
        /// </summary>
        private async void RetryClaim(Action onSuccess)
        {
            await SubmitClaimAsync(onSuccess);
        }

        /// <summary>
        /// A value that does not parse as a boolean leaves IsInpatient unchanged.
        /// </summary>
        private void RestoreIsInpatient(string value)
        {
            if (bool.TryParse(value, out var isInpatient))
            {
                IsInpatient = isInpatient;
            }
        }

        private void RestoreHasInvoice(string value)
        {
            if (bool.TryParse(value, out var hasInvoice))
            {
                HasInvoice = hasInvoice;
            }
        }

        /// <summary>
        /// A name that does not parse as a ThreeStateResponse leaves the current answer unchanged.
        /// </summary>
        private void RestoreCanRecoverFromOtherSource(string value)
        {
            if (Enum.TryParse<ThreeStateResponse>(value, out var response))
            {
                CanRecoverFromOtherSource = response;
            }
        }

        /// <summary>
        /// Inpatient claims never add the referral step; otherwise, including when unanswered, the
        /// step is needed when any treatment item requires a referral. An empty list gives false.
        /// </summary>
        private bool RequiresReferral()
        {
            if (IsInpatient != true)
            {
                return TreatmentList.Any(item => item.ClaimItem.IsReferralRequired);
            }

            return false;
        }

        /// <summary>
        /// The raw item number is sent as both procedure code and string id, while ItemId carries
        /// the digits extracted by GetItemId. A missing treatment date is formatted from the
        /// default DateTime, and a missing member suffix is sent as 0.
        /// </summary>
        private ClaimItem5 CreateClaimItem(ClaimItemViewModel2 item)
        {
            var itemId = GetItemId(item);
            var dateOfTreatment = item.DateOfTreatment;
            var dateOfService = dateOfTreatment.GetValueOrDefault().ToString(StringTable3.GetString(35927), CultureInfo.InvariantCulture);
            return new ClaimItem5
            {
                ItemId = itemId,
                ProcedureCode = item.ClaimItem.ItemNumber,
                ItemIdAsString = item.ClaimItem.ItemNumber,
                ProcedureDescription = item.ClaimItem.ItemName,
                TreatmentName = item.ClaimItem.ItemName,
                Suffix = item.Member.Suffix.GetValueOrDefault(),
                DateOfService = dateOfService,
                Quantity = item.Qty,
                BilledAmount = item.Cost,
                NumberOfPatients = GetNumberOfPatients(item),
                Member = item.Member,
                WithReferralProvider = item.ClaimItem.IsReferralRequired
            };
        }
    }
}
