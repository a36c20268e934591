namespace App.Claims
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;

    /// <summary>
    /// An Internet Email Address.
    /// </summary>
    public sealed class EmailDetails : ContactDetailsBase, IEquatable<EmailDetails>, ICloneable
    {
        private string emailAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailDetails"/> class.
        /// </summary>
        public EmailDetails()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailDetails"/> class.
        /// Copy constructor.
        /// Derived classes must also copy constructors.
        /// </summary>
        /// <param name="other">An instance to copy from.</param>
        public EmailDetails(EmailDetails other)
            : base(other)
        {
            // Only the address string is copied here; base state is copied by the base
            // constructor.
            this.EmailAddress = other.EmailAddress;
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }

            set
            {
                this.emailAddress = value;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return this.Equals(other as EmailDetails);
        }

        /// <inheritdoc />
        public bool Equals(EmailDetails other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The exact runtime type must match, as in the other contact types.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive, so addresses that differ only in
            // letter case are not equal.
            return this.EmailAddress == other.EmailAddress;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // A null address hashes to 0, in line with two null addresses being equal.
            if (this.EmailAddress == null)
            {
                return 0;
            }

            return this.EmailAddress.GetHashCode();
        }

        /// <inheritdoc />
        public object Clone()
        {
            return new EmailDetails(this);
        }
    }
}
