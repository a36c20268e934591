using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Payment Summary model.
    /// </summary>
    public sealed class PaymentDetails5 : IEquatable<PaymentDetails5>
    {
        /// <summary>
        /// Gets or sets the direct debit details.
        /// </summary>
        [JsonProperty("directDebit")]
        public PaymentAccount DirectDebit { get; set; }

        /// <summary>
        /// Gets or sets the direct credit details.
        /// </summary>
        [JsonProperty("directCredit")]
        public PaymentAccount DirectCredit { get; set; }

        /// <summary>
        /// Gets or sets the premium amount.
        /// </summary>
        [JsonProperty("premiumAmount")]
        public decimal PremiumAmount { get; set; }

        /// <summary>
        /// Gets or sets the start Date time.
        ///       When the current direct debit account is last charged premiums from. This   will have some relationship to PremiumDateTo but not always.
        /// </summary>
        [JsonProperty("datePaidFrom")]
        public DateTime? DatePaidFrom { get; set; }

        /// <summary>
        /// Gets or sets the end Date time.
        ///       When the current direct debit account is last charged premiums to.
        /// </summary>
        [JsonProperty("datePaidTo")]
        public DateTime? DatePaidTo { get; set; }

        /// <summary>
        /// Gets or sets the premium Date time.
        ///       When the current membership effectively expires (when does paid amounts    expire in correctly and reflect something the customer needs to pay yet).
        /// </summary>
        [JsonProperty("premiumDateTo")]
        public DateTime? PremiumDateTo { get; set; }

        /// <summary>
        /// Gets or sets the Frequency type.
        ///       Type of payment by Frequency - OnDemand,Weekly,Fortnightly,Monthly,Quarterly and Annually.
        /// </summary>
        [JsonProperty("frequency")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentFrequencyType? Frequency { get; set; }

        /// <summary>
        /// Gets or sets the payment schedule.
        ///       The date that premiums occur.
        /// </summary>
        [JsonProperty("paymentSchedule")]
        public DateTime? PaymentSchedule { get; set; }

        /// <summary>
        /// Gets or sets the payment status.
        /// </summary>
        [JsonProperty("paymentType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentType? PaymentType { get; set; }

        /// <inheritdoc/>
        public bool Equals(PaymentDetails5 other)
        {
            // If parameter is null, return false.
            if (other == null)
            {
                // Null never equals an instance; returning here keeps the PaymentType read below
                // off a null reference.
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
            {
                // The same instance is always equal, so the comparison below is skipped.
                return true;
            }

            // Return true if the PaymentType match:
            return this.PaymentType == other.PaymentType;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj?.GetType() != this.GetType())
            {
                return false;
            }

            // Safe cast: the type check above returns false for null or any other type, and the
            // class is sealed.
            return this.Equals((PaymentDetails5)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Only PaymentType feeds the hash, matching Equals, which compares nothing else;
            // accounts, amounts, dates and frequency are ignored, so all summaries with the same
            // PaymentType fall in one bucket. A null PaymentType hashes to zero and equals every
            // other summary whose PaymentType is also null.
            return this.PaymentType.GetHashCode();
        }
    }
}
