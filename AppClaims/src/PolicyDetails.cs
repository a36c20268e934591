#pragma warning disable SA1122 // Use string.Empty for empty strings
#pragma warning disable CS0612 // Type or member is obsolete
#pragma warning disable SA1411 // Attribute constructor should not use unnecessary parenthesis

using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Pricing Details model.
    /// </summary>
    public sealed class PolicyDetails : IEquatable<PolicyDetails>
    {
        /// <summary>
        /// Gets or sets the member start date. Effective cover date.
        /// </summary>
        [JsonProperty("membershipStartDate")]
        public DateTime MembershipStartDate { get; set; }

        /// <summary>
        /// Gets or sets the fund Id.
        /// </summary>
        [JsonProperty("fundId")]
        public long FundId { get; set; }

        /// <summary>
        /// Gets or sets the state that the member lives in and is also the state that the membership is for.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is re insurance.
        ///       Whether the membership is paid directly  to bravavel or via a third party. e.g. Australian   Defence Memebrship Benefit (ADMB).
        /// </summary>
        [JsonProperty("isReInsurance")]
        public bool IsReInsurance { get; set; }

        /// <summary>
        /// Gets or sets the package code.
        ///       Each health fund has its own coding system for their products. This is their   product code.
        /// </summary>
        [JsonProperty("packageCode")]
        public string PackageCode { get; set; }

        /// <summary>
        /// Gets or sets the name of health cover product. i.e.  Bravavel Extras Maximum.
        /// </summary>
        [JsonProperty("packageName")]
        public string PackageName { get; set; }

        /// <summary>
        /// Gets or sets the type of the family.
        /// </summary>
        [JsonProperty("familyType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public FamilyType? FamilyType { get; set; }

        /// <summary>
        /// Gets or sets the total amount.
        ///       The total amount of premiums paid towards health cover based on the   frequency. For example, quarterly
        /// </summary>
        [JsonProperty("totalAmount")]
        public double TotalAmount { get; set; }

        /// <summary>
        /// Gets or sets the monthly amount.
        ///       The monthly total amount of premiums paid towards health cover as reported   to the ATO
        /// </summary>
        [JsonProperty("monthlyAmount")]
        public double MonthlyAmount { get; set; }

        /// <summary>
        /// Gets or sets the start date.
        ///       First date of membership period.  Note that customers must be a member for   a minimum period and so by definition so must Premium Rate Schedules. i.e. if   annual premiums then StartDate### Date Of Paid  + 366.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the life time health cover.
        /// LHC (Lifetime Health Cover) value may default to    "0.0" if no value is returned in the HTTP response of the  service call. Please handle it accordingly within the  parent application.
        /// </summary>
        [JsonProperty("lifeTimeHealthCover")]
        public double LifeTimeHealthCover { get; set; }

        /// <summary>
        /// Gets or sets the rebate rate.
        ///       The percentage based rate in which a customer can reduce their premiums by.   defaults to 26% if no value supplied.
        /// </summary>
        [JsonProperty("rateRebate")]
        public double RateRebate { get; set; }

        /// <summary>
        /// Gets or sets the rebate.
        ///       This is the total amount of premiums paid to health cover that can be   reduced based on the rate rebate set in RateRebate. e.g. 100 * 26% = 74..  This is not the amount of rebate that the customer will be eligible for.
        /// </summary>
        [JsonProperty("rebate")]
        public double Rebate { get; set; }

        /// <summary>
        /// Gets or sets the rebate as string.
        ///       Rebate with commas.
        /// </summary>
        [JsonProperty("rebateAsString")]
        public string RebateAsString { get; set; }

        /// <summary>
        /// Gets or sets the date paid from.
        ///       Only used in Premium Rate schedule fro when the premiums were paid from.   Not a customer relevant field.
        /// </summary>
        [JsonProperty("datePaidFrom")]
        public DateTime DatePaidFrom { get; set; }

        /// <summary>
        /// Gets or sets the date paid to.
        ///       Only used in Premium Rate schedule fro when the premiums were paid to. Not   a customer relevant field.
        /// </summary>
        [JsonProperty("datePaidTo")]
        public DateTime DatePaidTo { get; set; }

        /// <summary>
        /// Gets or sets the frequency.
        ///       The health fund allows members to pay their premiums by a number of   different frequencies.
        /// </summary>
        [JsonProperty("paymentFrequency")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PremiumPaymentFrequency? PaymentFrequency { get; set; }

        /// <summary>
        /// Gets or sets the pct for cover.
        /// </summary>
        [JsonProperty("productDetailsForCover")]
        public ProductSelection ProductDetailsForCover { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is overseas visitor.
        ///       Member is in the country on a visitor's visa, not a permanent one.
        /// </summary>
        [JsonProperty("isOverseasVisitor")]
        public bool IsOverseasVisitor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is overseas student.
        /// </summary>
        [JsonProperty("isOverseasStudent")]
        public bool IsOverseasStudent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accessible to estimates tool in card centre.
        /// </summary>
        [JsonProperty("accessibleToEstimates")]
        public bool AccessibleToEstimates { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accessible to benefit limits tool in card centre.
        /// </summary>
        [JsonProperty("accessibleToLimits")]
        public bool AccessibleToLimits { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accessible to tax statements tool in card centre.
        /// </summary>
        [JsonProperty("accessibleToTaxStatement")]
        public bool AccessibleToTaxStatement { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accessible to My Pregnancy Hub tool in card centre.
        /// </summary>
        [JsonProperty("accessibleToPregnancyHub")]
        public bool AccessibleToPregnancyHub { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is simple start.
        ///       Member is under factsheet year where insurer has to offer a heath insurance   product that covers only leaving under one dependants and covers the customer   certain services with no eligibility.
        /// </summary>
        [JsonProperty("simpleStart")]
        public bool SimpleStart { get; set; }

        /// <summary>
        /// Gets or sets the ancillary estimate restriction type.
        ///       Not used currently by MyBravaVel.
        /// </summary>
        [JsonProperty("ancillaryEstimateRestrictionType")]
        public string AncillaryEstimateRestrictionType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rebate is registered.
        ///       Whether the customer is eligible for the rebate and should pay less   premiums.
        /// </summary>
        [JsonProperty("rebateIsRegistered")]
        public bool RebateIsRegistered { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rebate form is expected.
        ///       If the customer is eligible for the rebate but has not yet supplied the   necessary paperwork.
        /// </summary>
        [JsonProperty("rebateFormExpected")]
        public bool RebateFormExpected { get; set; }

        /// <summary>
        /// Gets or sets the total age based discount rate.
        ///       Percentage rate discount you receive from the age your join.
        /// </summary>
        [JsonProperty("totalAbdRate")]
        public double TotalAgeBasedDiscountRate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether SelectedServicesAvailable is set.
        /// </summary>
        [JsonProperty("selectedServicesAvailable")]
        public bool SelectedServicesAvailable { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Runtime type must match exactly, so a null argument or any other type returns false
            // before the cast below; the class is sealed, so this only rejects foreign types.
            if (obj?.GetType() != this.GetType())
            {
                return false;
            }

            // The cast cannot fail here because the type check above already proved obj is a
            // PolicyDetails.
            return this.Equals((PolicyDetails)obj);
        }

        /// <inheritdoc/>
        public bool Equals(PolicyDetails other)
        {
            // Null is never equal to an instance; this guard keeps the field comparisons below
            // from dereferencing null.
            if (other == null)
            {
                return false;
            }

            // Same reference is trivially equal and skips comparing every field.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Only a subset of the properties takes part in equality: FundId, State, PackageCode,
            // amounts, payment dates other than DatePaidTo, frequency and the access flags are
            // ignored. Two objects differing only in those fields compare equal, so any field
            // added here must also be added to GetHashCode to keep equal objects hashing alike.
            return this.MembershipStartDate.Equals(other.MembershipStartDate) &&
                   this.PackageName == other.PackageName &&
                   this.FamilyType == other.FamilyType &&
                   this.StartDate.Equals(other.StartDate) &&
                   this.LifeTimeHealthCover.Equals(other.LifeTimeHealthCover) &&
                   this.Rebate.Equals(other.Rebate) &&
                   this.TotalAgeBasedDiscountRate.Equals(other.TotalAgeBasedDiscountRate) &&
                   object.Equals(this.ProductDetailsForCover, other.ProductDetailsForCover) &&
                   this.IsOverseasStudent == other.IsOverseasStudent &&
                   this.SimpleStart == other.SimpleStart &&
                   this.IsOverseasVisitor == other.IsOverseasVisitor &&
                   this.DatePaidTo.Equals(other.DatePaidTo);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The fields added below are exactly the ones compared in Equals; adding or dropping
            // one on either side alone breaks the rule that equal objects give equal hashes.
            var hashCode = new HashCode();
            hashCode.Add(this.MembershipStartDate);
            // HashCode.Add accepts null strings and null nullable enums, so unset PackageName or
            // FamilyType does not throw.
            hashCode.Add(this.PackageName);
            hashCode.Add(this.FamilyType);
            hashCode.Add(this.StartDate);
            hashCode.Add(this.LifeTimeHealthCover);
            hashCode.Add(this.Rebate);
            hashCode.Add(this.TotalAgeBasedDiscountRate);
            // Uses the hash of ProductDetailsForCover, so that type's GetHashCode must agree with
            // its Equals for this hash to stay valid.
            hashCode.Add(this.ProductDetailsForCover);
            hashCode.Add(this.IsOverseasStudent);
            // Order of adds differs from the order in Equals (SimpleStart and IsOverseasVisitor
            // are swapped); this is harmless because the hash only needs the same set of fields,
            // not the same order.
            hashCode.Add(this.IsOverseasVisitor);
            hashCode.Add(this.SimpleStart);
            hashCode.Add(this.DatePaidTo);
            // The result depends on mutable properties, so changing any compared field after the
            // object is put in a hash set or used as a dictionary key leaves it in the wrong
            // bucket.
            return hashCode.ToHashCode();
        }
    }
}
