/*
 * Drives one generic benefit claim from choosing a form to submitting it. Setting a form rebuilds
 * the ordered step list and question pages. The steps then fill answers, accident details,
 * attachments, email and bank account on this instance, which SaveState writes into the string
 * ClaimState dictionary and RestoreState reads back. Membership data from Initialise and from
 * MembershipState messages fills the email and person and starts a background bank-account
 * prefill. SubmitClaimAsync builds a GenericClaimRequest, sends it through the base flow, then
 * shows a summary or an error with retry, and a static lock keeps submission and bank loading from
 * overlapping.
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
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
namespace App.Claims
{
    /// <summary>
    /// The claim flow class responsible for the creation of a Generic Benefit Claim.
    /// Implements <see cref="ClaimFlowBase"/>.
    /// </summary>
    /// <seealso cref="ClaimFlowBase"/>
    internal sealed class GenericClaimViewModel : ClaimFlowBase, IAccidentStep, IClaimFlowStep, IAttachmentsStep, IBankAccountStep, IEmailStep, IQuestionnaire, IStepList
    {
        /// <summary>
        /// The lock that serialises claim submission and bank account loading.
        /// </summary>
        private static readonly AsyncLock ClaimLock = new AsyncLock();

        /// <summary>
        /// The membership API.
        /// </summary>
        private readonly System.Lazy<IMembershipApi> membershipApi;

        /// <summary>
        /// The membership service.
        /// </summary>
        private readonly System.Lazy<IMembershipSession> membershipService;

        /// <summary>
        /// The error log handler.
        /// </summary>
        private readonly System.Lazy<IExceptionLogger> errorLogHandler;

        /// <summary>
        /// The dialog box.
        /// </summary>
        private readonly System.Lazy<IUserFeedbackService> dialogBox;

        /// <summary>
        /// The extras usage service.
        /// </summary>
        private readonly System.Lazy<IExtrasUsageService> extrasUsageService;

        /// <summary>
        /// The navigation service.
        /// </summary>
        private readonly System.Lazy<INavigationService> navigationService;

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// The message.
        /// </summary>
        private readonly System.Lazy<IMessenger> messenger;

        /// <summary>
        /// The claim is accident.
        /// </summary>
        private bool? isAccident;

        /// <summary>
        /// The accident type.
        /// </summary>
        private AccidentType? accidentType;

        /// <summary>
        /// The claim manager details.
        /// </summary>
        private string? claimManagerDetails;

        /// <summary>
        /// The email address.
        /// </summary>
        private string? emailAddress;

        /// <summary>
        /// The user.
        /// </summary>
        private CoveredPerson? user;

        /// <summary>
        /// The account name.
        /// </summary>
        private string? accountName;

        /// <summary>
        /// The account number.
        /// </summary>
        private string? accountNumber;

        /// <summary>
        /// The account bsb.
        /// </summary>
        private string? accountBsb;

        /// <summary>
        /// The bank name.
        /// </summary>
        private string? bankName;

        /// <summary>
        /// The claim steps.
        /// </summary>
        private readonly List<ClaimStep> claimSteps = new List<ClaimStep>();

        /// <summary>
        /// The question pages.
        /// </summary>
        private readonly List<GenericQuestionSection> questionPages = new List<GenericQuestionSection>();

        /// <summary>
        /// The question answers.
        /// </summary>
        private readonly Dictionary<string, string> questionAnswers = new Dictionary<string, string>();

        /// <summary>
        /// The attachments.
        /// </summary>
        private readonly ObservableCollection<UploadItem> attachments = new ObservableCollection<UploadItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericClaimViewModel" /> class.
        /// </summary>
        /// <param name="membershipApi">The membership API.</param>
        /// <param name="dialogBox">The dialog box.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="errorLogHandler">The error log handler.</param>
        /// <param name="claimQueue">The claim queue.</param>
        /// <param name="claimFlowService">The claim flow service.</param>
        /// <param name="extrasUsageService">The extras usage service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="exceptionLogger">The exception logger of the base flow.</param>
        /// <param name="persistentQueue">The persistent queue.</param>
        /// <param name="jobQueueProcessor">The job queue processor.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="messenger">The messenger.</param>
        public GenericClaimViewModel(System.Lazy<IMembershipApi> membershipApi, System.Lazy<IUserFeedbackService> dialogBox, System.Lazy<IMembershipSession> membershipService, System.Lazy<IExceptionLogger> errorLogHandler, System.Lazy<IClaimQueue> claimQueue, System.Lazy<IClaimFlowService> claimFlowService, System.Lazy<IExtrasUsageService> extrasUsageService, System.Lazy<IAnalyticsService> analyticsService, System.Lazy<INavigationService> navigationService, System.Lazy<IExceptionLogger> exceptionLogger, System.Lazy<IPersistentQueue> persistentQueue, System.Lazy<IJobQueueProcessor> jobQueueProcessor, System.Lazy<IMainThreadDispatcher> mainThreadDispatcher, System.Lazy<IMessenger> messenger)
            : base(claimFlowService, claimQueue, dialogBox, analyticsService, exceptionLogger, persistentQueue, jobQueueProcessor, messenger)
        {
            // Only the services this flow calls itself are kept here; the claim queue, flow
            // service, analytics, persistent queue and job processor go only to the base class,
            // and the separate exceptionLogger also goes to the base while errorLogHandler is used
            // by this class.
            this.membershipApi = membershipApi;
            this.dialogBox = dialogBox;
            this.membershipService = membershipService;
            this.errorLogHandler = errorLogHandler;
            this.extrasUsageService = extrasUsageService;
            this.navigationService = navigationService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;
        }
        /// <inheritdoc/>
        public override ClaimForm? CurrentModality
        {
            get => base.CurrentModality;
            set
            {
                // Setting a form equal by == to the current one returns at once, so the step list,
                // question pages and base value stay exactly as they were.
                if (value == CurrentModality)
                {
                    return;
                }

                // Steps are cleared before the form is stored, so setting a null form leaves an
                // empty step list, while the question pages of the earlier form remain until a
                // non-null form is set.
                this.claimSteps.Clear();
                base.CurrentModality = value;

                if (CurrentModality == null)
                {
                    return;
                }

                // The step order is fixed: attachments, one question step per section, the
                // accident step if the form has one, then payment, review and terms. For example,
                // a form with two question sections and an accident set gives seven steps:
                // Attachments, ClaimQuestions, ClaimQuestions, AccidentThirdPartyQuestion,
                // PaymentDetails, ClaimReviewStep, GenericTermsAndConditions.
                this.claimSteps.Add(ClaimStep.AttachmentsStep);
                // Question pages from an earlier form are always cleared, so a form without
                // questions has no pages.
                this.questionPages.Clear();
                // Each section adds one ClaimQuestions step and one page in the same loop, so the
                // k-th ClaimQuestions step and QuestionPages[k] always refer to the same section.
                if (CurrentModality.HasQuestions)
                {
                    foreach (GenericQuestionSection question in CurrentModality.QuestionSections)
                    {
                        this.claimSteps.Add(ClaimStep.ClaimQuestions);
                        this.questionPages.Add(question);
                    }
                }

                if (CurrentModality.HasAccidentQuestionSet)
                {
                    this.claimSteps.Add(ClaimStep.AccidentThirdPartyQuestion);
                }

                // These three closing steps are added for every non-null form, whatever its
                // questions or accident set.
                this.claimSteps.AddRange(collection: new[]
                {
                    ClaimStep.PaymentDetails,
                    ClaimStep.ClaimReviewStep,
                    ClaimStep.GenericTermsAndConditions
                });

                base.CurrentModality = value;
            }
        }

        /// <summary>
        /// Gets the valid extensions.
        /// </summary>
        /// <value>
        /// The valid extensions.
        /// </value>
        public string[] ValidExtensions => new string[] { ".jpg", ".png", ".pdf", ".jpeg", ".heic", ".dibb", ".tiff" };

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        /// <value>
        /// The attachments.
        /// </value>
        public ObservableCollection<UploadItem> Attachments => this.attachments;

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string? EmailAddress
        {
            get => this.emailAddress;
            set
            {
                // The email is filled from the membership's preferred email by LoadMembership and
                // is sent as the contact address of the request.
                this.SetAndNotify(ref this.emailAddress, value);
            }
        }

        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        /// <value>
        /// The current user.
        /// </value>
        public CoveredPerson? CurrentUser
        {
            get => this.user;
            set
            {
                // The current user is taken from the membership's logged-in person and saved as
                // JSON, so a null user is stored as the JSON text null and restored as null.
                this.SetAndNotify(ref this.user, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        /// <value>
        /// The name of the account.
        /// </value>
        public string? AccountName
        {
            get => this.accountName;
            set
            {
                // LoadBankAccountAsync fills AccountName, AccountNumber, AccountBsb and BankName
                // from the last claim only while the first three are all empty, so values the user
                // has already entered are not replaced.
                this.SetAndNotify(ref this.accountName, value);
            }
        }

        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        /// <value>
        /// The account number.
        /// </value>
        public string? AccountNumber
        {
            get => this.accountNumber;
            set
            {
                this.SetAndNotify(ref this.accountNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the account bsb.
        /// </summary>
        /// <value>
        /// The account bsb.
        /// </value>
        public string? AccountBsb
        {
            get => this.accountBsb;
            set
            {
                this.SetAndNotify(ref this.accountBsb, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the bank.
        /// </summary>
        /// <value>
        /// The name of the bank.
        /// </value>
        public string? BankName
        {
            get => this.bankName;
            set
            {
                // BankName is shown and saved in state but is not part of the bank account sent
                // with the request, which carries only name, number and AccountBsb.
                this.SetAndNotify(ref this.bankName, value);
            }
        }

        /// <summary>
        /// Gets the question pages.
        /// </summary>
        /// <value>
        /// The question pages.
        /// </value>
        public IList<GenericQuestionSection> QuestionPages => this.questionPages;

        /// <summary>
        /// Gets the question answers.
        /// </summary>
        /// <value>
        /// The question answers.
        /// </value>
        public IDictionary<string, string> QuestionAnswers => this.questionAnswers;

        /// <summary>
        /// Gets the upload description.
        /// </summary>
        /// <value>
        /// The upload description.
        /// </value>
        public string? UploadDescription => this.CurrentModality?.UploadDescription;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accident.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is accident; otherwise, <c>false</c>.
        /// </value>
        public bool? IsAccident
        {
            get => this.isAccident;
            set
            {
                // A null IsAccident means no answer yet; the request sends it as false and the
                // confirmation summary shows No for anything but true.
                this.SetAndNotify(ref this.isAccident, value);
            }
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
            set
            {
                // The accident type reaches the request and the summary only as the localized text
                // from GetAccidentTypeInformation, not as the enum value.
                this.SetAndNotify(ref this.accidentType, value);
            }
        }

        /// <summary>
        /// Gets or sets the claim manager details.
        /// </summary>
        /// <value>
        /// The claim manager details.
        /// </value>
        public string? ClaimManagerDetails
        {
            get => this.claimManagerDetails;
            set
            {
                // The claim manager text is sent with the accident answers whenever the form has
                // an accident set, but the summary lists it only when IsAccident is true.
                this.SetAndNotify(ref this.claimManagerDetails, value);
            }
        }

        /// <summary>
        /// Gets the type of the flow.
        /// </summary>
        /// <value>
        /// The type of the flow.
        /// </value>
        public override ClaimFlowType FlowType => ClaimFlowType.Generic;

        /// <summary>
        /// Gets the steps.
        /// </summary>
        /// <value>
        /// The steps.
        /// </value>
        public IEnumerable<ClaimStep> Steps => this.claimSteps;

        /// <summary>
        /// Gets the claim.
        /// </summary>
        /// <value>
        /// The claim.
        /// </value>
        public IClaimFlow ClaimFlow
        {
            // Steps that are handed an IClaimFlow receive this same instance, so they read and
            // write the state this class saves and submits.
            get => this;
            set
            {
            }
        }

        /// <inheritdoc />
        public override void Initialise()
        {
            // IsDirty stays true while the base initialises and membership data is loaded, and is
            // set back to false only at the end of this method.
            this.IsDirty = true;

            base.Initialise();

            // The registration uses this instance as recipient and pairs with the Unregister in
            // OnDeactivated. Only messages with HasCompleteSuffix reload membership, and the
            // reload goes through the main thread dispatcher because it sets bound properties.
            this.messenger.Value.Register<MembershipState>(
                  this,
                  (_, m) =>
                  {
                      if (m.HasCompleteSuffix)
                      {
                          this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.LoadMembership);
                      }
                  });

            // Loads at once for a membership that is already present; LoadMembership returns
            // without change when there is none yet.
            this.LoadMembership();

            // Paired with the removal in OnDeactivated so the handler is attached once per
            // activation.
            this.Attachments.CollectionChanged += this.OnCollectionChanged;

            this.IsDirty = false;
        }

        /// <inheritdoc/>
        public override void RestoreState(Dictionary<string, string> stateData)
        {
            // IsDirty is held true while every saved value is applied, and the finally block
            // clears it even when a value fails to deserialize; the exception itself still leaves
            // this method.
            this.IsDirty = true;
            try
            {
                // ClaimState becomes a copy of the saved data, so a later SaveState updates the
                // same keys. Keys are applied in that dictionary's enumeration order, not in the
                // order of the cases below.
                this.ClaimState = new ConcurrentDictionary<string, string>(stateData);
                foreach (string key in this.ClaimState.Keys)
                {
                    string? value = stateData[key];
                    // Null or empty values are skipped and the property keeps its current value;
                    // an unset IsAccident or AccidentType was saved as an empty string, so it
                    // stays null here.
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    switch (key)
                    {
                        // The JSON-valued keys go through their own helpers, and CurrentUser is
                        // deserialized directly; every other key, such as AccountName or
                        // EmailAddress, is set by property name in the default case.
                        case "CurrentModality":
                            ViewModelJsonExtensions.SetCurrentModality(this, value);
                            break;
                        case "QuestionAnswers":
                            ViewModelJsonExtensions.SetQuestionAnswers(this, value);
                            break;
                        case "Attachments":
                            ViewModelJsonExtensions.ApplyAttachments(this, value);
                            break;
                        case "CurrentUser":
                            this.CurrentUser = JsonConvert.DeserializeObject<CoveredPerson>(value);
                            break;
                        case "QuestionPages":
                            ViewModelJsonExtensions.SetQuestionPages(this, value);
                            break;
                        case "IsAccident":
                            ViewModelJsonExtensions.SetIsAccident(this, value);
                            break;
                        case "AccidentType":
                            ViewModelJsonExtensions.SetAccidentType(this, value);
                            break;
                        default:
                            ViewModelJsonExtensions.SetPropertyValue(this, key, value);
                            break;
                    }
                }
            }
            finally
            {
                this.IsDirty = false;
            }
        }

        /// <inheritdoc/>
        public override async Task SubmitClaimAsync(Action continueWithSuccess)
        {
            // The static lock is shared by every instance, so a submission waits for any running
            // bank-account load and holds the lock through all of its dialogs; a retry from the
            // snackbar calls this method again and takes the lock anew.
            using (await ClaimLock.LockAsync())
            {
                try
                {
                    // Every path below dismisses this wait dialog: after a response, after a null
                    // response, or in the catch block.
                    await this.dialogBox.Value.ShowWaitAsync();

                    GenericClaimRequest claimRequest = this.BuildRequest();
                    // A null result from the base submission means no response was available,
                    // which leads to the takes-longer dialog instead of a result.
                    IRequestTracked? response = await this.SubmitRequestAsync(claimRequest);

                    if (response != null)
                    {
                        // The as cast gives null for a response that is not a ClaimEnvelope, so
                        // such a response is logged here and then gets no result handling below.
                        await this.LogNullResponseAsync(response as ClaimEnvelope);

                        await this.dialogBox.Value.DismissWaitAsync();

                        if (response is ClaimEnvelope genericClaimResponse)
                        {
                            // The raw status carries the claim result used for error messages, and
                            // the raw body carries the header with the claim number used for the
                            // success path.
                            await this.HandleClaimResultAsync(continueWithSuccess, genericClaimResponse.RawClaimResponseStatus, genericClaimResponse.RawClaimResponseBody);
                        }
                    }
                    else
                    {
                        await this.dialogBox.Value.DismissWaitAsync();
                        await this.ShowTakesLongerDialogAsync();
                    }
                }
                catch (Exception exception)
                {
                    // Any failure, including a null form or membership in BuildRequest or a
                    // duplicate question id, ends here: it is logged, the wait dialog closes and a
                    // snackbar offers a retry.
                    await this.errorLogHandler.Value.LogHandledExceptionAsync(exception);
                    await this.dialogBox.Value.DismissWaitAsync();
                    this.dialogBox.Value.ShowSnackBar(AppResources.ClaimSubmissionError, SnackBarStyle.Default, AppResources.ClaimSubmissionRetryButton, () => this.RetrySubmit(continueWithSuccess), false);
                }
            }
        }

        /// <inheritdoc/>
        public long GetTotalAttachmentsSize()
        {
            // Adds the FileSize of every attachment, giving 0 for an empty list; for example,
            // files of sizes 200 and 300 give 500.
            return this.Attachments.Sum(lst => lst.FileSize);
        }

        /// <inheritdoc/>
        public void SaveQuestionAnswers()
        {
            // Answers are persisted by saving the whole claim state, so this call also writes the
            // form, attachments, bank and accident values.
            this.SaveState();
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Undoes both subscriptions made in Initialise before the base deactivates, so no
            // message or collection change reaches an inactive flow.
            this.messenger.Value.Unregister<MembershipState>(this);

            if (this.Attachments != null)
            {
                this.Attachments.CollectionChanged -= this.OnCollectionChanged;
            }

            base.OnDeactivated();
        }

        /// <inheritdoc/>
        protected override void SaveState()
        {
            if (this.ClaimState == null)
            {
                // The state dictionary is created on the first save when RestoreState has not
                // already supplied one.
                _ = (this.ClaimState = new ConcurrentDictionary<string, string>());
            }

            // Keys here match the cases in RestoreState. Complex values are JSON, so a null value
            // becomes the text null and is restored as null; plain strings stay as they are and a
            // null one is skipped on restore; the nullable values use ToString, so true is stored
            // as True and an unset value as an empty string.
            DictionaryExtensions.AddOrUpdateAll(this.ClaimState, new Dictionary<string, string>
            {
                { "CurrentModality", JsonConvert.SerializeObject(this.CurrentModality) },
                { "Attachments", JsonConvert.SerializeObject(this.Attachments) },
                { "AccountName", this.AccountName },
                { "AccountNumber", this.AccountNumber },
                { "AccountBsb", this.AccountBsb },
                { "BankName", this.BankName },
                { "EmailAddress", this.EmailAddress },
                { "CurrentUser", JsonConvert.SerializeObject(this.CurrentUser) },
                { "QuestionPages", JsonConvert.SerializeObject(this.QuestionPages) },
                { "QuestionAnswers", JsonConvert.SerializeObject(this.QuestionAnswers)},
                { "IsAccident", this.IsAccident.ToString() },
                { "AccidentType", this.AccidentType.ToString() },
                { "ClaimManagerDetails", this.ClaimManagerDetails }
            });

            // The base save runs only after this flow's keys have been written into ClaimState.
            base.SaveState();
        }

        /// <summary>
        /// Only a null response, which includes a response of another type after the cast in
        /// SubmitClaimAsync, produces a log entry; a failure while logging is passed to the logger
        /// from the catch block.
        /// </summary>
        private async Task LogNullResponseAsync(ClaimEnvelope? response)
        {
            try
            {
                if (response == null)
                {
                    await this.errorLogHandler.Value.LogHandledExceptionAsync(new Exception("The claim submission returned an unexpected response."));
                }
            }
            catch (Exception exception)
            {
                await this.errorLogHandler.Value.LogHandledExceptionAsync(exception);
            }
        }

        private async Task HandleClaimResultAsync(Action continueWithSuccess, ClaimResponse2? claimResponse, ClaimHeader? claimHeader)
        {
            // The saved claim is discarded before the outcome is examined, so both an accepted and
            // a rejected claim drop the stored copy.
            await this.DiscardSavedClaimAsync();

            // A non-null header means success: the summary page opens with the confirmation
            // details, cached extras usage is invalidated for paid suffixes, and the success
            // callback runs last.
            if (claimHeader != null)
            {
                ClaimSubmission confDetails = this.BuildConfirmationDetails(claimHeader.ClaimNumber);
                this.navigationService.Value.NavigateTo("ClaimSummary", confDetails);

                await this.InvalidateClaimCacheAsync(claimHeader);

                continueWithSuccess?.Invoke();
                return;
            }

            // The claim result is mapped to a title and message; when either is empty a generic
            // error snackbar with retry is shown, otherwise a message dialog whose OK action
            // closes the stored claim.
            ClaimErrorMessages.GetErrorMessages(claimResponse?.ClaimResult, out string title, out string message);
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message))
            {
                this.dialogBox.Value.ShowSnackBar(
                  AppResources.ClaimSubmissionError,
                  SnackBarStyle.Default,
                  AppResources.ClaimSubmissionRetryButton,
                   () => this.RetrySubmit(continueWithSuccess),
                   false);
                return;
            }

            await this.dialogBox.Value.ShowMessage(title, message, AppResources.OkButton, this.CloseStoredClaim);
        }

        /// <summary>
        /// Being async void lets this method serve as the Action given to the snackbar retry
        /// button.
        /// </summary>
        private async void RetrySubmit(Action continueWithSuccess)
        {
            await this.SubmitClaimAsync(continueWithSuccess);
        }

        private void LoadMembership()
        {
            // Without a membership nothing changes, so email, user and bank details keep their
            // values until a later MembershipState message arrives.
            if (this.membershipService?.Value.Membership == null)
            {
                return;
            }

            this.EmailAddress = this.membershipService.Value.PreferredEmailDetail;
            this.CurrentUser = this.membershipService.Value.Membership.LoggedInPerson;
            // The bank-account load runs on the thread pool and is not awaited; it catches and
            // logs its own exceptions.
            _ = Task.Run(this.LoadBankAccountAsync);
        }

        private async Task LoadBankAccountAsync()
        {
            using (await ClaimLock.LockAsync())
            {
                try
                {
                    // The membership is read again inside the lock because it may have changed
                    // while this load waited for a submission to finish.
                    MembershipInfo? membership = this.membershipService.Value.Membership;
                    if (membership == null)
                    {
                        return;
                    }

                    // A missing membership id or suffix is sent as 0, and the call cannot be
                    // cancelled.
                    BankAccountDetails? last = await this.membershipApi.Value.LastAncillaryClaimBankAsync(membership.MembershipId ?? 0, membership.MembershipSuffix ?? 0, CancellationToken.None);

                    // The bank fields are bound properties, so they are assigned on the main
                    // thread.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        // BankName is left out of this check, so only an empty name, BSB and
                        // number allow the prefill.
                        bool hasNoBankAccount = string.IsNullOrEmpty(this.AccountName) && string.IsNullOrEmpty(this.AccountBsb) && string.IsNullOrEmpty(this.AccountNumber);
                        if (last != null && hasNoBankAccount)
                        {
                            this.AccountName = last.AccountName;
                            this.AccountNumber = last.AccountNumber;
                            // BankName joins the pascal-cased institution name, a space and the
                            // pascal-cased branch name; a null branch adds nothing after the
                            // space, because string.Concat treats null as empty, and an empty
                            // institution name gives an empty BankName whatever the branch.
                            this.BankName = !string.IsNullOrEmpty(last.FinancialInstitutionName)
                                ? string.Concat(
                                    StringExtensions.ToPascalCase(last.FinancialInstitutionName, false),
                                    " ",
                                    last.BranchName == null ? null : StringExtensions.ToPascalCase(last.BranchName, false))
                                : string.Empty;
                            this.AccountBsb = last.BsbNumber;
                        }
                    });
                }
                catch (Exception otherException)
                {
                    await this.errorLogHandler.Value.LogHandledExceptionAsync(otherException);
                }
            }
        }

        private GenericClaimRequest BuildRequest()
        {
            // Membership and CurrentModality must be set before submission; the null-forgiving
            // operators let a missing one throw, which SubmitClaimAsync catches. Title and
            // ModalityTitle both carry the form name, and PostedFiles is a copy of the attachments
            // at this moment.
            return new GenericClaimRequest
            {
                LoggedInSuffix = this.membershipService.Value.Membership!.MembershipSuffix ?? 0,
                ModalityId = CurrentModality!.ModalityId,
                ContactEmailAddress = EmailAddress,
                ModalityTitle = CurrentModality.Name,
                Title = CurrentModality.Name,
                QuestionSections = this.QuestionPages,
                PostedFiles = this.Attachments.ToList(),
                AccidentAnswers = this.SetAccidentAnswers(),
                AnswersSections = this.SetAnswerSection(),
                BankAccount = this.SetUserBankAccount()
            };
        }

        private AccidentDetails? SetAccidentAnswers()
        {
            // A form without an accident question set sends no accident answers at all, rather
            // than an empty object.
            if (!this.CurrentModality!.HasAccidentQuestionSet)
            {
                return null;
            }

            return new AccidentDetails
            {
                AccidentClaimManager = this.ClaimManagerDetails,
                AccidentType = this.GetAccidentTypeInformation(),
                IsAccident = this.IsAccident!.GetValueOrDefault(defaultValue: false)
            };
        }

        private List<SectionAnswers> SetAnswerSection()
        {
            // A form without questions sends an empty list, never null.
            if (!this.CurrentModality!.HasQuestions)
            {
                return new List<SectionAnswers>();
            }

            var answers = new List<SectionAnswers>();

            // Every question on every page gets an entry in its section, and an unanswered one is
            // sent as an empty string. Two questions with the same id in one section make
            // Dictionary.Add throw, which ends in SubmitClaimAsync's catch.
            foreach (GenericQuestionSection question in this.QuestionPages)
            {
                var section = new SectionAnswers
                {
                    SectionId = question.Id,
                    Answers = new Dictionary<string, string>()
                };

                foreach (ClaimQuestion2 questionDetail in question.Questions)
                {
                    if (!this.QuestionAnswers.TryGetValue(questionDetail.Id, out string? answer))
                    {
                        section.Answers.Add(questionDetail.Id, string.Empty);
                        continue;
                    }

                    if (questionDetail.Type != GenericClaimQuestionType.List)
                    {
                        section.Answers.Add(questionDetail.Id, answer);
                        continue;
                    }

                    // List options are one string split on the <:SUFFIX marker, with empty parts
                    // dropped. An answer that matches no option is sent with the <:CUSTOMER>
                    // prefix; for example, options A<:SUFFIXB with answer C give <:CUSTOMER>C,
                    // while answer B is sent as B.
                    string[]? options = (questionDetail.Options ?? string.Empty).Split(new[] { "<:SUFFIX" }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                    answer = (!options.Contains(answer)) ? "<:CUSTOMER>" + answer : answer;
                    section.Answers.Add(questionDetail.Id, answer);
                }

                answers.Add(section);
            }

            return answers;
        }

        private BankAccountDetails SetUserBankAccount()
        {
            // Only name, number and BSB are sent; BankName is not part of the request.
            return new BankAccountDetails
            {
                AccountName = this.AccountName,
                AccountNumber = this.AccountNumber,
                BsbNumber = this.AccountBsb
            };
        }

        private ClaimSubmission BuildConfirmationDetails(string claimNumber)
        {
            // The confirmation lists the attachments by display name and carries the returned
            // claim number and the form name.
            var attachmentsDisplayNames = this.Attachments.Select(a => a.DisplayName).ToList();
            ClaimSubmission confirmationDetails = new ClaimSubmission(attachmentsDisplayNames)
            {
                ReferenceNumber = claimNumber,
                ServiceTitle = this.CurrentModality!.Name
            };

            Dictionary<string, List<KeyValuePair<string, string>>> details = new Dictionary<string, List<KeyValuePair<string, string>>>();
            List<KeyValuePair<string, string>> claimDetails = new List<KeyValuePair<string, string>>();
            // The injury summary comes before the question answers, and the claim details group is
            // added only when at least one of them has an entry.
            claimDetails.AddRange(this.GetInjurySummaryForConfirmation());
            claimDetails.AddRange(this.GetGenericClaimAnswers());

            if (claimDetails.Any())
            {
                details.Add(AppResources.ClaimDetailsHeader, claimDetails);
            }

            // The bank account group is always added, even when its values are null or empty.
            details.Add(AppResources.ClaimStep4BankAccountHeader2, new List<KeyValuePair<string, string>>
            {
                 new KeyValuePair<string, string>(AppResources.ClaimScreenBankAccountName, this.AccountName),
                 new KeyValuePair<string, string>(AppResources.ClaimScreenBSB, this.AccountBsb),
                 new KeyValuePair<string, string>(AppResources.ClaimScreenBankAccountNumber, this.AccountNumber)
            });

            confirmationDetails.ClaimDetails = details;

            return confirmationDetails;
        }

        private IEnumerable<KeyValuePair<string, string>> GetGenericClaimAnswers()
        {
            // Unlike the request, the summary leaves out unanswered and empty answers and labels
            // each answer with the question's Summary, or with the question text when Summary is
            // null.
            if (!this.CurrentModality!.HasQuestions)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            List<KeyValuePair<string, string>> answers = new List<KeyValuePair<string, string>>();
            foreach (GenericQuestionSection question in this.QuestionPages)
            {
                foreach (ClaimQuestion2 questionDetail in question.Questions)
                {
                    string? value = this.TryParseQuestionAnswer(questionDetail);
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    answers.Add(new KeyValuePair<string, string>(questionDetail.Summary ?? questionDetail.Question, value));
                }
            }

            return answers;
        }

        /// <summary>
        /// Trys the parse question answer.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <returns>the corresponding string representation of the answer to the question.</returns>
        private string? TryParseQuestionAnswer(ClaimQuestion2 question)
        {
            // A question with no stored answer returns null, which GetGenericClaimAnswers skips.
            if (!this.QuestionAnswers.TryGetValue(question.Id, out string? answer))
            {
                return answer;
            }

            switch (question.Type)
            {
                case GenericClaimQuestionType.List:
                    // List answers get the same option split and <:CUSTOMER> prefix as the
                    // request, so the summary shows the prefixed text for a custom answer.
                    string[]? options = (question.Options ?? string.Empty).Split(new[] { "<:SUFFIX" }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                    answer = (!options.Contains(answer)) ? "<:CUSTOMER>" + answer : answer;
                    break;
                case GenericClaimQuestionType.Bool:
                    // bool.TryParse ignores case, so true and True both show as Yes; an answer
                    // that does not parse is shown unchanged, and other question types pass
                    // through as stored.
                    if (bool.TryParse(answer, out bool result))
                    {
                        answer = result ? AppResources.Yes : AppResources.No;
                    }

                    break;
            }

            return answer;
        }

        private IEnumerable<KeyValuePair<string, string>> GetInjurySummaryForConfirmation()
        {
            if (!this.CurrentModality!.HasAccidentQuestionSet)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            // The first entry is always present for a form with an accident set and shows No for a
            // null or false IsAccident.
            List<KeyValuePair<string, string>> answers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AppResources.ClaimReviewInjuryTitle, (this.IsAccident == true) ? AppResources.Yes : AppResources.No)
            };

            // The accident type and claim manager rows are added only for a confirmed accident.
            if (this.IsAccident == true)
            {
                answers.AddRange(new[]
                {
                    new KeyValuePair<string, string>(AppResources.AccidentTypeTitle, this.GetAccidentTypeInformation()),
                    new KeyValuePair<string, string>(AppResources.ClaimReviewThirdPartyManagerHeader, this.ClaimManagerDetails),
                });
            }

            return answers;
        }

        private string GetAccidentTypeInformation()
        {
            // A null accident type, or a value not handled by the switch, gives an empty string
            // rather than null.
            if (!(this.AccidentType != null))
            {
                return string.Empty;
            }

            var accidentType = this.AccidentType;
            var answer = string.Empty;

            if (accidentType.HasValue)
            {
                var value = accidentType.GetValueOrDefault();
                switch (value)
                {
                    case global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.CommonLaw:
                        return AppResources.AccidentTypeCommonLawOption;
                    case global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.MedicalNegligence:
                        return AppResources.AccidentTypeMedicalNegligenceOption;
                    case global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.ProductLiability:
                        return AppResources.AccidentTypeProductLiabilityOption;
                    case global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.PublicLiability:
                        return AppResources.AccidentTypePublicLiabilityOption;
                    case global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.WorkCover:
                        return AppResources.AccidentTypeWorkCoverOption;
                    case global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.CompulsoryThirdParty:
                        return AppResources.AccidentTypeCTPOption;
                }

                return answer;
            }

            return answer;
        }

        private async Task InvalidateClaimCacheAsync(ClaimHeader? claimHeader)
        {
            // A missing or empty item list skips invalidation entirely.
            if (claimHeader?.Items == null || claimHeader.Items.Length == 0)
            {
                return;
            }

            // Only items with a benefit paid above zero count, with a null amount taken as zero,
            // and each suffix appears once. For example, items of suffix 1 paid 50, suffix 1 paid
            // 20 and suffix 2 with no amount give the single suffix 1; when no item is paid, an
            // empty sequence is still passed on.
            IEnumerable<int> suffixes = claimHeader.Items.Where(a => a.BenefitPaid.GetValueOrDefault(decimal.Zero) > decimal.Zero).Select(a => a.Suffix).Distinct();
            await this.extrasUsageService.Value.InvalidateAsync(suffixes);
        }
    }
}
