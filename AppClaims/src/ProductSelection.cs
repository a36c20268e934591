/*
 * Holds a chosen mix of hospital, ancillary and pharmacy products, along with flags and option ids
 * read from JSON, and defines equality over it. Two selections are equal when their three product
 * properties are equal; the flags, excess and option ids play no part. GetHashCode combines the
 * same three values, so equal objects hash alike.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed partial class ProductSelection : IEquatable<ProductSelection>
    {
        [JsonProperty("hospitalProduct")]
        public MembershipDetails HospitalProduct { get; set; }

        [JsonProperty("ancillaryProduct")]
        public ExtraPaidBackRecord AncillaryProduct { get; set; }

        [JsonProperty("pharmacyProduct")]
        public EquatableMemberRecord PharmacyProduct { get; set; }

        [JsonProperty("hasCopayment")]
        public string HasCoPayment { get; set; }

        [JsonProperty("excess")]
        public decimal? Excess { get; set; }

        [JsonProperty("packageOnSale")]
        public bool? PackageOnSale { get; set; }

        [JsonProperty("hospitalOptId")]
        public string HospitalOptId { get; set; }

        [JsonProperty("ancillaryOptId")]
        public string AncillaryOptId { get; set; }

        [JsonProperty("hasHospitalAndExtras")]
        public bool? HasHospitalAndExtras { get; set; }

        [JsonProperty("ancillaryProductExists")]
        public bool? AncillaryProductExists { get; set; }

        public bool Equals(ProductSelection other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The static object.Equals treats two nulls as equal and otherwise defers to each
            // product type's own Equals.
            return Equals(HospitalProduct, other.HospitalProduct) && Equals(AncillaryProduct, other.AncillaryProduct) && Equals(PharmacyProduct, other.PharmacyProduct);
        }

        public override bool Equals(object other)
        {
            if (other is null) return false;
            // Requires an exact type match; since the class is sealed, only ProductSelection
            // instances pass.
            if (other.GetType() != GetType()) return false;
            return Equals((ProductSelection)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(HospitalProduct, AncillaryProduct, PharmacyProduct);
        }
    }
}
