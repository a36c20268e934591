/*
 * Turns a claim service's current-period limit into benefit totals for display. SetValues picks
 * the limit, and ApplyLimit copies its amounts into the bindable properties or zeroes them all
 * when there is no limit. Derived classes override SetValues to choose a different limit.
 */
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims
{
    internal class BenefitBase :
        ServiceBenefit
    {
        private decimal totalBenefitUsed = 0;

        public BenefitBase(ClaimDetails data, ServiceBenefit? parentViewModel)
            : base(data, parentViewModel)
        {
        }

        public virtual decimal TotalBenefitUsed
        {
            get => this.totalBenefitUsed;
            protected set
            {
                // The benefit-change notification is raised only when SetProperty reports that the
                // value actually changed.
                if (this.SetProperty(ref this.totalBenefitUsed, value))
                {
                    this.NotifyBenefitsChanged();
                }
            }
        }

        protected override void SetValues()
        {
            // Only the first dollar limit of type Person counts. A null anywhere along this chain
            // leads to the no-limit values.
            var limitItem = Data?.CurrentPeriod?.Limits?.FirstOrDefault(x =>
                x.UnitType == UnitType.Dollar && x.Type == ExtrasLimitType.Person);
            this.ApplyLimit(limitItem);
        }

        protected void ApplyLimit(ClaimLimit? item)
        {
            if (item == null)
            {
                this.SetNoLimit();
                return;
            }

            this.BenefitUnit = UnitType.Dollar;
            this.TotalBenefits = item.Value.GetValueOrDefault();
            this.TotalBenefitUsed = item.AmountUsed.GetValueOrDefault();
            this.TotalBenefitRemaining = item.AmountRemaining.GetValueOrDefault();
            // While in a waiting period, the waiting amount is what is left of the total: for
            // example, a total of 500 with 120 used gives 380. Otherwise it is 0.
            this.WaitingBenefits = this.IsInWaitingPeriod ? this.TotalBenefits - this.TotalBenefitUsed : 0;
            // A null Value reads as a total of 0 but is not unlimited, because only an explicit 0
            // marks the limit as unlimited.
            this.IsUnlimited = item.Value == 0;
        }

        private void SetNoLimit()
        {
            this.TotalBenefits = 0;
            this.TotalBenefitUsed = 0;
            this.TotalBenefitRemaining = 0;
            this.WaitingBenefits = 0;
            this.IsUnlimited = false;
        }
    }
}
