namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents Payment Details snapshot for a specific member cover at a specific time.
    /// </summary>
    public sealed class PremiumPayment : IEquatable<PremiumPayment>
    {
        /// <summary>
        /// Gets or sets the Direct debit details.
        /// </summary>
        [JsonProperty("directDebit")]
        public PaymentAccount DirectDebit { get; set; }

        /// <summary>
        /// Gets or sets the Direct credit details.
        /// </summary>
        [JsonProperty("directCredit")]
        public PaymentAccount DirectCredit { get; set; }

        /// <summary>
        /// Gets or sets the premium amount.
        /// </summary>
        [JsonProperty("premiumAmount")]
        public decimal PremiumAmount { get; set; }

        /// <summary>
        /// Gets or sets the paid from date.
        /// </summary>
        [JsonProperty("datePaidFrom")]
        public DateTime? DatePaidFrom { get; set; }

        /// <summary>
        /// Gets or sets the paid to date.
        /// </summary>
        [JsonProperty("datePaidTo")]
        public DateTime? DatePaidTo { get; set; }

        /// <summary>
        /// Gets or sets the premium date to.
        /// </summary>
        [JsonProperty("premiumDateTo")]
        public DateTime? PremiumDateTo { get; set; }

        /// <summary>
        /// Gets or sets the frequency type of the payment.
        /// </summary>
        [JsonConverter(typeof(NullableEnumConverter))]
        [JsonProperty("frequency")]
        public PaymentFrequencyType? Frequency { get; set; }

        /// <summary>
        /// Gets or sets the payment schedule date.
        /// </summary>
        [JsonProperty("paymentSchedule")]
        public DateTime? PaymentSchedule { get; set; }

        /// <summary>
        /// Gets or sets the payment type.
        /// </summary>
        [JsonConverter(typeof(NullableEnumConverter))]
        [JsonProperty("paymentType")]
        public PaymentType? PaymentType { get; set; }

        /// <summary>
        /// Compares snapshot Payment Details to another snapshot Payment Details for equality.
        /// </summary>
        /// <param name="other">The payment details object to compare.</param>
        /// <returns>Returns whether both payments details are equal.</returns>
        public bool Equals(PremiumPayment? other)
        {
            // The == operator is not overloaded on this class, so this is a reference comparison
            // and does not call back into Equals.
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            // Only PaymentType takes part in equality. Snapshots that differ in accounts, amount,
            // dates or frequency are treated as equal, and two null PaymentType values are equal.
            return this.PaymentType == other.PaymentType;
        }

        /// <summary>
        /// Checks if an object is equal to instance.
        /// </summary>
        /// <param name="obj">Object to compare with.</param>
        /// <returns>Returns whether both are equal or not.</returns>
        public override bool Equals(object? obj)
        {
            // A null obj, or one of any other type, returns false. Here null?.GetType() gives
            // null, which never matches.
            if (obj?.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((PremiumPayment)obj);
        }

        /// <summary>
        /// Gets the hash code of the instance.
        /// </summary>
        /// <returns>Returns the hash code.</returns>
        public override int GetHashCode()
        {
            // This hashes only PaymentType, to match Equals. A null PaymentType hashes to 0.
            return this.PaymentType.GetHashCode();
        }
    }
}
