using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

#nullable enable
namespace App.Claims
{
    /// <summary>
    /// Represents a snapshot of a member's cover at a specific time.
    /// </summary>
    public sealed class MembershipSummary : IEquatable<MembershipSummary>
    {
        /// <summary>
        /// The date that the cover started.
        /// </summary>
        [JsonProperty("membershipStartDate")]
        public DateTime MembershipStartDate { get; set; }

        /// <summary>
        /// The fund Id that the member membership belongs to.
        /// </summary>
        [JsonProperty("fundId")]
        public long FundId { get; set; }

        /// <summary>
        /// Membership state.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; } = null!;

        /// <summary>
        /// Indicates whether the member has re-insurance.
        /// </summary>
        [JsonProperty("isReInsurance")]
        public bool IsReInsurance { get; set; }

        /// <summary>
        /// Package code.
        /// </summary>
        [JsonProperty("packageCode")]
        public string PackageCode { get; set; } = null!;

        /// <summary>
        /// Package name.
        /// </summary>
        [JsonProperty("packageName")]
        public string PackageName { get; set; } = null!;

        /// <summary>
        /// Family Type.
        /// </summary>
        [JsonConverter(typeof(NullableEnumConverter))]
        [JsonProperty("familyType")]
        public FamilyType? FamilyType { get; set; }

        /// <summary>
        /// Total Amount.
        /// </summary>
        [JsonProperty("totalAmount")]
        public double TotalAmount { get; set; }

        /// <summary>
        /// Monthly Amount.
        /// </summary>
        [JsonProperty("monthlyAmount")]
        public double MonthlyAmount { get; set; }

        /// <summary>
        /// Start date.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Lifetime healthcover.
        /// </summary>
        [JsonProperty("lifeTimeHealthCover")]
        public double LifeTimeHealthCover { get; set; }

        /// <summary>
        /// Rebate rate for the member.
        /// </summary>
        [JsonProperty("rateRebate")]
        public double RateRebate { get; set; }

        /// <summary>
        /// Total rebate received for the member.
        /// </summary>
        [JsonProperty("rebate")]
        public double Rebate { get; set; }

        /// <summary>
        /// Total rebate received for the member as a $ string.
        /// </summary>
        [JsonProperty("rebateAsString")]
        public string? RebateAsString { get; set; }

        /// <summary>
        /// Date Paid From.
        /// </summary>
        [JsonProperty("datePaidFrom")]
        public DateTime DatePaidFrom { get; set; }

        /// <summary>
        /// Date Paid To.
        /// </summary>
        [JsonProperty("datePaidTo")]
        public DateTime DatePaidTo { get; set; }

        /// <summary>
        /// Payment Frequency.
        /// </summary>
        [JsonConverter(typeof(NullableEnumConverter))]
        [JsonProperty("paymentFrequency")]
        public PremiumPaymentFrequency? PaymentFrequency { get; set; }

        /// <summary>
        /// Product details for cover.
        /// </summary>
        [JsonProperty("productDetailsForCover")]
        public ProductSelection? ProductDetailsForCover { get; set; }

        /// <summary>
        /// Indicates whether it is an overseas visitor.
        /// </summary>
        [JsonProperty("isOverseasVisitor")]
        public bool IsOverseasVisitor { get; set; }

        /// <summary>
        /// Indicates whether it is an overseas student.
        /// </summary>
        [JsonProperty("isOverseasStudent")]
        public bool IsOverseasStudent { get; set; }

        /// <summary>
        /// Indicates the member can access estimates.
        /// </summary>
        [JsonProperty("accessibleToEstimates")]
        public bool AccessibleToEstimates { get; set; }

        /// <summary>
        /// Indicates the member can view limits.
        /// </summary>
        [JsonProperty("accessibleToLimits")]
        public bool AccessibleToLimits { get; set; }

        /// <summary>
        /// Indicates the member can view tax statement.
        /// </summary>
        [JsonProperty("accessibleToTaxStatement")]
        public bool AccessibleToTaxStatement { get; set; }

        /// <summary>
        /// Indicates the member can view pregnancy hub pages.
        /// </summary>
        [JsonProperty("accessibleToPregnancyHub")]
        public bool AccessibleToPregnancyHub { get; set; }

        /// <summary>
        /// Indicates the member is a simple start member.
        /// </summary>
        [JsonProperty("simpleStart")]
        public bool SimpleStart { get; set; }

