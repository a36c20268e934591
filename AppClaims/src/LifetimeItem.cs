/*
 * Picks a lifetime limit instead of the dollar per-person one. It takes the first service with a
 * lifetime limit in any of its periods and uses that service's current-period lifetime limit. If
 * no service qualifies, it falls back to the lifetime limit in the data's own current period.
 * ServiceLimitType is fixed to GenderChoice.First.
 */
namespace App.Claims
{
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    internal sealed class LifetimeItem : BenefitsSummary
    {
        public LifetimeItem(Service2 data, BenefitViewModel parent) : base(data, parent)
        {
        }

        public override GenderChoice ServiceLimitType
        {
            get
            {
                return GenderChoice.First;
            }
        }

        protected override void SetValues()
        {
            var service = this.Data?.Services?.FirstOrDefault(candidate =>
            {
                // Services with null Periods, and null period entries, are skipped rather than
                // throwing.
                if (candidate.Periods is null)
                {
                    return false;
                }

                return candidate.Periods.Any(period =>
                {
                    if (period is not null)
                    {
                        return period.Limits?.Any(periodLimit => periodLimit.DurationUnitType == DurationUnitType.Lifetime) ?? false;
                    }

                    return false;
                });
            });
            // The service matched on any period, but the limit is read only from its current
            // period. That can give null, and ApplyLimit then clears the values.
            var limit = service is not null ? service.CurrentPeriod?.Limits?.FirstOrDefault(serviceLimit => serviceLimit.DurationUnitType == DurationUnitType.Lifetime) : this.Data?.CurrentPeriod?.Limits?.FirstOrDefault(dataLimit => dataLimit.DurationUnitType == DurationUnitType.Lifetime);
            ApplyLimit(limit);
        }
    }
}
