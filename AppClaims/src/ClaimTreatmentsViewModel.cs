/*
 * Shows the claim step where the member lists dental treatments, backed by a treatment editor that
 * is created on demand and a list kept in step with the claim flow. When a provider is chosen, the
 * load command fetches that provider's treatment items under an async lock, loads claim item
 * messages and fills the editor's picker. Saved items are copied back from the flow on return, and
 * the flow receives list copies and totals whenever the base class asks for them. The maximum item
 * count comes from configuration and drops by one when an orthodontic item is present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ClaimTreatmentsViewModel : TreatmentListViewModelBase<ClaimTreatmentsViewModel, TreatmentItemEditor, ToothItemRecord>, IOrthodonticClaimStep,
        ITreatmentStep<ToothItemRecord>, IClaimFlowStep
    {
        #region Private members

        private const string ToothIdInvoiceSampleImage = "tooth_id_invoice_sample";
        private const string OrthodonticProcedureCode = "orthl";

        #endregion

        /// <summary>
        /// Services are held as Lazy wrappers, and each is resolved through Value only when first
        /// used.
        /// </summary>
        private readonly Lazy<IPreviewService> previewService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi> claimApi;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        /// <summary>
        /// Set only while LoadSavedItems refills the list, so UpdateFlowList does not write the
        /// half-built list back to the flow.
        /// </summary>
        private bool isLoadingSavedItems;
        /// <summary>
        /// Provider whose items were last requested, recorded even when that request failed;
        /// CanLoadTreatmentItems compares against it.
        /// </summary>
        private string loadedProviderId;
        /// <summary>
        /// Cached configuration value; it stays null while configuration returns none, so it is
        /// fetched again on the next call.
        /// </summary>
        private int? maxTreatmentItemsCount;
        private ObservableCollection<HelpQuestion> questionsAndAnswers;
        private TreatmentItemEditor addEditTreatmentDetailsViewModel;
        /// <summary>
        /// Serializes LoadTreatmentItemsAsync so overlapping command runs cannot fill the editor's
        /// data at the same time.
        /// </summary>
        private readonly AsyncLock treatmentItemsLock = new AsyncLock();
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand loadTreatmentItemsCommand;
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand logPageHintTapAnalyticsCommand;
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand<string> answerImageTappedCommand;

        public ClaimTreatmentsViewModel(
            Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi> claimApi,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IRedirectService> redirectService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IBackstackNavigationService> backstackNavigationService,
            Lazy<IPaymentService> paymentService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IConfigurationService> configurationService,
            Lazy<IHtmlProvider> htmlProvider,
            Lazy<IPreviewService> previewService,
            Lazy<IMessagingService> messagingService)
            : base(membershipSession, userFeedbackService, redirectService, analyticsService, claimFlowService, mainThreadDispatcher,
                backstackNavigationService, paymentService, dateFormatter, exceptionLogger, configurationService, messagingService)
        {
            this.claimApi = claimApi;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.previewService = previewService;
            this.membershipSession = membershipSession;
            this.analyticsService = analyticsService;
            this.userFeedbackService = userFeedbackService;
            // The load command's CanExecute is CanLoadTreatmentItems, so it only runs for a new
            // provider or while the editor has no items.
            loadTreatmentItemsCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteLoadTreatmentItems, CanLoadTreatmentItems);
            // Must be created before QuestionsAndAnswers below, which copies
            // AnswerImageTappedCommand into the help entry.
            answerImageTappedCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<string>(OnAnswerImageTapped);
            logPageHintTapAnalyticsCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(LogPageHintTap);
            // A single help entry whose answer joins three resource parts, separated by blank
            // lines, into styled HTML.
            QuestionsAndAnswers = new ObservableCollection<HelpQuestion>
            {
                new HelpQuestion
                {
                    MessageType = Priority.Third,
                    Question = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ToothIdHelpQuestion,
                    Answer = htmlProvider.Value.GetStyledHtml($"{Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ToothIdHelpAnswerPart1}{Environment.NewLine}{Environment.NewLine}{Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ToothIdHelpAnswerPart2}{Environment.NewLine}{Environment.NewLine}{Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ToothIdHelpAnswerPart3}", null),
                    AnswerImage = StringTable3.GetString(48638),
                    AnswerImageTappedCommand = AnswerImageTappedCommand,
                },
            };
        }

        public override TreatmentItemEditor AddEditTreatmentDetailsViewModel
        {
            get
            {
                // Created on first access and subscribed to ItemChanged; OnDeactivated clears the
                // field, so the next access builds a new editor.
                return addEditTreatmentDetailsViewModel ?? (addEditTreatmentDetailsViewModel = CreateTreatmentViewModel());
            }
        }

        public ObservableCollection<HelpQuestion> QuestionsAndAnswers
        {
            get
            {
                // Never returns null: an empty collection is created if none has been set.
                return questionsAndAnswers ?? (questionsAndAnswers = new ObservableCollection<HelpQuestion>());
            }

            protected set
            {
                SetProperty(ref questionsAndAnswers, value, StringTable3.GetString(48603));
            }
        }

        private string ProviderId => CurrentProvider?.ProviderId;
        private CommunityToolkit.Mvvm.Input.RelayCommand<string> AnswerImageTappedCommand => answerImageTappedCommand;
        public CommunityToolkit.Mvvm.Input.RelayCommand LoadTreatmentItemsCommand => loadTreatmentItemsCommand;
        public CommunityToolkit.Mvvm.Input.RelayCommand LogPageHintTapAnalyticsCommand => logPageHintTapAnalyticsCommand;

        public override void LoadSavedItems()
        {
            // Nothing is restored unless the flow is an orthodontic step with at least one saved
            // item; otherwise the current list stays as it is.
            if (!(ClaimFlow is IOrthodonticClaimStep claimStep))
            {
                return;
            }

            if (!(claimStep.TreatmentList?.Count > 0))
            {
                return;
            }

            SuppressAnalytics = true;
            isLoadingSavedItems = true;
            try
            {
                // Snapshot first, so the items survive TreatmentList.Clear even if the flow's list
                // and this list are the same instance.
                ToothItemRecord[] savedItems = new ToothItemRecord[claimStep.TreatmentList.Count];
                claimStep.TreatmentList.CopyTo(savedItems, 0);
                TreatmentList.Clear();
                foreach (ToothItemRecord savedItem in savedItems)
                {
                    TreatmentList.Add(savedItem);
                }

                // Total is recomputed from the restored items; a snackbar warns if any of them has
                // an invalid date.
                TotalCost = CalculateTotalCost(TreatmentList);
                if (TreatmentList.Any(item => !item.IsDateValid))
                {
                    userFeedbackService.Value.ShowSnackBar(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimScreenAddTreatmentDateErrors, SnackBarStyle.Default, null, null, false);
                }
            }
            finally
            {
                // Flags are reset in finally, so a failure during restore does not leave analytics
                // or flow updates switched off.
                isLoadingSavedItems = false;
                SuppressAnalytics = false;
            }
        }

        public async Task<int[]> GetOrthodonticItemCodesAsync()
        {
            // An orthodontic flow supplies the codes itself; otherwise they come from a JSON array
            // in configuration, e.g. "[8010,8020]" gives {8010, 8020}. An empty or unparseable
            // value gives null.
            if (ClaimFlow is IOrthodonticClaimStep claimStep)
            {
                return await claimStep.GetOrthodonticItemCodesAsync();
            }

            string orthodonticItems = await configurationService.Value
                .GetStringAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.OrthodonticItems);
            if (string.IsNullOrEmpty(orthodonticItems))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<int[]>(orthodonticItems);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void ShowHelp()
        {
            LogValidationEvent(StringTable.Text104, null);
        }

        private async Task LoadTreatmentItemsAsync()
        {
            // Without a selected provider nothing is requested and loadedProviderId stays
            // unchanged.
            if (string.IsNullOrEmpty(ProviderId))
            {
                return;
            }

            using (await treatmentItemsLock.LockAsync())
            {
                try
                {
                    await dialogService.Value.ShowWaitAsync();
                    // Claim item messages are loaded into the editor before its items are
                    // replaced.
                    await LoadClaimItemMessagesAsync();
                    DentalProcedure[] treatmentItems = await claimApi.Value.GetTreatmentItemsAsync(ProviderId, CancellationToken.None);
                    if (treatmentItems != null)
                    {
                        // Items whose procedure code equals the table string (ignoring case) are
                        // left out of the editor's list; a null response leaves the current list
                        // in place.
                        AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data = new ObservableCollection<DentalProcedure>(
                            treatmentItems.Where(item => !item.ProcedureCode.Equals(StringTable3.GetString(48533), StringComparison.InvariantCultureIgnoreCase)));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure shows a generic snackbar and is logged; it is not rethrown.
                    dialogService.Value.ShowSnackBar(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.GenericError, SnackBarStyle.Default, null, null, false);
                    await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
                finally
                {
                    await dialogService.Value.DismissWaitAsync();
                    // Because the provider id is recorded even on failure, a retry for the same
                    // provider is allowed only while the editor's list is still empty.
                    loadedProviderId = ProviderId;
                }
            }
        }

        private TreatmentItemEditor CreateTreatmentViewModel()
        {
            TreatmentItemEditor treatmentViewModel = new TreatmentItemEditor(membershipSession, mainThreadDispatcher, analyticsService, dialogService,
                configurationService, this);
            // Each item the editor reports through ItemChanged is appended to TreatmentList.
            treatmentViewModel.ItemChanged += HandleOnAddTreatmentActionPerformed;
            return treatmentViewModel;
        }

        private async Task LoadClaimItemMessagesAsync()
        {
            string claimItemMessages = await configurationService.Value
                .GetStringAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.ClaimItemMessages);
            // The configured message string is passed to the editor unchanged; it does the
            // parsing.
            AddEditTreatmentDetailsViewModel?.LoadClaimItemMessages(claimItemMessages);
        }

        private bool CanLoadTreatmentItems()
        {
            string providerId = CurrentProvider?.ProviderId;
            // Provider ids are compared without regard to case, so "P1" after "p1" does not count
            // as a new provider.
            bool isNewProvider = providerId != null && !providerId.Equals(loadedProviderId, StringComparison.InvariantCultureIgnoreCase);
            // Reading AddEditTreatmentDetailsViewModel here creates the editor if it does not
            // exist yet.
            return isNewProvider || !AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.Any();
        }

        private Task ShowPreviewAsync(string link)
        {
            LogAnalyticsEvent(StringTable.Text102, null);
            return previewService.Value.ShowPreviewAsync(link, PreviewOptions.None);
        }

        private void LogPageHintTap()
        {
            LogAnalyticsEvent(StringTable.Text101, null);
        }

        private void HandleOnAddTreatmentActionPerformed(object sender, ToothItemRecord item)
        {
            TreatmentList.Add(item);
        }

        private async void ExecuteLoadTreatmentItems()
        {
            await LoadTreatmentItemsAsync();
        }

        private async void OnAnswerImageTapped(string link)
        {
            await ShowPreviewAsync(link);
        }

        protected override void OnDeactivated()
        {
            // Detaches the handler before dropping the editor, so an old editor can no longer add
            // items to this list.
            if (addEditTreatmentDetailsViewModel != null)
            {
                addEditTreatmentDetailsViewModel.ItemChanged -= HandleOnAddTreatmentActionPerformed;
            }

            addEditTreatmentDetailsViewModel = null;
            base.OnDeactivated();
        }

        protected override async Task AddItemAsync(Action<bool> callBack)
        {
            // Adding is handed to the base class only once the editor's item list has loaded;
            // otherwise an error dialog is shown and the callback gets false.
            if (AddEditTreatmentDetailsViewModel.IsLoadedTreatmentItemsList)
            {
                await base.AddItemAsync(callBack);
                return;
            }

            await dialogService.Value.ShowError(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.LoadingModalitiesErrorMessage, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ErrorDialogTitle, null, null);
            callBack(false);
        }

        protected override void UpdateTreatmentsList()
        {
            foreach (ToothItemRecord treatment in TreatmentList)
            {
                // Captured outside the dispatched lambda; a missing date becomes
                // DateTime.MinValue, which is never after the cut-off, so such an item gets
                // InArrears false.
                DateTime treatmentDate = treatment.DateOfTreatment.GetValueOrDefault();
                // Each item's update is queued on the main thread without awaiting it, so the
                // method returns before the flags change.
                mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    // With no cut-off date, InArrears keeps its previous value.
                    if (ServiceCutOffDate.HasValue)
                    {
                        treatment.InArrears = HasCutOffDate && treatmentDate > ServiceCutOffDate.Value && ShowArrearsMessage;
                    }
                });
            }
        }

        protected override decimal CalculateTotalCost(IEnumerable<ToothItemRecord> items)
        {
            // Sum of cost times quantity, e.g. 50 × 2 plus 30 × 1 gives 130; an empty list gives
            // 0.
            return items.Sum(item => item.Cost * item.Qty);
        }

        protected override void UpdateFlowTotalCost()
        {
            // The total is copied to the flow only when the flow is an orthodontic step.
            if (ClaimFlow as IOrthodonticClaimStep is { } claimStep)
            {
                claimStep.TotalCost = TotalCost;
            }
        }

        protected override void UpdateFlowList()
        {
            if (isLoadingSavedItems)
            {
                return;
            }

            if (ClaimFlow is IOrthodonticClaimStep claimStep)
            {
                // The flow gets a new collection holding the same items, not this view model's
                // collection instance.
                claimStep.TreatmentList = new ObservableCollection<ToothItemRecord>(TreatmentList);
            }
        }

        protected override async Task<int> GetMaxNumberOfTreatmentsAsync()
        {
            if (!maxTreatmentItemsCount.HasValue)
            {
                maxTreatmentItemsCount = await configurationService.Value
                    .GetIntAsync(Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.MaxTreatmentItemsCount);
            }

            // Falls back to 20 when configuration has no value.
            int maxCount = maxTreatmentItemsCount ?? 20;
            int[] orthodonticCodes = await GetOrthodonticItemCodesAsync();
            if (orthodonticCodes == null)
            {
                return maxCount;
            }

            bool hasOrthodonticItem = TreatmentList.Any(item =>
            {
                // A missing or non-numeric procedure code parses as 0, so it matches only if 0 is
                // among the orthodontic codes.
                int.TryParse(item.Item?.ProcedureCode, out int code);
                return orthodonticCodes.Contains(code);
            });

            // One slot is given up when an orthodontic item is already listed, e.g. a limit of 20
            // becomes 19.
            return hasOrthodonticItem ? maxCount - 1 : maxCount;
        }
    }
}
