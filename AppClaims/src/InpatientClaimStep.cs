/*
 * Keeps a wizard step's yes/no inpatient answer in step with the claim flow. Setting the answer
 * pushes it to the flow when the flow exposes one, and SyncInpatientFromFlow pulls it back.
 * UpdateInpatientFromTreatments sets it to true when any treatment has an inpatient code.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    public sealed class InpatientClaimStep : WizardStepBase<InpatientClaimStep>,
                                              IInpatientStep,
                                              IClaimFlowStep
    {
        private bool? isInpatient;

        public InpatientClaimStep(Lazy<IAnalyticsService> analyticsService,
                                  Lazy<IClaimFlowService> claimFlowService)
            : base(analyticsService, claimFlowService)
        {
            // Null means no option has been chosen yet; either true or false passes.
            this.AddValidationRule(x => x.IsInpatient, x => x.IsInpatient.HasValue, AppResources.ClaimsNoOptionSelectedError);
        }

        public bool? IsInpatient
        {
            get
            {
                return this.isInpatient;
            }

            set
            {
                // The value goes to the flow only when SetProperty reports a change, so syncing
                // the same value back from the flow does not write it again.
                if (this.SetProperty(ref this.isInpatient, value))
                {
                    if (this.ClaimFlow is IInpatientStep viewModel)
                    {
                        viewModel.IsInpatient = value;
                    }
                }
            }
        }

        public void UpdateInpatientFromTreatments()
        {
            if (!(this.ClaimFlow is ClaimFlow2 viewModel))
            {
                return;
            }

            // This only ever sets true and never clears an earlier answer; a null or empty
            // treatment list leaves it unchanged.
            if (viewModel.TreatmentList?.Any(i => i.ClaimItem.IsInPatientCode) == true)
            {
                // Some treamtments is instpatient
                this.IsInpatient = true;
            }
        }

        public void SyncInpatientFromFlow()
        {
            if (this.ClaimFlow is IInpatientStep viewModel)
            {
                this.IsInpatient = viewModel.IsInpatient;
            }
        }
    }
}
