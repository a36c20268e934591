using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents a card.
    /// </summary>
    public sealed partial class CreditCardDetails : IEquatable<CreditCardDetails>
    {
        /// <summary>
        /// Nullable because a card entered in the app has no service-side id until it is saved.
        /// </summary>
        private int? paymentCardId;
        private bool isCardAssociatedWithPerson;
        private CardType cardType;
        private string cardHolderName;
        private string cardNumber;
        private string cardNumberMasked;
        private string tokenisationRefGuidId;
        private DateTime? cardExpiryDate;

        /// <summary>
        /// Gets or sets the payment card id.
        /// </summary>
        [JsonProperty("personPaymentCardId")]
        public int? PaymentCardId { get => paymentCardId; set => paymentCardId = value; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is associated with the person.
        /// </summary>
        [JsonProperty("isCardAssociatedWithPerson")]
        public bool IsCardAssociatedWithPerson { get => isCardAssociatedWithPerson; set => isCardAssociatedWithPerson = value; }

        /// <summary>
        /// Gets or sets the card type.
        /// </summary>
        [JsonProperty("cardType")]
        public CardType CardType { get => cardType; set => cardType = value; }

        /// <summary>
        /// Gets or sets the card holder name.
        /// </summary>
        [JsonProperty("cardHolderName")]
        public string CardHolderName { get => cardHolderName; set => cardHolderName = value; }

        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        [JsonProperty("cardNumber")]
        public string CardNumber { get => cardNumber; set => cardNumber = value; }

        /// <summary>
        /// Gets or sets the card number masked.
        /// </summary>
        [JsonProperty("cardNumberMasked")]
        public string CardNumberMasked { get => cardNumberMasked; set => cardNumberMasked = value; }

        /// <summary>
        /// Gets or sets the tokenisation ref Guid id.
        /// </summary>
        [JsonProperty("tokenisationRefGuidId")]
        public string TokenisationRefGuidId { get => tokenisationRefGuidId; set => tokenisationRefGuidId = value; }

        /// <summary>
        /// Gets or sets the card expiry date.
        /// </summary>
        [JsonProperty("cardExpiryDate")]
        public DateTime? CardExpiryDate { get => cardExpiryDate; set => cardExpiryDate = value; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public bool Equals(CreditCardDetails other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Every field takes part, including the full and masked numbers and the token
            // reference, so two views of one saved card differ if one carries the full number and
            // the other does not. String comparison is ordinal and case-sensitive.
            return PaymentCardId == other.PaymentCardId
                && IsCardAssociatedWithPerson == other.IsCardAssociatedWithPerson
                && CardType == other.CardType
                && CardHolderName == other.CardHolderName
                && CardNumber == other.CardNumber
                && CardNumberMasked == other.CardNumberMasked
                && TokenisationRefGuidId == other.TokenisationRefGuidId
                && Nullable.Equals(CardExpiryDate, other.CardExpiryDate);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match keeps Equals symmetric; the class is sealed, so this only rejects
            // objects of other types.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CreditCardDetails)obj);
        }

        /// <summary>
        /// Combines the same eight fields that Equals compares, so equal cards hash alike. The
        /// properties are mutable, so changing one while the card is a key in a hash set or
        /// dictionary strands the entry.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(PaymentCardId, IsCardAssociatedWithPerson, CardType, CardHolderName, CardNumber, CardNumberMasked, TokenisationRefGuidId, CardExpiryDate);
        }

        /// <summary>
        /// Static object.Equals handles null on either side and then calls the override, so two
        /// null cards compare equal and one null compares unequal without a null reference
        /// exception.
        /// </summary>
        public static bool operator ==(CreditCardDetails left, CreditCardDetails right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CreditCardDetails left, CreditCardDetails right)
        {
            return !Equals(left, right);
        }
    }
}