        /// <summary>
        /// Denotes if services for a selected cover should be displayed.
        /// </summary>
        [JsonProperty("selectedServicesAvailable")]
        public bool SelectedServicesAvailable { get; set; }

        /// <summary>
        /// Denotes ancillary estimate restriction within MyBravavel.
        /// </summary>
        [JsonProperty("ancillaryEstimateRestrictionType")]
        public string? AncillaryEstimateRestrictionType { get; set; }

        /// <summary>
        /// Indicates the member has registered to the rebate.
        /// </summary>
        [JsonProperty("rebateIsRegistered")]
        public bool RebateIsRegistered { get; set; }

        /// <summary>
        /// Indicates whether a rebate form is expected from the member.
        /// </summary>
        [JsonProperty("rebateFormExpected")]
        public bool RebateFormExpected { get; set; }

        /// <summary>
        /// Gets or sets Age Based Discount Rate.
        /// </summary>
        [JsonProperty("totalAbdRate")]
        public double TotalAgeBasedDiscountRate { get; set; }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>Whether the specified object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            // A null obj yields a null type, which never matches this type, so null returns false
            // here; an exact type match also excludes subclasses, although the class is sealed.
            if (obj?.GetType() != this.GetType())
            {
                return false;
            }

            // The cast cannot fail, because the type check above has already matched this type.
            return this.Equals((MembershipSummary)obj);
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="other">The membership cover details to compare within this method body.</param>
        /// <returns>Whether the specified objects are equal.</returns>
        public bool Equals(MembershipSummary? other)
        {
            // The == operator is not overloaded on this class, so this is a reference comparison
            // and cannot recurse back into Equals.
            if (other == null)
            {
                return false;
            }

            // This is a reference-identity shortcut, because == on this class compares references.
            if (this == other)
            {
                return true;
            }

            // Only this subset of properties decides equality: FundId, State, PackageCode, the
            // amounts, payment frequency, the access flags and DatePaidFrom are ignored, so a
            // snapshot differing only in those counts as unchanged. Doubles compare exactly
            // through object.Equals, so NaN equals NaN, but 0.1+0.2 does not equal 0.3. Any
            // property added here must also be added to GetHashCode.
            return object.Equals(this.MembershipStartDate, other.MembershipStartDate)
                && this.PackageName == other.PackageName
                && this.FamilyType == other.FamilyType
                && object.Equals(this.StartDate, other.StartDate)
                && object.Equals(this.LifeTimeHealthCover, other.LifeTimeHealthCover)
                && object.Equals(this.Rebate, other.Rebate)
                && object.Equals(this.TotalAgeBasedDiscountRate, other.TotalAgeBasedDiscountRate)
                && object.Equals(this.ProductDetailsForCover, other.ProductDetailsForCover)
                && this.IsOverseasStudent == other.IsOverseasStudent
                && this.IsOverseasVisitor == other.IsOverseasVisitor
                && this.SimpleStart == other.SimpleStart
                && object.Equals(this.DatePaidTo, other.DatePaidTo);
        }

        /// <summary>
        /// Gets the hash code for the current instance.
        /// </summary>
        /// <returns>Retrieves the hash code for the current instance.</returns>
        public override int GetHashCode()
        {
            // These fields must stay the same as the ones compared in Equals(MembershipSummary),
            // or equal snapshots could hash differently and be lost in sets and dictionaries.
            // Because the hash reads mutable properties, changing one after the object is stored
            // as a key strands the entry.
            var hashCode = new HashCode();
            hashCode.Add(this.MembershipStartDate);
            hashCode.Add(this.PackageName);
            hashCode.Add(this.FamilyType);
            hashCode.Add(this.StartDate);
            hashCode.Add(this.LifeTimeHealthCover);
            hashCode.Add(this.Rebate);
            hashCode.Add(this.TotalAgeBasedDiscountRate);
            // Hashing delegates to the nested object's own GetHashCode, which must agree with the
            // object.Equals comparison used above.
            hashCode.Add(this.ProductDetailsForCover);
            hashCode.Add(this.IsOverseasStudent);
            hashCode.Add(this.IsOverseasVisitor);
            hashCode.Add(this.SimpleStart);
            hashCode.Add(this.DatePaidTo);
            return hashCode.ToHashCode();
        }
    }
}
