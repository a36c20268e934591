global using ProductTierDetails = App.Claims.MembershipDetails;
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Product tier details.
    /// </summary>
    public sealed class MembershipDetails : ProductOption, IEquatable<MembershipDetails>
    {
        /// <summary>
        /// Gets or Sets Product Tier.
        /// </summary>
        [JsonProperty("productTier")]
        [JsonConverter(typeof(NullableProductTierConverter))]
        public ProductTier? ProductTier { get; set; }

        /// <inheritdoc />
        public bool Equals(MembershipDetails? other)
        {
            // A null argument is never equal to an instance, so == and != can treat null
            // separately before calling this method.
            if (other?.GetType() == null)
            {
                return false;
            }

            // The same instance is equal to itself without comparing any tier values.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ProductTier == other.ProductTier && Equals(this, other);

        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            // A null object is never equal to an instance.
            if (obj?.GetType() == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only the exact same runtime type can be equal. A plain ProductOption with the same
            // values returns false, which keeps equality symmetric between base and derived
            // instances.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MembershipDetails)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode() => HashCode.Combine(ProductTier, GetHashCode(this));

        /// <summary>
        /// Compares whether or not two product tier details are equal.
        /// </summary>
        /// <param name="left">First item.</param>
        /// <param name="right">Second item.</param>
        /// <returns>True if they are equal, false otherwise.</returns>
        public static bool operator ==(MembershipDetails? left, MembershipDetails? right)
        {
            // Two null operands are equal; a null and a non-null operand never are.
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Compares whether or not two product tier details are not equal.
        /// </summary>
        /// <param name="left">First item.</param>
        /// <param name="right">Second item.</param>
        /// <returns>True if they are not equal, false otherwise.</returns>
        public static bool operator !=(MembershipDetails? left, MembershipDetails? right)
        {
            // This mirrors operator ==: two nulls are not unequal, and one null against a non-null
            // is.
            if (left is null)
            {
                return right is not null;
            }

            return !left.Equals(right);
        }
    }
}
