/*
 * Extends a product option with an extra-paid-back string and gives it value equality. The
 * equality combines that string with a two-argument Equals comparison, and the hash combines it
 * with the inherited GetHashCode(this). The == and != operators route through the typed Equals.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ExtraPaidBackDetails : ProductOption, IEquatable<ExtraPaidBackDetails>
    {
        [JsonProperty("extraPaidBack")]
        public string ExtraPaidBack { get; set; }

        public bool Equals(ExtraPaidBackDetails other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The string check runs first, so the two-argument Equals only runs when the
            // extra-paid-back values already match.
            return ExtraPaidBack == other.ExtraPaidBack &&
                   Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ExtraPaidBackDetails)obj);
        }

        public override int GetHashCode()
        {
            // A null ExtraPaidBack contributes 0 to the combined hash instead of throwing.
            return HashCode.Combine(
                ExtraPaidBack?.GetHashCode() ?? 0,
                GetHashCode(this));
        }

        public static bool operator ==(ExtraPaidBackDetails left, ExtraPaidBackDetails right)
        {
            // A null left operand equals only a null right one; otherwise the typed Equals deals
            // with a null right side by returning false.
            return left is not null ? left.Equals(right) : right is null;
        }

        public static bool operator !=(ExtraPaidBackDetails left, ExtraPaidBackDetails right)
        {
            return left is not null ? !left.Equals(right) : right is not null;
        }
    }
}
