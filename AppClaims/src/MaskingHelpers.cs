namespace App.Claims
{
    using System;

    /// <summary>
    /// this class is being used to mask sensitive values and to compute the remaining timeout.
    /// </summary>
    internal static class MaskingHelpers
    {
        private const string SensitiveValueString = "****";
        private const string HiddenContentWithValueString = "************";

        /// <summary>
        /// this function need to grab the last 4 string value.
        /// </summary>
        /// <param name="value">value string.</param>
        /// <returns>returns string.</returns>
        public static string MaskAccountNumber(string value)
        {
            // A null or empty value gives null here, while MaskSecret gives an empty string for
            // the same input.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Check that the value is long enough to display the last 4 characters
            if (value.Length < 4)
            {
                // Values shorter than 4 characters show only the mask prefix, with none of their
                // own characters.
                return StringTable3.Get(94093);
            }

            // Only the last 4 characters are kept; "12345678" gives the prefix followed by "5678".
            return StringTable3.Get(94093) + value.Substring(value.Length - 4);
        }

        /// <summary>
        /// this function masks the value, keeping at most its last 4 characters.
        /// </summary>
        /// <param name="value">value.</param>
        /// <returns>return string.</returns>
        public static string MaskSecret(string value)
        {
            // This is the number of characters shown after the prefix; the else branch below also
            // takes the last 4.
            int length = 4;
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            string result = value;

            // less than 4 characters, display * to makeup length
            if (value.Length <= length)
            {
                // Short values are left-padded with '*' to 4 characters; "ab" becomes "**ab", and
                // a value of exactly 4 gets no padding.
                int numberOfStarts = length - value.Length;
                result = new string('*', numberOfStarts) + result;
            }
            else
            {
                result = value.Substring(value.Length - 4);
            }

            return StringTable3.Get(94080) + result;
        }

        /// <summary>
        /// this function returns the time left before the timeout.
        /// </summary>
        /// <param name="value">value.</param>
        /// <returns>return time span.</returns>
        public static TimeSpan GetRemainingTime(DateTime? value)
        {
            // A missing start time is treated as an expired window.
            if (!value.HasValue)
            {
                return TimeSpan.Zero;
            }

            // The start time must be in UTC; a local time would shift the result by the UTC
            // offset.
            TimeSpan difference = DateTime.UtcNow - value.Value;

            // If it's more than 15 minutes, show 0 minutes left.
            if (difference > SessionTimeout)
            {
                return TimeSpan.Zero;
            }

            // A start 4 minutes ago leaves 11 minutes; a start in the future leaves more than 15.
            return SessionTimeout - difference;
        }

        public static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(15);
    }
}
