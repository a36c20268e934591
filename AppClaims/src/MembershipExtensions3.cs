/*
 * Decides whether a health provider is clear of its most recent suspension or ceased period, and
 * maps provider categories to display text. Both suspension checks take the history entry with the
 * latest EndDate; with descending order, entries whose EndDate is null sort last. Both return true
 * when there is no history, the provider is null, or any exception is thrown. IsSuspensionLapsed
 * compares that entry with the current time, while IsOutsideSuspension compares it with a supplied
 * records date.
 */
using System;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    /// <summary>
    /// Defines the <see cref="MembershipExtensions3" />.
    /// </summary>
    internal static class MembershipExtensions3
    {
        /// <summary>
        /// This method validates if a user suspended or not.
        /// </summary>
        /// <param name="cover">object</param>
        /// <returns>bool</returns>
        public static bool IsSuspensionLapsed(this HealthProvider cover)
        {
            try
            {
                // Unknown pharmacy providers are reported as lapsed without any history being
                // inspected.
                if (cover is UnknownPharmacyProvider)
                {
                    return true;
                }

                // The null-conditional chain lets a null provider or a null history list reach the
                // null check below instead of throwing.
                var historyData = cover?.SuspendedCeasedHistory?.OrderByDescending(s => s.EndDate)?.FirstOrDefault();

                if (historyData == null)
                {
                    return true;
                }

                // This holds the date two years before today, at midnight; only entries ending
                // after it go on to the end-date comparison.
                DateTime twoYearsFromToday = DateTime.Now.Date.AddYears(-2);
                var checkLastItemDate = string.IsNullOrEmpty(
                    historyData.EndDate.GetValueOrDefault(DateTime.MinValue).ToString()) || historyData
                    .EndDate.GetValueOrDefault(
                        DateTime.MinValue) > twoYearsFromToday;

                // For a recent entry the suspension has lapsed only once its end is in the past:
                // an EndDate one month ago returns true, while one next week returns false.
                // Entries that ended two or more years ago skip this and return true.
                if (checkLastItemDate)
                {
                    return historyData.EndDate.GetValueOrDefault(DateTime.MinValue) < DateTime.Now;
                }

                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// This method validates if a user has  valid suspended details using records date.
        /// </summary>
        /// <param name="cover">object.</param>
        /// <param name="recordsDate">record date as datetime.</param>
        /// <returns>bool.</returns>
        public static bool IsOutsideSuspension(this HealthProvider cover, DateTime recordsDate)
        {
            try
            {
                var historyData = cover?.SuspendedCeasedHistory?.OrderByDescending(s => s.EndDate)?.FirstOrDefault();

                if (historyData == null)
                {
                    return true;
                }

                var suspendedStartDate = historyData.StartDate;
                // The records date must fall on or between the start and end days, compared by
                // date only. A missing start counts as open-ended backwards (MinValue) and a
                // missing end as open-ended forwards (MaxValue).
                bool isItValid = recordsDate.Date >= suspendedStartDate.GetValueOrDefault(DateTime.MinValue).Date;
                var suspendedEndDate = historyData.EndDate;
                isItValid &= recordsDate.Date <= suspendedEndDate.GetValueOrDefault(DateTime.MaxValue).Date;

                // The result is inverted so that true means the records date lies outside the
                // suspension; for example, a suspension from day 1 to day 10 with a records date
                // on day 11 gives true.
                return !isItValid;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// The GetProviderCategoryLabel.
        /// </summary>
        /// <param name="providerType">The providerType<see cref="ProviderCategory"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public static string GetProviderCategoryLabel(this ProviderCategory providerType)
        {
            // Any category without its own case shows the select-category prompt text rather than
            // a provider type name.
            switch (providerType)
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
                    return AppResources.FindAProviderSelectCategory;
            }
        }
    }
}
