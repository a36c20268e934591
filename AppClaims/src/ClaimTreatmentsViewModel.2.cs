/*
 * Keeps the on-screen list of claim treatment lines in step with the ClaimFlowModel held as
 * ClaimFlow. LoadSavedItems copies saved lines into TreatmentList, UpdateFlowList writes the list
 * back, and UpdateFlowTotalCost stores the summed cost. One PharmacyItemEditViewModel is built on
 * first use, and its AddItem event appends lines to TreatmentList; deactivation detaches and drops
 * it. The co-payment is loaded into that view model before each add or edit. A command opens the
 * co-payment popup and logs the current modality name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Views;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ClaimTreatmentsViewModel : TreatmentsViewModel<ClaimTreatmentsViewModel, PharmacyItemEditViewModel, ProcedureLine>
    {
        private readonly Lazy<MembershipService> _membershipService;
        private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
        private readonly Lazy<IExtendedDialogService> _dialogService;
        private readonly Lazy<IAzurePharmacySearchApi> _azurePharmacySearchApi;
        private readonly Lazy<INavigationService> _navigationService;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        private readonly Lazy<IClaimsLookupService> _claimsLookupService;
        /// <summary>
        /// Set only while LoadSavedItems rebuilds TreatmentList, so UpdateFlowList skips writing
        /// the list back during that rebuild.
        /// </summary>
        private bool _isProgrammaticTreatmentListUpdate;

        /// <summary>
        /// Backing field for AddEditTreatmentDetailsViewModel; null until first access and again
        /// after OnDeactivated.
        /// </summary>
        private PharmacyItemEditViewModel _addEditTreatmentDetailsViewModel;

        /// <summary>
        /// Several of these dependencies are kept in fields here as well as passed to the base,
        /// because CreateTreatmentDetailsViewModel hands them to each new edit view model.
        /// </summary>
        public ClaimTreatmentsViewModel(
            Lazy<MembershipService> membershipService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IMyBravavelRedirector> redirector,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ClaimFlowContext> claimFlowContext,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<INavigationService> navigationService,
            Lazy<CoverMembershipService> coverMembershipService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<ILoggingService> loggingService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IAzurePharmacySearchApi> azurePharmacySearchApi,
            Lazy<IClaimsLookupService> claimsLookupService, Lazy<IChatService> chatService)
            : base(membershipService, dialogService, redirector, analyticsTracker, claimFlowContext, mainThreadDispatcher, navigationService, coverMembershipService, dateFormatter, loggingService, remoteConfiguration, chatService)
        {
            _membershipService = membershipService;
            _analyticsTracker = analyticsTracker;
            _dialogService = dialogService;
            _azurePharmacySearchApi = azurePharmacySearchApi;
            _navigationService = navigationService;
            _mainThreadDispatcher = mainThreadDispatcher;
            _claimsLookupService = claimsLookupService;
            ShowCoPaymentInfoCommand = new RelayCommand(ShowCoPaymentInfo);
        }

        public override PharmacyItemEditViewModel AddEditTreatmentDetailsViewModel
        {
            get
            {
                // The first access creates the view model and subscribes AddItem; later accesses
                // reuse it until OnDeactivated clears the field.
                return _addEditTreatmentDetailsViewModel ??= CreateTreatmentDetailsViewModel();
            }
        }

        public RelayCommand ShowCoPaymentInfoCommand { get; }

        public override void LoadSavedItems()
        {
            // Nothing is loaded unless ClaimFlow is a ClaimFlowModel with a non-empty
            // TreatmentList.
            if (ClaimFlow is not ClaimFlowModel expandableListClaimFlow)
            {
                return;
            }

            if (expandableListClaimFlow.TreatmentList is not
                {
                    Count: > 0,
                })
            {
                return;
            }

            _hasPendingChanges = true;
            _isProgrammaticTreatmentListUpdate = true;
            try
            {
                // Saved lines are copied into an array before TreatmentList is cleared, so the
                // loop re-adds from a snapshot even if the flow's list is the object
                // UpdateFlowList assigned from TreatmentList.
                var treatmentsArray = new ProcedureLine[expandableListClaimFlow.TreatmentList.Count];
                expandableListClaimFlow.TreatmentList.CopyTo(treatmentsArray, 0);

                TreatmentList.Clear();

                for (var index = 0; index < treatmentsArray.Length; index++)
                {
                    var treatmentItemModel = treatmentsArray[index];
                    TreatmentList.Add(treatmentItemModel);
                }

                // The total is worked out by CalculateTotalCost, so each line's Cost is
                // multiplied by its Qty.
                TotalCost = CalculateTotalCost(TreatmentList);
                // After loading, any line whose date is not valid triggers one error dialog for
                // the whole list.
                if (TreatmentList.Any(x=>!x.IsDateValid))
                {
                    _dialogService.Value.ShowMessage(AppResources.ClaimErrorDescription,
                        AppResources.ClaimErrorTitle, AppResources.OkButton);
                }
            }
            finally
            {
                _isProgrammaticTreatmentListUpdate = false;
                _hasPendingChanges = true;
            }
        }

        protected override void OnDeactivated()
        {
            if (_addEditTreatmentDetailsViewModel != null)
            {
                // Unsubscribing stops a dropped view model from still adding lines here; the next
                // access builds a new one with a fresh subscription.
                _addEditTreatmentDetailsViewModel.AddItem -= AddItem;
                _addEditTreatmentDetailsViewModel = null;
            }

            base.OnDeactivated();
        }

        protected override async Task AddItemAsync(Action<bool> setIsBusy)
        {
            // Reading the property also creates the edit view model if needed, so the co-payment
            // is ready before the base add flow runs.
            await AddEditTreatmentDetailsViewModel.LoadCoPaymentAsync();
            await base.AddItemAsync(setIsBusy);
        }

        protected override async Task EditItemAsync(ProcedureLine selectedItem, Action deselectItem)
        {
            await AddEditTreatmentDetailsViewModel.LoadCoPaymentAsync();
            await base.EditItemAsync(selectedItem, deselectItem);
        }

        protected override void UpdateTreatmentsList()
        {
            foreach (var treatmentItem in TreatmentList)
            {
                // A missing date falls back to the type's default value before the comparison.
                var dateOfTreatment = treatmentItem.DateOfTreatment.GetValueOrDefault();

                // Each line's update is queued on the main thread and not awaited, so InArrears
                // may change after this method returns. Example: online, check date 1 March,
                // treatment 5 March and ShowArrearsMessage true gives InArrears true; without a
                // check date InArrears is left as it was.
                _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    if (_arrearsCheckDate.HasValue)
                    {
                        treatmentItem.InArrears = _isOnline &&
                                                  dateOfTreatment > _arrearsCheckDate.Value &&
                                                  ShowArrearsMessage;
                    }
                });
            }
        }

        protected override void UpdateFlowTotalCost()
        {
            if (ClaimFlow is ClaimFlowModel expandableListClaimFlow)
            {
                expandableListClaimFlow.TotalCost = TotalCost;
            }
        }

        protected override decimal CalculateTotalCost(IEnumerable<ProcedureLine> itemsForSection)
        {
            // Example: lines of Cost 10.50 with Qty 2 and Cost 4 with Qty 1 give 21 + 4 = 25; an
            // empty sequence gives 0.
            return itemsForSection.Sum(treatmentItemModel => treatmentItemModel.Cost * (decimal)treatmentItemModel.Qty);
        }

        protected override void UpdateFlowList()
        {
            if (_isProgrammaticTreatmentListUpdate)
            {
                return;
            }

            if (ClaimFlow is ClaimFlowModel expandableListClaimFlow)
            {
                // The flow model is given the TreatmentList itself rather than a copy of its
                // items.
                expandableListClaimFlow.TreatmentList = TreatmentList;
            }
        }

        private PharmacyItemEditViewModel CreateTreatmentDetailsViewModel()
        {
            var viewModel = new PharmacyItemEditViewModel(
                _membershipService,
                _analyticsTracker,
                _dialogService,
                _azurePharmacySearchApi,
                _claimFlowContext,
                _mainThreadDispatcher,
                _claimsLookupService);
            viewModel.AddItem += AddItem;
            return viewModel;
        }

        private void ShowCoPaymentInfo()
        {
            ((NavigationService)_navigationService.Value).NavigateTo(ViewNames.ClaimFormPopupPage,
                DialogService.PopupScreenType.CoPayment);
            // The event carries one key-value pair, the name of the current modality of ClaimFlow,
            // and is logged after navigation to the popup.
            var modalityNameRead = new List<KeyValuePair<string, string>>
            {
                new(AnalyticsEvents.ClaimModalityName,
                    ClaimFlow.CurrentModality.Name),
            };
            _analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimCoPaymentInfoOpen,
                modalityNameRead);
        }
        /// <summary>
        /// Handler for the edit view model's AddItem event; each raised line is appended to
        /// TreatmentList.
        /// </summary>
        private void AddItem(object sender, ProcedureLine obj)
        {
            TreatmentList.Add(obj);
        }
    }
}
