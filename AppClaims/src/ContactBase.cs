namespace App.Claims
{
    using System.Collections.Generic;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using global::Newtonsoft.Json;

    /// <summary>
    /// Models for getting contact details.
    /// </summary>
    public abstract class ContactBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        protected ContactBase()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="contact">The contact object to copy</param>
        protected ContactBase(ContactBase contact)
        {
            // The contact argument must not be null; every property is read from it without a
            // check.
            ContactId = contact.ContactId;
            // All other members are value types or immutable, so plain assignment already gives an
            // independent copy of them.
            LocatorType = contact.LocatorType;
            IsVerified = contact.IsVerified;
            IsInferred = contact.IsInferred;
            IsUnknown = contact.IsUnknown;
            IsCleared = contact.IsCleared;
            IsValid = contact.IsValid;
            ContactType = contact.ContactType;
            // The validation list is copied into a new List so later edits to either object's list
            // do not affect the other; a null list stays null rather than becoming empty.
            ValidationResults = contact.ValidationResults != null ? new List<string>(contact.ValidationResults) : null;
        }

        /// <summary>
        /// Gets or sets the identifier for the contact.
        /// </summary>
        [JsonProperty(PropertyName = "contactId")]
        public long? ContactId { get; set; }

        /// <summary>
        /// Gets or sets the Locator type.
        /// </summary>
        [JsonProperty(PropertyName = "locatorType")]
        public LocatorType LocatorType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is verified.
        /// </summary>
        [JsonProperty(PropertyName = "isVerified")]
        public bool IsVerified { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inferred.
        /// </summary>
        [JsonProperty(PropertyName = "isInferred")]
        public bool IsInferred { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is unknown.
        /// </summary>
        [JsonProperty(PropertyName = "isUnknown")]
        public bool IsUnknown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is cleared.
        /// </summary>
        [JsonProperty(PropertyName = "isCleared")]
        public bool IsCleared { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        [JsonProperty(PropertyName = "isValid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets type of the contact.
        /// </summary>
        [JsonProperty(PropertyName = "contactType")]
        public PersonContactType ContactType { get; set; }

        /// <summary>
        /// Gets or sets the list of validation responses for each field of the contact.
        /// </summary>
        [JsonProperty(PropertyName = "validationResults")]
        public IList<string> ValidationResults { get; set; }
    }
}
