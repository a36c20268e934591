/*
 * Presents a BenefitLimit as a top-up bonus summary row. The base receives a fixed, named service
 * description flagged for display, limit, usage and top-up bonus, and null as its second argument.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims;

internal sealed class TopUpBonusLimit : BenefitsSummary
{
    private readonly BenefitLimit limit;

    public TopUpBonusLimit(BenefitLimit service)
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
        this.limit = service;
    }

    public override GenderChoice ServiceLimitType => GenderChoice.Second;

    /// <summary>
    /// A null limit makes each total 0. Remaining is read from the limit rather than derived from
    /// the other two, so a limit with bonus 200 and used 50 reports whatever its own
    /// AmountRemaining holds.
    /// </summary>
    public override decimal TotalBenefits => this.limit?.BonusAmount ?? 0;

    public override decimal TotalBenefitUsed => this.limit?.AmountUsed ?? 0;

    public override decimal TotalBenefitRemaining => this.limit?.AmountRemaining ?? 0;
}
