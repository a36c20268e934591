namespace App.Claims
{
    using System;
    using System.Linq;
    using System.Text;
    using Newtonsoft.Json;

    /// <summary>
    /// A typed phone number.
    /// </summary>
    public sealed class PhoneDetails : ContactDetailsBase, IEquatable<PhoneDetails>, ICloneable
    {
        private string countryIsdCode;
        private string countryCode;
        private string phoneNumber;
        private bool isSmsOptIn;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneDetails"/> class.
        /// Copy constructor.
        /// Derived classes must also copy constructors.
        /// </summary>
        /// <param name="other">An instance to copy from.</param>
        public PhoneDetails(PhoneDetails other)
            : base(other)
        {
            // The ISD code passes through its setter again; the value already carries the prefix,
            // so it is not added a second time.
            this.CountryCode = other.CountryCode;
            this.CountryIsdCode = other.CountryIsdCode;
            this.PhoneNumber = other.PhoneNumber;
            this.IsSmsOptIn = other.IsSmsOptIn;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneDetails" /> class.
        /// </summary>
        public PhoneDetails()
        {
        }

        /// <summary>
        /// Gets or sets the ISO code for the country.
        /// </summary>
        [JsonProperty("countryCode")]
        public string CountryCode
        {
            get
            {
                return this.countryCode;
            }

            set
            {
                this.countryCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the phone code associated with the specified country.
        /// </summary>
        [JsonProperty(PropertyName = "countryIsdCode")]
        public string CountryIsdCode
        {
            get
            {
                return this.countryIsdCode;
            }

            set
            {
                this.countryIsdCode = value;
                // The prefix is added only when it is missing, so setting the same value again
                // never doubles it. Null and whitespace are stored unchanged.
                if (!string.IsNullOrWhiteSpace(this.countryIsdCode) && !this.countryIsdCode.StartsWith(ResourceStrings.GetString(48178)))
                {
                    this.countryIsdCode = ResourceStrings.GetString(48178) + this.countryIsdCode;
                }
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        [JsonProperty("phoneNumber")]
        public string PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            set
            {
                this.phoneNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether contact is ok with sms opt in or not.
        /// </summary>
        [JsonProperty("isSmsOptIn")]
        public bool IsSmsOptIn
        {
            get
            {
                return this.isSmsOptIn;
            }

            set
            {
                this.isSmsOptIn = value;
            }
        }

        /// <summary>
        /// Gets a formatted country code phone number.
        /// </summary>
        [JsonIgnore]
        public string FormattedCountryCode
        {
            get
            {
                return TextFormatter.GetTextBeforeParenthesis(this.CountryIsdCode);
            }
        }

        /// <summary>
        /// Gets a formatted phone number string.
        /// </summary>
        [JsonIgnore]
        public string FormattedNumber
        {
            get
            {
                // With no formatted country code, the raw number is returned as it is, and may be
                // null.
                return string.IsNullOrEmpty(this.FormattedCountryCode) ? this.PhoneNumber : this.FormattedCountryCode + ResourceStrings.GetString(48232) + this.PhoneNumber;
            }
        }

        /// <summary>
        /// Gets a formatted phone number suitable for display.
        /// </summary>
        [JsonIgnore]
        public string DisplayFormattedNumber
        {
            get
            {
                // Without an ISD code the number is returned unchanged, with no leading-character
                // stripping.
                if (string.IsNullOrEmpty(this.CountryIsdCode))
                {
                    return this.PhoneNumber;
                }

                // Only one leading character is removed. A null PhoneNumber with an ISD code set
                // leaves the code alone.
                var number = this.PhoneNumber?.StartsWith(ResourceStrings.GetString(48238)) == true ? this.PhoneNumber.Substring(1, this.PhoneNumber.Length - 1) : this.PhoneNumber;
                return this.FormattedCountryCode + ResourceStrings.GetString(48236) + number;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return this.Equals(other as PhoneDetails);
        }

        /// <inheritdoc />
        public bool Equals(PhoneDetails other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // The backing field is compared here while the hash uses the property; both hold the
            // same normalized value, so they agree.
            return this.countryIsdCode == other.countryIsdCode && this.CountryCode == other.CountryCode && this.PhoneNumber == other.PhoneNumber && this.IsSmsOptIn == other.IsSmsOptIn;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash draws on the same four values that Equals compares.
            return HashCode.Combine(this.CountryIsdCode, this.CountryCode, this.PhoneNumber, this.IsSmsOptIn);
        }

        /// <inheritdoc />
        public object Clone()
        {
            return new PhoneDetails(this);
        }
    }
}
