using System;

namespace App.Claims
{
    /// <summary>
    ///     PaymentDetails7 class.
    /// </summary>
    public sealed class PaymentDetails7 : IEquatable<PaymentDetails7>
    {
        /// <summary>
        /// Gets or sets PaymentMethod.
        /// </summary>
        public ConfigSource PaymentMethod { get; set; }

        /// <summary>
        /// Gets or sets AccountName.
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets AccountNumber.
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets AccountBsb.
        /// </summary>
        public string AccountBsb { get; set; }

        /// <summary>
        /// Gets or sets AccountBankDetails.
        /// </summary>
        public string AccountBankDetails { get; set; }

        /// <summary>
        /// Gets or sets CardholderName.
        /// </summary>
        public string CardholderName { get; set; }

        /// <summary>
        /// Gets or sets CardNumberMasked.
        /// </summary>
        public string CardNumberMasked { get; set; }

        /// <summary>
        /// Gets or sets CardType.
        /// </summary>
        public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.CardType? CardType { get; set; }

        /// <summary>
        /// Gets or sets CardExpiryDate.
        /// </summary>
        public string CardExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets ValidatedCardToken.
        /// </summary>
        public string ValidatedCardToken { get; set; }

        /// <summary>
        /// Gets or sets PaymentCardId.
        /// </summary>
        public int? PaymentCardId { get; set; }


        /// <summary>
        /// Gets or sets NextDirectDebitPaymentDate.
        /// </summary>
        public DateTime? NextDirectDebitPaymentDate { get; set; }

        /// <summary>
        /// Gets or sets PaymentFrequency.
        /// </summary>
        public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType? PaymentFrequency { get; set; }

        /// <summary>
        /// Gets or sets PaymentFrequencyPrice.
        /// </summary>
        public decimal PaymentFrequencyPrice { get; set; }

        /// <summary>
        /// Gets or sets CatchupPaymentPrice.
        /// </summary>
        public decimal CatchupPaymentPrice { get; set; }

        /// <summary>
        /// Gets or sets CatchupPaymentDayGap.
        /// </summary>
        public int CatchupPaymentDayGap { get; set; }

        /// <summary>
        /// Gets or sets CatchupPaymentGapStartDate.
        /// </summary>
        public DateTime CatchupPaymentGapStartDate { get; set; }

        /// <summary>
        /// Gets or sets CatchupPaymentGapEndDate.
        /// </summary>
        public DateTime CatchupPaymentGapEndDate { get; set; }

        /// <summary>
        /// Gets or sets DatePaidTo.
        /// </summary>
        public DateTime? DatePaidTo { get; set; }

        /// <summary>
        /// Boolean if member has direct debit setup.
        /// </summary>
        public bool HasDirectDebitSetup { get; set; }

        /// <summary>
        /// Boolean if member is from one off screen.
        /// </summary>
        public bool IsFromOneOffScreen { get; set; }

        /// <summary>
        /// Gets or sets the pay to be covered until date value.
        /// </summary>
        public DateTime PayToBeCoveredUntil { get; set; }

        /// <summary>
        /// Gets or sets the pay to be covered until price value.
        /// </summary>
        public decimal PayToBeCoveredUntilPrice { get; set; }

        /// <summary>
        /// Two instances are equal only when every property matches, so adding a property means
        /// adding it both here and in GetHashCode, or equal objects could hash differently.
        /// </summary>
        public bool Equals(PaymentDetails7? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String fields compare by ordinal value, so a null and an empty string count as
            // different, and so do values that differ only in case or surrounding spaces.
            return PaymentMethod == other.PaymentMethod && AccountName == other.AccountName &&
                   AccountNumber == other.AccountNumber && AccountBsb == other.AccountBsb &&
                   AccountBankDetails == other.AccountBankDetails && CardholderName == other.CardholderName &&
                   CardNumberMasked == other.CardNumberMasked && CardType == other.CardType &&
                   ValidatedCardToken == other.ValidatedCardToken &&
                   CardExpiryDate == other.CardExpiryDate && PaymentCardId == other.PaymentCardId &&
                   NextDirectDebitPaymentDate == other.NextDirectDebitPaymentDate &&
                   PaymentFrequency == other.PaymentFrequency && PaymentFrequencyPrice == other.PaymentFrequencyPrice &&
                   CatchupPaymentPrice == other.CatchupPaymentPrice && CatchupPaymentDayGap == other.CatchupPaymentDayGap &&
                   CatchupPaymentGapStartDate.Equals(other.CatchupPaymentGapStartDate)
                   && (CatchupPaymentGapEndDate.Equals(other.CatchupPaymentGapEndDate) && DatePaidTo == other.DatePaidTo) &&
                   HasDirectDebitSetup == other.HasDirectDebitSetup && IsFromOneOffScreen == other.IsFromOneOffScreen &&
                   PayToBeCoveredUntil == other.PayToBeCoveredUntil && PayToBeCoveredUntilPrice == other.PayToBeCoveredUntilPrice;
        }

        /// <summary>
        /// The exact type check rules out derived types, so equality stays symmetric; the class is
        /// sealed in any case.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            // After the type check the cast cannot fail, and this defers to the typed overload so
            // both paths keep the same rules.
            return Equals((PaymentDetails7)obj);
        }

        /// <summary>
        /// This hashes the same fields that Equals compares. Because the properties are mutable,
        /// changing one after the object is put in a set or used as a dictionary key leaves it in
        /// the wrong bucket.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // The enum is hashed through its int value, which gives the same result for equal enum
            // values.
            hashCode.Add((int)this.PaymentMethod);
            hashCode.Add(this.AccountName);
            hashCode.Add(this.AccountNumber);
            hashCode.Add(this.AccountBsb);
            hashCode.Add(this.AccountBankDetails);
            hashCode.Add(this.CardholderName);
            hashCode.Add(this.CardNumberMasked);
            // Null strings and null nullable values are accepted by HashCode.Add, so unset fields
            // do not throw here.
            hashCode.Add(this.CardType);
            hashCode.Add(this.CardExpiryDate);
            hashCode.Add(this.ValidatedCardToken);
            hashCode.Add(this.PaymentCardId);
            hashCode.Add(this.NextDirectDebitPaymentDate);
            hashCode.Add(this.PaymentFrequency);
            hashCode.Add(this.PaymentFrequencyPrice);
            hashCode.Add(this.CatchupPaymentPrice);
            hashCode.Add(this.CatchupPaymentDayGap);
            hashCode.Add(this.CatchupPaymentGapStartDate);
            hashCode.Add(this.CatchupPaymentGapEndDate);
            hashCode.Add(this.DatePaidTo);
            hashCode.Add(this.HasDirectDebitSetup);
            hashCode.Add(this.IsFromOneOffScreen);
            hashCode.Add(this.PayToBeCoveredUntil);
            hashCode.Add(this.PayToBeCoveredUntilPrice);
            return hashCode.ToHashCode();
        }
    }
}
