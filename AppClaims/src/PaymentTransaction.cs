using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents a payment option.
    /// </summary>
    public class PaymentTransaction : IEquatable<PaymentTransaction>
    {
        private DateTime? newDatePaidTo;
        private DateTime? paymentDate;
        private DateTime? requestedDate;
        private decimal amount;
        private PaymentOptionType? paymentType;
        private PaymentOptionMethod? paymentMethod;
        private BankAccountDetails bankAccount;
        private CreditCardDetails creditCard;
        private PayPalAccount payPal;

        /// <summary>
        /// Gets or sets the new date paid to.
        /// </summary>
        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo { get => newDatePaidTo; set => newDatePaidTo = value; }

        /// <summary>
        /// Gets or sets the payment date.
        /// </summary>
        [JsonProperty("paymentDate")]
        public DateTime? PaymentDate { get => paymentDate; set => paymentDate = value; }

        /// <summary>
        /// Gets or sets the requested date.
        /// </summary>
        [JsonProperty("requestedDate")]
        public DateTime? RequestedDate { get => requestedDate; set => requestedDate = value; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount { get => amount; set => amount = value; }

        /// <summary>
        /// Gets or sets the payment type.
        /// </summary>
        [JsonProperty("paymentType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentOptionType? PaymentType { get => paymentType; set => paymentType = value; }

        /// <summary>
        /// Gets or sets the payment method.
        /// </summary>
        [JsonProperty("paymentMethod")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentOptionMethod? PaymentMethod { get => paymentMethod; set => paymentMethod = value; }

        /// <summary>
        /// Gets or sets the bank account.
        /// </summary>
        [JsonProperty("bankAccount")]
        public BankAccountDetails BankAccount { get => bankAccount; set => bankAccount = value; }

        /// <summary>
        /// Gets or sets the credit card.
        /// </summary>
        [JsonProperty("creditCard")]
        public CreditCardDetails CreditCard { get => creditCard; set => creditCard = value; }

        /// <summary>
        /// Gets or sets the paypal account.
        /// </summary>
        [JsonProperty("payPal")]
        public PayPalAccount PayPal { get => payPal; set => payPal = value; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public virtual bool Equals(PaymentTransaction other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // PayPal is left out of the comparison and the hash, so two transactions differing
            // only in PayPal account compare equal. BankAccount uses its == operator, which is
            // reference equality unless that type overloads it; CreditCard uses value equality
            // through its operator.
            return Nullable.Equals(NewDatePaidTo, other.NewDatePaidTo)
                && Nullable.Equals(PaymentDate, other.PaymentDate)
                && Nullable.Equals(RequestedDate, other.RequestedDate)
                && Nullable.Equals(PaymentType, other.PaymentType)
                && Nullable.Equals(PaymentMethod, other.PaymentMethod)
                && Amount == other.Amount
                && BankAccount == other.BankAccount
                && CreditCard == other.CreditCard;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A null obj yields a null type, which never equals GetType(), so null returns false
            // without a separate check.
            if (((!(obj is null)) ? obj.GetType() : null) != GetType())
            {
                return false;
            }

            return Equals((PaymentTransaction)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same fields Equals compares, leaving out PayPal so equal instances still
            // hash alike.
            return HashCode.Combine(NewDatePaidTo, PaymentDate, RequestedDate, Amount, PaymentType, PaymentMethod, BankAccount, CreditCard);
        }
    }
}
