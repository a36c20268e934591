/*
 * Runs a dental claim flow that switches to an orthodontic variant when any selected treatment
 * item's procedure code is in a configured list of codes. The constructor starts loading that list
 * straight away. GetStepsAsync waits for it, sets ShowOrthodonticQuestions and returns one of two
 * step sequences. SaveState writes the treatment list and the orthodontic answers as strings into
 * ClaimState, and RestoreState reads them back before handing the remaining keys to the base
 * class. On submission, BuildClaimWithReceipts sends an upfront-payment request that carries the
 * orthodontic answers only in the orthodontic case.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims;

internal sealed class ClaimFlowViewModel : ClaimWithAttachmentsViewModel, IOrthodonticClaimStep, ITreatmentStep<ToothItemRecord>, IClaimFlowStep, IPaymentStep, IStepProvider
{
    private bool showOrthodonticQuestions;
    private ObservableCollection<ToothItemRecord> treatmentList;
    
    /// <summary>
    /// Steps used when no treatment item matches an orthodontic code.
    /// </summary>
    private readonly IEnumerable<ClaimStep> regularClaimSteps = new[]
    {
        ClaimStep.AttachmentsStep,
        ClaimStep.DomesticSelectProvider,
        ClaimStep.DentalTreatmentItems,
        ClaimStep.PaymentDetails,
        ClaimStep.ClaimReviewStep,
        ClaimStep.GenericTermsAndConditions
    };

    /// <summary>
    /// Same sequence as the regular steps, with OrthodonticClaimQuestions inserted between
    /// DentalTreatmentItems and PaymentDetails.
    /// </summary>
    private readonly IEnumerable<ClaimStep> orthodonticClaimExtraSteps = new[]
    {
        ClaimStep.AttachmentsStep,
        ClaimStep.DomesticSelectProvider,
        ClaimStep.DentalTreatmentItems,
        ClaimStep.OrthodonticClaimQuestions,
        ClaimStep.PaymentDetails,
        ClaimStep.ClaimReviewStep,
        ClaimStep.GenericTermsAndConditions
    };

    private readonly Lazy<IConfigurationService> configurationReaderLazy;
    private readonly Lazy<IUserFeedbackService> userFeedbackServiceLazy;
    /// <summary>
    /// Started once in the constructor and shared by every GetStepsAsync call, so the configuration
    /// is read once per instance. The result is null when the setting is empty or is not a JSON
    /// integer array.
    /// </summary>
    private readonly Task<int[]> orthodonticCodesTask;

    private bool? hasPaidInFull;
    private bool? isThisFinalClaim;
    private decimal? finalCost;

    public ClaimFlowViewModel(Lazy<IUserFeedbackService> userFeedbackServiceLazy, Lazy<IMembershipSession> membershipSessionLazy, Lazy<IMembershipApi> apiLazy,
        Lazy<IClaimCache> claimCacheLazy,
        Lazy<IClaimNavigation2> claimNavigationLazy,
        Lazy<IStatisticsService> statisticsServiceLazy, Lazy<IExceptionLogger>
            exceptionLoggerLazy, Lazy<IClaimQueue> claimQueueLazy,
        Lazy<IExtrasUsageService> extrasUsageServiceLazy, Lazy<IAnalyticsService> analyticsServiceLazy,
        Lazy<IClaimFlowService> claimFlowServiceLazy, Lazy<IPersistentQueue> persistentQueueLazy, Lazy<IJobQueueProcessor> jobQueueProcessorLazy,
        Lazy<IConfigurationService> configurationReaderLazy, Lazy<IMessenger> messengerLazy) : base(userFeedbackServiceLazy, membershipSessionLazy, apiLazy, claimCacheLazy,
        claimNavigationLazy, statisticsServiceLazy, exceptionLoggerLazy, claimQueueLazy,
        extrasUsageServiceLazy, analyticsServiceLazy, claimFlowServiceLazy, persistentQueueLazy, jobQueueProcessorLazy, messengerLazy)
    {
        this.userFeedbackServiceLazy = userFeedbackServiceLazy;
        this.configurationReaderLazy = configurationReaderLazy;
        this.orthodonticCodesTask = this.GetOrthodonticItemCodesAsync();
    }

    public override ClaimFlowType FlowType => this.ShowOrthodonticQuestions ? ClaimFlowType.RetailOrthodontic : ClaimFlowType.RetailDental;

    public ObservableCollection<ToothItemRecord> TreatmentList
    {
        // The getter creates an empty collection whenever the field is null, so reads never return
        // null, even after the setter is given null.
        get => this.treatmentList ??= new();

        set => this.SetAndNotify(ref this.treatmentList, value);
    }
    public bool? HasPaidInFull
    {
        get => this.hasPaidInFull;

        set => this.SetAndNotify(ref this.hasPaidInFull, value);
    }
    public bool? IsThisFinalClaim
    {
        get => this.isThisFinalClaim;

        set => this.SetAndNotify(ref this.isThisFinalClaim, value);
    }

    public decimal? FinalCost
    {
        get => this.finalCost;

        set => this.SetAndNotify(ref this.finalCost, value);
    }

    public bool ShowOrthodonticQuestions
    {
        get => this.showOrthodonticQuestions;
        // Only GetStepsAsync and RestoreState assign this.
        private set
        {
            // When SetAndNotify reports a change to false, the three orthodontic answers are
            // cleared so values from an earlier orthodontic selection are neither saved nor sent.
            if (this.SetAndNotify(ref this.showOrthodonticQuestions, value))
            {
                if (!value)
                {
                    this.ResetOrthodonticExtraProperties();
                }
            }
        }
    }

    public override void Initialise()
    {
        // IsDirty is held true while the base class initialises and is cleared afterwards.
        this.IsDirty = true;
        base.Initialise();
        this.IsDirty = false;
    }

    public override void RestoreState(Dictionary<string, string> state)
    {
        this.IsDirty = true;

        try
        {
            // Remove takes each key out of the dictionary, so base.RestoreState later sees only
            // the keys this class did not consume.
            if (state.Remove(nameof(this.TreatmentList), out var treatmentListJson))
            {
                ViewModelJsonExtensions.SetTreatmentList<ToothItemRecord>(this, treatmentListJson);
            }

            // An empty string is how SaveState writes null. It is skipped here, so the property
            // keeps its current value. "True" or "False" restore the saved answer.
            if (state.Remove(nameof(this.HasPaidInFull), out var hasPaidInFull) && !string.IsNullOrEmpty(hasPaidInFull) &&
                bool.TryParse(hasPaidInFull, out var orthodonticPaidInFull))
            {
                this.HasPaidInFull = orthodonticPaidInFull;
            }
            
            if (state.Remove(nameof(this.IsThisFinalClaim), out var isThisLastClaim) && !string.IsNullOrEmpty(isThisLastClaim) &&
                bool.TryParse(isThisLastClaim, out var orthodonticIsThisLastClaim))
            {
                this.IsThisFinalClaim = orthodonticIsThisLastClaim;
            }

            // This runs after the two answers are restored. A saved false goes through the setter,
            // which can clear them again. A saved true keeps them.
            if (state.Remove(nameof(this.ShowOrthodonticQuestions), out var showOrthodonticQuestions) && !string.IsNullOrEmpty(showOrthodonticQuestions) &&
                bool.TryParse(showOrthodonticQuestions, out var orthodontic))
            {
                this.ShowOrthodonticQuestions = orthodontic;
            }

            // FinalCost was saved as JSON, for example "null" or "250.5", and SetTotalCost is
            // given that raw text.
            if (state.Remove(nameof(this.FinalCost), out var finalCost))
            {
                ViewModelJsonExtensions.SetTotalCost<ToothItemRecord>(this, finalCost);
            }
        }
        finally
        {
            // Inside finally, so the base restore runs and IsDirty is reset even if restoring one
            // of the values above throws.
            base.RestoreState(state);
            this.IsDirty = false;
        }
    }

    public async Task<IEnumerable<ClaimStep>> GetStepsAsync()
    {
        // The wait indicator is shown only while the code list is still loading. It is dismissed
        // in finally even if the load faults, in which case the exception propagates from here.
        if (!this.orthodonticCodesTask.IsCompleted)
        {
            await this.userFeedbackServiceLazy.Value.ShowWaitAsync();
            try
            {
                await this.orthodonticCodesTask;
            }
            finally
            {
                await this.userFeedbackServiceLazy.Value.DismissWaitAsync();
            }
        }

        // The task has completed by this point, so awaiting it again just yields the stored array,
        // which may be null.
        var orthodonticCodes = await this.orthodonticCodesTask;

        // This is recomputed on every call, so changing treatment items and asking again can
        // switch flows. Switching to regular clears the orthodontic answers through the setter.
        this.ShowOrthodonticQuestions = this.SelectedTreatmentItemsContainOrthodonticCode(orthodonticCodes);

        return this.ShowOrthodonticQuestions ? this.orthodonticClaimExtraSteps : this.regularClaimSteps;
    }
    

    public async Task<int[]> GetOrthodonticItemCodesAsync()
    {
        string codesAsString = await configurationReaderLazy.Value.GetStringAsync(ConfigurationKeys.OrthodonticItems);

        // A missing or empty setting and malformed JSON both give null. For example "[101,102]"
        // gives two codes, while "abc" gives null.
        if (string.IsNullOrEmpty(codesAsString))
        {
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<int[]>(codesAsString);
        }
        catch (JsonException)
        {
            return null;
        }
    }
    protected override IList<ClaimItem4> BuildTreatmentItemsList()
    {
        // One claim item is built per treatment row. Cost becomes the line total, so unit cost 50
        // with Qty 3 gives 150. NumberOfPatients is always 1, and ItemIdAsString repeats ItemId as
        // text. Item and Member are dereferenced without checks, so every row must have both.
        return this.TreatmentList.Select(x => new ClaimItem4()
        {
            ItemId = x.Item!.ItemId,
            Suffix = x.Member!.Suffix.GetValueOrDefault(),
            DateOfTreatment = x.DateOfTreatment!,
            ProcedureCode = x.Item.ProcedureCode,
            Qty = x.Qty!,
            Cost = x.Cost * x.Qty,
            ProcedureDescription = x.Item.Description,
            Member = x.Member,
            BodyPart = x.ToothId,
            NumberOfPatients = 1,
            ItemIdAsString = x.Item.ItemId.ToString()
        }).ToList();
    }

    protected override void SaveState()
    {
        // Creates the state dictionary on first save so the writes below have a target.
        if(this.ClaimState == null)
        {
            this.ClaimState = new ConcurrentDictionary<string, string>();
        }

        // Every value is stored as a string. The treatment list and FinalCost are stored as JSON,
        // and the two nullable bools are stored as "True", "False" or an empty string for null,
        // matching what RestoreState parses.
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.TreatmentList),
            JsonConvert.SerializeObject(this.TreatmentList));
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.HasPaidInFull), !this.HasPaidInFull.HasValue ? string.Empty : this.HasPaidInFull.Value.ToString());
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.IsThisFinalClaim), !this.IsThisFinalClaim.HasValue ? string.Empty : this.IsThisFinalClaim.Value.ToString());
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.FinalCost), JsonConvert.SerializeObject(this.FinalCost));
        DictionaryExtensions.AddOrUpdateValue(this.ClaimState, nameof(this.ShowOrthodonticQuestions), this.ShowOrthodonticQuestions.ToString());

        // The base state is saved after this class's keys are written.
        base.SaveState();
    }

    protected override RetailClaimRequestWithReceipts BuildClaimWithReceipts(IList<ClaimItem4> treatmentItems)
    {
        // Regular dental claims use the base request unchanged.
        if (!this.ShowOrthodonticQuestions)
        {
            return base.BuildClaimWithReceipts(treatmentItems);
        }
        
        // The orthodontic case builds an upfront-payment request. SelectedProvider and
        // CurrentModality must already be set, because ProviderId and ModalityId are read without
        // null checks. The three orthodontic answers are passed through as they stand, nulls
        // included.
        return new UpfrontPaymentClaimRequest
        {
            ClaimantPersonId = this.claimDataService.Value.Membership.LoggedInPersonId,
            Email = this.EmailAddress,
            ModalityId = this.CurrentModality.ModalityId,
            ModalityTitle = this.CurrentModality.Name,
            Suffix = this.claimDataService.Value.Membership.LoggedInPerson.Suffix,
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
            TreatmentItems = treatmentItems,
            PostedFiles = this.Attachments.ToList(),
            Type = ClaimType.Extras,
            
            // Orthodontic fields
            HasPaidInFull = HasPaidInFull,
            IsFinalClaim = IsThisFinalClaim,
            FinalCost = FinalCost
        };
    }

    /// <summary>
    /// Checks if treatment items include any of the specified orthodontic codes.
    /// </summary>
    /// <param name="orthodonticCodes">The array of orthodontic procedure codes to check against.</param>
    /// <returns>True if any treatment item contains an orthodontic code, otherwise false.</returns>
    private bool SelectedTreatmentItemsContainOrthodonticCode(int[] orthodonticCodes)
    {
        // A null code list, which comes from a missing or malformed setting, means the flow is
        // never orthodontic.
        if (orthodonticCodes is null || this.TreatmentList is null || this.TreatmentList.Count == 0)
        {
            return false;
        }

        // Procedure codes are compared as integers. A null or non-numeric code is skipped, and
        // "0101" parses to 101, so it would match a configured 101.
        return this.TreatmentList.Any(x => int.TryParse(x.Item?.ProcedureCode, out int result) && orthodonticCodes.Any(z => z == result));
    }

    /// <summary>
    /// Called only from the ShowOrthodonticQuestions setter when it changes to false.
    /// </summary>
    private void ResetOrthodonticExtraProperties()
    {
        this.HasPaidInFull = null;
        this.IsThisFinalClaim = null;
        this.FinalCost = null;
    }
}
