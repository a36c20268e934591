using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Extra Paid Back record.
    /// </summary>
    public sealed class ExtraPaidBackRecord : ProductOption, IEquatable<ExtraPaidBackRecord>
    {
        /// <summary>
        /// Gets or sets the details of the Extra Paid Back Response.
        /// </summary>
        [JsonProperty("extraPaidBack")]
        public string ExtraPaidBack { get; set; }

        /// <summary>
        /// Equals method to compare extra paid back record
        /// </summary>
        /// <param name="other">Other Extra Paid Back record</param>
        /// <returns>bool indicates equals of not</returns>
        public bool Equals(ExtraPaidBackRecord other)
        {
            // The check uses is null rather than ==, because == is overloaded below and calls back
            // into this method.
            if (other is null)
            {
                return false;
            }

            // ReferenceEquals avoids the overloaded == for the same reason.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The inherited ProductOption part is compared by the base type's own Equals, so both
            // parts must match.
            return ExtraPaidBack == other.ExtraPaidBack
                && base.Equals(other);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">object.</param>
        /// <returns>bool indicates equals or not.</returns>
        public override bool Equals(object obj)
        {
            // Null is never equal to an instance.
            if (obj == null)
            {
                return false;
            }

            // obj is typed as object, so this uses reference equality rather than the overloaded
            // operator.
            if (this == obj)
            {
                return true;
            }

            // An exact type match is required. A plain ProductOption is never equal to this
            // record.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ExtraPaidBackRecord)obj);
        }

        /// <summary>
        /// Gets the hash code value.
        /// </summary>
        /// <returns>Returns the hash code value.</returns>
        public override int GetHashCode() => HashCode.Combine(
            ExtraPaidBack != null ? ExtraPaidBack.GetHashCode() : 0,
            base.GetHashCode());

        /// <summary>
        /// == Operator overload.
        /// </summary>
        /// <param name="left">left object.</param>
        /// <param name="right">right object.</param>
        /// <returns>status.</returns>
        public static bool operator ==(ExtraPaidBackRecord left, ExtraPaidBackRecord right)
        {
            // Two nulls are equal, and null is never equal to an instance. This check keeps
            // left.Equals from being called on null.
            if (left is null)
            {
                return right is null;
            }

            // The typed Equals handles a null right and returns false.
            return left.Equals(right);
        }

        /// <summary>
        /// != Operator overload.
        /// </summary>
        /// <param name="left">left object.</param>
        /// <param name="right">right object.</param>
        /// <returns>status.</returns>
        public static bool operator !=(ExtraPaidBackRecord left, ExtraPaidBackRecord right)
        {
            // This mirrors operator == so that a != b is always the negation of a == b.
            if (left is null)
            {
                return right is not null;
            }

            return !left.Equals(right);
        }
    }
}
