using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Card details.
    /// </summary>
    public class CardDetails2 : IEquatable<CardDetails2>, IEqualityComparer<CardDetails2>
    {
        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        /// <summary>
        /// Gets or sets expiry date of the card.
        /// </summary>
        [JsonProperty("expiryDate")]
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets CustomLogoUrl of the card.
        /// </summary>
        [JsonProperty("customLogoUrl")]
        public string CustomLogoUrl { get; set; }

        /// <inheritdoc/>
        public bool Equals(CardDetails2 other)
        {
            // If parameter is null, return false.
            if (other == null)
            {
                // Null never equals an instance, and this return also keeps the property reads
                // below from dereferencing null.
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
            {
                // The same instance is always equal, so the field comparisons can be skipped.
                return true;
            }

            // Return true if the fields match:
            return (this.CardNumber == other.CardNumber) &&
                   (this.ExpiryDate.Equals(other.ExpiryDate)) &&
                   (this.CustomLogoUrl == other.CustomLogoUrl);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (obj == null)
            {
                // The null check comes first so GetType below cannot throw on a null argument.
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (obj.GetType() != this.GetType())
            {
                // The class is not sealed, so a derived instance with matching fields is still
                // treated as unequal; the exact type check keeps Equals symmetric.
                return false;
            }

            // Return true if the fields match:
            return this.Equals((CardDetails2)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Combines the same three fields compared in Equals, so equal cards give equal hashes;
            // a null CardNumber or CustomLogoUrl is accepted.
            return HashCode.Combine(this.CardNumber, this.ExpiryDate, this.CustomLogoUrl);
        }

        /// <inheritdoc/>
        public bool Equals(CardDetails2 x, CardDetails2 y)
        {
            // Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y))
            {
                // Covers both arguments being null as well as the same instance, so two nulls
                // compare equal.
                return true;
            }

            // Check whether any of the compared objects is null.
            if (x == null)
            {
                // Reached only when x and y are different references, so exactly one null here
                // means unequal.
                return false;
            }

            if (y == null)
            {
                return false;
            }

            // If run-time types are not exactly the same, return false.
            if (x.GetType() != y.GetType())
            {
                // Matches the instance Equals: a derived type is never equal to a base instance
                // even with the same fields.
                return false;
            }

            // Check whether the products' properties are equal.
            return x.CardNumber == y.CardNumber && x.ExpiryDate.Equals(y.ExpiryDate) && x.CustomLogoUrl == y.CustomLogoUrl;
        }

        /// <inheritdoc/>
        public int GetHashCode(CardDetails2 obj)
        {
            // Throws on a null argument, unlike Equals(x, y), which accepts nulls; callers passing
            // null to the comparer's hash must guard first.
            return obj.GetHashCode();
        }
    }
}
