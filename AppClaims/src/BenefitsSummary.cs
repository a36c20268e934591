/*
 * Reads a dollar, per-person limit from the current period of the wrapped data and copies its
 * amounts into the benefit totals, or zeroes those totals when no such limit exists. SetValues
 * chooses the limit and passes it to ApplyLimit. Subclasses can override SetValues to choose a
 * different limit and still reuse ApplyLimit.
 */
namespace App.Claims
{
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using static App.Claims.StringTable3;
    internal class BenefitsSummary : BenefitViewModel
    {
        private decimal totalBenefitUsed;
        public BenefitsSummary(Service2 data, BenefitViewModel parent) : base(data, parent)
        {
        }

        public virtual decimal TotalBenefitUsed
        {
            get
            {
                return this.totalBenefitUsed;
            }

            protected set
            {
                // NotifyBenefitsChanged runs only when SetProperty reports true. The property name
                // passed to it comes from StringTable3.
                if (base.SetProperty(ref this.totalBenefitUsed, value, Get(45662)))
                {
                    this.NotifyBenefitsChanged();
                }
            }
        }

        protected override void SetValues()
        {
            var limit = this.Data?.CurrentPeriod?.Limits?.FirstOrDefault(candidate => candidate.UnitType == UnitType.Dollar && candidate.Type == ExtrasLimitType.Person);
            this.ApplyLimit(limit);
        }

        protected void ApplyLimit(ClaimLimit limit)
        {
            if (limit is null)
            {
                this.ClearValues();
                return;
            }

            this.ClaimUnitType = UnitType.Dollar;
            // A null Value or amount becomes zero, so the totals are never null.
            this.TotalBenefits = limit.Value ?? default;
            this.TotalBenefitUsed = limit.AmountUsed ?? default;
            this.TotalBenefitRemaining = limit.AmountRemaining ?? default;
            // This reads TotalBenefitUsed, so it must run after the line above. For example,
            // during a waiting period, Value 500 and AmountUsed 120 give 380.
            this.WaitingBenefits = this.IsInWaitingPeriod ? (TotalBenefits - TotalBenefitUsed) : decimal.Zero;
            // A limit Value of zero marks the benefit unlimited. A null Value is not equal to
            // zero, so it leaves IsUnlimited false.
            this.IsUnlimited = limit.Value == decimal.Zero;
        }

        /// <summary>
        /// ClaimUnitType is left as it was.
        /// </summary>
        private void ClearValues()
        {
            this.TotalBenefits = decimal.Zero;
            this.TotalBenefitUsed = decimal.Zero;
            this.TotalBenefitRemaining = decimal.Zero;
            this.WaitingBenefits = decimal.Zero;
            this.IsUnlimited = false;
        }
    }
}
