namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using Newtonsoft.Json;

    /// <summary>
    /// The person contact.
    /// </summary>
    public sealed class PersonContact : IEquatable<PersonContact>
    {
        /// <summary>
        /// Gets or sets the contact type.
        /// </summary>
        [JsonProperty("contactType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PersonContactType? ContactType { get; set; }

        /// <summary>
        /// Gets or sets the detail.
        /// </summary>
        [JsonProperty("detail")]
        public string Detail { get; set; }

        /// <summary>
        /// Gets or sets the country isd code.
        /// </summary>
        [JsonProperty("countryIsdCode")]
        public string CountryIsdCode { get; set; }

        /// <summary>
        /// Gets or sets the contact id.
        /// </summary>
        [JsonProperty("contactId")]
        public long ContactId { get; set; }

        /// <summary>
        /// Gets or sets the person id.
        /// </summary>
        [JsonProperty("personId")]
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is unknown.
        /// </summary>
        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is valid.
        /// </summary>
        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is in use.
        /// </summary>
        [JsonProperty("isInUse")]
        public bool IsInUse { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is preferred.
        /// </summary>
        [JsonProperty("isPreferred")]
        public bool IsPreferred { get; set; }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is logged in users contact.
        /// </summary>
        [JsonProperty("isLoggedInUsers")]
        public bool IsLoggedInUsers { get; set; }

        /// <inheritdoc/>
        public bool Equals(PersonContact other)
        {
            // If parameter is null, return false.
            if (other == null)
            {
                return false;
            }

            // Return true if the fields match.
            return Detail == other.Detail &&
                   ContactType == other.ContactType &&
                   ContactId == other.ContactId &&
                   PersonId == other.PersonId &&
                   IsUnknown == other.IsUnknown &&
                   IsPreferred == other.IsPreferred &&
                   IsInUse == other.IsInUse &&
                   StartDate == other.StartDate &&
                   IsValid == other.IsValid &&
                   IsLoggedInUsers == other.IsLoggedInUsers;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // The exact type check keeps Equals symmetric. Because the class is sealed, the check
            // passes only for another PersonContact.
            if (obj is null || obj.GetType() != GetType())
            {
                return false;
            }

            // The cast cannot fail here, since the type check above has already confirmed the
            // runtime type.
            return this.Equals((PersonContact)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash covers the same ten fields that Equals(PersonContact) compares, and
            // CountryIsdCode is left out of both. Two contacts that differ only in ISD code are
            // therefore equal and hash alike. When a field is added to or removed from one method,
            // change the other to match, or equal contacts may hash differently and be lost in
            // dictionaries and sets.
            var hash = new HashCode();
            hash.Add(ContactType);
            hash.Add(Detail);
            hash.Add(ContactId);
            hash.Add(PersonId);
            hash.Add(IsUnknown);
            hash.Add(IsValid);
            hash.Add(IsInUse);
            hash.Add(IsPreferred);
            // StartDate is hashed as a DateTime. The equality operator used in Equals compares
            // ticks only and ignores Kind, and the hash is likewise based on ticks, so values with
            // the same ticks but different Kind still hash the same.
            hash.Add(StartDate);
            hash.Add(IsLoggedInUsers);
            return hash.ToHashCode();
        }
    }
}
