/*
 * Decides from a provider's suspended or ceased history whether the provider is clear of
 * suspension, either now or on a given date. It also maps provider categories to display labels.
 * Both history checks look only at the period with the latest end date, and they treat a missing
 * or empty history as clear.
 */
using System;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    internal static class HistoryExtensions
    {
        public static bool IsSuspensionExpired(this ProviderDetails hi)
        {
            // Unknown pharmacy providers count as expired before any history is read.
            if (hi is UnknownPharmacyProvider) return true;
            if (hi?.SuspendedCeasedHistory == null)
            {
                return true;
            }

            // Descending order puts periods with no end date last, so such a period is chosen only
            // when every period lacks an end date.
            var period = hi.SuspendedCeasedHistory.OrderByDescending(s => s.EndDate).FirstOrDefault();
            if (period == null)
            {
                return true;
            }

            var twoYearsAgo = DateTime.Now.Date.AddYears(-2);
            // An end within the last two years counts once it has passed; an end more than two
            // years ago has passed too, so ending three years ago yields true. A missing end yields
            // false.
            var isPolicyEnded = (period.EndDate ?? DateTime.MinValue) > twoYearsAgo;
            if (isPolicyEnded)
            {
                isPolicyEnded = (period.EndDate ?? DateTime.MinValue) < DateTime.Now;
            }

            return isPolicyEnded || period.EndDate <= twoYearsAgo;
        }

        public static bool IsOutsideSuspension(ProviderDetails hi, DateTime effectiveDate)
        {
            if (hi?.SuspendedCeasedHistory == null)
            {
                return true;
            }

            var period = hi.SuspendedCeasedHistory.OrderByDescending(s => s.EndDate).FirstOrDefault();
            if (period == null)
            {
                return true;
            }

            // A missing start reads as the earliest date and a missing end as the latest, so an
            // open-ended period covers every later date. Both bounds compare by day and are
            // inclusive, so an effective time late on the period's last day still counts as
            // inside.
            var startDate = (period.StartDate ?? DateTime.MinValue).Date;
            var isEffective = effectiveDate.Date >= startDate;
            if (isEffective)
            {
                var endDate = (period.EndDate ?? DateTime.MaxValue).Date;
                isEffective = effectiveDate.Date <= endDate;
            }

            return !isEffective;
        }

        public static string ProviderCategoryLabel(this ProviderCategory providerCategory)
        {
            switch (providerCategory)
            {
                case ProviderCategory.Doctor:
                    return AppResources.ProviderTypeDoctor;
                case ProviderCategory.Hospital:
                    return AppResources.ProviderTypeHospital;
                case ProviderCategory.MedicalProvider:
                    return AppResources.ProviderTypeMedicalProviders;
                case ProviderCategory.ExtraProvider:
                    return AppResources.ProviderTypeExtrasProviders;
                case ProviderCategory.HealthShare:
                    return AppResources.HealthShareProviderCategory;
                default:
                    // Unlisted categories fall back to the select-category prompt label.
                    return AppResources.FindAProviderSelectCategory;
            }
        }
    }
}
