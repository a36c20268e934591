namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using global::Newtonsoft.Json;

    /// <summary>
    /// UpdatePersonContactMethod for deserialisation only
    /// </summary>
    public sealed partial class PersonContact : IEquatable<PersonContact>
    {
        /// <summary>
        /// Gets or sets the Person Contact type
        /// </summary>
        [JsonProperty("contactType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PersonContactType? ContactType { get; set; }

        /// <summary>
        /// Gets or sets the detail
        /// </summary>
        [JsonProperty("detail")]
        public string Detail { get; set; }

        /// <summary>
        /// Gets or sets the CountryIsdCode
        /// </summary>
        [JsonProperty("countryIsdCode")]
        public string CountryIsdCode { get; set; }

        /// <summary>
        /// Gets or sets the ContactId
        /// </summary>
        [JsonProperty("contactId")]
        public long ContactId { get; set; }

        /// <summary>
        /// Gets or sets the PersonId
        /// </summary>
        [JsonProperty("personId")]
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is unknown
        /// </summary>
        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is valid
        /// </summary>
        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is in use
        /// </summary>
        [JsonProperty("isInUse")]
        public bool IsInUse { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is preferred
        /// </summary>
        [JsonProperty("isPreferred")]
        public bool IsPreferred { get; set; }

        /// <summary>
        /// Gets or sets the start date time
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is logged in user
        /// </summary>
        [JsonProperty("isLoggedInUsers")]
        public bool IsLoggedInUsers { get; set; }

        /// <inheritdoc/>
        public bool Equals(PersonContact other)
        {
            // Equality covers every property except CountryIsdCode, so two contacts differing only
            // in that code compare equal.
            if (other == null)
            {
                return false;
            }

            // The reference check is only a shortcut; the field comparison below would give the
            // same answer for the same instance.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Detail is compared with ordinal, case-sensitive string equality, and StartDate by
            // ticks only, so the same instant with a different DateTime.Kind is still equal.
            return this.ContactType == other.ContactType
                && this.Detail == other.Detail
                && this.ContactId == other.ContactId
                && this.IsInUse == other.IsInUse
                && this.StartDate == other.StartDate
                && this.IsUnknown == other.IsUnknown
                && this.PersonId == other.PersonId
                && this.IsValid == other.IsValid
                && this.IsPreferred == other.IsPreferred
                && this.IsLoggedInUsers == other.IsLoggedInUsers;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // The exact type test keeps this consistent with Equals(PersonContact); the class is
            // sealed, so no subclass could otherwise sneak past.
            if (obj is null || obj.GetType() != typeof(PersonContact))
            {
                return false;
            }

            return this.Equals((PersonContact)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hashed fields must stay the same set as those compared in Equals; adding
            // CountryIsdCode here alone would break hash-based lookups for equal instances.
            var hashCode = new HashCode();
            hashCode.Add(this.ContactType);
            hashCode.Add(this.Detail);
            hashCode.Add(this.ContactId);
            hashCode.Add(this.PersonId);
            hashCode.Add(this.IsUnknown);
            hashCode.Add(this.IsValid);
            hashCode.Add(this.IsInUse);
            hashCode.Add(this.IsPreferred);
            hashCode.Add(this.StartDate);
            hashCode.Add(this.IsLoggedInUsers);

            return hashCode.ToHashCode();
        }
    }
}
