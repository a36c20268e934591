/*
 * Describes one contact channel for a membership: the membership number, a detail string and a
 * contact method value, each mapped to a JSON key by Newtonsoft.Json. Equality is by value over
 * all three properties. Two instances read from separate payloads therefore compare equal and hash
 * alike when their fields match.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    internal sealed class ContactMethodDetails : IEquatable<ContactMethodDetails>
    {
        private long membershipNumber;
        private string contactDetail;
        private ContactMethod contactMethod;

        [JsonProperty("memberNumber")]
        public long MembershipNumber
        {
            get
            {
                return this.membershipNumber;
            }
            set
            {
                this.membershipNumber = value;
            }
        }

        [JsonProperty("contactDetail")]
        public string ContactDetail
        {
            get
            {
                return this.contactDetail;
            }
            set
            {
                this.contactDetail = value;
            }
        }

        [JsonProperty("contactMethod")]
        public ContactMethod ContactMethod
        {
            get
            {
                return this.contactMethod;
            }
            set
            {
                this.contactMethod = value;
            }
        }

        /// <summary>
        /// The reference check is a shortcut. Otherwise string == compares ContactDetail by ordinal
        /// value, so two null details count as equal.
        /// </summary>
        public bool Equals(ContactMethodDetails other)
        {
            if (other == null)
            {
                return false;
            }
            if (this == other)
            {
                return true;
            }
            return this.MembershipNumber == other.MembershipNumber
                && this.ContactDetail == other.ContactDetail
                && this.ContactMethod == other.ContactMethod;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }
            // Because the class is sealed, the exact type check only rejects objects of other
            // types before the cast.
            return obj.GetType() == this.GetType() && this.Equals((ContactMethodDetails)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal objects land in the same
            // bucket. The properties are settable, so don't change them while an instance sits in
            // a HashSet or a dictionary key.
            return HashCode.Combine<long, string, int>(this.MembershipNumber, this.ContactDetail, (int)this.ContactMethod);
        }
    }
}
