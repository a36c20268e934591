/*
 * Maps a card-brand string to a CardType value, ignoring letter case, with blank or unrecognised
 * input giving CardType.Unknown.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

    /// <summary>
    /// Card Type Extensions.
    /// </summary>
    internal static class CardTypeExtensions
    {
        /// <summary>
        /// These are lowercase because the input is lowered before it is matched against them.
        /// </summary>
        private const string CreditCardVisa = "visa";
        private const string CreditCardMasterCard = "mastercard";
        private const string CreditCardAmex = "amex";

        /// <summary>
        /// Returns the Card type.
        /// </summary>
        /// <param name="cardType">Card Type.</param>
        /// <returns>Returns the Card type enum.</returns>
        public static CardType ToCardType(this string cardType)
        {
            // Null, empty or whitespace-only input returns early, which also keeps ToLower from
            // running on null.
            if (string.IsNullOrWhiteSpace(cardType))
            {
                return CardType.Unknown;
            }

            CardType type;
            // Lowering uses the current culture, so "VISA" becomes "visa" and matches.
            switch (cardType.ToLower())
            {
                case CreditCardVisa:
                    type = CardType.VisaCard;
                    break;
                case CreditCardMasterCard:
                    type = CardType.MasterCard;
                    break;
                case CreditCardAmex:
                    type = CardType.Amex;
                    break;

                // Input is not trimmed, so "visa " with a trailing space ends up here as Unknown.
                default:
                    type = CardType.Unknown;
                    break;
            }

            return type;
        }
    }
}
