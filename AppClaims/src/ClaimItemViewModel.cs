/*
 * Edits one treatment line of a claim, turning the typed item text into a fee schedule item. Each
 * text change cancels the previous lookup through the shared token source. Text that passes the
 * pattern check is looked up through the claim API on a background task, and the result is posted
 * back on the main thread into ClaimItem and revalidated. Editing loads fields from an existing
 * ClaimItemViewModel2 into the properties. Saving either builds a new ClaimItemViewModel2 or
 * writes the properties back, and HasItemChanged compares the two field by field.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

#nullable enable 

public sealed class ClaimItemViewModel : TreatmentItemEditor2<ClaimItemViewModel2>
{
    /// <summary>
    /// Item name that is rejected as a lookup result for domestic medical claims, which leaves
    /// ClaimItem null.
    /// </summary>
    const string MedicalItemText = "Medical Item";
    /// <summary>
    /// Format string handed to DateTime.ToString with the invariant culture when sending the
    /// treatment date to the lookup.
    /// </summary>
    const string TreatmentDateFormat = "DATE_FORMAT";
    /// <summary>
    /// Each service is wrapped in Lazy, so it is resolved only on its first Value access.
    /// </summary>
    readonly Lazy<IClaimApi> claimApi;
    readonly Lazy<IMainThreadDispatcher> mainThreadService;
    readonly Lazy<IExceptionLogger> exceptionLogger;

    /// <summary>
    /// Token source for the latest lookup; it is replaced on every text change, and cancelling the
    /// old one makes a stale lookup end in OperationCanceledException.
    /// </summary>
    CancellationTokenSource? tokenSource;
    int? numberOfPatients;
    string? itemInputText;
    FeeScheduleItem? claimItem;

    public ClaimItemViewModel(Lazy<IMembershipSession> membershipSession, Lazy<IAnalyticsService> analyticsService,
        Lazy<IUserFeedbackService> userFeedbackService, Lazy<IClaimApi> claimApi, Lazy<IMainThreadDispatcher> mainThreadService,
        Lazy<IExceptionLogger> exceptionLogger) : base(membershipSession, analyticsService,
        userFeedbackService)
    {
        this.claimApi = claimApi;
        this.mainThreadService = mainThreadService;
        this.exceptionLogger = exceptionLogger;
    }

    public int? NumberOfPatients
    {
        get => this.numberOfPatients; 
        set => this.SetProperty(ref this.numberOfPatients, value);
    }

    public string? ItemInputText
    {
        get => this.itemInputText; 
        set
        {
            // SetProperty returns true only when the value actually differs, so setting the same
            // text again starts no lookup and cancels nothing.
            if (this.SetProperty(ref this.itemInputText, value))
            {
                // if we have an cancellation token then a task is already running so cancel it
                this.tokenSource?.Cancel();
                this.tokenSource = new CancellationTokenSource();

                // Trimming keeps outer spaces out of both the pattern check and the API query;
                // null stays null.
                var trimmedValue = value?.Trim();
                
                // Input that fails the pattern clears the item at once without a query, which
                // makes the not-selected rule fail.
                if (ValidationExtensions.MatchesPattern(trimmedValue))
                {
                    // Fire-and-forget: nothing awaits this task, so any outcome is handled inside
                    // RefreshClaimItemFromAsync.
                    _ = Task.Run(async () =>
                        {
                            var userInput = trimmedValue;
                            await this.RefreshClaimItemFromAsync(userInput, this.TreatmentDate, this.tokenSource.Token);
                        }, this.tokenSource.Token);
                }
                else
                {
                    this.ClaimItem = null;
                }
            }
        }
    }

    public FeeScheduleItem? ClaimItem
    {
        get => this.claimItem; 
        set => this.SetProperty(ref this.claimItem, value);
    }

    protected override void AddChildValidationRules()
    {
        // Both rules report the same message against ClaimItem: the first needs a found item, the
        // second lets delimiter-containing text pass only with a valid number suffix.
        this.AddRule(x => (x as ClaimItemViewModel)!.ClaimItem, x => (x as ClaimItemViewModel)!.ClaimItem != null, AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);
        this.AddRule(x => (x as ClaimItemViewModel)!.ClaimItem, x => !ValidationExtensions.ContainsDelimiter((x as ClaimItemViewModel)!.ItemInputText) || ValidationExtensions.IsValidNumberSuffix((x as ClaimItemViewModel)!.ItemInputText), AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);
    }

    #region IEditable Implementation

    public override void EditItem(HealthProvider provider, ClaimItemViewModel2 claimItem)
    {
        base.EditItem(provider, claimItem);

        // ClaimItem is set before ItemInputText because a changed text starts a lookup that later
        // overwrites ClaimItem, or clears it at once if the text fails the pattern.
        this.ClaimItem = claimItem.ClaimItem;

        this.NumberOfPatients = claimItem.NumberOfPatients;

        this.ItemInputText = claimItem.ItemInputText;
    }

    public override void AddItem(HealthProvider provider, long? serialNumber, DateTime? treatmentDate)
    {
        base.AddItem(provider, serialNumber, treatmentDate);
        
        // Resetting ItemInputText below also cancels any running lookup when the text was not
        // already null.
        this.ClaimItem = null;
        this.NumberOfPatients = null;
        this.ItemInputText = null;
    }

    public override ClaimItemViewModel2 CreateCopy(ClaimItemViewModel2 item)
    {
        // Builds a separate ClaimItemViewModel2 by assigning each listed field from item.
        return new ClaimItemViewModel2
        {
            Qty = item.Qty,
            Cost = item.Cost,
            Member = item.Member,
            ClaimItem = item.ClaimItem,
            InArrears = item.InArrears,
            ItemInputText = item.ItemInputText,
            DateOfTreatment = item.DateOfTreatment,
            NumberOfPatients = item.NumberOfPatients,
            MedicareBenefit = item.MedicareBenefit
        };
    }

    protected override bool HasItemChanged()
    {
        // With no item under edit there is nothing to compare against, so nothing counts as
        // changed.
        if (this.currentItem is null)
        {
            return false;
        }

        // A null Member on the current item makes the Equals test false, so such an item always
        // reports a change.
        return !(this.currentItem.ClaimItem == this.ClaimItem && this.currentItem.Cost == this.TreatmentCost && this.currentItem.DateOfTreatment == this.TreatmentDate && this.currentItem.Member?.Equals(this.TreatmentMember) == true && this.currentItem.ItemInputText == this.ItemInputText && this.currentItem.NumberOfPatients == this.NumberOfPatients && this.currentItem.MedicareBenefit == this.TreatmentMedicareBenefit);
    }

    protected override ClaimItemViewModel2 CreateNewItem()
    {
        // Qty is fixed at 1 for every new item.
        return new ClaimItemViewModel2
        {
            DateOfTreatment = this.TreatmentDate,
            Member = this.TreatmentMember,
            ClaimItem = this.ClaimItem,
            Cost = this.TreatmentCost,
            Qty = 1,
            NumberOfPatients = this.NumberOfPatients,
            ItemInputText = this.ItemInputText,
            MedicareBenefit = this.TreatmentMedicareBenefit
        };
    }

    protected override bool UpdateItem(ClaimItemViewModel2 currentItem)
    {
        // Computed before the writes below; afterwards the fields would always match and the
        // result would be false.
        var hasChanged = this.HasItemChanged();

        currentItem.Cost = this.TreatmentCost;
        currentItem.ClaimItem = this.ClaimItem;
        currentItem.DateOfTreatment = this.TreatmentDate;
        currentItem.Member = this.TreatmentMember;
        currentItem.NumberOfPatients = this.NumberOfPatients;
        currentItem.ItemInputText = this.ItemInputText;
        currentItem.MedicareBenefit = this.TreatmentMedicareBenefit;

        return hasChanged;
    }

    async Task RefreshClaimItemFromAsync(string? userInput, DateTime? date, CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(userInput))
        {
            return;
        }

        // A missing date falls back to the current local date and time.
        var treatmentDate = date.GetValueOrDefault(DateTime.Now).ToString(TreatmentDateFormat, CultureInfo.InvariantCulture);

        try
        {
            // modalityId is sent as the department id and ProviderId as the category.
            var departmentId = this.modalityId;

            var category = this.ProviderId;
            var itemResponse = await this.claimApi.Value.GetClaimItemAsync(departmentId, category, userInput, treatmentDate, this.tokenSource!.Token);

            // Checked after the await so that a response for superseded input is dropped through
            // the cancellation catch below.
            cancellationToken.ThrowIfCancellationRequested();

            // ClaimItem is bound to the UI, so its changes and validation run on the main thread.
            await this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
            {
                if (itemResponse?.Data != null)
                {
                    // Comparison ignores case, so "medical item" is rejected as well when
                    // IsDomesticMedical is true.
                    if (this.IsDomesticMedical && itemResponse.Data.ItemName.Equals(MedicalItemText, StringComparison.OrdinalIgnoreCase))
                    {
                        this.ClaimItem = null;
                    }
                    else
                    {
                        this.ClaimItem = itemResponse.Data;
                        // The in-patient hint comes from the response wrapper, not from Data, so
                        // it is copied onto the item here.
                        this.ClaimItem.IsInPatientCode = itemResponse.IsInPatientHint;
                    }
                }
                else
                {
                    this.ClaimItem = null;
                }

                // Revalidating shows or clears the not-selected error for the new ClaimItem.
                this.ValidateProperty(x => (x as ClaimItemViewModel)!.ClaimItem);
            });
        }
        catch (OperationCanceledException)
        {
            // do nothing as user actually typing last character might cancel this task
        }
        catch (Exception exception)
        {
            // Other failures are logged, and ClaimItem keeps its previous value but is revalidated
            // on the main thread.
            await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
            await this.mainThreadService.Value.InvokeOnMainThreadAsync(() => this.ValidateProperty(x => (x as ClaimItemViewModel)!.ClaimItem));
        }
    }

    #endregion
}
