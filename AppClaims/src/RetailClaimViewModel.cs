/*
 * Drives the retail claim flow without receipts, from provider selection through terms and
 * conditions. It keeps a list of treatment items the user builds and converts that list into a
 * RetailClaimRequest. Initialise, RestoreState and SaveState each handle the treatment list and
 * delegate the rest to RetailClaimFlowBase. The list is saved as JSON under the key
 * "TreatmentList", and on restore that key is removed from the state dictionary before the base
 * sees it. OnCollectionChanged is attached to the list in Initialise and detached in
 * OnDeactivated.
 */
namespace App.Claims;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using Newtonsoft.Json;

/// <summary>
/// ViewModel for the Claims without receipts flow for retail.
/// </summary>
internal sealed class RetailClaimViewModel : RetailClaimFlowBase<RetailClaimRequest>, IMemberSelection, ITreatmentStep<TreatmentItem3>, IClaimFlowStep, IStepList
{
    /// <summary>
    /// The sequence of steps this flow exposes unchanged through Steps.
    /// </summary>
    private readonly IEnumerable<ClaimStep> steps = new[]
    {
            ClaimStep.DomesticSelectProvider,
            ClaimStep.TreatmentItems,
            ClaimStep.PaymentDetails,
            ClaimStep.ClaimReviewStep,
            ClaimStep.GenericTermsAndConditions
        };

    /// <summary>
    /// Null until first read; the TreatmentList getter creates an empty collection on demand,
    /// including after a restore that deserializes to null.
    /// </summary>
    private ObservableCollection<TreatmentItem3>? treatmentList;

    public RetailClaimViewModel(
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

    /// <inheritdoc />
    public override ClaimFlowType FlowType => ClaimFlowType.RetailNoReceipts;

    /// <inheritdoc/>
    public IEnumerable<ClaimStep> Steps => this.steps;

    /// <inheritdoc/>
    public ObservableCollection<TreatmentItem3> TreatmentList
    {
        // The ??= operator assigns a new empty collection on the first read, so callers never
        // receive null.
        get => this.treatmentList ??= new ObservableCollection<TreatmentItem3>();
        set => this.SetAndNotify(ref this.treatmentList, value);
    }

    /// <inheritdoc/>
    public override void Initialise()
    {
        // IsDirty is held true while base initialisation and the handler wiring run, then set to
        // false, so the flow always ends initialisation marked not dirty, whatever the base
        // changed.
        this.IsDirty = true;
        base.Initialise();

        // Subscribed after base.Initialise, so changes to the list made during base initialisation
        // do not reach OnCollectionChanged.
        this.TreatmentList.CollectionChanged += this.OnCollectionChanged;
        this.IsDirty = false;
    }

    /// <inheritdoc/>
    public override void RestoreState(Dictionary<string, string> state)
    {
        this.IsDirty = true;
        // Looks for an exact match on "TreatmentList"; when the key is absent the current list is
        // kept.
        string? treatmentItems = state.Keys.FirstOrDefault(x => x == nameof(this.TreatmentList));
        if (treatmentItems != null)
        {
            // The deserialized list replaces the collection through SetAndNotify rather than being
            // copied into it; deserialization errors are not caught here and reach the caller.
            this.TreatmentList = JsonConvert.DeserializeObject<ObservableCollection<TreatmentItem3>>(state[treatmentItems]);
            // Removed so that base.RestoreState does not see this key.
            state.Remove(treatmentItems);
        }

        base.RestoreState(state);
        this.IsDirty = false;
    }

    /// <inheritdoc />
    protected override IList<ClaimItem4> BuildTreatmentItemsList()
    {
        // Maps each treatment entry to one claim line, and an empty list gives an empty result.
        // Cost is treated as a unit price and multiplied by Qty, so an entry with Cost 30.00 and
        // Qty 3 sends 90.00. NumberOfPatients is fixed at 1, and Suffix falls back to its type's
        // default when the member has none.
        return this.TreatmentList.Select(x =>
            new ClaimItem4
            {
                ItemId = x.Item.ItemId,
                Suffix = x.Member.Suffix.GetValueOrDefault(),
                DateOfTreatment = x.DateOfTreatment,
                ProcedureCode = x.Item.ProcedureCode,
                Qty = x.Qty,
                Cost = x.Cost * x.Qty,
                ProcedureDescription = x.Item.Description,
                NumberOfPatients = 1,
                ItemIdAsString = x.Item.ItemId.ToString()
            }).ToList();
    }

    /// <inheritdoc/>
    protected override void SaveState()
    {
        // ClaimState can be null at this point, so it is created before the write; base.SaveState
        // therefore also runs with a dictionary present.
        if (this.ClaimState == null)
        {
            this.ClaimState = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        }

        // Stored under nameof(TreatmentList), the same key RestoreState searches for, before the
        // base saves its own entries.
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.TreatmentList), JsonConvert.SerializeObject(this.TreatmentList));
        base.SaveState();
    }

    /// <inheritdoc/>
    protected override RetailClaimRequest BuildClaimRequest()
    {
        // Carries the same member, provider and bank fields as the receipts request, but no posted
        // files or claim type. CurrentModality, SelectedProvider and LoggedInPerson must be set,
        // or the null-forgiving dereferences throw.
        return new RetailClaimRequest
        {
            ClaimantPersonId = this.claimDataService.Value.Membership.LoggedInPersonId,
            Email = this.EmailAddress,
            ModalityId = this.CurrentModality!.ModalityId,
            ModalityTitle = this.CurrentModality.Name,
            Suffix = this.claimDataService.Value.Membership.LoggedInPerson!.Suffix,
            ProviderNumber = this.SelectedProvider!.ProviderId,
            Title = this.SelectedProvider?.ProviderName,
            ProviderAddress = this.SelectedProvider?.Address1,
            AccountInformation = new BankAccount3
            {
                Bsb = this.AccountBsb,
                AccountName = this.AccountName,
                AccountNumber = this.AccountNumber
            },
            CheckThreatMatrix = false,
            TreatmentItems = this.BuildTreatmentItemsList()
        };
    }

    /// <inheritdoc/>
    protected override void OnDeactivated()
    {
        if (this.TreatmentList != null)
        {
            // Detaches the handler attached in Initialise before the base deactivates.
            this.TreatmentList.CollectionChanged -= this.OnCollectionChanged;
        }

        base.OnDeactivated();
    }
}
