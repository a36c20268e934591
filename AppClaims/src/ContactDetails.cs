using Newtonsoft.Json;
using System;
using System.Linq;

namespace App.Claims
{
    /// <summary>
    /// Contact details.
    /// </summary>
    public sealed class ContactDetails : IEquatable<ContactDetails>
    {
        /// <summary>
        /// Gets or sets the details of the Addresses.
        /// </summary>
        [JsonProperty("addresses")]
        public Address2[] Addresses { get; set; }

        /// <summary>
        /// Gets or sets the details of the Contacts.
        /// </summary>
        [JsonProperty("contacts")]
        public PersonContact[] Contacts { get; set; }

        /// <summary>
        /// Equals method to compare contact details.
        /// </summary>
        /// <param name="other">Contact details</param>
        /// <returns>bool indicates equals of not</returns>
        public bool Equals(ContactDetails other)
        {
            // A null argument is never equal.
            if (other == null)
            {
                return false;
            }

            // No == overload exists, so this is a reference shortcut.
            if (this == other)
            {
                return true;
            }

            // Arrays are compared element by element in order, so the same addresses in a
            // different order are not equal. The bool? & operator evaluates both sides. If this
            // instance's Addresses or Contacts is null, the result is null or false, and == true
            // turns that into false.
            return ((other.Addresses == null ? false : Addresses?.SequenceEqual(other.Addresses))
                & (other.Contacts == null ? false : Contacts?.SequenceEqual(other.Contacts))) == true;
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

            // Both operands are typed as object, so this is a reference comparison.
            if (this == obj)
            {
                return true;
            }

            // An exact type match is required before the cast below.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ContactDetails)obj);
        }

        /// <summary>
        /// Gets the hash code value.
        /// </summary>
        /// <returns>Returns the hash code value.</returns>
        public override int GetHashCode() => HashCode.Combine(SequenceHash(Addresses), SequenceHash(Contacts));

        private static int SequenceHash<T>(T[] items)
        {
            var hash = new HashCode();
            if (items != null)
            {
                foreach (var item in items)
                {
                    hash.Add(item);
                }
            }

            return hash.ToHashCode();
        }
    }
}
