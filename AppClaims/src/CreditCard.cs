/*
 * Defines two payment data classes, a stored credit card and a premium payment schedule, whose
 * properties Newtonsoft.Json binds by the names in their JsonProperty attributes. Both classes use
 * value equality. The typed Equals compares fields one at a time, while the object overload first
 * rejects null, accepts the same reference and checks the exact runtime type before handing off to
 * the typed one. The == and != operators go through object.Equals, so null operands work.
 * GetHashCode combines the same fields that Equals compares, so equal instances hash alike.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims {
    /// <summary>
    /// A mutable card record. Every property is settable and feeds the hash, so changing one after
    /// the instance is stored in a HashSet or used as a Dictionary key leaves it under its old
    /// hash.
    /// </summary>
    public sealed class CreditCard : IEquatable<CreditCard> {
    
        private int? paymentCardId;
        private bool isCardAssociatedWithPerson;
        private CardType cardType;
        private string cardHolderName;
        private string cardNumber;
        private string cardNumberMasked;
        private string tokenisationRefGuidId;
        private DateTime? cardExpiryDate;
    
        /// <summary>
        /// The JSON key "personPaymentCardId" binds to PaymentCardId, so renaming the property does
        /// not change the wire name.
        /// </summary>
        [JsonProperty("personPaymentCardId")]
        public int? PaymentCardId {
            get {
                return paymentCardId;
            }
            set {
                paymentCardId = value;
            }
        }

        [JsonProperty("isCardAssociatedWithPerson")]
        public bool IsCardAssociatedWithPerson {
            get {
                return isCardAssociatedWithPerson;
            }
            set {
                isCardAssociatedWithPerson = value;
            }
        }

        [JsonProperty("cardType")]
        public CardType CardType {
            get {
                return cardType;
            }
            set {
                cardType = value;
            }
        }

        [JsonProperty("cardHolderName")]
        public string CardHolderName {
            get {
                return cardHolderName;
            }
            set {
                cardHolderName = value;
            }
        }

        [JsonProperty("cardNumber")]
        public string CardNumber {
            get {
                return cardNumber;
            }
            set {
                cardNumber = value;
            }
        }

        [JsonProperty("cardNumberMasked")]
        public string CardNumberMasked {
            get {
                return cardNumberMasked;
            }
            set {
                cardNumberMasked = value;
            }
        }

        [JsonProperty("tokenisationRefGuidId")]
        public string TokenisationRefGuidId {
            get {
                return tokenisationRefGuidId;
            }
            set {
                tokenisationRefGuidId = value;
            }
        }

        [JsonProperty("cardExpiryDate")]
        public DateTime? CardExpiryDate {
            get {
                return cardExpiryDate;
            }
            set {
                cardExpiryDate = value;
            }
        }

        /// <summary>
        /// Compares all eight properties in declaration order and returns false at the first
        /// mismatch.
        /// </summary>
        public bool Equals(CreditCard other) {
            if (other is null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Comparing two nullable ints treats two nulls as equal and null against any value as
            // unequal, so null and 0 differ.
            if (PaymentCardId != other.PaymentCardId) {
                return false;
            }
            if (IsCardAssociatedWithPerson != other.IsCardAssociatedWithPerson) {
                return false;
            }
            if (CardType != other.CardType) {
                return false;
            }
            // String equality here is ordinal and case-sensitive: "Smith" and "SMITH" are unequal,
            // and two null names are equal.
            if (CardHolderName != other.CardHolderName) {
                return false;
            }
            if (CardNumber != other.CardNumber) {
                return false;
            }
            if (CardNumberMasked != other.CardNumberMasked) {
                return false;
            }
            if (TokenisationRefGuidId != other.TokenisationRefGuidId) {
                return false;
            }

            // Nullable DateTime equality compares ticks and ignores DateTimeKind, so a UTC and a
            // Local value with the same ticks count as equal.
            return CardExpiryDate == other.CardExpiryDate;
        }
    
        public override bool Equals(object other) {
            if (other is null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Because the class is sealed, an exact GetType match is equivalent to "is CreditCard"
            // here.
            if (other.GetType() != GetType()) {
                return false;
            }

            return Equals((CreditCard)other);
        }

        /// <summary>
        /// object.Equals returns true when both operands are null, false when only one is, and
        /// otherwise calls the overridden Equals(object).
        /// </summary>
        public static bool operator ==(CreditCard left, CreditCard right) { return Equals(left, right); }
        public static bool operator !=(CreditCard left, CreditCard right) { return !Equals(left, right); }
    
        public override int GetHashCode() {
            // Eight values is the largest HashCode.Combine overload, so hashing a ninth property
            // would need a HashCode instance and repeated Add calls.
            return HashCode.Combine(
                PaymentCardId,
                IsCardAssociatedWithPerson,
                CardType,
                CardHolderName,
                CardNumber,
                CardNumberMasked,
                TokenisationRefGuidId,
                CardExpiryDate
            );
        }
    }
    public sealed partial class PaymentDetails3 : IEquatable<PaymentDetails3> {
        /// <summary>
        /// Fields back the five properties that take part in equality and hashing.
        /// </summary>
        private decimal premiumAmount;
        private PaymentFrequencyType? paymentFrequency;
        private PaymentOption? paymentOption;
        private DateTime? nextPaymentDueDate;
        private DateTime? datePaidTo;
    
        [JsonProperty("premiumAmount")]
        public decimal PremiumAmount {
            get {
                return premiumAmount;
            }
            set {
                premiumAmount = value;
            }
        }

        [JsonProperty("paymentFrequency")]
        [JsonConverter(converterType: typeof(NullableEnumConverter))]
        public PaymentFrequencyType? PaymentFrequency {
            get {
                return paymentFrequency;
            }
            set {
                paymentFrequency = value;
            }
        }
    
        [JsonProperty("paymentOption")]
        [JsonConverter(converterType: typeof(NullableEnumConverter))]
        public PaymentOption? PaymentOption {
            get {
                return paymentOption;
            }
            set {
                paymentOption = value;
            }
        }

        [JsonProperty("nextPaymentDueDate")]
        public DateTime? NextPaymentDueDate {
            get {
                return nextPaymentDueDate;
            }
            set {
                nextPaymentDueDate = value;
            }
        }

        [JsonProperty("datePaidTo")]
        public DateTime? DatePaidTo {
            get {
                return datePaidTo;
            }
            set {
                datePaidTo = value;
            }
        }

        /// <summary>
        /// Neither this property nor DirectDebitDate is compared in Equals or included in
        /// GetHashCode.
        /// </summary>
        [JsonProperty("directDebitDetails")]
        public PaymentDetails DirectDebitDetails { get; set; }

        /// <summary>
        /// This is non-nullable, so when the JSON omits it, it keeps default(DateTime).
        /// </summary>
        [JsonProperty("directDebitDate")]
        public DateTime DirectDebitDate { get; set; }
    
        public bool Equals(PaymentDetails3 other) {
            if (other is null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // decimal.Equals compares numeric value, so 10.0m and 10.00m are equal even though
            // their scales differ.
            if (!PremiumAmount.Equals(other.PremiumAmount)) {
                return false;
            }
            // Lifted enum comparison treats two nulls as equal, and null as unequal to any defined
            // member.
            if (PaymentFrequency != other.PaymentFrequency) {
                return false;
            }
            if (PaymentOption != other.PaymentOption) {
                return false;
            }
            if (NextPaymentDueDate != other.NextPaymentDueDate) {
                return false;
            }

            return DatePaidTo == other.DatePaidTo;
        }
    
        public override bool Equals(object other) {
            if (other is null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // The exact type check matches the one in CreditCard and keeps the downcast below from
            // failing.
            if (other.GetType() != GetType()) {
                return false;
            }

            return Equals((PaymentDetails3)other);
        }

        /// <summary>
        /// Both operands may be null; two null references compare equal.
        /// </summary>
        public static bool operator ==(PaymentDetails3 left, PaymentDetails3 right) { return Equals(left, right); }
        public static bool operator !=(PaymentDetails3 left, PaymentDetails3 right) { return !Equals(left, right); }
    
        /// <summary>
        /// The hash covers the same five properties that Equals compares, which keeps equal
        /// instances on equal hashes.
        /// </summary>
        public override int GetHashCode() {
            return HashCode.Combine(
                PremiumAmount, PaymentFrequency, PaymentOption, NextPaymentDueDate, DatePaidTo
            );
        }
    }
}
