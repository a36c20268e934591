/*
 * A treatment list for consult claims that keeps its ProcedureLine collection in step with a
 * ConsultClaimFlow. Saved lines are copied from the flow into TreatmentList on load. While that
 * copy runs, flags turn off analytics and stop the list being written back to the flow. A lazily
 * built PharmacyItemSearchViewModel acts as the item editor, and its ItemChanged event appends
 * lines; it is unhooked and dropped on deactivation. Co-payment data is loaded into the editor
 * before each base add or edit, and the total (cost times quantity) is pushed back to the flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.DialogService;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims;

public sealed class ClaimTreatmentsViewModel4 : TreatmentListViewModelBase<ClaimTreatmentsViewModel4, PharmacyItemSearchViewModel, ProcedureLine>
{
    private readonly Lazy<IMembershipSession> membershipSession;
    private readonly Lazy<IAnalyticsService> analyticsService;
    private readonly Lazy<IUserFeedbackService> userFeedbackService;
    private readonly Lazy<IAzurePharmacySearchApi> pharmacySearchApi;
    private readonly Lazy<IBackstackNavigationService> backstackNavigationService;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private readonly Lazy<IModalityService> modalityService;
    /// <summary>
    /// True only while LoadSavedItems is copying lines in, so that UpdateFlowList does not write
    /// the list back to the flow partway through the copy.
    /// </summary>
    private bool isLoadingSavedItems;
    /// <summary>
    /// Built on the first read of AddEditTreatmentDetailsViewModel and cleared in OnDeactivated, so
    /// a later read creates a fresh editor with a new subscription.
    /// </summary>
    private PharmacyItemSearchViewModel itemEditor;
    private readonly RelayCommand showCoPaymentInfoCommand;
    public ClaimTreatmentsViewModel4(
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
        Lazy<IAzurePharmacySearchApi> pharmacySearchApi,
        Lazy<IMessagingService> messagingService,
        Lazy<IModalityService> modalityService)
        : base(membershipSession, userFeedbackService, redirectService, analyticsService, claimFlowService, mainThreadDispatcher, backstackNavigationService, paymentService, dateFormatter, exceptionLogger, configurationService, messagingService)
    {
        this.membershipSession = membershipSession;
        this.analyticsService = analyticsService;
        this.userFeedbackService = userFeedbackService;
        this.pharmacySearchApi = pharmacySearchApi;
        this.backstackNavigationService = backstackNavigationService;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.modalityService = modalityService;
        this.showCoPaymentInfoCommand = new RelayCommand(ShowCoPaymentInfo);
    }

    public override PharmacyItemSearchViewModel AddEditTreatmentDetailsViewModel
    {
        get
        {
            // Reuses the cached editor; a new one is created and subscribed only when none exists.
            return itemEditor =
                itemEditor ??
                CreateItemEditor();
        }
    }

    public RelayCommand ShowCoPaymentInfoCommand => showCoPaymentInfoCommand;

    public override void LoadSavedItems()
    {
        // Only a ConsultClaimFlow with at least one saved line is loaded; a null or empty list
        // leaves TreatmentList untouched.
        if (ClaimFlow is ConsultClaimFlow consultFlow && consultFlow.TreatmentList?.Count > 0)
        {
            SuppressAnalytics = true;
            isLoadingSavedItems = true;
            try
            {
                // The lines are copied to an array before Clear because UpdateFlowList may have
                // made the flow's list this same TreatmentList instance, which Clear would
                // otherwise empty.
                var copyList = new ProcedureLine[consultFlow.TreatmentList.Count];

                consultFlow.TreatmentList.CopyTo(copyList, 0);
                TreatmentList.Clear();
                
                foreach (var treatment in copyList)
                {
                    TreatmentList.Add(treatment);
                }

                // Computed once after all lines are in; for example, lines of 10 × 2 and 5 × 1
                // give 25.
                TotalCost = CalculateTotalCost(TreatmentList);
                // One snackbar is shown for the whole list, however many lines have invalid dates.
                if (TreatmentList.Any(t => !t.IsDateValid))
                {
                    userFeedbackService.Value.ShowSnackBar(AppResources.ClaimScreenAddTreatmentDateErrors, SnackBarStyle.Default, null, null, false);
                }
            }
            finally
            {
                // Reset in finally so that a throwing add or snackbar still leaves later changes
                // tracked and written back.
                isLoadingSavedItems = false;
                SuppressAnalytics = false;
            }
        }
    }

    protected override void OnDeactivated()
    {
        if (itemEditor != null)
        {
            // Unsubscribing before dropping the editor keeps a detached editor from adding lines
            // to this list.
            itemEditor.ItemChanged -= OnItemChanged;
            itemEditor = null;
        }

        base.OnDeactivated();
    }

    protected override async Task AddItemAsync(Action<bool> onToastShown)
    {
        // The co-payment load is awaited before the base add step runs.
        await AddEditTreatmentDetailsViewModel.LoadCoPaymentAsync();
        await base.AddItemAsync(onToastShown);
    }

    protected override async Task EditItemAsync(ProcedureLine treatment, Action onTreatmentItemAdded)
    {
        await AddEditTreatmentDetailsViewModel.LoadCoPaymentAsync();
        await base.EditItemAsync(treatment, onTreatmentItemAdded);
    }

    protected override void UpdateTreatmentsList()
    {
        foreach (var treatment in TreatmentList)
        {
            var dateOfTreatment = treatment.DateOfTreatment.GetValueOrDefault();

            // Each update is queued on the main thread without being awaited, so this method
            // returns before the flags are set.
            mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // With no cut-off date, the line's flag is left as it was rather than cleared.
                if (!ServiceCutOffDate.HasValue)
                {
                    return;
                }

                // A line is in arrears only if it was treated strictly after the cut-off and both
                // HasCutOffDate and ShowArrearsMessage are true.
                treatment.InArrears = HasCutOffDate && dateOfTreatment > ServiceCutOffDate.Value && ShowArrearsMessage;
            });
        }
    }
    
    protected override void UpdateFlowTotalCost()
    {
        if (ClaimFlow is ConsultClaimFlow consultFlow)
        {
            consultFlow.TotalCost = TotalCost;
        }
    }

    protected override decimal CalculateTotalCost(IEnumerable<ProcedureLine> treatments) => treatments.Sum(t => t.Cost * t.Qty);

    protected override void UpdateFlowList()
    {
        // Skipped during LoadSavedItems so that the flow's list is not replaced while it is being
        // copied.
        if (isLoadingSavedItems)
        {
            return;
        }

        if (ClaimFlow is ConsultClaimFlow consultFlow)
        {
            // This assigns the same collection instance, so later changes to TreatmentList are
            // visible through the flow.
            consultFlow.TreatmentList = TreatmentList;
        }
    }

    private PharmacyItemSearchViewModel CreateItemEditor()
    {
        var vm = new PharmacyItemSearchViewModel(membershipSession, analyticsService, userFeedbackService, pharmacySearchApi, exceptionLogger, mainThreadDispatcher, modalityService);
        vm.ItemChanged += OnItemChanged;
        return vm;
    }

    private void ShowCoPaymentInfo()
    {
        backstackNavigationService.Value.NavigateTo(
            ViewNames.ClaimFormPopupPage,
            PopupScreenType.CoPayment);

        // The event carries the current modality's name under a single parameter key.
        var eventParameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(StringTable.Text021, ClaimFlow.CurrentModality.Name)
        };

        analyticsService.Value.LogEvent(StringTable.Text130, eventParameters, false, false, null);
    }

    private void OnItemChanged(object item, ProcedureLine treatment)
    {
        // Each ItemChanged event appends the reported line; no existing line is replaced here.
        TreatmentList.Add(treatment);
    }
}
