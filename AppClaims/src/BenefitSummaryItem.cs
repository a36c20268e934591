using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// The other version's top-up bonus node, in its benefits tree (<see cref="ServiceBenefit"/>), as
    /// <see cref="TopUpBonusLimit"/> is in the running tree: fixed flags, amounts from the wrapped limit.
    /// </summary>
    internal sealed class BenefitSummaryItem : BenefitBase
    {
        private readonly BenefitLimit limit;

        public BenefitSummaryItem(BenefitLimit limit)
            : base(new Service2
            {
                IsDisplayService = true,
                IsLimitService = true,
                IsMembersFirstParent = false,
                IsUsageService = true,
                IsWaitPeriodService = false,
                Name = AppResources.TopUpBonusExtrasTitle,
                IsTopUpBonus = true,
            }, null)
        {
            this.limit = limit;
        }

        public override decimal TotalBenefits => this.limit?.BonusAmount ?? 0;

        public override decimal TotalBenefitUsed => this.limit?.AmountUsed ?? 0;

        public override decimal TotalBenefitRemaining => this.limit?.AmountRemaining ?? 0;
    }
}
