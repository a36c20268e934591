/*
 * Models an address record read from and written to JSON under Newtonsoft property names, with
 * value equality so two instances holding the same field values compare and hash alike. Equals and
 * GetHashCode read the same set of properties, which keeps equal objects' hashes equal.
 * AddressType appears in neither, so two addresses that differ only in that value count as the
 * same.
 */
using System;

namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Sealed, so Equals(object) can rely on an as-cast without a subclass breaking symmetry
    /// between the two sides of a comparison.
    /// </summary>
    public sealed class Address2 : IEquatable<Address2>
    {
        [JsonProperty("addressLine1")]
        public string AddressLine1 { get; set; }

        [JsonProperty("addressLine2")]
        public string AddressLine2 { get; set; }

        [JsonProperty("addressLine3")]
        public string AddressLine3 { get; set; }

        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty("isOverseas")]
        public bool IsOverseas { get; set; }

        [JsonProperty("isMembershipLevel")]
        public bool IsMembershipLevel{ get; set; }

        [JsonProperty("isPersonLevel")]
        public bool IsPersonLevel { get; set; }

        [JsonProperty("addressType")]
        public string AddressType { get; set; }

        [JsonProperty("contactId")]
        public long ContactId { get; set; }

        [JsonProperty("personId")]
        public long PersonId { get; set; }

        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("isInUse")]
        public bool IsInUse { get; set; }

        [JsonProperty("isPreferred")]
        public bool IsPreferred { get; set; }

        /// <summary>
        /// Compared through DateTime.Equals, which checks ticks only, so the same instant stored
        /// with a different DateTimeKind still matches.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("isLoggedInUsers")]
        public bool IsLoggedInUsers { get; set; }

        public bool Equals(Address2 other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings use ordinal, case-sensitive ==, so "Main St" and "main st" differ while two
            // null lines count as equal; bools and ids must match exactly.
            return AddressLine1 == other.AddressLine1 &&
                   AddressLine2 == other.AddressLine2 &&
                   AddressLine3 == other.AddressLine3 &&
                   Suburb == other.Suburb &&
                   State == other.State &&
                   PostCode == other.PostCode &&
                   CountryCode == other.CountryCode &&
                   IsOverseas == other.IsOverseas &&
                   IsMembershipLevel == other.IsMembershipLevel &&
                   IsPersonLevel == other.IsPersonLevel &&
                   ContactId == other.ContactId &&
                   PersonId == other.PersonId &&
                   IsUnknown == other.IsUnknown &&
                   IsPreferred == other.IsPreferred &&
                   IsValid == other.IsValid &&
                   IsInUse == other.IsInUse &&
                   StartDate.Equals(other.StartDate) &&
                   IsLoggedInUsers == other.IsLoggedInUsers;
        }

        /// <summary>
        /// A null argument or one of another type becomes null through the as-cast, and the typed
        /// Equals then returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Address2);
        }

        /// <summary>
        /// The hash reads mutable properties, so changing an instance after it is stored in a
        /// HashSet or used as a dictionary key leaves it filed under a stale hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Values are added in a fixed order; any property added to or removed from Equals
            // needs the same change here to keep equal objects hashing equally.
            HashCode hash = default;
            hash.Add(AddressLine1);
            hash.Add(AddressLine2);
            hash.Add(AddressLine3);
            hash.Add(Suburb);
            hash.Add(State);
            hash.Add(PostCode);
            hash.Add(CountryCode);
            hash.Add(IsOverseas);
            hash.Add(IsMembershipLevel);
            hash.Add(IsPersonLevel);
            hash.Add(ContactId);
            hash.Add(PersonId);
            hash.Add(IsUnknown);
            hash.Add(IsValid);
            hash.Add(IsInUse);
            hash.Add(IsPreferred);
            hash.Add(StartDate);
            hash.Add(IsLoggedInUsers);

            return hash.ToHashCode();
        }
    }
}
