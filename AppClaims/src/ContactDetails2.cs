namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// A member's contact details.
    /// </summary>
    public sealed class ContactDetails2 : IEquatable<ContactDetails2>
    {
        /// <summary>
        /// All three members start non-null, though JSON holding explicit nulls, or a setter, can
        /// put null back.
        /// </summary>
        private EmailAddressSet emailAddresses;
        private PhoneNumberList phoneNumbers;
        private ContactSelection addresses;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactDetails2"/> class.
        /// </summary>
        public ContactDetails2()
        {
            // Defaults are created so that a new instance can be read without null checks, and two
            // new instances compare equal.
            this.EmailAddresses = new EmailAddressSet();
            this.PhoneNumbers = new PhoneNumberList();
            this.Addresses = new ContactSelection();
        }

        /// <summary>
        /// Gets or sets the email address of this contact.
        /// </summary>
        [JsonProperty("email")]
        public EmailAddressSet EmailAddresses
        {
            get
            {
                return this.emailAddresses;
            }

            set
            {
                this.emailAddresses = value;
            }
        }

        /// <summary>
        /// Gets or sets the phone numbers on this contact.
        /// </summary>
        [JsonProperty("phone")]
        public PhoneNumberList PhoneNumbers
        {
            get
            {
                return this.phoneNumbers;
            }

            set
            {
                this.phoneNumbers = value;
            }
        }

        /// <summary>
        /// Gets or sets the addresses of this contact.
        /// </summary>
        [JsonProperty("addresses")]
        public ContactSelection Addresses
        {
            get
            {
                return this.addresses;
            }

            set
            {
                this.addresses = value;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            // Any null or non-ContactDetails2 argument returns false before the typed overload
            // runs.
            if (!(other is ContactDetails2 b))
            {
                return false;
            }

            return this.Equals(b);
        }

        /// <inheritdoc />
        public bool Equals(ContactDetails2 other)
        {
            // object.Equals treats two null members as equal, and otherwise it defers to each
            // member's own Equals.
            return other != null
                && object.Equals(this.EmailAddresses, other.EmailAddresses)
                && object.Equals(this.PhoneNumbers, other.PhoneNumbers)
                && object.Equals(this.Addresses, other.Addresses);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash follows the members' own GetHashCode, so it changes whenever they are
            // mutated; avoid using a mutable instance as a dictionary key.
            return HashCode.Combine(this.EmailAddresses, this.PhoneNumbers, this.Addresses);
        }
    }
}
