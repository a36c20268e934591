using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The member ship card.
    /// </summary>
    public class PaymentCard2 : IEquatable<PaymentCard2>, IEqualityComparer<PaymentCard2>
    {
        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        /// <summary>
        /// Gets or sets the expiry date.
        /// </summary>
        [JsonProperty("expiryDate")]
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets the logo card url.
        /// </summary>
        [JsonProperty("customLogoUrl")]
        public string CustomLogoUrl { get; set; }

        /// <summary>
        /// Compares current object to another membership card and returns if the content is equal or not.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        /// <returns>Returns whether they are equal or not.</returns>
        public bool Equals(PaymentCard2 other)
        {
            // This check runs before any member access, so a null argument returns false rather
            // than throwing.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings compare ordinally and case-sensitively. The DateTime comparison looks at
            // ticks only, so the same instant with different Kind values still counts as equal.
            return this.CardNumber == other.CardNumber && this.ExpiryDate.Equals(other.ExpiryDate) && this.CustomLogoUrl == other.CustomLogoUrl;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <returns>Returns whether they are equal or not.</returns>
        /// <param name="obj">An object to compare with this instance.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring the exact runtime type keeps a subclass instance from equalling a base
            // instance, which keeps Equals symmetric for this unsealed class.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((PaymentCard2)obj);
        }

        /// <summary>
        /// Retrieves the hash code of any comparison check.
        /// </summary>
        /// <returns>Retrieves the hash code.</returns>
        public override int GetHashCode()
        {
            // This hashes the same three fields that Equals compares. A null string is allowed
            // here.
            return HashCode.Combine(this.CardNumber, this.ExpiryDate, this.CustomLogoUrl);
        }

        /// <summary>
        /// Check on conditional equality based on object value.
        /// </summary>
        /// <param name="x">Origin component.</param>
        /// <param name="y">Destination component.</param>
        /// <returns>Whether both cards are equal.</returns>
        public bool Equals(PaymentCard2 x, PaymentCard2 y)
        {
            // This also covers the case where both arguments are null, which counts as equal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null)
            {
                return false;
            }

            if (y == null)
            {
                return false;
            }

            // This is the same exact-type rule as Equals(object), so an instance on either side is
            // not equal to a subclass instance with identical fields.
            if (x.GetType() != y.GetType())
            {
                return false;
            }

            return x.CardNumber == y.CardNumber && x.ExpiryDate.Equals(y.ExpiryDate) && x.CustomLogoUrl == y.CustomLogoUrl;
        }

        /// <summary>
        /// Gets the hash code of the given card.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The hash code of the card.</returns>
        public int GetHashCode(PaymentCard2 obj)
        {
            // A null obj throws here, because the call dereferences it.
            return obj.GetHashCode();
        }
    }
}
