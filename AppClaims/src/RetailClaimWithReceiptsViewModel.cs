/*
 * Drives the retail claim flow with receipts. It adds the treatment list and a step sequence that
 * starts with attachments on top of ClaimWithAttachmentsViewModel, which holds the attachments and
 * builds the request. Each lifecycle override handles TreatmentList and then calls the base.
 * Initialise, RestoreState, SaveState and OnDeactivated therefore do the treatment-list work
 * first, then the attachment work, and finally the RetailClaimFlowBase work.
 * BuildTreatmentItemsList is the piece the base request builder needs from this class.
 */
namespace App.Claims;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using Newtonsoft.Json;

/// <summary>
/// ViewModel for the Claims with receipts flow for retail.
/// </summary>
internal sealed class RetailClaimWithReceiptsViewModel : ClaimWithAttachmentsViewModel, IMemberSelection, ITreatmentStep<TreatmentItem3>, IClaimFlowStep, IStepList
{
    /// <summary>
    /// Created on first read by the TreatmentList getter and replaced wholesale on restore.
    /// </summary>
    private ObservableCollection<TreatmentItem3>? treatmentList;

    /// <summary>
    /// The same steps as the no-receipt flow, with AttachmentsStep placed first.
    /// </summary>
    private readonly IEnumerable<ClaimStep> steps = new[]
    {
            ClaimStep.AttachmentsStep,
            ClaimStep.DomesticSelectProvider,
            ClaimStep.TreatmentItems,
            ClaimStep.PaymentDetails,
            ClaimStep.ClaimReviewStep,
            ClaimStep.GenericTermsAndConditions
        };

    public RetailClaimWithReceiptsViewModel(
        System.Lazy<IUserFeedbackService> fileFactory,
        System.Lazy<IMembershipSession> navigationService,
        System.Lazy<IMembershipApi> membershipApi,
        System.Lazy<IClaimCache> connectivityService,
        System.Lazy<IClaimNavigation2> tealium,
        System.Lazy<IStatisticsService> claimApi,
        System.Lazy<IExceptionLogger> productReferenceApiManager,
        System.Lazy<IClaimQueue> context,
        System.Lazy<IExtrasUsageService> benefitsService,
        System.Lazy<IAnalyticsService> dependencyService,
        System.Lazy<IClaimFlowService> claimFlowStorage,
        System.Lazy<IPersistentQueue> userFacingError,
        System.Lazy<IJobQueueProcessor> configuration,
        System.Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger)
        : base(fileFactory, navigationService, membershipApi, connectivityService, tealium, claimApi, productReferenceApiManager, context, benefitsService, dependencyService, claimFlowStorage, userFacingError, configuration, messenger)
    {
    }

    /// <inheritdoc/>
    public ObservableCollection<TreatmentItem3> TreatmentList
    {
        // The ??= operator creates an empty collection on the first read, so callers never receive
        // null.
        get => this.treatmentList ??= new ObservableCollection<TreatmentItem3>();
        set => this.SetAndNotify(ref this.treatmentList, value);
    }

    /// <inheritdoc />
    public IEnumerable<ClaimStep> Steps => this.steps;

    /// <inheritdoc />
    public override void Initialise()
    {
        // IsDirty stays true across base.Initialise, which also subscribes the attachment list,
        // and is set to false only after the treatment list is wired.
        this.IsDirty = true;
        base.Initialise();

        this.TreatmentList.CollectionChanged += this.OnCollectionChanged;
        this.IsDirty = false;
    }

    /// <inheritdoc/>
    public override void RestoreState(Dictionary<string, string> state)
    {
        this.IsDirty = true;
        string? treatmentItems = state.Keys.FirstOrDefault(x => x == nameof(this.TreatmentList));
        if (treatmentItems != null)
        {
            this.TreatmentList = JsonConvert.DeserializeObject<ObservableCollection<TreatmentItem3>>(state[treatmentItems]);
            // Removed before the base call, so ClaimWithAttachmentsViewModel can then remove the
            // attachments key and RetailClaimFlowBase receives only the remaining entries.
            state.Remove(treatmentItems);
        }

        base.RestoreState(state);
        this.IsDirty = false;
    }

    /// <inheritdoc />
    protected override IList<ClaimItem4> BuildTreatmentItemsList()
    {
        // Uses the same mapping as the no-receipt flow but also sets Member on each line. Cost is
        // multiplied by Qty, so 12.50 with Qty 4 gives 50.00.
        return this.TreatmentList.Select(x =>
            new ClaimItem4
            {
                ItemId = x.Item.ItemId,
                Suffix = x.Member.Suffix.GetValueOrDefault(),
                DateOfTreatment = x.DateOfTreatment,
                ProcedureCode = x.Item.ProcedureCode,
                Qty = x.Qty,
                Cost = x.Cost * x.Qty,
                Member = x.Member,
                ProcedureDescription = x.Item.Description,
                NumberOfPatients = 1,
                ItemIdAsString = x.Item.ItemId.ToString()
            }).ToList();
    }

    /// <inheritdoc/>
    protected override void SaveState()
    {
        // Ensures ClaimState exists both for this write and for the base's AddOrUpdate of the
        // attachments JSON, which does no null check of its own.
        if (this.ClaimState == null)
        {
            this.ClaimState = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        }

        // The treatment list is saved first; the base then adds the attachments entry and its own
        // state.
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.TreatmentList), JsonConvert.SerializeObject(this.TreatmentList));
        base.SaveState();
    }

    /// <inheritdoc/>
    protected override void OnDeactivated()
    {
        if (this.TreatmentList != null)
        {
            // Unsubscribes the treatment list here; base.OnDeactivated then unsubscribes the
            // attachment list.
            this.TreatmentList.CollectionChanged -= this.OnCollectionChanged;
        }

        base.OnDeactivated();
    }
}
