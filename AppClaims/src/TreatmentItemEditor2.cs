/*
 * Provides a base view model for adding or editing one claim treatment item, with concrete item
 * types supplied by derived classes. AddItem or EditItem seeds the fields and the provider.
 * LoadModality then reads the claim form type and the shared treatment list, and adds the cost
 * rules that suit that form. The add, update and cancel commands each validate or confirm first,
 * then hand the item to the derived class, raise ItemChanged and show a snackbar. Date rules read
 * the provider, so AddItem or EditItem must run before validation. Analytics pass through
 * LogEvent, which ShouldSuppressAnalytics can silence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims;

/// <summary>
/// Claims treatment view model.
/// </summary>
/// <typeparam name="T">Claim Item type.</typeparam>
public abstract class TreatmentItemEditor2<T> : ValidatableModel<TreatmentItemEditor2<T>>
    where T : TreatmentBase
{
    /// <summary>
    /// Default ceiling for TreatmentCost, exposed through the virtual MaxItemCost so a derived
    /// editor can use a different limit.
    /// </summary>
    private const decimal MaxTreatmentCost = 99999.05m;

    /// <summary>
    /// Upper bound for the Medicare benefit, inclusive: 20000 passes and 20000.01 fails.
    /// </summary>
    private const decimal MaxMedicareBenefit = 20000m;

    /// <summary>
    /// Non-domestic forms require a cost strictly above this, so a cost of 0 fails.
    /// </summary>
    private const decimal MinimumCost = 0m;

    /// <summary>
    /// Backing store for the ItemChanged event; subscribing, unsubscribing and raising all go
    /// through it.
    /// </summary>
    private readonly WeakEvent.WeakEventSource<T> itemChangedSource = new();
    private readonly Lazy<IMembershipSession> session;
    private readonly Lazy<IAnalyticsService> analytics;
    private readonly Lazy<IUserFeedbackService> userFeedbackService;
    private readonly decimal maxItemCost = MaxTreatmentCost;
    private readonly string maxItemCostError = AppResources.ClaimScreenAddTreatmentCostMaxError;

    /// <summary>
    /// Item to edit.
    /// </summary>
    protected T currentItem;
    protected int modalityId;
    private string modalityName;
    private decimal treatmentCost;
    private decimal? treatmentMedicareBenefit;
    private ClaimFormType? formType;
    /// <summary>
    /// Shared list taken from the parent step; it stays null until LoadModality gets an
    /// ITreatmentStep&lt;T&gt;, and the cost rules handle null.
    /// </summary>
    private ObservableCollection<T> treatmentList;
    /// <summary>
    /// Set by EditItem and cleared by AddItem; the single-item cost and benefit rules apply only
    /// while it is true.
    /// </summary>
    private bool isEditMode;
    /// <summary>
    /// Set from outside; IsCostEntered fails while it is true, even when a cost value is present.
    /// </summary>
    private bool treatmentCostFieldIsEmpty;
    private DateTime? treatmentDate;
    private HealthProvider provider;
    private CoveredPerson treatmentMember;
    private readonly RelayCommand<Action> addItemCommand;
    private readonly RelayCommand<Action> updateItemCommand;
    private readonly RelayCommand<Action> cancelUpdateCommand;
    private bool shouldSuppressAnalytics;
    private readonly List<CoveredPerson> membersList;
    /// <summary>
    /// Only the constructor could assign this readonly field and it does not, so it stays false
    /// unless a derived class overrides ContainsDateBasedCostValidation.
    /// </summary>
    private readonly bool containsDateBasedCostValidation;

    protected TreatmentItemEditor2(Lazy<IMembershipSession> session, Lazy<IAnalyticsService> analytics, Lazy<IUserFeedbackService> userFeedbackService)
    {
        this.session = session;
        this.analytics = analytics;
        this.userFeedbackService = userFeedbackService;

        // Snapshot taken once at construction; a null session or member list yields an empty list,
        // so FindMember's fallbacks can return null.
        membersList = session.Value?.MembersAuthorizedToClaimFor?.ToList() ?? new List<CoveredPerson>();
        addItemCommand = new RelayCommand<Action>(OnAddItem);
        updateItemCommand = new RelayCommand<Action>(OnUpdateItem);
        cancelUpdateCommand = new RelayCommand<Action>(OnCancelUpdate);

        // Registers the date rules, the derived rules and the max-cost rule; form-specific cost
        // rules come later from LoadModality.
        AddValidations();
    }

    /// <summary>
    /// Event that is raised when a new treatment item is created.
    /// </summary>
    public event EventHandler<T> ItemChanged
    {
        add => itemChangedSource.Subscribe(value);
        remove => itemChangedSource.Unsubscribe(value);
    }

    public RelayCommand<Action> AddItemCommand
    {
        get => addItemCommand;
    }

    public RelayCommand<Action> UpdateItemCommand
    {
        get => updateItemCommand;
    }

    public RelayCommand<Action> CancelUpdateCommand
    {
        get => cancelUpdateCommand;
    }

    public virtual CoveredPerson TreatmentMember
    {
        get => treatmentMember;
        set
        {
            // Captured before SetProperty so the Suffix check below can see both the old and the
            // new member.
            var previousMember = TreatmentMember;

            // SetProperty reports no change when the same member is assigned again, so no
            // analytics event fires then.
            if (!SetProperty(ref treatmentMember, value))
            {
                return;
            }

            // Fires when either side has a positive Suffix: switching from a member with Suffix 0
            // to one with Suffix 2 logs, and 0 to 0 does not.
            if (previousMember?.Suffix > 0 || TreatmentMember?.Suffix > 0)
            {
                TrackEvent(StringTable.Text103);
            }
        }
    }

    public DateTime? TreatmentDate
    {
        get => treatmentDate;
        set
        {
            // The time part is stripped first, so 10:00 and 15:00 on the same day count as an
            // unchanged value and skip the checks below.
            if (!SetProperty(ref treatmentDate, value?.Date))
            {
                return;
            }

            if (ContainsDateBasedCostValidation)
            {
                // Cost rules may depend on the date, so cost is rechecked whenever the date
                // changes.
                ValidateFieldName(nameof(TreatmentCost));
            }

            // This only logs a suspended-provider event; blocking the date is left to the
            // IsProviderActiveOnDate rule. With no provider set, nothing is logged.
            if (TreatmentDate.HasValue && provider != null && !provider.IsOutsideSuspension(TreatmentDate.Value))
            {
                var trackingDictionary = new List<KeyValuePair<string, string>>
                {
                    new (StringTable.Text022, ProviderId),
                    new (StringTable.Text014, AppResources.ProviderNotActiveAtDOSMessage),
                };

                LogEvent(StringTable.Text100, trackingDictionary);
            }
        }
    }

    public decimal TreatmentCost
    {
        get => treatmentCost;
        set
        {
            // No validation runs here; all rules run only when Validate is called.
            SetProperty(ref treatmentCost, value);
        }
    }

    public decimal? TreatmentMedicareBenefit
    {
        get => treatmentMedicareBenefit;
        set
        {
            SetProperty(ref treatmentMedicareBenefit, value);
        }
    }

    public bool TreatmentCostFieldIsEmpty
    {
        get
        {
            return treatmentCostFieldIsEmpty;
        }

        set
        {
            SetProperty(ref treatmentCostFieldIsEmpty, value);
        }
    }

    public bool IsDomesticMedical
    {
        get
        {
            // Chooses between the two sets of cost rules in AddCostValidations.
            return formType == ClaimFormType.DomesticMedical;
        }
    }

    public bool ShouldSuppressAnalytics
    {
        get => shouldSuppressAnalytics;
        // Plain field with no change notification; it is read on each LogEvent call.
        set => shouldSuppressAnalytics = value;
    }

    public List<CoveredPerson> MembersList
    {
        get { return membersList; }
    }

    /// <summary>
    /// Sets modality data from instance of parent the calling class.
    /// </summary>
    /// <param name="parent">Parent instance.</param>
    public void LoadModality(IClaimFlow parent)
    {
        // With no modality, nothing is set and no cost rules are added.
        if (parent?.CurrentModality is null)
        {
            return;
        }

        modalityName = parent.CurrentModality.Name;
        formType = parent.CurrentModality.FormType;
        modalityId = parent.CurrentModality.ModalityId;

        // A parent that is not a typed treatment step still provides the modality data, but
        // treatmentList stays null and no cost rules are added.
        if (parent is not ITreatmentStep<T> typedParent)
        {
            return;
        }

        treatmentList = typedParent.TreatmentList;

        // Cost rules depend on formType, so they are added only after it has been set above.
        AddCostValidations();
    }

    protected string ProviderId
    {
        get
        {
            return provider?.ProviderId;
        }
    }

    protected virtual bool ContainsDateBasedCostValidation
    {
        get => containsDateBasedCostValidation;
    }

    protected virtual decimal MaxItemCost
    {
        get => maxItemCost;
    }

    protected virtual string MaxItemCostError
    {
        get => maxItemCostError;
    }

    protected abstract bool HasItemChanged();

    protected abstract void AddChildValidationRules();

    public abstract T CreateCopy(T item);

    protected abstract T CreateNewItem();

    protected abstract bool UpdateItem(T item);

    private void AddValidations()
    {
        AddRule(x => x.TreatmentDate, x => x.TreatmentDate.HasValue, AppResources.ClaimScreenAddTreatmentDateEmptyError);
        // Compares against the current time: a date two years and one day before now fails.
        AddRule(x => x.TreatmentDate, x => x.TreatmentDate.HasValue && (DateTime.Now.AddYears(-2) <= x.TreatmentDate.Value), AppResources.ClaimScreenAddTreatmentDateLessThan2YearsError);
        // A null date falls back to now, so the empty-date rule above reports that case.
        AddRule(x => x.TreatmentDate, x => IsProviderActiveOnDate(x), AppResources.ProviderNotActiveAtDOSMessage);
        // Derived rules are registered between the date rules and the max-cost rule.
        AddChildValidationRules();
        // The error text is read once here at construction, while the limit is read through
        // MaxItemCost on every validation.
        AddRule(x => x.TreatmentCost, x => IsCostWithinLimit(x), MaxItemCostError);
    }

    /// <summary>
    /// Set instance values for edit mode.
    /// </summary>
    /// <param name="providerCategory">Selected provider category.</param>
    /// <param name="item">Item to edit.</param>
    public virtual void EditItem(HealthProvider providerCategory, T item)
    {
        // Keeps the original reference, so UpdateItem can apply changes to it and
        // IsEditedItemCostValid can match it by reference in treatmentList.
        currentItem = item;
        // Assigned through the property, so the Suffix analytics event can fire while loading
        // unless ShouldSuppressAnalytics is set.
        TreatmentMember = item.Member;
        provider = providerCategory;

        TreatmentCost = item.Cost;
        // The setter strips the time, may recheck cost and may log a suspended-provider event.
        TreatmentDate = item.DateOfTreatment;
        TreatmentMedicareBenefit = item.MedicareBenefit;

        isEditMode = true;
    }

    /// <summary>
    /// Set instance values for add mode.
    /// </summary>
    /// <param name="providerCategory">Provider selected.</param>
    /// <param name="memberId">Member selected.</param>
    /// <param name="claimLodgementDate">Claim lodgement date.</param>
    public virtual void AddItem(HealthProvider providerCategory, long? memberId, DateTime? claimLodgementDate)
    {
        provider = providerCategory;
        // FindMember falls back to the logged-in person, then to the first authorized member.
        TreatmentMember = FindMember(memberId);

        TreatmentCost = decimal.Zero;
        // Defaults to the lodgement date, or to today when there is none.
        TreatmentDate = claimLodgementDate ?? DateTime.Today.Date;

        TreatmentMedicareBenefit = null;

        isEditMode = false;
    }

    protected virtual async Task AddItemAsync(Action afterValidation)
    {
        // If any rule fails, the method stops with no side effects and afterValidation is not
        // invoked.
        if (!Validate())
        {
            return;
        }

        // The callback runs before the new item is built and ItemChanged is raised.
        afterValidation?.Invoke();

        RaiseItemChanged(CreateNewItem());
        // The half-second pause delays the snackbar and the state reset until after the event has
        // been raised.
        await Task.Delay(TimeSpan.FromSeconds(0.5));

        userFeedbackService.Value.ShowSnackBar(AppResources.ClaimScreenTreatmentItemAdded, SnackBarStyle.Default);
        ClearPriorState();
    }

    protected virtual async Task UpdateItemAsync(Action afterValidation)
    {
        if (!Validate())
        {
            return;
        }

        // The derived class changes currentItem before the callback runs; the callback runs even
        // when nothing changed, but the snackbar shows only when UpdateItem returns true.
        var updated = UpdateItem(currentItem);

        afterValidation?.Invoke();

        if (!updated)
        {
            return;
        }

        await Task.Delay(TimeSpan.FromSeconds(0.5));

        userFeedbackService.Value.ShowSnackBar(AppResources.ClaimScreenTreatmentItemUpdated, SnackBarStyle.Default);
    }

    private void AddCostValidations()
    {
        // Non-domestic forms only need a positive cost; domestic medical forms get the list-aware
        // cost rules and all Medicare benefit rules.
        if (!IsDomesticMedical)
        {
            AddCostRequiredRule();
        }
        else
        {
            AddFirstItemCostRule();

            AddSingleEditedItemCostRule();

            AddMedicareBenefitRequiredRule();

            AddMedicareBenefitPositiveRule();

            AddMedicareBenefitLimitRules();
        }
    }

    private void AddCostRequiredRule()
    {
        AddRule(x => x.TreatmentCost, x => x.TreatmentCost > MinimumCost, AppResources.ClaimScreenAddTreatmentCostError);
    }

    private void AddFirstItemCostRule()
    {
        AddRule(vm => vm.TreatmentCost, IsCostEntered, AppResources.ClaimScreenAddTreatmentCostError);
    }

    private void AddSingleEditedItemCostRule()
    {
        AddRule(x => x.TreatmentCost, IsEditedItemCostValid, AppResources.ClaimScreenAddTreatmentCostMoreThanZeroError);
    }

    private void AddMedicareBenefitRequiredRule()
    {
        AddRule(vm => vm.TreatmentMedicareBenefit, (x) => x.TreatmentMedicareBenefit.HasValue, AppResources.ClaimScreenAddTreatmentCostError);
    }

    private void AddMedicareBenefitPositiveRule()
    {
        AddRule(
            vm => vm.TreatmentMedicareBenefit,
            IsMedicareBenefitValid,
            AppResources.ClaimScreenAddTreatmentCostMoreThanZeroError);
    }

    /// <summary>
    /// Validates a treatment medicare benefit and treatment cost.
    /// </summary>
    private void AddMedicareBenefitLimitRules()
    {
        AddRule(vm => vm.TreatmentMedicareBenefit, IsMedicareBenefitWithinCost, AppResources.ClaimScreenAddTreatmentMedicareBenefitCostMaxError);

        // Fails when the benefit is null, so a missing benefit gets this message as well as the
        // required message.
        AddRule(vm => vm.TreatmentMedicareBenefit, x => x != null && x.TreatmentMedicareBenefit.HasValue && x.TreatmentMedicareBenefit.Value <= MaxMedicareBenefit, AppResources.ClaimScreenAddTreatmentMedicareBenefitCostMaxLimitError);
    }

    private void TrackEvent(string eventName, List<KeyValuePair<string, string>> trackingDictionary = null)
    {
        // Starts from the membership category pairs, appends any extra pairs and finally the
        // modality name, which stays null until LoadModality runs.
        var keyValuePairs = analytics.Value.MembershipCategoryData();

        if (trackingDictionary != null)
        {
            keyValuePairs.AddRange(trackingDictionary.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)));
        }

        keyValuePairs.Add(new KeyValuePair<string, string>(StringTable.Text021, modalityName));

        LogEvent(eventName, keyValuePairs);
    }

    /// <summary>
    /// Raises the ItemChanged event.
    /// </summary>
    /// <param name="treatment">The treatment event data.</param>
    private void RaiseItemChanged(T treatment)
    {
        itemChangedSource.Raise(this, treatment);
    }

    private async Task ConfirmDiscardAsync(Action afterValidation)
    {
        // Asks for confirmation only when the derived class reports changes; declining returns
        // without logging or invoking the callback.
        if (HasItemChanged())
        {
            if (!await userFeedbackService.Value.ShowConfirmDialogAsync(AppResources.ClaimScreenTreatmentDiscardChangesMessage, AppResources.ClaimScreenTreatmentDiscardChangesTitle, AppResources.ClaimScreenTreatmentDiscardChangesButton, AppResources.BackButton))
            {
                return;
            }
        }

        LogEvent(StringTable.Text123, null);

        afterValidation?.Invoke();
    }

    private CoveredPerson FindMember(long? memberId)
    {
        var membershipSession = session.Value;

        var authenticatedPerson = membershipSession.Membership?.LoggedInPerson;

        // A null memberId matches no one, and a null Membership gives a null person; either case
        // falls through to the fallbacks.
        var person = membershipSession.Membership?.PersonsCovered.FirstOrDefault(m => memberId.HasValue && m.PersonId == memberId.Value);

        CoveredPerson member = null;

        if (person != null)
        {
            member = person;
        }
        else
        {
            // Prefers the logged-in person if they are in the authorized list, then the first
            // authorized member, and gives null when the list is empty.
            if (authenticatedPerson != null)
            {
                member = MembersList.FirstOrDefault(m => m.PersonId == authenticatedPerson.PersonId);
            }

            if (member == null)
            {
                member = MembersList.FirstOrDefault();
            }
        }

        return member;
    }

    /// <summary>
    /// Logs Event to Anaytics Manager.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="customProperties">Track event custom properties.</param>
    private void LogEvent(string eventName, List<KeyValuePair<string, string>> customProperties)
    {
        if (ShouldSuppressAnalytics)
        {
            return;
        }

        analytics.Value.LogEvent(eventName: eventName, eventData: customProperties);
    }

    /// <summary>
    /// The command calls a void handler, so the async work is awaited inside an async void wrapper.
    /// </summary>
    private async void OnAddItem(Action afterValidation)
    {
        await AddItemAsync(afterValidation);
    }

    private async void OnUpdateItem(Action afterValidation)
    {
        await UpdateItemAsync(afterValidation);
    }

    private async void OnCancelUpdate(Action afterValidation)
    {
        await ConfirmDiscardAsync(afterValidation);
    }

    private bool IsProviderActiveOnDate(TreatmentItemEditor2<T> x)
    {
        // A null date is checked against the current time.
        return provider.IsOutsideSuspension(x.TreatmentDate ?? DateTime.Now);
    }

    private bool IsCostWithinLimit(TreatmentItemEditor2<T> x)
    {
        return x.TreatmentCost <= MaxItemCost;
    }

    private bool IsCostEntered(TreatmentItemEditor2<T> x)
    {
        // With a null list, null != 0 is true, so only the empty-field flag decides. With an empty
        // list and a cost of 0 the rule fails; otherwise it passes unless the field is flagged
        // empty.
        if (treatmentList?.Count != 0 || x.TreatmentCost != decimal.Zero)
        {
            return !TreatmentCostFieldIsEmpty;
        }

        return false;
    }

    private bool IsEditedItemCostValid(TreatmentItemEditor2<T> x)
    {
        // Only items with a positive cost count toward the rule.
        var itemsWithCost = treatmentList?.Where(t => t.Cost > 0).ToList();

        if (itemsWithCost == null || !itemsWithCost.Any())
        {
            return true;
        }

        // Stops the only costed item from being zeroed: with costs [50, 0], editing the 50 item
        // down to 0 fails, while with two costed items it passes.
        if (itemsWithCost.Count == 1 && isEditMode && itemsWithCost[0] == currentItem)
        {
            return x.TreatmentCost != decimal.Zero;
        }

        return true;
    }

    private bool IsMedicareBenefitValid(TreatmentItemEditor2<T> x)
    {
        var itemsWithMedicareBenefit = treatmentList?.Where(t => t.MedicareBenefit > 0).ToList();

        if (itemsWithMedicareBenefit == null || !itemsWithMedicareBenefit.Any())
        {
            // When no listed item has a benefit, this item needs a positive one; a null benefit
            // makes the lifted comparison false.
            return TreatmentMedicareBenefit > 0;
        }

        if (itemsWithMedicareBenefit.Count == 1 && isEditMode && itemsWithMedicareBenefit[0] == currentItem)
        {
            // A null benefit counts as zero here, so it fails in this case.
            return x.TreatmentMedicareBenefit.GetValueOrDefault() != decimal.Zero;
        }

        return true;
    }

    private bool IsMedicareBenefitWithinCost(TreatmentItemEditor2<T> x)
    {
        if (x.TreatmentMedicareBenefit.HasValue)
        {
            // The benefit may equal the cost: with a cost of 100, a benefit of 80 or 100 passes
            // and 120 fails.
            return x.TreatmentMedicareBenefit <= TreatmentCost;
        }

        return false;
    }
}
