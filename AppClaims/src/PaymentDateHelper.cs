namespace App.Claims
{
    using System;

    /// <summary>
    /// The other version's name for the premium date helpers of <see cref="MembershipExtensions2"/>.
    /// </summary>
    internal static class PaymentDateHelper
    {
        public static DateTime? CoverExpiresDate(CoverPremiumDetails details) => details.GetCoveredUntilDate();

        public static string GetPremiumFrequency(CoverPremiumDetails details) => details.GetPaymentFrequencyText();

        public static DateTime? GetPaymentDate(CoverPremiumDetails details) => details.GetLastPaymentReceivedDate();
    }
}
