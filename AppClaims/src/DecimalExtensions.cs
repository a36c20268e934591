namespace App.Claims
{
    using System;
    using System.Globalization;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Utility.Constants;

    /// <summary>
    /// Extension class to handle decimals.
    /// </summary>
    internal static class DecimalExtensions
    {
        /// <summary>
        /// get string representation of money.
        /// </summary>
        /// <param name="amount">Amount.</param>
        /// <returns>Money display string.</returns>
        public static string ToCurrencyText(this decimal amount)
        {
            // Whole amounts drop the cents: 25m uses the no decimal format, 25.5m the decimal one.
            // Math.Abs keeps negative amounts like -25.5 on the decimal path.
            return amount.ToString(Math.Abs(amount % 1) == 0 ? Strings.DecimalMoneyFormatNoDecimal : Strings.DecimalMoneyFormatWithDecimal, PriceFormatInfo.Value);
        }

        /// <summary>
        /// Gets the money display string with decimal format.
        /// </summary>
        /// <param name="amount">Amount.</param>
        /// <returns>Money display string with decimal format.</returns>
        public static string ToCurrencyWithCents(decimal amount)
        {
            return amount.ToString(Strings.DecimalMoneyFormatWithDecimal, PriceFormatInfo.Value);
        }

        /// <summary>
        /// Gets the value display string with unit type.
        /// </summary>
        /// <param name="amount">Amount.</param>
        /// <param name="unitType">Unit Type.</param>
        /// <returns>value display string.</returns>
        public static string ToClaimUnitText(this decimal amount, UnitType unitType)
        {
            if (unitType == UnitType.Service)
            {
                // Counts and percentages are shown with up to two decimals and no currency, for
                // example 2.50 as "2.5". This uses the current culture, not en-AU.
                return amount.ToString("0.##");
            }

            return amount.ToCurrencyText();
        }

        /// <summary>
        /// One en-AU culture is built on first use and shared by all currency formatting.
        /// </summary>
        private static Lazy<CultureInfo> PriceFormatInfo { get; } = new Lazy<CultureInfo>(() => new CultureInfo("en-AU"));
    }
}
