/*
 * Reads dates and the payment frequency from a CoverPremiumDetails for display, and treats a null
 * details object as having none of them. Both date getters return null unless the stored value is
 * later than MinimumValidDate, so placeholder values such as DateTime.MinValue come back as no
 * date. GetPaymentFrequencyText maps the frequency enum to an AppResources string. It returns an
 * empty string for a null frequency or an unlisted value.
 */
using Bravavel.Mobile.MyBravavel.Core.Exceptions;
using System;

#nullable disable

namespace App.Claims
{
    internal static class MembershipExtensions2
    {
        public static System.DateTime? GetCoveredUntilDate(this CoverPremiumDetails details)
        {
            var nextDate = details == null ? (DateTime?)null :  details.CoveredUntilDate;

            // The comparison is strict, so a stored value of exactly midnight on 1 January 1900
            // also returns null.
            if (nextDate != null && nextDate.Value > MinimumValidDate)
            {
                return new System.DateTime?(nextDate.Value);
            }

            return null;
        }

        public static System.DateTime? GetLastPaymentReceivedDate(this CoverPremiumDetails details)
        {
			var lastPaymentDate = details == null ? (DateTime?)null : details.LastPaymentReceivedDate;
            if (lastPaymentDate != null && lastPaymentDate.Value > MinimumValidDate)
            {
                return new System.DateTime?(lastPaymentDate.Value);
            }

            return null;
        }

        public static string GetPaymentFrequencyText(this CoverPremiumDetails details)
        {
			System.Nullable<Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency> frequency = details == null ? null : details.PaymentFrequency;

            if (frequency == null)
            {
                return string.Empty;
            }

            switch (frequency.Value)
            {
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency.Weekly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyWeekly;

                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency.Fortnightly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyFortnightly;

                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency.Monthly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyMonthly;

                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency.Quarterly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyQuarterly;

                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency.HalfYearly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyHalfYearly;

                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.PremiumPaymentFrequency.Yearly:
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentFrequencyYearly;
            }

            // Reached by any frequency value that has no case above.
            return string.Empty;
        }

        /// <summary>
        /// This is static readonly, so the static initializer sets it before any method of the
        /// class runs, even though it is declared after them.
        /// </summary>
        private static readonly DateTime MinimumValidDate = new DateTime(1900, 1, 1);
	}
    }
