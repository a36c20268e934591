namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

    /// <summary>
    /// Class for Payment Card Type extentions.
    /// </summary>
    internal static class CardTypeExtensions
    {
        private const string Visa = "visa";
        private const string Mastercard = "mastercard";
        private const string Amex = "amex";

        /// <summary>
        /// Returns the value of CardType enum.
        /// </summary>
        /// <param name="text">Card type text.</param>
        /// <returns>Enum value.</returns>
        public static CardType ToCardType(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return CardType.Unknown;
            }

            // Matching ignores case, so "VISA" and "Visa" both map to VisaCard. ToLower uses the
            // current culture.
            text = text.ToLower();

            // Any other text, including "mastercard " with a trailing space, maps to Unknown.
            return text switch
            {
                Visa => CardType.VisaCard,
                Amex => CardType.Amex,
                Mastercard => CardType.MasterCard,
                _ => CardType.Unknown,
            };
        }
    }
}
