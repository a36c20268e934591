namespace App.Claims
{
    using System;
    using System.Globalization;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

    /// <summary>
    /// Decimal Extension Class.
    /// </summary>
    internal static class CurrencyExtensions
    {
        /// <summary>
        /// Is AustralianCulture Info.
        /// </summary>
        private static readonly Lazy<CultureInfo?> IsAustralianCultureInfo = new Lazy<CultureInfo?>(() => new CultureInfo("en-AU"));

        /// <summary>
        /// Rounds 2 digits after.
        /// </summary>
        /// <param name="number">Number.</param>
        /// <returns>Rounded 2 digits after number.</returns>
        public static string ToCurrencyString(this decimal number)
        {
            // Whole amounts drop the cents: 12.00 gives "12", 12.5 gives "12.50". No currency
            // symbol is added.
            return number.ToString(Math.Abs(number % 1) == 0 ? "f0" : "f2", IsAustralianCultureInfo.Value);
        }

        /// <summary>
        /// Rounds 2 digits after.
        /// </summary>
        /// <param name="number">Number.</param>
        /// <returns>Rounded always to 2 digits after.</returns>
        public static string ToCurrencyWithCents(this decimal number)
        {
            return number.ToString("f2", IsAustralianCultureInfo.Value);
        }

        /// <summary>
        /// Formats based on type.
        /// </summary>
        /// <param name="number">Number.</param>
        /// <param name="type">Decimal type.</param>
        /// <returns>Formatted decimal value.</returns>
        public static string ToCurrencyForUnit(this decimal number, UnitType type)
        {
            if (type == UnitType.Dollar)
            {
                // Uses the current culture, not en-AU, and adds the currency symbol.
                return number.ToString("c");
            }

            // Every other unit type gets the plain number from ToCurrencyString.
            return number.ToCurrencyString();
        }
    }
}
