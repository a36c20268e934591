namespace App.Claims
{
    using System.Collections.Generic;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using Newtonsoft.Json;

    /// <summary>
    /// The abstract contact details.
    /// </summary>
    public abstract class ContactDetailsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContactDetailsBase" /> class.
        /// </summary>
        protected ContactDetailsBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactDetailsBase" /> class.
        /// </summary>
        /// <param name="contactRequest">The contact.</param>
        protected ContactDetailsBase(ContactDetailsBase contactRequest)
        {
            // Copies every field of the source contact. The source must not be null, because it is
            // dereferenced with no check.
            this.ContactId = contactRequest.ContactId;
            this.IsUnknown = contactRequest.IsUnknown;
            this.ContactType = contactRequest.ContactType;
            this.IsInferred = contactRequest.IsInferred;
            this.IsCleared = contactRequest.IsCleared;
            // LocatorType and ContactType are copied as they are. Unlike the nullable ContactType
            // on PersonContact, these are non-nullable here, so a missing JSON value arrives as
            // the enum's default.
            this.LocatorType = contactRequest.LocatorType;
            this.IsValid = contactRequest.IsValid;
            this.IsVerified = contactRequest.IsVerified;
            // ValidationResults gets a new list so that later changes to one instance's results do
            // not show up in the other. A null list stays null rather than becoming an empty list,
            // so callers can still tell "no results sent" apart from "empty results".
            this.ValidationResults = contactRequest.ValidationResults is null ? null : new List<string>(contactRequest.ValidationResults);
        }

        /// <summary>
        /// Gets or sets the contact identifier.
        /// </summary>
        [JsonProperty(PropertyName = "contactId")]
        public long? ContactId { get; set; }

        /// <summary>
        /// Gets or sets the locator type.
        /// </summary>
        [JsonProperty(PropertyName = "locatorType")]
        public LocatorType LocatorType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is verified.
        /// </summary>
        [JsonProperty(PropertyName = "isVerified")]
        public bool IsVerified { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is inferred.
        /// </summary>
        [JsonProperty(PropertyName = "isInferred")]
        public bool IsInferred { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is unknown.
        /// </summary>
        [JsonProperty(PropertyName = "isUnknown")]
        public bool IsUnknown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is cleared.
        /// </summary>
        [JsonProperty(PropertyName = "isCleared")]
        public bool IsCleared { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is valid.
        /// </summary>
        [JsonProperty(PropertyName = "isValid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets the contact type.
        /// </summary>
        [JsonProperty(PropertyName = "contactType")]
        public PersonContactType ContactType { get; set; }

        /// <summary>
        /// Gets or sets the validation results.
        /// </summary>
        [JsonProperty(PropertyName = "validationResults")]
        public System.Collections.Generic.IList<string> ValidationResults { get; set; }
    }
}
