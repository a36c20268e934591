/*
 * Manages a claim's treatment list, keeps it in step with the claim flow, and loads the current
 * provider's selectable treatment items for the add/edit screen. LoadSavedItems copies a saved
 * flow list into TreatmentList while ignoreUpdate is set, so UpdateFlowList does not write that
 * list straight back to the flow. Later edits are pushed to the flow as a new collection. The load
 * command fetches items under an async lock and records which provider they were loaded for; its
 * can-execute check uses that record. The add/edit view model is created on demand, subscribed for
 * new items, then unsubscribed and dropped on deactivation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ClaimTreatmentsViewModel2 : TreatmentListViewModelBase<ClaimTreatmentsViewModel2, TreatmentListViewModel, TreatmentItem3>
    {
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        /// <summary>
        /// Set while LoadSavedItems repopulates TreatmentList, so UpdateFlowList skips writing back
        /// the list being restored.
        /// </summary>
        private bool ignoreUpdate;
        /// <summary>
        /// Provider whose treatment items were last loaded; ReloadSearchModalitiesItems compares it
        /// with the current provider.
        /// </summary>
        private string currentProviderId;
        private TreatmentListViewModel addEditTreatmentDetailsViewModel;
        private readonly RelayCommand loadTreatmentItemsCommand;
        /// <summary>
        /// Serialises GetTreatmentItemsAsync so overlapping runs of the command load one at a time.
        /// </summary>
        private readonly AsyncLock loadLock = new AsyncLock();

        public ClaimTreatmentsViewModel2(Lazy<IClaimApi> claimApi, Lazy<IMembershipSession> membershipSession, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IRedirectService> redirectService, Lazy<IAnalyticsService> analyticsService, Lazy<IClaimFlowService> claimFlowService, Lazy<IMainThreadDispatcher> mainThreadDispatcher, Lazy<IBackstackNavigationService> backstackNavigationService, Lazy<IPaymentService> paymentService, Lazy<IDateFormatter> dateFormatter, Lazy<IExceptionLogger> exceptionLogger, Lazy<IConfigurationService> configurationService, Lazy<IMessagingService> messagingService)
            : base(membershipSession, userFeedbackService, redirectService, analyticsService, claimFlowService, mainThreadDispatcher, backstackNavigationService, paymentService, dateFormatter, exceptionLogger, configurationService, messagingService)
        {
            this.claimApi = claimApi;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.membershipSession = membershipSession;
            this.analyticsService = analyticsService;
            this.userFeedbackService = userFeedbackService;

            // The second delegate is the can-execute check, so the command is enabled only when
            // ReloadSearchModalitiesItems returns true.
            loadTreatmentItemsCommand = new RelayCommand(
                     async () =>
                     {
                         await GetTreatmentItemsAsync();
                     },
                    () => ReloadSearchModalitiesItems());
        }

        public RelayCommand LoadTreatmentItemsCommand => loadTreatmentItemsCommand;

        public override TreatmentListViewModel AddEditTreatmentDetailsViewModel
        {
            get
            {
                // Built on first access and again after OnDeactivated clears the field, each time
                // with a new ItemChanged subscription.
                return addEditTreatmentDetailsViewModel ??= CreateAddEditTreatmentDetailsViewModel();
            }
        }

        private string CurrentProviderId => CurrentProvider?.ProviderId;

        /// <inheritdoc/>
        public override void LoadSavedItems()
        {
            if (ClaimFlow is IMemberSelection claimFlow)
            {
                if (claimFlow.TreatmentList?.Count > 0)
                {
                    SuppressAnalytics = true;
                    ignoreUpdate = true;
                    try
                    {
                        // Takes a snapshot into an array before TreatmentList is cleared, so the
                        // loop reads fixed contents.
                        var itemsCopy = new TreatmentItem3[claimFlow.TreatmentList.Count];
                        claimFlow.TreatmentList.CopyTo(itemsCopy, 0);

                        TreatmentList.Clear();
                        foreach (TreatmentItem3 item in itemsCopy)
                        {
                            TreatmentList.Add(item);
                        }

                        TotalCost = CalculateTotalCost(TreatmentList);

                        // One snack bar is shown for all restored items with invalid dates, not
                        // one per item.
                        if (TreatmentList.Any(x => !x.IsDateValid))
                        {
                            userFeedbackService.Value.ShowSnackBar(AppResources.ClaimScreenAddTreatmentDateErrors, SnackBarStyle.Default, null, null, false);
                        }
                    }
                    finally
                    {
                        ignoreUpdate = false;
                        SuppressAnalytics = true;
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            // Unsubscribing stops a discarded view model from still adding items to this list.
            if (addEditTreatmentDetailsViewModel != null)
            {
                addEditTreatmentDetailsViewModel.ItemChanged -= OnAddTreatmentEvent;
            }

            addEditTreatmentDetailsViewModel = null;

            base.OnDeactivated();
        }

        /// <inheritdoc/>
        protected override async Task AddItemAsync(Action<bool> onAdded)
        {
            // Adding is refused until treatment items have loaded; onAdded(false) reports the
            // refusal to the caller.
            if (AddEditTreatmentDetailsViewModel.IsLoadedTreatmentItemsList)
            {
                await base.AddItemAsync(onAdded);
            }
            else
            {
                await dialogService.Value.ShowError(AppResources.LoadingModalitiesErrorMessage, AppResources.ErrorDialogTitle, null, null);
                onAdded(false);
            }
        }

        protected override void UpdateTreatmentsList()
        {
            foreach (TreatmentItem3 treatment in TreatmentList)
            {
                DateTime dateOfTreatment = treatment.DateOfTreatment.GetValueOrDefault();
                // The date is read before dispatch, and the arrears flag is then set on the main
                // thread, only when a cut-off date exists.
                mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    if (ServiceCutOffDate.HasValue)
                    {
                        // Example: cut-off 1 March and treatment 5 March, with HasCutOffDate and
                        // ShowArrearsMessage true, gives true; a treatment on 1 March gives false
                        // because the comparison is strict. A missing date becomes
                        // DateTime.MinValue and is never later.
                        treatment.InArrears = HasCutOffDate && dateOfTreatment > ServiceCutOffDate.Value && ShowArrearsMessage;
                    }
                });
            }
        }

        protected override void UpdateFlowTotalCost()
        {
            if (ClaimFlow is IMemberSelection claimFlow)
            {
                claimFlow.TotalCost = TotalCost;
            }
        }

        protected override decimal CalculateTotalCost(System.Collections.Generic.IEnumerable<TreatmentItem3> treatmentItems)
        {
            // Example: cost 12.50 with qty 2 plus cost 5.00 with qty 1 gives 30.00; an empty list
            // gives 0.
            return treatmentItems.Sum(x => x.Cost * x.Qty);
        }

        protected override void UpdateFlowList()
        {
            if (ignoreUpdate)
            {
                return;
            }

            if (ClaimFlow is IMemberSelection claimFlow)
            {
                // Assigns a new collection, so the flow gets its own collection built from the
                // current items.
                claimFlow.TreatmentList = new ObservableCollection<TreatmentItem3>(TreatmentList);
            }
        }

        private async Task GetTreatmentItemsAsync()
        {
            using (await loadLock.LockAsync())
            {
                try
                {
                    try
                    {
                        await dialogService.Value.ShowWaitAsync();

                        // If the result is null, the existing Data is left as it was.
                        TreatmentItem2[] items = await claimApi.Value.GetTreatmentItemsAsync(CurrentProviderId, CancellationToken.None);
                        if (items != null)
                        {
                            AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data = new ObservableCollection<TreatmentItem2>(items);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown as a snack bar and logged, not rethrown, so the
                        // finally block still runs.
                        dialogService.Value.ShowSnackBar(AppResources.GenericError, SnackBarStyle.Default, null, null, false);

                        await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                    }
                }
                finally
                {
                    await dialogService.Value.DismissWaitAsync();

                    // Recorded in the finally block, so it is set whether or not the fetch
                    // succeeded.
                    currentProviderId = CurrentProviderId;
                }
            }
        }

        private TreatmentListViewModel CreateAddEditTreatmentDetailsViewModel()
        {
            var addTreatmentDetailsViewModel = new TreatmentListViewModel(
                membershipSession,
                mainThreadDispatcher,
                analyticsService,
                dialogService);
            addTreatmentDetailsViewModel.ItemChanged += OnAddTreatmentEvent;

            return addTreatmentDetailsViewModel;
        }

        private bool ReloadSearchModalitiesItems()
        {
            // Reloads when the provider differs, ignoring case: "ABC" matches "abc". When
            // CurrentProviderId is null, the first test is false and only an empty Data triggers a
            // reload.
            return CurrentProviderId?.Equals(currentProviderId, StringComparison.InvariantCultureIgnoreCase) == false || !AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.Any();
        }

        private void OnAddTreatmentEvent(object sender, TreatmentItem3 treatment)
        {
            // Items raised by the add/edit view model are appended straight to the list.
            this.TreatmentList.Add(treatment);
        }
    }
}
