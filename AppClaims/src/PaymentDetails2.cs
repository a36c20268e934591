using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The payment details.
    /// </summary>
    public class PaymentDetails2 : IEquatable<PaymentDetails2>
    {
        /// <summary>
        /// Gets or sets the new date paid to.
        /// </summary>
        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo { get; set; }

        /// <summary>
        /// Gets or sets the payment date.
        /// </summary>
        [JsonProperty("paymentDate")]
        public DateTime? PaymentDate { get; set; }

        /// <summary>
        /// Gets or sets the requested date.
        /// </summary>
        [JsonProperty("requestedDate")]
        public DateTime? RequestedDate { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Gets or sets the payment type.
        /// </summary>
        [JsonProperty("paymentType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentOptionType? PaymentType { get; set; }

        /// <summary>
        /// Gets or sets the payment method.
        /// </summary>
        [JsonProperty("paymentMethod")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentOptionMethod? PaymentMethod { get; set; }

        /// <summary>
        /// Gets or sets the bank account.
        /// </summary>
        [JsonProperty("bankAccount")]
        public BankAccountDetails BankAccount { get; set; }

        /// <summary>
        /// Gets or sets the credit card.
        /// </summary>
        [JsonProperty("creditCard")]
        public CreditCard CreditCard { get; set; }

        /// <summary>
        /// Gets or sets the pay pal.
        /// </summary>
        [JsonProperty("payPal")]
        public PayPalAccount PayPal { get; set; }

        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("priceBasic")]
        public decimal PriceBasic { get; set; }

        [JsonProperty("priceExtras")]
        public decimal PriceExtras { get; set; }

        [JsonProperty("priceHospital")]
        public decimal PriceHospital { get; set; }

        [JsonProperty("paymentFrequency")]
        public PaymentFrequencyType? PaymentFrequency { get; set; }

        [JsonProperty("directDebitDate")]
        public DateTime DirectDebitDate { get; set; }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public virtual bool Equals(PaymentDetails2 other)
        {
            // Null never equals an instance. Because the parameter is typed, this == is reference
            // comparison unless an operator is declared.
            if (other == null)
            {
                return false;
            }

            // Shortcut for the same instance before comparing fields.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // PayPal plays no part in equality. BankAccount and CreditCard use their own types' ==
            // operators, so the result depends on how those types define ==. Nullable fields count
            // as equal when both are null. DateTime == compares ticks only and ignores Kind.
            return NewDatePaidTo == other.NewDatePaidTo && PaymentDate == other.PaymentDate
                                  && RequestedDate == other.RequestedDate && PaymentType == other.PaymentType
                                  && PaymentMethod == other.PaymentMethod && Amount == other.Amount
                                  && BankAccount == other.BankAccount && CreditCard == other.CreditCard;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a derived instance never equals a base one.
            // A null obj gives a null type here, which never matches, so it returns false.
            if (obj?.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((PaymentDetails2)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Combines exactly the fields Equals compares, so equal objects give equal hashes.
            // PayPal is left out of both, and the two lists must change together.
            return HashCode.Combine(
                NewDatePaidTo,
                PaymentDate,
                RequestedDate,
                Amount,
                PaymentType,
                PaymentMethod,
                BankAccount,
                CreditCard);
        }
    }
}
