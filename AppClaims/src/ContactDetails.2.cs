/*
 * Groups a contact's addresses and person contacts from JSON and compares two groups element by
 * element, in order, using each element type's default equality, which for Address2 is its typed
 * Equals.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ContactDetails : IEquatable<ContactDetails>
    {
        [JsonProperty("addresses")]
        public Address2[] Addresses { get; set; }

        [JsonProperty("contacts")]
        public PersonContact[] Contacts { get; set; }

        public bool Equals(ContactDetails other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If either side has a null array the result is false unless both are the same
            // reference, so two separate instances that both have null Addresses are unequal.
            return (other.Addresses != null && Addresses?.SequenceEqual(other.Addresses) == true) &&
                   (other.Contacts != null && Contacts?.SequenceEqual(other.Contacts) == true);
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

            return Equals((ContactDetails)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SequenceHash(Addresses), SequenceHash(Contacts));
        }

        /// <summary>
        /// Hashes elements in array order and treats a null array like an empty one, so null and an
        /// empty Address2 array give the same hash.
        /// </summary>
        private static int SequenceHash<T>(T[] items)
        {
            var hash = new HashCode();
            foreach (var item in items ?? Array.Empty<T>())
            {
                hash.Add(item);
            }

            return hash.ToHashCode();
        }
    }
}
