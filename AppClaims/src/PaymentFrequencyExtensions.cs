/*
 * Maps a PaymentFrequencyType to localized text in two forms, a frequency name and a frequency
 * label, each read from a matching AppResources entry. Every resource lookup is coalesced with ??
 * and every other path returns string.Empty, so callers never receive null. Semiannually and
 * Annually use the HalfYearly and Yearly resource entries.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;

#nullable disable

namespace App.Claims
{
	internal static class PaymentFrequencyExtensions
    {
        /// <summary>
        /// Unknown has its own entry here, the default-selection text, so it yields a name when
        /// that resource is set. Values outside the listed cases return empty.
        /// </summary>
        public static string GetPaymentFrequencyName(this Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType frequency)
        {
            switch (frequency)
            {
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Unknown:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyDefaultSelection ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Weekly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyWeekly ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Fortnightly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyFortnightly ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Monthly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyMonthly ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Quarterly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyQuarterly ?? string.Empty;
                // The enum member and the resource key use different words for the same period:
                // Semiannually reads the HalfYearly entry, and Annually below reads the Yearly
                // entry.
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Semiannually:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyHalfYearly ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Annually:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyYearly ?? string.Empty;
                // Catches any numeric value cast to the enum that matches no listed member.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reads the separate Label resources rather than the name resources. Unknown has no case
        /// here, so it reaches the default and gets an empty string, unlike in
        /// GetPaymentFrequencyName.
        /// </summary>
        public static string GetPaymentFrequencyLabel(this Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType frequency)
        {
            switch (frequency)
            {
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Weekly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyWeeklyLabel ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Fortnightly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyFortnightlyLabel ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Monthly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyMonthlyLabel ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Quarterly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyQuarterlyLabel ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Semiannually:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyHalfYearlyLabel ?? string.Empty;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType.Annually:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyYearlyLabel ?? string.Empty;
                // Covers Unknown and any value not listed above.
                default:
                    return string.Empty;
            }
		}
	}
}
