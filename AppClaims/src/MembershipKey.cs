/*
 * Represents a key made of a membership id and a suffix, compared by value: two keys are equal
 * only when both numbers match, and the hash is built from the same two numbers, so keys work in
 * hash-based collections. Both values are set once in the constructor and have no setters, so a
 * stored key's hash never changes.
 */
using System;

namespace App.Claims
{
    /// <summary>
    /// MembershipKey class.
    /// </summary>
    internal sealed class MembershipKey : IEquatable<MembershipKey>
    {
        /// <summary>
        /// Gets MembershipId.
        /// </summary>
        public long MembershipId { get; }

        /// <summary>
        /// Gets Suffix.
        /// </summary>
        public int Suffix { get; }

        public MembershipKey(long membershipId, int suffix)
        {
            this.MembershipId = membershipId;
            this.Suffix = suffix;
        }
        /// <summary>
        /// Checks if object is equal to this object.
        /// </summary>
        /// <param name="other">instance to compare with.</param>
        /// <returns>bool value.</returns>
        public bool Equals(MembershipKey? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.MembershipId == other.MembershipId && this.Suffix == other.Suffix;
        }

        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Because the class is sealed, this rejects only objects of other types, which then
            // never equal a key.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((MembershipKey)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal keys always get equal hashes.
            return HashCode.Combine(this.MembershipId, this.Suffix);
        }
    }

}
