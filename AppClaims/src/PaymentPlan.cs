using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents a payment schedule.
    /// </summary>
    public sealed class PaymentPlan : IEquatable<PaymentPlan>
    {
        private decimal premiumAmount;
        private PaymentFrequencyType? paymentFrequency;
        private PaymentOption? paymentOption;
        private DateTime? nextPaymentDueDate;
        private DateTime? datePaidTo;

        /// <summary>
        /// Gets or sets the premium amount.
        /// </summary>
        [JsonProperty("premiumAmount")]
        public decimal PremiumAmount { get => premiumAmount; set => premiumAmount = value; }

        /// <summary>
        /// Gets or sets the payment frequency.
        /// </summary>
        [JsonProperty("paymentFrequency")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentFrequencyType? PaymentFrequency { get => paymentFrequency; set => paymentFrequency = value; }

        /// <summary>
        /// Gets or sets the payment option.
        /// </summary>
        [JsonProperty("paymentOption")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentOption? PaymentOption { get => paymentOption; set => paymentOption = value; }

        /// <summary>
        /// Gets or sets the next payment due date.
        /// </summary>
        [JsonProperty("nextPaymentDueDate")]
        public DateTime? NextPaymentDueDate { get => nextPaymentDueDate; set => nextPaymentDueDate = value; }

        /// <summary>
        /// Gets or sets the date paid to.
        /// </summary>
        [JsonProperty("datePaidTo")]
        public DateTime? DatePaidTo { get => datePaidTo; set => datePaidTo = value; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public bool Equals(PaymentPlan other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // decimal.Equals ignores scale, so 10.0 and 10.00 count as the same premium. The
            // nullable enums compare equal when both are null.
            return PremiumAmount.Equals(other.PremiumAmount)
                && PaymentFrequency == other.PaymentFrequency
                && PaymentOption == other.PaymentOption
                && Nullable.Equals(NextPaymentDueDate, other.NextPaymentDueDate)
                && Nullable.Equals(DatePaidTo, other.DatePaidTo);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Casts only when obj is non-null and exactly this type; a null obj produces a null
            // type and falls through to false.
            if (!(((!(obj is null)) ? obj.GetType() : null) != GetType()))
            {
                return Equals((PaymentPlan)obj);
            }
            return false;
        }

        /// <summary>
        /// Goes through static object.Equals, so two null plans are equal and a null against a plan
        /// is unequal.
        /// </summary>
        public static bool operator ==(PaymentPlan left, PaymentPlan right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(PaymentPlan left, PaymentPlan right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Mutable fields feed the hash, so a plan must not change while stored in a hashed
        /// collection.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(PremiumAmount, PaymentFrequency, PaymentOption, NextPaymentDueDate, DatePaidTo);
        }
    }
}
