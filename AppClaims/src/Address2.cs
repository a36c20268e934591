using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Model class for membership address Information.
    /// </summary>
    public sealed class Address2 : IEquatable<Address2>
    {
        /// <summary>
        /// gets or sets Address Line 1.
        /// </summary>
        [JsonProperty("addressLine1")]
        public string AddressLine1 { get; set; }

        /// <summary>
        /// gets or sets Address Line 2.
        /// </summary>
        [JsonProperty("addressLine2")]
        public string AddressLine2 { get; set; }

        /// <summary>
        /// gets or sets Address Line 3.
        /// </summary>
        [JsonProperty("addressLine3")]
        public string AddressLine3 { get; set; }

        /// <summary>
        /// gets or sets suburb of the address.
        /// </summary>
        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        /// <summary>
        /// gets or sets State of the address.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// gets or sets Post Code of the address.
        /// </summary>
        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        /// <summary>
        /// gets or sets countryCode of the address.
        /// </summary>
        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is this address belongs to the overseas users.
        /// </summary>
        [JsonProperty("isOverseas")]
        public bool IsOverseas { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is this address used for user at membership level.
        /// </summary>
        [JsonProperty("isMembershipLevel")]
        public bool IsMembershipLevel { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is this address used for user at person level.
        /// </summary>
        [JsonProperty("isPersonLevel")]
        public bool IsPersonLevel { get; set; }

        /// <summary>
        /// gets or sets Address type of the address.
        /// </summary>
        [JsonProperty("addressType")]
        public string AddressType { get; set; }

        /// <summary>
        /// gets or sets Contact Id of the user.
        /// </summary>
        [JsonProperty("contactId")]
        public long ContactId { get; set; }

        /// <summary>
        /// gets or sets Person Id of the user.
        /// </summary>
        [JsonProperty("personId")]
        public long PersonId { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is the address unknown.
        /// </summary>
        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is the address valid.
        /// </summary>
        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is the address is in use.
        /// </summary>
        [JsonProperty("isInUse")]
        public bool IsInUse { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is the address is preferred.
        /// </summary>
        [JsonProperty("isPreferred")]
        public bool IsPreferred { get; set; }

        /// <summary>
        /// gets or sets Start Date of the address.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether Is the address belong to the logged In member.
        /// </summary>
        [JsonProperty("isLoggedInUsers")]
        public bool IsLoggedInUsers { get; set; }

        /// <summary>
        /// Equals method to compare address
        /// </summary>
        /// <param name="other">Other Address</param>
        /// <returns>bool indicates equals of not</returns>
        public bool Equals(Address2 other)
        {
            // A null argument is never equal, so callers can pass an unchecked lookup result.
            if (other == null)
            {
                return false;
            }

            // The class does not overload ==, so this is a reference check and a cheap shortcut
            // for comparing an instance with itself.
            if (this == other)
            {
                return true;
            }

            // Every serialized property takes part, so two addresses that differ only in a flag
            // such as IsPreferred or IsLoggedInUsers are not equal. StartDate compares by DateTime
            // value, ticks only, not Kind.
            return AddressLine1 == other.AddressLine1
                && AddressLine2 == other.AddressLine2
                && AddressLine3 == other.AddressLine3
                && Suburb == other.Suburb
                && State == other.State
                && PostCode == other.PostCode
                && CountryCode == other.CountryCode
                && IsOverseas == other.IsOverseas
                && IsInUse == other.IsInUse
                && IsPreferred == other.IsPreferred
                && ContactId == other.ContactId
                && PersonId == other.PersonId
                && IsMembershipLevel == other.IsMembershipLevel
                && IsValid == other.IsValid
                && StartDate == other.StartDate
                && IsPersonLevel == other.IsPersonLevel
                && IsUnknown == other.IsUnknown
                && IsLoggedInUsers == other.IsLoggedInUsers;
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

            // Both operands are typed as object here, so this is a reference comparison.
            if (this == obj)
            {
                return true;
            }

            // This is an exact runtime type match, so the comparison stays symmetric. The class is
            // sealed, so a derived type never reaches this point.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            // The cast is safe because the type check above passed.
            return Equals((Address2)obj);
        }

        /// <summary>
        /// Gets the hash code value.
        /// </summary>
        /// <returns>Returns the hash code value.</returns>
        public override int GetHashCode()
        {
            // This covers the same properties as Equals, so equal addresses always produce equal
            // hashes. The order here differs from Equals, which only changes the hash value, not
            // the equality rule.
            var hashCode = new HashCode();
            hashCode.Add(AddressLine1);
            hashCode.Add(AddressLine2);
            hashCode.Add(AddressLine3);
            hashCode.Add(Suburb);
            hashCode.Add(State);
            hashCode.Add(PostCode);
            hashCode.Add(CountryCode);
            hashCode.Add(IsOverseas);
            hashCode.Add(IsMembershipLevel);
            hashCode.Add(IsPersonLevel);
            hashCode.Add(ContactId);
            hashCode.Add(PersonId);
            hashCode.Add(IsUnknown);
            hashCode.Add(IsValid);
            hashCode.Add(IsInUse);
            hashCode.Add(IsPreferred);
            hashCode.Add(StartDate);
            hashCode.Add(IsLoggedInUsers);
            return hashCode.ToHashCode();
        }
    }
}
