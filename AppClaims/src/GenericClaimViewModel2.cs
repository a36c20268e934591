/*
 * Runs a generic claim flow. Setting a modality rebuilds the ordered step list and question pages.
 * Answers, attachments, bank and accident details sit in fields whose setters go through
 * SetAndSave, and SaveState and RestoreState write and read them under fixed string keys in
 * ClaimData. Initialise fills the member's email and person, then prefills bank details on a
 * background task; refresh messages repeat this on the main thread. Submission builds a
 * GenericClaimRequest from the current state, sends it with a timeout, and ends in a result
 * screen, an outcome dialog or slow-submission handling, sharing one static async lock with the
 * bank lookup.
 */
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
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// A single instance plays every role in the flow (step, host, serializer, submitter, details
    /// provider), which is why ClaimFlow hands back the instance itself.
    /// </summary>
    internal sealed class GenericClaimViewModel2 : ClaimFlowBase2, IAccidentStep, IClaimFlowHost, IClaimAttachmentHandler, IClaimFlowSerializer, IClaimFlowSubmitter, ClaimSession, IClaimDetailsProvider
    {
        /// <summary>
        /// Static, so every instance of this class shares one lock: a bank lookup in any instance
        /// and a submission in any other run one at a time.
        /// </summary>
        private static readonly AsyncLockProvider _asyncLock = new AsyncLockProvider();

        private readonly Lazy<IMembershipApi> _membershipApiLazy;
        private readonly Lazy<IExtendedDialogService> _alertService;
        private readonly Lazy<ILoggingService> _loggingServiceLazy;
        private readonly Lazy<MembershipService> _sessionClientLazy;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        private readonly Lazy<IExtrasUsageService> _extrasUsageService;
        private readonly Lazy<NavigationService> _navigationService;
        private readonly Lazy<ISharedMessenger> _sharedMessengerLazy;

        /// <summary>
        /// Rebuilt from scratch by the CurrentModality setter; each ClaimQuestions entry here is
        /// matched, in order, by one page in _questionPages.
        /// </summary>
        private readonly List<ClaimStep> _steps = new List<ClaimStep>();
        private readonly List<PageDefinition> _questionPages = new List<PageDefinition>();
        /// <summary>
        /// Keyed by question id. An unanswered question is sent as an empty string in the request
        /// and is left out of the result-screen summary.
        /// </summary>
        private readonly Dictionary<string, string> _questionAnswers = new Dictionary<string, string>();

        private readonly ObservableCollection<AttachmentItem> _attachments = new ObservableCollection<AttachmentItem>();

        private bool? _isAccident;
        private AccidentType? _accidentType;
        private string _claimManagerDetails;

        private string _emailAddress;
        private CoveredPerson _currentUser;

        private string _accountName;
        private string _accountNumber;
        private string _accountBsb;
        private string _bankName;

        /// <summary>
        /// Two logging services arrive: loggingServiceLazy is kept for this class's own logging,
        /// while loggingServiceLazy2 goes only to the base. Because everything is Lazy, no service
        /// is resolved until its Value is first read.
        /// </summary>
        public GenericClaimViewModel2(
            Lazy<IMembershipApi> membershipApiLazy,
            Lazy<IExtendedDialogService> alertService,
            Lazy<MembershipService> sessionClientLazy,
            Lazy<ILoggingService> loggingServiceLazy,
            Lazy<IClaimUploadQueue> uploadQueueLazy,
            Lazy<ClaimFlowContext> claimFlowContextLazy,
            Lazy<IExtrasUsageService> extrasUsageServiceLazy,
            Lazy<IAnalyticsTracker> analyticsTrackerLazy,
            Lazy<NavigationService> navigationServiceLazy,
            Lazy<ILoggingService> loggingServiceLazy2,
            Lazy<IJobQueue> jobQueueLazy,
            Lazy<IJobQueueProcessor> jobQueueProcessorLazy,
            Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy,
            Lazy<ISharedMessenger> sharedMessengerLazy)
            : base(claimFlowContextLazy, uploadQueueLazy, alertService, analyticsTrackerLazy, loggingServiceLazy2, jobQueueLazy, jobQueueProcessorLazy, sharedMessengerLazy)
        {
            _membershipApiLazy = membershipApiLazy;
            _alertService = alertService;
            _sessionClientLazy = sessionClientLazy;
            _loggingServiceLazy = loggingServiceLazy;
            _extrasUsageService = extrasUsageServiceLazy;
            _navigationService = navigationServiceLazy;
            _mainThreadDispatcher = mainThreadDispatcherLazy;
            _sharedMessengerLazy = sharedMessengerLazy;
        }

        /// <inheritdoc/>
        public override ClaimModality CurrentModality
        {
            get => base.CurrentModality;

            set
            {
                // Assigning the modality already set returns here, so the step list, question
                // pages and any progress built on them are kept.
                if (value == CurrentModality)
                {
                    return;
                }

                // Steps are cleared before the new modality is stored, so a null modality leaves
                // an empty step list.
                _steps.Clear();
                base.CurrentModality = value;

                if (CurrentModality == null)
                {
                    return;
                }

                // Attachments is always the first step. A modality with two question sections and
                // an accident set yields seven steps: Attachments, ClaimQuestions, ClaimQuestions,
                // AccidentThirdPartyQuestion, PaymentDetails, ClaimReviewStep,
                // GenericTermsAndConditions.
                _steps.Add(ClaimStep.AttachmentsStep);

                // Add each dynamic question set; pages of an earlier modality are always cleared.
                _questionPages.Clear();
                if (CurrentModality.HasQuestions)
                {
                    foreach (var questionSection in CurrentModality.QuestionSections)
                    {
                        _steps.Add(ClaimStep.ClaimQuestions);
                        _questionPages.Add(questionSection);
                    }
                }

                if (CurrentModality.HasAccidentQuestionSet)
                {
                    _steps.Add(ClaimStep.AccidentThirdPartyQuestion);
                }

                _steps.AddRange(new[]
                {
                    ClaimStep.PaymentDetails,
                    ClaimStep.ClaimReviewStep,
                    ClaimStep.GenericTermsAndConditions
                });

                base.CurrentModality = value;
            }
        }

        /// <summary>
        /// Each read builds a fresh array of seven resource strings, so changes to the array do not
        /// carry over to the next read.
        /// </summary>
        public string[] ValidExtensions => new[]
        {
            ResourceStrings.GetString(59787),
            ResourceStrings.GetString(59802),
            ResourceStrings.GetString(59807),
            ResourceStrings.GetString(59811),
            ResourceStrings.GetString(60003),
            ResourceStrings.GetString(60004),
            ResourceStrings.GetString(60008)
        };

        public ObservableCollection<AttachmentItem> Attachments => _attachments;

        /// <summary>
        /// This setter and every persisted field below go through SetAndSave, which is the path
        /// SuppressSave affects during Initialise and RestoreState.
        /// </summary>
        public string EmailAddress
        {
            get => _emailAddress;
            set => SetAndSave(ref _emailAddress, value);
        }

        public CoveredPerson CurrentUser
        {
            get => _currentUser;
            set => SetAndSave(ref _currentUser, value);
        }

        public string AccountName
        {
            get => _accountName;
            set => SetAndSave(ref _accountName, value);
        }

        public string AccountNumber
        {
            get => _accountNumber;
            set => SetAndSave(ref _accountNumber, value);
        }

        public string AccountBsb
        {
            get => _accountBsb;
            set => SetAndSave(ref _accountBsb, value);
        }

        public string BankName
        {
            get => _bankName;
            set => SetAndSave(ref _bankName, value);
        }

        /// <summary>
        /// Returns the backing list itself, not a copy, so changes made through it are what
        /// GetClaimRequest, the summary builders and SaveState read.
        /// </summary>
        public IList<PageDefinition> QuestionPages => _questionPages;

        public IDictionary<string, string> QuestionAnswers => _questionAnswers;

        public string UploadDescription => CurrentModality?.UploadDescription;

        public bool? IsAccident
        {
            get => _isAccident;
            set => SetAndSave(ref _isAccident, value);
        }

        public AccidentType? AccidentType
        {
            get => _accidentType;
            set => SetAndSave(ref _accidentType, value);
        }

        public string ClaimManagerDetails
        {
            get => _claimManagerDetails;
            set => SetAndSave(ref _claimManagerDetails, value);
        }

        /// <summary>The type of this flow.</summary>
        public override ClaimFlowType FlowType => ClaimFlowType.Generic;

        /// <inheritdoc/>
        public IEnumerable<ClaimStep> Steps => _steps;

        /// <summary>
        /// Always returns this instance; assignments are ignored.
        /// </summary>
        public IClaimFlow ClaimFlow
        {
            get => this;
            set {}
        }

        /// <summary>
        /// Order matters here: SuppressSave covers the base setup and the synchronous email and
        /// user assignments. Attachment changes are hooked only at the end, so loading does not
        /// raise OnClaimDataChanged. The bank prefill runs on a separate task and may finish after
        /// SuppressSave is back to false.
        /// </summary>
        public override void Initialise()
        {
            SuppressSave = true;

            base.Initialise();

            // Registered against this instance and removed in OnDeactivated, which keeps refreshes
            // from reaching a deactivated flow.
            _sharedMessengerLazy.Value.Register<RefreshRequestedMessage>(this, OnRefreshRequested);

            LoadUserDetails();

            Attachments.CollectionChanged += OnClaimDataChanged;
            SuppressSave = false;
        }

        public override void RestoreState(Dictionary<string, string> pageState)
        {
            SuppressSave = true;

            try
            {
                // ClaimData becomes a copy of the incoming state, so keys this class does not
                // handle are carried along unchanged.
                ClaimData = new ConcurrentDictionary<string, string>(pageState);

                foreach (var key in ClaimData.Keys)
                {
                    var value = pageState[key];
                    // A null or empty value is skipped, so the matching property keeps whatever it
                    // held before restore. For example, a null IsAccident is saved as an empty
                    // string and is never parsed.
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    switch (key)
                    {
                        case "CurrentModality":
                            // Assigns the base property directly and bypasses this class's setter.
                            // The step list is therefore not rebuilt here, and question pages come
                            // from the QuestionPages entry instead.
                            base.CurrentModality = JsonConvert.DeserializeObject<ClaimModality>(value);
                            break;
                        case "Attachments":
                            ClaimFieldApplier.RestoreAttachments(this, value);
                            break;
                        case "AccountName":
                            AccountName = value;
                            break;
                        case "AccountNumber":
                            AccountNumber = value;
                            break;
                        case "AccountBsb":
                            AccountBsb = value;
                            break;
                        case "BankName":
                            BankName = value;
                            break;
                        case "EmailAddress":
                            EmailAddress = value;
                            break;
                        case "CurrentUser":
                            CurrentUser = JsonConvert.DeserializeObject<CoveredPerson>(value);
                            break;
                        case "QuestionPages":
                            ClaimFieldApplier.RestoreQuestionPages(this, value);
                            break;
                        case "QuestionAnswers":
                            // Answers are merged into the existing dictionary: matching ids are
                            // overwritten and other ids are kept.
                            var answers = JsonConvert.DeserializeObject<Dictionary<string, string>>(value);

                            foreach (var answer in answers)
                            {
                                QuestionAnswers[answer.Key] = answer.Value;
                            }

                            break;
                        case "IsAccident":
                            // SaveState writes the value with ToString, so "True" or "False"
                            // round-trips here; an unparsable value leaves IsAccident unchanged.
                            if (bool.TryParse(value, out var boolVal))
                            {
                                IsAccident = boolVal;
                            }

                            break;
                        case "AccidentType":
                            // The enum was saved by name (for example "WorkCover"), which this
                            // parses back; an unknown name leaves AccidentType as it was.
                            if (Enum.TryParse(typeof(AccidentType), value, out var enumVal))
                            {
                                AccidentType = (AccidentType)enumVal;
                            }

                            break;
                        case "ClaimManagerDetails":
                            ClaimManagerDetails = value;
                            break;
                        default:
                            // Any key not listed above is passed as its raw string to
                            // ClaimFieldApplier.RestoreProperty.
                            ClaimFieldApplier.RestoreProperty(this, key, value);
                            break;
                    }
                }
            }
            finally
            {
                // Runs even when deserialization throws, so saving resumes; the exception still
                // propagates to the caller.
                SuppressSave = false;
            }
        }

        /// <inheritdoc />
        public override async Task SubmitClaimAsync(Action onClaimSubmitted)
        {
            // The lock is held for the whole submission, including dialogs and navigation, so a
            // bank lookup started meanwhile waits until it finishes.
            using (await _asyncLock.LockAsync())
            {
                try
                {
                    // The wait indicator is shown before the request is built. A failure in
                    // GetClaimRequest, such as a missing membership or modality, therefore lands
                    // in the catch block, which dismisses the indicator.
                    await _alertService.Value.ShowWaitAsync();

                    var claimRequest = GetClaimRequest();

                    // A null result is treated as a slow submission rather than an error.
                    var response = await SubmitWithTimeoutAsync(claimRequest);

                    if (response != null)
                    {
                        // This runs before the type check, so a non-null response that is not a
                        // ClaimEnvelope is logged as missing and then gets no result screen.
                        await LogMissingResponseAsync(response as ClaimEnvelope);
                        // Dismissed before any result screen or dialog appears, so the two never
                        // overlap.
                        await _alertService.Value.DismissWaitAsync();

                        if (response is ClaimEnvelope claimResponse)
                        {
                            await ShowClaimApiResult(
                                onClaimSubmitted,
                                claimResponse.RawClaimResponseStatus,
                                claimResponse.RawClaimResponseBody);
                        }
                    }
                    else
                    {
                        await _alertService.Value.DismissWaitAsync();
                        await HandleSlowSubmissionAsync();
                    }
                }
                catch (Exception exception)
                {
                    // Any failure is logged, the wait indicator is dismissed and a generic network
                    // error is shown.
                    await _loggingServiceLazy.Value.LogHandledExceptionAsync(exception);
                    await _alertService.Value.DismissWaitAsync();

                    // ShowMessage is called through the IDialogService interface that the service
                    // implements.
                    IDialogService dialogService = _alertService.Value;
                    await dialogService.ShowMessage(
                        AppResources.NetworkErrorDescription,
                        AppResources.NetworkErrorTitle,
                        AppResources.OkButton,
                        null);
                }
            }
        }

        public long GetTotalAttachmentsSize()
        {
            // Sums file sizes as long; an empty collection gives 0.
            return Attachments.Sum(att => att.FileSize);
        }

        /// <summary>Save state wrapped in state container.</summary>
        public void SaveQuestionAnswers()
        {
            // Saves the entire claim state, not only the answers.
            SaveState();
        }

        /// <summary>
        /// Undoes the two subscriptions made in Initialise, so refresh messages and attachment
        /// changes stop reaching this instance.
        /// </summary>
        protected override void OnDeactivated()
        {
            _sharedMessengerLazy.Value.Unregister<RefreshRequestedMessage>(this);

            if (Attachments != null)
            {
                Attachments.CollectionChanged -= OnClaimDataChanged;
            }

            base.OnDeactivated();
        }

        protected override void SaveState()
        {
            // Created on demand, so a save before any restore still has a dictionary to write to.
            if (ClaimData == null)
            {
                ClaimData = new ConcurrentDictionary<string, string>();
            }

            // Each key matches a case in RestoreState. Objects and collections are stored as JSON,
            // while nullable values use ToString, which gives an empty string when unset. The base
            // save runs after ClaimData is filled.
            DictionaryExtensions.CopyToConcurrent(ClaimData, new Dictionary<string, string>
            {
                { "CurrentModality", JsonConvert.SerializeObject(CurrentModality) },
                { "Attachments", JsonConvert.SerializeObject(Attachments) },
                { "AccountName", AccountName },
                { "AccountNumber", AccountNumber },
                { "AccountBsb", AccountBsb },
                { "BankName", BankName },
                { "EmailAddress", EmailAddress },
                { "CurrentUser", JsonConvert.SerializeObject(CurrentUser) },
                { "QuestionPages", JsonConvert.SerializeObject(QuestionPages) },
                { "QuestionAnswers", JsonConvert.SerializeObject(QuestionAnswers) },
                { "IsAccident", IsAccident.ToString() },
                { "AccidentType", AccidentType.ToString() },
                { "ClaimManagerDetails", ClaimManagerDetails }
            });

            base.SaveState();
        }

        private async Task LogMissingResponseAsync(ClaimEnvelope claimResponse)
        {
            try
            {
                // Logs only when the response is not a ClaimEnvelope; failures while logging are
                // caught and logged again, so they never reach the submission.
                if (claimResponse == null)
                {
                    await _loggingServiceLazy.Value.LogHandledExceptionAsync(new Exception(ResourceStrings.GetString(61636)));
                }
            }
            catch (Exception exception)
            {
                await _loggingServiceLazy.Value.LogHandledExceptionAsync(exception);
            }
        }

        private void OnRefreshRequested(object sender, RefreshRequestedMessage message)
        {
            // Reloading happens only when the message asks for it. The dispatch is not awaited, so
            // this handler returns at once.
            if (message.IsRefreshRequired)
            {
                _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(LoadUserDetails);
            }
        }

        private void LoadUserDetails()
        {
            // Each link may be null. If there is no membership, nothing is assigned and no bank
            // lookup starts.
            if (_sessionClientLazy?.Value?.Membership == null)
            {
                return;
            }

            EmailAddress = _sessionClientLazy.Value.PreferredEmailDetail;
            CurrentUser = _sessionClientLazy.Value.Membership.LoggedInPerson;

            // Started without awaiting, so Initialise and refreshes return before bank details
            // arrive; errors are logged inside LoadBankInformationAsync.
            Task.Run(() => LoadBankInformationAsync());
        }

        private async Task LoadBankInformationAsync()
        {
            using (await _asyncLock.LockAsync())
            {
                try
                {
                    // Membership is read again under the lock, because it may have changed since
                    // LoadUserDetails checked it.
                    var details = _sessionClientLazy.Value.Membership;
                    if (details == null)
                    {
                        return;
                    }

                    // A missing membership id or suffix is sent as 0.
                    var lastBankAccountUsed = await _membershipApiLazy.Value.LastAncillaryClaimBankAsync(
                        details.MembershipId ?? 0,
                        details.MembershipSuffix ?? 0,
                        CancellationToken.None);

                    // Prefill happens only when name, BSB and number are all blank, so values the
                    // user typed or RestoreState loaded are never overwritten.
                    if (string.IsNullOrEmpty(AccountName) && string.IsNullOrEmpty(AccountBsb) && string.IsNullOrEmpty(AccountNumber))
                    {
                        if (lastBankAccountUsed != null)
                        {
                            AccountName = lastBankAccountUsed.AccountName;
                            AccountNumber = lastBankAccountUsed.AccountNumber;

                            // The institution and branch names each pass through
                            // ToPascalCase(false) and are joined with one space; an empty
                            // institution name gives an empty BankName whatever the branch.
                            BankName = !string.IsNullOrEmpty(lastBankAccountUsed.FinancialInstitutionName) ?
                                       lastBankAccountUsed.FinancialInstitutionName?.ToPascalCase(false) +
                                       ' ' + lastBankAccountUsed.BranchName?.ToPascalCase(false) : string.Empty;

                            AccountBsb = lastBankAccountUsed.BsbNumber;
                        }
                    }
                }
                catch (Exception ex)
                {
                    await _loggingServiceLazy.Value.LogHandledExceptionAsync(ex);
                }
            }
        }

        private async Task ShowClaimApiResult(Action onClaimSubmitted, ClaimResponse2 responseStatus, ClaimHeader claimDetail)
        {
            // The saved claim is discarded on every server result, whether it succeeded or was
            // rejected.
            await DiscardSavedClaimAsync();

            // Claim details mean success: the result screen opens, usage caches are invalidated,
            // and then the callback runs.
            if (claimDetail != null)
            {
                var claimRef = GetClaimScreenNavigationModel(claimDetail.ClaimNumber);

                _navigationService.Value.NavigateTo(ResourceStrings.GetString(62021), claimRef);

                await InvalidateExtrasUsageAsync(claimDetail);

                onClaimSubmitted?.Invoke();
            }
            else
            {
                // A null status passes null to GetTitleAndBody. If either text comes back empty,
                // the generic network error is shown and CloseClaim is not attached.
                ClaimResultMessages.GetTitleAndBody(responseStatus?.ClaimResult, out var alertTitle, out var alertBody);

                IDialogService dialogService = _alertService.Value;

                if (string.IsNullOrEmpty(alertTitle) || string.IsNullOrEmpty(alertBody))
                {
                    await dialogService.ShowMessage(
                        AppResources.NetworkErrorDescription,
                        AppResources.NetworkErrorTitle,
                        AppResources.OkButton,
                        null);
                }
                else
                {
                    await dialogService.ShowMessage(
                        alertTitle,
                        alertBody,
                        AppResources.OkButton,
                        CloseClaim);
                }
            }
        }

        private GenericClaimRequest GetClaimRequest()
        {
            // Both ModalityTitle and Title carry the modality name. Attachments are copied into a
            // new list, so later collection changes do not alter the request.
            return new GenericClaimRequest
            {
                LoggedInSuffix = _sessionClientLazy.Value.Membership.MembershipSuffix ?? 0,
                ModalityId = CurrentModality.ModalityId,
                ContactEmailAddress = EmailAddress,
                ModalityTitle = CurrentModality.Name,
                Title = CurrentModality.Name,
                QuestionSections = QuestionPages,
                PostedFiles = Attachments.ToList(),
                AccidentAnswers = GetAccidentQuestionSet(),
                AnswersSections = GetAnswerPagesForClaimRequest(),
                BankAccount = GetBankAccountForClaimRequest()
            };
        }

        /// <summary> Gets the accident question set or null if it has not been filled out. </summary>
        private AccidentAnswers GetAccidentQuestionSet()
        {
            // Whether null is returned depends only on the modality. When it has an accident set,
            // an unset IsAccident is sent as false and an unset AccidentType as an empty string.
            if (!CurrentModality.HasAccidentQuestionSet)
            {
                return null;
            }

            return new AccidentAnswers
            {
                AccidentClaimManager = ClaimManagerDetails,
                AccidentType = GetAccidentTypeString(),
                IsAccident = IsAccident.GetValueOrDefault()
            };
        }

        private List<AnswerSection> GetAnswerPagesForClaimRequest()
        {
            if (!CurrentModality.HasQuestions)
            {
                return new List<AnswerSection>();
            }

            var answersSections = new List<AnswerSection>();

            // Produces one AnswerSection per page, in page order. Every question gets an entry, so
            // question ids must be unique within a section: Dictionary.Add throws on a repeat.
            foreach (var section in QuestionPages)
            {
                var answersSection = new AnswerSection
                {
                    SectionId = section.Id,
                    Answers = new Dictionary<string, string>()
                };

                foreach (var question in section.Questions)
                {
                    if (!QuestionAnswers.TryGetValue(question.Id, out var answer))
                    {
                        answersSection.Answers.Add(question.Id, string.Empty);
                        continue;
                    }

                    if (question.Type == GenericClaimQuestionType.List)
                    {
                        // Null Options gives an empty array, so every list answer then gets the
                        // prefix. With options "A" and "B", the answer "B" is sent as is, while a
                        // free-text answer is sent with the prefix in front.
                        var options = question.Options?.Split(new[] { ResourceStrings.GetString(61478) }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                        answer = options.Contains(answer) ? answer : $"{ResourceStrings.GetString(61476)}{answer}";

                        answersSection.Answers.Add(question.Id, answer);
                    }
                    else
                    {
                        answersSection.Answers.Add(question.Id, answer);
                    }
                }

                answersSections.Add(answersSection);
            }

            return answersSections;
        }

        private BankAccountDetails GetBankAccountForClaimRequest()
        {
            return new BankAccountDetails
            {
                AccountName = AccountName,
                AccountNumber = AccountNumber,
                BsbNumber = AccountBsb,
            };
        }

        private ClaimSubmission GetClaimScreenNavigationModel(string claimReference)
        {
            var claimServiceName = CurrentModality.Name;

            var result = new ClaimSubmission(Attachments.Select(a => a.DisplayName).ToList())
            {
                ReferenceNumber = claimReference,
                ServiceTitle = claimServiceName
            };

            var claimDetails = new Dictionary<string, List<KeyValuePair<string, string>>>();
            var claimDetailsList = new List<KeyValuePair<string, string>>();

            // Accident rows come before question answers, and the details header is added only
            // when at least one row exists.
            claimDetailsList.AddRange(GetAccidentScreenClaimDetails());
            claimDetailsList.AddRange(GetClaimStepsScreenClaimDetails());

            if (claimDetailsList.Any())
            {
                claimDetails.Add(AppResources.ClaimDetailsHeader, claimDetailsList);
            }

            // The bank section is always added, even when its values are empty.
            claimDetails.Add(AppResources.ClaimStep4BankAccountHeader2, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AppResources.ClaimScreenBankAccountName, AccountName),
                    new KeyValuePair<string, string>(AppResources.ClaimScreenBSB, AccountBsb),
                    new KeyValuePair<string, string>(AppResources.ClaimScreenBankAccountNumber, AccountNumber)
                });

            result.ClaimDetails = claimDetails;
            return result;
        }

        private IEnumerable<KeyValuePair<string, string>> GetClaimStepsScreenClaimDetails()
        {
            if (!CurrentModality.HasQuestions)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            var claimDetails = new List<KeyValuePair<string, string>>();

            foreach (var section in QuestionPages)
            {
                foreach (var question in section.Questions)
                {
                    var answerString = ClaimStepsScreenGetAnswer(question);

                    // Unanswered and empty answers are left off the summary; the label uses
                    // Summary and falls back to the question text.
                    if (string.IsNullOrEmpty(answerString))
                    {
                        continue;
                    }

                    claimDetails.Add(new KeyValuePair<string, string>(question.Summary ?? question.Question, answerString));
                }
            }

            return claimDetails;
        }

        private string ClaimStepsScreenGetAnswer(ClaimQuestion2 question)
        {
            if (!QuestionAnswers.TryGetValue(question.Id, out var answerString))
            {
                return null;
            }

            // Questions without a type are shown exactly as answered.
            if (!question.Type.HasValue)
            {
                return answerString;
            }

            switch (question.Type.Value)
            {
                case GenericClaimQuestionType.List:
                    // Applies the same membership test as the request builder, but with this
                    // method's own separator and prefix strings.
                    var options = question.Options?.Split(new[] { ResourceStrings.GetString(61584) }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                    answerString = options.Contains(answerString) ? answerString : $"{ResourceStrings.GetString(61593)}{answerString}";
                    break;
                case GenericClaimQuestionType.Bool:
                    // Parsable booleans ("true" or "True") are shown as Yes or No; anything else
                    // is shown unchanged.
                    if (bool.TryParse(answerString, out bool boolValue))
                    {
                        answerString = boolValue ? AppResources.Yes : AppResources.No;
                    }

                    break;
            }

            return answerString;
        }

        private IEnumerable<KeyValuePair<string, string>> GetAccidentScreenClaimDetails()
        {
            if (!CurrentModality.HasAccidentQuestionSet)
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            // The injury row is always present for modalities with an accident set; type and
            // claim-manager rows follow only when IsAccident is true.
            var accidentDetails = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(
                        AppResources.ClaimReviewInjuryTitle,
                        IsAccident.GetValueOrDefault() ? AppResources.Yes : AppResources.No)
                };

            if (IsAccident.GetValueOrDefault())
            {
                accidentDetails.AddRange(new[]
                {
                    new KeyValuePair<string, string>(
                        AppResources.AccidentTypeTitle,
                        GetAccidentTypeString()),
                    new KeyValuePair<string, string>(
                        AppResources.ClaimReviewThirdPartyManagerHeader,
                        ClaimManagerDetails)
                });
            }

            return accidentDetails;
        }

        private string GetAccidentTypeString()
        {
            // An unset type gives an empty string, as does any value not listed below.
            if (AccidentType == null)
            {
                return string.Empty;
            }

            switch (AccidentType)
            {
                case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.CommonLaw:
                    return AppResources.AccidentTypeCommonLawOption;
                case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.MedicalNegligence:
                    return AppResources.AccidentTypeMedicalNegligenceOption;
                case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.ProductLiability:
                    return AppResources.AccidentTypeProductLiabilityOption;
                case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.PublicLiability:
                    return AppResources.AccidentTypePublicLiabilityOption;
                case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.WorkCover:
                    return AppResources.AccidentTypeWorkCoverOption;
                case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.CompulsoryThirdParty:
                    return AppResources.AccidentTypeCTPOption;
                default:
                    return string.Empty;
            }
        }

        private async Task InvalidateExtrasUsageAsync(ClaimHeader claimDetail)
        {
            // Nothing is invalidated when the header has no items.
            if (claimDetail?.Items == null || claimDetail.Items.Length == 0)
            {
                return;
            }

            // Only suffixes with a positive benefit are kept, with a missing benefit counted as
            // zero. Items (suffix 1, 20), (1, 5) and (2, 0) give just {1}. The query is deferred
            // and runs when InvalidateAsync enumerates it.
            var suffixes = claimDetail.Items
                .Where(item => item.BenefitPaid.GetValueOrDefault(decimal.Zero) > decimal.Zero)
                .Select(item => item.Suffix)
                .Distinct();

            await _extrasUsageService.Value.InvalidateAsync(suffixes);
        }
    }
}
