/*
 * Backs a treatment list screen for a claim: it mirrors the treatments and their total cost held
 * on a ClaimFlow2, flags treatments dated after the service cut-off as in arrears, and offers help
 * text plus commands that open file previews. LoadSavedItems copies the flow's saved treatments
 * into the bound TreatmentList, while UpdateFlowList and UpdateFlowTotalCost push the screen's
 * state back onto the flow. A lazily created ClaimItemViewModel adds each finished treatment to
 * the list through its ItemChanged event. OnDeactivated drops that child, so the next access
 * builds and subscribes a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed partial class ClaimTreatmentsViewModel3 : TreatmentListViewModelBase<ClaimTreatmentsViewModel3, ClaimItemViewModel, ClaimItemViewModel2>
    {
        private const string invoiceSample = "invoice_sample";
        private const string medicareBenefitStatement = "medicare_benefit_statement";
        private const string claimBenefitStatement = "claim_benefit_statement";
        /// <summary>
        /// Kept in fields so the child view model built in CreateAddTreatmentDetailsViewModel gets
        /// the same Lazy instances that were handed to the base class.
        /// </summary>
        private readonly Lazy<IPreviewService> filesViewerService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        /// <summary>
        /// While true, UpdateFlowList returns early, so re-adding saved items one by one does not
        /// rewrite the flow's list.
        /// </summary>
        private bool isLoadingSavedItems;
        private ObservableCollection<HelpQuestion> questionsAndAnswers;
        private ClaimItemViewModel addEditTreatmentDetailsViewModel;

        public ClaimTreatmentsViewModel3(
            Lazy<IClaimApi> claimApi,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IRedirectService> redirectService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IPaymentService> paymentService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IConfigurationService> configurationService,
            Lazy<IHtmlProvider> htmlLabelService,
            Lazy<IPreviewService> filesViewerService,
            Lazy<IMessagingService> messagingService)
            : base(
                membershipSession,
                userFeedbackService,
                redirectService,
                analyticsService,
                claimFlowService,
                mainThreadDispatcher,
                navigationService,
                paymentService,
                dateFormatter,
                exceptionLogger,
                configurationService,
                messagingService)
        {
            this.filesViewerService = filesViewerService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.claimApi = claimApi;
            this.membershipSession = membershipSession;
            this.analyticsService = analyticsService;
            this.userFeedbackService = userFeedbackService;
            // These commands must exist before the help entry below is built, because that
            // initializer reads AnswerImageTappedCommand; assigned later, the entry would hold
            // null.
            this.AnswerImageTappedCommand =
                new RelayCommand<string>(this.OnAnswerImageTapped);
            this.LogPageHintTapAnalyticsCommand =
                new RelayCommand(this.LogPageHintTapAnalytics);
            this.ShowMedicareStatementCommand =
                new RelayCommand(() => this.ShowMedicareStatementPdfAsync());
            this.ShowClaimBenefitStatementCommand =
                new RelayCommand(() => this.ShowClaimBenefitStatementPdfAsync());

            // A single help entry whose answer joins two question-and-answer pairs, separated by
            // blank lines, into one styled HTML block.
            this.QuestionsAndAnswers = new()
            {
                new()
                {
                MessageType = Priority.Third,
                Question = AppResources.MedicalTreatmentHelpQuestion,
                Answer =
                    htmlLabelService.Value.GetStyledHtml($"{AppResources.MedicalTreatmentItemNumberQuestion}{Environment.NewLine}{Environment.NewLine}{AppResources.MedicalTreatmentItemNumberAnswer}{Environment.NewLine}{Environment.NewLine}{AppResources.MedicalTreatmentItemPatientQuestion}{Environment.NewLine}{Environment.NewLine}{AppResources.MedicalTreatmentItemPatientAnswer}", null),
                AnswerImage = "ic_simpleclaim_medicalinfo",
                AnswerImageTappedCommand = this.AnswerImageTappedCommand,
                },
            };
        }

        /// <summary>
        /// Created on first read and cached until OnDeactivated clears it; creation also subscribes
        /// this view model to the child's ItemChanged.
        /// </summary>
        public override ClaimItemViewModel AddEditTreatmentDetailsViewModel
        {
            get
            {
                if (this.addEditTreatmentDetailsViewModel == null)
                {
                    this.addEditTreatmentDetailsViewModel =
                        this.CreateAddTreatmentDetailsViewModel();
                }

                return this.addEditTreatmentDetailsViewModel;
            }
        }

        public ObservableCollection<HelpQuestion> QuestionsAndAnswers
        {
            get
            {
                // Never returns null: a missing collection is replaced by an empty one on read.
                return this.questionsAndAnswers ??= new();
            }

            private set
            {
                this.SetProperty(ref this.questionsAndAnswers, value);
            }
        }

        /// <summary>
        /// Gets the command that logs analytics for when an information icon is tapped.
        /// </summary>
        public RelayCommand LogPageHintTapAnalyticsCommand { get; }

        public RelayCommand ShowMedicareStatementCommand { get; }

        public RelayCommand ShowClaimBenefitStatementCommand { get; }

        private RelayCommand<string> AnswerImageTappedCommand { get; }

        /// <inheritdoc/>
        /// <summary>
        /// This is used to pick existing data from claim flow and display it on the Treatment List page.
        /// It will also show error message for treatments with invalid dates.
        /// </summary>
        public override void LoadSavedItems()
        {
            // Does nothing unless the flow is a ClaimFlow2 with at least one treatment, so a null
            // or empty saved list leaves the current list untouched.
            if (this.ClaimFlow is ClaimFlow2 flow && flow.TreatmentList?.Count > 0)
            {
                this.isLoadingSavedItems = true;
                this.SuppressAnalytics = true;
                try
                {
                    // We copy the items instead of creating a new observable collection
                    // as the old one is bound to UI and will lose binding.
                    var treatmentsToBeSaved = new ClaimItemViewModel2[flow.TreatmentList.Count];
                    // The array snapshot keeps the items to restore apart from the Clear below, so
                    // they survive even if both names point at one collection.
                    flow.TreatmentList.CopyTo(
                        treatmentsToBeSaved, 0);

                    this.TreatmentList.Clear();

                    foreach (var treatment in treatmentsToBeSaved)
                    {
                        this.TreatmentList.Add(treatment);
                    }

                    // The total is recomputed from the restored items rather than read from the
                    // flow.
                    this.TotalCost = this.CalculateTotalCost(this.TreatmentList);

                    // One warning covers every treatment with an invalid date; no item is removed.
                    if (this.TreatmentList.Any(_ => !_.IsDateValid))
                    {
                        this.userFeedbackService.Value
                            .ShowSnackBar(
                                AppResources.ClaimScreenAddTreatmentDateErrors,
                                SnackBarStyle.Default,
                                null,
                                null,
                                false);
                    }
                }
                finally
                {
                    // Reset in finally so an exception while restoring does not leave
                    // UpdateFlowList blocked.
                    this.isLoadingSavedItems = false;
                    this.SuppressAnalytics = true;
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            if (this.addEditTreatmentDetailsViewModel is not null)
            {
                // Unsubscribing before dropping the reference stops a discarded child from still
                // adding items to this list.
                this.addEditTreatmentDetailsViewModel.ItemChanged -= this.OnSaveClaimDetailCompleted;
            }

            this.addEditTreatmentDetailsViewModel = null;
            base.OnDeactivated();
        }

        public void OnHelpRequested()
        {
            this.LogAnalyticsEvent(StringTable.Text095, null);
        }

        protected override void UpdateTreatmentsList()
        {
            // The date is read before dispatching, and a missing date becomes the default value;
            // the flag itself is written on the main thread.
            foreach (ClaimItemViewModel2 treatment in this.TreatmentList)
            {
                var treatmentDate = treatment.DateOfTreatment.GetValueOrDefault();
                this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                    () =>
                        {
                            // Without a cut-off date the existing InArrears value is left as it
                            // was. Example: cut-off 1 March, treatment 5 March, HasCutOffDate and
                            // ShowArrearsMessage both true gives InArrears true; a treatment on 1
                            // March gives false, since the comparison is strict.
                            if (this.ServiceCutOffDate.HasValue)
                            {
                                treatment.InArrears = this.HasCutOffDate
                                                      && treatmentDate > this.ServiceCutOffDate.Value
                                                      && this.ShowArrearsMessage;
                            }
                        });
            }
        }

        /// <inheritdoc />
        protected override decimal CalculateTotalCost(IEnumerable<ClaimItemViewModel2> treatments)
        {
            // Sums cost times quantity per item; for example 40 × 2 plus 15 × 1 gives 95, and an
            // empty list gives 0.
            return treatments.Sum(_ => _.Cost * _.Qty);
        }

        /// <inheritdoc />
        protected override void UpdateFlowTotalCost()
        {
            // Flows of any other type are left unchanged.
            if (this.ClaimFlow is ClaimFlow2 flow)
            {
                flow.TotalCost = this.TotalCost;
            }
        }

        /// <inheritdoc />
        protected override void UpdateFlowList()
        {
            if (this.isLoadingSavedItems)
            {
                return;
            }

            if (this.ClaimFlow is ClaimFlow2 flow)
            {
                // The flow gets its own collection holding the same items, so it does not share
                // the UI-bound instance.
                flow.TreatmentList = new ObservableCollection<ClaimItemViewModel2>(this.TreatmentList);
            }
        }

        private ClaimItemViewModel CreateAddTreatmentDetailsViewModel()
        {
            // The child gets this view model's services, plus the dialog service and exception
            // logger from the base class.
            var vm = new ClaimItemViewModel(
                this.membershipSession,
                this.analyticsService,
                this.dialogService,
                this.claimApi,
                this.mainThreadDispatcher,
                this.exceptionLogger);

            vm.ItemChanged += this.OnSaveClaimDetailCompleted;

            return vm;
        }

        /// <summary>
        /// Logs an analytics event before opening the preview; the two statement commands call the
        /// preview service directly and log nothing.
        /// </summary>
        private Task ShowPreviewAsync(string? path)
        {
            this.LogAnalyticsEvent(StringTable.Text102, null);
            return this.filesViewerService.Value
                .ShowPreviewAsync(path, PreviewOptions.None);
        }

        private void LogPageHintTapAnalytics()
        {
            this.LogAnalyticsEvent(StringTable.Text101, null);
        }

        /// <summary>
        /// Each completed add appends to the end of the list; an item raised twice is added twice.
        /// </summary>
        private void OnSaveClaimDetailCompleted(object? sender, ClaimItemViewModel2 e)
        {
            this.TreatmentList.Add(e);
        }

        /// <summary>
        /// Used by ShowMedicareStatementCommand; async void, so an exception from the preview
        /// service is not returned to the command.
        /// </summary>
        private async void ShowMedicareStatementPdfAsync()
        {
            await this.filesViewerService.Value
                .ShowPreviewAsync(medicareBenefitStatement, PreviewOptions.None);
        }

        private async void ShowClaimBenefitStatementPdfAsync()
        {
            await this.filesViewerService.Value
                .ShowPreviewAsync(claimBenefitStatement, PreviewOptions.None);
        }

        /// <summary>
        /// Receives the preview key from the help entry's image command and opens it through
        /// ShowPreviewAsync, which also logs the tap.
        /// </summary>
        private async void OnAnswerImageTapped(string previewKey)
        {
            await this.ShowPreviewAsync(previewKey);
        }
    }
}
