/*
 * Holds the answers for a multi-step Oshc "other" claim and turns them into a submission. The
 * answers cover contact details, attachments, accident, inpatient and medical questions, cost
 * recovery and payment details. Initialise prefills contact, member and address data from the
 * contact info and membership session, then starts a background lookup that fills bank details the
 * user has not typed. RestoreState and SaveState move every answer to and from a string dictionary
 * keyed by property name, so the two must agree on the text formats. SubmitClaimAsync maps the
 * state to an OshcClaimRequest, sends it through the base class, and navigates to a success or
 * failure screen. A static lock keeps submission and bank loading from running at the same time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Analytics;
using Bravavel.Mobile.MyBravavel.Core.Enums;
using Bravavel.Mobile.MyBravavel.Core.Extensions;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Bravavel.Mobile.MyBravavel.Core.Repositories.LoadingOverlayManager;
using Bravavel.Mobile.MyBravavel.Core.Repositories.MembershipDetails;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.NavigationService;
using Bravavel.Mobile.MyBravavel.Core.Services.UserInformation;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// Implements every step interface on one object, so each step view model reads and writes the
    /// same fields; the ClaimFlow property hands back this same instance.
    /// </summary>
    internal sealed class OshcOtherClaimFlow : ClaimFlowBase, IAttachmentsStep, IClaimFlowStep, IContactDetailsStep, IClaimDetailsStep, IBankAccountStep, IStepList
    {
        /// <summary>
        /// Used both to write and to parse AdmissionDate and DischargeDate in saved state: a
        /// two-digit day, then a two-digit month, then a four-digit year, in the invariant culture.
        /// Changing it makes RestoreState throw on text saved in the old format.
        /// </summary>
        private const string AccidentDateTimeFormat = "dd/MM/yyyy";
        /// <summary>
        /// Services are held as Lazy, so none is resolved until its Value is first read; the
        /// constructor only stores them.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IMembershipSession> membershipDetailsRepository;
        private readonly Lazy<INavigationService> navService;
        private readonly Lazy<IFileSystem> fileHandler;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IDeviceService> deviceCapabilities;
        private readonly Lazy<IPersonContactInfo> postalAddressHandler;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMembershipApi> membershipApi;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Static, so it is shared by every instance of this flow. SubmitClaimAsync and
        /// LoadBankDetailsAsync both take it, so a submission waits for any bank lookup in
        /// progress, and a lookup waits for any submission in progress.
        /// </summary>
        private static readonly AsyncLock ClaimLock = new AsyncLock();

        /// <summary>
        /// Fixed step order exposed through Steps; it is static and the same sequence for every
        /// instance.
        /// </summary>
        private static readonly IEnumerable<ClaimStep> StepsList =
                new List<ClaimStep> { ClaimStep.OshcConfirmContactDetails, ClaimStep.AttachmentsStep, ClaimStep.OshcAccidentInpatientQuestions, ClaimStep.PaymentDetails, ClaimStep.OshcTermsAndConditions };

        /// <summary>
        /// Created on first read by the MembersIncludedInTheCover getter, so callers never see null
        /// unless they read the field directly.
        /// </summary>
        private ObservableCollection<CoveredPerson> membersIncludedInTheCover;
        private string chequeSendToAddress;
        private PaymentMethod paymentMethod;
        private bool hasInvoice;
        private string address;
        private string emailAddress;
        private PhoneNumber phoneType;
        private string accountName;
        private string bsbNumber;
        private string accountNumber;
        private string bankName;
        private long? addressId;
        private bool isAddressOverseas;
        private bool? isAccident;
        private string accidentType;
        private string accidentDescription;
        private CoveredPerson claimIsFor;
        private string howToRecoverCostsDescription;
        private ThreeStateResponse canRecoverFromOtherSource;
        private bool? isInpatient;
        private DateTime? admissionDate;
        private DateTime? dischargeDate;
        private bool? isMedicalConsultation;
        private string conditionDescription;
        private CoveredPerson currentUser;
        private string phoneContactNumber;
        /// <summary>
        /// The instance is never replaced, so the CollectionChanged handler added in Initialise and
        /// removed in OnDeactivated stays on the same object for the flow's lifetime.
        /// </summary>
        private readonly ObservableCollection<UploadItem> attachments = new ObservableCollection<UploadItem>();

        /// <summary>
        /// Receives two IExceptionLogger instances: flowExceptionLogger goes to the base class,
        /// while exceptionLogger is kept here for this class's own submission and bank-loading
        /// errors. claimQueue, claimFlowService, analyticsService, persistentQueue and
        /// jobQueueProcessor are only passed on to the base.
        /// </summary>
        public OshcOtherClaimFlow(
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<INavigationService> navService,
            Lazy<IMembershipSession> membershipDetailsRepository,
            Lazy<IFileSystem> fileHandler,
            Lazy<IDeviceService> deviceCapabilities,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IClaimQueue> claimQueue,
            Lazy<IPersonContactInfo> postalAddressHandler,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IExceptionLogger> flowExceptionLogger,
            Lazy<IPersistentQueue> persistentQueue,
            Lazy<IJobQueueProcessor> jobQueueProcessor,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMembershipApi> membershipApi,
            Lazy<IMessenger> messenger)
            : base(claimFlowService, claimQueue, userFeedbackService, analyticsService, flowExceptionLogger, persistentQueue, jobQueueProcessor, messenger)
        {
            this.userFeedbackService = userFeedbackService;
            this.navService = navService;
            this.membershipDetailsRepository = membershipDetailsRepository;
            this.fileHandler = fileHandler;
            this.deviceCapabilities = deviceCapabilities;
            this.exceptionLogger = exceptionLogger;
            this.postalAddressHandler = postalAddressHandler;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.membershipApi = membershipApi;
            this.messenger = messenger;
        }

        /// <inheritdoc/>
        public override ClaimFlowType FlowType => ClaimFlowType.OshcOther;

        /// <inheritdoc/>
        public PaymentMethod PaymentMethod
        {
            get => this.paymentMethod;
            set
            {
                this.SetAndNotify(ref this.paymentMethod, value);
            }
        }

        /// <inheritdoc/>
        public ObservableCollection<CoveredPerson> MembersIncludedInTheCover
        {
            // A null left by the setter is replaced with a new empty collection on the next read.
            get => this.membersIncludedInTheCover ?? (this.membersIncludedInTheCover = new ObservableCollection<CoveredPerson>());
            // Bypasses SetAndNotify, so replacing the collection (as RestoreState does) raises no
            // change notification from this setter.
            set => this.membersIncludedInTheCover = value;
        }

        /// <inheritdoc/>
        public string[] ValidExtensions => ValidAttachmentsExtensions.StandardExtensions;

        /// <inheritdoc/>
        public ObservableCollection<UploadItem> Attachments => this.attachments;

        /// <inheritdoc/>
        public bool IsAddressOverseas
        {
            // Unlike most properties, IsAddressOverseas and AddressId are plain field writes
            // without SetAndNotify; PopulatePostalAddress is what sets them.
            get => this.isAddressOverseas;
            set => this.isAddressOverseas = value;
        }

        /// <inheritdoc/>
        public long? AddressId
        {
            get => this.addressId;
            set => this.addressId = value;
        }

        /// <inheritdoc/>
        public string Address
        {
            get => this.address;
            set
            {
                this.SetAndNotify(ref this.address, value);
            }
        }

        /// <inheritdoc/>
        public bool HasInvoice
        {
            get => this.hasInvoice;
            set
            {
                this.SetAndNotify(ref this.hasInvoice, value);
            }
        }

        /// <inheritdoc/>
        public string EmailAddress
        {
            get => this.emailAddress;
            set
            {
                this.SetAndNotify(ref this.emailAddress, value);
            }
        }

        /// <inheritdoc/>
        public PhoneNumber PhoneNumberType
        {
            get => this.phoneType;
            set
            {
                this.SetAndNotify(ref this.phoneType, value);
            }
        }

        /// <inheritdoc/>
        public CoveredPerson CurrentUser
        {
            get => this.currentUser;
            set
            {
                this.SetAndNotify(ref this.currentUser, value);
            }
        }

        /// <inheritdoc/>
        public string ChequeSendToAddress
        {
            get => this.chequeSendToAddress;

            set
            {
                this.SetAndNotify(ref this.chequeSendToAddress, value);
            }
        }

        /// <inheritdoc/>
        public bool? IsAccident
        {
            get => this.isAccident;
            set
            {
                this.SetAndNotify(ref this.isAccident, value);
            }
        }

        /// <inheritdoc/>
        public string AccountName
        {
            get => this.accountName;
            set
            {
                this.SetAndNotify(ref this.accountName, value);
            }
        }

        /// <inheritdoc/>
        public string AccountNumber
        {
            get => this.accountNumber;
            set
            {
                this.SetAndNotify(ref this.accountNumber, value);
            }
        }

        /// <inheritdoc/>
        public string AccountBsb
        {
            get => this.bsbNumber;
            set
            {
                this.SetAndNotify(ref this.bsbNumber, value);
            }
        }

        /// <inheritdoc/>
        public string BankName
        {
            get => this.bankName;
            set
            {
                this.SetAndNotify(ref this.bankName, value);
            }
        }

        /// <inheritdoc/>
        public string AccidentType
        {
            get => this.accidentType;
            set
            {
                this.SetAndNotify(ref this.accidentType, value);
            }
        }

        /// <inheritdoc/>
        public string AccidentDescription
        {
            get => this.accidentDescription;
            set
            {
                this.SetAndNotify(ref this.accidentDescription, value);
            }
        }

        /// <inheritdoc/>
        public CoveredPerson ClaimIsFor
        {
            get => this.claimIsFor;
            set
            {
                this.SetAndNotify(ref this.claimIsFor, value);
            }
        }

        /// <inheritdoc/>
        public string HowToRecoverCostsDescription
        {
            get => this.howToRecoverCostsDescription;
            set
            {
                this.SetAndNotify(ref this.howToRecoverCostsDescription, value);
            }
        }

        /// <inheritdoc/>
        public ThreeStateResponse CanRecoverFromOtherSource
        {
            get => this.canRecoverFromOtherSource;
            set
            {
                this.SetAndNotify(ref this.canRecoverFromOtherSource, value);
            }
        }

        /// <inheritdoc/>
        public bool? IsInpatient
        {
            get => this.isInpatient;
            set
            {
                this.SetAndNotify(ref this.isInpatient, value);
            }
        }

        /// <inheritdoc/>
        public DateTime? AdmissionDate
        {
            get => this.admissionDate;
            set
            {
                this.SetAndNotify(ref this.admissionDate, value);
            }
        }

        /// <inheritdoc/>
        public DateTime? DischargeDate
        {
            get => this.dischargeDate;
            set
            {
                this.SetAndNotify(ref this.dischargeDate, value);
            }
        }

        /// <inheritdoc/>
        public bool? IsMedicalConsultation
        {
            get => this.isMedicalConsultation;
            set
            {
                this.SetAndNotify(ref this.isMedicalConsultation, value);
            }
        }

        /// <inheritdoc/>
        public string ConditionDescription
        {
            get => this.conditionDescription;
            set
            {
                this.SetAndNotify(ref this.conditionDescription, value);
            }
        }

        /// <inheritdoc/>
        public string PhoneContactNumber
        {
            get => this.phoneContactNumber;
            set
            {
                this.SetAndNotify(ref this.phoneContactNumber, value);
            }
        }

        /// <inheritdoc />
        public string UploadDescription => this.CurrentModality?.UploadDescription ?? AppResources.OshcOtherUploadDescription;

        /// <inheritdoc/>
        public long GetTotalAttachmentsSize() => this.Attachments.Sum(x => x.FileSize);

        /// <summary>
        /// Gets the reference to the main claim flow.
        /// </summary>
        public IClaimFlow ClaimFlow
        {
            // Always returns this flow; the setter discards any value assigned.
            get => this;
            set { }
        }

        /// <summary>
        /// Gets the steps collection.
        /// </summary>
        public IEnumerable<ClaimStep> Steps => StepsList;

        /// <inheritdoc/>
        public override void Initialise()
        {
            // IsDirty is held true while the base initialises and the prefill runs, and cleared
            // once setup is done.
            this.IsDirty = true;
            base.Initialise();
            // Each ReadOnlyFlag message re-runs the address and member prefill; the registration
            // is undone in OnDeactivated.
            this.messenger.Value.Register<ReadOnlyFlag>(this, this.OnUserProfileUpdated);
            // Runs before the attachments handler is attached, so the prefill does not trigger it.
            this.PopulatePostalAddress();
            this.Attachments.CollectionChanged += this.OnCollectionChanged;
            this.IsDirty = false;
        }

        /// <inheritdoc/>
        public override void RestoreState(Dictionary<string, string> state)
        {
            this.IsDirty = true;
            try
            {
                // Keeps a concurrent copy of the whole saved dictionary; the loop walks the copy's
                // keys but reads values from the original, which has the same keys.
                this.ClaimState = new ConcurrentDictionary<string, string>(state);
                foreach (var key in this.ClaimState.Keys)
                {
                    var value = state[key];
                    // Null or empty values are skipped, which is how SaveState's empty strings for
                    // unanswered nullable booleans and dates come back as null. It also means an
                    // empty string field keeps its current value.
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    // Each case label is the nameof text written by SaveState; keys without a case
                    // go to SetPropertyValue.
                    switch (key)
                    {
                        case "CurrentModality":
                            ViewModelJsonExtensions.SetCurrentModality(this, value);
                            break;
                        case "MembersIncludedInTheCover":
                            // Replaces the prefilled member list through the setter, which raises
                            // no change notification.
                            this.MembersIncludedInTheCover = JsonConvert.DeserializeObject<ObservableCollection<CoveredPerson>>(value);
                            break;
                        case "Attachments":
                            ViewModelJsonExtensions.ApplyAttachments(this, value);
                            break;
                        case "PaymentMethod":
                            // Enum.Parse expects the name written by ToString in SaveState. An
                            // unknown name throws, ending the loop with later keys unapplied; the
                            // finally still clears IsDirty.
                            this.PaymentMethod = (PaymentMethod)Enum.Parse(typeof(PaymentMethod), value);
                            break;
                        case "HasInvoice":
                            // bool.Parse accepts the True or False text produced by bool.ToString
                            // in SaveState.
                            this.HasInvoice = bool.Parse(value);
                            break;
                        case "PhoneNumberType":
                            this.PhoneNumberType = (PhoneNumber)Enum.Parse(typeof(PhoneNumber), value);
                            break;
                        case "CurrentUser":
                            this.CurrentUser = JsonConvert.DeserializeObject<CoveredPerson>(value);
                            break;
                        case "IsAccident":
                            this.IsAccident = bool.Parse(value);
                            break;
                        case "ClaimIsFor":
                            this.ClaimIsFor = JsonConvert.DeserializeObject<CoveredPerson>(value);
                            break;
                        case "IsInpatient":
                            this.IsInpatient = bool.Parse(value);
                            break;
                        case "IsMedicalConsultation":
                            this.IsMedicalConsultation = bool.Parse(value);
                            break;
                        case "AdmissionDate":
                            // Must use the same format and culture as SaveState; text in any other
                            // shape throws a FormatException.
                            this.AdmissionDate = DateTime.ParseExact(value, AccidentDateTimeFormat, CultureInfo.InvariantCulture);
                            break;
                        case "DischargeDate":
                            this.DischargeDate = DateTime.ParseExact(value, AccidentDateTimeFormat, CultureInfo.InvariantCulture);
                            break;
                        case "CanRecoverFromOtherSource":
                            this.CanRecoverFromOtherSource = (ThreeStateResponse)Enum.Parse(typeof(ThreeStateResponse), value);
                            break;
                        // Covers the plain string properties such as Address, the bank fields,
                        // EmailAddress and the accident and condition descriptions, which are set
                        // by property name.
                        default:
                            ViewModelJsonExtensions.SetPropertyValue(this, key, value);
                            break;
                    }
                }
            }
            finally
            {
                // Runs even when a parse throws, so a failed restore does not leave the flow
                // marked dirty.
                this.IsDirty = false;
            }
        }

        /// <inheritdoc/>
        protected override void SaveState()
        {
            // A flow that was never restored has no ClaimState yet, so one is created before
            // writing into it.
            if (this.ClaimState == null)
            {
                this.ClaimState = new ConcurrentDictionary<string, string>();
            }

            // Keys are property names so RestoreState can switch on them. Nullable booleans and
            // dates are written as empty strings when unset, so a restore skips them and they stay
            // null; enums and HasInvoice are always written by name.
            DictionaryExtensions.AddOrUpdateAll(this.ClaimState, new Dictionary<string, string>
            {
                { nameof(this.CurrentModality), JsonConvert.SerializeObject(this.CurrentModality) },
                { nameof(this.MembersIncludedInTheCover), JsonConvert.SerializeObject(this.MembersIncludedInTheCover) },
                { nameof(this.Attachments), JsonConvert.SerializeObject(this.Attachments) },
                { nameof(this.PaymentMethod), this.PaymentMethod.ToString() },
                { nameof(this.HasInvoice), this.HasInvoice.ToString() },
                { nameof(this.Address), this.Address },
                { nameof(this.AccountName), this.AccountName },
                { nameof(this.AccountNumber), this.AccountNumber },
                { nameof(this.AccountBsb), this.AccountBsb },
                { nameof(this.BankName), this.BankName },
                { nameof(this.EmailAddress), this.EmailAddress },
                { nameof(this.PhoneNumberType), this.PhoneNumberType.ToString() },
                { nameof(this.CurrentUser), JsonConvert.SerializeObject(this.CurrentUser) },
                { nameof(this.ChequeSendToAddress), this.ChequeSendToAddress },
                { nameof(this.IsAccident), this.IsAccident?.ToString() ?? string.Empty },
                { nameof(this.AccidentType), this.AccidentType },
                { nameof(this.AccidentDescription), this.AccidentDescription },
                { nameof(this.ClaimIsFor), JsonConvert.SerializeObject(this.ClaimIsFor) },
                { nameof(this.HowToRecoverCostsDescription), this.HowToRecoverCostsDescription },
                { nameof(this.IsInpatient), this.IsInpatient?.ToString() ?? string.Empty },
                { nameof(this.IsMedicalConsultation), this.IsMedicalConsultation?.ToString() ?? string.Empty },
                { nameof(this.ConditionDescription), this.ConditionDescription },
                { nameof(this.PhoneContactNumber), this.PhoneContactNumber },
                { nameof(this.AdmissionDate), this.AdmissionDate?.ToString(AccidentDateTimeFormat, CultureInfo.InvariantCulture) ?? string.Empty },
                { nameof(this.DischargeDate), this.DischargeDate?.ToString(AccidentDateTimeFormat, CultureInfo.InvariantCulture) ?? string.Empty },
                { nameof(this.CanRecoverFromOtherSource), this.CanRecoverFromOtherSource.ToString() },
            });

            // The base is called only after ClaimState holds the current answers.
            base.SaveState();
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Matches the registration in Initialise so this instance no longer receives profile
            // updates after deactivation.
            this.messenger.Value.Unregister<ReadOnlyFlag>(this);
            if (this.Attachments != null)
            {
                this.Attachments.CollectionChanged -= this.OnCollectionChanged;
            }

            base.OnDeactivated();
        }

        /// <inheritdoc/>
        public override async Task SubmitClaimAsync(Action onCompleted)
        {
            // The lock is held for the whole submission, so the bank fields cannot be filled by
            // LoadBankDetailsAsync while the request is being built.
            using (await ClaimLock.LockAsync())
            {
                try
                {
                    await this.userFeedbackService.Value.ShowWaitAsync();
                    // Submissions from this flow always mark the claim as containing no payment
                    // card information.
                    var request = this.MapSubmitClaim(doesNotContainPaymentCardInfo: true);
                    // A null response leads to the takes-longer dialog instead of the failure
                    // screen.
                    var response = await this.SubmitRequestAsync(request);

                    if (response != null)
                    {
                        // The response is cast with as; anything other than a ClaimResponse
                        // arrives as null, and BuildClaimResultAsync then logs it and returns an
                        // error.
                        var result = await this.BuildClaimResultAsync(response as ClaimResponse);
                        await this.userFeedbackService.Value.DismissWaitAsync();
                        // Not awaited, so the lock is released without waiting for the saved claim
                        // to be discarded or for navigation; exceptions from that task are not
                        // observed here.
                        _ = this.ShowSubmissionResultAsync(onCompleted, result?.Item1, result?.Item2);
                    }
                    else
                    {
                        await this.userFeedbackService.Value.DismissWaitAsync();
                        await this.ShowTakesLongerDialogAsync();
                    }
                }
                catch (Exception exception)
                {
                    // After an exception is logged here, the wait indicator is dismissed and the
                    // failure screen is shown.
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
                    await this.userFeedbackService.Value.DismissWaitAsync();
                    // For an ApiException the failure data includes the status code and the
                    // current modality name.
                    this.navService.Value.NavigateTo(NavigationConstants.ClaimFailed, this.MapSubmitClaimFailure(exception));
                }
            }
        }

        /// <summary>
        /// Returns the submission, the error, or both as a pair. If deleting a file throws after
        /// the submission was mapped, both are set, and ShowSubmissionResultAsync still shows
        /// success because it checks the submission first.
        /// </summary>
        private async Task<Tuple<ClaimSubmission, ServiceResponseError>> BuildClaimResultAsync(ClaimResponse claimReference)
        {
            ClaimSubmission submission = null;
            ServiceResponseError error = null;

            try
            {
                if (claimReference != null)
                {
                    // MapOshcClaimResponse reads ClaimIsFor and CurrentModality directly; a null
                    // in either throws here and becomes an error through the catch below.
                    submission = this.MapOshcClaimResponse(claimReference);
                    foreach (var item in this.Attachments)
                    {
                        // Local attachment files are deleted only after a claim response was
                        // received and mapped, before any navigation happens.
                        this.fileHandler.Value.Delete(item.Path);
                    }
                }
                else
                {
                    // A null claim reference is logged as a handled error and mapped to a failure
                    // with no message.
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(new Exception(AppResources.CoreClaimSubmitError));
                    error = this.MapSubmitClaimFailure(null);
                }
            }
            catch (Exception ex)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                error = this.MapSubmitClaimFailure(ex);
            }

            return new Tuple<ClaimSubmission, ServiceResponseError>(submission, error);
        }

        private async Task ShowSubmissionResultAsync(Action onDismissed, ClaimSubmission result, ServiceResponseError error)
        {
            // The saved claim is discarded on both the success and the failure path, before
            // navigating.
            await this.DiscardSavedClaimAsync();

            if (result != null)
            {
                this.navService.Value.NavigateTo(NavigationConstants.ClaimSuccessful, result);
                // The callback runs only on success, right after the success screen is requested.
                onDismissed?.Invoke();
            }
            else
            {
                this.navService.Value.NavigateTo(NavigationConstants.ClaimFailed, error);
            }
        }

        private void OnUserProfileUpdated(object sender, ReadOnlyFlag message)
        {
            // The message can arrive on any thread, so the prefill is moved to the main thread;
            // the returned task is not awaited.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.PopulatePostalAddress);
        }

        private void PopulatePostalAddress()
        {
            // With no postal address, both address fields and AddressId become null and
            // IsAddressOverseas becomes false.
            var postalAddress = this.postalAddressHandler.Value.PostalAddress;
            var formattedAddress = postalAddress?.FormattedSingleLineAddress;

            this.ChequeSendToAddress = formattedAddress;
            this.Address = formattedAddress;
            this.AddressId = postalAddress?.ContactId;
            this.IsAddressOverseas = postalAddress?.IsOverseasAddress ?? false;

            // Email is filled only when empty, so an address the user typed survives later profile
            // updates; the primary email is preferred over the alternate one.
            if (string.IsNullOrEmpty(this.EmailAddress))
            {
                var emailAddress = this.postalAddressHandler.Value.PrimaryEmail?.EmailAddress ?? this.postalAddressHandler.Value.AlternateEmail?.EmailAddress;

                this.EmailAddress = emailAddress;
            }

            // Without a membership, the phone type, current user, member list and bank details are
            // left as they are.
            if (this.membershipDetailsRepository == null || this.membershipDetailsRepository.Value.Membership == null)
            {
                return;
            }

            var currentPlatform = this.deviceCapabilities.Value.Platform;

            // Starts as Any and stays Any on iOS. On other platforms it becomes Home only when a
            // preferred landline home phone detail exists.
            this.PhoneNumberType = PhoneNumber.Any;

            if (currentPlatform != Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Platform.IOS)
            {
                this.PhoneNumberType = this.membershipDetailsRepository.Value.PreferredLandlineHomePhoneDetail == null ? PhoneNumber.Any : PhoneNumber.Home;
            }

            this.CurrentUser = this.membershipDetailsRepository.Value.Membership.LoggedInPerson;

            // Cleared before refilling so that repeated profile updates do not add members twice.
            this.MembersIncludedInTheCover.Clear();
            var members = this.membershipDetailsRepository.Value?.MembersAuthorizedToClaimFor;
            // When no members are authorised, the list stays empty and the bank lookup is not
            // started.
            if (members == null)
            {
                return;
            }

            // Members are added in ascending Suffix order.
            foreach (var memberForClaim in this.membershipDetailsRepository.Value.MembersAuthorizedToClaimFor.OrderBy(s => s.Suffix))
            {
                this.MembersIncludedInTheCover.Add(memberForClaim);
            }

            // Fire-and-forget on the thread pool; PopulatePostalAddress returns before the lookup
            // finishes.
            Task.Run(this.LoadBankDetailsAsync);
        }

        private async Task LoadBankDetailsAsync()
        {
            using (await ClaimLock.LockAsync())
            {
                try
                {
                    // Membership is read again after the lock is taken, since it may have changed
                    // while waiting.
                    var membership = this.membershipDetailsRepository.Value.Membership;
                    if (membership != null)
                    {
                        // A missing membership id or suffix is sent as the default value of its
                        // type rather than stopping the call.
                        var details = await this.membershipApi.Value.LastAncillaryClaimBankAsync(membership.MembershipId ?? default, membership.MembershipSuffix ?? default, CancellationToken.None);

                        // Property writes are moved to the main thread, and the emptiness check
                        // runs there too, so it sees the latest user input.
                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                        {
                            // Bank details are filled only when account name, BSB and account
                            // number are all empty, so any value the user entered is kept.
                            var hasNoBankDetails = string.IsNullOrEmpty(this.AccountName) &&
                                string.IsNullOrEmpty(this.AccountBsb) &&
                                string.IsNullOrEmpty(this.AccountNumber);

                            if (details != null && hasNoBankDetails)
                            {
                                this.AccountName = details.AccountName;
                                this.AccountNumber = details.AccountNumber;
                                // An empty institution name gives an empty BankName. Otherwise the
                                // text is the institution, a " - " separator, then the branch,
                                // each converted with ToPascalCase; a null branch leaves nothing
                                // after the separator.
                                this.BankName = string.IsNullOrEmpty(details.FinancialInstitutionName)
                                    ? string.Empty
                                    : $"{(details.FinancialInstitutionName == null ? null : StringExtensions.ToPascalCase(details.FinancialInstitutionName, false))} - {(details.BranchName == null ? null : StringExtensions.ToPascalCase(details.BranchName, false))}";
                                this.AccountBsb = details.BsbNumber;
                            }
                        });
                    }
                }
                catch (Exception exception)
                {
                    // Failures are logged and swallowed, and the bank fields keep whatever they
                    // held.
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
                }
            }
        }

        /// <summary>
        /// Maps the current state into an OshcClaimRequest.
        /// </summary>
        /// <param name="doesNotContainPaymentCardInfo">Whether or not the claim is marked as containing no payment card information.</param>
        /// <returns>An <see cref="OshcClaimRequest"/> for doing the claim submission.</returns>
        private OshcClaimRequest MapSubmitClaim(bool doesNotContainPaymentCardInfo)
        {
            // Takes a snapshot list of the attachments so the request does not hold the observable
            // collection.
            var postedFiles = this.Attachments.ToList();

            // DirectCredit sends the entered bank details. Any other payment method sends a
            // BankCheque account with no name, number or BSB.
            var account = this.PaymentMethod == PaymentMethod.DirectCredit ?
                new PaymentAccount
                {
                    AccountName = this.AccountName,
                    AccountNumber = this.AccountNumber,
                    Bsb = this.AccountBsb,
                    FinancialAccountType = FinancialAccountType.Bank,
                } : new PaymentAccount()
                {
                    FinancialAccountType = FinancialAccountType.BankCheque,
                };

            // Accident, hospital and medical sections are included only when their answer is
            // exactly true, so an unanswered (null) question is treated like no. CurrentModality
            // and the membership are read directly, so a null in either throws, and
            // SubmitClaimAsync's catch handles it. The cost recovery flag is the displayed Yes, No
            // or Not sure text, and DoesNotContainPaymentCardInfo is sent as bool.TrueString or
            // bool.FalseString.
            var oshcClaimRequest = new OshcClaimRequest
            {
                AccidentDetail = this.IsAccident == true ? new AccidentInformation
                {
                    AccidentType = this.AccidentType,
                    Description = this.AccidentDescription,
                } : null,
                MembershipNumber = this.membershipDetailsRepository.Value.Membership.MembershipId,
                AccountInformation = account,
                ClaimantPersonId = this.ClaimIsFor?.PersonId,
                Title = this.CurrentModality.Name,
                ModalityTitle = this.CurrentModality.Name,
                ModalityId = this.CurrentModality.ModalityId,
                CostRecovery = new CostRecoveryDetail
                {
                    Description = this.HowToRecoverCostsDescription,
                    IsCostRecovery = this.MapThreeStatusResponse(this.CanRecoverFromOtherSource),
                },
                EmailId = this.EmailAddress,
                HospitalDetail = this.IsInpatient == true ? new HospitalPeriod
                {
                    FromDate = this.AdmissionDate,
                    ToDate = this.DischargeDate,
                } : null,
                MedicalDetail = this.IsMedicalConsultation == true ? new MedicalDetails
                {
                    Condition = this.ConditionDescription,
                } : null,
                Phone = this.PhoneContactNumber,
                PostedFiles = postedFiles,
                Suffix = this.membershipDetailsRepository.Value.Membership.MembershipSuffix,
                Address = this.Address,
                DoesNotContainPaymentCardInfo = doesNotContainPaymentCardInfo ? bool.TrueString : bool.FalseString,
            };
            return oshcClaimRequest;
        }

        /// <summary>
        /// Only an ApiException yields a status code and service title; any other exception gives
        /// just its message, and a null exception gives a null message.
        /// </summary>
        private ServiceResponseError MapSubmitClaimFailure(Exception exception)
        {
            if (exception is ApiException apiException)
            {
                return new ServiceResponseError
                {
                    StatusCode = apiException.StatusCode,
                    Message = exception.Message,
                    ServiceTitle = this.CurrentModality.Name,
                };
            }

            return new ServiceResponseError
            {
                Message = exception != null ? exception.Message : null,
            };
        }

        private ClaimSubmission MapOshcClaimResponse(ClaimResponse response)
        {
            // The success screen lists attachment display names, not file paths; the files
            // themselves are deleted right after this mapping.
            var postedFiles = this.Attachments.Select(x => x.DisplayName).ToList();
            var claimDetailData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AppResources.OshcClaimSuccessMemberLabel, this.ClaimIsFor.DisplayName),
                new KeyValuePair<string, string>(AppResources.ClaimStep4ContactHeader, this.EmailAddress),
                new KeyValuePair<string, string>(AppResources.OshcClaimSuccessInpatientLabel, this.MapYesNo(this.IsInpatient)),
                new KeyValuePair<string, string>(AppResources.OshcClaimSuccessAccidentLabel, this.MapYesNo(this.IsAccident)),
                new KeyValuePair<string, string>(AppResources.OshcClaimSuccessCostRecoverableLabel, this.MapThreeStatusResponse(this.CanRecoverFromOtherSource)),
                new KeyValuePair<string, string>(AppResources.OshcClaimSuccessMedicalConsultationLabel, this.MapYesNo(this.IsMedicalConsultation)),
            };

            var successData = new Dictionary<string, List<KeyValuePair<string, string>>>
            {
                { AppResources.ClaimDetailsHeader, claimDetailData },
            };

            // IsProviderPaid is always true for this flow, and the claim details are grouped under
            // a single header.
            var results = new ClaimSubmission(postedFiles)
            {
                ReferenceNumber = response.ClaimReferenceId,
                IsProviderPaid = true,
                PaymentMethod = this.PaymentMethod,
                ServiceTitle = this.CurrentModality.Name,
                ClaimDetails = successData,
            };

            return results;
        }

        /// <summary>
        /// An unanswered question (null) is shown as No.
        /// </summary>
        private string MapYesNo(bool? value) => this.MapYesNo(value.GetValueOrDefault());

        private string MapYesNo(bool value) => value ? AppResources.Yes : AppResources.No;

        /// <summary>
        /// Anything other than Yes or No, including the enum's default value, is shown as Not sure.
        /// </summary>
        private string MapThreeStatusResponse(ThreeStateResponse value)
        {
            if (value == ThreeStateResponse.Yes)
            {
                return AppResources.Yes;
            }

            if (value == ThreeStateResponse.No)
            {
                return AppResources.No;
            }

            return AppResources.NotSure;
        }
    }
}
