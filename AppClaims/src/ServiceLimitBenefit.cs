/*
 * A benefit entry of the Total kind that shows a lifetime limit instead of the base class's
 * per-person dollar limit.
 */
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims
{
    internal sealed class ServiceLimitBenefit : BenefitBase
    {
        public ServiceLimitBenefit(ClaimDetails data, ServiceBenefit? parentViewModel)
            : base(data, parentViewModel)
        {
        }

        public override ServiceLimitKind ServiceLimitType => ServiceLimitKind.Total;

        protected override void SetValues()
        {
            // This chooses a child that had a lifetime limit in any period, but then reads that
            // child's current period. If the current period has none, ApplyLimit gets null and
            // shows no limit, with no fallback to the service's own limit.
            var serviceData = Data?.Services?.FirstOrDefault(x => x.Periods != null && x.Periods.Any(y =>
                y?.Limits?.Any(z => z.DurationUnitType == DurationUnitType.Lifetime) == true));
            var item = serviceData != null
                ? serviceData.CurrentPeriod?.Limits?.FirstOrDefault(x => x.DurationUnitType == DurationUnitType.Lifetime)
                : Data?.CurrentPeriod?.Limits?.FirstOrDefault(x => x.DurationUnitType == DurationUnitType.Lifetime);
            ApplyLimit(item);
        }
    }
}
