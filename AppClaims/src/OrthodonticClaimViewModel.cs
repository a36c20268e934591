/*
 * Backs the orthodontic payment questions of a claim wizard: whether the treatment was paid in
 * full, whether this is the final claim, and the final cost. Each answer is kept locally and, when
 * it changes, copied into the claim flow if that flow implements IPaymentStep; the two yes/no
 * answers are also logged to analytics. A No to an earlier question clears the later ones, and
 * OnClaimFlowSet reloads all three answers from the flow when the step is attached.
 */
using System.Collections.Generic;
using System;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed class OrthodonticClaimViewModel : WizardStepBase<OrthodonticClaimViewModel>, IPaymentStep, IClaimFlowStep
    {
        private readonly Lazy<IAnalyticsService> analyticsService;

        private bool? hasPaidInFull = default;

        private bool? isThisFinalClaim = default;

        private decimal? finalCost = default;

        private const decimal MaxFinalCost = 20000;

        public OrthodonticClaimViewModel(Lazy<IAnalyticsService> analytics, Lazy<IClaimFlowService> claimFlowService)
            : base(analytics, claimFlowService)
        {
            analyticsService = analytics;
            // Paid-in-full must always be answered, and the final-claim question only while
            // paid-in-full is null or No. The cost is needed only when paid-in-full is No and this
            // is the final claim, and then it must lie strictly between 0 and MaxFinalCost, so
            // 20000 itself is rejected.
            AddValidationRule(viewModel => viewModel.HasPaidInFull, viewModel => viewModel.HasPaidInFull.HasValue, AppResources.OrthodonticPaidInFullError);
            AddValidationRule(viewModel => viewModel.IsThisFinalClaim, viewModel => viewModel.HasPaidInFull == true || viewModel.IsThisFinalClaim.HasValue, AppResources.OrthodonticFinalClaimError);
            AddValidationRule(viewModel => viewModel.FinalCost, viewModel => IsFinalCostNotRequired(viewModel) || viewModel.FinalCost.HasValue, AppResources.OrthodonticTotalCostEmptyError);
            // When the cost is required but null, this rule and the next also fail, because lifted
            // comparisons with null are false.
            AddValidationRule(viewModel => viewModel.FinalCost, viewModel => IsFinalCostNotRequired(viewModel) || viewModel.FinalCost > 0m, AppResources.OrthodonticTotalCostZeroError);
            AddValidationRule(viewModel => viewModel.FinalCost, viewModel => IsFinalCostNotRequired(viewModel) || viewModel.FinalCost < MaxFinalCost, string.Format(AppResources.OrthodonticTotalCostExceedsError, DecimalExtensions.ToCurrencyText(MaxFinalCost)));
        }

        public bool? HasPaidInFull
        {
            get
            {
                return hasPaidInFull;
            }
            set
            {
                // Side effects run only when SetProperty reports a changed value, and a null
                // answer is logged as No.
                if (SetProperty(ref hasPaidInFull, value))
                {
                    IPaymentStep paymentStep = ClaimFlow as IPaymentStep;
                    if (paymentStep != null)
                    {
                        paymentStep.HasPaidInFull = value;
                        analyticsService.Value.LogEvent(StringTable.Text137, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text019, value == true ? AppResources.Yes : AppResources.No) });
                    }

                    // A No clears the dependent answers through their setters, so any value that
                    // was set is also cleared in the claim flow.
                    if (value == false)
                    {
                        IsThisFinalClaim = null;
                        FinalCost = null;
                    }
                }
            }
        }

        public bool? IsThisFinalClaim
        {
            get
            {
                return isThisFinalClaim;
            }
            set
            {
                if (SetProperty(ref isThisFinalClaim, value))
                {
                    IPaymentStep paymentStep = ClaimFlow as IPaymentStep;
                    if (paymentStep != null)
                    {
                        paymentStep.IsThisFinalClaim = value;
                        analyticsService.Value.LogEvent(StringTable.Text138, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text019, value == true ? AppResources.Yes : AppResources.No) });
                    }

                    if (value == false)
                    {
                        FinalCost = null;
                    }
                }
            }
        }

        public decimal? FinalCost
        {
            get
            {
                return finalCost;
            }
            set
            {
                if (SetProperty(ref finalCost, value))
                {
                    IPaymentStep paymentStep = ClaimFlow as IPaymentStep;
                    if (paymentStep != null)
                    {
                        paymentStep.FinalCost = value;
                    }
                }
            }
        }

        protected override void OnClaimFlowSet()
        {
            base.OnClaimFlowSet();
            if (ClaimFlow is IPaymentStep paymentStep)
            {
                // HasPaidInFull is copied first because a No would clear the other two answers.
                // Copying them afterwards keeps the values stored in the flow.
                HasPaidInFull = paymentStep.HasPaidInFull;
                IsThisFinalClaim = paymentStep.IsThisFinalClaim;
                FinalCost = paymentStep.FinalCost;
                analyticsService.Value.LogEvent(StringTable.Text136);
            }
        }

        private static bool IsFinalCostNotRequired(IPaymentStep paymentStep)
        {
            // Returns true unless paid-in-full is No and final-claim is Yes. For example, No with
            // Yes makes the cost required, while No with null, or Yes with anything, does not.
            return paymentStep.HasPaidInFull != false || paymentStep.IsThisFinalClaim != true;
        }
    }
}
