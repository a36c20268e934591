namespace App.Claims
{
    using System;

    /// <summary>
    /// Masks sensitive numbers and computes the remaining session time.
    /// </summary>
    internal static class DataMasker
    {
        /// <summary>
        /// The session timeout time span.
        /// </summary>
        public static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(15);

        private const string TriplePoint = "****";
        private const string LongInterval = "************";

        /// <summary>
        /// Masks the card number.
        /// </summary>
        /// <returns>The card number.</returns>
        /// <param name="cardNumber">Card number.</param>
        public static string MaskAllButLastFour(string cardNumber)
        {
            // Null or empty input returns null, unlike MaskAccountNumber, which returns an empty
            // string.
            if (string.IsNullOrEmpty(cardNumber))
            {
                return null;
            }

            if (cardNumber.Length < 4)
            {
                // Inputs shorter than four characters are hidden entirely, so "123" becomes
                // "****".
                return TriplePoint;
            }

            // "4111222233334444" becomes "****4444".
            return TriplePoint + cardNumber.Substring(cardNumber.Length - 4);
        }

        /// <summary>
        /// Masks the account number.
        /// </summary>
        /// <returns>The number.</returns>
        /// <param name="cardNo">Card no.</param>
        public static string MaskAccountNumber(string cardNo)
        {
            if (string.IsNullOrWhiteSpace(cardNo))
            {
                return string.Empty;
            }

            var result = cardNo;

            // Longer numbers keep their last four digits: "123456" gives "XXXXXXXXXXXX3456".
            if (cardNo.Length > 4)
            {
                result = cardNo.Substring(cardNo.Length - 4);
            }
            else if (cardNo.Length < 4)
            {
                // Short numbers are left-padded with '*' to four characters: "12" gives
                // "XXXXXXXXXXXX**12".
                result = new string('*', 4 - cardNo.Length) + result;
            }

            return "XXXXXXXXXXXX" + result;
        }

        /// <summary>
        /// Gets the remaining session time.
        /// </summary>
        /// <returns>The remaining session time.</returns>
        /// <param name="utcTimeSpan">Utc time span.</param>
        public static TimeSpan GetRemainingSessionTime(DateTime? utcTimeSpan)
        {
            if (!utcTimeSpan.HasValue)
            {
                return TimeSpan.Zero;
            }

            // The argument must be a UTC timestamp; a local time would shift the difference by the
            // zone offset.
            var timeDiff = DateTime.UtcNow - utcTimeSpan.Value;
            // A timestamp in the future gives a negative difference, so the result can exceed
            // SessionTimeout.
            if (timeDiff > SessionTimeout)
            {
                return TimeSpan.Zero;
            }

            // Started 10 minutes ago gives 15 - 10 = 5 minutes remaining.
            return SessionTimeout - timeDiff;
        }
    }
}
